/*
 * Runs a popup for buying a chosen quantity of one shop item. The caller sets mGoodsData, and
 * optionally the store IDs, before Open. CanOpen derives the purchase limit, InitUI picks the
 * single or multi layout, and UpdateUI fills in the name, icon, part, description and price.
 * Button events registered in Init reach SubBtn, AddBtn, AddTenBtn, MaxBtn and BuyBtn. The
 * quantity methods change mCurBuyCount and redraw through CalcNumAndPrice, while BuyBtn validates
 * and sends a CS_BuyItem request. CloseWin plays the close animation, clears the state and
 * refreshes an open ShopWindow.
 */
using System;
using Logic;
using UnityEngine;
using DataTable;

public class ShopBuyWindow : tWindow
{
    /// <summary>
    /// Must be set before Open, because CanOpen refuses to open without it. CloseWin sets it back
    /// to null.
    /// </summary>
    public GoodsData mGoodsData = null;
    /// <summary>
    /// Captured by BuyBtn so the gain-way callback can reopen ShopWindow at these stores.
    /// </summary>
    public int mBigStoreID = 0;
    public int mSmallStoreID = 0;

    /// <summary>
    /// Selected quantity. SubBtn keeps it at 1 or more, and Reset returns it to 1.
    /// </summary>
    private int mCurBuyCount = 1;

    private GameObject mParentObj = null;
    /// <summary>
    /// Set to the remaining count for limited goods and to -1 for unlimited goods. A value of
    /// exactly 1 selects the single-item layout.
    /// </summary>
    private int mMaxBuyCount = 0;
    /// <summary>
    /// Recomputed by SetCost on every redraw. BuyBtn trusts this value rather than recalculating
    /// it.
    /// </summary>
    private int mTotalCost = 0;

    /// <summary>
    /// True from Open until the first effective AddBtn or AddTenBtn press. It lets the first +10
    /// press yield 10 instead of 11.
    /// </summary>
    private bool mbFirstAdd = false;
    //-----------------------------------------------------
    public ShopBuyWindow()
    {
    }

    public override void Init()
    {
        // Each factory routes the named button event to the public method of the same name on this
        // window.
        EventCenter.StaticRegister("Button_sub_btn", new WindowEventFactory(this, "SubBtn"));
        EventCenter.StaticRegister("Button_add_btn", new WindowEventFactory(this, "AddBtn"));
        EventCenter.StaticRegister("Button_add_ten_btn", new WindowEventFactory(this, "AddTenBtn"));
        EventCenter.StaticRegister("Button_max_btn", new WindowEventFactory(this, "MaxBtn"));
        EventCenter.StaticRegister("Button_buy_btn", new WindowEventFactory(this, "BuyBtn"));
    }

    // ----------------------------------------------------------
    public override void Open(object param)
    {
        // CanOpen must run before InitUI, because it sets mMaxBuyCount, which the layout and
        // labels depend on.
        if (!CanOpen())
        {
            return;
        }

        base.Open(param);
        PlayTweenScaleAnim(mWinPrefabName, true);

        mbFirstAdd = true;
        CloseWinButton();
        InitUI();
        UpdateUI();
    }

    private void CloseWinButton()
    {
        UIButtonClose closeBtn1 = GetComponent<UIButtonClose>("close_shop_buy_win_btn");
        if (closeBtn1 != null)
        {
            // Both close buttons go through CloseWin so the state reset and the shop refresh
            // happen as well.
            closeBtn1.mCloseHandle = new Action(CloseWin);
        }

        UIButtonClose closeBtn2 = GetComponent<UIButtonClose>("close_btn");
        if (closeBtn2 != null)
        {
            closeBtn2.mCloseHandle = new Action(CloseWin);
        }
    }

