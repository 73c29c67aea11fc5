/*
 * Shows a tips panel for one item, lays out its labels and buttons, and sends use or compose
 * requests to the server. Open resolves the item index, then Refresh calls SetBaseLabels.
 * SetBaseLabels reads the item's config record, stacks labels from the top down and places the
 * buttons through SetButtonInfo. Button names are mapped to the handler methods in Init. The
 * response classes at the bottom report success back through CommonSuccess, which runs a one-shot
 * callback and closes the window. For equipment fragments, a second tips window for the target
 * equipment is opened beside this panel, and it is closed together with the panel.
 */
using DataTable;
using Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemTipsWindow : tWindow
{
    protected ItemData mCurItemData = null;
    int mCurType = 0;
    bool mbFrangment = false;
    public System.Action mCommonSuccessCallBack = null;
    public System.Action<int, int> mSoldSuccessCallBack = null;
    protected int mLineSpace = 0;
    public bool mbNotNeedShowCount = false;
    string mFrangeentTipsWindow = string.Empty;

    public ItemTipsWindow()
    {
    }
	public override void Init ()
	{
        // Each button name is bound to a method of this window, found by its name string, so
        // renaming a handler breaks the binding without a compile error.
        EventCenter.StaticRegister("Button_item_common_button", new WindowEventFactory(this, "ItemCommonButton"));
        EventCenter.StaticRegister("Button_sold_item_button", new WindowEventFactory(this, "SoldItemButton"));
        EventCenter.StaticRegister("Button_item_use_more_button", new WindowEventFactory(this, "UseItemMoreButton"));
        Net.Register("CS_EquipComposition", new DefineFactory<CS_EquipComposition>(0, true));
        Net.Register("CS_UseItem", new DefineFactory<CS_UseItem>(0, true));
	}
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        int iIndex = 0;
        // An int param is taken as the item index itself; any other param falls back to the
        // window's stored "INDEX" value.
        if (param.GetType() != typeof(int))
        {
            iIndex = (int)this.get("INDEX");
        }
        else
        {
            iIndex = (int)param;
        }
        // Index 0 is rejected before any lookup, so the panel opens without its labels being
        // refreshed.
        if (iIndex == 0)
        {
            LOG.logError("ItemData index is 0");
            return;
        }
        mCurItemData = CharacterGameData.Self.mRoleItemData.GetItemDataByID(iIndex);
        // If the role does not hold the item, a fresh ItemData is built from the index so its tips
        // can still be shown.
        if (mCurItemData == null)
        {
            mCurItemData = CharacterGameData.Self.mRoleItemData.InitItemData(iIndex);
        }
        // The gap used around the separator and buttons is 12 while the panel is open; OnClose
        // sets it back to 8.
        mLineSpace = 12;
        
        SetVisible("black_background", true);
        SetVisible(false, "can_compose_effect");

        Refresh(null);

        // This must follow Refresh, because mCurType is only assigned inside SetBaseLabels from
        // the config record.
        mbFrangment = mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS;
        if (mbFrangment)
        {
            ShowEquipInfoByFrangment();
        }
    }
    public override bool Refresh(object param)
    {
        SetBaseLabels();
        return true;
    }
    public override void OnClose()
    {
        GainWayWindow win = UI.GetWindow("GainWayWindow") as GainWayWindow;
        if (win != null && win.IsOpen())
        {
            win.Close();
        }
        // The fragment's equipment tips window is a separate window, so it has to be closed here
        // by the name stored when it was opened.
        if (mbFrangment && !string.IsNullOrEmpty(mFrangeentTipsWindow))
        {
            UI.CloseWindow(mFrangeentTipsWindow);
        }
        // Every field is reset so that the next Open, including callbacks and the count-hiding
        // flag set by a caller, starts from defaults.
        mCurItemData = null;
        mCurType = 0;
        mbFrangment = false;
        mFrangeentTipsWindow = string.Empty;
        mCommonSuccessCallBack = null;
        mSoldSuccessCallBack = null;
        mLineSpace = 8;
        mbNotNeedShowCount = false;
    }
    public void SetBaseLabels()
    {
        //根据通用ItemConfig表的Index获取相关记录
        DataRecord rd = mCurItemData.GetRecord();
        if (rd == null)
        {
            return;
        }
        mCurType = (int)rd["TYPE"];
        string info = (string)rd["INFO"];
        int iUseLevel = (int)rd["LEVEL"];
        bool bSale = (bool)rd["SALE"];
        int price = (int)rd["PRICE"];
        int quality = (int)rd["QUALITY"];
        bool bCanUse = false;
        bool bCanSold = (int)rd["SALE"] == 1;
        bool bHaveTime = false;


        UICommon.SetResSprite(GetSub("item_icon"), RESOURCE_TYPE.RESOURCE_ITEM, mCurItemData.mIndex);
        UICommon.SetResFrameSpriteWithQuality(mGameObjUI, "frame_icon", quality, mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS);

        // 使用等级 数量 公共部分
        string strGray = GameCommon.GetStrColorByRGB(200, 175, 220);
        SetText("item_type", (string)rd["DES_TYPE"]);
        SetText("use_level", string.Format(GameCommon.Translate("{0}使用等级: {1}"), strGray, iUseLevel));
        SetText("item_count", mCurItemData.mNum.ToString());
        SetVisible("item_count", !mbNotNeedShowCount);
        //设置道具名称
        UILabel ItemNameLabel = GetComponent<UILabel>("item_name");
        if (ItemNameLabel != null)
        {
            UICommon.SetResName(ItemNameLabel, RESOURCE_TYPE.RESOURCE_ITEM, mCurItemData.mIndex);
        }

        // 道具信息
        SetText("item_info", GameCommon.Translate("[ 道具信息 ]"));
        UILabel titleInfoLabel = GetComponent<UILabel>("item_info");
        // Layout runs top down: curPosY starts just below the title, and each shown element is
        // placed at curPosY and then lowers it by its height. For example, a title at y=100 with
        // height 20 puts the description at 80, and a 40-high description moves curPosY to 40.
        float curPosY = titleInfoLabel.transform.localPosition.y - titleInfoLabel.height;
        float curPosX = titleInfoLabel.transform.localPosition.x;

        UILabel itemDesLabel = GetComponent<UILabel>("item_des");
        if (itemDesLabel != null)
        {
            itemDesLabel.transform.localPosition = new Vector3(curPosX, curPosY, 0);
            itemDesLabel.text = info;
            curPosY = curPosY - itemDesLabel.height;
        }
        UILabel rlTimeer = GetComponent<UILabel>("time_des");
        if (rlTimeer != null)
        {
            rlTimeer.gameObject.SetActiveBetter(bHaveTime);
            if (bHaveTime)
            {
                rlTimeer.transform.localPosition = new Vector3(curPosX, curPosY, 0);
                rlTimeer.text = string.Empty;
                curPosY = curPosY - rlTimeer.height;
            }
        }
        UISprite curLine1 = GetComponent<UISprite>("line_1");
        if (curLine1 != null)
        {
            curLine1.gameObject.SetActiveBetter(bCanUse || bSale);
            if (bCanUse || bSale)
            {
                // The separator gets mLineSpace above and below it. With curPosY 40, a gap of 12
                // and a line height of 2, the line sits at 28 and curPosY ends at 14.
                curPosY -= mLineSpace;
                Vector3 vLine1Pos = curLine1.transform.localPosition;
                curLine1.transform.localPosition = new Vector3(vLine1Pos.x, curPosY, 0);
                curPosY -= curLine1.height;
                curPosY -= mLineSpace;
            }
        }

        UILabel useDesLabel = this.GetComponent<UILabel>("use_des");
        if (useDesLabel != null)
        {
            useDesLabel.gameObject.SetActiveBetter(bCanUse);
            if (bCanUse)
            {
                useDesLabel.transform.localPosition = new Vector3(curPosX, curPosY, 0);
                useDesLabel.text = string.Format(GameCommon.Translate("剩余使用次数:  {0}/{1}"), new object[]{});
                curPosY = curPosY - useDesLabel.height;
            }
        }
        UILabel priceDesLabel = this.GetComponent<UILabel>("price_des");
        if (priceDesLabel != null)
        {
            priceDesLabel.gameObject.SetActiveBetter(bCanSold);
            if (bCanSold)
            {
                priceDesLabel.transform.localPosition = new Vector3(curPosX, curPosY, 0);
                priceDesLabel.text = GameCommon.Translate("回收单价: ");
                UICommon.SetResSprite(GetSub("price_icon"), RESOURCE_TYPE.RESOURCE_CHANGE_ITEM, 0);
                SetText("price", price.ToString());
                curPosY = curPosY - priceDesLabel.height;
            }
        }

        // The buttons are placed under whatever curPosY the shown labels left, so they follow the
        // height of the text.
        SetButtonInfo(curPosY, bCanSold);

        UISprite centerBackSprite = GetComponent<UISprite>("center_background");
        // The background is shrunk first so that its old height does not enlarge the widget bounds
        // measured under it. It is then sized to those bounds plus 20 and moved up by half their
        // height.
        centerBackSprite.height = 10;
        var bounds = NGUIMath.CalculateRelativeWidgetBounds(centerBackSprite.transform);
        centerBackSprite.height = (int)bounds.size.y +20;
        centerBackSprite.transform.localPosition = new Vector3(0, bounds.extents.y, 0);

        // Fragment tips shift right by 170, leaving room on the left for the equipment tips window
        // opened in ShowEquipInfoByFrangment.
        mGameObjUI.transform.localPosition = new Vector3(mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS ? 170 : 0, 0, 0);

        SetGainWayButtonData(mCurItemData, rd);
    }
    /// <summary>
    /// Up to three buttons are laid out in one row below posY: common use on the left, sell in the
    /// middle, and "open several" on the right. Sell is hidden whenever "open several" shows. For
    /// example, a sellable chest with 5 items shows common at x=-75 and "open 5" at x=75. With 30
    /// items the label reads "open 10".
    /// </summary>
    public virtual void SetButtonInfo(float posY, bool bCanSold)
    {
        bool bFrangment = mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS;
        bool bChest = mCurType == (int)ITEM_TYPE.ITEM_CHEST_FIXED;
        bool bFashion = mCurType == (int)ITEM_TYPE.ITEM_CHANGE_DIAMOND;
        bool bUseMore = bChest && mCurItemData.mNum > 1;
        bool bNameCard = mCurType == (int)ITEM_TYPE.ITEM_CHANGE_NAME_CARD;
        bool bCanCommon = bFrangment || bChest || bFashion || bNameCard;
        //left
        GameObject commonObj = GetSub("item_common_button");
        commonObj.SetActiveBetter(bCanCommon);
        if (bCanCommon)
        {
            bool bCanCompose = bFrangment && GetComposeRecord() != null && mCurItemData.CanCompose();
            GameCommon.SetUIVisiable(commonObj, "effect", bCanCompose);
            SetUIButtonEventValid(commonObj, true);
            UICommon.SetButtonInfo(commonObj, eButtonLabelOutlineColor.eYellow);
            string strCommon = GameCommon.Translate("使用");
            if (bFrangment)
            {
                strCommon = GameCommon.Translate("合成");
                SetEquipFrangmentInfo();
            }
            else if (bChest)
            {
                strCommon = GameCommon.Translate("开启");
            }
            SetAllLabels(commonObj, strCommon);
            UISprite commonSprite = commonObj.GetComponentInChildren<UISprite>();
            // Each button is centred vertically half its sprite height below the gap, so its top
            // edge sits mLineSpace under posY.
            commonObj.transform.localPosition = new Vector3(bCanSold || bUseMore ? -75 : 0, posY - mLineSpace - commonSprite.height / 2, 0);
        }
        //middle
        GameObject soldObj = GetSub("sold_item_button");
        bool bShowSold = bCanSold && !bUseMore;
        soldObj.SetActiveBetter(bShowSold);
        if (bShowSold)
        {
            UISprite soldSprite = soldObj.GetComponentInChildren<UISprite>();
            soldObj.transform.localPosition = new Vector3(bFrangment || bChest ? 75 : 0, posY - mLineSpace - soldSprite.height / 2, 0);
            SetAllLabels(soldObj, GameCommon.Translate("出售"));
        }
        //right
        GameObject useMoreObj = GetSub("item_use_more_button");
        useMoreObj.SetActiveBetter(bUseMore);
        if (bUseMore)
        {
            UISprite useMoreSprite = useMoreObj.GetComponentInChildren<UISprite>();
            useMoreObj.transform.localPosition = new Vector3(75, posY - mLineSpace - useMoreSprite.height / 2, 0);
            SetAllLabels(useMoreObj, string.Format(GameCommon.Translate("开启{0}个"), Math.Min(mCurItemData.mNum, 10)));
        }
    }
    bool IsThisType(ITEM_TYPE eType)
    {
        return mCurType == (int)eType;
    }
    /// <summary>
    /// Runs the action once after waitTime seconds; it is used to re-enable a button after a short
    /// lock.
    /// </summary>
    IEnumerator WaitForSeconds(System.Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null) action();
    }
    void SetUIButtonEventValid(GameObject buttonObj, bool bValid)
    {
        UIButtonEvent up = buttonObj.GetComponent<UIButtonEvent>();
        if (up != null)
        {
            up.enabled = bValid;
        }
    }
    #region 碎片
    /// <summary>
    /// Replaces the use-level text set earlier in SetBaseLabels with the owned and needed fragment
    /// counts. For example, 3 of 10 needed gives "3/10", a gray button and a hidden compose effect.
    /// </summary>
    void SetEquipFrangmentInfo()
    {
        int iNeedCount = mCurItemData.GetNeedFragmentCount();
        string strGray = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strGreen = GameCommon.GetStrColorByRGB(110, 210, 100);
        SetText("use_level", strGray + GameCommon.Translate("碎片数量:[-] ") + strGreen + mCurItemData.mNum.ToString() + "/" + iNeedCount.ToString());
        bool bEnough = mCurItemData.mNum >= iNeedCount;
        UICommon.SetButtonInfo(GetSub("item_common_button"), bEnough ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray);
        SetVisible(bEnough, "can_compose_effect");
    }
    /// <summary>
    /// Linear scan of every composition record; the first one whose ITEM_INDEX matches this item
    /// wins. If none matches, an error is logged and null is returned.
    /// </summary>
    DataRecord GetComposeRecord()
    {
        Dictionary<int, DataRecord> recordDic = DataCenter.mEquipComposition.GetAllRecord();
        foreach (DataRecord rd in recordDic.Values)
        {
            if ((int)rd["ITEM_INDEX"] == mCurItemData.mIndex)
            {
                return rd;
            }
        }
        LOG.logError("EquipComposition DataRecord is null >>> " + mCurItemData.mIndex.ToString());
        return null;
    }
    void ShowEquipInfoByFrangment()
    {
        DataRecord rd = GetComposeRecord();
        if (rd == null)
        {
            return;
        }
        int equipIndex = (int)rd["EQUIP_INDEX"];
        EquipData eData = InitEquipDataByIndex(equipIndex);
        if (eData.IsThisType(eEquipType.eEquip))
        {
            // The window name is kept so that OnClose and the gain-way action can close the same
            // window later.
            mFrangeentTipsWindow = "FrangmentEquipTipsWindow";
        }
        else
        {
            mFrangeentTipsWindow = "FrangmentFashionTipsWindow";
        }
        UI.OpenWindow(mFrangeentTipsWindow, eData);
    }
    EquipData InitEquipDataByIndex(int index)
    {
        EquipData data = new EquipData(index);
        return data;
    }
    #endregion
    /// <summary>
    /// The success callback fires at most once, because it is cleared right after running. This is
    /// reached from the compose response, the rename window's success action, and CS_UseItem
    /// through UI.RunActive.
    /// </summary>
    public void CommonSuccess(object obj)
    {
        if (mCommonSuccessCallBack != null)
        {
            mCommonSuccessCallBack();
            mCommonSuccessCallBack = null;
        }
        if (IsOpen())
        {
            Close();
        }
    }
    /// <summary>
    /// The gain-way button is shown only while RoleEquipWindow is open and the item's ACCESS_ID
    /// resolves to a GainWayConfig record. An ACCESS_ID of 0 hides the button without logging an
    /// error. The two actions stored in the button's data move this panel aside when the gain-way
    /// view opens and restore it when that view closes.
    /// </summary>
    void SetGainWayButtonData(ItemData data, DataRecord record)
	{
        GameObject gainWayBtn = GetSub("gain_way_button");
        if (gainWayBtn == null)
        {
            return;
        }
        tWindow equipWindow = UI.GetWindow("RoleEquipWindow");
        if (equipWindow == null || !equipWindow.IsOpen())
        {
            gainWayBtn.SetActiveBetter(false);
            return;
        }

        int gainWayID =(int)record["ACCESS_ID"];
        
        DataRecord gainWayRd = null;

        if (gainWayID !=0)
        {
            gainWayRd = DataCenter.mGainWayConfig.GetRecord(gainWayID);
        }
        if (gainWayID != 0 && gainWayRd == null)
        {
            LOG.logError("GainWayConfig DataRecord is null >>>> " + gainWayID.ToString());
        }
        bool bHaveGainWay = gainWayRd != null;
        gainWayBtn.SetActiveBetter(bHaveGainWay);
        if (!bHaveGainWay)
        {
            return;
        }

        eEquipPage eType = mCurItemData.IsFrangment() ? eEquipPage.eFrangment : eEquipPage.eEquip;

        NiceData gainWayData = gainWayBtn.GetComponent<UIButtonEvent>().mData;
        
        System.Action ActionFunc = () =>
        {
            GainWayWindow win = UI.GetWindow("GainWayWindow") as GainWayWindow;
            // The callback's flag decides the outcome: true reopens the equipment window on the
            // fragment or equipment page, and false closes both this panel and the equipment
            // window.
            win.mCallBack = (lhs) =>
            {
                if (lhs)
                {
                    equipWindow.set("EQUIP_TYPE", (int)eType);
                    equipWindow.Open(true);
                }
                else
                {
                    Close();
                    equipWindow.Close();
                }
            };
            // The panel moves left and drops its dimmed background so it can sit next to the
            // gain-way window; the fragment equipment tips are closed to make room.
            mGameObjUI.transform.localPosition = new Vector3(-170, 0, 0);
            SetVisible("black_background", false);
            if (mbFrangment)
            {
                UI.CloseWindow(mFrangeentTipsWindow);
            }
        };
        System.Action CloseCallBack = () =>
        {
            // This undoes the action above, restoring the fragment offset, the background and the
            // fragment equipment tips.
            mGameObjUI.transform.localPosition = new Vector3(mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS ? 170 : 0, 0, 0);
            SetVisible("black_background", true);
            if (mbFrangment)
            {
                ShowEquipInfoByFrangment();
            }
        };
        
        gainWayData.set("ACTION", ActionFunc);
        gainWayData.set("CLOSE_CALL_BACK", CloseCallBack);
        gainWayData.set("DATA", data);
    }
	//道具使用，公共的按钮
	public void ItemCommonButton(NiceData data)
	{
        // The fashion-item branch returns before the button lock at the end, so only the other
        // item types get the 0.5 second re-click lock.
        if (mCurType == (int)ITEM_TYPE.ITEM_CHANGE_DIAMOND)
        {
            RoleFashionWindow fashionWin = UI.GetWindow("RoleFashionWindow") as RoleFashionWindow;
            if (fashionWin != null)
            {
                Close();
                UI.CloseWindow("RoleEquipWindow");
                if (fashionWin.IsOpen())
                {
                    fashionWin.Close();
                }
                fashionWin.set("FASHION_FUNCTION", 1);
                fashionWin.Open(true);
            }
            return;
        }
        if (mCurType == (int)ITEM_TYPE.ITEM_CHEST_FIXED)
        {
            // A chest opens one item per request; the reward display and closing of this panel
            // happen in CS_UseItem's response.
            if (mCurItemData.HaveEnoughLevelUse())
            {
                tEvent evt = Net.StartEvent("CS_UseItem");
                evt.set("ITEM_INDEX", mCurItemData.mIndex);
                evt.set("NUM", 1);
                evt.Start();
            }
            else
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
            }
        }
        else if (mCurType == (int)ITEM_TYPE.ITEM_EQUIP_FRAGMENTS)
        {
            // The two early returns below also skip the button lock.
            if (!mCurItemData.CanCompose())
            {
                UI.ShowTopMessage(GameCommon.Translate("数量不足"));
                return;
            }
            DataRecord composeRecord = GetComposeRecord();
            if (composeRecord == null)
            {
                return;
            }
            int equipIndex = (int)composeRecord["EQUIP_INDEX"];
            tNetEvent net = Net.StartEvent("CS_EquipComposition") as tNetEvent;
            net.set("EQID", equipIndex);
            // On a compose response, this panel closes through CommonSuccess and the success
            // window is shown for the composed equipment index.
            net.mOnResponseCallBack = delegate(tEvent req1, tEvent resp1){
                CommonSuccess(true);
                UI.OpenWindow("ComposeSuccessWindow", equipIndex);
		    };
            net.Start();
        }
        else if (IsThisType(ITEM_TYPE.ITEM_CHANGE_NAME_CARD))
        {
            ChangePlayerNameWindow win = UI.OpenWindow("ChangePlayerNameWindow") as ChangePlayerNameWindow;
            if (win != null)
            {
                win.mSuccessAction = () =>
                {
                    CommonSuccess(null);
                };
            }
        }
        // The pressed button is disabled and re-enabled after 0.5 seconds, so quick repeated taps
        // do not send duplicate requests.
        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
        SetUIButtonEventValid(buttonObj, false);
        this.StartCoroutine(WaitForSeconds(() =>
        {
            SetUIButtonEventValid(buttonObj, true);
        }, 0.5f));
	}
    //道具使用多个
    public void UseItemMoreButton(NiceData data)
    {
        if (mCurItemData.HaveEnoughLevelUse())
        {
            tEvent evt = Net.StartEvent("CS_UseItem");
            evt.set("ITEM_INDEX", mCurItemData.mIndex);
            // At most 10 items are opened per request, matching the count shown on the button
            // label.
            evt.set("NUM", Math.Min(mCurItemData.mNum, 10));
            evt.Start();
        }
        else
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
        }
    }
	//出售道具
	public void SoldItemButton(NiceData data)
	{
		SoldItemWindow win = UI.GetWindow("SoldItemWindow") as SoldItemWindow;
        // The callback is handed over before Close, because OnClose clears mSoldSuccessCallBack.
        win.mSoldCallBack = mSoldSuccessCallBack;
        UI.OpenWindow("SoldItemWindow", mCurItemData);
        Close();
	}
}

