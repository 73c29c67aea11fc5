/// <summary>
/// Opening empties the arena notice table, and the window then closes itself after five seconds.
/// </summary>
public class ArenaActivityStartWindow : tWindow
{
	public ArenaActivityStartWindow()
	{
	}

	public override void OnOpen()
	{
		DataCenter.GetArenaNoticeTable().ClearAll();

		WaitTime(5.0f);
	}

	public override void _OnTimeOver()
	{
		Close();
	}
}
