/*
 * Shows one festival exchange entry (a WelfareActivity) in a popup. The popup shows the name,
 * description, part code and icon of the entry's first reward, a buy count the player sets between
 * 1 and the remaining purchase count, and the total price coloured by whether the player can
 * afford it. Open stores the activity and resets the count, Refresh fills the labels, and the four
 * buttons registered in Init reach SubBtn, AddBtn, MaxBtn and BuyBtn. BuyBtn sends an exchange
 * request. Its response tells the festival activity window, shows the reward window with rewards
 * scaled by the count, and, if this window is still open, reloads the activity so the
 * remaining-count tip updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

/// <summary>
/// 节日活动物品兑换信息界面
/// 由于节日活动只有物品兑换功能，
/// 因此无需繁琐的配置窗口类型，
/// 直接使用一个统一的窗口
/// </summary>
public class FestivalExchangeShopInfoWindow : tWindow
{
    /// <summary>
    /// Activity being exchanged: set in Open, cleared in OnClose, and replaced in BuySuccess by the
    /// matching entry freshly read from character welfare data.
    /// </summary>
    private WelfareActivity mActivityData;
    /// <summary>
    /// 当前购买的数量
    /// </summary>
    private int mCurBuyCount;
    /// <summary>
    /// 最大购买数量
    /// </summary>
    private int mMaxCount;

    public FestivalExchangeShopInfoWindow()
    {
    }

    public override void Init()
    {
        // Each registration names a public handler of this window, which receives the button's
        // NiceData when the button is pressed.
        EventCenter.StaticRegister("Button_festival_exchange_sub_btn", new WindowEventFactory(this, "SubBtn"));
        EventCenter.StaticRegister("Button_festival_exchange_add_btn", new WindowEventFactory(this, "AddBtn"));
        EventCenter.StaticRegister("Button_festival_exchange_max_btn", new WindowEventFactory(this, "MaxBtn"));
        EventCenter.StaticRegister("Button_festival_exchange_buy_btn", new WindowEventFactory(this, "BuyBtn"));
    }

    public override void Open(object param)
    {
        // Only an exact WelfareActivity passes; any other type logs an error and the window is not
        // opened.
        if (param.GetType() != typeof(WelfareActivity))
		{
			LOG.logError("param is error!");
			return;
		}
		base.Open(param);
        TweenWindowOpen("black_background");
        // The count restarts at 1 on every open, and the cap is read once here from the activity's
        // remaining purchase count.
        mCurBuyCount = 1;
        this.mActivityData = param as WelfareActivity;
        this.mMaxCount = mActivityData.SurplusBuyCount;
        Refresh(null);
    }

    public override void OnClose()
    {
        this.mActivityData = null;
    }

    public override bool Refresh(object param)
    {
        // Only the first reward in the list is shown; with no activity or an empty list every
        // label is set to empty.
        ResourceReward resReward = null;
        if (mActivityData != null
            && mActivityData.mResRewardList != null
            && mActivityData.mResRewardList.Count > 0)
        {
            resReward = mActivityData.mResRewardList[0];
        }
        string name12 = string.Empty;
        string partCode12 = string.Empty;
        string describe12 = string.Empty;
        if (resReward != null)
        {
            name12 = UICommon.GetResourceName(resReward.mRewardType, resReward.mRewardID);
            //物品描述
            describe12 = UICommon.GetResDescribe(resReward.mRewardID, resReward.mRewardType);
            //物品代码
            if (resReward.mRewardType == (int)RESOURCE_TYPE.RESOURCE_ITEM)
            {
                // Items take their part-code text from the DES_TYPE column of the item config,
                // equipment uses its part name, and other reward types leave it empty.
                partCode12 = (string)DataCenter.mItemConfig.GetData(resReward.mRewardID, "DES_TYPE");
            }
            else if (resReward.mRewardType == (int)RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                partCode12 = UICommon.GetEquipPartName(resReward.mRewardID, false);
            }
        }
        SetText("label_name", name12);
        SetText("label_describe", describe12);
        SetText("label_part_code", partCode12);
        SetSmallTip();
        CalcNumAndPrice();
        return true;
    }

    private void SetSmallTip()
    {
        ResourceReward resReward = null;
        if (mActivityData != null
            && mActivityData.mResRewardList != null
            && mActivityData.mResRewardList.Count > 0)
        {
            resReward = mActivityData.mResRewardList[0];
        }
        if (resReward == null)
        {
            return;
        }
        GameObject tip = GetSub("small_tips_button");
        if (tip == null) { return; }
        // The tip shows the activity's remaining purchase count, not the chosen buy count, and a
        // count of zero shows an empty label.
        int count = mActivityData.SurplusBuyCount;
        UICommon.SetResSprite(tip, "sprite_icon", resReward.mRewardType,
            resReward.mRewardID);
        UICommon.SetResFrameSprite(tip, "sprite_frame", resReward.mRewardType,
            resReward.mRewardID, count);
        GameCommon.SetUIText(tip, "label_count", (count > 0 ? count.ToString() : string.Empty));
        // TYPE and INDEX are stored on the tip's button data so a later press of that button can
        // read which resource it shows.
        NiceData button = GameCommon.GetButtonData(tip);
        button.set("TYPE", resReward.mRewardType);
        button.set("INDEX", resReward.mRewardID);
    }

    /// <summary>
    /// 计算物品数量和价格
    /// </summary>
    private void CalcNumAndPrice()
    {
        SetNum();
        SetCost();
    }

    /// <summary>
    /// 设置物品数量
    /// </summary>
    private void SetNum()
    {
        SetText("num", mCurBuyCount.ToString());
    }

    /// <summary>
    /// 设置消耗显示
    /// </summary>
    private void SetCost()
    {
        // With no cost data the price label and currency icon are left as they were.
        ResourceData resource = mActivityData.mCostData;
        if (resource == null)
        {
            return;
        }
        // Total price is mParam3 per unit times the count, e.g. 40 per unit and count 3 gives 120,
        // drawn gold when affordable and red otherwise.
        int price = mActivityData.mParam3 * mCurBuyCount;
        bool enough = UICommon.EnoughResource((RESOURCE_TYPE)resource.meType,
              resource.mIndex, price, false);
        string s = enough ? GameCommon.GetStrColorByRGB(255, 210, 60) : GameCommon.GetStrColorByRGB(255, 0, 0);
        SetText("label_price", (s + price.ToString()));
        UICommon.SetResSprite(GetSub("sprite_currency"), (int)resource.meType, resource.mIndex);
    }

    private void BuySuccess()
    {
        if (mActivityData == null)
        {
            return;
        }

        // Finds the updated copy of this activity by matching mIndex, so the tip shows the new
        // remaining count; if nothing matches, the old data stays.
        WelfareActivities activityList = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mActivityData.mWelfareID, mActivityData.mTopicID);
        foreach (WelfareActivity activity in activityList.mWelfareActivityList)
        {
            if (activity.mIndex != mActivityData.mIndex)
            {
                continue;
            }
            mActivityData = activity;
            break;
        }
        SetSmallTip();
    }

    public void SubBtn(NiceData n)
    {
        int temp = mCurBuyCount;
        mCurBuyCount--;
        // Clamps at 1 and redraws only on a change, so pressing at count 1 does nothing.
        mCurBuyCount = Math.Max(mCurBuyCount, 1);
        if (temp != mCurBuyCount)
        {
            CalcNumAndPrice();
        }
    }

    public void AddBtn(NiceData n)
    {
        int temp = mCurBuyCount;
        mCurBuyCount++;
        // Clamps at mMaxCount, e.g. with a cap of 5 a count of 5 stays 5 and nothing redraws.
        mCurBuyCount = Math.Min(mCurBuyCount, mMaxCount);
        if (temp != mCurBuyCount)
        {
            CalcNumAndPrice();
        }
    }

    public void MaxBtn(NiceData n)
    {
        if (mCurBuyCount >= mMaxCount) { return; }
        mCurBuyCount = mMaxCount;
        CalcNumAndPrice();
    }

    public void BuyBtn(NiceData n)
    {
        if (mActivityData == null)
        {
            return;
        }
        if (mCurBuyCount <= 0) { return; }

        ResourceData resource = mActivityData.mCostData;
        // The affordability check is skipped when there is no cost data or its type is
        // RESOURCE_NONE; if the player cannot afford the cost, no request is sent.
        if (resource != null && resource.meType != RESOURCE_TYPE.RESOURCE_NONE)
        {
            if (!UICommon.EnoughResource(
                (RESOURCE_TYPE)resource.meType,
                resource.mIndex,
                mActivityData.mParam3 * mCurBuyCount, true))
            {
                return;
            }
        }
        // These values are copied before the request so the response uses the purchase-time name
        // and rewards even if mActivityData has been replaced or cleared by then.
        int welfareID = this.mActivityData.mWelfareID;
        string name = this.mActivityData.mName;
        List<ResourceReward> rewardList = new List<ResourceReward>();
        foreach (ResourceReward resReward in mActivityData.mResRewardList)
        {
            // Each reward amount is multiplied by the count, e.g. 2 per unit bought 3 times gives
            // 6.
            rewardList.Add(new ResourceReward(resReward.mRewardID, resReward.mRewardType,
                resReward.mRewardCount * mCurBuyCount));
        }

        tNetEvent e = Net.Start("CS_GetCashReward") as tNetEvent;
        e.set("ACT_ID", mActivityData.mWelfareID);
        e.set("TYPE", (int)mActivityData.mWelfareType);
        // The request's INDEX carries mParam1, while BuySuccess matches entries by mIndex.
        e.set("INDEX", mActivityData.mParam1);
        e.set("COUNT", mCurBuyCount);
        e.mOnResponseCallBack = delegate(tEvent lhs, tEvent rhs)
        {
            {
                FestivalActivityWindow festivalActivityWindow
                    = UI.GetWindow("FestivalActivityWindow") as FestivalActivityWindow;
                if (festivalActivityWindow != null && festivalActivityWindow.IsOpen())
                {
                    festivalActivityWindow.ExchangeSuccess(welfareID);
                }

                GainRewardWindow reward = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                if (reward != null)
                {
                    // An already open reward window is closed first so that Open runs again with
                    // the new list and title.
                    if (reward.IsOpen())
                    {
                        reward.Close();
                    }
                    reward.mRewardList = rewardList;
                    reward.mTitleName = name;
                    reward.Open(true);
                }
                // The window may have closed before the response arrives, so BuySuccess runs only
                // while it is still open.
                if (this.IsOpen())
                {
                    BuySuccess();
                }
            }
        };
        e.Start();
    }
}
