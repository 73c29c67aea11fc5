/// <summary>
/// Opens on the SC_NotifyArenaActivityFinish server message, scaling the window in and fading in
/// the black background.
/// </summary>
public class ArenaActivityFinishWindow : tWindow
{
	public ArenaActivityFinishWindow()
	{
	}

	public override void Init()
	{
		Net.Register("SC_NotifyArenaActivityFinish", new WindowEventFactory(this, "OnServerNotify"));
	}

	public void OnServerNotify(object e)
	{
		Open(null);
	}

	public override void OnOpen()
	{
		PlayTweenScaleAnim(this.mWinPrefabName);
		PlayTweenAlphaAnim("black_background");
	}
}
