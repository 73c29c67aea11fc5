/*
 * Drives the monthly sign-in window: it loads each day's reward and the half-month and full-month
 * bonus rewards from a config table into static lists, marks which days are signed from a per-day
 * bit flag, and draws a grid of day items from that data. On open, the data is rebuilt for the
 * server's current month, then the grid is laid out, then the signed bits are applied, then each
 * item's state is refreshed. Clicking a day item either previews a future day, makes up a past day
 * for a diamond cost, or signs today. Each sign request sent to the server re-reads the flag,
 * redraws the grid and shows the reward popup.
 */
using System;
using System.Collections.Generic;
using Logic;
using DataTable;
using UnityEngine;

public class SignWindow : tWindow
{
    /// <summary>
    /// Index i holds day i+1 of the current month; it is static, so the cached rewards outlive each
    /// window instance and are kept between openings within the same month.
    /// </summary>
    static private List<MonthlySignDayInfo> msMonthlySignInfo = new List<MonthlySignDayInfo>(); //每日签到信息，从配置表中读取

    /// <summary>
    /// Half-month (半勤) bonus rewards, read from config slots 32 and 33; an mIndex of -1 marks a
    /// missing record.
    /// </summary>
    static private MonthlySignDayInfo msHalfSignInfo1 = new MonthlySignDayInfo();
    static private MonthlySignDayInfo msHalfSignInfo2 = new MonthlySignDayInfo();
    /// <summary>
    /// Full-month (全勤) bonus rewards, read from config slots 34 and 35.
    /// </summary>
    static private MonthlySignDayInfo msFullSignInfo1 = new MonthlySignDayInfo();
    static private MonthlySignDayInfo msFullSignInfo2 = new MonthlySignDayInfo();

    /// <summary>
    /// Set by InitMonthlySignInfo; every loop over days is bounded by it rather than by the list
    /// length.
    /// </summary>
    static private int msMaxDaysInTomonth = 0;   // 这个月的最大天数
    static private int msTomonth = 0;            // 本月的月份

    /// <summary>
    /// Declared but not read or written by the methods in this class.
    /// </summary>
    private GameObject mShowWinGObj;
    private bool mIsFirstOpen = true;

    public SignWindow()
    {
    }

    /// <summary>
    /// Moves back to day 1 of the month, forward one month, then back one day, and returns that day
    /// number. The local named month holds the day of the month. Example for 10 Feb 2024:
    /// AddDays(-9) gives 1 Feb, AddMonths(1) gives 1 Mar, AddDays(-1) gives 29 Feb, so it returns
    /// 29.
    /// </summary>
    static int CalculateMonthDays(DateTime datetime)
    {
        int year = datetime.Month;
        int month = datetime.Day;

        DateTime firstdate = datetime.AddDays(1 - month);      //本月第一天
        firstdate = firstdate.AddMonths(1);
        firstdate = firstdate.AddDays(-1);                    //本月最后一天

        return firstdate.Day;   //本月的天数
    }

