/*
 * Shows the activity screen: two tabs on the left, a list of activity rows on the right, and a bar
 * of activity-point reward chests. Init binds button names to handler methods on this window and
 * registers the award request. OnOpen draws the tabs at once, then asks the server for fresh
 * activity data and draws the chest bar and the common list in the callback. Rows and chests store
 * values in their button data, and the click handlers later read those values back. Claiming a
 * chest sends CS_RequestActivityPointAward, and a successful response calls
 * GetActivityPointAwardSuccess, which shows the rewards and refreshes from the server again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;
using DataTable;

public class ActivetyWindow : tWindow
{
    /// <summary>
    /// Rows are built from CharacterGameData.Self.mActivityData, not from this dictionary; within
    /// this class the field is only cleared on close.
    /// </summary>
    private Dictionary<int, ActivityDataEntry> mCurrentActivities = new Dictionary<int, ActivityDataEntry>();
    /// <summary>
    /// The left tab that currently shows select_info; VisibleTypeButtonHighLight hides the old
    /// one's select_info before replacing it.
    /// </summary>
    private GameObject mSelectTypeButton = null;

    public override void Init()
    {
        // Each registration routes a button name to the named public method below, which receives
        // the NiceData stored on the clicked button.
        EventCenter.StaticRegister("Button_active_type_button", new WindowEventFactory(this, "ActiveTypeButton"));

        EventCenter.StaticRegister("Button_active_ok_button", new WindowEventFactory(this, "ActiveOkButton"));

        EventCenter.StaticRegister("Button_active_icon_btn", new WindowEventFactory(this, "OpenActivetyTipsButton"));

        EventCenter.StaticRegister("Button_activity_point_button", new WindowEventFactory(this, "ActivityPointButton"));

        // Needed so Net.StartEvent("CS_RequestActivityPointAward") in ActivityPointButton can
        // build the request; its reply goes to the request class at the end of the file.
        Net.Register("CS_RequestActivityPointAward", new DefineFactory<CS_RequestActivityPointAward>(DefinePacket.CLIENT_SERVER, true));
    }

    public override void OnOpen()
    {
        // The resource bar shows diamond and gold and is opened as a partner of this window, so
        // OnClose closes it with ClosePartnerWindow.
        RolePropertyWindow rolePropertyWindow = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (rolePropertyWindow != null) {
            rolePropertyWindow.SetPropertyDataList(new int[] { (int)RESOURCE_TYPE.RESOURCE_DIAMOND, (int)RESOURCE_TYPE.RESOURCE_GOLD});
            rolePropertyWindow.Open(true, this);
        }
        //奏画点击打开动画
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        // Refresh runs before server data arrives, so the tabs appear immediately and the right
        // list stays empty until the callback fills it.
        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
        Refresh(null);

        // The callback draws the eCommon list to match Refresh, which highlights the first tab,
        // and that tab's TYPE is eCommon.
        CharacterGameData.Self.mActivityData.RefreshByRequestServerData(() => {
            ShowActivityPoint();
            ShowActivetyListInfo(ACTIVETY_PAGE.eCommon);
        });
    }

    public override void OnClose()
    {
        // Cleared so the next highlight call does not touch a button object from the previous
        // opening.
        mSelectTypeButton = null;
        mCurrentActivities.Clear();
        UI.ClosePartnerWindow("RolePropertyWindow", this);
        UI.CloseWindow("GainRewardWindow", true);
    }

    public override bool Refresh(object param)
    {
        // windowInfo and typeList are parallel: the label at index i goes with the page type at
        // index i, so a new tab needs an entry in both.
        List<string> windowInfo = new List<string>();
        windowInfo.Add(GameCommon.Translate("日常活动"));
        windowInfo.Add(GameCommon.Translate("即将开启"));
        
        List<ACTIVETY_PAGE> typeList = new List<ACTIVETY_PAGE>();
        typeList.Add(ACTIVETY_PAGE.eCommon);
        typeList.Add(ACTIVETY_PAGE.eSoonOpen);

        int count = windowInfo.Count;

        // The loop indexes the child list up to count, so it relies on MaxCount producing that
        // many children.
        UIGrid leftGrid = this.GetComponent<UIGrid>("left_grid");
        leftGrid.MaxCount = count;
        List<Transform> objList = leftGrid.GetChildList();
        for (int i = 0; i < count; i++)
        {
            GameObject obj = objList[i].gameObject;
            GameCommon.SetAllLabelText(obj, windowInfo[i]);
            // ActiveTypeButton reads TYPE back and casts it to ACTIVETY_PAGE to choose the list.
            GameCommon.GetButtonData(obj, "active_type_button").set("TYPE", (int)typeList[i]);

            // Every tab's highlight is hidden first, then only the first tab is highlighted again.
            GameCommon.SetUIVisiable(obj, "select_info", false);

            //默认选中第一个
            if (i == 0)
            { 
                VisibleTypeButtonHighLight(obj);
            }
        }
        
        UIGrid grid = this.GetComponent<UIGrid>("right_grid");
        // Empties the right list; ShowActivetyListInfo fills it once a tab is chosen or the server
        // data arrives.
        grid.MaxCount = 0;
        return true;
    }

    /// <summary>
    /// Filters the character's activities by page: eCommon keeps entries that are not mbOperate and
    /// whose level is met, eSoonOpen keeps any entry whose level is not met, and eOperate keeps
    /// mbOperate entries whose level is met. Any other page gives an empty list.
    /// </summary>
    private List<ActivityDataEntry> GetDataListByType(ACTIVETY_PAGE type)
    {
        List<ActivityDataEntry> list = new List<ActivityDataEntry>();
        if (type == ACTIVETY_PAGE.eCommon)
        {
            list = CharacterGameData.Self.mActivityData.mCurrentActivities.Values.Where((ActivityDataEntry entry) =>
                {
                    return entry.mbOperate == false && entry.HaveEnoughLevel();
                }).ToList();

            list.Sort(SortActivity);
        }
        else if (type == ACTIVETY_PAGE.eSoonOpen)
        {
            list = CharacterGameData.Self.mActivityData.mCurrentActivities.Values.Where((ActivityDataEntry entry) =>
                {
                    return entry.HaveEnoughLevel() == false;
                }).ToList();
            
            list.Sort(SortSoonActivity);

        }
        else if (type == ACTIVETY_PAGE.eOperate)
        { 
            list = CharacterGameData.Self.mActivityData.mCurrentActivities.Values.Where((ActivityDataEntry entry) =>
            {
                return entry.mbOperate == true && entry.HaveEnoughLevel();
            }).ToList();

            list.Sort(SortActivity);
        }
        
        return list;
    }

    /// <summary>
    /// Compares by IsDirectFunc, then HaveAllComplete, then IsJustShow, passed to UICommon.SortList
    /// in that order.
    /// </summary>
    private int SortActivity(ActivityDataEntry a, ActivityDataEntry b)
    {
        SortListParam sortParam1 = new SortListParam(a.IsDirectFunc(), b.IsDirectFunc(), false);
        SortListParam sortParam2 = new SortListParam(a.HaveAllComplete(), b.HaveAllComplete(), true);
        SortListParam sortParam3 = new SortListParam(a.IsJustShow(), b.IsJustShow(), true);
        SortListParam sortParam4 = new SortListParam(a.mActivityId, b.mActivityId, true);
        return UICommon.SortList(new SortListParam[] { sortParam1, sortParam2, sortParam3 });
    }

    /// <summary>
    /// Orders by ascending required level, so a level 20 entry comes before a level 30 one; equal
    /// levels fall back to SortActivity.
    /// </summary>
    private int SortSoonActivity(ActivityDataEntry a, ActivityDataEntry b)
    {
        if (a.mNeedLevel == b.mNeedLevel)
        {
            return SortActivity(a, b);
        }

        return a.mNeedLevel.CompareTo(b.mNeedLevel);        
    }

    /// <summary>
    /// Fills one list row from the entry and its config record; if there is no record it logs and
    /// leaves the row untouched.
    /// </summary>
    private void ShowActivityInfo(GameObject obj, ActivityDataEntry data)
    {
        DataRecord record = data.mActivityConfigRecord;
        if(record == null)
        {
            LOG.logError("ActivityDataEntry DataRecord is null");
            return;
        }
        // NUM_MAX of zero or less hides both flags, 1 shows single_flag, and any larger value such
        // as 3 shows multiple_flag.
        int maxCount = (int)record["NUM_MAX"];
        if (maxCount <= 0)
        {
            GameCommon.SetUIVisiable(obj, false, "single_flag");
            GameCommon.SetUIVisiable(obj, false, "multiple_flag");
        }
        else
        {
            bool single = maxCount == 1;
            GameCommon.SetUIVisiable(obj, single, "single_flag");
            GameCommon.SetUIVisiable(obj, !single, "multiple_flag");
        }
        // Entries with mType 7 are handled apart throughout: fixed degree_des text, a gift amount
        // on each reward, their own completion text, no tips, and an enter button coloured by
        // CanEnterNow.
        bool activitez = data.mType == 7;   
        bool needShowTips = (bool)data.mActivityConfigRecord["SHOW_TIPS"];
        GameObject ico = GameCommon.FindObject(obj, "active_icon_btn");
        // OpenActivetyTipsButton reads NEED; it is true only when SHOW_TIPS is set, the entry is
        // not mbOperate and mType is not 7.
        GameCommon.GetButtonData(ico).set("NEED", needShowTips && !data.mbOperate&& !activitez);
        GameCommon.GetButtonData(ico).set("DATA", data);
        GameCommon.SetUISprite(ico, "icon", (string)record["ATLAS"], (string)record["ICON"]);

        GameCommon.SetUIText(obj, "name", (string)record["NAME"]);
        
        int activityPoint = (int)record["ACTIVITY_POINT"];
        int activityCount = (int)record["ACTIVITY_COUNT"];
        // With ACTIVITY_COUNT 3 and ACTIVITY_POINT 10 the text takes 3 and +10; a point value of 0
        // leaves the label empty.
        GameCommon.SetUIText(obj, "degree_des", activityPoint > 0 ? string.Format(GameCommon.Translate("参加{0}次 活跃度 +{1}"), activityCount, activityPoint) : string.Empty);

        // Overwrites the text just set, so for mType 7 the point text never shows.
        if (activitez)
        {
            GameCommon.SetUIText(obj, "degree_des", GameCommon.Translate("10~14点；16~20点"));
        }

        List<int> itemTypeList = new List<int>();
        List<int> itemIndexList = new List<int>();
        // Reads reward columns ITEM_TYPE_1..ITEM_TYPE_10 with ITEM_1..ITEM_10 and skips type 0, so
        // gaps close up: types set only in slots 1 and 4 give two icons.
        for (int i = 0; i < 10; ++i)
        {
            int itemType = (int)record["ITEM_TYPE_" + (i + 1).ToString()];
            if(itemType == 0)
            {
                continue;
            }

            int itemIndex = (int)record["ITEM_" + (i+1).ToString()];

            itemTypeList.Add(itemType);
            itemIndexList.Add(itemIndex);
        }

        UIGrid grid = GameCommon.FindComponent<UIGrid>(obj, "drop_small_grid");
        grid.MaxCount = itemTypeList.Count;
        List<Transform> rewardChildList = grid.GetChildList();
        for (int i = 0; i < itemTypeList.Count; ++i)
        {
            GameObject resObj = rewardChildList[i].gameObject;

            int type = itemTypeList[i];
            int index = itemIndexList[i];
            UICommon.SetResSprite(resObj, "small_tips_button_icon", type, index);
            RESOURCE_TYPE resType = (RESOURCE_TYPE)type;
            // Items and equipment get a frame from their own data; diamonds use quality 6 and
            // every other resource uses quality 4.
            if(resType == RESOURCE_TYPE.RESOURCE_ITEM || resType == RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                UICommon.SetResFrameSprite(resObj, "frame_icon", type, index);
            }
            else if(resType == RESOURCE_TYPE.RESOURCE_DIAMOND)
            {
                UICommon.SetResFrameSpriteWithQuality(resObj, "frame_icon", 6, false);
            }
            else
            {
                UICommon.SetResFrameSpriteWithQuality(resObj, "frame_icon", 4, false);
            }

            // The icon button keeps TYPE and INDEX so its tip can show that resource.
            GameCommon.GetButtonData(resObj, "small_tips_button").set("TYPE", type);
            GameCommon.GetButtonData(resObj, "small_tips_button").set("INDEX", index);

            // The num label appears only for mType 7, showing the PHY_POWER_GIFT VALUE from global
            // config, or x0 when that record is absent.
            GameCommon.SetUIVisiable(resObj, activitez, "num");
            if (activitez)
            { 
                // 等式时间段亮点赠送体力 
                DataRecord phyPowerGiftRecord = DataCenter.mGlobalConfig.GetRecord("PHY_POWER_GIFT");
                int giftPower = 0;
                if (phyPowerGiftRecord != null)
                {
                    giftPower = (int)phyPowerGiftRecord["VALUE"];
                }

                GameCommon.SetUIText(resObj, "num", string.Format("x{0}", giftPower));
            }                        
        }

        // The counter shows only for entries that are not mbOperate and whose level is met, and
        // only while they are show-only or not yet complete.
        bool showCount = !data.mbOperate && data.HaveEnoughLevel() && (data.IsJustShow() || !data.HaveAllComplete());
        GameCommon.SetUIVisiable(obj, showCount, "count");
        if (showCount)
        {
            // COUNT_REVERSE 1 shows the remaining count, otherwise the done count. With TotalCount
            // 5 and mAccessCount 7, remaining is max(0,-2)=0 and done is min(5,7)=5, giving "0/5"
            // or "5/5". A negative TotalCount shows the unlimited text, and a TotalCount of 0
            // leaves the label empty.
            bool totalReverse = record.getData("COUNT_REVERSE").Int() == 1 ? true : false;             
            string countStr = string.Empty;
            if (data.TotalCount != 0) 
            {
                int remainCount = Mathf.Max(0, data.TotalCount - data.mAccessCount);
                int doCount =  Mathf.Min(data.TotalCount, data.mAccessCount);
                countStr = data.TotalCount < 0 ? GameCommon.Translate("不限") : string.Format("{0}/{1}", totalReverse ? remainCount : doCount, data.TotalCount);
            }

            GameCommon.SetUIText(obj, "count", countStr);
        }
        // Complete entries with mType 7 get one text and other complete entries that are not
        // show-only get another; complete show-only entries of other types keep an empty label.
        string completeStr = string.Empty;
        if (activitez && data.HaveAllComplete())
        {
            completeStr = GameCommon.Translate("已领取");
        }
        else if (!data.IsJustShow() && data.HaveAllComplete())
        {
            completeStr = GameCommon.Translate("已完成");
        }
        GameCommon.SetUIText(obj, "complete_text", completeStr);

        // The open-level hint shows only while the level is not met, and the required level goes
        // into open_level.
        UILabel openLevelText = GameCommon.FindComponent<UILabel>(obj, "open_level_text");
        openLevelText.gameObject.SetActiveBetter(!data.HaveEnoughLevel());
        if (!data.HaveEnoughLevel())
        {
            openLevelText.text = GameCommon.Translate("级开放");
            GameCommon.SetUIText(obj, "open_level", data.mNeedLevel.ToString());
        }

        //一系列类型显示
        UILabel joinTypeDesLabel = GameCommon.FindComponent<UILabel>(obj, "join_type_des");
        string typeDesStr = (string)record["TEXT"];
        if (joinTypeDesLabel != null)
        {
            // Show-only entries whose level is met display the TEXT column; the background sprite
            // moves to the label's left by its width plus 10, so a width of 80 puts it at x = -90.
            bool needShow = data.IsJustShow() && data.HaveEnoughLevel();
            joinTypeDesLabel.gameObject.SetActiveBetter(needShow);
            if (needShow)
            {
                joinTypeDesLabel.text = typeDesStr;
                UISprite bgSprite = joinTypeDesLabel.GetComponentInChildren<UISprite>();
                if (bgSprite != null)
                {
                    bgSprite.transform.localPosition = new Vector3(-joinTypeDesLabel.width - 10, 0, 0);
                }
            }
        }                

        ico = GameCommon.FindObject(obj, "active_ok_button");
        // Shows the enter button only for entries that are not show-only, are level-met and are
        // incomplete, so when the level is met it never appears together with join_type_des. Its
        // label also uses TEXT.
        bool needEnterButton = !data.IsJustShow() && data.HaveEnoughLevel() && !data.HaveAllComplete();
        ico.SetActiveBetter(needEnterButton);
        if (needEnterButton)
        {
            GameCommon.SetAllLabelText(ico, typeDesStr);

            // For mType 7 the outline is red while CanEnterNow is false, and green with the effect
            // while it is true; other types are always green with no effect.
            bool unOpenColour = activitez && !data.CanEnterNow();
            bool canGetNow = activitez && data.CanEnterNow();
            GameCommon.SetUIVisiable(ico, canGetNow, "effect");

            eButtonLabelOutlineColor color = unOpenColour ? eButtonLabelOutlineColor.eRed : eButtonLabelOutlineColor.eGreen;
            UICommon.SetButtonInfo(ico, color);
            // ActiveOkButton reads NPC_ID, DATA and UI; UI is the row object it redraws when the
            // visit keeps the window open.
            NiceData nd = GameCommon.GetButtonData(ico);
            if (null != nd)
            {
                int npcId = (int)record["NPC_ID"];
                nd.set("NPC_ID", npcId);
                nd.set("DATA", data);
                nd.set("UI", obj);
            }
        }
    }

    /// <summary>
    /// Draws the activity-point chests: the 575-unit bar is split evenly between config records, so
    /// 5 records give cells 115 wide.
    /// </summary>
    private void ShowActivityPoint()
    {
        const float wholeWidth = 575;
        int getRewardFlag = CharacterGameData.Self.mActivityData.mActivityPointAwardFlag;
        int currentActivityPoint = CharacterGameData.Self.mActivityData.mActivityPoint;
        int recordCount = DataCenter.mActivityPointConfig.GetRecordCount();
        float gridWidth = wholeWidth / recordCount;
        UIGrid grid = this.GetComponent<UIGrid>("point_grid");
        grid.cellWidth = gridWidth;
        grid.MaxCount = recordCount;
        List<Transform> childList = grid.GetChildList();
        int index = 0;
        int maxNeedPoint = 0;
        // Chests before woodIndex are wood, the last is gold, and the rest are silver. With 5
        // records woodIndex = floor(4/2) = 2, giving wood, wood, silver, silver, gold; with 4
        // records it is 1, giving wood, silver, silver, gold.
        int woodIndex = (int)((recordCount - 1) / 2f);
        // The flag bit and the SLOT number come from position in GetAllRecord, not from a record
        // field, so that enumeration order decides which bit each chest reads and which slot it
        // requests.
        foreach (DataRecord activityPointRecord in DataCenter.mActivityPointConfig.GetAllRecord().Values)
        {
            GameObject obj = childList[index].gameObject;

            int needPoint = (int)activityPointRecord["NEED_POINT"];
            string des = (string)activityPointRecord["DES"];
                        
            maxNeedPoint = Math.Max(maxNeedPoint, needPoint);
            GameCommon.SetUIText(obj, "need_num", needPoint.ToString());
            bool enough = currentActivityPoint >= needPoint;
            // A flag of 5 (binary 101) marks the chests at positions 0 and 2 as claimed.
            bool haveGetReward = (getRewardFlag & (1 << index))  > 0 ;

            GameObject btn = GameCommon.FindObject(obj, "activity_point_button");
            // The effect shows only on chests that can be claimed now: enough points and not yet
            // claimed.
            GameCommon.SetUIVisiable(btn, enough && !haveGetReward, "effect");

            bool isWoodChest = index < woodIndex;
            bool isGoldChest = index == recordCount - 1;
            GameCommon.SetUIVisiable(obj, isWoodChest, "wood_chest");
            GameCommon.SetUIVisiable(obj, isGoldChest, "gold_chest");
            GameCommon.SetUIVisiable(obj, !isWoodChest && !isGoldChest, "silver_chest");

            string openObjName = "silver_chest";
            if (isWoodChest)
            {
                openObjName = "wood_chest";
            }
            else if (isGoldChest)
            {
                openObjName = "gold_chest";
            }

            // An unclaimed chest keeps its skeleton, looping idle_1 when enough points are reached
            // and with no animation otherwise. A claimed chest hides the skeleton and shows the
            // open_icon sprite with the matching chest name.
            SkeletonAnimation skeletonAnim = GameCommon.FindComponent<SkeletonAnimation>(btn, openObjName);
            if (skeletonAnim != null)
            {
                skeletonAnim.gameObject.SetActiveBetter(!haveGetReward);
                if (!haveGetReward)
                {
                    skeletonAnim.loop = enough;
                    skeletonAnim.AnimationName = enough ? "idle_1" : string.Empty;
                }
            }

            UISprite openSprite = GameCommon.FindComponent<UISprite>(obj, "open_icon");
            if (openSprite != null)
            {
                openSprite.gameObject.SetActiveBetter(haveGetReward);
                if (haveGetReward)
                {
                    string spriteName = "silver_chest";
                    if (isWoodChest)
                    {
                        spriteName = "wood_chest";
                    }
                    else if (isGoldChest)
                    {
                        spriteName = "gold_chest";
                    }
                    openSprite.spriteName = spriteName;
                }
                
            }

            // ActivityPointButton reads these values; SLOT is one-based, so the chest at position
            // 0 sends 1.
            NiceData data = GameCommon.GetButtonData(btn);
            if (data != null)
            { 
                data.set("ENOUGH", enough);
                data.set("HAVE_GET", haveGetReward);
                data.set("SLOT", index + 1);
                data.set("DES", des);
            }

            index++;
            
        }
        
        UISlider slider = this.GetComponent<UISlider>("degree_bar");
        // The bar is the fraction of the highest NEED_POINT, so 45 points against a top of 100
        // gives 0.45; the thumb is hidden at exactly 0.
        float currentValue = (float)currentActivityPoint / maxNeedPoint;
        slider.thumb.gameObject.SetActiveBetter(currentValue != 0);
        slider.value = currentValue;

    }

    private void ShowActivetyListInfo(ACTIVETY_PAGE type)
    {
        // The scroll position is reset before rebuilding so a new tab starts from the top.
        UIScrollView scroll = this.GetComponent<UIScrollView>("right_scroll_view");
        if (scroll != null)
        {
            scroll.ResetPosition();
        }
        List<ActivityDataEntry> activityDataList = GetDataListByType(type);
        UIGrid grid = this.GetComponent<UIGrid>("right_grid");        
        int count = activityDataList.Count;
        grid.MaxCount = count;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < count; ++i)
        {
            GameObject obj = childList[i].gameObject;
            ActivityDataEntry data = activityDataList[i];
            // Rows are renamed after the activity id because grid children are reused for
            // whichever entry falls at that index.
            obj.name = "item_" + data.mActivityId.ToString();
            ShowActivityInfo(obj, data);
        }
    }

    /// <summary>
    /// Keeps at most one tab highlighted, tracked in mSelectTypeButton.
    /// </summary>
    private void VisibleTypeButtonHighLight(GameObject obj)
    {
        if(mSelectTypeButton != null)
        {
            GameCommon.SetUIVisiable(mSelectTypeButton, "select_info", false);
        }       

        mSelectTypeButton = obj;
        GameCommon.SetUIVisiable(mSelectTypeButton, "select_info", true);
    }


    /// <summary>
    /// Called after the server accepts a claim. It reads AWARD_TYPE_i, AWARD_ID_i and AWARD_NUM_i
    /// for i from 1 to 9 in the record looked up by slot, skipping type 0.
    /// </summary>
    public void GetActivityPointAwardSuccess(int slot)
    {
        DataRecord record = DataCenter.mActivityPointConfig.GetRecord(slot);
        List<ResourceReward> resList = new List<ResourceReward>();
        ResourceReward resRecord = null;
        for (int i = 1; i < 10; ++i)
	    {            
            int type = (int)record["AWARD_TYPE_" + i.ToString()];
            if (type == 0)
            { 
                continue;
            }
            int id = (int)record["AWARD_ID_" + i.ToString()];
            int num = (int)record["AWARD_NUM_" + i.ToString()];
            resRecord = new ResourceReward(id, type, num);
            resList.Add(resRecord);
	    }

        GainRewardWindow gainWindow = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
        if (gainWindow != null)
        {
            // An already open reward window is closed first, so reopening it shows only the new
            // list and title.
            if (gainWindow.IsOpen())
            {
                gainWindow.Close();
            }
            gainWindow.mRewardList = resList;
            gainWindow.mTitleName = GameCommon.Translate("获得奖励");
            gainWindow.Open(true);
        }

        // Refetches server data so the claimed bit and points update, then redraws the chests and
        // the common list.
        CharacterGameData.Self.mActivityData.RefreshByRequestServerData(() => {
            ShowActivityPoint();
            ShowActivetyListInfo(ACTIVETY_PAGE.eCommon);
        });
        
    }

    // 左排活动按钮响应    
    public void ActiveTypeButton(NiceData data)
    {
        // TYPE is the page stored by Refresh; BUTTON is the clicked tab object, which becomes the
        // highlighted one.
        int type = (int)data.get("TYPE");
        GameObject btn =data.getObject("BUTTON") as GameObject;
        VisibleTypeButtonHighLight(btn);
        ShowActivetyListInfo((ACTIVETY_PAGE)type);        
    }

    //活动前往按钮响应
    public void  ActiveOkButton(NiceData data)
    {
        ActivityDataEntry activetyData = data.getObject("DATA") as ActivityDataEntry;
        if (null == activetyData)
        {
            return;
        }        
        // An mType of 101 opens CdKeyWindow instead of the normal visit path.
        if (activetyData.mType == 101)
        {
            UI.OpenWindow("CdKeyWindow");
        }
        else
        {
            // If the visit callback reports true this window closes; otherwise only the row stored
            // under UI is redrawn from the same entry.
            DailyActivity.HandleActivityVisit(activetyData.mActivityId, activetyData, (isWinOKToClose) =>
            {
                if (isWinOKToClose)
                {
                    this.Close();
                }
                else
                { 
                    GameObject uiObj = data.getObject("UI") as GameObject;
                    ShowActivityInfo(uiObj,activetyData);
                }
            });
        }
    }

    //Icon图标说明
    public void OpenActivetyTipsButton(NiceData data)
    {
        // NEED was computed in ShowActivityInfo, so icons without tips do nothing when clicked.
        bool needTips = (bool)data.get("NEED");
        if (!needTips)
        {
            return;
        }
        
        ActivityDataEntry activetyData = data.getObject("DATA") as ActivityDataEntry;
        if (null == activetyData)
        {
            return;
        }
        UICommon.OpenWindowByName("ActivityCommonWindow", activetyData.mActivityId, true);

    }

    //领取活动点奖励
    public void ActivityPointButton(NiceData data)
    {
        // Checks run in order: not enough points shows the chest's DES text, or a fallback when
        // DES is empty; an already claimed chest shows the already-rewarded error; otherwise the
        // request is sent.
        bool enough = (bool)data.get("ENOUGH");
        if (!enough)
        {
            string des = (string)data.get("DES");
            if (string.IsNullOrEmpty(des))
            {
                des = GameCommon.Translate("活跃度未达到");
            }
            UI.ShowTopMessage(des);
            return;
        }
        bool HaveGet = (bool)data.get("HAVE_GET");
        if (HaveGet)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_ALREADY_REWARD);
            return;
        }

        int slot = (int)data.get("SLOT");
        tEvent evt = Net.StartEvent("CS_RequestActivityPointAward");
        // AWARD_STEP carries the one-based SLOT, which GetActivityPointAwardSuccess later passes
        // to GetRecord.
        evt.set("AWARD_STEP", slot);
        evt.Start();
    }

    

    
}
/// <summary>
/// Sends the chest claim. On ERROR_NONE it forwards the slot to ActivetyWindow only if that window
/// is still open; any other result is shown as a top message.
/// </summary>
internal class CS_RequestActivityPointAward : NetRequest
{

    public CS_RequestActivityPointAward() : base() { }
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)((int)respEvent.get("RESULT"));
        if (result == ERROR_CODE.ERROR_NONE) {
            ActivetyWindow activityWindow = UI.GetWindow("ActivetyWindow") as ActivetyWindow;
            if (activityWindow != null && activityWindow.IsOpen()) { 
                // Reads AWARD_STEP from this request's own fields, set in ActivityPointButton, not
                // from the response.
                int slot = (int)get("AWARD_STEP");
                activityWindow.GetActivityPointAwardSuccess(slot);
            }
        }
        else { 
            UI.ShowTopMessage(result);
        }
	}
}

public class ActivityReward
{
    public int mType;
    public int mID;
}
