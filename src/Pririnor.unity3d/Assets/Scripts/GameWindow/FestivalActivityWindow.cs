/*
 * Shows one festival topic's welfare activities as a list of left-hand slots and a right-hand
 * panel for the selected activity. Open takes an int topic ID, checks that the topic has activity
 * data, and asks the server for cash data. The response rebuilds the panel registry, then the left
 * slots, then the selection, the visible panel and the active-time block, in that order. Left-slot
 * clicks switch mCurWelfareID and redraw from cached data. Claim buttons send CS_GetCashReward and
 * then re-request data, but they redraw only if that activity is still the selected one.
 */
using System.Collections.Generic;
using System;
using Logic;
using UnityEngine;

public class FestivalActivityWindow : tWindow
{
    /// <summary>
    /// Pairs a cash type with its right-hand panel object and the method that fills it.
    /// InitRightInfo adds one entry for each panel found under "right".
    /// </summary>
    private class FestivalRightInfo
    {
        /// <summary>
        /// The key that matches an entry against the selected activity's type, both for visibility
        /// and for choosing which action to run.
        /// </summary>
        public CASH_TYPE mCashType;
        GameObject mObj;
        System.Action<GameObject> mAction;

        public FestivalRightInfo(CASH_TYPE type, GameObject obj, System.Action<GameObject> action)
        {
            mCashType = type;
            mObj = obj;
            mAction = action;
        }

        /// <summary>
        /// Shows this panel when its type equals the given one and hides it otherwise.
        /// InitRightInfo registers four distinct types, so calling this on every entry with one
        /// type leaves at most one panel visible.
        /// </summary>
        public void VisibleObj(CASH_TYPE type)
        {
            if (mObj == null)
            {
                return;
            }
            mObj.SetActiveBetter(mCashType == type);
        }

        /// <summary>
        /// Passes the panel object to its render method; for example, the check-in entry calls
        /// ShowSignInfo(signInfoObj).
        /// </summary>
        public void ExecuteAction()
        {
            if (mAction == null || mObj == null)
            {
                LOG.logError("Action<GameObject> or GameObject is null");
            }
            mAction(mObj);
        }
    }

    /// <summary>
    /// Topic ID taken from Open's parameter; every activity lookup in this window is scoped to it.
    /// </summary>
    private int mCurTopicID;
    /// <summary>
    /// Welfare ID of the selected activity. InitLeftSolt sets it to the first listed activity, and
    /// LeftSlotButton changes it.
    /// </summary>
    private int mCurWelfareID;

    /// <summary>
    /// Built by InitRightInfo and dropped in OnClose; RefreshRightInfo and ShowRightInfo walk it.
    /// </summary>
    private List<FestivalRightInfo> mRightInfoList;
    /// <summary>
    /// Maps each listed welfare ID to its outer slot object, so ShowLeftSlot can move the
    /// "selected" mark.
    /// </summary>
    private Dictionary<int, GameObject> mLeftSlotDic;

    /// <summary>
    /// One-shot flag. It is set when data is reloaded or the selection changes, and ShowCommonInfo
    /// clears it after resetting the scroll view once. Refreshes after a claim leave it unset, so
    /// the list keeps its scroll position.
    /// </summary>
    private bool mbNeedResetPosition;