    static public void InitMonthlySignInfo(DataTable.NiceTable configTable, DateTime nowTime)
    {
        // The list is only emptied when the month number changes; within the same month, existing
        // entries are kept and only missing or null slots are filled from the table.
        if (msTomonth != nowTime.Month)
        {
            msMonthlySignInfo.Clear();
        }
        msMaxDaysInTomonth = CalculateMonthDays(nowTime);
        msTomonth = nowTime.Month;

        int configID = 0;
        DataRecord record = null;

        // Every day's signed flag is reset to false at the end of this loop, so
        // UpdateMonthlySignInfo must run after each call here to restore the real state.
        for (int i = 0; i < msMaxDaysInTomonth; ++i)
        {
            if (msMonthlySignInfo.Count <= i || msMonthlySignInfo[i] == null)
            {
                if (msMonthlySignInfo.Count <= i)
                {
                    msMonthlySignInfo.Add(new MonthlySignDayInfo());
                }
                else
                {
                    msMonthlySignInfo[i] = new MonthlySignDayInfo();
                }
                // The config key packs year, month and day as yyyymmdd; for example, 5 March 2024
                // gives 2024*10000 + 3*100 + 5 = 20240305.
                configID = nowTime.Year * 10000 + ((nowTime.Month % 100) * 100) + (i + 1);
                record = configTable.GetRecord(configID);
                if (record != null)
                {
                    msMonthlySignInfo[i].mIndex = (int)record["RESOURCE_ID"];
                    msMonthlySignInfo[i].mType = (int)record["RESOURCE_TYPE"];
                    msMonthlySignInfo[i].mNum = (int)record["RESOURCE_COUNT"];
                }
                else
                {
                    // Only mIndex is changed when the day has no record; InitMonthlySignUI checks
                    // for a negative mIndex to disable that day.
                    msMonthlySignInfo[i].mIndex = -1;
                }
            }
            msMonthlySignInfo[i].mIsSigned = false;
        }

        // 半勤 1
        configID = nowTime.Year * 10000 + ((nowTime.Month % 100) * 100) + 32;
        record = configTable.GetRecord(configID);
        if (record != null)
        {
            msHalfSignInfo1.mIndex = (int)record["RESOURCE_ID"];
            msHalfSignInfo1.mType = (int)record["RESOURCE_TYPE"];
            msHalfSignInfo1.mNum = (int)record["RESOURCE_COUNT"];
        }
        else
        {
            msHalfSignInfo1.mIndex = -1;
        }

        // 半勤 2
        configID = nowTime.Year * 10000 + ((nowTime.Month % 100) * 100) + 33;
        record = configTable.GetRecord(configID);
        if (record != null)
        {
            msHalfSignInfo2.mIndex = (int)record["RESOURCE_ID"];
            msHalfSignInfo2.mType = (int)record["RESOURCE_TYPE"];
            msHalfSignInfo2.mNum = (int)record["RESOURCE_COUNT"];
        }
        else
        {
            msHalfSignInfo2.mIndex = -1;
        }

        // 全勤 1
        configID = nowTime.Year * 10000 + ((nowTime.Month % 100) * 100) + 34;
        record = configTable.GetRecord(configID);
        if (record != null)
        {
            msFullSignInfo1.mIndex = (int)record["RESOURCE_ID"];
            msFullSignInfo1.mType = (int)record["RESOURCE_TYPE"];
            msFullSignInfo1.mNum = (int)record["RESOURCE_COUNT"];
        }
        else
        {
            msFullSignInfo1.mIndex = -1;
        }

        // 全勤 2
        configID = nowTime.Year * 10000 + ((nowTime.Month % 100) * 100) + 35;
        record = configTable.GetRecord(configID);
        if (record != null)
        {
            msFullSignInfo2.mIndex = (int)record["RESOURCE_ID"];
            msFullSignInfo2.mType = (int)record["RESOURCE_TYPE"];
            msFullSignInfo2.mNum = (int)record["RESOURCE_COUNT"];
        }
        else
        {
            msFullSignInfo2.mIndex = -1;
        }
    }

    /// <summary>
    /// Bit i of monthSignFlag is day i+1; for example, a flag of 5 (binary 101) marks days 1 and 3
    /// as signed and gives signedNum 2.
    /// </summary>
    static public void UpdateMonthlySignInfo(int monthSignFlag, DataTable.NiceTable configTable, DateTime nowTime)
    {
        int signedNum = 0;
        for (int i = 0; i < msMaxDaysInTomonth; ++i)
        {
            bool signed = ((monthSignFlag >> i) & 0x1) > 0;
            // If the cache is short or has a null slot, the whole month is rebuilt from the table.
            // That rebuild resets earlier days' signed flags to false, and the loop then carries
            // on from the current day.
            if (msMonthlySignInfo.Count <= i || msMonthlySignInfo[i] == null)
            {
                InitMonthlySignInfo(configTable, nowTime);
                if(i >= msMaxDaysInTomonth)
                {
                    break;
                }
            }
            msMonthlySignInfo[i].mIsSigned = signed; 
            
            // 统计签到总次数
            if (signed)
            {
                signedNum += 1;
            }
        }

        // The bonus signed flags are only ever set to true by this method; InitMonthlySignInfo
        // does not clear them.
        if(signedNum >= 15)
        {
            msHalfSignInfo1.mIsSigned = true;
            msHalfSignInfo2.mIsSigned = true;
        }
        // Full attendance needs every day of the month signed, for example 30 of 30 in a 30-day
        // month.
        if (signedNum >= msMaxDaysInTomonth)
        {
            msFullSignInfo1.mIsSigned = true;
            msFullSignInfo2.mIsSigned = true;
        }
    }

