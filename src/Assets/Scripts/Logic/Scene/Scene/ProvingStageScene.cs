/*
 * Runs the base stage UI setup, then sets the town return window to the climb tower.
 */
using UnityEngine;
using Logic;

public class ProvingStageScene : StageScene
{
    public ProvingStageScene()
    {
    }

    public override void InitUI()
    {
        base.InitUI();
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eClimbTower;
    }
}
