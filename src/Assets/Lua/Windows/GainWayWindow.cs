/*
 * Shows where an equipment piece, item or other resource can be obtained, as a popup window. Open
 * turns its parameter into mResourceData and looks up a gain-way config row through the resource's
 * ACCESS_ID. If no row is found it returns before base.Open, so the window never appears. Refresh
 * then picks the suit page, which lists the members of the item's equip group and whether each is
 * owned, or the no-suit page, which lists stages, jump targets and description text from the
 * gain-way row. A breadcrumb row of index buttons, counted by mIndex, lets the player step back to
 * earlier pages. Click handlers registered in Init navigate elsewhere and report through
 * mCallBack: false when leaving, true when the target window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GainWayWindow : tWindow
{
    #region Models

    /// <summary>
    /// Stored as an int under PAGE_TYPE in each breadcrumb button's data and cast back in
    /// GainWayIndexButton to choose which page to redisplay.
    /// </summary>
    private enum GAIN_WAY_PAGE
    {
        SUIT = 1,
        NO_SUIT = 2
    };

    /// <summary>
    /// 获取道具的途径，跳转的窗口相关信息
    /// </summary>
    private class GainWindowData
    {
        /// <summary>
        /// Passed to UICommon.GotoWindow when its entry is clicked; ShowGainWayInfo drops any slot
        /// whose value is 0 or less.
        /// </summary>
        public int mGotoWindowIndex = 0;
        public string mWindowDes = string.Empty;
        public string mWindowName = string.Empty;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Called with false when this window hands off to another window, and with true when that
    /// target closes or cannot be opened. The close button sets it to null before closing, so a
    /// manual close drops it. OnClose does not clear it, so callbacks attached to other windows can
    /// still use it after this window closes.
    /// </summary>
    public Action<bool> mCallBack = null;

    /// <summary>
    /// The resource being shown; meType decides whether the equip, item or resource config table is
    /// read. Open replaces it, and so does GainWaySuitSelectButton. A ResourceData passed to Open
    /// is stored by reference.
    /// </summary>
    private ResourceData mResourceData = new ResourceData();

    /// <summary>
    /// Row of mGainWayConfig for the current resource. If it is null after lookup, Open returns
    /// without showing the window. OnClose clears it.
    /// </summary>
    private DataTable.DataRecord mGainWayRecord = null;

    /// <summary>
    /// Number of breadcrumb buttons currently shown, and also the INDEX of the last one. Open and
    /// OnClose reset it to 0, each newly shown page adds 1, and a breadcrumb click sets it back to
    /// that button's index.
    /// </summary>
    private int mIndex = 0;

    /// <summary>
    /// Local position applied to the scale-tween root on every Open. OnClose resets it to zero.
    /// </summary>
    private Vector3 mPos = Vector3.zero;

    /// <summary>
    /// True once a caller has supplied a position through InitWindowPosition; Open then keeps that
    /// position instead of the default (170, 0, 0). OnClose resets the flag, so a custom position
    /// lasts for one opening only.
    /// </summary>
    private bool mbNoInitPos = false;

    #endregion Fields

    #region Ctor

    public GainWayWindow()
    {

    }

    #endregion Ctor

    #region Methods

    public override void Init()
    {
        // Each UI event name is bound through WindowEventFactory to the public handler named by
        // the second argument, so renaming a handler below also requires changing its string here.
        Logic.EventCenter.StaticRegister("Button_gain_way_index_button", new WindowEventFactory(this, "GainWayIndexButton"));
        Logic.EventCenter.StaticRegister("Button_wear_all_suit_equips_button", new WindowEventFactory(this, "WearAllSuitEquipButton"));
        Logic.EventCenter.StaticRegister("Button_gain_way_suit_select_button", new WindowEventFactory(this, "GainWaySuitSelectButton"));
        Logic.EventCenter.StaticRegister("Button_gain_way_stage_button", new WindowEventFactory(this, "GainWayStageButton"));
        Logic.EventCenter.StaticRegister("Button_gain_way_window_button", new WindowEventFactory(this, "GainWayWindowButton"));
    }

    public override void Open(object param)
    {
        // Compares exact runtime types, so only these three classes are accepted. Any other
        // parameter type logs an error and the window stays unopened.
        if (param.GetType() == typeof(EquipData))
        {
            EquipData equipData = param as EquipData;
            InitResourceData(RESOURCE_TYPE.RESOURCE_EQUIP, equipData.mIndex);
        }
        else if (param.GetType() == typeof(ItemData))
        {
            ItemData itemData = param as ItemData;
            InitResourceData(RESOURCE_TYPE.RESOURCE_ITEM, itemData.mIndex);
        }
        else if (param.GetType() == typeof(ResourceData))
        {
            mResourceData = (ResourceData)param;
        }
        else
        {
            LOG.logError("param is error");
            return;
        }
        // The lookup runs before base.Open so that a resource with no gain-way row never opens the
        // window.
        InitGainWayRecrod();
        if (mGainWayRecord == null)
        {
            return;
        }
        base.Open(param);
        UI.BringWindowToTop(this);
        CloseWinButton();
        // Skipped when the caller already called InitWindowPosition before Open.
        if (!mbNoInitPos)
        {
            InitWindowPosition(new Vector3(170, 0, 0));
        }
        SetWindowPosition();
        PlayTweenScaleAnim(mWinPrefabName, true);
        // Reset just before Refresh so that the first page shown becomes breadcrumb 1.
        mIndex = 0;

        Refresh(param);
    }

    private void InitResourceData(RESOURCE_TYPE eType, int index)
    {
        mResourceData = new ResourceData()
        {
            meType = eType,
            mIndex = index,
        };
    }

    /// <summary>
    /// Must be called before Open to take effect, because Open only applies the default position
    /// when the flag is still false.
    /// </summary>
    public void InitWindowPosition(Vector3 pos)
    {
        mPos = pos;
        mbNoInitPos = true;
    }

    private void SetWindowPosition()
    {
        GameObject parentObj = GetSub("gain_way_window_tween_scale");
        if (parentObj != null)
        {
            parentObj.transform.localPosition = mPos;
        }
    }

    /// <summary>
    /// Reads ACCESS_ID from the equip or item config by mResourceData.mIndex. For any other type
    /// the enum value itself is the key into the resource config. mGainWayRecord is only assigned
    /// when the ID is above 0, so an ID of 0 leaves the previous value in place; callers that
    /// switch resources clear it first.
    /// </summary>
    private void InitGainWayRecrod()
    {
        int gainWayIndex = 0;
        if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
        {
            gainWayIndex = (int)DataCenter.mEquipConfig.GetData(mResourceData.mIndex, "ACCESS_ID");
        }
        else if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_ITEM)
        {
            gainWayIndex = (int)DataCenter.mItemConfig.GetData(mResourceData.mIndex, "ACCESS_ID");
        }
        else
        {
            gainWayIndex = (int)DataCenter.mResourceConfig.GetData((int)mResourceData.meType, "ACCESS_ID");
        }
        if (gainWayIndex > 0)
        {
            mGainWayRecord = DataCenter.mGainWayConfig.GetRecord(gainWayIndex);
            if (mGainWayRecord == null)
            {
                LOG.logError("GainWayConfig DataRecord is null >>> " + gainWayIndex);
            }
        }
    }

    /// <summary>
    /// The close button first plays the closing scale tween and only closes in its completion
    /// callback. mCallBack is cleared first, so a player-initiated close never reports back to the
    /// caller.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose close_btn = GetComponent<UIButtonClose>("close_gain_way_window_button");
        if (close_btn != null)
        {
            close_btn.mCloseHandle = delegate ()
            {
                PlayTweenScaleAnim(mWinPrefabName, false, null, delegate ()
                {
                    mCallBack = null;
                    Close();
                }
                );
            }
            ;
        }
    }

    /// <summary>
    /// Runs and clears mClickCloseCallBack once. Another window can set this callback on this one,
    /// just as this file sets it on StageInfoWindow and jump targets. The per-open state is then
    /// reset so the next Open starts fresh.
    /// </summary>
    public override void OnClose()
    {
        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }
        mIndex = 0;
        mGainWayRecord = null;
        mPos = Vector3.zero;
        mbNoInitPos = false;
    }

    /// <summary>
    /// The suit page is chosen only for equipment whose GROUPID row has at least one nonzero
    /// EQUIP_1..EQUIP_9. For example, GROUPID 0, a missing group row, or a row with all nine slots
    /// at 0 leads to the no-suit page. Both paths return true.
    /// </summary>
    public override bool Refresh(object param)
    {
        bool bHaveSuit = false;
        int groupId = 0;
        if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
        {
            groupId = (int)DataCenter.mEquipConfig.GetData(mResourceData.mIndex, "GROUPID");
        }
        if (groupId > 0)
        {
            DataTable.DataRecord record = DataCenter.mEquipGroup.GetRecord(groupId);
            if (record != null)
            {
                for (int i = 1; i <= 9; i++)
                {
                    int equipId = (int)record["EQUIP_" + i];
                    if (equipId > 0)
                    {
                        bHaveSuit = true;
                        break;
                    }
                }
            }
        }
        if (!bHaveSuit)
        {
            ShowNoSuitWinodw(mResourceData.mIndex);
            return true;
        }
        ShowSuitWindow(false);
        return true;
    }

    /// <summary>
    /// When bAdd is true a breadcrumb is appended. Setting MaxCount to mIndex trims any later
    /// buttons when stepping back. Every button except the last shows left_sprite; the last shows
    /// down_sprite and carries PAGE_TYPE and INDEX. With mIndex 2, for example, button 0 shows the
    /// arrow and button 1 stores INDEX 2. The icon and frame are only set when adding, so atlas,
    /// spriteName and quality are ignored when bAdd is false.
    /// </summary>
    private void ShowGainWayIndexButton(GAIN_WAY_PAGE page, bool bAdd, string atlas, string spriteName, int quality = 1)
    {
        if (bAdd)
        {
            mIndex++;
        }
        UIGrid grid = GetComponent<UIGrid>("index_grid");
        grid.MaxCount = mIndex;
        List<Transform> list = grid.GetChildList();
        for (int i = 0; i < mIndex; i++)
        {
            GameObject subObj = list[i].gameObject;
            GameCommon.SetUIVisiable(subObj, (i == mIndex - 1) ? false : true, "left_sprite");
            GameCommon.SetUIVisiable(subObj, (i == mIndex - 1), "down_sprite");
            if (i == mIndex - 1)
            {
                NiceData btnData = GameCommon.GetButtonData(subObj, "gain_way_index_button");
                btnData.set("PAGE_TYPE", (int)page);
                btnData.set("INDEX", mIndex);
                if (bAdd)
                {
                    GameCommon.SetUISprite(subObj, "icon", atlas, spriteName);
                    UICommon.SetResFrameSpriteWithQuality(subObj, "frame_icon", quality);
                }
            }
        }
    }

    /// <summary>
    /// Fills the shared base_info block of either page. The quality-level label is shown only for
    /// equipment, and the owned-count label only when bSuit is true.
    /// </summary>
    private void ShowBaseInfo(GameObject parentObj, string atlas, string spriteName, string name, int qualityLevel, int quality, bool bSuit, string gainNum)
    {
        GameObject baseInfoObj = GameCommon.FindObject(parentObj, "base_info");
        UILabel nameLabel = GameCommon.FindComponent<UILabel>(baseInfoObj, "name");
        UILabel qualityLevelLabel = GameCommon.FindComponent<UILabel>(baseInfoObj, "quality_text");
        UILabel gainNumLabel = GameCommon.FindComponent<UILabel>(baseInfoObj, "gain_num");
        GameCommon.SetUISprite(baseInfoObj, "icon", atlas, spriteName);
        if (nameLabel != null)
        {
            UICommon.SetLabelWithQuality(nameLabel, name, quality);
        }
        if (qualityLevelLabel != null)
        {
            qualityLevelLabel.gameObject.SetActiveBetter(mResourceData.meType == RESOURCE_TYPE.RESOURCE_EQUIP);

            if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                qualityLevelLabel.text = string.Format(GameCommon.Translate("{0}品"), qualityLevel);
            }
        }
        if (gainNumLabel != null)
        {
            gainNumLabel.gameObject.SetActiveBetter(bSuit);

            if (bSuit)
            {
                gainNumLabel.text = gainNum;
            }
        }
        UICommon.SetResFrameSpriteWithQuality(baseInfoObj, "frame_icon", quality);
    }

    /// <summary>
    /// bBack is true when returning through a breadcrumb, so no extra breadcrumb is added; from
    /// Refresh it is false.
    /// </summary>
    private void ShowSuitWindow(bool bBack)
    {
        SetVisible(false, "no_suit_window");

        GameObject suitWindow = GetSub("suit_window");
        suitWindow.SetActiveBetter(true);
        // Reads GROUPID from the equip config using mResourceData.mIndex, so the current resource
        // must be equipment; Refresh and the SUIT breadcrumb only reach this method in that case.
        int groupId = (int)DataCenter.mEquipConfig.GetData(mResourceData.mIndex, "GROUPID");
        DataTable.DataRecord record = DataCenter.mEquipGroup.GetRecord(groupId);
        if (record == null)
        {
            LOG.logError("EquipGroup DataRecord is null >>>" + groupId);
            return;
        }
        List<int> equipIdList = new List<int>();
        // Collects the nonzero slots in order and skips gaps. For example, if only EQUIP_3 and
        // EQUIP_5 are set, the list has 2 entries, which fill grid cells 0 and 1.
        for (int i = 1; i < 10; ++i)
        {
            int equipId = (int)record["EQUIP_" + i.ToString()];
            if (equipId != 0)
            {
                equipIdList.Add(equipId);
            }
        }
        UIScrollView scrollView = GameCommon.FindComponent<UIScrollView>(suitWindow, "scroll_view");
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }

        // Counts owned members for the "current owned n/m" text passed to ShowBaseInfo.
        int iHaveSuitNum = 0;
        int equipCount = equipIdList.Count;
        UIGrid grid = GameCommon.FindComponent<UIGrid>(suitWindow, "grid");
        grid.MaxCount = equipCount;
        List<Transform> list = grid.GetChildList();
        for (int i = 0; i < equipCount; ++i)
        {
            int equipId = equipIdList[i];
            GameObject cellObj = list[i].gameObject;
            DataTable.DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(equipId);
            if (equipRecord != null)
            {
                string name = (string)equipRecord["NAME"];
                UICommon.SetLabelWithQuality(cellObj, "name", name, (int)equipRecord["QUALITY"]);
                GameCommon.SetUIText(cellObj, "location", UICommon.GetStrLocation((int)equipRecord["TYPE"], (int)equipRecord["WEAPON_TYPE"]));
                GameCommon.SetUISprite(cellObj, "icon", (string)equipRecord["ATLAS"], (string)equipRecord["ICON"]);
                int quality = (int)equipRecord["QUALITY"];
                UICommon.SetResFrameSpriteWithQuality(cellObj, "frame_icon", quality);
            }
            else
            {
                LOG.logError("EquipConfig DataRecord is null >>>" + equipId);
            }
            // Ownership is checked by equipment index, regardless of whether the config row was
            // found.
            bool bHave = CharacterGameData.Self.mRoleEquipData.HaveEquipByIndex(equipId);
            if (bHave)
            {
                iHaveSuitNum++;
            }
            UILabel infoLabel = GameCommon.FindComponent<UILabel>(cellObj, "info_text");
            infoLabel.text = (bHave) ? GameCommon.Translate("已拥有") : GameCommon.Translate("未拥有");
            bool bCanComposite = false;
            GameCommon.SetUIVisiable(cellObj, "fragment_info", bCanComposite);
            if (bCanComposite) //碎片合成
            {
                int itemId = 0;  //碎片道具ID 
                int needNum = 0;  //合成所需的碎片数量
                int curNum = CharacterGameData.Self.mRoleItemData.GetItemCountByID(itemId);
                bool bProgressFull = curNum >= needNum;
                UILabel fragmentLabel = GameCommon.FindComponent<UILabel>(cellObj, "fragment_info_text");
                string yellowColor = GameCommon.GetStrColorByRGB(250, 230, 65);
                string blueColor = GameCommon.GetStrColorByRGB(200, 175, 220);
                fragmentLabel.text = (bProgressFull) ? yellowColor + GameCommon.Translate("可合成") : blueColor + GameCommon.Translate("碎片");
                GameCommon.SetUIVisiable(cellObj, "full_progress_bar", bProgressFull);
                GameCommon.SetUIVisiable(cellObj, "progress_bar", !bProgressFull);
                if (!bProgressFull)
                {
                    GameCommon.SetAllLabelText(cellObj, "progress_bar", string.Format("{0}/{1}", curNum, needNum));
                    UISlider slider = GameCommon.FindComponent<UISlider>(cellObj, "progress_bar");
                    float progressValue = (float)curNum / needNum;
                    slider.value = progressValue;
                }
                else
                {
                    GameCommon.SetAllLabelText(cellObj, "full_progress_bar", string.Format("{0}/{1}", curNum, needNum));
                }
            }
            GameCommon.SetUIVisiable(cellObj, "info_text", bHave || (!bHave && !bCanComposite));
            // Highlights the cell of the equipment currently being viewed.
            GameCommon.SetUIVisiable(cellObj, "select_bg", (mResourceData.mIndex == equipId));
            // GainWaySuitSelectButton reads EQUIP_INDEX to switch the window to that member.
            GameCommon.GetButtonData(cellObj, "gain_way_suit_select_button").set("EQUIP_INDEX", equipId);
        }
        GameCommon.SetAllLabelText(suitWindow, "wear_all_suit_equips_button", GameCommon.Translate("一键换装"));
        string curNumStr = string.Format(GameCommon.Translate("当前拥有: {0}/{1}"), iHaveSuitNum, equipCount);
        ShowBaseInfo(suitWindow, (string)record["ATLAS"], (string)record["ICON"], (string)record["NAME"], (int)record["QUALITY_LEVEL"], (int)record["QUALITY"], true, curNumStr);
        if (!bBack)
        {
            ShowGainWayIndexButton(GAIN_WAY_PAGE.SUIT, true, (string)record["ATLAS"], (string)record["ICON"], (int)record["QUALITY"]);
        }
        UIScrollView suitScrollView = GameCommon.FindComponent<UIScrollView>(suitWindow, "scroll_view");
        if (suitScrollView != null)
        {
            suitScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Chooses the config table by mResourceData.meType: the item config, the equip config, or the
    /// resource config keyed by the type value. Any missing record logs an error and stops before
    /// the page is filled.
    /// </summary>
    private void ShowNoSuitWinodw(int index)
    {
        SetVisible(false, "suit_window");
        GameObject noSuitWindow = GetSub("no_suit_window");
        noSuitWindow.SetActiveBetter(true);
        GameCommon.SetUIText(noSuitWindow, "gain_way_text", GameCommon.Translate("获取途径"));
        DataTable.DataRecord record = null;
        if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_ITEM)
        {
            record = DataCenter.mItemConfig.GetRecord(index);
            if (record == null)
            {
                LOG.logError("ItemConfig DataRecord is null >>>" + index);
                return;
            }
        }
        else if (mResourceData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
        {
            record = DataCenter.mEquipConfig.GetRecord(index);
            if (record == null)
            {
                LOG.logError("EquipConfig DataRecord is null >>>" + index);
                return;
            }
        }
        else
        {
            record = DataCenter.mResourceConfig.GetRecord((int)mResourceData.meType);
            if (record == null)
            {
                LOG.logError("EquipConfig DataRecord is null >>>" + (int)mResourceData.meType);
                return;
            }
        }
        int quality = (int)record["QUALITY"];
        // A quality of 0 or below is treated as 7 for the label colour, frame and breadcrumb icon.
        if (quality <= 0)
        {
            quality = 7;
        }
        ShowGainWayInfo(noSuitWindow);
        ShowBaseInfo(noSuitWindow, (string)record["ATLAS"], (string)record["ICON"], (string)record["NAME"], (int)record["QUALITY_LEVEL"], quality, false, string.Empty);
        // Always appends a NO_SUIT breadcrumb, including when reached from a suit member
        // selection.
        ShowGainWayIndexButton(GAIN_WAY_PAGE.NO_SUIT, true, (string)record["ATLAS"], (string)record["ICON"], quality);
        // Scrolls back to the top by moving the panel by its clip offset and then zeroing the
        // offset. For example, with local y 120 and clipOffset.y -120, y becomes 0 and the offset
        // becomes 0.
        UIPanel scrollView = GameCommon.FindComponent<UIPanel>(noSuitWindow, "scroll_view");
        if (scrollView != null)
        {
            Vector2 offset = scrollView.clipOffset;
            Vector3 curScrollPos = scrollView.transform.localPosition;
            scrollView.transform.localPosition = new Vector3(curScrollPos.x, curScrollPos.y + offset.y, curScrollPos.z);
            scrollView.clipOffset = Vector3.zero;
        }
    }

    /// <summary>
    /// Reads nine numbered slots from mGainWayRecord: SCENE_i for stages, and GOTO_WINDOW_INDEX_i,
    /// WINDOW_DES_i and WINDOW_NAME_i for jump targets. DES is a single column read on every pass;
    /// the Contains check keeps desList to at most one entry. If the record is null, all three
    /// lists stay empty and the grids are emptied.
    /// </summary>
    private void ShowGainWayInfo(GameObject parentObj)
    {
        /******************************** 显示获取途径 **************************************/
        List<int> sceneList = new List<int>();
        List<GainWindowData> gainWindowDataList = new List<GainWindowData>();
        List<string> desList = new List<string>();
        for (int i = 1; i < 10; i++)
        {
            int sceneIndex = 0;
            string describe = string.Empty;
            GainWindowData windowData = new GainWindowData();
            if (mGainWayRecord != null)
            {
                sceneIndex = (int)mGainWayRecord["SCENE_" + i.ToString()];
                describe = (string)mGainWayRecord["DES"];
                windowData.mGotoWindowIndex = (int)mGainWayRecord["GOTO_WINDOW_INDEX_" + i.ToString()];
                windowData.mWindowDes = (string)mGainWayRecord["WINDOW_DES_" + i.ToString()];
                windowData.mWindowName = (string)mGainWayRecord["WINDOW_NAME_" + i.ToString()];
            }
            if (sceneIndex != 0)
            {
                sceneList.Add(sceneIndex);
            }
            if (windowData.mGotoWindowIndex > 0)
            {
                gainWindowDataList.Add(windowData);
            }
            if (!string.IsNullOrEmpty(describe))
            {
                if (!desList.Contains(describe))
                    desList.Add(describe);
            }
        }
        int sceneNum = sceneList.Count;
        UIGrid stageGrid = GameCommon.FindComponent<UIGrid>(parentObj, "stage_grid");
        stageGrid.MaxCount = sceneNum;
        List<Transform> stageTransList = stageGrid.GetChildList();
        for (int i = 0; i < sceneNum; ++i)
        {
            GameObject cellObj = stageTransList[i].gameObject;
            int levelIndex = sceneList[i];
            // A stage with no player data logs an error and leaves its grid cell unfilled.
            StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(levelIndex);
            if (stageData == null)
            {
                LOG.logError("StageData is null >>> " + levelIndex);
                continue;
            }
            bool bUnLock = stageData.mbUnlock;
            eStageType stageType = stageData.GetStageType();
            // Elite and hero stages count as unlocked only when their function is also open, in
            // addition to the stage's own unlock flag.
            if (stageType == eStageType.eElite)
            {
                bUnLock = OpenFunction.FunctionIsOpen(eFunctionIndex.eStageElite) && stageData.mbUnlock;
            }
            else if (stageType == eStageType.eHero)
            {
                bUnLock = OpenFunction.FunctionIsOpen(eFunctionIndex.eStageHero) && stageData.mbUnlock;
            }
            GameCommon.SetUIVisiable(cellObj, bUnLock, "star_grid");
            GameCommon.SetUIVisiable(cellObj, !bUnLock, "unlock_text");
            if (bUnLock)    //关卡是否解锁
            {
                int starNum = stageData.mStar;
                UIGrid starGrid = GameCommon.FindComponent<UIGrid>(cellObj, "star_grid");
                starGrid.MaxCount = 3;
                List<Transform> list = starGrid.GetChildList();
                // Always shows three star slots and lights the first mStar of them. For example,
                // mStar 2 lights slots 0 and 1.
                for (int j = 0; j < 3; j++)
                {
                    GameObject subObj = list[j].gameObject;
                    GameCommon.SetUIVisiable(subObj, "light", (starNum >= j + 1));
                }
            }
            else
            {
                GameCommon.SetUIText(cellObj, "unlock_text", GameCommon.Translate("关卡未解锁"));
            }
            string sceneName = string.Empty;
            DataTable.DataRecord sceneRecord = DataCenter.mSceneConfig.GetRecord(levelIndex);
            if (sceneRecord != null)
            {
                int nameIndex = (int)sceneRecord["NAME_INDEX"];
                // The scene config stores a string-list index, not the name itself; the name comes
                // from that row's DESCRIBE column.
                DataTable.DataRecord record = DataCenter.mStringList.GetRecord(nameIndex);
                if (record != null)
                {
                    sceneName = (string)DataCenter.mStringList.GetData(nameIndex, "DESCRIBE");
                }
                else
                {
                    LOG.logError("StringList DataRecord is null >>>" + nameIndex);
                }
            }
            else
            {
                LOG.logError("SceneConfig DataRecord is null >>>" + levelIndex);
            }
            UILabel stageNameLabel = GameCommon.FindComponent<UILabel>(cellObj, "stage_name");
            if (stageNameLabel != null)
            {
                int show_chapter = stageData.GetShowChapter();
                if (stageType == eStageType.eElite || stageType == eStageType.eHero)
                {
                    sceneName += string.Format(" ({0})", UICommon.GetStageTypeName(stageType));
                }
                // Produces text such as "3-5  name (type)". The type suffix is added only for
                // elite and hero stages.
                sceneName = string.Format("{0}-{1}  {2}", show_chapter, stageData.mStageOrder, sceneName);
                stageNameLabel.text = sceneName;
                Color color = (bUnLock) ? new Color(195.0f / 255, 130.0f / 255, 205.0f / 255) : Color.gray;
                stageNameLabel.color = color;
            }
            UICommon.SetUISpriteGrayState(cellObj, "button_bg", !bUnLock);
            GameObject btnObj = GameCommon.FindObject(cellObj, "gain_way_stage_button");
            // GainWayStageButton reads the StageData stored here under DATA.
            GameCommon.GetButtonData(btnObj).set("DATA", stageData);
        }
        /******************************** 显示获取途径 **************************************/


        /******************************** 显示跳转窗口 **************************************/
        int windowNum = gainWindowDataList.Count;
        UIGrid windowGrid = GameCommon.FindComponent<UIGrid>(parentObj, "window_grid");
        windowGrid.MaxCount = windowNum;
        List<Transform> windowTransList = windowGrid.GetChildList();
        // The window grid is placed directly under the stage grid. For example, 2 stages with
        // cellHeight 100 place it at y -200.
        windowGrid.transform.localPosition = new Vector3(0, -stageGrid.cellHeight * sceneNum, 0);
        for (int i = 0; i < windowNum; i++)
        {
            GameObject subObj = windowTransList[i].gameObject;
            GainWindowData windowData = gainWindowDataList[i];
            if (windowData == null)
            {
                continue;
            }
            if (!string.IsNullOrEmpty(windowData.mWindowName))
            {
                GameCommon.SetUIText(subObj, "name", windowData.mWindowName);
            }
            if (!string.IsNullOrEmpty(windowData.mWindowDes))
            {
                GameCommon.SetUIText(subObj, "des", windowData.mWindowDes);
            }
            GameCommon.GetButtonData(subObj, "gain_way_window_button").set("WINDOW_DATA", windowData);
        }
        /******************************** 显示跳转窗口 **************************************/

        /******************************** 显示底部文字 **************************************/
        int desNum = desList.Count;
        UIGrid desGrid = GameCommon.FindComponent<UIGrid>(parentObj, "des_grid");
        desGrid.MaxCount = desNum;
        List<Transform> desTransList = desGrid.GetChildList();
        // The description grid is placed under both grids. Continuing the example, with 1 window
        // of cellHeight 80 it sits at y -280.
        float posY = -(stageGrid.cellHeight * sceneNum + windowGrid.cellHeight * windowNum);
        desGrid.transform.localPosition = new Vector3(0, posY, 0);
        for (int i = 0; i < desNum; i++)
        {
            GameObject subObj = desTransList[i].gameObject;
            GameCommon.SetUIText(subObj, "des", desList[i]);
        }
        /******************************** 显示底部文字 **************************************/
    }

    #endregion Methods

    #region Events

    /// <summary>
    /// A click on the current (last) breadcrumb does nothing. Otherwise mIndex becomes the clicked
    /// index and later breadcrumbs are trimmed. The SUIT page is rebuilt without adding a
    /// breadcrumb; the NO_SUIT page is only made visible again with its existing contents.
    /// </summary>
    public void GainWayIndexButton(NiceData data)
    {
        int index = (int)data.get("INDEX");
        if (index == mIndex)
        {
            return;
        }
        mIndex = index;
        GAIN_WAY_PAGE page = (GAIN_WAY_PAGE)(int)data.get("PAGE_TYPE");
        // The atlas and sprite arguments are unused because bAdd is false.
        ShowGainWayIndexButton(page, false, "EquipIconAtlas", string.Empty);  //清除多余的按钮
        SetVisible(false, "suit_window", "no_suit_window");

        switch (page)
        {
            case GAIN_WAY_PAGE.SUIT:
                ShowSuitWindow(true);
                break;

            case GAIN_WAY_PAGE.NO_SUIT:
                SetVisible(true, "no_suit_window");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For each nonzero group slot, takes the player's highest-quality-level copy of that
    /// equipment. Pieces not owned or already in a slot (mUseSlot not 0) are skipped; each
    /// remaining piece gets its own CS_UseEquip request. A missing group row logs an error and
    /// sends nothing.
    /// </summary>
    public void WearAllSuitEquipButton(NiceData data)
    {
        int groupId = (int)DataCenter.mEquipConfig.GetData(mResourceData.mIndex, "GROUPID");
        DataTable.DataRecord record = DataCenter.mEquipGroup.GetRecord(groupId);
        if (record == null)
        {
            LOG.logError("EquipGroup DataRecord is null >>> " + groupId);
        }
        for (int i = 1; i < 10; ++i)
        {
            int equipId = 0;
            if (record != null)
            {
                equipId = (int)record["EQUIP_" + i.ToString()];
            }
            if (equipId != 0)
            {
                EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetHighestQualtiyLevelEquip(equipId);
                if (equipData != null)
                {
                    bool bWear = (equipData.mUseSlot != 0);
                    if (bWear)
                    {
                        continue;
                    }

                    CS_UseEquip sdCS_UseEquip = Net.StartEvent("CS_UseEquip") as CS_UseEquip;
                    // bWear is always false here because worn pieces were skipped, so EQUIP is
                    // sent as true.
                    sdCS_UseEquip.set("EQUIP", !bWear);
                    sdCS_UseEquip.set("DBID", equipData.mID);
                    sdCS_UseEquip.set("WINDOW_NAME", "GainWayWindow");
                    // When each response arrives, any open tips windows are closed.
                    sdCS_UseEquip.mOnResponseCallBack = delegate (Logic.tEvent response, Logic.tEvent request)
                    {
                        UI.CloseWindow("TipsWindow");
                        UI.CloseWindow("FashionTipsWindow");
                    }
                    ;
                    sdCS_UseEquip.Start();
                }
            }
        }
    }

    /// <summary>
    /// Switches the window to the selected suit member as equipment. mGainWayRecord is cleared
    /// before the lookup so that a member without ACCESS_ID shows empty lists rather than the
    /// previous item's gain ways. The no-suit page then adds a new breadcrumb.
    /// </summary>
    public void GainWaySuitSelectButton(NiceData data)
    {
        int index = (int)data.get("EQUIP_INDEX");
        InitResourceData(RESOURCE_TYPE.RESOURCE_EQUIP, index);
        mGainWayRecord = null;
        InitGainWayRecrod();
        ShowNoSuitWinodw(index);
    }

    /// <summary>
    /// The checks run in order: function open for elite or hero stages, stage unlocked, then player
    /// level. Any failure returns with this window still open. On success, StageInfoWindow receives
    /// the current resource as its target and reports true through mCallBack when it closes.
    /// </summary>
    public void GainWayStageButton(NiceData data)
    {
        StageData stageData = data.getObject("DATA") as StageData;
        if (stageData == null)
        {
            return;
        }
        eStageType type = stageData.GetStageType();
        if (type == eStageType.eElite && !OpenFunction.FunctionMessage(eFunctionIndex.eStageElite))
        {
            return;
        }
        if (type == eStageType.eHero && !OpenFunction.FunctionMessage(eFunctionIndex.eStageHero))
        {
            return;
        }
        if (!stageData.mbUnlock)
        {
            UI.ShowTopMessage(GameCommon.Translate("关卡未解锁"));
            return;
        }
        if (!stageData.HaveEnoughLevel())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
            return;
        }
        StageInfoWindow stageInfoWin = UI.GetWindow("StageInfoWindow") as StageInfoWindow;
        if (stageInfoWin != null)
        {
            stageInfoWin.set("TARGET_TYPE", (int)mResourceData.meType);
            stageInfoWin.set("TARGET_INDEX", mResourceData.mIndex);
            stageInfoWin.set("TARGET_STAGE", stageData.mIndex);
            stageInfoWin.mClickCloseCallBack = delegate ()
            {
                if (mCallBack != null)
                    mCallBack(true);
            }
            ;
            stageInfoWin.Open(true);
        }
        // This window closes before reporting false, so the caller learns that control has moved
        // to the stage window.
        Close();
        if (mCallBack != null)
            mCallBack(false);
    }

    /// <summary>
    /// Reports false before navigating. If GotoWindow returns null, true is reported at once and
    /// this window stays open. Otherwise true is reported through UI.DefferCall when the target
    /// window closes, and this window closes.
    /// </summary>
    public void GainWayWindowButton(NiceData data)
    {
        GainWindowData windowData = data.getObject("WINDOW_DATA") as GainWindowData;
        if (windowData == null)
        {
            LOG.logError("GainWindowData is null");
            return;
        }
        if (mCallBack != null)
            mCallBack(false);

        tWindow nextWindow = UICommon.GotoWindow(windowData.mGotoWindowIndex);
        if (nextWindow == null)
        {
            if (mCallBack != null)
                mCallBack(true);
            return;
        }
        nextWindow.mClickCloseCallBack = delegate ()
        {
            UI.DefferCall(delegate ()
            {
                if (mCallBack != null)
                    mCallBack(true);
            }
            );
        }
        ;
        Close();
    }

    #endregion Events
}
