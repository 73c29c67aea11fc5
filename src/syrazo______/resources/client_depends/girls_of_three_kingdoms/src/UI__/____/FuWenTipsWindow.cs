/*
 * Shows a tooltip for a rune item whose table index arrives as the open parameter. Open fades in
 * the backdrop, scales in the window, then calls Refresh. Refresh fills the icon, owned count and
 * name, then reads the rune record for the usable parts, attribute and quality. Init binds the
 * common button to CommonButtom, which scales the window out and then runs mCommonActive. OnClose
 * clears that callback, so whoever opens the window must set it again each time.
 */
using UnityEngine;
using System;
using Logic;
using DataTable;

public class FuWenTipsWindow : tWindow
{
    public System.Action mCommonActive = null;
    public FuWenTipsWindow()
    {
    }
    public override void Init()
    {
        EventCenter.StaticRegister("Button_fuwen_tips_common_button", new WindowEventFactory(this, "CommonButtom"));
    }
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        Refresh(param);
    }
    public override bool Refresh(object param)
    {
        int iIndex = (int)param;
        GameObject IconObj = GetSub("icon");
        UICommon.SetResSprite(IconObj, RESOURCE_TYPE.RESOURCE_ITEM, iIndex);
        UICommon.SetResFrameSprite(IconObj, "frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, iIndex);
        int iCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(iIndex);
        UILabel numLabel = GetComponent<UILabel>("count");
        // The count label is hidden when none are owned, so a stale number from an earlier item
        // never shows.
        numLabel.gameObject.SetActiveBetter(iCount > 0);
        if (iCount > 0)
        {
            SetText("count", iCount.ToString());
        }
        UICommon.SetResName(mGameObjUI, "name", RESOURCE_TYPE.RESOURCE_ITEM, iIndex);
        DataRecord rd = DataCenter.mFuWen.GetRecord(iIndex);
        if (rd == null)
        {
            LOG.logError("FuWen DataRecord is null >>>" + iIndex.ToString());
            // The icon, count and name are already filled in at this point; only the parts,
            // attribute and quality text stay unchanged.
            return false;
        }
        int iIndex_iUsePart = (int)rd["USE_PARTS"];

        string strLocaionValue = GameCommon.Translate("部位:");
        // Bit i of USE_PARTS stands for location type i + 13. For example, USE_PARTS = 5 sets bits
        // 0 and 2, which lists locations 13 and 15. Only the bit-0 entry is preceded by a plain
        // space.
        for (int i = 0; i < 6; i++)
        {
            if (((int)Mathf.Pow(2, i) & iIndex_iUsePart) != 0)
                strLocaionValue += (i == 0 ? " " : "、 ") + GetStrLocation(i + 13);
        }
        SetText("location_text", strLocaionValue);

        SetText("attr_text", GameCommon.Translate("[ 符文属性 ]"));

        int attr_type = (int)rd["ATTR_TYPE"];
        float attr_num = (float)rd["ATTR_NUM"];
        SetText("attr", UICommon.GetAttrTextByTypeAndNum(attr_type, attr_num));
        UILabel qualityLabel = GetComponent<UILabel>("level");
        UICommon.SetLabelWithQuality(qualityLabel, GameCommon.Translate("级别: ") + (string)rd["QUALITY_TEXT"], (int)rd["QUALITY"]);
        // The button text comes from the window's own key store; when it is empty, the prefab
        // labels are kept.
        string commonString = (string)get("COMMON_BUTTON_TEXT");
        if (!string.IsNullOrEmpty(commonString))
        {
            SetAllLabels(GetSub("fuwen_tips_common_button"), commonString);
        }
        return true;
    }
    public override void OnClose()
    {
        mCommonActive = null;
    }
    string GetStrLocation(int locationType)
    {
        return UICommon.GetStrLocation(locationType, 0);
    }
    public void CommonButtom(NiceData data)
    {
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
        {
            // Close runs only inside this check, so without a callback the window stays open after
            // the scale-out animation.
            if (mCommonActive != null)
            {
                mCommonActive();
                Close();
            }
        });
    }
}