    private void CloseWin()
    {
        // Cleanup runs in the tween's completion callback, so mGoodsData stays valid until the
        // scale-out animation finishes.
        PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() =>
        {
            mGoodsData = null;
            Reset();

            ShopWindow shopWin = UI.GetWindow("ShopWindow") as ShopWindow;
            // 刷新窗口
            if (shopWin != null && shopWin.IsOpen())
            {
                shopWin.UpdateCurSmallStore();
            }

            Close();
        }));
    }

    private bool CanOpen()
    {
        if(mGoodsData == null)
        {
            return false;
        }

        // For example, limited goods with 3 left give 3, and unlimited goods give -1. Limited
        // goods with 0 left give 0, which uses the multi layout and shows neither the max button
        // nor the +10 button.
        mMaxBuyCount = mGoodsData.mHaveBuyCountLimit ? mGoodsData.mLastCount : -1;
        return true;
    }

    private void InitUI()
    {
        GameObject multObj = GetSub("content_mutil_num");
        GameObject singleObj = GetSub("content_single_num");
        bool isMax1 = (mMaxBuyCount == 1);
        mParentObj = isMax1 ? singleObj : multObj;

        GameObjectExt.SetActiveBetter(singleObj, isMax1);
        GameObjectExt.SetActiveBetter(multObj, !isMax1);

        // The max button appears only under a remaining limit, and +10 appears only when
        // unlimited. For example, -1 shows +10 and hides max.
        if(!isMax1)
        {
            // 可批量购买
            GameCommon.SetUIVisiable(mParentObj, mMaxBuyCount > 0, "max_btn");

            // 购买次数不限制
            GameCommon.SetUIVisiable(mParentObj, mMaxBuyCount < 0, "add_ten_btn");
        }
    }

    private void Reset()
    {
        mParentObj = null;
        mMaxBuyCount = 0;
        mCurBuyCount = 1;
        mTotalCost = 0;
        mbFirstAdd = false;
    }

    // ============================================
    private void UpdateUI()
    {
        if (!IsOpen())
        {
            return;
        }

        // mParentObj is set by InitUI and cleared by Reset, so an update after closing does
        // nothing.
        if(mParentObj == null)
        {
            return;
        }

        CheckUpdateUI();
    }

    private void CheckUpdateUI()
    {
        SetName();
        SetSmallTip();
        SetPart();
        SetDescribe();

        CalcNumAndPrice();
    }

    private void SetName()
    {
        UICommon.SetResName(mParentObj, "label_name", 
            mGoodsData.mItemType, mGoodsData.mItemID, mMaxBuyCount);
    }

    private void SetSmallTip()
    {
        UICommon.SetResSprite(mParentObj, "sprite_icon", 
            mGoodsData.mItemType, mGoodsData.mItemID);

        UICommon.SetResFrameSprite(mParentObj, "sprite_frame", 
            mGoodsData.mItemType, mGoodsData.mItemID, mMaxBuyCount); 

        // The remaining count is shown only for limited goods; otherwise the label is blank.
        GameCommon.SetUIText(mParentObj, "label_count", 
            mMaxBuyCount > 0 ? mMaxBuyCount.ToString() : string.Empty);

        // 小物品tip绑定
        GameObject btnObj = GameCommon.FindObject(mParentObj, "small_tips_button");
        // Copies the item type and id into the tip button's event data so the tip describes this
        // item.
        NiceData cData = btnObj.GetComponent<UIButtonEvent>().mData;
        cData.set("TYPE", mGoodsData.mItemType);
        cData.set("INDEX", mGoodsData.mItemID);
    }

    private void SetPart()
    {
        string strCode = string.Empty;
        // Only item types 5 and 6 get a part label. Type 5 reads DES_TYPE from item config, type 6
        // uses the equipment part name, and every other type gets empty text.
        if(mGoodsData.mItemType == 5)
        {
            strCode = (string)DataCenter.mItemConfig.GetData(mGoodsData.mItemID, "DES_TYPE");
        }
        else if(mGoodsData.mItemType == 6)
        {
            strCode = UICommon.GetEquipPartName(mGoodsData.mItemID, false);
        }

        GameCommon.SetUIText(mParentObj, "label_part_code", strCode);
    }

    private void SetDescribe()
    {
        string str = UICommon.GetResDescribe(mGoodsData.mItemID, mGoodsData.mItemType);
        GameCommon.SetUIText(mParentObj, "label_describe", str);
    }

    private void CalcNumAndPrice()
    {
        SetNum();
        SetCost();

        SetSubBtn();
        SetAddBtn();
        SetMaxBtn();
    }

    private void SetNum()
    {
        // The single-item layout shows no quantity, so the label is written only for the multi
        // layout.
        if (mMaxBuyCount != 1)
        {
            GameCommon.SetUIText(mParentObj, "label_num", mCurBuyCount.ToString());
        }
    }

    private void SetCost()
    {
        // The discount is applied and floored per unit before multiplying by the count. For
        // example, price 99 with discount 7 gives 69.3, floored to 69, which is 138 for 2 units. A
        // discount of 0 or less means full price.
        mTotalCost = 
            (Mathf.FloorToInt(mGoodsData.mPrice
            * (mGoodsData.mDiscount > 0 ? (float)mGoodsData.mDiscount / 10f : 1f)
            ) * mCurBuyCount);

        bool bEnough = UICommon.EnoughResource(mGoodsData.mCurrencyType, 
                        mGoodsData.mCurrencyItemIndex, mTotalCost, false);

        // The price text is gold when the currency suffices and red when it does not.
        string str = bEnough ? 
            GameCommon.GetStrColorByRGB(255, 210, 60) :
            GameCommon.GetStrColorByRGB(255, 0, 0);

        GameCommon.SetUIText(mParentObj, "label_price", str + mTotalCost.ToString());

        string strAtlas = string.Empty;
        string strSprite = string.Empty;
        UICommon.GetResourceAtlasAndSprite(mGoodsData.mCurrencyType, mGoodsData.mCurrencyItemIndex,
            out strAtlas, out strSprite);
        GameCommon.SetUISprite(mParentObj, "sprite_currency", strAtlas, strSprite);
    }

    private void SetSubBtn()
    {
    }

    private void SetAddBtn()
    {
    }

    private void SetMaxBtn()
    {
    }

    //=====================================================================
    // call from code
    public void SubBtn(NiceData n)
    {
        // The count never drops below 1, and the display is redrawn only if the count actually
        // changed.
        int curBuyCount = mCurBuyCount;
        mCurBuyCount--;
        mCurBuyCount = Math.Max(mCurBuyCount, 1);

        if(curBuyCount != mCurBuyCount)
        {
            CalcNumAndPrice();
        }
    }

    // call from code
    public void AddBtn(NiceData n)
    {
        int curBuyCount = mCurBuyCount;
        mCurBuyCount++;
        // Limited goods are capped at the remaining count; otherwise a positive mMaxBuySingle caps
        // the count. For example, with 5 left and the count already at 5, nothing changes and
        // nothing redraws.
        if(mGoodsData.mHaveBuyCountLimit)
        {
            mCurBuyCount = Math.Min(mCurBuyCount, mGoodsData.mLastCount);
        }
        else if(mGoodsData.mMaxBuySingle > 0)
        {
            mCurBuyCount = Math.Min(mCurBuyCount, mGoodsData.mMaxBuySingle);
        }

        if(curBuyCount != mCurBuyCount)
        {
            // Any effective +1 clears the first-add flag, so a later +10 adds to the real count.
            mbFirstAdd = false;
            CalcNumAndPrice();
        }
    }

    // call from code
    public void AddTenBtn(NiceData n)
    {
        // The first +10 right after opening, with the count still at 1, replaces that default 1.
        // For example, with mMaxBuySingle 15 the first press gives 10 and the next gives 20, which
        // is capped to 15.
        if(mbFirstAdd && mCurBuyCount == 1)
        {
            mCurBuyCount = 0;
            mbFirstAdd = false;
        }

        mCurBuyCount += 10;
        if (mGoodsData.mHaveBuyCountLimit)
        {
            mCurBuyCount = Math.Min(mCurBuyCount, mGoodsData.mLastCount);
        }
        else if (mGoodsData.mMaxBuySingle > 0)
        {
            mCurBuyCount = Math.Min(mCurBuyCount, mGoodsData.mMaxBuySingle);
        }
        CalcNumAndPrice();
    }

    // call from code
    public void MaxBtn(NiceData n)
    {
        // Raises the count to the remaining count or to mMaxBuySingle, but never lowers it. With
        // unlimited goods and mMaxBuySingle 0, the count stays unchanged.
        if(mGoodsData.mHaveBuyCountLimit)
        {
            if(mCurBuyCount < mGoodsData.mLastCount)
            {
                mCurBuyCount = mGoodsData.mLastCount;
            }
        }
        else
        {
            if(mCurBuyCount < mGoodsData.mMaxBuySingle)
            {
                mCurBuyCount = mGoodsData.mMaxBuySingle;
            }
        }

        CalcNumAndPrice();
    }

    // call from code
    public void BuyBtn(NiceData n)
    {
        // The checks run in order: goods, cost, count, currency, stock and VIP. The cost comes
        // from the last SetCost.
        if(mGoodsData == null)
        {
            return;
        }

        // 价格为0
        if(mTotalCost <= 0)
        {
            return;
        }

        // 无购买数量
        if(mCurBuyCount <= 0)
        {
            return;
        }

        // 货币不足
        bool bEnough = UICommon.EnoughResource(mGoodsData.mCurrencyType,
               mGoodsData.mCurrencyItemIndex, mTotalCost, true);
        // When currency is short, this opens the gain-way window for that currency and closes this
        // popup. The window's callback reopens the shop at the same stores on true and closes the
        // shop on false.
        if (!bEnough)
        {
            GainWayWindow gainWin = UI.GetWindow("GainWayWindow") as GainWayWindow;
            if (gainWin != null)
            {
                // Copied into locals so the callback uses the IDs as they are at this moment, even
                // if the fields are reassigned first.
                int smallID = mSmallStoreID;
                int bigID = mBigStoreID;

                gainWin.mCallBack = delegate(bool lhs)
                {
                    if (lhs)
                    {
                        UICommon.OpenWindowByName("ShopWindow", bigID, smallID);
                    }
                    else
                    {
                        UI.CloseWindow("ShopWindow", true);
                    }
                };
                gainWin.InitWindowPosition(Vector3.zero);
                ResourceData cData = new ResourceData();
                cData.meType = mGoodsData.mCurrencyType;
                cData.mIndex = mGoodsData.mCurrencyItemIndex;
                gainWin.Open(cData);
            }
            CloseWin();

            return;
        }

        // 商品不足
        if(mGoodsData.mHaveBuyCountLimit)
        {
            // Re-checks the remaining stock of limited goods against the chosen count before
            // sending.
            if (mCurBuyCount > mGoodsData.mLastCount)
            {
                UI.ShowTopMessage(GameCommon.Translate("商品数量不足，不能购买!"));

                return;
            }
        }
        
        // Vip等级限制，正常情况看不到购买按钮
        int curVipLv = CharacterGameData.Self.mRoleBaseData.mVipLevel;
        // Blocks the purchase when the player's VIP level is below the item's VIP requirement.
        if(curVipLv < mGoodsData.mVipLimit)
        {
            UI.ShowTopMessage(GameCommon.Translate("VIP等级不足，不能购买!"));

            return;
        }

        // Sends the goods mID and the chosen count. Whatever response arrives, the callback calls
        // CloseWin, which also refreshes the open shop.
        tNetEvent netEvent = Net.Start("CS_BuyItem") as tNetEvent;
        netEvent.set("INDEX", mGoodsData.mID);
        netEvent.set("NUM", mCurBuyCount);
        netEvent.mOnResponseCallBack = delegate(Logic.tEvent lhs, Logic.tEvent rhs)
        {
            CloseWin();
        };
        netEvent.Start();
    }
}
