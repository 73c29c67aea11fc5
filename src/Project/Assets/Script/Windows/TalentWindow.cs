/*
 * Draws the player's talent pages in a horizontally scrolling grid and handles the popups and
 * server requests launched from them. Open picks a starting page, either the sub-occupation page
 * of a newly learned or unlockable talent or the static mLastPage, and Refresh redraws every page
 * through ShowAllTalentIcon. Page dots follow the page nearest the panel center. Clicking a talent
 * icon opens ShowTalentInfo, which stores the talent ID and any blocking message in the button's
 * data; TalentInfoButton reads that data to choose a level-up request, an unlock request or a top
 * message. Occupation icons open ShowOccupationTransfer, whose button sends the class-step
 * request. The static msSelf lets OnTalentUnlockStart redraw the window while it is open.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;
using DataTable;

public class TalentWindow : tWindow 
{
    /// <summary>
    /// Preview model shown in the occupation transfer popup. It is hidden before another preview
    /// replaces it, and OnClose drops the reference.
    /// </summary>
    private RoleObject mUIRole; 
    /// <summary>
    /// Page-indicator grid with one child per page. CenterCallBack resizes it to GetPageCount and
    /// marks the selected page.
    /// </summary>
    private UIGrid mDianGrid;
    /// <summary>
    /// Root of the talent info popup, cached in Open. ShowTalentInfo does nothing while this is
    /// null, which is the case before Open and after OnClose.
    /// </summary>
    private GameObject mTalentInfoWindowObj;
    /// <summary>
    /// Written by UpgradeSuccess with the upgraded talent ID and by ShowTalentInfo with
    /// int.MinValue + 1 when the info popup hides. OnClose resets it to 0.
    /// </summary>
    private int mCurID;
    /// <summary>
    /// Set in Open and cleared in OnClose, so the static OnTalentUnlockStart redraws icons only
    /// while a window instance is open.
    /// </summary>
    private static TalentWindow msSelf;
    /// <summary>
    /// Talent ID whose page Open should jump to. It is reset to 0 on each Open, and 0 means no
    /// jump.
    /// </summary>
    private int mNewTalentToLocate;
    /// <summary>
    /// 1-based page number. Scrolling updates it and OnClose leaves it unchanged, so reopening
    /// returns to the last page viewed unless a new talent or an int param overrides it.
    /// </summary>
    private static int mLastPage = 1; //静态变量，记录前次页数
    public TalentWindow()
    {
    }

    /// <summary>
    /// Binds event names to handler methods of this window by their string names. The three close
    /// events share CloseSmallWindow, which finds the popup to hide through the "PARENT_OBJ" value
    /// set on the button data.
    /// </summary>
    public override void Init()
    {
        // This event comes from the icon button on each occupation node and only opens the
        // transfer popup. The similarly named transfer-button event below sends the class-step
        // request.
        EventCenter.StaticRegister("Button_occupation_tansfer_button", new WindowEventFactory(this, "OccupationTansferButton"));
        EventCenter.StaticRegister("Button_talent_icon_button", new WindowEventFactory(this, "TalentIconButton"));

        EventCenter.StaticRegister("Button_talent_close_small_window", new WindowEventFactory(this, "CloseSmallWindow"));
        EventCenter.StaticRegister("Button_close_talent_info_window", new WindowEventFactory(this, "CloseSmallWindow"));
        EventCenter.StaticRegister("Button_close_occupation_transfer_window", new WindowEventFactory(this, "CloseSmallWindow"));

        EventCenter.StaticRegister("Button_talent_info_button", new WindowEventFactory(this, "TalentInfoButton"));
        EventCenter.StaticRegister("Button_occupation_transfer_button", new WindowEventFactory(this, "OccupationTransferButton"));
    }

    /// <summary>
    /// Order of steps: base open, rebind the close button, cache sub-objects, choose the page,
    /// Refresh, and finally open the property bar as a partner window.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);  
        CloseWinButton();
        // Set before Refresh so OnTalentUnlockStart can reach this instance while the window is
        // open.
        msSelf = this;
        mDianGrid = GetComponent<UIGrid>("dian_grid");
        mTalentInfoWindowObj = GetSub("talent_info_window");
        mNewTalentToLocate = 0;

        // A newly learned talent takes precedence over a newly unlockable one. Only the learned
        // case also opens NewTalentWindow.
        if (CharacterGameData.Self.mRoleTalentData.HaveNewLearnedTalent())
        {
            NewTalentWindow newTalentWindow = UI.GetWindow("NewTalentWindow") as NewTalentWindow;
            if (newTalentWindow != null)
            {
                // The talent ID goes through a static field because the popup is opened with a
                // null param.
                NewTalentWindow.mNewTalentId = CharacterGameData.Self.mRoleTalentData.mNewTalentId;
                newTalentWindow.Open(null);
            }
            mNewTalentToLocate = CharacterGameData.Self.mRoleTalentData.mNewTalentId;
        }
        else if (CharacterGameData.Self.mRoleTalentData.HaveNewTalentToUnlock())
        {
            mNewTalentToLocate = CharacterGameData.Self.mRoleTalentData.mNewUnlockTalentId;
        }

        //根据id 判断天赋属于什么职业，跳到该页
        if (mNewTalentToLocate > 0)
        {
            // The sub-occupation index is used directly as the 1-based page number, and it
            // overwrites the remembered page.
            mLastPage = CharacterGameData.Self.mRoleTalentData.GetSubOccupationOfTalent(mNewTalentToLocate);
        }

        // An int param overrides mLastPage inside Refresh. Any other param leaves the page choice
        // made above.
        Refresh(param);

        //属性UI
        RolePropertyWindow rolePropWindow = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (rolePropWindow != null)
        {
            rolePropWindow.SetPropertyDataList(new int[] { (int)RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT }); //职业点
            // Opened as a partner of this window; OnClose closes it again through
            // UI.ClosePartnerWindow.
            rolePropWindow.Open(true, this);
        }
    }

    private void CloseWinButton()
    {
        // The close button's handler is replaced so that closing this window opens MainWindow
        // first and then calls Close.
        UIButtonClose closeButton = GetComponent<UIButtonClose>("close_talent_window");
        if (closeButton != null)
        {
            closeButton.mCloseHandle = () =>
            {
                UI.OpenWindow("MainWindow");
                Close();
            };
        }
    }

    /// <summary>
    /// mLastPage is deliberately left untouched here. Clearing msSelf stops OnTalentUnlockStart
    /// from drawing into a closed window.
    /// </summary>
    public override void OnClose()
    {
        UI.ClosePartnerWindow("RolePropertyWindow", this);
        TalentWindow.msSelf = null;
        mUIRole = null;
        mDianGrid = null;
        mTalentInfoWindowObj = null;
        mCurID = 0;
    }

    /// <summary>
    /// Uses param as the page when it is an int, for example Refresh(3) shows page 3; otherwise it
    /// uses mLastPage. It does not write mLastPage, and it always returns true.
    /// </summary>
    public override bool Refresh(object param)
    {
        int page = mLastPage;
        if (param is int)
        {
            page = (int)param;
        }
        ShowAllTalentIcon(true, page);
        // Every full refresh also hides both popups.
        SetVisible(false, new string[]{"talent_info_window", "occupation_transfer_window"});    
        CharacterGameData.Self.mRoleTalentData.AppeaseAllTips();
        return true;
    }

    /// <summary>
    /// Each grid child is one page. Child i shows its "page_(i+1)" object, two occupation nodes and
    /// the talents from GetDataListByPage(i+1). With needReset true, the dots and the scroll
    /// position move to page; with false, the view stays where it is. This method is also called
    /// for redraws after an upgrade or an unlock.
    /// </summary>
    private void ShowAllTalentIcon(bool needReset, int page = 1)
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        int maxCount = grid.MaxCount;
        List<Transform> childTans = grid.GetChildList();
        for (int i = 0; i < maxCount; i++)
        {
            GameObject obj = childTans[i].gameObject;
            // Naming each child by its index lets CenterCallBack match the centered child to a dot
            // by comparing names.
            obj.name = i.ToString();
            // page is 1-based. For example, page 3 selects the dot of child index 2.
            if (needReset && i == page - 1)
            {
                CenterCallBack(obj);
            }
            // Hides every "page_" object under this child before showing only "page_(i+1)", so
            // child i never shows another page's layout.
            for (int j = 0; j < maxCount; j++)
            {
                GameCommon.SetUIVisiable(obj, false, "page_" + (j + 1).ToString());
            }
            GameObject pageObj;
            pageObj = GameCommon.FindObject(obj, "page_" + (i + 1).ToString());
            if (pageObj == null)
            {
                // A child without its page object gets no data, and the loop moves on to the next
                // page.
                continue;
            }
            pageObj.SetActiveBetter(true);
            // Neighbouring pages share an occupation node: page i's right node is page i+1's left
            // node. The list therefore needs MaxCount + 1 entries; with MaxCount 2 it uses entries
            // 0–1 and 1–2.
            TalentOccupationData occData1 = CharacterGameData.Self.mRoleTalentData.mTalentOccupationList[i];
            TalentOccupationData occData2 = CharacterGameData.Self.mRoleTalentData.mTalentOccupationList[i + 1];
            GameObject leftIconObj = GameCommon.FindObject(pageObj, "left_icon");
            GameObject rightIconObj = GameCommon.FindObject(pageObj, "right_icon");
            SetOccupationTransferInfo(leftIconObj, occData1);
            SetOccupationTransferInfo(rightIconObj, occData2);
            List<TalentData> dataList = CharacterGameData.Self.mRoleTalentData.GetDataListByPage(i + 1);
            // Talent slots are matched by position, so the n-th entry in the page's data list
            // fills "talent_n".
            for (int index = 0; index < dataList.Count; index++)
            {
                GameObject iconObj = GameCommon.FindObject(pageObj, "talent_" + (index + 1));
                TalentData data = dataList[index];
                if (data == null)
                {
                    // A null entry leaves its slot showing whatever was drawn there before.
                    continue;
                }
                // The "new" marker appears for talents that are learned but still at level 0 or
                // below.
                GameCommon.SetUIVisiable(iconObj, data.IsLearned() && data.mLevel <= 0, "new");
                GameCommon.SetUIVisiable(iconObj, data.IsLocked(), "lock");
                GameCommon.SetUIVisiable(iconObj, data.IsActivated(), "ring");
                GameCommon.SetUIVisiable(iconObj, data.CanUpgrade(), "add_icon");
                //已学习 并且 当前等级不为0 不等于达到最大等级是才显示
                GameCommon.SetUIVisiable(iconObj, data.IsLearned() && (data.mLevel != 0) && (!(data.mLevel == data.mMaxLevel)), "level");
                // At max level the "max" marker replaces the level label, which the line above
                // hides in that case.
                GameCommon.SetUIVisiable(iconObj, data.mLevel == data.mMaxLevel, "max");
                UISprite iconSprite = GameCommon.FindComponent<UISprite>(iconObj, "talent_icon_button");
                if (iconSprite != null)
                {
                    GameCommon.SetSprite(iconSprite.gameObject, data.mAtlas, data.mIconName, false);
                    // Inactive talents are drawn grey.
                    UICommon.SetUISpriteGrayState(iconSprite, !data.mbActive);
                }

                GameCommon.SetUIText(iconObj, "level", string.Format("Lv.{0}", data.mLevel));
                // All three line pairs are hidden first, so lines beyond the talent's condition
                // count stay hidden.
                for (int lineIndex = 0; lineIndex < 3; ++lineIndex)
                {
                    GameObject lightline = GameCommon.FindObject(iconObj, "line_active_" + (lineIndex + 1));
                    GameObject blackline = GameCommon.FindObject(iconObj, "line_" + (lineIndex + 1));
                    if (lightline != null)
                    {
                        lightline.SetActiveBetter(false);
                    }
                    if (blackline != null)
                    {
                        blackline.SetActiveBetter(false);
                    }
                } 
                for (int lineIndex = 0; lineIndex < data.mPosConditionList.Count; lineIndex++)
                {
                    bool showLight = data.mLevel >= data.mPosConditionList[lineIndex].mLevel;
                    GameCommon.SetUIVisiable(iconObj, showLight, "line_active_" + (lineIndex + 1));
                    GameCommon.SetUIVisiable(iconObj, !showLight, "line_" + (lineIndex + 1));
                }
                // TalentIconButton reads this ID to open the info popup.
                GameCommon.GetButtonData(iconObj, "talent_icon_button").set("ID", data.mID);
            }
        }

        //regist event only once
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
        if (scrollView != null)
        {
            //get panel center
            Vector3[] worldCorners = scrollView.panel.worldCorners;
            // The midpoint of the panel's bottom-left corner [0] and top-right corner [2] is the
            // point ScrollViewOnMomentumMove measures against.
            Vector3 panelCenter = (worldCorners[2] + worldCorners[0]) * 0.5f;
            scrollView.onMoving = () =>
            {
                ScrollViewOnMomentumMove(panelCenter, childTans);
            };
            // Callers passing needReset false, such as the post-upgrade refresh, keep the current
            // scroll position.
            if (needReset)
            {
                if (page == 1)
                {
                    scrollView.ResetPosition();
                }
                else
                {
                    // Page 1 uses ResetPosition. Other pages scroll to page / maxCount; with 3
                    // pages, page 2 gives about 0.67 and page 3 gives 1.0.
                    scrollView.SetDragAmount((float)page / maxCount, 0f, false);
                }
            }
        }
    }

    /// <summary>
    /// Page count is the main grid's MaxCount, falling back to 2 when the grid is not found.
    /// </summary>
    private int GetPageCount()
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        if (grid != null)
        {
            return grid.MaxCount;
        }
        return 2;
    }

    /// <summary>
    /// Lights one connector line per prerequisite talent of an occupation node and greys, locks and
    /// labels the node by its state. It also stores the occupation ID for OccupationTansferButton.
    /// </summary>
    private void SetOccupationTransferInfo(GameObject parentObj, TalentOccupationData data)
    {
        // Line i+1 is lit once prerequisite talent i reaches its required level. A prerequisite
        // with no talent data counts as not reached.
        for (int i = 0; i < data.mPreIndexList.Count; i++)
        {
            int id = data.mPreIndexList[i].mID;
            int level = data.mPreIndexList[i].mLevel;
            TalentData dataT = CharacterGameData.Self.mRoleTalentData.GetDataByID(id);
            bool haveOpen = false;
            if (dataT != null)
            {
                haveOpen = dataT.mLevel >= level;
            }
            // This SetUIVisiable overload takes the object name before the visibility flag.
            GameCommon.SetUIVisiable(parentObj, "line_" + (i + 1), !haveOpen);
            GameCommon.SetUIVisiable(parentObj, "line_active_" + (i + 1), haveOpen);
        }
        if (data.mPreIndexList.Count == 0)
        {
            for (int i = 1; i < 4; i++)
            {
                GameObject blackLine = GameCommon.FindObject(parentObj, "line_" + i);
                if (blackLine != null)
                {
                    blackLine.SetActiveBetter(!data.mbActive);
                }
                GameObject lightLine = GameCommon.FindObject(parentObj, "line_active_" + i);
                if (lightLine != null)
                {
                    lightLine.SetActiveBetter(data.mbActive);
                }
            }
        }
        // The lock shows on nodes that are active but not yet unlocked.
        GameCommon.SetUIVisiable(parentObj, data.mbActive && !data.mbUnlock, "lock");
        DataRecord occRecord = DataCenter.mOccupationTransfer.GetRecord(data.mID);
        if (occRecord != null)
        {
            GameCommon.SetUISprite(parentObj, "icon", (string)occRecord["ATLAS"], (string)occRecord["ICON"]);
            UISprite nameSprite = GameCommon.FindComponent<UISprite>(parentObj, "occupation_name");
            GameCommon.SetSprite(nameSprite.gameObject, (string)occRecord["NAME_ATLAS"], (string)occRecord["NAME_ICON"], false);
            nameSprite.MakePixelPerfect();
        }
        else
        {
            // A missing record only logs an error; the grey states and the button ID below are
            // still applied.
            LOG.logError("OccupationTransfer DataRecord is null >>>" + data.mID);
        }
        // The name sprite is fetched again outside the record branch, so grey state and
        // pixel-perfect sizing apply even when no record exists.
        UISprite nameSpriteB = GameCommon.FindComponent<UISprite>(parentObj, "occupation_name");
        nameSpriteB.MakePixelPerfect();
        UICommon.SetUISpriteGrayState(nameSpriteB, !data.mbActive);
        UICommon.SetUISpriteGrayState(parentObj, "occupation_tansfer_button", !data.mbActive);
        UICommon.SetUISpriteGrayState(parentObj, "icon", !data.mbActive);
        GameCommon.GetButtonData(parentObj, "occupation_tansfer_button").set("ID", data.mID);
    }

    /// <summary>
    /// Picks the active page child closest to the panel center by squared distance, which avoids a
    /// square root, records it as mLastPage and updates the dots. It runs on every scroll-view
    /// movement.
    /// </summary>
    private void ScrollViewOnMomentumMove(Vector3 panelCenter, List<Transform> childTrans)
    {
        float minDistance = float.MaxValue;
        GameObject centerObject = null;
        for (int i = 0, count = childTrans.Count; i < count; ++i)
        {
            Transform t = childTrans[i];
            if (!t.gameObject.activeInHierarchy)
            {
                continue;
            }
            float sqDist = Vector3.SqrMagnitude(t.position - panelCenter);
            if (sqDist < minDistance)
            {
                minDistance = sqDist;
                centerObject = t.gameObject;
                // Stored as 1-based, so child index 0 becomes page 1.
                mLastPage = i + 1;
            }
        }
        CenterCallBack(centerObject);
    }

    //centeron child callback, 从开始到结束一直在起作用
    private void CenterCallBack(GameObject obj)
    {
        // Resizing on every call keeps one dot per page even if the page count changes.
        mDianGrid.MaxCount = GetPageCount();
        List<Transform> childTans = mDianGrid.GetChildList();
        for (int i = 0; i < GetPageCount();i++)
        {
            GameObject childObj = childTans[i].gameObject;
            // The dot whose index matches the centered child's name shows "select_point", and
            // every other dot shows its plain "sprite".
            GameCommon.SetUIVisiable(childObj, "select_point", obj.name == i.ToString());
            GameCommon.SetUIVisiable(childObj, "sprite", obj.name != i.ToString());
        }    
    }

    /// <summary>
    /// Fills the transfer popup's condition text and button. The button is shown only for active,
    /// not-yet-unlocked occupations. Active ones with a task index show the task condition and an
    /// accept-task button. Inactive ones list unmet prerequisite talents.
    /// </summary>
    private void SetOccupationTransferButton(GameObject parentObj, TalentOccupationData occData)
    {
        GameObject label = GameCommon.FindObject(parentObj, "condition_text");
        label.gameObject.SetActiveBetter(!occData.mbUnlock);

        GameObject buttonObj = GameCommon.FindObject(parentObj, "occupation_transfer_button");
        buttonObj.SetActiveBetter((occData.mbActive && !occData.mbUnlock));
        // The button's local position anchors the condition label. The task text sits 40 units
        // above it, and the prerequisite text sits at the same spot.
        Vector3 labelPos = buttonObj.transform.localPosition;
        string taskName = occData.mTaskName;
        if (occData.mbActive)
        {
            if (!occData.mbUnlock && occData.mTaskIndex != 0)
            {
                label.GetComponent<UILabel>().text =  string.Format(GameCommon.Translate("转职条件: 完成转职任务【{0}】"), occData.mTaskName);
                label.transform.localPosition = new Vector3(labelPos.x, labelPos.y + 40, labelPos.z);
                GameCommon.SetAllLabelText(buttonObj, GameCommon.Translate("接受任务"));
                // The button's ID becomes the task index, which OccupationTransferButton later
                // sends.
                GameCommon.GetButtonData(buttonObj).set("ID", occData.mTaskIndex);
                // This request is sent each time the popup is drawn for such an occupation. A
                // HAD_ACCEPT_TASK result relabels the button as in progress; other results leave
                // it unchanged.
                NetRequest req = Net.StartEvent("CS_RequestUpgradeClassStep") as NetRequest;
                if (req != null)
                {
                    req.set("ID", occData.mTaskIndex);
                    req.Start((Logic.tEvent resp) =>
                    {
                        int result = (int)resp["RESULT"];
                        if (result == (int)ERROR_CODE.HAD_ACCEPT_TASK)
                        {
                            GameCommon.SetAllLabelText(buttonObj, GameCommon.Translate("进行中"));
                        }
                    });
                }
            }
        }
        else
        {
            string condition = GameCommon.Translate("转职前置条件: ");
            bool bFirst = false;
            // bFirst becomes true after the first prerequisite that has talent data, met or not.
            // From then on, each unmet entry gets the ", 或" prefix.
            foreach(TalentConditionData data in occData.mPreIndexList)
            {
                TalentData dataT = CharacterGameData.Self.mRoleTalentData.GetDataByID(data.mID);
                if (dataT == null)
                {
                    continue;
                }
                if ((dataT.mLevel < data.mLevel))
                {
                    if (bFirst)
                    {
                        condition += string.Format(GameCommon.Translate(", 或 {0}LV.{1}"), dataT.mName, data.mLevel);
                    }
                    else
                    {
                        condition += string.Format("{0}LV.{1}", dataT.mName, data.mLevel);
                    }
                 }
                 bFirst = true;
            }
            // With no prerequisites, the label keeps whatever text it already had.
            if (occData.mPreIndexList.Count != 0)
            {
                label.GetComponent<UILabel>().text = condition;
                label.transform.localPosition = labelPos;
            }
        }
    }

    /// <summary>
    /// Fills the popup's skill grid from the occupation record. When a "new_skill_info" object
    /// exists, that object is hidden and nothing else is drawn.
    /// </summary>
    private void ShowNewSkillInfo(GameObject parentObj, DataRecord transferRecord)
    {
        GameObject infoObj = GameCommon.FindObject(parentObj, "new_skill_info");
        if (infoObj != null)
        {
            infoObj.SetActiveBetter(false);
            return;
        }
        List<int> skillList = new List<int>();
        // Reads only the "SKILL_1" and "SKILL_2" columns and skips zero IDs, so the grid ends up
        // with 0 to 2 entries.
        for (int i = 1 ; i < 3; i++)
        {
            if (transferRecord != null)
            {
                int skill = (int)transferRecord["SKILL_" + i];
                if (skill != 0)
                {
                    skillList.Add(skill);
                }
            }
        }
        UIGrid grid = GameCommon.FindComponent<UIGrid>(parentObj, "skill_grid");
        // The grid is sized to the number of non-zero skills so no empty slots remain.
        grid.MaxCount = skillList.Count;
        List<Transform> childTans = grid.GetChildList();
        for (int i = 0; i < skillList.Count; i++)
        {
            GameObject child = childTans[i].gameObject;
            int skillId = skillList[i];
            DataRecord skillRecord = DataCenter.mSkillConfigTable.GetRecord(skillId);
            if (skillRecord != null)
            {
                GameCommon.SetUISprite(child, "icon", (string)skillRecord["SKILL_ATLAS_NAME"], (string)skillRecord["SKILL_SPRITE_NAME"]);
                GameCommon.SetUIText(child, "skill_name", (string)skillRecord["NAME"]);
            }
            else
            {
                LOG.logError("SkillConfigTable DataRecord is null >>> " + skillId);
            }
        }
        
    }

    /// <summary>
    /// Shows the transfer popup for one occupation: name sprite, preview model, base stats, new
    /// skills, success marker and button. The popup opens before the data checks, so a missing
    /// record leaves it showing earlier content.
    /// </summary>
    private void ShowOccupationTransfer(int id)
    {        
        GameObject parentObj = GetSub("occupation_transfer_window");
        parentObj.SetActiveBetter(true);
        PlayTweenScaleAnim("occupation_transfer_window", true);
        TalentOccupationData occData = CharacterGameData.Self.mRoleTalentData.GetOccupationTransferDataByID(id);
        if (occData == null)
        {
            LOG.logError("TalentOccupationData is null >>>" + id);
            return;
        }        
        DataRecord occRecord = DataCenter.mOccupationTransfer.GetRecord(occData.mID);
        if (occRecord == null)
        {
            LOG.logError("OccupationTransfer DataRecord is null >>> " + occData.mID);
            return;
        }
        UISprite nameSprite = GameCommon.FindComponent<UISprite>(parentObj, "name_icon");
        if (nameSprite != null)
        {
            GameCommon.SetSprite(nameSprite.gameObject, (string)occRecord["NAME_ATLAS"], (string)occRecord["NAME_ICON"], false);
            nameSprite.MakePixelPerfect();
        }
        //玩家本身
        int uiRoleId = -530 - occData.mLevel;
        if (mUIRole != null)
        {
            mUIRole.SetVisible(false);
        }
        mUIRole = ObjectManager.Self.GetObject(uiRoleId) as RoleObject;
        if (mUIRole == null)
        {
            GameObject rolePoint = GameCommon.FindObject(parentObj, "role_point");
            UIPanel roleUIPanel = NGUITools.FindInParents<UIPanel>(rolePoint);
            // A new model is placed under "role_point" with a sorting order one above its panel so
            // it draws over that panel, then scaled by 120.
            mUIRole = UICommon.CreatUIRoleObject(occData.mID, uiRoleId, Character.Self, rolePoint, roleUIPanel.sortingOrder + 1);
            mUIRole.mMainObject.transform.localScale = Vector3.one * 120f;
        }
        else
        {
            mUIRole.SetVisible(true);
        }
        
        DataRecord charRecord = DataCenter.mCharBase.GetRecord(occData.mID);
        if (charRecord != null)
        {
            List<string> titleList = new List<string>(){GameCommon.Translate("攻击"), GameCommon.Translate("防御"), GameCommon.Translate("生命")};
            // The three columns line up index by index with the three translated titles above.
            List<int> numList = new List<int>(){(int)charRecord["ATT"], (int)charRecord["DEF"], (int)charRecord["MAX_HP"]};
            UIGrid grid = GameCommon.FindComponent<UIGrid>(parentObj, "attr_grid");
            grid.MaxCount = titleList.Count;
            List<Transform> childTans = grid.GetChildList();
            for (int i = 0; i < titleList.Count; i++)
            {
                GameObject child = childTans[i].gameObject;
                GameCommon.SetUIText(child, "attr_name", titleList[i]);
                // Non-negative values get a "+" prefix, so 50 is shown as "+50".
                GameCommon.SetUIText(child, "attr_num", (numList[i] >= 0 ? "+" : "-" ) + numList[i] );
            }
        }
        else
        {
            LOG.logError("CharBase DataRecord is null >>> " + occData.mID);
        }
        ShowNewSkillInfo(parentObj, occRecord);
        GameCommon.SetUIVisiable(parentObj, occData.mbUnlock, "transfer_success_info");
        SetOccupationTransferButton(parentObj, occData);
        // Both close buttons carry the popup object so CloseSmallWindow knows which popup to hide.
        GameCommon.GetButtonData(parentObj, "talent_close_small_window").set("PARENT_OBJ", parentObj);
        GameCommon.GetButtonData(parentObj, "close_occupation_transfer_window").set("PARENT_OBJ", parentObj);
    }


    /// <summary>
    /// Shows, or hides when visible is false, the talent info popup and fills it for talent id. It
    /// always re-enables the info button that TalentInfoButton disables while a request is pending.
    /// It stores a blocking message in the button's data; TalentInfoButton refuses an upgrade while
    /// that message is not empty.
    /// </summary>
    private void ShowTalentInfo(int id, bool needTween, bool visible)
    {
        if (mTalentInfoWindowObj == null)
        {
            return;
        }
        GameObject buttonObj = GameCommon.FindObject(mTalentInfoWindowObj, "talent_info_button");
        UIButtonEvent buttonEvent = buttonObj.GetComponent<UIButtonEvent>();
        if (buttonEvent != null)
        {
            buttonEvent.enabled = true;
        }
        if (visible)
        {
            mTalentInfoWindowObj.SetActiveBetter(visible);
            if (needTween)
            {
                PlayTweenScaleAnim("talent_info_window", true);
            }
        }
        else if(mTalentInfoWindowObj.activeInHierarchy)
        {
            // A value no talent ID takes marks that no talent is selected once the popup hides.
            mCurID = int.MinValue + 1;
            PlayTweenScaleAnim("talent_info_window", false, null, delegate()
            {
                mTalentInfoWindowObj.SetActiveBetter(false);
            });
        }
        if (!visible)
        {
            // Hiding stops here, so id is ignored when visible is false.
            return;
        }
        TalentData data = CharacterGameData.Self.mRoleTalentData.GetDataByID(id);
        if (data == null)
        {
            LOG.logError("TalentData is null >>>" + id);
            return;
        }
        
        bool maxLevel = data.mLevel == data.mMaxLevel;
        // True for unlocked talents that are above level 0 and below max. For example, level 2 of
        // 5 shows the current description for level 2 and the next one for level 3, instead of a
        // single description.
        bool havePreviewLevel = data.mbUnlock && !maxLevel && data.mLevel != 0;
        
        GameCommon.SetUISprite(mTalentInfoWindowObj, "icon", data.mAtlas, data.mIconName);
        UILabel nameLabel = GameCommon.FindComponent<UILabel>(mTalentInfoWindowObj, "name");
        nameLabel.text = data.mName;
        UILabel levelLabel = GameCommon.FindComponent<UILabel>(mTalentInfoWindowObj, "level");
        levelLabel.text = string.Format("Lv.{0}", data.mLevel);
        Vector3 lpos = levelLabel.transform.localPosition;
        // The level label is placed 20 units to the right of the name's width so it follows names
        // of any length.
        levelLabel.transform.localPosition = new Vector3(nameLabel.width + 20, lpos.y, 0);
        GameCommon.SetUIText(mTalentInfoWindowObj, "max_des", string.Format(GameCommon.Translate("(最高等级Lv.{0})"),data.mMaxLevel));
        string blueColorStr = GameCommon.GetStrColorByRGB(225, 200, 240);
        UILabel describeLabel = GameCommon.FindComponent<UILabel>(mTalentInfoWindowObj, "describle");
        describeLabel.gameObject.SetActiveBetter(!havePreviewLevel);
        if (!havePreviewLevel)
        {
            // A level-0 talent shows its level-1 description.
            describeLabel.text = blueColorStr + data.GetDescribleByLevel(data.mLevel == 0 ? 1 : data.mLevel);
        }
        UILabel nextDescribeLabel = GameCommon.FindComponent<UILabel>(mTalentInfoWindowObj, "next_describle");
        nextDescribeLabel.gameObject.SetActiveBetter(havePreviewLevel);
        UILabel currentDescribeLabel = GameCommon.FindComponent<UILabel>(mTalentInfoWindowObj, "current_describle");
        currentDescribeLabel.gameObject.SetActiveBetter(havePreviewLevel);
        if (havePreviewLevel)
        {
            currentDescribeLabel.text = blueColorStr + data.GetDescribleByLevel(data.mLevel == 0 ? 1 : data.mLevel);
        }
        GameCommon.SetUIVisiable(mTalentInfoWindowObj, maxLevel, "max_info");
        GameCommon.SetUIVisiable(mTalentInfoWindowObj, data.mbActive && !data.mbUnlock, "unlock_task");
        GameCommon.SetUIVisiable(mTalentInfoWindowObj, data.mbUnlock && data.mLevel != 0, "level");
        // Cost is shown for inactive talents and for unlocked talents below max.
        GameCommon.SetUIVisiable(mTalentInfoWindowObj, (!data.mbActive) || (data.mbUnlock && !maxLevel), "cost_icon", "cost_label");
        string upgradeStr = GameCommon.Translate("升级");
        string message = string.Empty;
        int spaceX = 10;
        if (data.mbActive)
        {
            if (data.mbUnlock)
            {
                if (maxLevel)
                {
                    upgradeStr = GameCommon.Translate("确定");
                    GameCommon.SetUIText(mTalentInfoWindowObj, "max_info", GameCommon.Translate("已达到最大等级"));
                }
                else
                {
                    // A character-level shortfall is reported before any talent-point shortfall.
                    if (!data.IsEnoughLevel())
                    {
                        message = GameCommon.Translate("需要主角达到Lv.") + data.GetNeedCharacterLevel();
                    }
                    string redColorStr = GameCommon.GetStrColorByRGB(80, 205, 255);
                    nextDescribeLabel.text = redColorStr + data.GetDescribleByLevel(data.mLevel + 1);
                    string costMessage = ShowCostInfo(mTalentInfoWindowObj, data);
                    if (string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(costMessage))
                    {
                        message = costMessage;
                    }
                }
            }
            else
            {
                // Active but locked talents turn the button into the unlock-task button. Its label
                // spacing is set to 0, and it costs no points.
                upgradeStr = data.mbIsUnlocking ? GameCommon.Translate("进行中") : GameCommon.Translate("领取任务");
                spaceX = 0;
                GameCommon.SetUIText(mTalentInfoWindowObj, "unlock_task", GameCommon.Translate("完成任务: ") + data.mUnlockTaskName);
            }
        }
        else
        {
            message = GameCommon.Translate("需要");
            // Prerequisites are listed only once the character level is enough; otherwise the
            // message names the needed character level.
            if (data.IsEnoughLevel())
            {
                bool bEnoughLevel = true;
                bool bFirst = false;
                foreach (TalentConditionData conditionData in data.mPreConditionList)
                {
                    TalentData dataTemp = CharacterGameData.Self.mRoleTalentData.GetDataByID(conditionData.mID);
                    if (dataTemp == null)
                    {
                        continue;
                    }
                    if (dataTemp.mLevel < conditionData.mLevel)
                    {
                        if (bFirst)
                        {
                            message += string.Format(GameCommon.Translate(", 或 {0}LV.{1}"), dataTemp.mName, conditionData.mLevel);
                        }
                        else
                        {
                            message += string.Format("{0}LV.{1}", dataTemp.mName, conditionData.mLevel);
                        }
                        bEnoughLevel = false;
                    }
                    bFirst = true;
                }
                // Cuts the message at its last comma when that comma is past position 0. For
                // example, "需要A LV.3, 或 B LV.2" becomes "需要A LV.3".
                if (!bEnoughLevel)
                {
                    int index = message.LastIndexOf(',');
                    if (index > 0)
                    {
                        message = message.Substring(0, index);
                    }
                }
            }
            else
            {
                message += GameCommon.Translate("主角达到Lv.") + data.GetNeedCharacterLevel();
            }
            // The cost message fills in only when no level or prerequisite message was set.
            string costMessage = ShowCostInfo(mTalentInfoWindowObj, data);
            if (string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(costMessage))
            {
                message = costMessage;
            }
        }
        GameCommon.SetUIVisiable(mTalentInfoWindowObj, "condition", !string.IsNullOrEmpty(message));
        if (!string.IsNullOrEmpty(message))
        {
            GameCommon.SetUIText(mTalentInfoWindowObj, "condition", message);
        }
        bool bEnoughTalentPoint = CharacterGameData.Self.mRoleBaseData.mTalentPoint >= data.GetNeedTalentPointForUpgrade();
        // Locked active talents count as actionable regardless of points, since their button only
        // claims a task. This flag sets only the outline colour, green or grey.
        bool bCanUpgrade = (data.mbActive && (bEnoughTalentPoint || !data.mbUnlock));
        UILabel[] buttonLabels = buttonObj.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel buttonLabel in buttonLabels)
        {
            buttonLabel.spacingX = spaceX;
            buttonLabel.text = upgradeStr;
        }
        eButtonLabelOutlineColor color = bCanUpgrade ? eButtonLabelOutlineColor.eGreen : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(buttonObj, color);
        GameCommon.GetButtonData(buttonObj).set("ID", data.mID);
        // A non-empty message makes TalentInfoButton show it instead of sending a level-up
        // request.
        GameCommon.GetButtonData(buttonObj).set("MESSAGE", message);
        GameCommon.GetButtonData(mTalentInfoWindowObj, "close_talent_info_window").set("PARENT_OBJ", mTalentInfoWindowObj);
        GameCommon.GetButtonData(mTalentInfoWindowObj, "talent_close_small_window").set("PARENT_OBJ", mTalentInfoWindowObj);
    }

    /// <summary>
    /// Sets the cost icon and a label coloured orange when affordable and red when not. It returns
    /// an empty string when the player has enough talent points, or a shortage message otherwise.
    /// </summary>
    private string ShowCostInfo(GameObject parentObj, TalentData data)
    {
        UICommon.SetResSprite(parentObj, "cost_icon", RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT);
        int cost = data.GetNeedTalentPointForUpgrade();
        bool bEnough = (CharacterGameData.Self.mRoleBaseData.mTalentPoint >= cost);
        string colorStr = (bEnough ? "[ffaf32]" : "[ff0000]");
        GameCommon.SetUIText(parentObj, "cost_label", colorStr + GameCommon.Translate("声望 x") + cost);
        return bEnough ? string.Empty : GameCommon.Translate("声望不足,公会副本可以获得");
    }

    /// <summary>
    /// Applies the upgrade to the talent data even when the window is closed. Only while the window
    /// is open does it show a top message, hide the info popup and redraw the icons without moving
    /// the scroll view.
    /// </summary>
    public void UpgradeSuccess(object obj)
    {
        Logic.tEvent res = obj as Logic.tEvent;
        mCurID = (int)res.get("ID");
        TalentData data = CharacterGameData.Self.mRoleTalentData.GetDataByID(mCurID);
        if (data != null)
        {
            CharacterGameData.Self.mRoleTalentData.TalentDataUpgradeSuccess(data);
        }
        if (!IsOpen())
        {
            return;
        }
        if (data != null)
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("天赋【{0}】升级到{1}级"), data.mName, data.mLevel));
        }
        ShowTalentInfo(0, false, false);
        UpgradeSuccessRefreshUI();
    }

    //这个界面打开的时候会删除新天赋和解锁天赋消息，有时会需要重设，这样就需要重接口刷新
    public void UpgradeSuccessRefreshUI()
    {
        ShowAllTalentIcon(false);
        CharacterGameData.Self.mRoleTalentData.AppeaseAllTips();
    }

    public void OccupationTansferButton(NiceData data)
    {
        int id = (int)data.get("ID");
        ShowOccupationTransfer(id);
    }

    public void TalentIconButton(NiceData data)
    {
        int id = (int)data.get("ID");
        // Opens the info popup with its scale tween.
        ShowTalentInfo(id, true, true);
    }

    public void CloseSmallWindow(NiceData data)
    {
        // The popup is found by its own name for the tween and deactivated only after the tween
        // ends.
        GameObject parentObj = data.getObject("PARENT_OBJ") as GameObject;
        PlayTweenScaleAnim(parentObj.name, false, null, delegate()
        {
            parentObj.SetActiveBetter(false);
        });
    }

    //天赋解锁开始请求回来做p
    public static void OnTalentUnlockStart(int talentId)
    {
        TalentData data = CharacterGameData.Self.mRoleTalentData.GetDataByID(talentId);
        if (data == null)
        {
            return;
        }
        if (!data.mbIsUnlocking)
        {
            data.mbIsUnlocking = true;
            CharacterGameData.Self.mRoleTalentData.TalentDataUpgradeSuccess(data);
            if (msSelf != null)
            {
                msSelf.ShowAllTalentIcon(false);
            }
        }
    }

    /// <summary>
    /// The button is disabled at once so repeated clicks do not send duplicate requests. Each
    /// refusal or failed response re-enables it, and ShowTalentInfo re-enables it when the popup is
    /// redrawn. Inactive or unlocked talents go to level-up, active locked ones to unlock, and
    /// already-unlocking ones get a message.
    /// </summary>
    public void TalentInfoButton(NiceData data)
    {
        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
        buttonObj.GetComponent<UIButtonEvent>().enabled = false;
        int id = (int)data.get("ID");
        TalentData talentData = CharacterGameData.Self.mRoleTalentData.GetDataByID(id);
        if (talentData == null)
        {
            return;
        }
        // Inactive talents take this path too; the message stored by ShowTalentInfo decides
        // whether a request is sent.
        if(!talentData.mbActive || talentData.mbUnlock)
        {
            bool bCanUpgrade = true;
            string upgradeStr = string.Empty;
            if (talentData.mLevel == talentData.mMaxLevel)
            {
                // At max level the popup is hidden and a max-level message is shown instead of a
                // request.
                ShowTalentInfo(talentData.mID, false, false);
                bCanUpgrade = false;
                upgradeStr = GameCommon.Translate("已达到最大等级");
            }
            else
            {
                upgradeStr = (string)data.get("MESSAGE"); ;
                if (!string.IsNullOrEmpty(upgradeStr))
                {
                    bCanUpgrade = false;
                }
            }
            if (bCanUpgrade)
            {
                NetRequest req = Net.StartEvent("CS_RequestGeniusLevelUp") as NetRequest;
                if (req != null)
                {
                    req.set("ID", talentData.mID);
                    req.Start((Logic.tEvent resp) =>
                    {
                        // The talent ID is copied onto the response because UpgradeSuccess reads
                        // it from there.
                        resp.set("ID", talentData.mID);
                        int result = (int)resp["RESULT"];
                        if (result == (int)ERROR_CODE.SUCCESS)
                        {
                            UpgradeSuccess(resp);
                        }
                        else
                        {
                            UI.ShowTopMessage((ERROR_CODE)result);
                            buttonObj.GetComponent<UIButtonEvent>().enabled = true;
                        }
                    });
                }
            }
            else
            {
                UI.ShowTopMessage(upgradeStr);
                buttonObj.GetComponent<UIButtonEvent>().enabled = true;
            }
        }
        else if(!talentData.mbIsUnlocking)
        {
            NetRequest req = Net.StartEvent("CS_RequestGeniusUnlock") as NetRequest;
            if (req != null)
            {
                req.set("GENIUS_ID", talentData.mID);
                req.Start((Logic.tEvent resp) =>
                {
                    resp.set("ID", talentData.mID);
                    int result = (int)resp["RESULT"];

                    // On success this window closes, MainWindow opens, and the Lua TaskWindow
                    // receives the new task ID with type "TalentTask" before "GetTaskBtn" runs.
                    if (result == (int)ERROR_CODE.SUCCESS)
                    {
                        Close();
                        UI.OpenWindow("MainWindow");
                        int taskId = (int)resp["TASK_ID"];

                        LuaWindow taskWindow = UI.GetWindow("TaskWindow") as LuaWindow;
                        taskWindow.set("TASK_ID", taskId);
                        taskWindow.set("TASK_TYPE", "TalentTask");
                        taskWindow.RunLuaFun("GetTaskBtn", taskWindow);
                    }
                    else
                    {
                        UI.ShowTopMessage((ERROR_CODE)result);
                        buttonObj.GetComponent<UIButtonEvent>().enabled = true;
                    }
                });
            } 
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("任务已领取"));
            buttonObj.GetComponent<UIButtonEvent>().enabled = true;
        }
    }

    /// <summary>
    /// Sends the class-step request with the task index stored on the button by
    /// SetOccupationTransferButton. On success it refreshes the acceptable-task table, passes the
    /// task to the Lua TaskWindow with type "TransferTask", then closes and opens MainWindow.
    /// Failures show the error code, and the popup stays open.
    /// </summary>
    public void OccupationTransferButton(NiceData data)
    {
        int id = (int)data.get("ID");
        NetRequest req = Net.StartEvent("CS_RequestUpgradeClassStep") as NetRequest;
        if (req != null)
        {
            req.set("ID", id);
            req.Start((Logic.tEvent resp) =>
            {
                int result = (int)resp["RESULT"];

                if (result == (int)ERROR_CODE.SUCCESS)
                {
                    Logic.tEvent taskReq = Net.Start("CS_RequestCanAcceptTaskTable");
                    // The task-table request is started without waiting for its reply, before the
                    // task window is set up.
                    taskReq.Start();
                    int taskId = (int)resp["TASK_ID"];
                    
                    LuaWindow taskWindow = UI.GetWindow("TaskWindow") as LuaWindow;
                    taskWindow.set("TASK_ID", taskId);
                    taskWindow.set("TASK_TYPE", "TransferTask");
                    taskWindow.RunLuaFun("GetTaskBtn", taskWindow);

                    Close();
                    UI.OpenWindow("MainWindow");
                }
                else
                {
                    UI.ShowTopMessage((ERROR_CODE)result);
                }
            });
        }
    }

}