internal class CS_EquipComposition : tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        // Only a result of ERROR_NONE passes on to the base response handling; any other code is
        // shown as a top message.
        respEvent.Dump();
        ERROR_CODE ret = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ret == ERROR_CODE.ERROR_NONE)
        {
            base._OnResp(respEvent);
        }
        else
        {
            UI.ShowTopMessage(ret);
        }
    }
}

public class CS_UseItem : tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        ERROR_CODE ret = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ret == ERROR_CODE.ERROR_NONE)
        {
			NiceTable res_table = respEvent.getTable("RESULT_TABLE") as NiceTable;
            if (res_table == null)
            {
                LOG.logError("NiceTable is null");
                return;
            }
            //显示获得物品
            UI.RunActive("ItemTipsWindow", "CommonSuccess", true);
            List<ResourceReward> rewardList = new List<ResourceReward>();
            foreach (DataRecord record in res_table.GetAllRecord().Values)
            {
                int resourceType = (int)record["RESOURCE_TYPE"];
                int resourceID = (int)record["RESOURCE_ID"];
                int resourceCount = (int)record["RESOURCE_COUNT"];
                // ResourceReward takes the ID first and then the type, the reverse of the order in
                // which they are read here.
                rewardList.Add(new ResourceReward(resourceID, resourceType, resourceCount));
            }
            GainRewardWindow rewardWin = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (rewardWin != null)
            {
                // An already open reward window is closed first, so that Open runs again with the
                // new list.
                if (rewardWin.IsOpen())
                {
                    rewardWin.Close();
                }
                rewardWin.mRewardList = rewardList;
                rewardWin.Open(true);
            }
        }
        else
        {
            UI.ShowTopMessage(ret);
        }
    }
}