    /// <summary>
    /// Uses the server clock converted to a date, so the answer is for the server's calendar day
    /// rather than the device's.
    /// </summary>
    static public bool IsTodaySigned()
    {
        DateTime dateTime = GameCommon.TotalSeconds2DateTime(CommonParam.NowServerTime());
        return CharacterGameData.Self.mOnline.IsThisDaySigned(dateTime.Day);
    }

    /// <summary>
    /// Used as "today" when deciding whether a day is past, today or future. It is set from the
    /// local clock in Init and replaced with server time each time the window opens.
    /// </summary>
    private DateTime mLastInitTime;

    public override void Init()
    {
        // Clicks on day items send the event "Button_sign_info_button", which is routed to
        // SignInfoButton on this window.
        Logic.EventCenter.StaticRegister("Button_sign_info_button", new WindowEventFactory(this, "SignInfoButton"));

        mLastInitTime = System.DateTime.Now;
    }

    public override void OnOpen()
    {
        base.OnOpen();

        // The close handler is installed on each open because it captures this window to close.
        CloseWinButton();

        // 先将面板隐藏
        GameCommon.SetUIVisiable(mGameObjUI, "show_window", false);
        DateTime now = GameCommon.TotalSeconds2DateTime(CommonParam.NowServerTime());
        // The data must be loaded before InitMonthlySignUI, since the grid size and item contents
        // come from msMaxDaysInTomonth and msMonthlySignInfo.
        InitMonthlySignInfo(DataCenter.mMonthlySign, now);

        mLastInitTime = now;
        InitMonthlySignUI();
        // After the 15th, the scroll view is dragged to its end so that the later days, including
        // today, are in view.
        if (mLastInitTime.Day > 15)
        {
            UIScrollView scrollView = GetComponent<UIScrollView>("scroll_view");
            if (scrollView != null)
            {
                scrollView.SetDragAmount(0, 1, false);
            }
        }
        // Applied after the layout because InitMonthlySignInfo has just cleared all signed flags.
        UpdateMonthlySignInfo(CharacterGameData.Self.mOnline.GetMonthCheckFlag(), DataCenter.mMonthlySign, now);
        RefreshMonthlySignUI();

        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
    }

    private void CloseWinButton()
    {
        UIButtonClose btnClose = GetComponent<UIButtonClose>("close_sign_window");
        if (btnClose != null)
        {
            btnClose.mCloseHandle = () => 
            {
                // Tweens left from an earlier click are destroyed first, so repeated clicks do not
                // stack rotations on the button.
                UITweener[] tweens = btnClose.gameObject.GetComponents<UITweener>();
                foreach (var tw in tweens)
                {
                    UnityEngine.Object.Destroy(tw);
                }
                // The button rotates to -30 degrees over 0.05 s, and the second tween, delayed
                // 0.05 s, turns it back. When the second tween ends, the window scales out and
                // closes.
                TweenRotation tween_1 = btnClose.gameObject.AddComponent<TweenRotation>();
                tween_1.from = Vector3.zero;
                tween_1.to = new Vector3(0, 0, -30);
                tween_1.duration = 0.05f;
                tween_1.PlayForward();

                TweenRotation twween_2 = btnClose.gameObject.AddComponent<TweenRotation>();
                twween_2.to = Vector3.zero;
                twween_2.from = new Vector3(0, 0, -30);
                twween_2.delay = 0.05f;
                twween_2.duration = 0.05f;
                twween_2.onFinished.Add(new EventDelegate(delegate()
                {
                    btnClose.gameObject.transform.localEulerAngles = Vector3.zero;
                    PlayTweenScaleAnim(mWinPrefabName, false, null, () =>
                    {
                        Close();
                    });
                }));
                twween_2.PlayForward();
            };
        }
    }

