/*
 * Shows the top-up page and the VIP benefits page in one window, and meType picks which one is
 * visible. Open reads an optional int to choose the page, attaches the resource bar window and
 * sets fixed texts. Refresh(object) fills the shared VIP header and sends CS_RequestCashData. Only
 * that response's handler draws the active page, so page content always follows freshly received
 * welfare data. A top-up sends CD_RequestBuyGoods and passes the returned order id to the SDK that
 * matches CommonParam.UseSDKType. A VIP gift purchase sends CS_GetCashReward, then re-requests the
 * data and shows the rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class VIPRechargeWindow : tWindow
{
    /// <summary>
    /// Page roots found in Open and nulled in OnClose. RefreshInfo uses them, so page drawing is
    /// only valid while the window is open.
    /// </summary>
    private GameObject mVipInfoObj;
    private GameObject mRechargeInfoObj;

    /// <summary>
    /// Reset to the top-up page on every Open unless an int param overrides it. The tab buttons
    /// change it afterwards.
    /// </summary>
    private eVIPRechargeType meType = eVIPRechargeType.eRecharge;
    /// <summary>
    /// VIP level being browsed on the VIP page. It is separate from the player's real level and is
    /// kept within 1..max by the arrow handlers.
    /// </summary>
    private int mCurVipLevel;

    /// <summary>
    /// Button handlers are bound by method name, so renaming a public handler below breaks its
    /// button. The buy-goods response is routed to OnReponseBugGoods.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_start_recharge_button", new WindowEventFactory(this, "StartRechargeButton"));
        EventCenter.StaticRegister("Button_recharge_info_button", new WindowEventFactory(this, "RechargeInfoButton"));
        EventCenter.StaticRegister("Button_vip_info_button", new WindowEventFactory(this, "VIPInfoButton"));
        EventCenter.StaticRegister("Button_vip_gift_buy_button", new WindowEventFactory(this, "VIPGiftBuyButton"));
        EventCenter.StaticRegister("Button_vip_right_button", new WindowEventFactory(this, "VIPRightButton"));
        EventCenter.StaticRegister("Button_vip_left_button", new WindowEventFactory(this, "VIPLeftButton"));

        Net.Register("CD_RequestBuyGoods", new WindowNetEventFactory(this, "OnReponseBugGoods", 2));
    }

    public override void Open(object param)
    {
        base.Open(param);
        RolePropertyWindow window = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (window != null)
        {
            window.SetPropertyDataList((int)RESOURCE_TYPE.RESOURCE_DIAMOND, (int)RESOURCE_TYPE.RESOURCE_GOLD);
            window.Open(true, this);
        }
        PlayTweenScaleAnim(mWinPrefabName);

        meType = eVIPRechargeType.eRecharge;
        // param must be non-null because GetType is called on it. A boxed int is cast to
        // eVIPRechargeType to pick the page; any other type keeps the top-up page.
        if (param.GetType() == typeof(int))
        {
            this.meType = (eVIPRechargeType)(int)param;
        }

        mVipInfoObj = GetSub("vip_info");
        mRechargeInfoObj = GetSub("recharge_info");
        // Floored at 1, so a player at VIP 0 starts browsing at V1.
        mCurVipLevel = Mathf.Max(1, CharacterGameData.Self.mRoleBaseData.mVipLevel);

        // The two Init calls only set static labels. Page contents are drawn later, when the cash
        // data response arrives.
        InitVipInfo();
        InitRechargeInfo();

        Refresh();
    }

    public override void OnClose()
    {
        mVipInfoObj = null;
        mRechargeInfoObj = null;
        mCurVipLevel = 0;
        // The close callback fires once and is then cleared, so a later close of this window does
        // not run it again.
        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }
        UI.ClosePartnerWindow("RolePropertyWindow", this);
    }

    /// <summary>
    /// Draws the header immediately. The page body waits for RequestWelfareActivityData, whose
    /// response reaches RefreshInfo through RequestDataSuccess. The method always returns true.
    /// </summary>
    public override bool Refresh(object param)
    {
        RefreshCommonInfo();
        RequestWelfareActivityData();
        return true;
    }

    #region Common

    private void RefreshCommonInfo()
    {
        GameObject commonObj = GetSub("common_info");

        int curVIPLevel = GetSelfVipLevel();
        GameCommon.SetUIText(commonObj, "vip_level", "V" + curVIPLevel);

        // The next level is clamped to the max. Example: at V3 with max 15 and 200 exp, the next
        // level is V4 and need_num shows GetNeedVipExp(4) minus 200.
        int nextVIPLevel = Mathf.Min(curVIPLevel + 1, GetMaxVipLevel());
        int curVIPExp = CharacterGameData.Self.mRoleBaseData.mVipLevelExp;
        int needVIPExp = CharacterGameData.Self.mRoleBaseData.GetNeedVipExp(nextVIPLevel);

        // isMaxVip is true whenever the clamped next level equals the max level. In that case the
        // next-level block is hidden and need_num is not written.
        bool isMaxVip = nextVIPLevel == GetMaxVipLevel();
        GameCommon.SetUIVisiable(commonObj, !isMaxVip, "next_info");
        if (!isMaxVip)
        {
            GameCommon.SetUIText(commonObj, "next_vip_level", "V" + nextVIPLevel);
            GameCommon.SetUIText(commonObj, "need_num", Mathf.Max(0, needVIPExp - curVIPExp).ToString());
        }

        UISlider slider = GameCommon.FindComponent<UISlider>(commonObj, "vip_exp_bar");
        if (slider != null)
        {
            // Progress is current exp over the next level's requirement, clamped to 0..1. Example:
            // 150/600 gives 0.25. The thumb is hidden when progress is exactly 0.
            float progress = (float)curVIPExp / (float)needVIPExp;
            progress = Mathf.Clamp01(progress);
            slider.value = progress;
            slider.thumb.gameObject.SetActiveBetter(progress != 0);
            GameCommon.SetUIText(slider.gameObject, "exp_num", string.Format("{0}/{1}", curVIPExp, needVIPExp));
        }
    }

    private int GetSelfVipLevel()
    {
        return CharacterGameData.Self.mRoleBaseData.mVipLevel;
    }

    private int GetMaxVipLevel()
    {
        return CharacterGameData.Self.mRoleBaseData.mVipMaxLevel;
    }

    /// <summary>
    /// Shows one page root, hides the other, and redraws only the visible page.
    /// </summary>
    private void RefreshInfo()
    {
        mRechargeInfoObj.SetActiveBetter(meType == eVIPRechargeType.eRecharge);
        mVipInfoObj.SetActiveBetter(meType == eVIPRechargeType.eVIP);

        if (meType == eVIPRechargeType.eRecharge)
        {
            RefreshRechargeInfo();
        }
        else if (meType == eVIPRechargeType.eVIP)
        {
            RefreshVipInfo();
        }
    }

    #endregion

    #region 充值

    private void InitRechargeInfo()
    {
        // Labels the button that switches to the VIP page.
        GameCommon.SetAllLabelText(mRechargeInfoObj, "vip_info_button", GameCommon.Translate("V特权"));
    }

    /// <summary>
    /// Finds the first cash config record with TYPE 3 and looks up the welfare activity named by
    /// its ACT_ID. It returns HadGet of that activity's first entry. If the activity or its list is
    /// missing or empty, it returns false. If no record has TYPE 3, the lookup uses activity id 0.
    /// </summary>
    private bool HadGainForverCard()
    {
        int activityID = 0;
        foreach (DataRecord record in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)record["TYPE"] == 3)
            {
                activityID = (int)record["ACT_ID"];
                break;
            }
        }
        var activityInfo = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(activityID);

        if (activityInfo != null && activityInfo.mWelfareActivityList != null
            && activityInfo.mWelfareActivityList.Count > 0)
        {
            return activityInfo.mWelfareActivityList[0].HadGet;
        }
        return false;
    }

    /// <summary>
    /// Works in two passes over the recharge config. The first pass counts the rows that will be
    /// shown and sizes the grid. The second pass fills one grid child per kept record. The count
    /// must equal the number of records the fill loop keeps, or childList[itemIndex] no longer
    /// lines up. The one extra subtraction for an owned card relies on record 2 being the only
    /// visible TYPE 2 record.
    /// </summary>
    private void RefreshRechargeInfo()
    {
        bool hadGainForverCard = HadGainForverCard();
        DataRecord forverCardCashConfig = DataCenter.mRechargeConfig.GetRecord(2);
        bool showForverCard = (bool)forverCardCashConfig["CLIENT_SHOW"];

        int cashConfigCount = DataCenter.mRechargeConfig.GetRecordCount();
        // Example: 6 records with 1 hidden, the card owned and record 2 shown gives 6 - 1 - 1 = 4
        // rows.
        if (hadGainForverCard && showForverCard)
        {
            cashConfigCount--;
        }
        foreach (DataRecord cashConfig in DataCenter.mRechargeConfig.GetAllRecord().Values)
        {
            bool visiable = (bool)cashConfig["CLIENT_SHOW"];
            if (!visiable) cashConfigCount--;
        }

        UIGrid grid = GameCommon.FindComponent<UIGrid>(mRechargeInfoObj, "grid");
        grid.MaxCount = cashConfigCount;
        List<Transform> childList = grid.GetChildList();

        int itemIndex = 0;
        foreach (DataRecord cashConfig in DataCenter.mRechargeConfig.GetAllRecord().Values)
        {
            bool visiable = (bool)cashConfig["CLIENT_SHOW"];
            if (!visiable)
                continue;
            if (hadGainForverCard && (int)cashConfig["TYPE"] == 2)
                continue;

            GameObject itemObj = childList[itemIndex].gameObject;
            // The record is stored on the button so StartRechargeButton can read its price and
            // index.
            GameCommon.GetButtonData(itemObj, "start_recharge_button").set("RECORD", cashConfig);
            int cashConfigIndex = (int)cashConfig["INDEX"];
            bool isDouble = false;
            // The double flag comes from welfare data keyed by the record's INDEX. An index
            // missing from the map counts as not doubled.
            if (CharacterGameData.Self.mWelfareData.mRechargeDouble.mRechargeDoubleMap.ContainsKey(cashConfigIndex))
            {
                isDouble = CharacterGameData.Self.mWelfareData.mRechargeDouble.mRechargeDoubleMap[cashConfigIndex];
            }

            #region 图集图片加载
            GameCommon.SetUIVisiable(itemObj, isDouble, "double_flag");

            string giveRate = (string)cashConfig["GIVE_RATE"];
            // The give-rate badge only shows when the row is not doubled and the rate text is
            // non-empty. The double badge takes precedence.
            bool showGiveFlag = !isDouble && !string.IsNullOrEmpty(giveRate);
            GameCommon.SetUIVisiable(itemObj, showGiveFlag, "give_flag");
            if (showGiveFlag)
            {
                GameCommon.SetUIText(itemObj, "give_rate", giveRate);
            }

            string atlasName = (string)cashConfig["ATLAS"];
            string spriteName = (string)cashConfig["ICON"];
            GameCommon.SetUISpriteEx(itemObj, "icon", atlasName, spriteName, true);

            int price = (int)cashConfig["PRICE"];
            GameCommon.SetUIText(itemObj, "price", string.Format("{0}", price));

            #endregion

            #region 物品刷新

            // Builds a centred row. It sums the scaled widths of the visible pieces plus 10-unit
            // gaps before each bonus icon, then places pieces from -width/2. Example: number 40,
            // diamond 30, daily icon 20, give diamond 30, give number 25 gives width 155 and a
            // start of -77.5. The daily icon goes at -77.5 + 30 + 40 + 10 = 2.5 and the give
            // diamond at 22.5.
            float itemWitdh = 0;
            int defaultDis = 10;

            int count = (int)cashConfig["DIAMOND_NUM"];
            UILabel label = GameCommon.FindComponent<UILabel>(itemObj, "num");
            label.text = count.ToString();
            itemWitdh += label.width * label.transform.localScale.x;
            UISprite diamondIcon = GameCommon.FindComponent<UISprite>(itemObj, "diamond_icon");
            itemWitdh += diamondIcon.width * diamondIcon.transform.localScale.x;

            int giveNumDaily = (int)cashConfig["DAILY_GIVE_NUM"];
            bool showDailyFlag = giveNumDaily > 0;
            UISprite dailyIcon = GameCommon.FindComponent<UISprite>(itemObj, "daily_icon");
            dailyIcon.gameObject.SetActiveBetter(showDailyFlag);
            if (showDailyFlag)
            {
                itemWitdh += dailyIcon.width * dailyIcon.transform.localScale.x;
                itemWitdh += defaultDis;
            }

            int giveNum = (int)cashConfig["GIVE_NUM"];
            // The give icon only appears when there is no daily bonus, no double and GIVE_NUM
            // above 0. So at most one of the daily icon and the give icon is shown.
            bool showGiveIconFlag = !showDailyFlag && !isDouble && giveNum > 0;
            UISprite giveIconFlag = GameCommon.FindComponent<UISprite>(itemObj, "add_give_icon");
            giveIconFlag.gameObject.SetActiveBetter(showGiveIconFlag);
            if (showGiveIconFlag)
            {
                itemWitdh += giveIconFlag.width * giveIconFlag.transform.localScale.x;
                itemWitdh += defaultDis;
            }

            // The trailing diamond and number appear with either bonus. The number shows the daily
            // amount when there is a daily bonus, otherwise GIVE_NUM.
            bool showGiveFlag1 = showDailyFlag || showGiveIconFlag;
            UISprite giveDiamondIcon = GameCommon.FindComponent<UISprite>(itemObj, "give_diamond_icon");
            UILabel giveNumLabel = GameCommon.FindComponent<UILabel>(itemObj, "give_num");
            giveDiamondIcon.gameObject.SetActiveBetter(showGiveFlag1);
            if (showGiveFlag1)
            {
                itemWitdh += giveDiamondIcon.width * giveDiamondIcon.transform.localScale.x;
                giveNumLabel.text = showDailyFlag ? giveNumDaily.ToString() : giveNum.ToString();
                itemWitdh += giveNumLabel.width * giveNumLabel.transform.localScale.x;
            }

            Vector3 tempV3 = diamondIcon.transform.localPosition;
            float curX = -itemWitdh / 2;
            // Only the icons are moved; their y stays, and z is forced to 0. The advance past the
            // diamond also adds the number label's width.
            diamondIcon.transform.localPosition = new Vector3(curX, tempV3.y, 0);
            curX += diamondIcon.width * diamondIcon.transform.localScale.x;
            curX += label.width * label.transform.localScale.x;

            if (showDailyFlag)
            {
                tempV3 = dailyIcon.transform.localPosition;
                curX += defaultDis;
                dailyIcon.transform.localPosition = new Vector3(curX, tempV3.y, 0);
                curX += dailyIcon.width * dailyIcon.transform.localScale.x;
            }
            else if (showGiveIconFlag)
            {
                tempV3 = giveIconFlag.transform.localPosition;
                curX += defaultDis;
                giveIconFlag.transform.localPosition = new Vector3(curX, tempV3.y, 0);
                curX += giveIconFlag.width * giveIconFlag.transform.localScale.x;
            }

            if (showGiveFlag1)
            {
                tempV3 = giveDiamondIcon.transform.localPosition;
                giveDiamondIcon.transform.localPosition = new Vector3(curX, tempV3.y, 0);
            }

            #endregion

            // Advances only for kept records, so it stays in step with the grid size computed
            // above.
            itemIndex++;
        }
    }

    #endregion

    #region Vip

    private void InitVipInfo()
    {
        GameCommon.SetAllLabelText(mVipInfoObj, "recharge_info_button", GameCommon.Translate("充值"));
        // Fixed label on the buy button's description line.
        GameCommon.SetUIText(mVipInfoObj, "gift_des", GameCommon.Translate("限购1次"));
    }

    /// <summary>
    /// Draws the VIP page for the browsed level mCurVipLevel. The previous-level and next-level
    /// labels and arrows are hidden at the ends, at level 1 or below and at the max or above. The
    /// VIP config row is found by a linear scan on VIP_LEVEL. If no row matches, an error is logged
    /// and the page body is left as it was.
    /// </summary>
    private void RefreshVipInfo()
    {
        bool isMinVIP = mCurVipLevel <= 1;
        bool isMaxVIP = mCurVipLevel >= GetMaxVipLevel();

        UILabel beforeVipLevelLabel = GameCommon.FindComponent<UILabel>(mVipInfoObj, "before_vip_level");
        if (beforeVipLevelLabel != null)
        {
            beforeVipLevelLabel.text = string.Format("V{0}", mCurVipLevel - 1);
            beforeVipLevelLabel.gameObject.SetActiveBetter(!isMinVIP);
        }

        GameCommon.SetUIText(mVipInfoObj, "cur_vip_level", string.Format("V{0}", mCurVipLevel));
        GameCommon.SetUIText(mVipInfoObj, "vip_level", string.Format("V{0}", mCurVipLevel));

        UILabel nextVipLevelLabel = GameCommon.FindComponent<UILabel>(mVipInfoObj, "next_vip_level");
        if (nextVipLevelLabel != null)
        {
            nextVipLevelLabel.text = string.Format("V{0}", mCurVipLevel + 1);
            nextVipLevelLabel.gameObject.SetActiveBetter(!isMaxVIP);
        }

        GameCommon.SetUIVisiable(mVipInfoObj, !isMinVIP, "vip_left_button");
        GameCommon.SetUIVisiable(mVipInfoObj, !isMaxVIP, "vip_right_button");

        DataRecord vipConfig = null;
        foreach (DataRecord record in DataCenter.mVIPConfig.GetAllRecord().Values)
        {
            if ((int)record["VIP_LEVEL"] == mCurVipLevel)
            {
                vipConfig = record;
                break;
            }
        }

        if (vipConfig != null)
        {
            List<string> desList = new List<string>();
            // Collects DES_1 through DES_7 and skips empty ones, so gaps close up. Example: only
            // DES_1, DES_2 and DES_4 set gives three lines.
            for (int i = 1; i < 8; i++)
            {
                string des = (string)vipConfig["DES_" + i];
                if (!string.IsNullOrEmpty(des))
                {
                    desList.Add(des);
                }
            }

            int desCount = desList.Count;
            UIGrid vipGrid = GameCommon.FindComponent<UIGrid>(mVipInfoObj, "vip_grid");
            vipGrid.MaxCount = desCount;
            List<Transform> desList1 = vipGrid.GetChildList();
            for (int i = 0; i < desCount; i++)
            {
                GameObject itemObj = desList1[i].gameObject;
                GameCommon.SetUIText(itemObj, "des", desList[i]);
            }

            int awardIndex = (int)vipConfig["GIFT_INDEX"];
            DataRecord awardConfig = DataCenter.mAwardConfig.GetRecord(awardIndex);
            if (awardConfig != null)
            {
                List<int> indexList = new List<int>();
                // Gathers award slots 1 through 9 that have a non-zero type. Only the first four
                // found are displayed.
                for (int i = 1; i < 10; i++)
                {
                    if ((int)awardConfig["AWARD_TYPE_" + i] != 0)
                    {
                        indexList.Add(i);
                    }
                }

                int count = Mathf.Min(4, indexList.Count);
                UIGrid giftGrid = GameCommon.FindComponent<UIGrid>(mVipInfoObj, "gift_grid");
                giftGrid.MaxCount = count;
                List<Transform> childList = giftGrid.GetChildList();
                for (int i = 0; i < count; i++)
                {
                    GameObject itemObj = childList[i].gameObject;

                    string index = indexList[i].ToString();
                    int propType = (int)awardConfig["AWARD_TYPE_" + index];
                    int propCount = (int)awardConfig["AWARD_NUM_" + index];
                    int propIndex = (int)awardConfig["AWARD_ID_" + index];

                    UICommon.SetResSprite(itemObj, "icon", propType, propIndex);
                    GameCommon.GetButtonData(itemObj, "small_tips_button").set("INDEX", propIndex);
                    GameCommon.GetButtonData(itemObj, "small_tips_button").set("TYPE", propType);
                    UICommon.SetResFrameSprite(itemObj, "frame_icon", propType, propIndex, propCount);
                    // The count label is shown only when more than one of the item is awarded.
                    GameCommon.SetUIVisiable(itemObj, "count", propCount > 1);
                    if (propCount > 1)
                    {
                        GameCommon.SetUIText(itemObj, "count", propCount.ToString());
                    }
                }
            }
            else
            {
                LOG.logError("AwardConfig DataRecord is null >>>" + awardIndex);
            }

            int needNum = (int)vipConfig["GIFT_COST_NUM"];
            GameCommon.SetUIText(mVipInfoObj, "gift_need_num", needNum.ToString());

            int vipIndex = (int)vipConfig["INDEX"];
            // Bought state comes from welfare data keyed by the VIP row's INDEX column, which is
            // refreshed by each CS_RequestCashData response.
            bool hadBuy = CharacterGameData.Self.mWelfareData.mVipGift.mVipGiftMap[vipIndex];
            GameObject buyObj = GameCommon.FindObject(mVipInfoObj, "vip_gift_buy_button");

            if (buyObj != null)
            {
                UILabel[] labelList = buyObj.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in labelList)
                {
                    // Every label under the buy button gets the same text. Spacing is 10 for the
                    // buy text and 0 for the bought text.
                    label.text = hadBuy ? GameCommon.Translate("已购买") : GameCommon.Translate("购买");
                    label.spacingX = hadBuy ? 0 : 10;
                }

                int needVipLevel = (int)vipConfig["VIP_LEVEL"];
                eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eYellow;
                // The button turns grey when the browsed level is above the player's level. It
                // stays clickable; VIPGiftBuyButton repeats this check.
                if (needVipLevel > CharacterGameData.Self.mRoleBaseData.mVipLevel)
                {
                    color = eButtonLabelOutlineColor.eGray;
                }
                UICommon.SetButtonInfo(buyObj, color);
                // These values are read back by VIPGiftBuyButton.
                GameCommon.GetButtonData(buyObj).set("HAD_BUY", hadBuy);
                GameCommon.GetButtonData(buyObj).set("INDEX_PARAM", vipIndex);
                GameCommon.GetButtonData(buyObj).set("NEED_VIP", needVipLevel);
            }
        }
        else
        {
            LOG.logError("VIPConfig DataRecord is null >>> " + mCurVipLevel);
        }
    }

    #endregion

    #region 事件

    public void StartRechargeButton(NiceData data)
    {
        // Only these five SDK types can pay. Any other type shows a message and sends no request.
        if (CommonParam.UseSDKType != SDK_TYPE.QUICK && CommonParam.UseSDKType != SDK_TYPE.ALYSDK
            && CommonParam.UseSDKType != SDK_TYPE.ALYSDK_IOS
            && CommonParam.UseSDKType != SDK_TYPE.TW_ANDROID
            && CommonParam.UseSDKType != SDK_TYPE.TW_IOS)
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("当前SDK类型[{0}]不支持支付"), CommonParam.UseSDKType));
            return;
        }

        DataRecord cashData = data.getObject("RECORD") as DataRecord;
        if (cashData != null)
        {
            // The amount is PRICE times COUNT, for example 6 * 1 = 6. The first column of the
            // record is sent as the goods index, together with the channel.
            float price = (float)cashData["PRICE"];
            int count = (int)cashData["COUNT"];
            float amount = price * count;
            UI.ShowTopMessage(string.Format(GameCommon.Translate("充值金额 {0:f} 元"),amount));
            tEvent e = Net.Start("CD_RequestBuyGoods");
            e.set("GOODS_INDEX", (int)cashData[0]);
            e.set("GOODS_AMOUNT", amount);
            e.set("QU_DAO", CommonParam.channelType());
            e.Start();
        }
        else
        {
            LOG.logError("DataRecord is null");
        }
    }

    /// <summary>
    /// A positive ORDER_ID means the server created the order. It is handed, with the returned
    /// goods id and amount, to the SDK matching the current type. Otherwise the server's ERROR text
    /// is shown.
    /// </summary>
    public void OnReponseBugGoods(tEvent resp, tEvent request)
    {
        long orderID = (long)resp["ORDER_ID"];
        if (orderID > 0)
        {
            float amount = (float)resp["AMOUNT"];
            if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
            {
                QuickListener.Pay(orderID, (int)resp["GOODS"], amount);
            }
			else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK)
			{
                callAnd.Self.Pay(orderID, (int)resp["GOODS"], amount);
			}
            else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS)
            {
                callAndIOS.Self.Pay(orderID, (int)resp["GOODS"], amount);
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID || CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
            {
                callPellarel.Self.Pay(orderID, (int)resp["GOODS"], amount);
            }
            else
            {
                UI.ShowTopMessage(string.Format(GameCommon.Translate("当前SDK类型[{0}]不支持支付"), CommonParam.UseSDKType));
            }
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("服务器生成定单失败, ") + (string)resp["ERROR"]);
        }
    }

    public void RechargeInfoButton(NiceData data)
    {
        // Redraws only when the page actually changes.
        if (meType != eVIPRechargeType.eRecharge)
        {
            meType = eVIPRechargeType.eRecharge;
            RefreshInfo();
        }
    }

    public void VIPInfoButton(NiceData data)
    {
        if (meType != eVIPRechargeType.eVIP)
        {
            meType = eVIPRechargeType.eVIP;
            RefreshInfo();
        }
    }

    /// <summary>
    /// Checks the bought flag and VIP level stored on the button locally before sending the
    /// request. On response it re-requests cash data, so the bought state refreshes. It then
    /// rebuilds the reward list from award slots 1 to 4 of the gift, skipping empty slots, and
    /// shows it in GainRewardWindow. The VIP row is looked up using the stored INDEX value as the
    /// record key.
    /// </summary>
    public void VIPGiftBuyButton(NiceData data)
    {
        bool hadBuy = (bool)data.get("HAD_BUY");
        if (hadBuy)
        {
            UI.ShowTopMessage(GameCommon.Translate("你已经购买过了"));
            return;
        }

        int needVip = (int)data.get("NEED_VIP");
        if (CharacterGameData.Self.mRoleBaseData.mVipLevel < needVip)
        {
            UI.ShowTopMessage(GameCommon.Translate("VIP等级不足"));
            return;
        }

        int index = (int)data.get("INDEX_PARAM");
        tNetEvent e = Net.Start("CS_GetCashReward") as tNetEvent;
        e.set("TYPE", (int)CashRewardRequestType.eBuyVIPGift);
        e.set("INDEX", index);
        e.mOnResponseCallBack = (x, y) =>
        {
            RequestWelfareActivityData();
            List<ResourceReward> awardList = new List<ResourceReward>();
            DataRecord record = DataCenter.mVIPConfig.GetRecord(index);
            if (record != null)
            {
                int giftIndex = (int)record["GIFT_INDEX"];
                DataRecord record1 = DataCenter.mAwardConfig.GetRecord(giftIndex);
                if (record1 != null)
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        ResourceReward r = new ResourceReward();
                        r.mRewardID = (int)record1[string.Format("AWARD_ID_{0}", i)];
                        r.mRewardType = (int)record1[string.Format("AWARD_TYPE_{0}", i)];
                        r.mRewardCount = (int)record1[string.Format("AWARD_NUM_{0}", i)];
                        if (r.mRewardCount <= 0 || r.mRewardType <= 0)
                            continue;

                        awardList.Add(r);
                    }
                }
            }
            if (awardList.Count > 0)
            {
                GainRewardWindow window = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                if (window != null)
                {
                    // An already open reward window is closed first so Open runs again with the
                    // new list and title.
                    if (window.IsOpen())
                    {
                        window.Close();
                    }
                    window.mRewardList = awardList;
                    window.mTitleName = GameCommon.Translate("VIP奖励");
                    window.Open(true);
                }
            }
        };
        e.Start();
    }

    /// <summary>
    /// Browsing only redraws the VIP page from config already loaded and sends no request. The
    /// level is clamped at the max.
    /// </summary>
    public void VIPRightButton(NiceData data)
    {
        mCurVipLevel = Mathf.Min(GetMaxVipLevel(), mCurVipLevel + 1);
        RefreshVipInfo();
    }

    public void VIPLeftButton(NiceData data)
    {
        mCurVipLevel = Mathf.Max(1, mCurVipLevel - 1);
        RefreshVipInfo();
    }

    #endregion

    #region 数据请求

    public void RequestDataSuccess(tEvent respEvent, tEvent requestEvent)
    {
        // A response that arrives after the window has closed is ignored, because the page roots
        // are null by then.
        if (!IsOpen())
        {
            return;
        }
        RefreshInfo();  //刷新界面
    }

    /// <summary>
    /// Called both from Refresh(object) and after a gift purchase. Each call ends in RefreshInfo
    /// via RequestDataSuccess.
    /// </summary>
    public void RequestWelfareActivityData()
    {
        //请求福利
        tNetEvent e = Net.Start("CS_RequestCashData") as tNetEvent;
        e.mOnResponseCallBack = RequestDataSuccess;
        e.Start();
    }

    #endregion
}
