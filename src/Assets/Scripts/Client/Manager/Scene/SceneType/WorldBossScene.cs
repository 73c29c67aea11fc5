/*
 * Runs the world-boss stage: InitUI opens the battle window with stage buffs, the auto-battle
 * button and the damage list. Settlement closes BattleWindow and opens WorldBossSettlementWindow
 * once the stage check passes.
 */
using UnityEngine;
using Logic;
using DataTable;

public class WorldBossScene : StageScene
{
    public WorldBossScene()
    {
    }

    public override void InitUI()
    {
        UI.RunActive("LoadingWindow", "ClientReady", true);

        BattleWindow battle = UI.OpenWindow("BattleWindow") as BattleWindow;
        if (battle != null)
            battle.AddStageBuffs(mConfig, DataCenter.mBufferConfig);

        CommonBattleWindow.Self.ShowAutoBattleButton(true);
        UI.OpenWindow("WorldBossDamageListWindow");
    }
    public override void Settlement(Logic.tEvent evt)
    {
        OpenSettlementWindow(evt);
    }
    public override void WaitOpenSettlementWindow(object obj)
    {
        // Skips when there is no config or when CheckIsInSameStage rejects mConfigID.
        if (mConfig == null || !CheckIsInSameStage(mConfigID))
            return;
        Character.Self.StartAINode("Node_DefaultAINode");

        UI.CloseWindow("BattleWindow", true);
        UI.OpenWindow("WorldBossSettlementWindow", obj);
    }
};