    /// <summary>
    /// Registers each button event name against the name of a handler method on this window. It
    /// also registers the dungeon-entry request that StageGoButton sends after a successful claim.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_festival_activity_slot_btn", new WindowEventFactory(this, "LeftSlotButton"));
        EventCenter.StaticRegister("Button_festival_sign_receive_btutton", new WindowEventFactory(this, "SignReceiveButton"));
        EventCenter.StaticRegister("Button_festival_exchange_button", new WindowEventFactory(this, "ExchangeButton"));
        EventCenter.StaticRegister("Button_festival_total_receive_button", new WindowEventFactory(this, "TotalReceiveButton"));
        EventCenter.StaticRegister("Button_festival_total_recharge_btutton", new WindowEventFactory(this, "TotalRechargeButton"));
        EventCenter.StaticRegister("Button_festival_stage_go_button", new WindowEventFactory(this, "StageGoButton"));
        Net.Register("CS_RequestEnterSubjectDungeons", new Logic.DefineFactory<NetRequest>());
    }

    public override void Open(object param)
    {
        // Requires a boxed int topic ID. With any other type it logs and returns without calling
        // base.Open, so the window stays closed.
        if (param.GetType() != typeof(int))
        {
            LOG.logError("param is error");
            return;
        }

        mCurTopicID = (int)param;
        // A topic with no activity data is also rejected before the window opens.
        if (!CharacterGameData.Self.mWelfareData.CheckActivitiesDataNonEmpty(mCurTopicID))
        {
            LOG.logError("festival activity data is null");
            return;
        }

        base.Open(param);

        // Routes the close button through TweenWindowClose so that closing plays the same tween
        // used on open.
        CloseWinButton();
        TweenWindowOpen("black_background");

        RequestWelfareActivityData(true);
    }

    void CloseWinButton()
    {
        UIButtonClose closeButton = GetComponent<UIButtonClose>("close_welfare_win_btn");
        if (closeButton != null)
        {
            closeButton.mCloseHandle = TweenWindowClose;
        }
    }

    void RequestWelfareActivityData(bool bResetLeft = false)
    {
        // Fetches fresh cash data and then rebuilds the window.
        tNetEvent evt = Net.Start("CS_RequestCashData") as tNetEvent;
        // The IsOpen check drops responses that arrive after the window has closed. The order
        // matters: InitLeftSolt filters by the types InitRightInfo registered, and it also sets
        // mCurWelfareID, which the three later steps read. After every reload the selection
        // returns to the first slot.
        evt.mOnResponseCallBack = delegate(tEvent resp, tEvent req)
        {
            if (!IsOpen())
                return;

            InitRightInfo();
            InitLeftSolt();
            ShowLeftSlot();
            ShowRightInfo();
            ShowActiveTime();

            mbNeedResetPosition = true;
            RefreshRightInfo();
        };
        evt.Start();
    }

    /// <summary>
    /// Clears and drops both collections, so the next Open rebuilds them from scratch.
    /// </summary>
    public override void OnClose()
    {
        if (mRightInfoList != null)
        {
            mRightInfoList.Clear();
        }
        mRightInfoList = null;

        if (mLeftSlotDic != null)
        {
            mLeftSlotDic.Clear();
        }
        mLeftSlotDic = null;
    }

    /// <summary>
    /// Registers one entry per panel child found under "right". If a child is missing, its type
    /// gets no entry, and InitLeftSolt then also leaves that type's activities out of the left
    /// list.
    /// </summary>
    void InitRightInfo()
    {
        GameObject rightRoot = GetSub("right");
        if (rightRoot == null)
        {
            LOG.logError("GameObject is null >>> right");
            return;
        }

        // Reuses the list when it already exists, so a reload never keeps stale entries.
        if (mRightInfoList != null)
        {
            mRightInfoList.Clear();
        }
        else
        {
            mRightInfoList = new List<FestivalRightInfo>();
        }

        // 福利签到信息 
        GameObject signInfoObj = GameCommon.FindObject(rightRoot, "festival_sign");
        if (signInfoObj != null)
        {
            mRightInfoList.Add(new FestivalRightInfo(CASH_TYPE.CASH_CHECK_IN, signInfoObj, ShowSignInfo));
        }

        // 福利闯关信息
        GameObject stageInfoObj = GameCommon.FindObject(rightRoot, "festival_stage");
        if (stageInfoObj != null)
        {
            mRightInfoList.Add(new FestivalRightInfo(CASH_TYPE.CASH_EX_DUNGEONS, stageInfoObj, ShowStage));
        }

        // 福利累计充值奖励
        GameObject totalRechargeObj = GameCommon.FindObject(rightRoot, "festival_total_recharge");
        if (totalRechargeObj != null)
        {
            mRightInfoList.Add(new FestivalRightInfo(CASH_TYPE.CASH_TOTAL, totalRechargeObj, ShowTotalRecharge));
        }

        // 福利兑换商店
        GameObject exchangeShopObj = GameCommon.FindObject(rightRoot, "festival_exchange_shop");
        if (exchangeShopObj != null)
        {
            mRightInfoList.Add(new FestivalRightInfo(CASH_TYPE.CASH_EXCHANGE_SHOP, exchangeShopObj, ShowExchangeShop));
        }
    }

    /// <summary>
    /// Lists only the topic's activities whose type has a registered panel. It sizes the grid to
    /// that count and binds one child per activity. For example, if only the sign and shop panels
    /// exist, check-in and exchange activities get slots and total-recharge activities do not. Slot
    /// order follows the enumeration order of the topic's dictionary.
    /// </summary>
    void InitLeftSolt()
    {
        // 初始化grid
        UIGrid grid = GetComponent<UIGrid>("left_grid");
        if (grid == null)
        {
            LOG.logError("UIGrid is null >>> left_grid");
            return;
        }

        List<int> rightTypeList = new List<int>();
        if (mRightInfoList != null)
        {
            foreach (FestivalRightInfo one in mRightInfoList)
            {
                rightTypeList.Add((int)one.mCashType);
            }
        }

        List<KeyValuePair<int, WelfareActivities>> showVeloList = new List<KeyValuePair<int, WelfareActivities>>();
        Dictionary<int, WelfareActivities> activityInfoDic = CharacterGameData.Self.mWelfareData.GetActivitiesDicByTopic(mCurTopicID);
        foreach (KeyValuePair<int, WelfareActivities> one in activityInfoDic)
        {
            int type = (int)one.Value.mWelfareType;
            if (!rightTypeList.Contains(type))
            {
                continue;
            }
            showVeloList.Add(one);
        }

        // 初始化mLeftSlotDic
        if (mLeftSlotDic != null)
        {
            mLeftSlotDic.Clear();
        }
        else
        {
            mLeftSlotDic = new Dictionary<int, GameObject>();
        }

        // 左边slot生成
        int count = showVeloList.Count;
        // MaxCount is set before GetChildList, and the loop below indexes childList[i] for every i
        // below count.
        grid.MaxCount = count;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < count; ++i)
        {
            GameObject slot = childList[i].gameObject;
            if (slot == null)
            {
                continue;
            }

            KeyValuePair<int, WelfareActivities> idAndVelo = showVeloList[i];
            // Keys come straight from a dictionary, so they are unique and Add cannot collide.
            mLeftSlotDic.Add(idAndVelo.Key, slot);
            if (i == 0)
            {
                mCurWelfareID = idAndVelo.Key;
            }

            // From here slot refers to the inner button; the dictionary has already stored the
            // outer slot that carries "selected".
            slot = GameCommon.FindObject(slot, "festival_activity_slot_btn");
            if (slot == null)
            {
                continue;
            }

            GameCommon.SetAllLabelText(slot, idAndVelo.Value.mName);
            // LeftSlotButton reads this ID back from the clicked button.
            GameCommon.GetButtonData(slot).set("ID", idAndVelo.Key);
        }
    }

    /// <summary>
    /// Marks only the slot whose key equals mCurWelfareID as selected.
    /// </summary>
    void ShowLeftSlot()
    {
        foreach (KeyValuePair<int, GameObject> one in mLeftSlotDic)
        {
            GameCommon.SetUIVisiable(one.Value, one.Key == mCurWelfareID, "selected");
        }
    }

    void ShowRightInfo()
    {
        // Hides every panel whose type differs from the selected activity's type.
        CASH_TYPE cashType = GetCurCashType();
        foreach (FestivalRightInfo one in mRightInfoList)
        {
            one.VisibleObj(cashType);
        }
    }

    /// <summary>
    /// Shows the topic's START_TIME and END_TIME from its data record. The block is hidden if the
    /// record is missing or if either string fails DateTime.TryParse; the DateTime.Now initializers
    /// are only placeholders for the out parameters. Times are written with "H:mm:ss", so 09:05:00
    /// appears as "9:05:00" and 21:30:00 as "21:30:00".
    /// </summary>
    void ShowActiveTime()
    {
        GameObject timeInfoObj = GetSub("active_time");
        if (timeInfoObj == null)
        {
            return;
        }

        DataTable.DataRecord rec = DataCenter.mWelfareSubjects.GetRecord(mCurTopicID);
        if (rec == null)
        {
            GameCommon.SetUIVisiable(timeInfoObj, false);
            return;
        }

        string begTime = (string)rec["START_TIME"];
        string endTime = (string)rec["END_TIME"];
        DateTime begTimeStruct = DateTime.Now;
        if (!DateTime.TryParse(begTime, out begTimeStruct))
        {
            GameCommon.SetUIVisiable(timeInfoObj, false);
            return;
        }

        DateTime endTimeStruct = DateTime.Now;
        if (!DateTime.TryParse(endTime, out endTimeStruct))
        {
            GameCommon.SetUIVisiable(timeInfoObj, false);
            return;
        }

        GameCommon.SetUIVisiable(timeInfoObj, true);
        GameCommon.SetUIText(timeInfoObj, "start_date", begTimeStruct.ToString("yyyy-MM-dd"));
        GameCommon.SetUIText(timeInfoObj, "start_time", begTimeStruct.ToString("H:mm:ss"));
        GameCommon.SetUIText(timeInfoObj, "end_date", endTimeStruct.ToString("yyyy-MM-dd"));
        GameCommon.SetUIText(timeInfoObj, "end_time", endTimeStruct.ToString("H:mm:ss"));
    }

    /// <summary>
    /// Passing CASH_BEGIN, the default, means "use the current selection". Only the first entry
    /// with a matching type runs, and if none matches nothing is redrawn. Callers run this after
    /// ShowRightInfo because ShowCommonInfo rejects a panel that is not active.
    /// </summary>
    void RefreshRightInfo(CASH_TYPE cashType = CASH_TYPE.CASH_BEGIN)
    {
        if (cashType == CASH_TYPE.CASH_BEGIN)
        {
            cashType = GetCurCashType();
        }

        foreach (FestivalRightInfo one in mRightInfoList)
        {
            if (one.mCashType != cashType)
            {
                continue;
            }
            one.ExecuteAction();
            break;
        }
    }

    /// <summary>
    /// Returns the selected activity's type only when its entry list is non-empty. A missing
    /// activity (which is also logged) or an empty list returns CASH_BEGIN.
    /// </summary>
    CASH_TYPE GetCurCashType()
    {
        CASH_TYPE type = CASH_TYPE.CASH_BEGIN;
        WelfareActivities activities = GetCurFestivalActivities();
        if (activities != null)
        {
            if (activities.mWelfareActivityList != null && activities.mWelfareActivityList.Count > 0)
            {
                type = activities.mWelfareType;
            }
        }
        else
        {
            LOG.logError("WelfareActivities is null >>> " + mCurWelfareID);
        }

        return type;
    }

    /// <summary>
    /// Looks up the selected welfare ID within the current topic.
    /// </summary>
    WelfareActivities GetCurFestivalActivities()
    {
        return CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mCurWelfareID, mCurTopicID);
    }

    /// <summary>
    /// Shared list filler for the sign, shop and total-recharge panels. It needs an active parent
    /// with a "grid" child, sizes the grid to the selected activity's entry count, and calls action
    /// for each child and entry pair, skipping null entries. With missing data the list stays empty
    /// and the grid is sized to zero.
    /// </summary>
    void ShowCommonInfo(GameObject parentObj, System.Action<GameObject, WelfareActivity> action)
    {
        if (parentObj == null || !parentObj.activeSelf)
        {
            LOG.logError("param is error!");
            return;
        }

        UIGrid grid;
        if (!UICommon.FindComponentWithLog<UIGrid>(parentObj, "grid", out grid))
        {
            return;
        }

        List<WelfareActivity> activityList = new List<WelfareActivity>();
        WelfareActivities activitiesData = GetCurFestivalActivities();
        if (activitiesData != null && activitiesData.mWelfareActivityList != null)
        {
            activityList = activitiesData.mWelfareActivityList;
        }

        int count = activityList.Count;
        grid.MaxCount = count;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < count; ++i)
        {
            GameObject child = childList[i].gameObject;
            if (child == null)
            {
                continue;
            }

            WelfareActivity data = activityList[i];
            if (data == null)
            {
                continue;
            }

            if (action != null)
            {
                action.Invoke(child, data);
            }
        }

        // The flag is cleared even when no parent UIScrollView is found, so the reset is attempted
        // only once per selection change.
        if (mbNeedResetPosition)
        {
            mbNeedResetPosition = false;

            UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.transform);
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// A count of -1 means "show the reward's own amount". The exchange shop passes its remaining
    /// buy count instead.
    /// </summary>
    void ShowSmallTipsButton(GameObject smallTipsObj, ResourceReward reward, int count = -1)
    {
        if (smallTipsObj == null)
        {
            return;
        }

        smallTipsObj.SetActiveBetter(reward != null);
        if (reward == null)
        {
            return;
        }

        // 头像边框
        UICommon.SetResFrameSprite(smallTipsObj, "frame_icon", reward.mRewardType, reward.mRewardID, reward.mRewardCount);

        UISprite iconSprite = GameCommon.FindComponent<UISprite>(smallTipsObj, "icon");
        UICommon.SetResSprite(iconSprite.gameObject, reward.mRewardType, reward.mRewardID);

        UILabel countLabel = GameCommon.FindComponent<UILabel>(smallTipsObj, "count");
        if (countLabel != null && iconSprite != null)
        {
            if (count == -1)
            {
                count = reward.mRewardCount;
            }
            countLabel.text = count.ToString();

            Vector3 localPos = countLabel.transform.localPosition;
            // If the printed text is wider than the icon minus 10 pixels, the label is centred at
            // x 0; otherwise it is right-aligned at x -15. With an 80-pixel icon, a 75-pixel label
            // is centred and a 40-pixel label is right-aligned.
            if (countLabel.printedSize.x > iconSprite.width - 10)
            {
                countLabel.alignment = NGUIText.Alignment.Center;
                countLabel.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
            }
            else
            {
                countLabel.alignment = NGUIText.Alignment.Right;
                countLabel.transform.localPosition = new Vector3(-15, localPos.y, localPos.z);
            }
        }

        // Stores the reward's type and ID on the button's data.
        NiceData btnData = GameCommon.GetButtonData(smallTipsObj);
        if (btnData != null)
        {
            btnData.set("TYPE", reward.mRewardType);
            btnData.set("INDEX", reward.mRewardID);
        }
    }

    /// <summary>
    /// Re-requests cash data after a claim, then redraws only the current panel, and only when
    /// welfareID is still selected. The left slots are not rebuilt and the scroll position is not
    /// reset.
    /// </summary>
    void RefreshFetivalActivities(int welfareID)
    {
        tNetEvent evt = Net.Start("CS_RequestCashData") as tNetEvent;
        evt.mOnResponseCallBack = delegate(tEvent resp, tEvent req)
        {
            if (!IsOpen())
                return;

            if ( mCurWelfareID == welfareID)
                RefreshRightInfo();
        };
        evt.Start();
    }

    // 福利签到界面
    void ShowSignInfo(GameObject parentObj)
    {
        // After the rows are filled, the first entry not yet claimed but claimable becomes the
        // button's DATA, or null if there is none. The button is yellow when such an entry exists
        // and gray otherwise, and SignReceiveButton treats null as "already claimed today".
        ShowCommonInfo(parentObj, ShowSingleSignInfo);

        WelfareActivity activity = null;
        WelfareActivities activities = GetCurFestivalActivities();
        if (activities != null && activities.mWelfareActivityList != null)
        {
            foreach (WelfareActivity one in activities.mWelfareActivityList)
            {
                if (!one.HadGet && one.CanGet)
                {
                    activity = one;
                    break;
                }
            }
        }

        GameObject btn = GameCommon.FindObject(parentObj, "festival_sign_receive_btutton");
        if (btn != null)
        {
            eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eYellow;
            if (activity == null)
            {
                color = eButtonLabelOutlineColor.eGray;
            }
            UICommon.SetButtonInfo(btn, color);
            GameCommon.GetButtonData(btn).set("DATA", activity);
        }
    }

    void ShowSingleSignInfo(GameObject obj, WelfareActivity activity)
    {
        // Caps the day number at 99 and splits it into tens and units. 7 gives "7". 10 gives "10".
        // 23 gives the tens digit plus "0" and then the unit, which is "203". 150 is capped to 99,
        // giving "909".
        int dayCount = Math.Min(99, activity.mParam1);
        int order10 = dayCount / 10;
        int order = dayCount % 10;
        string showStr = order.ToString();
        if (order10 > 0)
        {
            showStr = string.Format("{0}0", order10);
            if (order != 0)
            {
                showStr += order.ToString();
            }
        }
        GameCommon.SetUIText(obj, "order_num", string.Format("#{0}$", showStr));

        ResourceReward res = null;
        if (activity.mResRewardList != null && activity.mResRewardList.Count > 0)
        {
            res = activity.mResRewardList[0];
        }
        GameObject smallTips = GameCommon.FindObject(obj, "small_tips_button");
        ShowSmallTipsButton(smallTips, res);

        // "signed" marks claimed days, and "today_sign" marks the one day that is claimable but
        // not yet claimed.
        GameCommon.SetUIVisiable(obj, "signed", activity.HadGet);
        GameCommon.SetUIVisiable(obj, "today_sign", !activity.HadGet && activity.CanGet);
    }

    // 福利兑换商店
    void ShowExchangeShop(GameObject parentObj)
    {
        // The cost block is driven by the first entry's cost data only. It shows how much of that
        // resource is left, and it shows the add-currency button only for diamond or gold, tagging
        // the button with the resource type.
        ShowCommonInfo(parentObj, ShowSingleExchangeShop);

        ResourceData costData = null;
        WelfareActivities activities = GetCurFestivalActivities();
        if (activities != null && activities.mWelfareActivityList != null && activities.mWelfareActivityList.Count > 0)
        {
            // 只会有一个数据
            costData = activities.mWelfareActivityList[0].mCostData;
        }

        GameObject costObj = GameCommon.FindObject(parentObj, "cost_info");
        if (costObj == null)
        {
            return;
        }

        costObj.SetActiveBetter(costData != null);
        if (costData == null)
        {
            return;
        }

        UICommon.SetResSprite(costObj, "icon", costData.meType, costData.mIndex);
        GameCommon.SetUIText(costObj, "total_count", UICommon.GetResourceLastCount(costData.meType, costData.mIndex).ToString());

        bool bVisibel = (costData.meType == RESOURCE_TYPE.RESOURCE_DIAMOND || costData.meType == RESOURCE_TYPE.RESOURCE_GOLD);
        GameCommon.SetUIVisiable(costObj, bVisibel, "add_currency_button");
        if (bVisibel)
        {
            NiceData data = GameCommon.GetButtonData(costObj, "add_currency_button");
            if (data != null)
            {
                data.set("TYPE", (int)costData.meType);
            }
        }
    }

    /// <summary>
    /// The tips count here is the remaining buy count rather than the reward amount. The price is
    /// mParam3, coloured with the 255,210,60 colour when affordable and with "[ff0000]" otherwise.
    /// "sold_out" appears once the remaining buy count drops to zero or below.
    /// </summary>
    void ShowSingleExchangeShop(GameObject obj, WelfareActivity activity)
    {
        ResourceReward res = null;
        if (activity.mResRewardList != null && activity.mResRewardList.Count > 0)
        {
            res = activity.mResRewardList[0];
        }
        GameObject smallTips = GameCommon.FindObject(obj, "small_tips_button");
        ShowSmallTipsButton(smallTips, res, activity.SurplusBuyCount);

        ResourceData costData = activity.mCostData;
        if (costData != null)
        {
            UICommon.SetResSprite(obj, "currency_icon", costData.meType, costData.mIndex);
            bool bEnough = UICommon.EnoughResource(costData.meType, costData.mIndex, activity.mParam3, false);
            string color = bEnough ? GameCommon.GetStrColorByRGB(255, 210, 60) : "[ff0000]";
            GameCommon.SetUIText(obj, "price", string.Format("{0}{1}", color, activity.mParam3));
            GameCommon.SetUIText(obj, "name", res != null ? UICommon.GetResourceName(res.mRewardType, res.mRewardID) : string.Empty);
        }
        else
        {
            LOG.logError("ResourceData is null");
        }

        GameCommon.SetUIVisiable(obj, activity.SurplusBuyCount <= 0, "sold_out");

        NiceData data1 = GameCommon.GetButtonData(obj, "festival_exchange_button");
        if (data1 != null)
        {
            data1.set("DATA", activity);
        }
    }

    /// <summary>
    /// Public, so code outside this window can trigger the same post-claim refresh for an activity.
    /// </summary>
    public void ExchangeSuccess(int welfareID)
    {
        RefreshFetivalActivities(welfareID);
    }

    // 福利累计充值
    void ShowTotalRecharge(GameObject parentObj)
    {
        ShowCommonInfo(parentObj, ShowSingleTotalRecharge);

        WelfareActivities activities = GetCurFestivalActivities();
        if (activities == null)
        {
            return;
        }

        GameCommon.SetUIText(parentObj, "total_rearge_num", string.Format("{0}$", activities.TotalCount));
    }

    /// <summary>
    /// mParam1 is the threshold shown in the row, and TotalReceiveButton also sends it as INDEX.
    /// The mask covers rows that are claimed or not yet claimable. The receive button is hidden
    /// once claimed and is gray while CanGet is false.
    /// </summary>
    void ShowSingleTotalRecharge(GameObject obj, WelfareActivity activity)
    {
        ResourceReward res = null;
        if (activity.mResRewardList != null && activity.mResRewardList.Count > 0)
        {
            res = activity.mResRewardList[0];
        }
        GameObject smallTips = GameCommon.FindObject(obj, "small_tips_button");
        ShowSmallTipsButton(smallTips, res);

        GameCommon.SetUIText(obj, "name", res != null ? UICommon.GetResourceName(res.mRewardType, res.mRewardID) : string.Empty);
        GameCommon.SetUIVisiable(obj, activity.HadGet, "already_receive_sprite");
        GameCommon.SetUIVisiable(obj, activity.HadGet || !activity.CanGet, "mask");
        GameCommon.SetUIText(obj, "need_recharge_num", string.Format("{0}$", activity.mParam1));

        GameObject btn = GameCommon.FindObject(obj, "festival_total_receive_button");
        if (btn != null)
        {
            btn.SetActiveBetter(!activity.HadGet);
            if (!activity.HadGet)
            {
                string name = UICommon.GetBtnNameFromConfig(eButtonName.eReceive);
                GameCommon.SetAllLabelText(btn, name);
                eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eYellow;
                if (!activity.CanGet)
                {
                    color = eButtonLabelOutlineColor.eGray;
                }
                UICommon.SetButtonInfo(btn, color);
                GameCommon.GetButtonData(btn).set("DATA", activity);
            }
        }
    }

    // 福利闯关
    void ShowStage(GameObject parentObj)
    {
        WelfareActivities activities = GetCurFestivalActivities();
        if (activities == null)
        {
            return;
        }

        WelfareActivity activity = null;
        if (activities.mWelfareActivityList != null && activities.mWelfareActivityList.Count > 0)
        {
            activity = activities.mWelfareActivityList[0];
        }

        string stageName = string.Empty;
        string stageDes = string.Empty;
        string countInfo = string.Empty;

        if (activity != null)
        {
            stageName = (string)DataCenter.mStringList.GetData(activity.mParam2, "DESCRIBE");
            stageDes = (string)DataCenter.mStringList.GetData(activity.mParam3, "DESCRIBE");

            // Remaining tries are mParam4 minus mSign, floored at zero. With mParam4 5 and mSign 2
            // this shows "3/5"; with mSign 7 it shows "0/5".
            int count = Math.Max(0, activity.mParam4 - activity.mSign);
            countInfo = string.Format("{0}/{1}", count, activity.mParam4);
        }

        GameCommon.SetUIText(parentObj, "stage_name", stageName);
        GameCommon.SetUIText(parentObj, "stage_des", stageDes);
        GameCommon.SetUIText(parentObj, "count_info", countInfo);

        // go button
        GameObject goButton = GameCommon.FindObject(parentObj, "festival_stage_go_button");
        if (goButton != null)
        {
            GameCommon.SetAllLabelText(goButton, UICommon.GetBtnNameFromConfig(eButtonName.eGo));
            GameCommon.GetButtonData(goButton).set("DATA", activity);

            // The go button is yellow only when an entry exists and CanGet is true.
            eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eGray;
            if (activity != null && activity.CanGet)
            {
                color = eButtonLabelOutlineColor.eYellow;
            }
            UICommon.SetButtonInfo(goButton, color);
        }
    }
    //小按钮点击事件
    public void LeftSlotButton(NiceData data)
    {
        int welfareID = (int)data.get("ID");
        if (welfareID == mCurWelfareID)
        {
            return;
        }

        mCurWelfareID = welfareID;
        ShowLeftSlot();
        ShowRightInfo();

        mbNeedResetPosition = true;
        RefreshRightInfo();
    }

    #region 客户端点击事件

    // 福利领取
    public void SignReceiveButton(NiceData data)
    {
        object objData = data.getObject("DATA");
        if (objData == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("你今天已经领取过了,请明天再来领取"));
            return;
        }

        WelfareActivity activity = objData as WelfareActivity;
        if (activity == null)
        {
            return;
        }

        CASH_TYPE type = activity.mWelfareType;
        int welfareID = activity.mWelfareID;

        tNetEvent netEvent = Net.Start("CS_GetCashReward") as tNetEvent;
        netEvent.set("ACT_ID", welfareID);
        netEvent.set("TYPE", (int)type);
        netEvent.set("INDEX", activity.mParam1);
        // The reward window is closed first, if open, and then reopened so that it shows this
        // activity's rewards and title; after that the data is re-requested.
        netEvent.mOnResponseCallBack = delegate(tEvent respEvent, tEvent reqTen)
        {
            GainRewardWindow gainRewardWindow = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (gainRewardWindow != null)
            {
                if (gainRewardWindow.IsOpen())
                {
                    gainRewardWindow.Close();
                }

                gainRewardWindow.mRewardList = activity.mResRewardList;
                gainRewardWindow.mTitleName = activity.mName;
                gainRewardWindow.Open(true);
            }
            RefreshFetivalActivities(welfareID);
        };
        netEvent.Start();
    }

    // 福利兑换
    public void ExchangeButton(NiceData data)
    {
        WelfareActivity activity = data.getObject("DATA") as WelfareActivity;
        if (activity == null)
        {
            return;
        }

        // 剩余兑换次数
        if (activity.SurplusBuyCount <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("该商品已售罄，请等待下次活动"));
            return;
        }

        // 检查消耗资源
        ResourceData costData = activity.mCostData;
        if (costData != null && costData.meType != RESOURCE_TYPE.RESOURCE_INVALID &&
            !UICommon.EnoughResource(costData.meType, costData.mIndex, activity.mParam3, true))
        {
            return;
        }

        // 打开详细信息界面
        UI.OpenWindow("FestivalExchangeShopInfoWindow", activity);
    }

    // 福利累计充值领取
    public void TotalReceiveButton(NiceData data)
    {
        WelfareActivity activity = data.getObject("DATA") as WelfareActivity;
        if (activity == null)
        {
            return;
        }

        if (!activity.CanGet)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_CONDITION_NOTMATCH);
            return;
        }

        CASH_TYPE type = activity.mWelfareType;
        tNetEvent evt = Net.Start("CS_GetCashReward") as tNetEvent;
        evt.set("ACT_ID", activity.mWelfareID);
        evt.set("TYPE", (int)type);
        evt.set("INDEX", activity.mParam1);
        evt.mOnResponseCallBack = delegate(tEvent x, tEvent y)
        {
            GainRewardWindow gainRewardWindow = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (gainRewardWindow != null)
            {
                if (gainRewardWindow.IsOpen())
                {
                    gainRewardWindow.Close();
                }

                gainRewardWindow.mRewardList = activity.mResRewardList;
                gainRewardWindow.mTitleName = activity.mName;
                gainRewardWindow.Open(true);
            }

            // 刷新
            RefreshFetivalActivities(activity.mWelfareID);
        };
        evt.Start();
    }

    // 福利累计充值--前往充值
    public void TotalRechargeButton(NiceData data)
    {
        object obj = UICommon.OpenWindowByName("VIPRechargeWindow");
        if (obj != null)
        {
            TweenWindowClose();
        }
    }

    /// <summary>
    /// 福利闯关
    /// </summary>
    /// <param name="data"></param>
    public void StageGoButton(NiceData data)
    {
        WelfareActivity activity = data.getObject("DATA") as WelfareActivity;
        if (activity == null)
        {
            return;
        }

        if (!activity.CanGet)
        {
            UI.ShowTopMessage(GameCommon.Translate("次数已用完"));
            return;
        }
        tNetEvent evt = Net.Start("CS_GetCashReward") as tNetEvent;
        evt.set("ACT_ID", activity.mWelfareID);
        evt.set("TYPE", (int)activity.mWelfareType);
        evt.mOnResponseCallBack = delegate(tEvent respEvent, tEvent reqEvent)
        {
            ERROR_CODE code = (ERROR_CODE)(int)respEvent.get("RESULT");
            if (code == ERROR_CODE.ERROR_NONE)
            {
                NetRequest req = Net.Start("CS_RequestEnterSubjectDungeons") as NetRequest;
                req.set("ACT_ID", activity.mWelfareID);
                req.Start();
            }
            else
            {
                UI.ShowTopMessage(code);
            }
        };
        evt.Start();
    }

    #endregion
}