    private void InitMonthlySignUI()
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        // Grid children beyond the day count are not visited; the loop below also stops at
        // msMaxDaysInTomonth.
        grid.MaxCount = msMaxDaysInTomonth;

        int day = 0;
        // One wrapper object is re-pointed at each child with SetUIGameObject instead of creating
        // a new one per item.
        MonthlySignUIDayItem uiDayItem = new MonthlySignUIDayItem(null);
        foreach(var trans in grid.GetChildList())
        {
            if (day + 1 > msMaxDaysInTomonth)
            {
                break;
            }

            day++;
            uiDayItem.SetUIGameObject(trans.gameObject);
            NiceData data = uiDayItem.GetItemData();
            // The day number stored here is what RefreshMonthlySignUI and SignInfoButton later
            // read back from the item's data.
            data.set("DAY", day);

            MonthlySignDayInfo dayInfo = msMonthlySignInfo[day - 1];
            if (dayInfo.mIndex < 0)
            {
                LOG.logError(String.Format("monthly sign config of {0} NOT set!!!", day));
                uiDayItem.Enable(false);
                continue;
            }

            uiDayItem.SetGameItemInfoView(dayInfo, day);
        }

        // 设置月份
        GameCommon.SetUIText(mGameObjUI, "month_name", msTomonth.ToString());

        // 半勤图标
        GameObject rightTitleObj = GameCommon.FindObject(mGameObjUI, "right_title_name");
        // A bonus icon is only filled in when its reward count is positive. Its type and index go
        // on the parent button's data so a click can identify the reward.
        if (msHalfSignInfo1.mNum > 0)
        {
            GameObject iconObj = GameCommon.FindObject(rightTitleObj, "half_info_1");
            iconObj = GameCommon.FindObject(iconObj, "icon");
            UISprite icon = iconObj.GetComponent<UISprite>();
            UICommon.SetResSprite(iconObj, msHalfSignInfo1.mType, msHalfSignInfo1.mIndex);

            NiceData btnData = GameCommon.GetButtonData(iconObj.transform.parent.gameObject);
            if (btnData != null)
            {
                btnData.set("TYPE", msHalfSignInfo1.mType);
                btnData.set("INDEX", msHalfSignInfo1.mIndex);
            }
        }
        if (msHalfSignInfo2.mNum > 0)
        {
            GameObject iconObj = GameCommon.FindObject(rightTitleObj, "half_info_2");
            iconObj = GameCommon.FindObject(iconObj, "icon");
            UISprite icon = iconObj.GetComponent<UISprite>();
            UICommon.SetResSprite(iconObj, msHalfSignInfo2.mType, msHalfSignInfo2.mIndex);

            NiceData btnData = GameCommon.GetButtonData(iconObj.transform.parent.gameObject);
            if (btnData != null)
            {
                btnData.set("TYPE", msHalfSignInfo2.mType);
                btnData.set("INDEX", msHalfSignInfo2.mIndex);
            }
        }

