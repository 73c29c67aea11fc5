/*
 * Extends the item tooltip for a gem set into a piece of equipment. Refresh stores the EQUIP_ID
 * and POS values the opener set before the base refresh runs. SetButtonInfo lays out the unload
 * and upgrade buttons below the given y position. Unload plays a sound and runs mUnloadCallBack.
 * Upgrade passes the equipment, slot and upgrade callback on to GemUpgratedWindow, closes this
 * window and opens that one. OnClose resets every field, so callbacks must be assigned before each
 * open.
 */
using UnityEngine;
using System;
using Logic;
using DataTable;

public class GemTipsWindow : ItemTipsWindow
{
    int mCurEuiqpID = 0;
    int mCurPos = 0;
    public System.Action mUnloadCallBack = null;
    public System.Action mUpgratedCallBack = null;
    public GemTipsWindow()
    {
    }
    public override void Init()
    {
        EventCenter.StaticRegister("Button_unload_gem_button", new WindowEventFactory(this, "UnloadGemButton"));
        EventCenter.StaticRegister("Button_upgrated_gem_button", new WindowEventFactory(this, "UpgratedGemButton"));
    }
    public override bool Refresh(object param)
    {
        mCurEuiqpID = (int)this.get("EQUIP_ID");
        mCurPos = (int)this.get("POS");
        return base.Refresh(param);
    }
    public override void OnClose()
    {
        mCurEuiqpID = 0;
        mCurPos = 0;
        mUnloadCallBack = null;
        mUpgratedCallBack = null;
    }
    public override void SetButtonInfo(float posY, bool bCanSold)
    {
        SetVisible("unload_gem_button", true);
        SetAllLabels(GetSub("unload_gem_button"), GameCommon.Translate("卸下"));
        SetAllLabels(GetSub("upgrated_gem_button"), GameCommon.Translate("升级"));
        DataRecord gemRecord = DataCenter.mGemConfig.GetRecord(mCurItemData.mIndex);
        // The method returns with both buttons labelled but left at their prefab positions.
        if (gemRecord == null)
        {
            LOG.logError("GemConfig DataRecord is null >>>" + mCurItemData.mIndex.ToString());
            return;
        }
        GameObject buttonObj = GetSub("unload_gem_button");
        UISprite buttonSprite = buttonObj.GetComponentInChildren<UISprite>();
        // The button is centred half its height below posY minus mLineSpace. For example, with
        // posY -200, mLineSpace 10 and height 60, y is -240.
        buttonObj.transform.localPosition = new Vector3(buttonObj.transform.localPosition.x, posY - mLineSpace - buttonSprite.height / 2, 0);

        GameObject buttonObj2 = GetSub("upgrated_gem_button");
        UISprite buttonSprite2 = buttonObj2.GetComponentInChildren<UISprite>();
        // When there is an unload callback, the upgrade button mirrors the unload button's x
        // across the centre; otherwise it is centred at 0.
        float posX = mUnloadCallBack != null ? -buttonObj.transform.localPosition.x : 0;
        buttonObj2.transform.localPosition = new Vector3(posX, posY - mLineSpace - buttonSprite2.height / 2, 0);
        SetVisible("unload_gem_button", mUnloadCallBack != null);
    }
    public void UnloadGemButton(NiceData data)
    {
        // The sound plays even when no unload callback is set.
        int iSoundID = (int)DataCenter.mGlobalConfig.GetData("UnfixGem", "VALUE");
        Sound.PlayAudioInMainCamera(iSoundID, "_UnfixGem", 0.0f, true);

        if (mUnloadCallBack != null)
        {
            mUnloadCallBack();
        }
    }
    public void UpgratedGemButton(NiceData data)
    {
        int iNextGemIndex = (int)DataCenter.mGemConfig.GetData(mCurItemData.mIndex, "UPGRATE");
        // A negative UPGRATE value marks the highest gem level; the message is shown and this
        // window stays open.
        if (iNextGemIndex < 0)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_GEM_MAX_LEVEL);
            return;
        }
        GemUpgratedWindow win = UI.GetWindow("GemUpgratedWindow") as GemUpgratedWindow;
        // The values are handed over before Close, because OnClose resets this window's copies of
        // them.
        win.set("EQUIP_ID", mCurEuiqpID);
        win.set("POS", mCurPos);
        win.mUpgratedCallBack = mUpgratedCallBack;
        Close();
        win.Open(mCurItemData.mIndex);
    }
}
