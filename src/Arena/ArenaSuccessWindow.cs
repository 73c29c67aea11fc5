/// <summary>
/// Opening needs a net event parameter, whose ARENA_LEVEL and ARENA_ID fill the description.
/// Without one, the window still opens and an error is logged.
/// </summary>
public class ArenaSucceedWindow : tWindow
{
	public ArenaSucceedWindow()
	{
	}

	public override void Open(object p)
	{
		base.Open(p);

		Logic.tEvent evt = p as Logic.tEvent;

		if (evt == null)
		{
			LOG.logError("Open ArenaSucceedWindow need net event param");
			return;
		}

		this.SetText("des", string.Format(GameCommon.Translate("成功占领{0}级战场{1}号擂台"), (int)evt["ARENA_LEVEL"], (int)evt["ARENA_ID"]));
	}
}
