/*
 * Maps a PVP ranking to a rank tier and runs the UI setup and teardown for PVP and guild battle
 * scenes. The three static lookups scan the ranking config in its enumeration order and share one
 * rule: the first record whose RANK is at least the ranking, or whose RANK is zero, wins. InitUI
 * hides the battle controls, Start shows them again, Stop hides the lower anchors, and Close
 * restores them before acting on the window the scene returns to.
 */
using UnityEngine;
using Logic;

public class PVPScene : GameScene
{
    public PVPScene()
    {
    }

    /// <summary>
    /// Returns the first matching record and its RANK_LEVEL. If nothing matches, it returns the
    /// last record with that record's level, or null with level 1 when the config is empty.
    /// Example: with RANK values 10, 50 and 0, ranking 30 yields the 50 record and ranking 200
    /// yields the 0 record.
    /// </summary>
    public static DataTable.DataRecord GetPVPLevelByRanking(int ranking, out int pvpLevel)
    {
        pvpLevel = 1;

        DataTable.DataRecord lastRecord = null;
        foreach (DataTable.DataRecord iter in DataCenter.mPVPRankingConfig.GetAllRecord().Values)
        {
            int toRank = (int)iter["RANK"];
            // A RANK of zero acts as an open-ended tier that matches any ranking.
            if (ranking <= toRank || toRank == 0)
            {
                pvpLevel = (int)iter["RANK_LEVEL"];
                return iter;
            }
            lastRecord = iter;
        }

        if (lastRecord != null)
        {
            pvpLevel = (int)lastRecord["RANK_LEVEL"];
        }

        return lastRecord;
    }

    /// <summary>
    /// Uses the same lookup, and also reports in rankRange the RANK of the record just before the
    /// match, which is the upper bound of the previous tier. Example: with RANK values 10 and 50,
    /// ranking 30 gives rankRange 10. It stays -1 when the first record matches or when nothing
    /// matches.
    /// </summary>
    public static DataTable.DataRecord GetPVPLevelByRanking(int ranking, out int pvpLevel, out int rankRange)
    {
        rankRange = -1;
        pvpLevel = 1;

        DataTable.DataRecord lastRecord = null;
        foreach (DataTable.DataRecord iter in DataCenter.mPVPRankingConfig.GetAllRecord().Values)
        {
            int toRank = (int)iter["RANK"];
            if (ranking <= toRank || toRank == 0)
            {
                pvpLevel = (int)iter["RANK_LEVEL"];
                if (lastRecord != null) rankRange = (int)lastRecord["RANK"];
                return iter;
            }
            lastRecord = iter;
        }

        if (lastRecord != null)
        {
            pvpLevel = (int)lastRecord["RANK_LEVEL"];
        }

        return lastRecord;
    }

    /// <summary>
    /// Finds the tier of each ranking with the same rule and returns true only when the new
    /// RANK_LEVEL is strictly higher. A ranking that matches no record keeps level 1.
    /// </summary>
    public static bool IsPVPLevelUpByRanking(int ranking, int lastRanking)
    {
        int pvpLevel = 1;
        int lastPVPLevel = 1;
        foreach (DataTable.DataRecord iter in DataCenter.mPVPRankingConfig.GetAllRecord().Values)
        {
            int toRank = (int)iter["RANK"];
            if (ranking <= toRank || toRank == 0)
            {
                pvpLevel = (int)iter["RANK_LEVEL"];
                break;
            }
        }

        foreach (DataTable.DataRecord iter in DataCenter.mPVPRankingConfig.GetAllRecord().Values)
        {
            int toRank = (int)iter["RANK"];
            if (lastRanking <= toRank || toRank == 0)
            {
                lastPVPLevel = (int)iter["RANK_LEVEL"];
                break;
            }
        }

        return pvpLevel > lastPVPLevel;
    }

    public override bool NeedCheckAreaPos()
    {
        return true;
    }

    /// <summary>
    /// Opens the battle windows fresh and hides auto-battle and both lower anchors until Start
    /// reveals them. Auto battle and super armor are turned off, and the area range is locked.
    /// </summary>
    public override void InitUI()
    {
        UI.CloseAllWindow();
        PVPBattle battle = UI.OpenWindow("PVPBattle") as PVPBattle;
        battle.StartReady();
        CommonBattleWindow comm = UI.OpenWindow("CommonBattleWindow") as CommonBattleWindow;
        comm.SetVisible(false, "auto_battle");
        comm.SetVisible("common_battle_left_down_anchor", false);
        comm.SetVisible("common_battle_right_down_anchor", false);
        Character.msNowAutoBattle = false;
        Character.Self.mbSuperArmor = false;

        Character.mbLockAreaRange = true;
    }

    /// <summary>
    /// Relies on InitUI having already opened CommonBattleWindow, since GetWindow is used without a
    /// null check.
    /// </summary>
    public override void Start()
    {
        tWindow comm = UI.GetWindow("CommonBattleWindow");
        comm.SetVisible("common_battle_left_down_anchor", true);
        comm.SetVisible("common_battle_right_down_anchor", true);
        comm.SetVisible(true, "auto_battle");
    }

    /// <summary>
    /// Hides only the lower anchors and leaves auto_battle as it was.
    /// </summary>
    public override void Stop()
    {
        tWindow comm = UI.GetWindow("CommonBattleWindow");
        comm.SetVisible("common_battle_left_down_anchor", false);
        comm.SetVisible("common_battle_right_down_anchor", false);
    }

    public override void Close()
    {
        tWindow comm = UI.GetWindow("CommonBattleWindow");
        comm.SetVisible("common_battle_left_down_anchor", true);
        comm.SetVisible("common_battle_right_down_anchor", true);
        comm.SetVisible(true, "auto_battle");
        UI.RunActive("PVPWindow", "ReleaseWaitEvt", null);
    }

    /// <summary>
    /// Moves along the walk path horizontally only. The sign of dir.x picks the direction, len's
    /// sign is dropped, and a null line yields a zero position and a null path.
    /// </summary>
    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        if (line == null)
        {
            targetPos = Vector2.zero;
            return null;
        }

        return line.mWalkPath.FindPosByLen(nowPos.x, dir.x > 0, Mathf.Abs(len), out targetPos);
    }

    protected override void OnLimitCamera(Vector2 min, Vector2 max)
    {
        Node_CharacterStartEnterArea.SetCameraRange(min, max);
    }
}

internal class GuildPVPScene : PVPScene
{
    public GuildPVPScene()
    {
    }

    /// <summary>
    /// Unlike PVPScene.Close, this does not signal PVPWindow. Instead it sets the town scene to
    /// reopen the guild battle window.
    /// </summary>
    public override void Close()
    {
        tWindow comm = UI.GetWindow("CommonBattleWindow");
        comm.SetVisible("common_battle_left_down_anchor", true);
        comm.SetVisible("common_battle_right_down_anchor", true);
        comm.SetVisible(true, "auto_battle");
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eGuildBattle;
    }
}

internal class GuildBattleMonsterScene : StageScene
{
    public GuildBattleMonsterScene()
    {
    }

    /// <summary>
    /// Does not call the base Close; it only sets the town return window.
    /// </summary>
    public override void Close()
    {
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eGuildBattle;
    }
}
