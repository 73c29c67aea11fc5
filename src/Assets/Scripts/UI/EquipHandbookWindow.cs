/*
 * Configures the shared handbook window for equipment: it supplies six equipment tab types, shows
 * an owned marker, fills fragment progress for non-jewelry entries, opens a button-less tips
 * window on click, and filters config rows by their HANDBOOK flag. Each method is an override of a
 * HandbookWindow member.
 */
using System.Collections.Generic;

using UnityEngine;

public class EquipHandbookWindow : HandbookWindow
{
    protected override void InitAllType()
    {
        // Reuses the existing list when there is one, so initializing again does not pile up
        // duplicate tabs.
        if (mTypeList != null)
        {
            mTypeList.Clear();
        }
        else
        {
            mTypeList = new List<eHandbookType>();
        }

        mTypeList.Add(eHandbookType.eTwentyWeapon);
        mTypeList.Add(eHandbookType.eTwentyDefense);
        mTypeList.Add(eHandbookType.eTwentyJewelry);
        
        mTypeList.Add(eHandbookType.eTwentyTwoWeapon);
        mTypeList.Add(eHandbookType.eTwentyTwoDefense);
        mTypeList.Add(eHandbookType.eTwentyTwoJewelry);
    }

    protected override void ShowHave(bool bHad, GameObject obj)
    {
        GameCommon.SetUIVisiable(obj, bHad, "have_info");
    }

    protected override void ShwoEquipAboutFrangment(GameObject obj,DataTable.DataRecord record)
    {
        // Jewelry tabs hide the count label and progress bar and stop here, so no composition
        // lookup is done for them.
        bool bIsJewelry = meCurType == eHandbookType.eTwentyJewelry || meCurType == eHandbookType.eTwentyTwoJewelry;
        GameCommon.SetUIVisiable(obj, !bIsJewelry, "count", "progress_bar");
        if (bIsJewelry)
        {
            return;
        }

        int id = (int)(record["ID"]);
        DataTable.DataRecord compositionRecord = DataCenter.mEquipComposition.GetRecord(id);
        if (compositionRecord == null)
        {
            LOG.logError("EquipComposition DataReocrd is null >>> " + id.ToString());
            return;
        }
        int fragID = (int)compositionRecord["ITEM_INDEX"];
        int need = (int)compositionRecord["ITEM_NUM"];
        int had = CharacterGameData.Self.mRoleItemData.GetItemCountByID(fragID);
        // Float division avoids integer truncation: had 3 and need 10 give 0.3, while had 12 and
        // need 10 give 1.2, which the clamp below caps at 1.
        float value = (float)had / (float)need;
        value = Mathf.Min(value, 1f);
        string countStr = string.Format("{0}/{1}", had, need);

        UISlider slider = GameCommon.FindComponent<UISlider>(obj, "progress_bar");
        if (slider != null)
        {
            slider.value = value;
        }
        GameCommon.SetUIText(obj, "count", countStr);
    }

    protected override void ClickHandbookSingleButton(int equipIndex)
    {
        if (equipIndex <= 0)
        {
            return;
        }

        EquipData equipData = new EquipData(equipIndex);
        TipsWindow tips = UI.GetWindow("TipsWindow") as TipsWindow;
        if (tips != null)
        {
            // Set before Open so the tips window opens without its action buttons.
            tips.mbNotShowButton = true;
            tips.Open(equipData);
        }
    }

    protected override bool CanShowFromConfig(DataTable.DataRecord r)
    {
        return (bool)r["HANDBOOK"];
    }
}
