/*
 * Reuses the enemy tower window for the player's own tower. It registers no events, uses -1 as the
 * empty monster level, and takes its title count from garrison state.
 */
using UnityEngine;
public class GuildBattleSelfTowerWindow : GuildBattleEnemyTowerWindow
{
    public GuildBattleSelfTowerWindow() {}
    public override void Init()
    {

    }

    public override void OnClose()
    {
        // Resets the stored panel height and destroys the window, so the next open rebuilds it.
        mPanelBaseHeght = 0;
        Destroy();
    }

    protected override int GetEmptyMonsterLevel()
    {
        return -1;
    }

    protected override int GetTitleBeforeCount()
    {
        // While the battle is being fought it counts living garrison members; otherwise it counts
        // the filled garrison slots.
        bool isFighting = CharacterGameData.Self.mRoleGuildData.JudgeBattleIsFighting();
        if (isFighting) {
            return mTowerData.GetGarrisonNotDeadCount();
        }
        return mTowerData.GetGarrisonNonEmptyNum();
    }
}
