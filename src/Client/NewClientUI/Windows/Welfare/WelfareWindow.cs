/*
 * Drives a welfare activity window. On open it checks that activity data exists, asks the server
 * for fresh data, and in the response picks a current activity ID, builds the left list of
 * activity tabs, marks the selected tab and fills the right panel with a layout chosen by the
 * activity's CASH_TYPE. Clicks reach the public button methods through event names registered in
 * Init; those methods change the selection or check local conditions, then send claim or purchase
 * requests whose responses re-request the data and redraw. The steps share the current activity
 * ID, the tab slot list, the selected seven-day day and its button, a flag that resets scroll
 * views once per selection, and the coroutine filling the time-limit list. OnClose clears that
 * state, so the next open starts again from a default activity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;

public class WelfareWindow : tWindow 
{
    /// <summary>
    /// Welfare ID of the activity shown on the right. A value of 0 or below means none is chosen,
    /// and InitCurWelfareID picks a default after the next data response.
    /// </summary>
    int mCurWelfareID = 0;

    /// <summary>
    /// One slot per left tab. InitLeft rebuilds it and ShowLeft walks it to mark the selection.
    /// </summary>
    List<WelfareTypeSlot> mTypeSlotList = new List<WelfareTypeSlot>();

    /// <summary>
    /// Static, so OnClose does not reset it. It becomes false the first time the limit-gift
    /// activity is current when the main window's red point is refreshed.
    /// </summary>
    public static bool mFirstRefreshed = true;

    /// <summary>
    /// Set whenever the activity or the seven-day day changes. The next right-panel draw resets its
    /// scroll view and clears the flag, so later redraws of the same selection keep the scroll
    /// position.
    /// </summary>
    bool mNeedResetScrollView = true;

    /// <summary>
    /// Selected day of the seven-day activity, 1 to 7. It stays 0 until chosen, and
    /// GetSevenDayCumulativeSelectDay raises it to at least 1.
    /// </summary>
    int mSevenDaySelectDay = 0;

    /// <summary>
    /// Day button whose select_sprite is shown. It is kept so the next selection can hide that
    /// highlight.
    /// </summary>
    GameObject mSevenDaySelectObj = null;

    /// <summary>
    /// Coroutine that fills the time-limit wrap list. It is stopped before a new one starts and on
    /// close, so only one fills rows at a time.
    /// </summary>
    Coroutine mTweenWrapContent = null;

    public WelfareWindow()
    {

    }

    #region 重写窗口函数

    public override void Init()
    {
        // Request factories are registered by name so that Net.Start and Net.StartEvent below can
        // create these requests.
        Net.Register("CS_RequestCashData", new DefineFactory<CS_RequestCashData>());
        Net.Register("CS_GetCashReward", new DefineFactory<CS_GetCashReward>());
        Net.Register("CS_OpenCashLevelUp", new DefineFactory<CS_OpenCashLevelUp>());

        // Each button event name is bound to the method of this window with the given name. The
        // handlers read values that the show methods store on buttons, such as WELFARE_ACTIVITY,
        // DAY and BUY.
        EventCenter.StaticRegister("Button_welfare_left_slot_btn", new WindowEventFactory(this, "WelfareLeftSlotBtn"));
        EventCenter.StaticRegister("Button_welfare_right_slot_btn", new WindowEventFactory(this, "WelfareRightSlotBtn"));

        EventCenter.StaticRegister("Button_seven_day_cumulative_button", new WindowEventFactory(this, "SevenDayCumulativeButton"));
        EventCenter.StaticRegister("Button_welfare_level_up_buy_button", new WindowEventFactory(this, "WelfareLevelUpBuyButton"));

        EventCenter.StaticRegister("Button_welfare_limit_exchange_button", new WindowEventFactory(this, "WelfareLimitExchangeButton"));
        EventCenter.StaticRegister("Button_time_limit_gain_score_button", new WindowEventFactory(this, "TimeLimitGainScoreButton"));
    }

    public override void Open(object param)
    {
        // With no activity data, checked with CASH_BEGIN as the type, the window does not open and
        // only an error is logged.
        if (!CharacterGameData.Self.mWelfareData.CheckActivitiesDataNonEmpty((int)CASH_TYPE.CASH_BEGIN))
        {
            LOG.logError("welfare data is null");
            return;
        }

        base.Open(param);
        // The close button is hooked up before the scale-in animation plays.
        CloseWinButton();
        PlayTweenScaleAnim(mWinPrefabName, true);

        // Passing true makes the left list reset its scroll position once the data arrives.
        RequestWelfareActivityData(true);
    }

    public override void OnClose()
    {
        // Everything is cleared so the next Open picks a default activity again and resets every
        // scroll view.
        mCurWelfareID = 0;
        mTypeSlotList.Clear();

        mNeedResetScrollView = true;
        mSevenDaySelectDay = 0;
        mSevenDaySelectObj = null;

        if (mTweenWrapContent != null)
        {
            // Stopping the fill coroutine keeps it from writing into list rows after the window
            // has closed.
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
    }

    #endregion 重写窗口函数

    void CloseWinButton()
    {
        UIButtonClose closeScript = this.GetComponent<UIButtonClose>("close_welfare_win_btn");
        if (closeScript != null)
        {
            // Closing through this button now calls TweenWindowClose.
            closeScript.mCloseHandle = TweenWindowClose;
        }
    }

    #region 请求数据

    /// <summary>
    /// Requests the activity data and redraws the whole window in the response. bResetLeft decides
    /// only whether the left scroll view is reset.
    /// </summary>
    void RequestWelfareActivityData(bool bResetLeft = false)
    {
        tNetEvent net = Net.Start("CS_RequestCashData") as tNetEvent;
        net.mOnResponseCallBack = delegate(tEvent resp, tEvent evt)
        {
            // The response can arrive after the window has closed. It is then dropped instead of
            // drawing into a closed window.
            if (!IsOpen())
            {
                return;
            }

            // The order matters. The ID must be chosen before the tabs are built and marked, and
            // both the right panel and the red point read it.
            InitCurWelfareID();
            InitLeft(bResetLeft);
            ShowLeft();
            ShowRight();
            RefreshMainWindowCashLimitGiftRedPoint();

            return;
        };
        net.Start();
    }

    // 初始化的时候不确定默认显示什么，先找到第一个有数据的活动ID预显示
    void InitCurWelfareID()
    {
        // An existing selection survives refreshes. Only after close, or after an expired gift
        // sets the ID to 0, is a new one chosen: the first map entry with a non-null value, in the
        // map's enumeration order. If there is no such entry, the ID stays 0.
        if (mCurWelfareID <= 0)
        {
            foreach (KeyValuePair<int, WelfareActivities> kv in CharacterGameData.Self.mWelfareData.mWelfareActivityMap)
            {
                if (kv.Value == null)
                {
                    continue;
                }
                mCurWelfareID = kv.Key;
                break;
            }
        }
    }

    #endregion 请求数据

    #region 左

    // 活动列表
    void InitLeft(bool bResetPos)
    {
        // Becomes true once the first card type has been added. Weekly, monthly and infinite cards
        // then share one tab named by the translated "月卡", carrying the welfare ID of whichever
        // card came first in the map.
        bool bHadWeek = false;

        List<LeftSlot> list = new List<LeftSlot>();
        foreach (KeyValuePair<int, WelfareActivities> kv in CharacterGameData.Self.mWelfareData.mWelfareActivityMap)
        {
            LeftSlot single = new LeftSlot();
            single.mWelfareID = kv.Key;
            single.mName = kv.Value.mName;

            bool bAdd = true;
            CASH_TYPE eType = kv.Value.mWelfareType;
            if (eType == CASH_TYPE.CASH_WEEKLY_CARD || eType == CASH_TYPE.CASH_MONTHLY_CARD || eType == CASH_TYPE.CASH_INFINITE_CARD)
            {
                single.mName = GameCommon.Translate("月卡");
                if (!bHadWeek)
                {
                    bHadWeek = true;
                }
                else
                {
                    bAdd = false;
                }
            }

            if (!list.Contains(single) && bAdd)
            {
                list.Add(single);
            }
        }

        UIGrid grid = this.GetComponent<UIGrid>("left_grid");
        if (grid == null)
        {
            return;
        }

        // Sets the grid's child count to the number of tabs, then pairs each child with a tab
        // entry by index.
        grid.MaxCount = list.Count;

        List<Transform> childList = grid.GetChildList();
        mTypeSlotList.Clear();

        for (int i = 0; i < list.Count; ++i)
        {
            GameObject obj = childList[i].gameObject;
            WelfareTypeSlot slot = new WelfareTypeSlot(obj, list[i]);
            slot.InitInfo();
            mTypeSlotList.Add(slot);
        }

        grid.Reposition();

        // The scroll reset happens only on open and on the expired-gift reload, not on the refresh
        // after a reward claim.
        if (bResetPos)
        {
            UIScrollView scrollView = this.GetComponent<UIScrollView>("left_scroll_view");
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }
    }

    // 刷新红点
    // 只有限时礼包会影响主界面主界面福利红点
    void RefreshMainWindowCashLimitGiftRedPoint()
    {
        // Runs whenever the current activity is the limit gift, whether it was reached as the
        // default, by a tab click or after a reload.
        if (GetCurCashType() == CASH_TYPE.CASH_LIMIT_GIFT)
        {
            mFirstRefreshed = false;

            MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
            if (win != null)
            {
                win.RefreshWelfareRedPoint();
            }
        }
    }

    #endregion 左

    #region 右

    /// <summary>
    /// Compares each tab's welfare ID with the current ID directly. The merged card tab therefore
    /// matches only the ID of the card it was built from.
    /// </summary>
    void ShowLeft()
    {
        foreach (WelfareTypeSlot slot in mTypeSlotList)
        {
            if (slot.mLeftSlot.mWelfareID == mCurWelfareID)
            {
                slot.Selected();
            }
            else
            {
                slot.UnSelected();
            }
        }
    }

    // 右边差异部分修改显示
    void ShowRight()
    {
        // An activity whose entry list is null or empty hides the whole right panel.
        WelfareActivities config = GetCurWelfareActivities();
        bool bIsNull = false;
        List<WelfareActivity> welfareList = null;
        if (config != null)
        {
            welfareList = config.mWelfareActivityList;
            bIsNull = (welfareList == null || welfareList.Count <= 0);
        }

        GameObject obj = GetSub("right");
        if (obj != null)
        {
            obj.SetActiveBetter(!bIsNull);
        }
        if (obj == null || bIsNull)
        {
            return;
        }

        // All four layout roots are hidden first, so only the one chosen below ends up visible.
        GameCommon.SetUIVisiable(obj, false, "common_parent", "month_forever", "growth_fund_parent", "time_limit_info");

        CASH_TYPE eType = config.mWelfareType;

        // 月卡，每日领取
        if (eType == CASH_TYPE.CASH_MONTHLY_CARD || eType == CASH_TYPE.CASH_WEEKLY_CARD || eType == CASH_TYPE.CASH_INFINITE_CARD)
        {
            GameCommon.SetUIVisiable(obj, true, "month_forever");
            ShowRightWeekMonthForever();
        }
        else if (eType == CASH_TYPE.CASH_TIME_LIMIT_MISSIONS || eType == CASH_TYPE.CASH_TIME_LIMIT_EXCHANGE)
        {
            GameCommon.SetUIVisiable(obj, true, "time_limit_info");
            ShowRightTimeLimit();
        }
        else if (eType == CASH_TYPE.CASH_LEVEL_UP)
        {
            GameCommon.SetUIVisiable(obj, true, "growth_fund_parent");
            ShowRightGrowthFund();
        }
        else
        {
            // The remaining types share the common layout: an upper list of entries, plus either
            // the seven-day day buttons or a footer specific to the type.
            GameObject common = GetSub("common_parent");
            common.SetActiveBetter(true);
            ShowRightCommonUp();

            bool bSevenDay = eType == CASH_TYPE.CASH_SEVEN_DAY;
            GameCommon.SetUIVisiable(common, bSevenDay, "seven_day_parent");
            GameCommon.SetUIVisiable(common, !bSevenDay, "common_down");

            if (bSevenDay)
            {
                ShowRightSevenDayButton();
            }
            else
            {
                ShowRightCommonDown();
            }
        }
    }
    
    // 月卡公用
    void ShowRightWeekMonthForever()
    {
        // The monthly and infinite slots are filled here. The weekly card has no slot in this
        // layout.
        GameObject parentObj = GetSub("month_forever");
        if (parentObj == null)
        {
            LOG.logError("can not find GameObject >>> month_forever");
            return;
        }

        GameObject oneObj = GameCommon.FindObject(parentObj, "slot_month");
        ShowSingleCardInfo(oneObj, CASH_TYPE.CASH_MONTHLY_CARD);

        oneObj = GameCommon.FindObject(parentObj, "slot_forever");
        ShowSingleCardInfo(oneObj, CASH_TYPE.CASH_INFINITE_CARD);
    }
    
    // 单张卡的显示
    void ShowSingleCardInfo(GameObject parentObj, CASH_TYPE eCardType)
    {
        if (parentObj == null)
        {
            return;
        }
        parentObj.SetActiveBetter(true);

        WelfareActivities welInfo = null;
        // Searches the whole map rather than the current ID, because the merged card tab stands
        // for every card. The first activity of the requested card type wins.
        foreach (KeyValuePair<int, WelfareActivities> kv in CharacterGameData.Self.mWelfareData.mWelfareActivityMap)
        {
            if (kv.Value.mWelfareType == eCardType)
            {
                welInfo = kv.Value;
                break;
            }
        }
        // A missing card, or one with no entries, hides just its own slot and logs an error.
        if (welInfo == null)
        {
            parentObj.SetActiveBetter(false);
            LOG.logError("WelfareActivities is null >>> " + eCardType.ToString());
            return;
        }
        if (welInfo.mWelfareActivityList == null || welInfo.mWelfareActivityList.Count <= 0)
        {
            parentObj.SetActiveBetter(false);
            LOG.logError("WelfareActivities.mWelfareActivities is null >>> " + eCardType.ToString());
            return;
        }

        // Only the first entry of the card's list is drawn in the slot.
        WelfareActivity one = welInfo.mWelfareActivityList[0];
        WelfareWeekMontForeverSlot slot = new WelfareWeekMontForeverSlot();
        slot.mObj = parentObj;
        slot.mWelfareActivity = one;
        slot.SetInfo();
    }

    // 基金
    void ShowRightGrowthFund()
    {
        WelfareActivities welInfo = GetCurWelfareActivities();
        if (welInfo == null)
        {
            return;
        }

        List<WelfareActivity> welfareList = welInfo.mWelfareActivityList;
        if (welfareList == null || welfareList.Count == 0)
        {
            return;
        }

        GameObject common = GetSub("growth_fund_parent");

        // The VIP level and diamond cost of the fund come from global config. An mSign above 0 on
        // the first entry marks the fund as already bought.
        int vipLv = (int)DataCenter.mGlobalConfig.GetData("CASH_LOGIN_VIP_LEVEL", "VALUE");
        int needDiamond = (int)DataCenter.mGlobalConfig.GetData("CASH_LOGIN_DIAMOND", "VALUE");
        bool bBuy = (welfareList[0].mSign > 0);

        GameCommon.SetUIText(common, "vip_level", string.Format("V{0}", vipLv));
        GameCommon.SetUIText(common, "cost_count", needDiamond.ToString());

        GameObject buyObj = GameCommon.FindObject(common, "welfare_level_up_buy_button");
        if (buyObj != null)
        {
            string strBuy = bBuy ? GameCommon.Translate("已拥有") : GameCommon.Translate("购买");
            UILabel[] labels = buyObj.GetComponentsInChildren<UILabel>();
            foreach (UILabel single in labels)
            {
                single.text = strBuy;
                // Labels longer than two characters get letter spacing 0, and shorter ones get 10.
                single.spacingX = (strBuy.Length > 2) ? 0 : 10;
            }

            eButtonLabelOutlineColor eLblColor = eButtonLabelOutlineColor.eYellow;
            // An unbought fund greys the button when the role's VIP level is below the configured
            // one or the diamonds are short.
            if (!bBuy)
            {
                if (CharacterGameData.Self.mRoleBaseData.mVipLevel < vipLv
                    || !UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, needDiamond, false))
                {
                    eLblColor = eButtonLabelOutlineColor.eGray;
                }
            }
            UICommon.SetButtonInfo(buyObj, eLblColor);

            // WelfareLevelUpBuyButton reads BUY back and refuses a second purchase.
            buyObj.GetButtonData().set("BUY", bBuy);
        }

        UIGrid grid = GameCommon.FindComponent<UIGrid>(common, "growth_fund_grid");
        if (grid == null)
        {
            return;
        }

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
        if (scrollView == null)
        {
            return;
        }

        // One grid child per fund entry, filled by index in list order.
        grid.MaxCount = welfareList.Count;

        List<Transform> childList = grid.GetChildList();
        int nowIndex = 0;
        foreach (Transform single in childList)
        {
            GameObject subSingle = single.gameObject;
            WelfareActivity subWelfareAct = welfareList[nowIndex];

            WelfareGrowthFundSlot acSlot = new WelfareGrowthFundSlot();
            acSlot.mObj = subSingle;
            acSlot.mWelfareActivity = subWelfareAct;
            acSlot.SetInfo();

            ++nowIndex;
        }

        grid.Reposition();

        // 重新初始化位置
        if (mNeedResetScrollView)
        {
            mNeedResetScrollView = false;
            scrollView.ResetPosition();
        }
    }
    /// <summary>
    /// Redraws the fund panel only when welfareID is still the current selection. A purchase reply
    /// arriving after a tab switch therefore changes nothing visible.
    /// </summary>
    public void BuyGrowthFundSuccess(int welfareID)
    {
        if (welfareID == mCurWelfareID)
        {
            ShowRightGrowthFund();
        }
    }

    // 升级等公用向上部分
    void ShowRightCommonUp()
    {
        WelfareActivities config = GetCurWelfareActivities();
        bool bIsNull = false;
        List<WelfareActivity> list = null;
        if (config != null)
        {
            list = config.mWelfareActivityList;
            bIsNull = (list == null || list.Count <= 0);
        }

        GameObject info = GetSub("common_info");
        // The list block is hidden when the current activity has no entries.
        info.SetActiveBetter(!bIsNull);

        if (bIsNull)
        {
            return;
        }

        // Default position. The seven-day layout moves the block down 95 units instead.
        info.transform.localPosition = Vector3.zero;

        // 7日活动需要只显示对应天数的
        if (config.mWelfareType == CASH_TYPE.CASH_SEVEN_DAY)
        {
            // Seven-day entries are first filtered to the selected day. That day is also copied
            // into every slot below.
            list = GetSevenDayCumulativeSelectDay(list);
            info.transform.localPosition = new Vector3(0, -95, 0);
        }

        UIGrid grid = this.GetComponent<UIGrid>("common_grid");
        if (grid != null)
        {
            // Child count and slot pairing follow the filtered list. For example, 4 matching
            // entries give 4 grid children, filled at indexes 0 to 3.
            int nRealShowInfoCount = list.Count;

            grid.MaxCount = nRealShowInfoCount;
            List<Transform> childList = grid.GetChildList();
            for (int i = 0; i < nRealShowInfoCount; ++i)
            {
                GameObject obj = childList[i].gameObject;
                WelfareCommonSlot slot = new WelfareCommonSlot();
                slot.mObj = obj;
                slot.mWelfareActivity = list[i];
                slot.mSevenDaySelectDay = mSevenDaySelectDay;
                slot.SetInfo();
            }
            grid.Reposition();
        }

        // 重新初始化位置
        if (mNeedResetScrollView)
        {
            mNeedResetScrollView = false;
            UIScrollView scrollView = this.GetComponent<UIScrollView>("common_scroll_view");
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }
    }

    // 升级等公用向下部分
    void ShowRightCommonDown()
    {
        WelfareActivities config = GetCurWelfareActivities();
        if (config == null)
        {
            return;
        }

        if (config.mWelfareActivityList == null)
        {
            return;
        }

        // 过期什么都不显示
        if (!config.WithinLimitTime())
        {
            return;
        }

        GameObject common_down = GetSub("common_down");
        if (common_down == null)
        {
            return;
        }

        // 1  全服限时
        bool bOnce = config.mWelfareType == CASH_TYPE.CASH_ONCE;
        // Each of the blocks below shows its own part only for its own type. At most one of once,
        // cost, total, shop and login is visible, and none for any other type.
        GameCommon.SetUIVisiable(common_down, "once", bOnce);
        if (bOnce)
        {
            GameObject onceObj = GameCommon.FindObject(common_down, "once");
            GameCommon.SetUIText(onceObj, "label_code", config.mWelfareTime.GetStringTime());
        }

        // 3  消耗钻石
        bool bCost = config.mWelfareType == CASH_TYPE.CASH_COST;
        GameCommon.SetUIVisiable(common_down, "cost", bCost);
        if (bCost)
        {
            GameObject cost = GameCommon.FindObject(common_down, "cost");

            GameObject up = GameCommon.FindObject(cost, "up");
            // The cost block shows TotalCount as a plain number. The total block formats it
            // through the translated "{0}元" pattern.
            GameCommon.SetUIText(up, "label_code", config.TotalCount.ToString());

            GameObject down = GameCommon.FindObject(cost, "down");
            GameCommon.SetUIText(down, "label_code", config.mWelfareTime.GetStringTime());
        }

        // 4  累计充值
        bool bTotal = config.mWelfareType == CASH_TYPE.CASH_TOTAL;
        GameCommon.SetUIVisiable(common_down, "total", bTotal);
        if (bTotal)
        {
            GameObject total = GameCommon.FindObject(common_down, "total");

            GameObject up = GameCommon.FindObject(total, "up");
            GameCommon.SetUIText(up, "label_code", string.Format(GameCommon.Translate("{0}元"), config.TotalCount));

            GameObject down = GameCommon.FindObject(total, "down");
            GameCommon.SetUIText(down, "label_code", config.mWelfareTime.GetStringTime());
        }

        // 5  礼包商店
        bool bShop = config.mWelfareType == CASH_TYPE.CASH_LIMIT_GIFT;
        GameCommon.SetUIVisiable(common_down, "shop", bShop);
        if (bShop)
        {
            GameObject shop = GameCommon.FindObject(common_down, "shop");
            GameCommon.SetUIText(shop, "label_code", config.mWelfareTime.GetStringTime());
        }

        // 登录
        bool bLogin = config.mWelfareType == CASH_TYPE.CASH_LOGIN;
        GameCommon.SetUIVisiable(common_down, "login", bLogin);
        if (bLogin)
        {
            GameObject loginObj = GameCommon.FindObject(common_down, "login");

            GameObject down = GameCommon.FindObject(loginObj, "down");
            GameCommon.SetUIText(down, "label_code", config.mWelfareTime.GetStringTime());
        }
    }

    /// <summary>
    /// Keeps entries whose mParam1, divided by 10 with integer division, equals the selected day.
    /// For example, mParam1 32 gives 3 and is shown for day 3, while 29 gives 2. A null list
    /// returns null.
    /// </summary>
    List<WelfareActivity> GetSevenDayCumulativeSelectDay(List<WelfareActivity> list)
    {
        if (list == null)
        {
            return null;
        }

        // Side effect: a day of 0 is written back as 1. This means the first seven-day draw
        // without a chosen day shows day 1.
        mSevenDaySelectDay = Math.Max(mSevenDaySelectDay, 1);

        List<WelfareActivity> showInfo = new List<WelfareActivity>();
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].mParam1 / 10 == mSevenDaySelectDay)
            {
                showInfo.Add(list[i]);
            }
        }
        
        return showInfo;
    }

    /// <summary>
    /// Redraws the seven day buttons, found as children named "1" to "7" under seven_day_parent,
    /// and the cumulative count for the selected day.
    /// </summary>
    void ShowRightSevenDayButton()
    {
        WelfareActivities info = GetCurWelfareActivities();
        if (info == null)
        {
            LOG.logError("WelfareActivities is null welfareID = >>> " + mCurWelfareID.ToString());
            return;
        }

        GameObject parent = GetSub("seven_day_parent");

        int nServerDay = info.GetServerSevenDayIndex();
        for (int i = 1; i < 8; ++i)
        {
            GameObject weekObj = GameCommon.FindObject(parent, i.ToString());
            if (weekObj == null)
            {
                continue;
            }

            // Days after the server's current day are greyed. For example, with server day 3, days
            // 4 to 7 are grey.
            bool bGray = i > nServerDay;

            // common
            GameObject buttonObj = GameCommon.FindObject(weekObj, "seven_day_cumulative_button");
            // SevenDayCumulativeButton reads DAY to know which day was clicked.
            buttonObj.GetButtonData().set("DAY", i);

            UILabel[] labels = buttonObj.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel single in labels)
            {
                if (single != null)
                {
                    // Every label gets the translated "{0}日" text. Only common_label also gets an
                    // outline color: grey when the day is ahead, otherwise the fixed RGB color
                    // 100, 70, 115 over 255.
                    single.text = string.Format(GameCommon.Translate("{0}日"), i);
                }
                if (single.name == "common_label")
                {
                    single.effectColor = bGray ? UICommon.GetButtonLabelOutlineColor(eButtonLabelOutlineColor.eGray) : new Color(100.0f / 255.0f, 70.0f / 255.0f, 115.0f / 255.0f);
                }
            }
            UICommon.SetUISpriteGrayState(buttonObj, "common_sprite", bGray);
            // All highlights are hidden first. The selected day's button then gets its highlight
            // back through ShowSevenDaySelectButtonObj.
            GameCommon.SetUIVisiable(weekObj, false, "select_sprite");

            // select
            if (mSevenDaySelectDay == i)
            {
                ShowSevenDaySelectButtonObj(buttonObj);
            }
        }

        // 累计个数
        int nNum = info.GetServerCumulativeNum(mSevenDaySelectDay);
        GameCommon.SetUIText(parent, "today_cumulative_num", nNum.ToString());
    }

    /// <summary>
    /// Moves the highlight by hiding it on the previously stored button and showing it on the new
    /// one. A null argument hides the old highlight but keeps the old reference.
    /// </summary>
    void ShowSevenDaySelectButtonObj(GameObject obj)
    {
        if (mSevenDaySelectObj != null)
        {
            GameCommon.SetUIVisiable(mSevenDaySelectObj, false, "select_sprite");
        }

        if (obj != null)
        {
            mSevenDaySelectObj = obj;
            GameCommon.SetUIVisiable(mSevenDaySelectObj, true, "select_sprite");
        }
    }

    // 限时活动
    void ShowRightTimeLimit()
    {
        List<WelfareActivity> list = null;
        WelfareActivities was = GetCurWelfareActivities();
        if (was != null)
        {
            list = was.mWelfareActivityList;
        }

        GameObject infoObj = GetSub("time_limit_info");
        infoObj.SetActiveBetter(was != null && list != null);

        if (was == null || list == null)
        {
            return;
        }

        // Entries are laid out in rows of five, and the row count rounds up. For example, 12
        // entries give 3 rows.
        int nColumnCount = 5;
        int nNum = Mathf.CeilToInt(list.Count / (float)nColumnCount);
        bool bTimeLimitExchange = was.mWelfareType == CASH_TYPE.CASH_TIME_LIMIT_EXCHANGE;
        bool bTimeLimitTask = was.mWelfareType == CASH_TYPE.CASH_TIME_LIMIT_MISSIONS;
        bool bLevelWelfare = was.mWelfareType == CASH_TYPE.CASH_LEVEL_WELFARE;

        UIWrapContent wrapContent = GameCommon.FindComponent<UIWrapContent>(infoObj, "limit_wrap");

        // Any earlier fill is stopped first, so two coroutines never write into the same wrap
        // content.
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
        // TweenWrapContent calls this for each row with its object and index. A row shows at most
        // five entries: with 12 entries, row 2 shows min(5, 12 - 10) = 2.
        mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(wrapContent, nNum, (rowObj, rowIndex) =>
        {
            UIGrid smallGrid = GameCommon.FindComponent<UIGrid>(rowObj, "limit_small_grid");
            int nSmallCount = Math.Min(nColumnCount, list.Count - rowIndex * nColumnCount);
            smallGrid.MaxCount = nSmallCount;

            List<Transform> childList = smallGrid.GetChildList();
            for (int i = 0; i < nSmallCount; ++i)
            {
                GameObject obj = childList[i].gameObject;
                // The entry index is row times five plus column, with a negative row index clamped
                // to 0.
                WelfareActivity single = list[Math.Max(0, rowIndex) * nColumnCount + i];
                // Entries without a reward are skipped, and their grid child keeps whatever it
                // showed before.
                if (single == null || single.mResRewardList == null || single.mResRewardList.Count <= 0)
                {
                    continue;
                }

                ResourceReward res = single.mResRewardList[0];
                GameObject btn = GameCommon.FindObject(obj, "small_tips_button");
                // The tips button carries the first reward's ID and type.
                btn.GetButtonData().set("INDEX", res.mRewardID);
                btn.GetButtonData().set("TYPE", res.mRewardType);

                UICommon.SetResSprite(btn, "icon", res.mRewardType, res.mRewardID);
                UICommon.SetResFrameSprite(btn, "frame_icon", res.mRewardType, res.mRewardID);

                int nSurplusCount = single.SurplusBuyCount;
                // The remaining count is prefixed with an NGUI color tag: green when above 0, red
                // otherwise.
                string strColor = nSurplusCount > 0 ? "[00ff00]" : "[ff0000]";
                GameCommon.SetUIText(btn, "num", strColor + nSurplusCount.ToString());

                // Three cost checks follow. Exchange entries need the resource in mCostData at
                // amount mParam3, mission entries need activity points of at least mParam3, and
                // level-welfare entries need a role level of at least mParam4. Each check feeds
                // the button's grey state.
                bool bCostResourceEnough = true;
                GameObject costResObj = GameCommon.FindObject(obj, "cost_resource_num");
                if (costResObj != null)
                {
                    costResObj.SetActiveBetter(bTimeLimitExchange);
                    if (bTimeLimitExchange)
                    {
                        // A cost of type RESOURCE_NONE counts as enough.
                        if (single.mCostData.meType != RESOURCE_TYPE.RESOURCE_NONE)
                        {
                            bCostResourceEnough = UICommon.EnoughResource(single.mCostData.meType, single.mCostData.mIndex, single.mParam3, false);    
                        }

                        strColor = bCostResourceEnough ? GameCommon.GetStrColorByRGB(0xff, 0xd2, 0x3c) : "[ff0000]";
                        GameCommon.SetUIText(costResObj, string.Format("{0}{1}", strColor, single.mParam3));
                        UICommon.SetResSprite(costResObj, "cost_resource_icon", single.mCostData.meType, single.mCostData.mIndex);
                    }
                }
                
                costResObj = GameCommon.FindObject(obj, "cost_score_num");
                if (costResObj != null)
                {
                    costResObj.SetActiveBetter(bTimeLimitTask);
                    if (bTimeLimitTask)
                    {
                        bCostResourceEnough = was.mLimitTaskPoint >= single.mParam3;
                        strColor = bCostResourceEnough ? GameCommon.GetStrColorByRGB(0xff, 0xd2, 0x3c) : "[ff0000]";
                        GameCommon.SetUIText(costResObj, string.Format("{0}{1}", strColor, single.mParam3));
                    }
                }

                bool bMinLevelEnough = true;
                costResObj = GameCommon.FindObject(obj, "cost_min_level");
                if (costResObj != null)
                {
                    costResObj.SetActiveBetter(bLevelWelfare);
                    if (bLevelWelfare)
                    {
                        int nMinLevel = single.mParam4;
                        bMinLevelEnough = Character.Self.GetLevel() >= nMinLevel;
                        strColor = bMinLevelEnough ? GameCommon.GetStrColorByRGB(0xff, 0xd2, 0x3c) : "[ff0000]";
                        GameCommon.SetUIText(costResObj, string.Format("{0}{1}", strColor, nMinLevel));
                    }
                }

                btn = GameCommon.FindObject(obj, "welfare_limit_exchange_button");
                if (btn != null)
                {
                    // The button is grey when the entry is sold out, the cost is short or the
                    // level is too low. The entry is stored on the button for
                    // WelfareLimitExchangeButton.
                    bool bGrayState = nSurplusCount <= 0 || !bCostResourceEnough || !bMinLevelEnough;
                    eButtonLabelOutlineColor eColor = bGrayState ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.eYellow;
                    UICommon.SetButtonInfo(btn, eColor);
                    btn.GetButtonData().set("WELFARE_ACTIVITY", single);
                }
            }

            return;
        }));

        // 时限任务
        GameObject taskObj = GameCommon.FindObject(infoObj, "time_limit_task");
        if (taskObj != null)
        {
            // The task block shows only for the missions type, and the exchange block below shows
            // for every other type.
            taskObj.SetActiveBetter(bTimeLimitTask);
            if (bTimeLimitTask)
            {
                GameCommon.SetUIText(taskObj, "total_num", was.mLimitTaskPoint.ToString());
                GameCommon.SetUIText(taskObj, "time_text", was.mWelfareTime.GetStringTime(false));
            }
        }

        // 时限兑换
        GameObject exchangeObj = GameCommon.FindObject(infoObj, "time_limit_exchange");
        if (exchangeObj != null)
        {
            exchangeObj.SetActiveBetter(!bTimeLimitTask);
            if (!bTimeLimitTask)
            {
                ResourceData resData = null;
                if (list != null && list.Count > 0)
                {
                    // The first entry's cost resource supplies both icons and the owned count
                    // shown.
                    resData = list[0].mCostData;
                }

                if (resData != null)
                {
                    UICommon.SetResSprite(exchangeObj, "cost_icon", resData.meType, resData.mIndex);
                    UICommon.SetResSprite(exchangeObj, "gain_icon", resData.meType, resData.mIndex);

                    int resNum = UICommon.GetResourceLastCount(resData.meType, resData.mIndex);
                    GameCommon.SetUIText(exchangeObj, "gain_num", resNum.ToString());

                    GameCommon.SetUIText(exchangeObj, "time_text", was.mWelfareTime.GetStringTime(false));
                }
            }
        }
    }

    CASH_TYPE GetCurCashType()
    {
        // The type is looked up from config by the current ID.
        return CharacterGameData.Self.mWelfareData.GetCashTypeByWelfareIDFromConfig(mCurWelfareID);
    }
    
    #endregion
    
    WelfareActivities GetCurWelfareActivities()
    {
        return CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mCurWelfareID);
    }
    #region 按钮方法

    // 左按钮
    public void WelfareLeftSlotBtn(NiceData n)
    {
        // WELFARE_ID comes from the clicked tab. IDs of 0 or below, and the already selected ID,
        // are ignored.
        int nNewID = (int)n.get("WELFARE_ID");
        if (nNewID <= 0 || nNewID == mCurWelfareID)
        {
            return;
        }

        CASH_TYPE eNewType = CharacterGameData.Self.mWelfareData.GetCashTypeByWelfareIDFromConfig(nNewID);
        int nType = (int)eNewType;
        // Types not strictly between CASH_BEGIN and CASH_END are rejected before any state
        // changes.
        if (nType <= (int)CASH_TYPE.CASH_BEGIN || nType >= (int)CASH_TYPE.CASH_END)
        {
            return;
        }

        if (eNewType == CASH_TYPE.CASH_SEVEN_DAY)
        {
            WelfareActivities welInfo = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(nNewID);
            // Switching to the seven-day activity starts on the server's current day.
            mSevenDaySelectDay = welInfo.GetServerSevenDayIndex();
        }

        // State is set before ShowLeft and ShowRight, because both read it.
        mNeedResetScrollView = true;
        mCurWelfareID = nNewID;
        ShowLeft();
        ShowRight();
        RefreshMainWindowCashLimitGiftRedPoint();
    }

    // 右按钮
    public void WelfareRightSlotBtn(NiceData n)
    {
        WelfareActivity wa = n.getObject("WELFARE_ACTIVITY") as WelfareActivity;
        if (wa == null)
        {
            return;
        }

        // 先排除特殊情况
        CASH_TYPE eType = wa.mWelfareType;
        // Each branch below reports why an entry cannot be claimed and stops. Types and states not
        // caught here fall through to the generic claim step.
        if (eType == CASH_TYPE.CASH_LEVEL_UP && !wa.CanGet)
        {
            if (wa.mSign <= 0)
            {
                UI.ShowTopMessage(GameCommon.Translate("购买后才能领取"));
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("请提升到对应等级再来"));
            }
            return;
        }
        else if (eType == CASH_TYPE.CASH_LOGIN && !wa.CanGet)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日不能再领了"));
            return;
        }
        else if (eType == CASH_TYPE.CASH_LIMIT_GIFT)
        {
            // An expired gift clears the selection and reloads with a left scroll reset, so
            // InitCurWelfareID picks a default activity again.
            if (!wa.WithinLimitTime())
            {
                UI.ShowTopMessage(GameCommon.Translate("活动时间已过"));
                mCurWelfareID = 0;
                RequestWelfareActivityData(true);
                return;
            }
            else if (wa.SurplusBuyCount <= 0)
            {
                UI.ShowTopMessage(GameCommon.Translate("该礼包已售罄，请等待下次优惠哦"));
                return;
            }
        }
        else if (eType == CASH_TYPE.CASH_COST && wa.TotalCount < wa.mParam1)
        {
            UI.ShowTopMessage(GameCommon.Translate("快去消耗更多钻石再来领奖吧"));
            return;
        }
        else if (eType == CASH_TYPE.CASH_SEVEN_DAY && !wa.CanGet)
        {
            int nServerDay = wa.GetServerSevenDayIndex();
            // Compares the selected day with the server day. On the same day the claim falls
            // through to the generic step below.
            if (mSevenDaySelectDay < nServerDay)
            {
                UI.ShowTopMessage(GameCommon.Translate("只能参加今日活动"));
                return;
            }
            else if (mSevenDaySelectDay > nServerDay)
            {
                UI.ShowTopMessage(GameCommon.Translate("还没开放这一天的活动"));
                return;
            }
        }
        else if (wa.mWelfareType == CASH_TYPE.CASH_LEVEL_WELFARE && !wa.CanGet)
        {
            UI.ShowTopMessage(GameCommon.Translate("请提升等级后再来"));
            return;
        }

        // Level-welfare entries also need at least mParam3 diamonds.
        bool bCanGet = wa.CanGet;
        if (bCanGet && wa.mWelfareType == CASH_TYPE.CASH_LEVEL_WELFARE)
        {
            bCanGet = CharacterGameData.Self.mRoleBaseData.mDiamond >= wa.mParam3;
        }
        if (bCanGet)
        {
            // The request is sent only for unclaimed entries. An already claimed infinite card
            // shows a message, and other claimed entries do nothing.
            if (!wa.HadGet)
            {
                tNetEvent net = Net.Start("CS_GetCashReward") as tNetEvent;
                net.set("ACT_ID", wa.mWelfareID);
                net.set("TYPE", (int)eType);
                net.set("INDEX", wa.mParam1);
                // On the response the data is re-requested without a scroll reset, and the reward
                // window is reopened with this entry's rewards and name, closing it first if it is
                // already open.
                net.mOnResponseCallBack = delegate(tEvent x, tEvent y)
                {
                    // 刷新界面
                    RequestWelfareActivityData();

                    // 展示奖品
                    GainRewardWindow win = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                    if (win != null)
                    {
                        if (win.IsOpen())
                        {
                            win.Close();
                        }
                        win.mRewardList = wa.mResRewardList;
                        win.mTitleName = wa.mName;
                        win.Open(true);
                    }
                };
                net.Start();
            }
            else if (eType == CASH_TYPE.CASH_INFINITE_CARD)
            {
                UI.ShowTopMessage(GameCommon.Translate("你今天已经领取过了,请明天再来领取"));
                return;
            }
        }
        else
        {
            // When the entry cannot be claimed, the recharge window is opened. If it opens, this
            // window plays its scale-out and then closes.
            var win = UICommon.OpenWindowByName("VIPRechargeWindow");
            if (win != null)
            {
                PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
            }
        }
    }

    public void SevenDayCumulativeButton(NiceData data)
    {
        int nNewSevenDaySelectDay = (int)data.get("DAY");
        if (mSevenDaySelectDay == nNewSevenDaySelectDay)
        {
            return;
        }

        WelfareActivities welInfo = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mCurWelfareID);
        int nServerDay = welInfo.GetServerSevenDayIndex();
        // Future days are refused with a message. Past days can still be viewed.
        if (nNewSevenDaySelectDay > nServerDay)
        {
            UI.ShowTopMessage(GameCommon.Translate("只有到对应日期才可以查看"));
            return;
        }

        mSevenDaySelectDay = nNewSevenDaySelectDay;
        mNeedResetScrollView = true;
        // ShowRight redraws with the new day and a scroll reset. The clicked BUTTON object then
        // gets the highlight.
        ShowRight();
        
        GameObject nowSelectedObj = data.getObject("BUTTON") as GameObject;
        ShowSevenDaySelectButtonObj(nowSelectedObj);
    }

    public void WelfareLevelUpBuyButton(NiceData data)
    {
        // BUY is the flag ShowRightGrowthFund stored on this button.
        bool bBuy = (bool)data.get("BUY");
        if (bBuy)
        {
            UI.ShowTopMessage(GameCommon.Translate("你已购买过,无需再次购买"));
            return;
        }

        // The same VIP and diamond config is checked again here before sending.
        int vipLv = (int)DataCenter.mGlobalConfig.GetData("CASH_LOGIN_VIP_LEVEL", "VALUE");
        if (CharacterGameData.Self.mRoleBaseData.mVipLevel < vipLv)
        {
            UI.ShowTopMessage(GameCommon.Translate("VIP等级不足"));
            return;
        }

        int needDiamond = (int)DataCenter.mGlobalConfig.GetData("CASH_LOGIN_DIAMOND", "VALUE");
        if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, needDiamond))
        {
            return;
        }

        tEvent net = Net.StartEvent("CS_OpenCashLevelUp");
        // Sends the current welfare ID. No response callback is set here.
        net.set("ID", mCurWelfareID);
        net.Start();
    }

    public void WelfareLimitExchangeButton(NiceData data)
    {
        WelfareActivity single = data.getObject("WELFARE_ACTIVITY") as WelfareActivity;
        if (single == null)
        {
            return;
        }

        CASH_TYPE eType = single.mWelfareType;

        // 等级兑换、购买
        if (eType == CASH_TYPE.CASH_LEVEL_WELFARE)
        {
            if (single.SurplusBuyCount <= 0)
            {
                return;
            }
            if (single.mParam4 > Character.Self.GetLevel())
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
                return;
            }
            return;
        }
        else
        {
            if (single.SurplusBuyCount <= 0)
            {
                UI.ShowTopMessage(GameCommon.Translate("该商品已售罄，请等待下次活动"));
                return;
            }

            // Mission entries compare the activity's points with mParam3. Other entries check the
            // mCostData resource at amount mParam3, unless its type is RESOURCE_NONE.
            bool bScore = single.mWelfareType == CASH_TYPE.CASH_TIME_LIMIT_MISSIONS;
            if (bScore)
            {
                WelfareActivities was = GetCurWelfareActivities();
                if (was != null && was.mLimitTaskPoint < single.mParam3)
                {
                    UI.ShowTopMessage(GameCommon.Translate("活动积分不足"));
                    return;
                }
            }
            else if (single.mCostData != null
                && single.mCostData.meType != RESOURCE_TYPE.RESOURCE_NONE
                && !UICommon.EnoughResource(single.mCostData.meType, single.mCostData.mIndex, single.mParam3))
            {
                return;
            }
        }

        // Same claim request and response handling as WelfareRightSlotBtn: a data refresh, then
        // the reward window showing this entry's rewards.
        tNetEvent net = Net.Start("CS_GetCashReward") as tNetEvent;
        net.set("ACT_ID", single.mWelfareID);
        net.set("TYPE", (int)single.mWelfareType);
        net.set("INDEX", single.mParam1);
        net.mOnResponseCallBack = delegate(tEvent x, tEvent y)
        {
            // 刷新界面
            RequestWelfareActivityData();

            // 展示奖品
            GainRewardWindow win = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (win != null)
            {
                if (win.IsOpen())
                {
                    win.Close();
                }
                win.mRewardList = single.mResRewardList;
                win.mTitleName = single.mName;
                win.Open(true);
            }
        };
        net.Start();
    }

    // 限时任务活动 获取活动积分指南
    public void TimeLimitGainScoreButton(NiceData data)
    {
        // Opens the guide window with the current welfare ID as its parameter.
        UI.OpenWindow("LimitTaskGainScoreGuideWindow", mCurWelfareID);
    }

    #endregion 按钮方法
}
