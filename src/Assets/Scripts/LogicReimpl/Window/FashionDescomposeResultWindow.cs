/*
 * Shows the items received from breaking down a fashion piece. Init binds the OK button, and Open
 * sets the button label, plays the fade and scale-in animations, then calls Refresh. Refresh fills
 * one grid cell for each record of the event's ITEMS table. Pressing OK plays the scale-out
 * animation and closes the window only when that animation finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

using DataTable;

public class FahionDescomposeResultWindow : tWindow
{
    public FahionDescomposeResultWindow()
    {
    }

    //@Overwrite
    public override void Init()
    {
        EventCenter.StaticRegister("Button_fashion_descompose_result_ok_button", new WindowEventFactory(this, "DescomposeResultOkButton"));
    }

    //@Overwrite
    public override void Open(object param)
    {
        base.Open(param);
        SetAllLabels(GetSub("fashion_descompose_result_ok_button"), GameCommon.Translate("领取"));
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
        this.Refresh(param);
    }

    //@Overwrite
    public override bool Refresh(object param)
    {
        // param must be a tEvent that carries an ITEMS table; any other object leaves evt null.
        tEvent evt = param as tEvent;
        NiceTable dropItems = evt.getTable("ITEMS");
        int propertyCount = dropItems.GetAllRecord().Values.Count;
        UIGrid itemGrid = this.GetComponent<UIGrid>("grid");
        // MaxCount is set to the record count before the children are read, and the loop below
        // then takes those children one per record, in position order.
        itemGrid.MaxCount = propertyCount;
        List<Transform> items = itemGrid.GetChildList();
        int index = 0;
        foreach (DataRecord record in dropItems.GetAllRecord().Values)
        {
            GameObject item = items[index++].gameObject;
            // Each record gives the resource type and item ID that pick the icon, frame and name
            // of its cell.
            int dropID = (int)record["ITEM_ID"];
            int dropResourceType = (int)record["RESOURCE_TYPE"];
            UICommon.SetResSprite(item, "icon", dropResourceType, dropID);
            UICommon.SetResFrameSprite(item, "frame", dropResourceType, dropID);
            UICommon.SetResName(item, "name", dropResourceType, dropID);
        }
        return true;
    }

    public void DescomposeResultOkButton(NiceData data)
    {
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
        {
            this.Close();
        });
    }
}
