/*
 * Shows a ranking board window with one tab per ranking kind; each tab sends a server request and
 * the reply repaints the header, the player's own row and a scrolling list of ranks. Opening the
 * window builds the tab list, picks the start tab and sends the first request; a tab click goes
 * through RankTypeButton to send a new one. Replies reach Refresh by one of four routes: the two
 * tNetEvent handlers below, a per-request guild callback, or OnResponseWorldRanking. mCurType and
 * mbGuild are set before each request, and the reply parsing and drawing then read them, so they
 * must not change between a request and its reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

/// <summary>
/// Handles the reply to a level, fight power or arena request: on success it repaints
/// RankingWindow, and on failure it shows the error code as a top message.
/// </summary>
internal class CS_RequestRanking : tNetEvent
{
    public CS_RequestRanking() { }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        // RESULT arrives as a boxed int, so it is unboxed to int before the cast to ERROR_CODE.
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            tWindow win = UI.GetWindow("RankingWindow");
            // A reply that arrives after the window was closed is dropped.
            if (win != null && win.IsOpen())
            {
                win.Refresh(respEvent);
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

/// <summary>
/// Handles climb tower ranking replies the same way, but Init registers it with the middle ping
/// setting instead of the short one.
/// </summary>
internal class CS_ProvingTowerRank : tNetEvent
{
    public CS_ProvingTowerRank() { }
    override public void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            tWindow win = UI.GetWindow("RankingWindow");
            if (win != null && win.IsOpen())
            {
                win.Refresh(respEvent);
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}
/////////////////////////////////////////////////////////

public class RankingWindow : tWindow 
{
    /// <summary>
    /// eWorldBattle and eMax have no explicit value, so they become 7 and 8; eMin and eMax only
    /// bound the loop in InitRankTypeList and are never shown as tabs.
    /// </summary>
    public enum eRankType
    {
        eMin = 0,
        eLevel = 1,
        eFighPower = 2,
        ePVP = 3,
        eGuild = 4,
        eGuildStage = 5,
        eClimbTower = 6,
        eWorldBattle,

        eMax,
    };

    /// <summary>
    /// Holds an eRankType as an int so it can be compared directly with the int TYPE value stored
    /// in each tab button.
    /// </summary>
    private int mCurType;
    private GameObject mSelectObj;
    /// <summary>
    /// True for the two guild rankings; it picks the binary record layout in InitRankingInfoList
    /// and switches labels from player to guild wording.
    /// </summary>
    private bool mbGuild;
    private List<eRankType> mRankTypeList = new List<eRankType>();
    private List<RankInfo> mRankingInfoList = new List<RankInfo>();
    /// <summary>
    /// Handle of the running row fill coroutine, kept so it can be stopped before a new fill starts
    /// or when the window closes.
    /// </summary>
    private Coroutine mTweenWrapContent = null;
    /// <summary>
    /// One parsed list row; fields that the current record layout does not carry stay 0.
    /// </summary>
    private class RankInfo
    {
        public int mDBId;
        public string mName;
        public int mLevel;
        public int mGuildIconIndex;
        public int mExp;
        public int mStagePrgress;
        public int mFightPower;
        public int mOccupation;
        public int mRank;
        public int mPvpRank;
        public bool mbSelf;
    };
    /// <summary>
    /// Tab clicks are routed to RankTypeButton by name, and world battle replies go straight to
    /// OnResponseWorldRanking. The other two replies go through the handler classes, which find
    /// this window with UI.GetWindow.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_rank_type_button", new WindowEventFactory(this, "RankTypeButton"));
        Net.Register("CS_RequestRanking", new DefineFactory<CS_RequestRanking>(DEFINE_PING.PING_SHORT, true));
        Net.Register("CS_ProvingTowerRank", new DefineFactory<CS_ProvingTowerRank>(DEFINE_PING.PING_MIDDLE, true));
        // 跨服战排行
        Net.Register("CS_RequestWorldBattleRanking", new WindowNetEventFactory(this, "OnResponseWorldRanking", DEFINE_PING.PING_SHORT, true));
    }

    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true);
        // All setup waits for the scale tween to finish, so no request is sent while the window is
        // still animating in.
        PlayTweenScaleAnim(mWinPrefabName, true, delegate()
        {
            SetWindowButton();
            InitRankTypeList();
            mCurType = (int)eRankType.eLevel;
            // Only a boxed int picks the start tab; for example Open(3) starts on PVP, and any
            // other param leaves eLevel. A type that is not in the tab list still gets requested,
            // but no tab is highlighted.
            if (param != null && param.GetType() == typeof(int))
                mCurType = (int)param;
            IntitRankTypeText();
            RequestRankingInfo();
        });
    }

    /// <summary>
    /// The close callback runs at most once per opening because it is cleared right after the call.
    /// </summary>
    private void CloseRankingWindow()
    {
        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }
        TweenWindowClose();
    }

    private void SetWindowButton()
    {
        UIButtonClose closeBtn = GetComponent<UIButtonClose>("close_button");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = CloseRankingWindow;
        }
    }

    /// <summary>
    /// Resets all state so a reopened window starts fresh. Stopping the coroutine keeps it from
    /// writing into rows after the window has closed.
    /// </summary>
    public override void OnClose()
    {
        mSelectObj = null;
        mRankTypeList.Clear();
        mRankingInfoList.Clear();
        mCurType = (int)eRankType.eMin;
        mbGuild = false;

        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
    }

    /// <summary>
    /// Walks eLevel through eWorldBattle. The two guild types are skipped when the player has no
    /// guild, and eWorldBattle is always skipped, so the list holds 6 tabs with a guild and 4
    /// without.
    /// </summary>
    private void InitRankTypeList()
    {
        mRankTypeList.Clear();
        eRankType start = eRankType.eMin;
        eRankType end = eRankType.eMax;
        bool bHaveGuild = CharacterGameData.Self.mRoleGuildData.HaveGuild();
        for (eRankType i = start + 1; i < end; ++i)
        {
            if (!bHaveGuild && (i == eRankType.eGuild || i == eRankType.eGuildStage))
                continue;
            if(i == eRankType.eWorldBattle)
                continue;
            mRankTypeList.Add(i);
        }
    }

    /// <summary>
    /// Sets the grid to exactly one child per tab and assumes the child list then has at least that
    /// many entries. It labels each tab and remembers the one that matches mCurType.
    /// </summary>
    private void IntitRankTypeText()
    {
        int index = 0;
        int count = mRankTypeList.Count;
        UIGrid grid = GetComponent<UIGrid>("grid");
        grid.MaxCount = count;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = childList[i].gameObject;
            eRankType rankType = mRankTypeList[i];
            string strRankTypeName = GetRankTypeName(rankType);
            GameCommon.SetAllLabelText(obj, strRankTypeName);

            // RankTypeButton reads this TYPE value back when the tab is clicked.
            GameCommon.GetButtonData(obj, "rank_type_button").set("TYPE", (int)rankType);
            bool bSelect = (mCurType == (int)rankType);
            GameCommon.SetUIVisiable(obj, bSelect, "select_info");
            if (bSelect)
            {
                index = i;
                mSelectObj = obj;
            }
        }
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
        if (scrollView != null)
        {
            // Scrolls only when the selected tab is off screen, using its share of the list. For
            // example, index 4 of 6 tabs gives a vertical drag amount of 4/6 ≈ 0.67; otherwise the
            // view is reset to its start.
            if (mSelectObj != null && !scrollView.panel.IsVisible(mSelectObj.transform.position))
            {
                float fDragAmount = (float)index / (float)count;
                scrollView.SetDragAmount(0, fDragAmount, false);
            }
            else
            {
                scrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Returns an empty string for eMin, eMax and any value not listed.
    /// </summary>
    private string GetRankTypeName(eRankType type)
    {
        string strName = string.Empty;
        switch (type)
        {
            case eRankType.eLevel:
                strName = GameCommon.Translate("等级");
                break;
            case eRankType.eFighPower:
                strName = GameCommon.Translate("战斗力");
                break;
            case eRankType.ePVP:
                strName = GameCommon.Translate("竞技场");
                break;
            case eRankType.eGuild:
                strName = GameCommon.Translate("公会");
                break;
            case eRankType.eGuildStage:
                strName = GameCommon.Translate("公会副本");
                break;
			case eRankType.eClimbTower:
				strName = GameCommon.Translate("试炼之塔");
			break;
			case eRankType.eWorldBattle:
				strName = GameCommon.Translate("跨服战");
				break;
        }
        return strName;
    }

    /// <summary>
    /// Maps the type to the server's sort field, with LEVEL as the fallback. It sets mbGuild before
    /// the request so the reply is parsed with the matching layout.
    /// </summary>
    private void RequestRankingInfo()
    {
        string field = "LEVEL";
        mbGuild = false;
        switch ((eRankType)mCurType)
        {
            case eRankType.eLevel:
                field = "LEVEL";
                break;
            case eRankType.eFighPower:
                field = "FIGHT_POWER";
                break;
            case eRankType.ePVP:
                field = "PVP_RANK";
                break;
            case eRankType.eGuild:
                field = "RANK_LEVEL";
                mbGuild = true;
                break;
            case eRankType.eGuildStage:
                field = "RANK_STAGE_PROGRESS";
                mbGuild = true;
                break;
            case eRankType.eClimbTower:
                field = "PROVED_LEVEL";
                break;
        }
        if (mbGuild)
        {
            // Guild rankings use a callback on this request object instead of a registered
            // handler, so the IsOpen check guards late replies.
            tNetEvent reqEvent = Net.StartEvent("CS_GuildRank") as tNetEvent;
            reqEvent.mOnResponseCallBack = delegate(tEvent response, tEvent request)
            {
                if (IsOpen()) { Refresh(response); }
            };
            reqEvent.set("RANKING_FIELD", field);
            reqEvent.Start();
        }
        else if (mCurType == (int)eRankType.eClimbTower)
        {
            tEvent reqEvent = Net.StartEvent("CS_ProvingTowerRank");
            reqEvent.set("RANKING_FIELD", field);
            reqEvent.Start();
        }
        else if (mCurType == (int)eRankType.eWorldBattle)
        {
            // The world battle request carries no sort field.
            tEvent reqEvent = Net.StartEvent("CS_RequestWorldBattleRanking");
            reqEvent.Start();
        }
        else
        {
            tEvent reqEvent = Net.StartEvent("CS_RequestRanking");
            reqEvent.set("RANKING_FIELD", field);
            reqEvent.Start();
        }
    }

    /// <summary>
    /// 响应跨服战积分排行的回调
    /// </summary>
    public void OnResponseWorldRanking(tEvent resp, tEvent request)
    {
        // Here RESULT is read as a bool, unlike the ERROR_CODE int read by the other reply
        // handlers.
        bool bResult = (bool)resp["RESULT"];
        if (bResult)
        {
            Refresh(resp);
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("获取跨服战排行信息失败"));
        }
    }

    /// <summary>
    /// The order matters: ShowRankingInfo draws from the list that InitRankingInfoList fills, and
    /// both read mbGuild and mCurType as set by the last request. It returns false without drawing
    /// anything when param is not a tEvent.
    /// </summary>
    public override bool Refresh(object param)
    {
        tEvent respEvt = param as tEvent;
        if (respEvt == null)
            return false;
        ShowLabel();
        InitRankingInfoList(respEvt);
        ShowTitleNumAndSelfInfo(respEvt);
        ShowRankingInfo();
        return true;
    }

    private void ShowLabel()
    {
        GameObject obj = GetSub("self_info");
        // In guild mode the name and occupation slots show the guild's name and level instead of
        // the player's.
        string strName = mbGuild ? CharacterGameData.Self.mRoleGuildData.mName : CharacterGameData.Self.mRoleBaseData.mName;
        int occupation = CharacterGameData.Self.mRoleBaseData.mProfession;
        string strOccupation = mbGuild ? CharacterGameData.Self.mRoleGuildData.mLevel.ToString() : UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)occupation);
        GameCommon.SetUIText(obj, "self_name", strName);
        GameCommon.SetUIText(obj, "self_text", mbGuild ? GameCommon.Translate("我的公会") : GameCommon.Translate("我的排行"));
        GameCommon.SetUIText(obj, "self_occupation", strOccupation);

        obj = GetSub("title_info");
        GameCommon.SetUIText(obj, "title_rank", GameCommon.Translate("排名"));
        GameCommon.SetUIText(obj, "title_name", mbGuild ?  GameCommon.Translate("公会名") :GameCommon.Translate("玩家名"));
        GameCommon.SetUIText(obj, "title_occupation", mbGuild ? GameCommon.Translate("等级") : GameCommon.Translate("职业"));
    }

    private void InitRankingInfoList(tEvent respEvt)
    {
        // SELF is the player's own 1-based rank, which is matched against each row's position
        // below.
        int nSelf = (int)respEvt.get("SELF");
        mRankingInfoList.Clear();
        DataBuffer strBuffer = respEvt.getObject("RANKING_LIST") as DataBuffer;
        int count = 0;
        // The buffer holds an int count and then count records. Guild records hold id, name, icon,
        // level, exp and stage progress. World battle records hold name, occupation, level and a
        // short value. All other records hold id, name, level, occupation, fight power and an int
        // pvp rank. Reading with the wrong layout misaligns every later record.
        strBuffer.seek(0);
        strBuffer.read(out count);
        string strName = string.Empty;
        int iDBid = 0, iLevel = 0;
        // The mode is fixed for one parse, so fields that the current layout does not read stay 0
        // for every row.
        int iOccupation = 0, iFightPower = 0, iPvpRank = 0, iExp = 0, iStagePrgress = 0, iGuildIconIndex = 0;
        short sPvpRank = 0;
        for (int i = 0; i < count; ++i)
        {
            if (mbGuild)
            {
                strBuffer.read(out iDBid);
                strBuffer.readString(out strName);
                strBuffer.read(out iGuildIconIndex);
                strBuffer.read(out iLevel);
                strBuffer.read(out iExp);
                strBuffer.read(out iStagePrgress);
            }
            else if (mCurType == (int)eRankType.eWorldBattle)
            {
                strBuffer.readString(out strName);
                strBuffer.read(out iOccupation);
                strBuffer.read(out iLevel);
                // The short is widened to int and kept in mPvpRank.
                strBuffer.read(out sPvpRank);
                iPvpRank = sPvpRank;
            }
            else
            {
                strBuffer.read(out iDBid);
                strBuffer.readString(out strName);
                strBuffer.read(out iLevel);
                strBuffer.read(out iOccupation);
                strBuffer.read(out iFightPower);
                strBuffer.read(out iPvpRank);
            }
            RankInfo info = new RankInfo();
            info.mDBId = iDBid;
            info.mLevel = iLevel;
            info.mOccupation = iOccupation;
            info.mName = strName;
            info.mFightPower = iFightPower;
            info.mPvpRank = iPvpRank;
            // A row's rank is its position in the buffer, so the server's order sets the ranks.
            // For example, the third record gets rank 3 and is flagged as self when SELF is 3.
            info.mRank = i + 1;
            info.mExp = iExp;
            info.mStagePrgress = iStagePrgress;
            info.mGuildIconIndex = iGuildIconIndex;
            info.mbSelf = info.mRank == nSelf;
            mRankingInfoList.Add(info);
        }
        // Sorts by mRank.
        mRankingInfoList.Sort(delegate (RankInfo lhs1, RankInfo lhs2)
            {
                return lhs1.mRank.CompareTo(lhs2.mRank);
            });
    }

    private void ShowTitleNumAndSelfInfo(tEvent respEvt)
    {
        // The header defaults to a level label with the player's level, and PVP shares the fight
        // power display. Guild stage and climb tower read the player's own value from the reply as
        // a string, while world battle leaves the text empty and shows a stage icon instead.
        string strNum = GameCommon.Translate("等级");
        string numValue = string.Format("Lv.{0}", CharacterGameData.Self.mRoleBaseData.mLevel);
        switch ((eRankType)mCurType)
        {
            case eRankType.eFighPower:
            case eRankType.ePVP:
                strNum = GameCommon.Translate("战斗力");
                numValue = Character.Self.mAttributeData.mFightPower.ToString();
                break;
            case eRankType.eGuild:
                strNum = GameCommon.Translate("经验");
                numValue = CharacterGameData.Self.mRoleGuildData.mExp.ToString();
                break;
            case eRankType.eGuildStage:
                strNum = GameCommon.Translate("副本进度");
                numValue = (string)respEvt.get("STAGE_PROGRESS");
                break;
		    case eRankType.eClimbTower:
			    strNum = GameCommon.Translate("通关层数");
                numValue = (string)respEvt.get("SELF_VALUE");
		    break;
            case eRankType.eWorldBattle:
                strNum = GameCommon.Translate("段位");
                numValue = string.Empty;
                break;
        }

        SetText("title_num", strNum);
        GameObject obj = GetSub("self_info");
        int nSelfRank = (int)respEvt.get("SELF");
        // A SELF of 0 or below shows a "not ranked" text; for example, 12 shows "12".
        string strSelfRank = nSelfRank <= 0 ? GameCommon.Translate("未上榜") : nSelfRank.ToString();
        GameCommon.SetUIText(obj, "self_rank", strSelfRank);
        GameCommon.SetUIText(obj, "self_num", numValue);

        bool bWorldBattle = (mCurType == (int)eRankType.eWorldBattle);
        GameObject crossServerInfoGo = GameCommon.FindObject(obj, "cross_server_info");
        if (crossServerInfoGo != null)
        {
            crossServerInfoGo.SetActiveBetter(bWorldBattle);
            if (bWorldBattle)
            {
                // For world battle, SELF_VALUE is unboxed as an int star value instead of a
                // string.
                ShowCrossServerStageInfo(crossServerInfoGo, (int)respEvt["SELF_VALUE"]);
            }
        }
    }

    private void ShowRankingInfo()
    {
        UIWrapContent warpContent = GetComponent<UIWrapContent>("rank_wrap");
        if (warpContent == null)
        {
            LOG.logError("Can not find UIWrapContent >>> rank_wrap");
            return;
        }
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
        // Any earlier fill is stopped first so two coroutines never write the same rows. The item
        // callback checks the index against the current list because rows are filled over time.
        mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(warpContent, mRankingInfoList.Count, delegate(GameObject itemObj, int iIndex)
        {
            if (mRankingInfoList == null || iIndex < 0 || mRankingInfoList.Count <= iIndex)
            {
                return;
            }
            ShowSingleRankingInfo(itemObj, mRankingInfoList[iIndex]);
        }));
    }

    /// <summary>
    /// Ranks 1 to 3 show only a medal icon. Higher ranks show their number in the normal or the
    /// self label. For example, rank 2 as self shows the second icon and self_bg with no number,
    /// and rank 7 as self shows "7" in self_rank_num.
    /// </summary>
    private void ShowSingleRankingInfo(GameObject obj, RankInfo info)
    {
        int nRank = info.mRank;
        GameCommon.SetUIVisiable(obj, nRank == 1, "first_icon");
        GameCommon.SetUIVisiable(obj, nRank == 2, "second_icon");
        GameCommon.SetUIVisiable(obj, nRank == 3, "third_icon");
        GameCommon.SetUIVisiable(obj, info.mbSelf, "self_bg");
        GameObject rankObj = GameCommon.FindObject(obj, "rank_num");
        rankObj.SetActiveBetter(nRank > 3 && !info.mbSelf);
        if (nRank > 3 && !info.mbSelf)
        {
            GameCommon.SetUIText(rankObj, string.Format("{0}", nRank));
        }
        GameObject selfRankObj = GameCommon.FindObject(obj, "self_rank_num");
        selfRankObj.SetActiveBetter(nRank > 3 && info.mbSelf);
        if (nRank > 3 && info.mbSelf)
        {
            GameCommon.SetUIText(selfRankObj, string.Format("{0}", nRank));
        }

        // An empty name skips the update, so the label keeps whatever text it already had.
        if (string.IsNullOrEmpty(info.mName) == false)
        {
            GameCommon.SetUIText(obj, "name", info.mName);
        }
        if (mbGuild)
        {
            GameCommon.SetUIText(obj, "occupation", info.mLevel.ToString());
        }
        else
        {
            GameCommon.SetUIText(obj, "occupation", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)info.mOccupation));
        }
        // The number column defaults to Lv.N. Climb tower shows mPvpRank, which is the last int of
        // the standard record layout.
        string strNum = string.Format("Lv.{0}", info.mLevel);
        bool bShowLv = true;
        switch ((eRankType)mCurType)
        {
            case eRankType.eFighPower:
            case eRankType.ePVP:
                strNum = info.mFightPower.ToString();
                break;
            case eRankType.eGuild:
                bShowLv = false;
                strNum = info.mExp.ToString();
                break;
            case eRankType.eGuildStage:
                bShowLv = false;
                strNum = info.mStagePrgress.ToString();
                break;
            case eRankType.eClimbTower:
                strNum = info.mPvpRank.ToString();
                break;
            case eRankType.eWorldBattle:
                strNum = string.Empty;
                break;
        }
        bool bWorldBattle = (mCurType == (int)eRankType.eWorldBattle);
        // The same stage widget is used in each row; world battle feeds it the row's mLevel.
        GameObject crossServerInfoGo = GameCommon.FindObject(obj, "cross_server_info");
        if (crossServerInfoGo != null)
        {
            crossServerInfoGo.SetActiveBetter(bWorldBattle);
            if (bWorldBattle)
            {
                ShowCrossServerStageInfo(crossServerInfoGo, info.mLevel);
            }
        }
        GameCommon.SetUIText(obj, "num", strNum);

        GameObject btnInfo = GameCommon.FindObject(obj, "rank_info_button");
        if (btnInfo != null)
        {
            UIButtonEvent btnEvent = btnInfo.GetComponent<UIButtonEvent>();
            if (btnEvent != null)
            {
                btnEvent.enabled = false;
                if (btnEvent.enabled)
                {
                    NiceData dataPass = btnEvent.mData;
                    dataPass.set("ID", info.mDBId);
                    dataPass.set("LEVEL", info.mLevel);
                    dataPass.set("PLAYER_NAME", info.mName);
                    dataPass.set("PROFESSION", info.mOccupation);
                    dataPass.set("ON_LINE", false);
                    dataPass.set("FORCE_CHECK_INFO", true);
                }
            }
        }
    }

    /// <summary>
    /// Converts a star value into a big and a small stage through
    /// WorldBattleWindow.ToWorldBattleLevel. The big stage picks the sprite named dw3_{n} in
    /// CrossServerWarAtlas, and the small stage is shown as a number.
    /// </summary>
    private void ShowCrossServerStageInfo(GameObject obj, int star)
    {
        if (obj == null)
        {
            return;
        }
        int smallLevel = 0;
        int bigLevel = WorldBattleWindow.ToWorldBattleLevel(star, out smallLevel);
        GameCommon.SetUISprite(obj, "big_stage_icon", "CrossServerWarAtlas", string.Format("dw3_{0}", bigLevel));
        GameCommon.SetUIText(obj, "small_stage", smallLevel.ToString());
    }

    /// <summary>
    /// Moves the highlight from the old tab to the new one, so only one tab shows select_info at a
    /// time.
    /// </summary>
    private void SelectSmallTypeObj(GameObject obj)
    {
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, false, "select_info");
        }
        mSelectObj = obj;
        GameCommon.SetUIVisiable(mSelectObj, true, "select_info");
    }

    /// <summary>
    /// Clicking the tab that is already current does nothing. Otherwise the highlight and mCurType
    /// change at once, but the rows stay as they are until the reply arrives and calls Refresh.
    /// </summary>
    public void RankTypeButton(NiceData data)
    {
        int iType = (int)data.get("TYPE");
        if (iType != mCurType)
        {
            GameObject obj = data.getObject("BUTTON") as GameObject;
            SelectSmallTypeObj(obj);
            mCurType = iType;
            RequestRankingInfo();
        }
    }
};