        // 全勤图标
        if (msFullSignInfo1.mNum > 0)
        {
            GameObject iconObj = GameCommon.FindObject(rightTitleObj, "whole_info_1");
            iconObj = GameCommon.FindObject(iconObj, "icon");
            UISprite icon = iconObj.GetComponent<UISprite>();
            UICommon.SetResSprite(iconObj, msFullSignInfo1.mType, msFullSignInfo1.mIndex);

            NiceData btnData = GameCommon.GetButtonData(iconObj.transform.parent.gameObject);
            if (btnData != null)
            {
                btnData.set("TYPE", msFullSignInfo1.mType);
                btnData.set("INDEX", msFullSignInfo1.mIndex);
            }
        }
        if (msFullSignInfo2.mNum > 0)
        {
            GameObject iconObj = GameCommon.FindObject(rightTitleObj, "whole_info_2");
            iconObj = GameCommon.FindObject(iconObj, "icon");
            UISprite icon = iconObj.GetComponent<UISprite>();
            UICommon.SetResSprite(iconObj, msFullSignInfo2.mType, msFullSignInfo2.mIndex);

            NiceData btnData = GameCommon.GetButtonData(iconObj.transform.parent.gameObject);
            if (btnData != null)
            {
                btnData.set("TYPE", msFullSignInfo2.mType);
                btnData.set("INDEX", msFullSignInfo2.mIndex);
            }
        }

