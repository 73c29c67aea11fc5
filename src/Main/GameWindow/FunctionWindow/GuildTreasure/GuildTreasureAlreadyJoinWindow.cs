/*
 * Shows the guild treasure hunt the player has already joined, as either a personal view or a list
 * of the guild's other hunts, selected by meType. Refresh always resets to the personal view.
 * ShowType draws the tab buttons, and ShowInfo redraws both panels and the rob button, with each
 * panel hiding itself unless it matches meType. In the personal view, Update raises the shown
 * income locally between server requests, re-fetches the real figures every validation interval,
 * and scrolls the background images. The guild list is fetched once and cached in
 * mGuildTreasureList until a pickup or a drop countdown clears it, which forces a new request.
 */
using System.Collections.Generic;
using System;
using Logic;
using UnityEngine;

public class GuildTreasureAlreadyJoinWindow : tWindow
{
    /// <summary>
    /// The values are stored as ints on the tab buttons and come back through EndRob, so their
    /// order matters; eNone is 0, which EndRob ignores.
    /// </summary>
    enum eTreasureShowType
    { 
        eNone,

        // 展示个人宝藏
        eMy, 

        // 抢劫
        eRob, 

        // 展示公会宝藏
        eGuild, 
    }

    /// <summary>
    /// Character model for the personal view, created by ShowRoleObject and deleted through
    /// ObjectManager in OnClose.
    /// </summary>
    RoleObject mUIRole;

    // 目前正在展示的类型
    eTreasureShowType meType = eTreasureShowType.eNone;

    // 展示中的宝藏
    List<GuildTreasureData> mGuildTreasureList = null;

    // 我的宝藏(我已加入的)
    GuildTreasureData mTreasureData = null;

    /// <summary>
    /// Handle of the coroutine that fills the guild list; it is kept so that a new fill, or closing
    /// the window, can stop the old one before it writes into reused items.
    /// </summary>
    Coroutine mTweenWrapContent = null;

    #region 刷新我的宝藏统计值(不请求服务器, 模拟)

    /// <summary>
    /// Income label cached by RefreshMyTreasure; ShowCurrentIncomeNum looks it up again if it is
    /// still null.
    /// </summary>
    UILabel mCurIncomeNumLabel = null;

    // 当前数值真正+1的时间
    float mRefreshMyTreasureTime = 0;

    // 刷新间隔
    float mRefreshSpaceTime = 0;

    // 每次刷新增加的数值
    float mRefreshSpaceAddNum = 0;

    // 当前真实的数值
    float mRefreshCurGainNum = 0;

    // 向服务器校验真正的数值
    float mValidateSpaceTime = 0f;
    /// <summary>
    /// Realtime stamp of the last server validation; together with mValidateSpaceTime it schedules
    /// the next ValidateCurrentIncomNum in Update.
    /// </summary>
    float mValidateMyTreasureTime = 0f;

    #endregion

    #region 我的宝藏背景循环效果

    /// <summary>
    /// Images scrolled by LoopBg; mLoopSingleWidth is the width of one image, and mLoopAddWidth is
    /// the distance moved since the last wrap.
    /// </summary>
    List<GameObject> mLoopBgList = null;
    float mLoopSingleWidth = 0f;
    float mLoopAddWidth = 0f;

    #endregion

