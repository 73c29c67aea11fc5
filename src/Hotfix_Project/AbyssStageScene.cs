/// <summary>
/// A stage scene that additionally opens KingRuinPromptWindow after the base UI setup.
/// </summary>
class AbyssStageScene : StageScene
{
    public AbyssStageScene()
       :base()
	{
	}

	public override void InitUI()
	{
        base.InitUI();

        UI.OpenWindow("KingRuinPromptWindow");
	}
}