        // The make-up cost in diamonds comes from global config; SignInfoButton reads the same key
        // again when a past day is clicked.
        int diamond = (int)DataCenter.mGlobalConfig.GetData("MONTHLY_SIGN_COST", "VALUE");
        SetText("after_cost_text", string.Format(GameCommon.Translate("× {0}哟~"), diamond));
        SetText("time", string.Format(GameCommon.Translate("{0}月1号~{0}月{1}号"), mLastInitTime.Month, msMaxDaysInTomonth));
    }

    private void RefreshMonthlySignUI()
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        MonthlySignUIDayItem uiDayItem = new MonthlySignUIDayItem(null);
        int num = 0;
        foreach (var trans in grid.GetChildList())
        {
            GameObject dayObj = trans.gameObject;
            // Inactive children are skipped, which covers grid slots left unused in months shorter
            // than the grid.
            if (!dayObj.activeSelf)
            {
                continue;
            }

            uiDayItem.SetUIGameObject(dayObj);
            NiceData data = uiDayItem.GetItemData();
            int day = (int)data.get("DAY");
            // Items whose day is unset, zero, or beyond the cached list are ignored rather than
            // indexed.
            if (day <= 0 || day > msMonthlySignInfo.Count)
            {
                continue;
            }

            MonthlySignDayInfo dayInfo = msMonthlySignInfo[day - 1];
            if (dayInfo.mIsSigned)
            {
                // Signed days are disabled, and today's highlight pulse is stopped once today has
                // been signed.
                uiDayItem.Enable(false);
                if (day == mLastInitTime.Day)
                {
                    uiDayItem.InvalidTodayTweenScale();
                }
                continue;
            }

            // 未签到
            if (day > mLastInitTime.Day)
            {
                data.set("TYPE", dayInfo.mType);
                data.set("INDEX", dayInfo.mIndex);
            }

            if (day == mLastInitTime.Day)
            {
                uiDayItem.TodayTweenScale();
            }

            // Unsigned past days are counted as days that can be made up; for example, if today is
            // the 10th and 3 of days 1 to 9 are unsigned, num is 3.
            if (day < mLastInitTime.Day)
            {
                num++;
            }

            uiDayItem.Enable(true);
        }

        // The total shown comes from the character's online data, not from the signed count
        // computed in UpdateMonthlySignInfo.
        int totalSignDays = CharacterGameData.Self.mOnline.GetTotalSignedDays(msMaxDaysInTomonth);
        GameObject rightTitleObj = GameCommon.FindObject(mGameObjUI, "right_title_name");
        GameCommon.SetUIText(rightTitleObj, "total_sign_times", string.Format(GameCommon.Translate("{0}累计签到[-] {1}{2}[-] {3}次[-]"), GameCommon.GetStrColorByRGB(125, 80, 155),
            GameCommon.GetStrColorByRGB(255, 0, 50), totalSignDays, GameCommon.GetStrColorByRGB(125, 80, 155)));

        if (num > 0)
        {
            GameCommon.SetUIText(rightTitleObj, "leak_sign_times", string.Format(GameCommon.Translate("{0}可补签[-] {1}{2}[-] {3}次[-]"), GameCommon.GetStrColorByRGB(125, 80, 155),
            GameCommon.GetStrColorByRGB(255, 0, 50), num, GameCommon.GetStrColorByRGB(125, 80, 155)));
        }
        else
        {
            GameCommon.SetUIText(rightTitleObj, "leak_sign_times", string.Empty);
        }

        // The half-bonus label always shows 15 as its target, matching the threshold in
        // UpdateMonthlySignInfo.
        GameCommon.SetAllLabels(rightTitleObj, "half_sign_title", string.Format(GameCommon.Translate("半勤奖({0}/15)"), totalSignDays));
        GameCommon.SetAllLabels(rightTitleObj, "whole_sign_title", string.Format(GameCommon.Translate("全勤奖({0}/{1})"), totalSignDays, msMaxDaysInTomonth));
    }

    private void ShowAwardInfo(MonthlySignDayInfo dayAwardItem, int showState)
    {
        string title = string.Empty;
        List<ResourceReward> rewardList = new List<ResourceReward>();
        // showState 0 shows the day's own reward, 1 the two half-month rewards and 2 the two
        // full-month rewards; any other value opens the popup with an empty title and list.
        switch (showState)
        {
            case 0:
                {
                    title = GameCommon.Translate("签到奖");
                    rewardList.Add(new ResourceReward(dayAwardItem.mIndex, dayAwardItem.mType, dayAwardItem.mNum));
                }
                break;
            case 1:
                {
                    title = GameCommon.Translate("半勤奖");
                    rewardList.Add(new ResourceReward(msHalfSignInfo1.mIndex, msHalfSignInfo1.mType, msHalfSignInfo1.mNum));
                    rewardList.Add(new ResourceReward(msHalfSignInfo2.mIndex, msHalfSignInfo2.mType, msHalfSignInfo2.mNum));
                }
                break;
            case 2:
                {
                    title = GameCommon.Translate("全勤奖");
                    rewardList.Add(new ResourceReward(msFullSignInfo1.mIndex, msFullSignInfo1.mType, msFullSignInfo1.mNum));
                    rewardList.Add(new ResourceReward(msFullSignInfo2.mIndex, msFullSignInfo2.mType, msFullSignInfo2.mNum));
                }
                break;
        }

        GainRewardWindow gainRewardWindow = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
        if (gainRewardWindow != null)
        {
            // An already open reward window is closed first so that it reopens with the new title
            // and list.
            if (gainRewardWindow.IsOpen())
            {
                gainRewardWindow.Close();
            }

            gainRewardWindow.mTitleName = title;
            gainRewardWindow.mRewardList = rewardList;
            gainRewardWindow.Open(null);
        }
    }

    void RequestCheckMonthSign(int day)
    {
        CharacterGameData.Self.mOnline.RequestCheckMonthSign(day, (resp) =>
        {
            // A RESULT of 1 means success; any other value is shown as an ERROR_CODE message.
            int result = (int)resp["RESULT"];
            if (result == 1)
            {
                if (!IsOpen())     //关闭那一刻接收的signcheck消息，会导致ui出问题
                {
                    return;
                }

                // The sign-in sound's id is read from global config under "Sign".
                int soundOfSigned = (int)DataCenter.mGlobalConfig.GetData("Sign", "VALUE");
                Sound.PlayAudioInMainCamera(soundOfSigned, "_Sign", 0f, true);
                     
                DateTime now = GameCommon.TotalSeconds2DateTime(CommonParam.NowServerTime());
                // The month flag is read again after the response, so the redraw reflects the
                // server-confirmed state.
                UpdateMonthlySignInfo(CharacterGameData.Self.mOnline.GetMonthCheckFlag(), DataCenter.mMonthlySign, now);
                RefreshMonthlySignUI();       //刷新UI
                int awardShowState = 0;
                if ((bool)resp.get("HALF_MONTH"))
                {
                    awardShowState = 1;
                }
                // This is checked after HALF_MONTH, so when both bonuses are reached in one sign,
                // the full-month popup wins.
                if ((bool)resp.get("TOTAL_MONTH"))
                {
                    awardShowState = 2;
                }

                // The reward popup is only shown when the day falls inside the cached month.
                if (day >= 1 && day <= msMonthlySignInfo.Count)
                {
                    ShowAwardInfo(msMonthlySignInfo[day - 1], awardShowState);
                }

                MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
                if (mainWindow != null && mainWindow.IsOpen())
                {
                    // The main window is told to update its sign-in button when it is open.
                    mainWindow.VisibleSignButton();
                }
            }
            else
            {
                UI.ShowTopMessage((ERROR_CODE)result);
            }
        }
      );
    }

    // ---- Windows event register method ----
    public void SignInfoButton(NiceData data)
    {
        // DAY is the value stored on the item by InitMonthlySignUI; values of zero or less are
        // ignored.
        int day = (int)data["DAY"];
        if (day <= 0)
        {
            return;
        }

        // Future days only open a preview of the reward with mSignLater set; no request is sent.
        if (day > mLastInitTime.Day)
        {
            // 未来
            MonthlySignConfirmWindow monthlySignConfirmWindow = UI.GetWindow("MonthlySignConfirmWindow") as MonthlySignConfirmWindow;
            monthlySignConfirmWindow.mResourceType = RESOURCE_TYPE.RESOURCE_DIAMOND;
            monthlySignConfirmWindow.mResourceIndex = 0;
            monthlySignConfirmWindow.mResourceText = String.Format(GameCommon.Translate("完成{0}月{1}号的签到，可获得"), mLastInitTime.Month, day);
            monthlySignConfirmWindow.mMonthlySignDayInfo = msMonthlySignInfo[day - 1];
            monthlySignConfirmWindow.mSignLater = true;
            monthlySignConfirmWindow.mCallBack = null;
            monthlySignConfirmWindow.Options.mOKText = GameCommon.Translate("确认");
            monthlySignConfirmWindow.Options.mCancelText = GameCommon.Translate("取消");
            monthlySignConfirmWindow.mCancelCallBack = null;
            monthlySignConfirmWindow.Open(this);
            return;
        }

        // Past days cost diamonds. The balance is checked locally when the player confirms, and no
        // request is sent if the balance is below the cost.
        if (day < mLastInitTime.Day)
        {
            // 补签
            int diamond = (int)DataCenter.mGlobalConfig.GetData("MONTHLY_SIGN_COST", "VALUE");
            MonthlySignConfirmWindow monthlySignConfirmWindow = 
                UI.OpenMonthlysignConfirmWindow(GameCommon.Translate("补签"), GameCommon.Translate("确认"), GameCommon.Translate("取消"), false, (isOK) => 
                {
                    if (isOK)
                    {
                        // 需要先检查Diamond是否足够
                        if (diamond > CharacterGameData.Self.mRoleBaseData.mDiamond)
                        {
                            UI.ShowTopMessage(ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
                            return;
                        }

                        RequestCheckMonthSign(day);
                    }
                }) as MonthlySignConfirmWindow;
            monthlySignConfirmWindow.mResourceType = RESOURCE_TYPE.RESOURCE_DIAMOND;
            monthlySignConfirmWindow.mResourceIndex = 0;
            monthlySignConfirmWindow.mResourceNum = diamond;
            monthlySignConfirmWindow.mMonthlySignDayInfo = msMonthlySignInfo[day - 1];
            monthlySignConfirmWindow.mSignPrevious = true;
            monthlySignConfirmWindow.Open(this);
        }
        else
        {
            // 当天签到
            RequestCheckMonthSign(day);
        }
    }
}
