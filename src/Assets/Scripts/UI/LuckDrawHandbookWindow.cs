/*
 * Handbook window for lottery draws. The draw kind in meLuckDraw decides which tab types exist.
 * Pet tabs show a grid of all configured pets sorted by star, and other tabs show the shared table
 * filtered by the LUCK_DRAW config flag. Clicking an entry opens a centered fragment-equipment
 * tips window.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LuckDrawHandbookWindow : HandbookWindow
{
    /// <summary>
    /// Read only by InitAllType, so SetLuckDraw must run before the tab list is built; a draw kind
    /// with no branch there leaves the list empty.
    /// </summary>
    public eLuckDraw meLuckDraw = eLuckDraw.eGold;

    private static Comparison<DataTable.DataRecord> all;

    protected override void InitAllType()
    {
        if(mTypeList != null)
        {
            mTypeList.Clear();
        }
        else
        {
            mTypeList = new List<eHandbookType>();
        }
        if (meLuckDraw == eLuckDraw.eGold)
        {
            mTypeList.Add(eHandbookType.eFifteenWeapon);
            mTypeList.Add(eHandbookType.eSeventeenWeapon);
            mTypeList.Add(eHandbookType.eFifteenDefense);
            mTypeList.Add(eHandbookType.eSeventeenDefense);
        }
        else if(meLuckDraw == eLuckDraw.eDiamondEquip)
        {
            mTypeList.Add(eHandbookType.eTwentyWeapon);
            mTypeList.Add(eHandbookType.eTwentyTwoWeapon);
            mTypeList.Add(eHandbookType.eTwentyDefense);
            mTypeList.Add(eHandbookType.eTwentyTwoDefense);
        }
        else if (meLuckDraw == eLuckDraw.eDiamondPet)
        {
            mTypeList.Add(eHandbookType.ePet);
        }
    }

    protected override void ShowPetHandbook()
    {
        List<DataTable.DataRecord> list = new List<DataTable.DataRecord>();

        foreach (DataTable.DataRecord record in DataCenter.mPetConfig.GetAllRecord().Values)
        {
            list.Add(record);
        }

        // Sorts ascending by STAR; List.Sort is not stable, so pets with equal stars have no
        // guaranteed order.
        list.Sort(delegate (DataTable.DataRecord a, DataTable.DataRecord b)
        {
            int aStar = (int)a["STAR"];
            int bStar = (int)b["STAR"];
            return aStar.CompareTo(bStar);
        });

        UIGrid grid = GetComponent<UIGrid>("pet_grid");
        // Setting MaxCount sizes the grid to one child per pet before the children are fetched and
        // filled by position.
        grid.MaxCount = list.Count; ;
        List<Transform> children = grid.GetChildList();

        DataTable.DataRecord record2 = null;
        UIGrid starGrid;
        for (int i = 0; i < list.Count; i++)
        {
            GameObject obj = children[i].gameObject;
            record2 = list[i];
            if (record2 == null)
            {
                continue;
            }

            int petID = (int)record2["INDEX"];
            int star = (int)record2["STAR"];

            starGrid = GameCommon.FindComponent<UIGrid>(obj, "star_grid");
            if (starGrid != null)
            {
                starGrid.MaxCount = star;
            }

            // For example, pet INDEX 3 gives icon index 301, used for both the icon and its frame.
            int iconIndex = petID * 100 + 1;
            UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_PET, iconIndex);
            UICommon.SetResFrameSprite(obj, "frame_bg", RESOURCE_TYPE.RESOURCE_PET, iconIndex);

            GameObject tipsButtonObj = GameCommon.FindObject(obj, "small_tips_button");
            // The tips button carries the resource type and pet index so its click handler can
            // show this pet.
            GameCommon.GetButtonData(tipsButtonObj).set("TYPE", (int)RESOURCE_TYPE.RESOURCE_PET);
            GameCommon.GetButtonData(tipsButtonObj).set("INDEX", petID);
        }

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
        if (scrollView != null)
        {
            // Scrolls back to the start after repopulating so the view is not left offset from a
            // previous tab.
            scrollView.ResetPosition();
        }
    }

    protected override void VisiblePet()
    {
        // The pet grid and the shared table are mutually exclusive; exactly one of them is shown
        // for the current tab.
        bool visiable = IsPet(meCurType);
        SetVisible(visiable, "pet_grid");
        SetVisible(!visiable, "table");
    }

    public void SetLuckDraw(eLuckDraw eType)
    {
        meLuckDraw = eType;
    }

    protected override void ClickHandbookSingleButton(int equipIndex)
    {

        if (equipIndex <= 0)
        {
            return;
        }

        EquipData equipData = new EquipData(equipIndex);

        FrangmentEquipTipsWindow fetw = UI.OpenWindow("FrangmentEquipTipsWindow", equipData) as FrangmentEquipTipsWindow;
        if (fetw != null && fetw.IsOpen())
        {
            // Only adjusted when the window actually opened.
            fetw.SetPosition(Vector3.zero);
            fetw.VisibleBlackBackground(true);
        }
    }

    protected override bool CanShowFromConfig(DataTable.DataRecord r)
    {
        return (bool)r["LUCK_DRAW"];
    }
}
