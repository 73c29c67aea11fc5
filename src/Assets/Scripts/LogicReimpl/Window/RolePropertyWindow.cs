/*
 * Shows a bar of resource counts next to a partner window. PropertyData names one resource by type
 * and index, and RolePropertyWindow keeps a list of these without duplicates. On open, it first
 * moves its own panel depths to sit just above the partner window's lowest panel and widens the
 * background to the screen's aspect. Refresh then fills one grid cell per entry with the icon, the
 * current count and tip button data. The list falls back to diamonds, gold and prestige when it is
 * empty and is cleared on close.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Logic;

//屬性界面
public class PropertyData
{
    //资源类型
    public int mResoureType;
    //道具ID
    public int mIndex;

    /// <summary>
    /// Two entries are equal when both type and index match; the Contains calls in
    /// SetPropertyDataList rely on this to skip duplicates.
    /// </summary>
    public override bool Equals(object obj)
    {
        PropertyData data = obj as PropertyData;
        if (data == null)
        {
            return false;
        }
        return mResoureType == data.mResoureType && mIndex == data.mIndex;
    }
}
public class RolePropertyWindow : PartnerWindow
{
    private List<PropertyData> mPropertyDataList = new List<PropertyData>();

    public RolePropertyWindow()
    {

    }

    //@Overwrite
    public override void Init()
    {
        EventCenter.StaticRegister("Button_add_property_button", new WindowEventFactory(this, "AddPropertyButton"));
    }

    //@Override
    public override void OnOpen()
    {
        SelfAdaptiveUIPanelDepth();
        SelfAdaptiveBackground();
        Refresh(null);
    }

    //@Overwrite
    public override void OnClose()
    {
        mPropertyDataList.Clear();
    }

    //@Overwrite
    public override bool Refresh(object param)
    {
        #region 11111111111
        // An empty list at refresh time gets the three default resources, each with index 0.
        if (mPropertyDataList.Count == 0)
        {
            SetPropertyDataList((int)RESOURCE_TYPE.RESOURCE_DIAMOND,
                                (int)RESOURCE_TYPE.RESOURCE_GOLD,
                                (int)RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT);
        }
        int propertyCount = mPropertyDataList.Count;
        UIGrid propertyGrid = this.GetComponent<UIGrid>("grid");
        propertyGrid.MaxCount = propertyCount;
        List<Transform> items = propertyGrid.GetChildList();

        for (int i = 0; i < propertyCount; i++)
        {
            PropertyData data = mPropertyDataList[i];
            GameObject item = items[i].gameObject;
            UICommon.SetResSprite(item, "icon", data.mResoureType, data.mIndex);
            int resourceCount = UICommon.GetResourceLastCount(data.mResoureType, data.mIndex);
            GameCommon.SetUIText(item, "num", resourceCount.ToString());

            // The tip button keeps the resource type and index, so its handler can tell which cell
            // was pressed.
            NiceData buttonData = GameCommon.GetButtonData(item, "small_tips_button");
            buttonData.set("TYPE", data.mResoureType);
            buttonData.set("INDEX", data.mIndex);
        }

        // Moves the grid left by its full width, for example three cells of width 100 give x =
        // -300.
        propertyGrid.transform.localPosition = new Vector3(-propertyGrid.cellWidth * propertyCount, 0, 0);

        #endregion
        return true;
         
    }

    /// <summary>
    /// Adds one entry per type with index 0 and skips types already listed, so a repeated call with
    /// the same types adds nothing.
    /// </summary>
    public void SetPropertyDataList(params int[] types)
    {
        int length = types.Length;
        for (int i = 0; i < length; i++)
        {
            int type = types[i];
            PropertyData data = new PropertyData();
            data.mResoureType = type;
            if (!mPropertyDataList.Contains(data))
            {
                mPropertyDataList.Add(data);
            }
        }
    }
    /// <summary>
    /// Adds the given entries in order and skips any that equal an entry already listed by type and
    /// index.
    /// </summary>
    public void SetPropertyDataList(params PropertyData[] datas)
    {
        int length = datas.Length;
        for (int i = 0; i < length; i++)
        {
            if (!mPropertyDataList.Contains(datas[i]))
            {
                mPropertyDataList.Add(datas[i]);
            }
        }
    }

    private void SelfAdaptiveBackground()
    {
        Vector2 screenSize = NGUITools.screenSize;
        float ratio = screenSize.x / screenSize.y;
        UIRoot root = MainStart.msUIRoot;

        UISprite background = this.GetComponent<UISprite>("background");
        // The width is the root's active height times the screen aspect, for example 720 × (1920 /
        // 1080) = 1280 UI units.
        background.width = (int)(root.activeHeight * ratio);
    }

    private void SelfAdaptiveUIPanelDepth()
    {
        // Does nothing unless this window, its partner window and the partner's UI object all
        // exist.
        if (mGameObjUI == null || mPartnerWindow == null || mPartnerWindow.mGameObjUI == null)
        {
            return;
        }
        int min1 = int.MaxValue;
        UIPanel[] panels = mPartnerWindow.mGameObjUI.GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < panels.Length; i++)
        {
            min1 = Mathf.Min(min1, panels[i].depth);
        }
        // If the partner has no panels, min1 becomes int.MinValue, so the target lowest depth is
        // int.MinValue + 1.
        if (min1 == int.MaxValue)
        {
            min1 = int.MinValue;
        }
        int min2 = int.MaxValue;
        UIPanel[] selfPanels = this.mGameObjUI.GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < selfPanels.Length; i++)
        {
            min2 = Mathf.Min(min2, selfPanels[i].depth);
        }
        if (min2 == min1 + 1)
        {
            return;
        }
        // Every own panel is shifted by the same amount, so the lowest lands at min1 + 1 and the
        // relative order stays the same. For example, a partner minimum of 10 and an own minimum
        // of 3 give +8, so 3 becomes 11.
        int addonNum = min1 + 1 - min2;
        for (int i = 0; i < selfPanels.Length; i++)
        {
            selfPanels[i].depth += addonNum;
            selfPanels[i].sortingOrder = selfPanels[i].depth;
        }
    }

    public void AddPropertyButton(NiceData data)
    {
        PropertyData propertyData = data.getObject("DATA") as PropertyData;
        switch ((RESOURCE_TYPE)propertyData.mResoureType)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                break;
            case RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT:
                break;
            case RESOURCE_TYPE.RESOURCE_FRIEND_POINT:
                break;
            case RESOURCE_TYPE.RESOURCE_SKILL_POINT:
                break;
            case RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT:
                break;
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM:
                break;
            default:
                break;
        }
    }
}