    /// <summary>
    /// Binds each button event name to the public method of this window with the given name through
    /// WindowEventFactory.
    /// </summary>
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_guild_treasure_already_join_back_button", new WindowEventFactory(this, "GuildTreasureBackButton"));
        Logic.EventCenter.StaticRegister("Button_guild_treasure_show_type_button", new WindowEventFactory(this, "GuildTreasureShowTypeButton"));
        Logic.EventCenter.StaticRegister("Button_guild_treasure_pickup_button", new WindowEventFactory(this, "GuildTreasurePickupButton"));
        Logic.EventCenter.StaticRegister("Button_guild_treasure_receive_button", new WindowEventFactory(this, "GuildTreasureReceiveButton"));
        Logic.EventCenter.StaticRegister("Button_guild_treasure_event_button", new WindowEventFactory(this, "GuildTreasureEventButton"));
        Logic.EventCenter.StaticRegister("Button_guild_treasure_rob_button", new WindowEventFactory(this, "GuildTreasureRobButton"));
    }

    /// <summary>
    /// Returns every field to its starting state so the next open starts fresh: the guild list and
    /// personal data are requested again, zero intervals switch off both timer checks in Update,
    /// and the background images are collected again.
    /// </summary>
    public override void OnClose()
    {
        meType = eTreasureShowType.eNone;
        if (mGuildTreasureList != null)
        {
            mGuildTreasureList.Clear();
        }
        mGuildTreasureList = null;
        mTreasureData = null;
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }

        #region 刷新我的宝藏统计值(不请求服务器, 模拟)

        mCurIncomeNumLabel = null;
        mRefreshMyTreasureTime = 0;
        mRefreshSpaceTime = 0;
        mRefreshSpaceAddNum = 0;
        mRefreshCurGainNum = 0;
        mValidateMyTreasureTime = 0;
        mValidateSpaceTime = 0;

        #endregion

        if (mUIRole != null)
        {
            // The model is found by its key in ShowRoleObject, so deleting it here lets that
            // method create a new one on the next open.
            ObjectManager.Self.DeleteObject(mUIRole);
            mUIRole = null;
        }

        #region 我的宝藏背景循环效果

        if (mLoopBgList != null)
        {
            mLoopBgList.Clear();
        }
        mLoopBgList = null;
        mLoopSingleWidth = 0f;
        mLoopAddWidth = 0f;

        #endregion
    }

    /// <summary>
    /// Tells MyGuildWindow to show its treasure info, draws the personal view, and then starts the
    /// per-frame Update.
    /// </summary>
    public override void OnOpen()
    {
        MyGuildWindow mgw = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if (mgw != null)
        {
            mgw.VisibleGuildTreasureInfo(true);
        }
        Refresh(null);

        StartUpdate();
    }

    /// <summary>
    /// Ignores param and always resets to the personal view, so a refresh from outside never lands
    /// on the guild list.
    /// </summary>
    public override bool Refresh(object param)
    {
        meType = eTreasureShowType.eMy;

        ShowType();
        this.ShowInfo();

        return true;
    }

    /// <summary>
    /// Does its work only in the personal view while the hunt data exists and is not complete;
    /// otherwise it only reports whether the window is open. Both timers use
    /// Time.realtimeSinceStartup, so they are not affected by Time.timeScale.
    /// </summary>
    public override bool Update(float secondTime)
    {
        if (meType != eTreasureShowType.eMy)
        {
            return this.IsOpen();
        }

        if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null)
        {
            if (!CharacterGameData.Self.mRoleGuildData.mTreasureData.mbComplete)
            {
                #region 刷新我的宝藏统计值(不请求服务器, 模拟)

                // Example: with SPEED 2 the tick interval is 30 seconds, so every 30 real seconds
                // the shown income rises by one unit without a server request.
                if (mRefreshSpaceTime > 0f && (mRefreshMyTreasureTime + mRefreshSpaceTime) <= Time.realtimeSinceStartup)
                {
                    mRefreshMyTreasureTime = Time.realtimeSinceStartup;
                    RefreshCurrentIncomNum();
                }

                // 校验真实数值
                if (mValidateSpaceTime > 0f && (mValidateMyTreasureTime + mValidateSpaceTime) <= Time.realtimeSinceStartup)
                {
                    mValidateMyTreasureTime = Time.realtimeSinceStartup;
                    ValidateCurrentIncomNum();
                }

                // The background scrolls only while the hunt is still running.
                LoopBg();

                #endregion
            }
        }

        return this.IsOpen();
    }

    #region Show View

    /// <summary>
    /// Fills the first two children of type_grid with the My and Guild tabs; eRob has no tab.
    /// select_info is shown only on the tab equal to meType, and each button stores its enum value
    /// as TYPE for GuildTreasureShowTypeButton.
    /// </summary>
    void ShowType()
    { 
        List<eTreasureShowType> showTypes = new List<eTreasureShowType>();
        showTypes.Add(eTreasureShowType.eMy);
        showTypes.Add(eTreasureShowType.eGuild);

        var searchGrid = this.GetComponent<UIGrid>("type_grid");
        searchGrid.MaxCount = showTypes.Count;

        List<Transform> searchGridChildArray = searchGrid.GetChildList();
        for (int index = 0; index < showTypes.Count; ++index)
        {
            var goClass = searchGridChildArray[index].gameObject;
            eTreasureShowType showType = showTypes[index];
            GameCommon.SetUIVisiable(goClass, "select_info", showType == meType);
            GameCommon.SetAllLabelText(goClass, GetTypeName(showType));
            GameCommon.GetButtonData(goClass, "guild_treasure_show_type_button").set("TYPE", (int)showType);
        }
    }

    /// <summary>
    /// Returns an empty string for eNone and eRob, which have no tab.
    /// </summary>
    string GetTypeName(eTreasureShowType eType)
    { 
        string strType = string.Empty;
        if (eType == eTreasureShowType.eMy)
        {
            strType = GameCommon.Translate("我的队伍");
        }
        else if (eType == eTreasureShowType.eGuild)
        {
            strType = GameCommon.Translate("公会队伍");
        }

        return strType;
    }

    /// <summary>
    /// Each callee checks meType itself, so calling all three redraws whichever panel is active and
    /// hides the other.
    /// </summary>
    void ShowInfo()
    {
        ShowMyTreasure();
        ShowGuildTreasure();
        ShowRobButtonInfo();
    }

    /// <summary>
    /// Remaining robs are the configured total minus mRobCount, clamped at 0; for example, a total
    /// of 3 with 5 used shows 0/3. The remaining count is stored as COUNT for
    /// GuildTreasureRobButton. The button is yellow only when the player's DBID equals the hunt's
    /// mSuonerDBID, and gray otherwise.
    /// </summary>
    void ShowRobButtonInfo()
    { 
        int robCount = 0;
        if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null)
        {
            robCount = CharacterGameData.Self.mRoleGuildData.mTreasureData.mRobCount;
        }

        int totalRobCount = GetTotalRobCount();
        int leftCount = totalRobCount - robCount;

        leftCount = Math.Max(0, leftCount);

        GameObject goTypeButton = GetSub("guild_treasure_rob_button");
        if (goTypeButton != null)
        {
            SetAllLabels(goTypeButton, String.Format(GameCommon.Translate("打劫({0}/{1})"), leftCount, totalRobCount));
            GameCommon.GetButtonData(goTypeButton).set("COUNT", leftCount);
            eButtonLabelOutlineColor outColor = eButtonLabelOutlineColor.eGray;
            if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null && CharacterGameData.Self.mRoleGuildData.mTreasureData.mSuonerDBID == CharacterGameData.Self.mRoleBaseData.mDBID)
            {
                outColor = eButtonLabelOutlineColor.eYellow;
            }

            UICommon.SetButtonInfo(goTypeButton, outColor);
        }
    }

    /// <summary>
    /// Reads GUILD_TREASURE_ROB_COUNT / VALUE from the global config on every call, so config
    /// changes show up on the next redraw.
    /// </summary>
    int GetTotalRobCount()
    { 
        int count = (int)DataCenter.mGlobalConfig.GetData("GUILD_TREASURE_ROB_COUNT", "VALUE");
        return count;
    }

    /// <summary>
    /// Hides the guild panel unless the guild tab is active; when it is visible, it fetches the
    /// list or reuses the cached one.
    /// </summary>
    void ShowGuildTreasure()
    {
        var type = eTreasureShowType.eGuild;
        bool bVisible = (meType == type);
        GameObject goInfo = GetSub("guld_treasure_info");
        goInfo.SetActiveBetter(bVisible);

        if (!bVisible)
        {
            return;
        }

        RequestGuildTreasure();
    }

    /// <summary>
    /// A null list means not loaded yet or invalidated. On error the list stays null, so the next
    /// show sends the request again.
    /// </summary>
    void RequestGuildTreasure()
    {
        // 第一次请求列表
        if (mGuildTreasureList == null)
        {
            RoleGuildData.RequestTreasureListToPickup((ERROR_CODE error, List<GuildTreasureData> list) =>
            {
                if (error != ERROR_CODE.ERROR_NONE)
                {
                    UI.ShowTopMessage(error);
                    return;
                }

                mGuildTreasureList = list;
                RefreshGuildTreasure();
            });
        }
        else
        {
            RefreshGuildTreasure();
        }
    }

    /// <summary>
    /// Sorts the cached list in place, then restarts the animated fill with one item per entry. The
    /// item callback checks the list and the index again because it runs over later frames, when
    /// the list may already have been cleared or replaced.
    /// </summary>
    void RefreshGuildTreasure()
    {
        GameObject goObj = GetSub("guld_treasure_info");

        mGuildTreasureList.Sort(SortGuildTreasure);

        UIWrapContent wrapContent = GameCommon.FindComponent<UIWrapContent>(goObj, "wrap");

        // 刷新数量
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }

        mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(wrapContent, mGuildTreasureList.Count, (GameObject item, int itemIndex) =>
        {
            if (mGuildTreasureList != null)
            {
                if (itemIndex >= 0 && mGuildTreasureList.Count > itemIndex)
                {
                    ShowSingleTreasureInfo(item, mGuildTreasureList[itemIndex]);
                }
            }
        }));
    }

    /// <summary>
    /// Draws one hunt entry: icon and tip data from the record's TREASURE_TYPE and TREASURE_INDEX,
    /// the starter's name in green, the dropped amount, a countdown to the next drop, the member
    /// count, and a pickup button that carries the whole data object. Entries without a record are
    /// left as they are.
    /// </summary>
    void ShowSingleTreasureInfo(GameObject obj, GuildTreasureData data)
    { 
        if (obj == null || data == null)
        {
            return;
        }

        DataTable.DataRecord record = data.mRecord;
        if (record == null)
        {
            return;
        }

        int treasureType = (int)record["TREASURE_TYPE"];
        int treasureIndex = (int)record["TREASURE_INDEX"];

        GameObject goSmallTip = GameCommon.FindObject(obj, "small_tips_button");
        GameCommon.GetButtonData(goSmallTip).set("TYPE", treasureType);
        GameCommon.GetButtonData(goSmallTip).set("INDEX", treasureIndex);
        UICommon.SetResSprite(goSmallTip, "icon", treasureType, treasureIndex);
        UICommon.SetResFrameSprite(goSmallTip, "frame_icon", treasureType, treasureIndex, -1);

        #region 创建者姓名

        string strGreen = GameCommon.GetStrColorByRGB(175, 255, 114);
        GameCommon.SetUIText(obj, "name", String.Format(GameCommon.Translate("{0}{1}[-]的寻宝团"), strGreen, data.mSuonerName));

        #endregion

        #region 当前遗落资源数

        UICommon.SetResSprite(obj, "discard_icon", treasureType, treasureIndex);
        GameCommon.SetUIText(obj, "discard_num", data.mDiscardNum.ToString());

        // When this countdown ends, DiscardTimeCDOver drops the cached list so that new drop
        // amounts are requested.
        tWindow.SetCountdown(obj, "next_time", data.mNextDiscardTime, new CallBack(this, "DiscardTimeCDOver", null));

        // 成员数量
        GameCommon.SetUIText(obj, "member_count", string.Format("{0}/{1}", data.mMemberCount, data.GetMaxMemberCount()));

        #endregion

        #region 拾取

        GameObject goButton = GameCommon.FindObject(obj, "guild_treasure_pickup_button");
        GameCommon.GetButtonData(goButton).set("DATA", data);

        // The button is gray when the entry was already picked or nothing is left;
        // GuildTreasurePickupButton repeats both checks and shows a message.
        var outColor = eButtonLabelOutlineColor.eYellow;
        if (data.mPickState || data.mDiscardNum <= 0)
        {
            outColor = eButtonLabelOutlineColor.eGray;
        }
        UICommon.SetButtonInfo(goButton, outColor);

        #endregion
    }

    /// <summary>
    /// Compares first by pick state and then by drop amount, with the direction of each set by its
    /// third argument; the combining is done by UICommon.SortList.
    /// </summary>
    int SortGuildTreasure(GuildTreasureData a, GuildTreasureData b)
    {
        SortListParam sortNoPickFirst = new SortListParam(a.mPickState, b.mPickState, true);
        SortListParam sortCount = new SortListParam(a.mDiscardNum, b.mDiscardNum, false);
        return UICommon.SortList(new SortListParam[] { sortNoPickFirst, sortCount });
    }

    /// <summary>
    /// Countdown callback; nulling the list makes ShowGuildTreasure request a new one, but only
    /// while the guild tab is active.
    /// </summary>
    public void DiscardTimeCDOver(object obj)
    {
        if (mGuildTreasureList != null)
        {
            mGuildTreasureList.Clear();
        }
        mGuildTreasureList = null;

        ShowGuildTreasure();
    }

    /// <summary>
    /// Passing false keeps whatever mTreasureData this window already holds: the first show after
    /// opening, when it is null, asks the server, and later tab switches redraw from the held
    /// object.
    /// </summary>
    void ShowMyTreasure()
    {
        GameObject goObj = GetSub("my_treasure_info");
        var type = eTreasureShowType.eMy;
        bool bVisible = (meType == type);

        goObj.SetActiveBetter(bVisible);
        if (!bVisible)
        {
            return;
        }

        InitLoopBgObj();
        RequestMyTreasureData(false);
    }

    /// <summary>
    /// With bFromLocal true it first copies the shared hunt data. A null mTreasureData sends the
    /// server request, whose result is stored in the shared data, restarts the simulated income
    /// from mCurGainNum, and recomputes both intervals; otherwise it only redraws. Only the request
    /// path resets the timers.
    /// </summary>
    void RequestMyTreasureData(bool bFromLocal = true)
    {
        if (bFromLocal)
        {
            mTreasureData = CharacterGameData.Self.mRoleGuildData.mTreasureData;
        }

        if (mTreasureData == null)
        {
            RoleGuildData.RequestMyTreasure((ERROR_CODE error, GuildTreasureData data)=>
            {
                if (error != ERROR_CODE.ERROR_NONE)
                {
                    UI.ShowTopMessage(error);
                    return;
                }

                CharacterGameData.Self.mRoleGuildData.InitTreasureData(data);

                mTreasureData = data;
                mRefreshCurGainNum = mTreasureData.mCurGainNum;
                InitValidateAndRefreshSpaceTime();

                RefreshMyTreasure();
                ShowRoleObject();
            });
        }
        else
        {
            RefreshMyTreasure();
            ShowRoleObject();
        }
    }

    /// <summary>
    /// Shows complete_info or detail_info according to mbComplete; the detail fields are written
    /// only while the hunt is incomplete.
    /// </summary>
    void RefreshMyTreasure()
    {
        if (mTreasureData == null)
        {
            return;
        }

        GameObject goObj = GetSub("my_treasure_info");
        bool bComplete = mTreasureData.mbComplete;

        GameObject goComplete = GameCommon.FindObject(goObj, "complete_info");
        GameObject goDetail = GameCommon.FindObject(goObj, "detail_info");

        goComplete.SetActiveBetter(bComplete);
        goDetail.SetActiveBetter(!bComplete);

        if (!bComplete)
        {
            int treasureType = (int)mTreasureData.mRecord["TREASURE_TYPE"];
            int treasureIndex = (int)mTreasureData.mRecord["TREASURE_INDEX"];

            // 当前累计收益
            UILabel labelTmp = GameCommon.FindComponent<UILabel>(goDetail, "income_num");
            if (labelTmp != null)
            {
                labelTmp.text = mTreasureData.mCurGainNum.ToString();

                // The cached label lets each simulated tick update the text without searching the
                // hierarchy.
                mCurIncomeNumLabel = labelTmp;
            }
            UICommon.SetResSprite(goDetail, "income_icon", treasureType, treasureIndex);

            // 收益速度
            labelTmp = GameCommon.FindComponent<UILabel>(goDetail, "income_speed_num");
            if (labelTmp != null)
            {
                // SPEED is shown as an amount per minute; the same value drives the tick interval
                // in InitValidateAndRefreshSpaceTime.
                float speed = (float)mTreasureData.mRecord["SPEED"];
                labelTmp.text = String.Format(GameCommon.Translate("{0}/分"), speed);
                UICommon.SetResSprite(labelTmp.gameObject, "income_speed_icon", treasureType, treasureIndex);
            }

            // 下次收益
            tWindow.SetCountdown(goObj, "time", mTreasureData.mNextGetTreasureTime, new CallBack(this, "MyTreasureCdOver", null));

            // 战力
            GameCommon.SetUIText(goObj, "fight_power", mTreasureData.mTotalFightPower.ToString());

            // 成员数量
            GameCommon.SetUIText(goObj, "member_count", string.Format("{0}/{1}", mTreasureData.mMemberCount, mTreasureData.GetMaxMemberCount()));
        }
    }

    /// <summary>
    /// Writes the current mCurGainNum into the income label, finding the label first if it has not
    /// been cached.
    /// </summary>
    void ShowCurrentIncomeNum()
    {
        if (mTreasureData == null)
        {
            return;
        }

        // 刷新收益
        if (mCurIncomeNumLabel == null)
        {
            GameObject goObj = GetSub("my_treasure_info");
            GameObject goDetail = GameCommon.FindObject(goObj, "detail_info");
            mCurIncomeNumLabel = GameCommon.FindComponent<UILabel>(goDetail, "income_num");
        }

        if (mCurIncomeNumLabel != null)
        {
            mCurIncomeNumLabel.text = mTreasureData.mCurGainNum.ToString();
        }
    }

    /// <summary>
    /// When the next-income countdown ends, dropping the data makes RequestMyTreasureData ask the
    /// server, which also resets the simulation to the server's value.
    /// </summary>
    public void MyTreasureCdOver(object obj)
    {
        mTreasureData = null;
        RequestMyTreasureData(false);
    }

    /// <summary>
    /// Interval = 60 / SPEED seconds, at least 1; increment = SPEED / 60 × interval. For example,
    /// SPEED 120 gives 0.5, clamped to 1, with an increment of 2. With SPEED 0 or less the tick
    /// stays off. Validation runs every 30 seconds, or at the tick interval if that is longer; for
    /// example, SPEED 1 gives 60.
    /// </summary>
    void InitValidateAndRefreshSpaceTime()
    {
        // reset
        mRefreshSpaceTime = 0f;
        mValidateSpaceTime = 30f;

        if (mTreasureData == null)
        {
            return;
        }

        float speed = (float)mTreasureData.mRecord["SPEED"];
        if (speed > 0f)
        {
            float time = 60f / speed;        //1分钟/speed = XX秒
            time = Mathf.Max(1f, time);

            mRefreshSpaceTime = time;
            mRefreshSpaceAddNum = (speed / 60f) * time;
        }

        mValidateSpaceTime = Math.Max(mValidateSpaceTime, mRefreshSpaceTime);
    }

    /// <summary>
    /// The float total is kept apart from the data so that fractional increments add up; the data
    /// gets the truncated int. Example: SPEED 90 adds 1.5 per second, shown as 1, 3, 4, 6.
    /// </summary>
    void RefreshCurrentIncomNum()
    {
        if (mTreasureData == null)
        {
            return;
        }

        mRefreshCurGainNum += mRefreshSpaceAddNum;
        mTreasureData.mCurGainNum = (int)mRefreshCurGainNum;

        ShowCurrentIncomeNum();
    }

    // 向服务器真正获取校验数值
    void ValidateCurrentIncomNum()
    {
        // Replaces the locally simulated count with the server's value and restarts both timers
        // from that reply.
        mTreasureData = null;
        RequestMyTreasureData(false);
    }

    #endregion

    #region mrole

    /// <summary>
    /// Plays the idle animation when there is no hunt data or the hunt is complete, and the run
    /// animation while it is in progress. The model is created only when nothing is registered
    /// under key -590; it is scaled 80 times and placed under role_point.
    /// </summary>
    void ShowRoleObject()
    {
        bool bIdle = true;

        if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null)
        {
            bIdle = CharacterGameData.Self.mRoleGuildData.mTreasureData.mbComplete;
        }

        int nKey = -590;

        if (ObjectManager.Self.GetObject(nKey) == null)
        {
            mUIRole = UICommon.CreatUIRoleObject(Character.Self.mConfigIndex, nKey, Character.Self, GetSub("role_point"), 8);
            mUIRole.mMainObject.transform.localScale = Vector3.one * 80f;
        }

        if (mUIRole != null)
        {
            mUIRole.PlayAnim(bIdle ? CommonParam.IdleAnimName : CommonParam.RunAnimName, true);
        }
    }

    #endregion

    #region 背后循环的图片展示效果

    /// <summary>
    /// Collects loop_bg_1 to loop_bg_3 once and lays them side by side from x = -400, using the
    /// width of the first UITexture found. For example, a width of 512 gives x = -400, 112, 624.
    /// </summary>
    void InitLoopBgObj()
    {
        if (mLoopBgList == null)
        {
            mLoopBgList = new List<GameObject>();

            GameObject goTmp = null;
            for (var i=1; i<4; i++)
            {
                goTmp = GetSub(string.Format("loop_bg_{0}", i));
                if (goTmp == null)
                {
                    continue;
                }

                if (mLoopSingleWidth == 0f)
                {
                    mLoopSingleWidth = goTmp.GetComponent<UITexture>().width;
                }

                // 初始化位置
                goTmp.transform.localPosition = new Vector3(-400 + (mLoopSingleWidth * (i - 1)), 0f, 0f);

                mLoopBgList.Add(goTmp);
            }
        }
    }

    /// <summary>
    /// Moves all images left at 150 units per second of scaled time. Each time the total shift
    /// reaches one width, the leftmost image jumps right by width × count. Example: with three
    /// 512-wide images, after about 3.4 s the image at -400 reaches -912 and moves to 624, behind
    /// the others.
    /// </summary>
    void LoopBg()
    {
        if (mLoopBgList == null)
        {
            return;
        }

        // 移动
        float addX = Time.deltaTime * 150f;
        for (var i = 0; i < mLoopBgList.Count; i++)
        {
            mLoopBgList[i].transform.localPosition += new Vector3(-addX, 0f, 0f);
        }

        // 累计
        mLoopAddWidth += addX;

        // 超出边界, 后移
        if (mLoopAddWidth >= mLoopSingleWidth)
        {
            mLoopAddWidth = 0f;

            GameObject goLeftMost = null;
            for (var i = 0; i < mLoopBgList.Count; i++)
            {
                if (goLeftMost == null)
                {
                    goLeftMost = mLoopBgList[i];
                }
                else
                {
                    if (goLeftMost.transform.localPosition.x > mLoopBgList[i].transform.localPosition.x)
                    {
                        goLeftMost = mLoopBgList[i];
                    }
                }
            }

            if (goLeftMost != null)
            {
                goLeftMost.transform.localPosition += new Vector3(mLoopSingleWidth * mLoopBgList.Count, 0f, 0f);
            }
        }
    }

    #endregion

    // 开始打劫
    public void StartRob(int treasureID)
    {
        // The view before the switch is saved as an int and handed to the result window as
        // BEFORE_ROB_TYPE; EndRob accepts such a value to restore it. While in eRob, ShowInfo
        // hides both panels.
        int oldType = (int)meType;
        meType = eTreasureShowType.eRob;
        this.ShowInfo();

        // The local rob count is raised for every reply, before the error is checked, and the rob
        // button is redrawn only if this window is still open.
        RoleGuildData.RequestRobTreasure(treasureID, (ERROR_CODE error)=>
        {
            // 变更打劫次数
            if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null)
            { 
                CharacterGameData.Self.mRoleGuildData.mTreasureData.mRobCount++;

                if (IsOpen())
                {
                    ShowRobButtonInfo();
                }
            }

            bool bSuccessed = true;
            if (error != ERROR_CODE.ERROR_NONE)
            {
                // ERROR_GUILD_TREASURE_ROB_FAILED counts as a lost rob and still opens the result
                // window with false; any other error only shows a message and leaves the view in
                // eRob.
                if (error == ERROR_CODE.ERROR_GUILD_TREASURE_ROB_FAILED)
                {
                    bSuccessed = false;
                }
                else
                {
                    UI.ShowTopMessage(error);
                    return;
                }
            }

            tWindow window = UI.GetWindow("GuildTreasureRobResultWindow");
            if (window != null)
            {
                window.set("BEFORE_ROB_TYPE", oldType);
                window.Open(bSuccessed);
            }
        });
    }

    // 结束打劫
    public void EndRob(int type)
    { 
        // Values of 0 or below, which is eNone, are ignored; otherwise the value becomes meType
        // and the panels are redrawn, but the tab buttons are not.
        if (type <= 0)
        {
            return;
        }

        meType = (eTreasureShowType)type;
        this.ShowInfo();
    }

    #region ui

    /// <summary>
    /// Closes only if the function window actually opened, then hides MyGuildWindow's treasure
    /// info, undoing what OnOpen set.
    /// </summary>
    public void GuildTreasureBackButton(NiceData data)
    {
        if (UI.OpenWindow("MyGuildFunctionInfoWindow") != null)
        {
            this.Close();

            MyGuildWindow mgw = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (mgw != null)
            {
                mgw.VisibleGuildTreasureInfo(false);
            }
        }
    }

    /// <summary>
    /// Clicking the tab that is already active does nothing; any other tab redraws the tabs and the
    /// panels.
    /// </summary>
    public void GuildTreasureShowTypeButton(NiceData data)
    {
        int n = (int)data.get("TYPE");
        eTreasureShowType newType = (eTreasureShowType)n;
        if (newType == meType)
        {
            return;
        }

        meType = newType;
        ShowType();

        this.ShowInfo();
    }

    /// <summary>
    /// Checks the pick state and the remaining drop locally before asking the server. On success it
    /// shows the amount picked (PICKED) and the other side's award (AWARD), then drops the cached
    /// list so it reloads with the new state.
    /// </summary>
    public void GuildTreasurePickupButton(NiceData data)
    {
        GuildTreasureData treasureData = data.getObject("DATA") as GuildTreasureData;
        if (treasureData == null)
        {
            return;
        }

        if (treasureData.mPickState)
        {
            UI.ShowTopMessage(GameCommon.Translate("你已经拾取过了,给别人留点吧"));
            return;
        }

        if (treasureData.mDiscardNum <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("本次遗落已经被拾取完了,等下次再来拾取吧"));
            return;
        }

        int treasureID = treasureData.mID;

        RoleGuildData.RequestPickupTreasure(treasureID, (ERROR_CODE error, Logic.tEvent rsp) => {
            if(error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }

            int resType = (int)treasureData.mRecord["TREASURE_TYPE"];
            int resIndex = (int)treasureData.mRecord["TREASURE_INDEX"];

            int num = (int)rsp["PICKED"];
            int otherAddNum = (int)rsp["AWARD"];
            string resName = UICommon.GetResourceName(resType, resIndex);

            // 提示
            UI.ShowTopMessage(String.Format(GameCommon.Translate("拾取成功,获得{0}x{1}。 对方获得{2}x{3}"), resName, num, resName, otherAddNum));

            if (mGuildTreasureList != null)
            {
                mGuildTreasureList.Clear();
            }
            mGuildTreasureList = null;

            ShowGuildTreasure();
        });
    }

    // 领取宝物
    public void GuildTreasureReceiveButton(NiceData data)
    {
        // The reward message appears only when both the type and the amount are positive. The
        // shared hunt data is cleared before switching to GuildTreasureNotJoinWindow, and this
        // window closes only if that one opened.
        RoleGuildData.RequestSettleMyTreasure((ERROR_CODE error, Logic.tEvent rsp) => {
            if (error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }

            int resType = (int)rsp["RES_TYPE"];
            int resId = (int)rsp["RES_ID"];
            int resNum = (int)rsp["RES_NUM"];
            if (resType > 0 && resNum > 0)
            {
                string resName = UICommon.GetResourceName(resType, resId);
                UI.ShowTopMessage(string.Format(GameCommon.Translate("本次寻宝结束,共获得{0}x{1}"), resName, resNum));
            }

            // 清除宝藏数据
            CharacterGameData.Self.mRoleGuildData.mTreasureData = null;

            // 返回宝藏界面
            if (UI.OpenWindow("GuildTreasureNotJoinWindow") != null)
            {
                this.Close();
            }
        });
    }

    // 宝藏事件
    public void GuildTreasureEventButton(NiceData data)
    {
        UI.OpenWindow("GuildTreasureEventWindow");
    }

    /// <summary>
    /// Uses the COUNT stored by the last ShowRobButtonInfo. Only the hunt starter, matched by DBID,
    /// may open the rob window; other players get a message.
    /// </summary>
    public void GuildTreasureRobButton(NiceData data)
    {
        int count = (int)data.get("COUNT");
        if (count <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("次数不足"));
            return;
        }

        if (CharacterGameData.Self.mRoleGuildData.mTreasureData == null)
        {
            return;
        }

        if (CharacterGameData.Self.mRoleGuildData.mTreasureData.mSuonerDBID == CharacterGameData.Self.mRoleBaseData.mDBID)
        {
            UI.OpenWindow("GuildTreasureRobWindow");
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("只有发起者才能抢劫"));
        }
    }

    #endregion
}
