/*
 * Shows and edits the defenders of one guild battle tower, chosen by the integer passed to Open.
 * Each render reads the tower's garrison slots and the guild member list from the player's guild
 * data. Filled slots get a withdraw button and non-garrisoned members get a dispatch button, each
 * carrying the member ID and a SEND_OUT flag. Both buttons route, through the events registered in
 * Init, to ChangeDefenceArrayButton, which checks timing, rank and capacity before sending the
 * change. On a successful reply the shared guild data is updated first, then the tower data is
 * reloaded and both lists are redrawn, and mbAdjust makes closing notify GuildBattleWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class GuildBattleArrayWindow : tWindow
{
    /// <summary>
    /// Tower being edited; eNone while closed, since OnClose resets it.
    /// </summary>
    private eGuildBattleArrangementTowerIndex meTowerType = eGuildBattleArrangementTowerIndex.eNone;
    private GuildBattleTowerData mTowerData;
    /// <summary>
    /// Set after any successful change; OnClose reads it to notify GuildBattleWindow once and then
    /// clears it.
    /// </summary>
    private bool mbAdjust;

    public override void Init()
    {
        // Withdraw and dispatch share one handler; the SEND_OUT value stored on each button tells
        // them apart.
        EventCenter.StaticRegister("Button_guild_battle_withdraw_button", new WindowEventFactory(this, "ChangeDefenceArrayButton"));
        EventCenter.StaticRegister("Button_guild_battle_dispatch_button", new WindowEventFactory(this, "ChangeDefenceArrayButton"));
    }

    public override void Open(object param)
    {
        // Only an int tower index is accepted; anything else logs and returns before the window
        // opens.
        if (param.GetType() != typeof(int))
        {
            LOG.logError("param error");
            return;
        }
        base.Open(param);
        TweenWindowOpen("black_background");

        int towerType = (int)param;
        meTowerType = (eGuildBattleArrangementTowerIndex)towerType;
        // If the guild data has no entry for this tower, the window stays open but nothing is
        // drawn.
        if (!InitTowerData())
        {
            LOG.logError("GuildBattleTowerData is null >>> " + meTowerType);
            return;
        }

        Refresh(null);
    }

    /// <summary>
    /// Redraws from the cached mTowerData without reloading it; ChangeDefenceArraySuccess is the
    /// path that re-reads the guild data.
    /// </summary>
    public override bool Refresh(object param)
    {
        ShowTitleText();
        ShowDefenseInfos();
        ShowCandidateInfos();
        ResetScrollView();
        return true;
    }

    public override void OnClose()
    {
        if (mbAdjust)
        {
            // Tells an open GuildBattleWindow once that the arrangement changed; the flags are
            // then reset for the next open.
            GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
            if (window != null && window.IsOpen())
            {
                window.AdjustSuccess();
            }
        }
        mbAdjust = false;
        meTowerType = eGuildBattleArrangementTowerIndex.eNone;
    }

    private bool InitTowerData()
    {
        mTowerData = CharacterGameData.Self.mRoleGuildData.GetTowerDataByType(meTowerType);
        return (mTowerData != null);
    }

    private void ShowTitleText()
    {
        string towerName = GuildBattleWindow.GetTowerName(meTowerType);
        // The title shows filled slots against the maximum capacity, e.g. 2 filled of 5 gives
        // "Name(2/5)".
        int maxCount = mTowerData.GetMaxGarrisonCount();
        int curCount = mTowerData.GetGarrisonNonEmptyNum();
        SetText("title_text", string.Format("{0}({1}/{2})", towerName, curCount, maxCount));
    }

    private void ShowDefenseInfos()
    {
        DataRecord bossData = null;
        // Empty slots show the face of the scene's guard: a nonzero BOSS_CONFIG picks the boss
        // table, otherwise the monster table, and both are looked up by UI_MONSTER.
        int emptyIndex = mTowerData.GetEmptySceneIndex();
        DataRecord sceneData = DataCenter.mSceneConfig.GetRecord(emptyIndex);
        if (sceneData != null)
        {
            int monsterId = (int)sceneData["UI_MONSTER"];
            int bossId = (int)sceneData["BOSS_CONFIG"];
            bool boss = bossId != 0;
            bossData = boss ? DataCenter.mBossConfigTable.GetRecord(monsterId) : DataCenter.mMonsterConfigTable.GetRecord(monsterId);
        }
        else
        {
            LOG.logError("SceneConfig DataRecord is null >>> " + emptyIndex);
        }

        // Rows come from GetGarrisonCount, while the title and the capacity check use
        // GetMaxGarrisonCount. Both the grid children and mGarrisonList must hold at least this
        // many entries, or the indexing below throws.
        int maxCount = mTowerData.GetGarrisonCount();
        UIGrid grid = this.GetComponent<UIGrid>("defense_grid");
        grid.MaxCount = maxCount;
        List<Transform> transformList = grid.GetChildList();
        for (int i = 0; i < maxCount; i++)
        {
            GameObject go = transformList[i].gameObject;
            GuildBattleGarrisonData garrisonData = mTowerData.mGarrisonList[i];

            UISprite headIcon = GameCommon.FindComponent<UISprite>(go, "head_icon");
            // The head icon is hidden only for an empty slot with no guard face to show.
            headIcon.gameObject.SetActiveBetter(!(garrisonData.mbEmpty && bossData == null));
            if (garrisonData.mbEmpty)
            {
                if (bossData != null)
                {
                    GameCommon.SetSprite(headIcon.gameObject, (string)bossData["FACE_ATLAS"], (string)bossData["FACE_ID"]);
                }
            }
            else
            {
                UICommon.SetRoleHeadIcon(go, "head_icon", (CHAR_PROFESSION)garrisonData.mProfession, garrisonData.mHeadIconIndex);
            }
            GameCommon.SetUIText(go, "name", garrisonData.mbEmpty ? GameCommon.Translate("待添加") : garrisonData.mName);
            GameCommon.SetUIText(go, "level", garrisonData.mbEmpty ? "? ? ?" : string.Format("Lv.{0}", garrisonData.mLevel));
            GameCommon.SetUIText(go, "profession", garrisonData.mbEmpty ? string.Empty : UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)garrisonData.mProfession));
            GameCommon.SetUIText(go, "fight_num", garrisonData.mbEmpty ? "? ? ?" : garrisonData.mFightPower.ToString());

            GameObject withdrawButton = GameCommon.FindObject(go, "guild_battle_withdraw_button");
            if (withdrawButton != null)
            {
                // Withdraw appears only on filled slots and carries the member ID with SEND_OUT
                // false.
                withdrawButton.SetActiveBetter(!garrisonData.mbEmpty);
                if (!garrisonData.mbEmpty)
                {
                    NiceData niceData = GameCommon.GetButtonData(withdrawButton);
                    if (niceData != null)
                    {
                        niceData.set("ID", garrisonData.mID);
                        niceData.set("SEND_OUT", false);
                    }
                }
            }
        }
    }

    private void ShowCandidateInfos()
    {
        GameObject title = GetSub("candidate_text");
        if (title == null)
        {
            LOG.logError("can not find GameObject >>> candidate_text");
            return;
        }
        UIGrid defenseGrid = this.GetComponent<UIGrid>("defense_grid");
        if (defenseGrid != null)
        {
            int maxCount = mTowerData.GetGarrisonCount();
            // Places the candidate header below the defence rows: with 3 rows of height 100 the
            // header sits at y = 175 - 300 = -125.
            title.transform.localPosition = new Vector3(0, 175 - maxCount * defenseGrid.cellHeight, 0);
        }

        List<GuildMemberData> candidateList = new List<GuildMemberData>();
        GuildBattleGarrisonData garrisonData = null;
        // Candidates are guild members with no garrison entry in this tower, so members posted to
        // other towers are still listed and flagged below.
        foreach (var kvp in CharacterGameData.Self.mRoleGuildData.mMemberDic)
        {
            garrisonData = mTowerData.GetGarrisonDataByID(kvp.Key);
            if (garrisonData == null)
            {
                candidateList.Add(kvp.Value);
            }
        }
        candidateList.Sort(sortCandidateList);

        int count = candidateList.Count;
        UIGrid grid = GameCommon.FindComponent<UIGrid>(title, "candidate_grid");
        grid.MaxCount = count;
        List<Transform> transformList = grid.GetChildList();
        for (int i = 0; i < count; i++)
        {
            GameObject go = transformList[i].gameObject;
            GuildMemberData data = candidateList[i];
            CHAR_PROFESSION cp = (CHAR_PROFESSION)data.mProfession;
            UICommon.SetRoleHeadIcon(go, "head_icon", cp, data.mHeadIconIndex);
            GameCommon.SetUIText(go, "name", data.mName);
            GameCommon.SetUIText(go, "level", string.Format("Lv.{0}", data.mLevel));
            GameCommon.SetUIText(go, "profession", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)data.mProfession));
            GameCommon.SetUIText(go, "fight_num", data.mFightPower.ToString());

            // A member already on another tower shows that tower's name, and its dispatch button
            // is placed at y -8 instead of 0.
            bool assigned = (data.meTowerType != eGuildBattleArrangementTowerIndex.eNone);
            GameCommon.SetUIVisiable(go, "defense_position", assigned);
            if (assigned)
            {
                GameCommon.SetUIText(go, "defense_position", GuildBattleWindow.GetTowerName(data.meTowerType));
            }

            GameObject dispatchButton = GameCommon.FindObject(go, "guild_battle_dispatch_button");
            if (dispatchButton != null)
            {
                Vector3 lp = dispatchButton.transform.localPosition;
                dispatchButton.transform.localPosition = new Vector3(lp.x, assigned ? -8 : 0, lp.z);
                NiceData niceData = GameCommon.GetButtonData(dispatchButton);
                if (niceData != null)
                {
                    niceData.set("ID", data.mID);
                    niceData.set("SEND_OUT", true);
                }
            }
        }
    }

    private int sortCandidateList(GuildMemberData a, GuildMemberData b)
    {
        // Keys are compared in order: whether unassigned, fight power, level, then member ID,
        // which is passed the opposite direction flag to the others.
        SortListParam sp1 = new SortListParam(a.meTowerType == eGuildBattleArrangementTowerIndex.eNone, b.meTowerType == eGuildBattleArrangementTowerIndex.eNone, false);
        SortListParam sp2 = new SortListParam(a.mFightPower, b.mFightPower, false);
        SortListParam sp3 = new SortListParam(a.mLevel, b.mLevel, false);
        SortListParam sp4 = new SortListParam(a.mID, b.mID, true);
        return UICommon.SortList(sp1, sp2, sp3, sp4);
    }

    private void ResetScrollView()
    {
        UIScrollView scroll = this.GetComponent<UIScrollView>("scroll_view");
        if (scroll != null)
        {
            scroll.ResetPosition();
        }
    }

    private void ChangeDefenceArraySuccess()
    {
        // Reloads the tower from the guild data and redraws both lists, then marks the session as
        // adjusted.
        if (!InitTowerData())
        {
            LOG.logError("GuildBattleTowerData is null >>> " + meTowerType);
            return;
        }

        ShowDefenseInfos();
        ShowCandidateInfos();
        mbAdjust = true;
    }

    public void ChangeDefenceArrayButton(NiceData data)
    {
        // A non-empty message means the current time does not allow changes; it is shown and
        // nothing is sent.
        string msg = CharacterGameData.Self.mRoleGuildData.JudgeTimeCanAdjustmentMessage();
        if (!string.IsNullOrEmpty(msg))
        {
            UI.ShowTopMessage(msg);
            return;
        }

        bool IsLeader = CharacterGameData.Self.mRoleGuildData.IsLeader();
        bool IsElder = CharacterGameData.Self.mRoleGuildData.IsElder();
        if (!IsLeader && !IsElder)
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或副会长才可以布防公会战"));
            return;
        }

        int memberDbId = (int)data.get("ID");
        bool sendOut = (bool)data.get("SEND_OUT");
        // Capacity is checked only for dispatch; e.g. with a maximum of 5 and 5 filled slots the
        // request is refused, while withdraws always pass this check.
        if (sendOut && mTowerData != null)
        {
            int maxCount = mTowerData.GetMaxGarrisonCount();
            int curCount = mTowerData.GetGarrisonNonEmptyNum();
            if (curCount >= maxCount)
            {
                UI.ShowTopMessage(GameCommon.Translate("防御人员已达上限"));
                return;
            }
        }
        NetRequest request = Net.StartEvent("CD_ChangeGuildDefenceArrangement") as NetRequest;
        request.set("MEMBER_DBID", memberDbId);
        request.set("TOWER_INDEX", (int)meTowerType);
        request.set("SEND_OUT", sendOut);
        request.Start((resp) =>
        {
            // Any RESULT other than ERROR_NONE shows that code and leaves local data unchanged.
            ERROR_CODE errorCode = (ERROR_CODE)(int)resp["RESULT"];
            if (errorCode != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(errorCode);
                return;
            }

            // The shared guild data must be updated first, because ChangeDefenceArraySuccess
            // reloads mTowerData from it before redrawing.
            CharacterGameData.Self.mRoleGuildData.ChangeDefenceArraySuccess(resp);
            ChangeDefenceArraySuccess();
        });
    }
}
