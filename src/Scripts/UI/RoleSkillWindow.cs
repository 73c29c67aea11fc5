/*
 * Drives the character skill window: it builds the list of the player's occupation skills and
 * shows them in a centred, scrollable grid. The selected skill fills a right-hand panel with
 * either an upgrade page or a seal/evolve page, and button clicks send level-up or evolve requests
 * to the server. ProcessSkillUpgrade and ProcessSkillEvolve refresh the panel afterwards. A
 * separate setup mode allows dragging skills into four slots, with the arrangement synced to the
 * server on confirm or on close. A hidden copy of the player's role is built in a fake scene so
 * that the selected skill can be cast as a preview, with the main camera moved away while the
 * window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Logic;

/// <summary>
/// Uses a single shared instance exposed through Self. Nearly all state is reset in OnOpen and
/// OnClose, so an open window always starts on a fresh selection and slot layout.
/// </summary>
public class RoleSkillWindow : tWindow
{
    /// <summary>
    /// Set while the slot arrangement differs from what was loaded. It is cleared here in
    /// InitSkillSetupSlot, OnClose and SureSetupButton, and the close button asks whether to save
    /// while it is true.
    /// </summary>
    public bool mHaveChangedSetup = false;

    /// <summary>
    /// 上边的状态部分
    /// </summary>
    List<SingleSkillDatas> mCurSkillList = new List<SingleSkillDatas>();

    /// <summary>
    /// Chooses which right-hand page UpdateSkillRightInfo draws. It can be preset through the
    /// SKILL_PAGE window value in OnOpen.
    /// </summary>
    eSkillWindowPage meCurPage = eSkillWindowPage.eUpgrate;

    /// <summary>
    /// 配置部分
    /// </summary>
    DragSkillSlots[] mSetupSlotUI;
    /// <summary>
    /// Skill ID per setup slot, index 0 to 3 for slots 1 to 4, with -1 meaning empty. It is
    /// allocated in OnOpen, nulled in OnClose, and sent to the server by SyncSkillSetToServer.
    /// </summary>
    public int[] mSetupSlots;

    /// <summary>
    /// The skill whose details the right panel shows. It may be null when the list is empty, in
    /// which case OnClickSkillItem does nothing.
    /// </summary>
    SingleSkillDatas mCurSelectedSkill;
    /// <summary>
    /// Index into mCurSkillList, not a setup slot. It is compared against the GRIDITEM value stored
    /// on each grid button.
    /// </summary>
    int mCurSelectedSlot = 0;
    
    // 是否可拖拽技能
    bool mIconCanDrag = false;

    /// <summary>
    /// webplayer上可以去掉
    /// </summary>
    public RoleObject mUIRole;
    /// <summary>
    /// Root of the fake scene that holds the preview role. It is created once and kept across
    /// openings, with only its active state toggled by ShowFakeUI.
    /// </summary>
    GameObject mFakeUI;

    /// <summary>
    /// 创建的Skill
    /// </summary>
    Skill mSkill;
    /// <summary>
    /// Arms the preview cast. OnClickSkillItem casts once and clears it, so a refresh only replays
    /// the skill after an open, a scroll drag or a click on a different icon.
    /// </summary>
    bool mbDoSkill = true;

    // 进化选择显示的按钮
    GameObject mEvolveSelectButtonObj = null;
    /// <summary>
    /// When true, ShowEvolveInfo highlights the seal just unlocked instead of the next one to
    /// unlock. It is set after a successful evolve and cleared when the user changes page or skill.
    /// </summary>
    bool mbShowJustEvolveInfo = false;
    /// <summary>
    /// Requests a one-time recentering in InitCurSelectSlot on the next UpdateUI.
    /// </summary>
    bool mbSkillGridCenter = false;

    /// <summary>
    /// Replaced by the registered instance in Init, so callers reach the live window through Self.
    /// </summary>
    public static RoleSkillWindow Self = new RoleSkillWindow();

    /// <summary>
    /// Registers the five network request types and maps each button event name to the handler
    /// method of the same string name. Renaming a handler therefore requires changing the string
    /// here.
    /// </summary>
    public override void Init()
    {
        Net.Register("CS_RequestMountSkill", new Logic.DefineFactory<CS_RequestMountSkill>(0, true));
        Net.Register("CS_RequestSkillLevelUp", new Logic.DefineFactory<CS_RequestSkillLevelUp>(0, true));
        Net.Register("CS_RequestSkillIntensify", new Logic.DefineFactory<CS_RequestSkillIntensify>(0, true));
        Net.Register("CS_RequestSkillReset", new Logic.DefineFactory<CS_RequestSkillReset>(0, true));
        Net.Register("CS_RequestSkillList", new Logic.DefineFactory<CS_RequestSkillList>(0, true));

        EventCenter.StaticRegister("Button_skill_upgrade_toggle_button", new WindowEventFactory(this, "SkillUpgradeToggleButton"));
        EventCenter.StaticRegister("Button_skill_evolve_toggle_button", new WindowEventFactory(this, "SkillEvolveToggleButton"));
        EventCenter.StaticRegister("Button_skill_upgrade_button", new WindowEventFactory(this, "SkillUpgradeButton"));
        EventCenter.StaticRegister("Button_skill_evolve_button", new WindowEventFactory(this, "SkillEvolveButton"));
        EventCenter.StaticRegister("Button_select_skill_evolve_button", new WindowEventFactory(this, "SelectSkillEvolveButton"));
        EventCenter.StaticRegister("Button_select_skill_button", new WindowEventFactory(this, "SelectSkillItem"));
        EventCenter.StaticRegister("Button_setup_button_sure", new WindowEventFactory(this, "SureSetupButton"));
        EventCenter.StaticRegister("Button_setup_button_cancle", new WindowEventFactory(this, "CancleSetupButton"));

        EventCenter.StaticRegister("Button_setup_button", new WindowEventFactory(this, "SetUpButton"));
        EventCenter.StaticRegister("Button_reset_skill_button", new WindowEventFactory(this, "ResetButton"));

        Self = this;
    }

    /// <summary>
    /// Resets per-open state and runs setup in a fixed order. The property partner window opens
    /// first, and the slot arrays are allocated before InitSkillSetupSlot fills them. The role
    /// object is created before UpdateUI, because UpdateUI may immediately cast the preview skill
    /// through mUIRole.
    /// </summary>
    public override void OnOpen()
    {
        MainWindow.msbShowLearnNewSkill = false;

        CloseWinButton();

        OpenPropertyWin();

        NotifyWindowCheckToRemoveScreen(true);

        mSetupSlotUI = new DragSkillSlots[4];

        mSetupSlots = new int[4];

        mCurSelectedSkill = null;
        meCurPage = eSkillWindowPage.eUpgrate;

        // 获取是否是定位消息过来
        int lPage = 0;
        // A positive SKILL_PAGE value selects the starting page, and it is written back to 0 so a
        // later plain open starts on the upgrade page.
        if (get("SKILL_PAGE", out lPage))
        {
            if (lPage != 0)
                meCurPage = (eSkillWindowPage)lPage;

            set("SKILL_PAGE", 0);
        }

        mbDoSkill = true;
        mbSkillGridCenter = true;

        SetToggleButtonLabel();

        InitSkillSetupSlot();

        ShowUpgradePanel(true);

        ShowSetUpInfo(false);

        ShowFakeUI(false);

        CreatRoleObject();

        UpdateUI();
    }

    /// <summary>
    /// 调用通知栏的屏蔽方法
    /// </summary>
    /// <param name="bRemove"></param>
    void NotifyWindowCheckToRemoveScreen(bool bRemove)
    {
        // Receives true from OnOpen and false from OnClose, so the notify window's screen check is
        // switched for exactly the time this window is open.
        NotifyWindow lNotifyWindow = UI.GetWindow("NotifyWindow") as NotifyWindow;
        if (lNotifyWindow != null)
            lNotifyWindow.CheckToRemoveScreen(bRemove);
    }

    /// <summary>
    /// 初始化当前选中的技能 放到中间
    /// </summary>
    private void InitCurSelectSlot()
    {
        // Runs only once per request, because it clears mbSkillGridCenter. Only skills whose learn
        // level is not above the character's level are counted.
        if (mbSkillGridCenter && mCurSkillList != null)
        {
            mbSkillGridCenter = false;

            // 获取除职业和祖技外的有界面的数量
            int lSlot = 0;
            // Null entries are skipped, and so is every entry when Character.Self is missing,
            // which leaves the count at 0 and the slot at 0.
            foreach (SingleSkillDatas lData in mCurSkillList)
            {
                if (lData == null || Character.Self == null)
                    continue;

                if (lData.mLearnLevel > Character.Self.mLevel)
                    continue;

                ++lSlot;
            }

            // 所有技能始终放到中心为位置
            if (((int)lSlot & 1) == 0)
                mCurSelectedSlot = (int)(lSlot * 0.5f);
            else
                mCurSelectedSlot = (int)((lSlot - 1) * 0.5f);

            // Both branches give the lower middle index. For example, 5 counted skills give
            // (5-1)*0.5 = 2 and 4 give 4*0.5 = 2. A SLOT value of 0 or more passed in through the
            // window data overrides this and is then reset to -1.
            int lCurSlot = 0;
            // 获取是否是定位消息过来
            if (get("SLOT", out lCurSlot))
            {
                if (lCurSlot >= 0)
                {
                    mCurSelectedSlot = lCurSlot;
                }

                set("SLOT", -1);
            }
            
        }
    }

    /// <summary>
    /// Replaces the close button's handler. With unsaved slot changes the user is asked whether to
    /// save first. In both paths the window closes and MainWindow opens, and the save request goes
    /// out only on confirm.
    /// </summary>
    void CloseWinButton()
    {
        UIButtonClose lClose = GetComponent<UIButtonClose>("close_skill_window_button");
        if (lClose != null)
        {
            lClose.mCloseHandle = () =>
                {
                    if (mHaveChangedSetup)
                    {
                        UI.OpenMessageWindow(GameCommon.Translate("技能设置已修改，是否保存？"),
                            GameCommon.Translate("保存"),
                            GameCommon.Translate("不用"),
                            (bool isOK) =>
                            {
                                //保存配置
                                if (isOK)
                                    SyncSkillSetToServer();

                                Close();
                                UI.OpenWindow("MainWindow");
                            });
                    }
                    else
                    {
                        Close();
                        UI.OpenWindow("MainWindow");
                    }
                };
        }
    }

    /// <summary>
    /// Releases the preview skill and restores the main camera through ShowFakeUI(true). It then
    /// clears selection and mode flags, scrolls the grid back and closes the partner property
    /// window opened in OnOpen.
    /// </summary>
    public override void OnClose()
    {
        mSetupSlotUI = null;
        mSetupSlots = null;

        if (mSkill != null)
        {
            mSkill.Finish();
            mSkill = null;
        }

        ShowFakeUI(true);

        mCurSkillList.Clear();

        mHaveChangedSetup = false;

        mCurSelectedSkill = null;
        mCurSelectedSlot = 0;

        mIconCanDrag = false;

        mbDoSkill = false;

        mEvolveSelectButtonObj = null;
        mbShowJustEvolveInfo = false;

        mbSkillGridCenter = false;

        UIGrid lGrid = GetComponent<UIGrid>("bottom_content_up_grid");
        // The grid's scroll view is reset, so the next open does not start at the old scroll
        // offset.
        UIScrollView lScroll = NGUITools.FindInParents<UIScrollView>(lGrid.gameObject);
        if (lScroll != null)
            lScroll.ResetPosition();

        UI.ClosePartnerWindow("RolePropertyWindow", this);

        NotifyWindowCheckToRemoveScreen(false);
    }

    /// <summary>
    /// The evolve toggle button gets its own outline colours for its lit and normal labels unless
    /// it is greyed. Every other button, and the grey state, uses the base colouring.
    /// </summary>
    public override void OpenFuncSetButtonInfo(GameObject buttonObj, eButtonLabelOutlineColor type)
    {
        if (buttonObj.name == "skill_evolve_toggle_button" && type != eButtonLabelOutlineColor.eGray)
        {
            GameObject lObj = GameCommon.FindObject(buttonObj, "light_sprite");
            UILabel lLabel = lObj.GetComponentInChildren<UILabel>();
            lLabel.effectColor = new Color(125f / 255f, 70f / 255f, 180f / 255f);

            lObj = GameCommon.FindObject(buttonObj, "common_sprite");
            lLabel = lObj.GetComponentInChildren<UILabel>();
            lLabel.effectColor = new Color(130f / 255f, 115f / 255f, 190f / 255f);
        }
        else
            base.OpenFuncSetButtonInfo(buttonObj, type);
    }
    #region 上边方法
    /// <summary>
    /// Opens RolePropertyWindow as a partner of this window with the property list { 2 }. OnClose
    /// closes it again through UI.ClosePartnerWindow.
    /// </summary>
    private void OpenPropertyWin()
    {

        RolePropertyWindow lWindow = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (lWindow != null)
        {
            lWindow.SetPropertyDataList(new int[] { 2 });
            lWindow.Open(true, this);
        }
    }

    /// <summary>
    /// Both toggle buttons receive their translated captions on every label they contain.
    /// </summary>
    void SetToggleButtonLabel()
    {
        SetAllLabels(GetSub("skill_upgrade_toggle_button"), GameCommon.Translate("升级"));
        SetAllLabels(GetSub("skill_evolve_toggle_button"), GameCommon.Translate("封印"));
    }

    /// <summary>
    /// Refreshes in a fixed order: skill list, centre slot, selected skill, grid, then the right
    /// panel and preview. Callers that only changed levels can pass false to keep the current list.
    /// </summary>
    public void UpdateUI(bool bNeedInitSkillList = true)
    {
        if (bNeedInitSkillList)
        {
            InitCurSkillList();
        }
        InitCurSelectSlot();
        InitCurSkillData();
        SetSkillGrid();
        OnClickSkillItem();
    }

    /// <summary>
    /// Rebuilds the list from every occupation transfer record matching the player's occupation.
    /// Columns SKILL_1 to SKILL_9 are read in order, and each ID is turned into the player's skill
    /// data of the same group. IDs with no matching skill data are left out, so the list holds only
    /// skills the player has data for.
    /// </summary>
    void InitCurSkillList()
    {
        mCurSkillList.Clear();

        foreach (DataTable.DataRecord lRecord in DataCenter.mOccupationTransfer.GetAllRecord().Values)
        {
            if (lRecord == null)
                continue;

            if ((int)lRecord["PROFESSION"] != CharacterGameData.Self.mRoleBaseData.mOccupation)
                continue;

            // 有几个技能显示几个
            // 从 SKILL_1至SKILL_9
            for (int i = 1; i < 10; i++)
            {
                string key = string.Format("SKILL_{0}", i);
                int skillid = (int)lRecord[key];

                SingleSkillDatas lSkill = GetSkillDataByID(skillid);
                if (lSkill != null)
                {
                    mCurSkillList.Add(lSkill);
                }
            }
        }
    }

    /// <summary>
    /// Matches by SKILL_GROUP rather than by exact ID. A configured ID therefore resolves to
    /// whichever entry of that group is in mPerOpenWinData, for example its evolved form. IDs of 0
    /// or below and unknown IDs give null, and the first group match wins.
    /// </summary>
    SingleSkillDatas GetSkillDataByID(int skillid)
    {
        if (skillid <= 0)
            return null;

        DataTable.DataRecord lRecord = DataCenter.mSkillConfigTable.GetRecord(skillid);
        if (lRecord != null)
        {
            int groupID = (int)lRecord["SKILL_GROUP"];

            foreach (SingleSkillDatas lData in CharacterGameData.mPerOpenWinData.Values)
            {
                if (lData.mGroupID == groupID)
                {
                    return lData;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Falls back to the first skill when the stored slot is past the end of the list. It returns
    /// false only for an empty list.
    /// </summary>
    bool InitCurSkillData()
    {
        mCurSelectedSkill = null;

        if (mCurSkillList.Count > 0)
        {
            if (mCurSkillList.Count > mCurSelectedSlot)
            {
                mCurSelectedSkill = mCurSkillList[mCurSelectedSlot];

            }
            else
            {
                mCurSelectedSkill = mCurSkillList[0];
            }
        }

        return mCurSelectedSkill != null;
    }

    /// <summary>
    /// Fills the grid from mCurSkillList. In drag mode only skill type 0 and ordinary skills are
    /// shown. The scroll drag and centre callbacks are assigned with "=", so repeated refreshes
    /// replace them rather than stacking handlers.
    /// </summary>
    void SetSkillGrid()
    {
        List<SingleSkillDatas> mSkillList = new List<SingleSkillDatas>();
        if (mIconCanDrag)
        {
            mSkillList = mCurSkillList.Where(lhs => lhs.mSkillType == 0 || lhs.mSkillType == SKILL_TYPE.eORDINARY_SKILL).ToList();
        }
        else
        {
            mSkillList = mCurSkillList;
        }

        // 设置grid
        UIGrid lGrid = GetComponent<UIGrid>("bottom_content_up_grid");
        // 滚动的时候进入攻击动作
        UIScrollView lScroll = NGUITools.FindInParents<UIScrollView>(lGrid.gameObject);
        lScroll.onDragStarted = ()
                  =>
                  {
                      mbDoSkill = true;
                  };

        UICenterOnChild lCenter = lGrid.GetComponent<UICenterOnChild>();
        lCenter.onCenter = (GameObject lhs) =>
                {
                    CenterCallBack(lhs);
                };

        int lCount = mSkillList.Count;
        // MaxCount sizes the grid to the skill count. The loop then indexes GetChildList by the
        // same position, so the child list must hold at least that many entries.
        lGrid.MaxCount = lCount;

        List<Transform> lList = lGrid.GetChildList();
        for (int i = 0; i < lCount; ++i)
        {
            SingleSkillDatas lSkill = mSkillList[i];

            GameObject lObj = lList[i].gameObject;

            // A skill that is not learned or lacks its job transfer is drawn grey with no level
            // label. It also cannot be dragged.
            bool mbNotLearn = !lSkill.mLearned || !lSkill.HaveTransfer();
            // 设置等级
            GameObject lLevelGO = GameCommon.FindObject(lObj, "level");
            lLevelGO.SetActiveBetter(!mbNotLearn);

            if (!mbNotLearn)
            {
                UILabel lLabel = lLevelGO.GetComponent<UILabel>();
                if (lLabel != null)
                {
                    // The shown level restarts within each star. Assuming a step of 10, level 23
                    // at star 3 shows Lv.3 (23 - 2*10). The colour quality is (star+1)/2, so stars
                    // 1-2 give 1, 3-4 give 2 and 5 gives 3.
                    int star = lSkill.GetStarLevel();

                    int level = lSkill.mLevel - ((int)star - 1) * CommonParam.SKILL_ADVANCE_STEP;
                    lLabel.text = string.Format("{0}Lv.{1}", UICommon.GetStrColorByQuality((QUALITY_TYPE)((star + 1) / 2)), level);
                }
            }

            // 显示红点没有用的资源的话显示红点
            bool haveResourceSkillUp = lSkill.IsCanUpgrade();
            bool haveResourceSkillEvolve = lSkill.IsCanEvolve();
            GameCommon.SetUIVisiable(lObj, "red_point", haveResourceSkillUp || haveResourceSkillEvolve);

            GameObject lButton = GameCommon.FindObject(lObj, "select_skill_button");
            // 设置button
            Collider2D lCollider = lButton.GetComponent<Collider2D>();
            lCollider.enabled = true;


            // 设置碰撞
            GameCommon.GetButtonData(lButton).set("SKILLID", lSkill.mId);
            // GRIDITEM records the position in this grid. CenterCallBack and SelectSkillItem read
            // it back to tell which item the user picked.
            GameCommon.GetButtonData(lButton).set("GRIDITEM", i);

            // 是否可拖拽
            RoleSkillDragDrop lDragComponent = lButton.GetComponent<RoleSkillDragDrop>();
            if (lDragComponent != null)
            {
                // Dragging to a setup slot is only enabled in setup mode, for a learned skill of
                // type 0.
                lDragComponent.enabled = lSkill.mSkillType == 0 && !mbNotLearn && mIconCanDrag;
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("技能的按钮上缺少RoleSkillDragDrop组件"));
            }

            UISprite lSprite = GameCommon.FindComponent<UISprite>(lButton, "skill_icon");
            GameCommon.SetSprite(lSprite.gameObject, "SkillAtlas", lSkill.GetIcon());
            UICommon.SetUISpriteGrayState(lSprite, mbNotLearn);

            // Centering is delayed 0.02 seconds through the coroutine so that the grid has laid
            // out the newly sized children before CenterOn moves to the selected one.
            if (i == mCurSelectedSlot)
            {
                this.StartCoroutine(WaitForSeconds(0.02f, () =>
                {
                    lCenter.CenterOn(lObj.transform);
                }));
            }
        }
    }

    /// <summary>
    /// 等待重新设置uigrid的位置
    /// </summary>
    /// <param name="waitTime"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    System.Collections.IEnumerator WaitForSeconds(float waitTime, System.Action callBack)
    {
        yield return new WaitForSeconds(waitTime);

        if (callBack != null)
            callBack();
    }

    /// <summary>
    /// Called when the centring component settles on a child. The item's grid index becomes the new
    /// selection, which then refreshes the panel and plays the preview if it is armed. An index
    /// past the list end, or the already selected one, is ignored, so recentering on the same item
    /// does not replay anything.
    /// </summary>
    void CenterCallBack(GameObject obj)
    {
        GameObject lButton = GameCommon.FindObject(obj, "select_skill_button");
        if (lButton != null)
        {
            int lIndex = (int)lButton.GetComponent<UIButtonEvent>().mData.get("GRIDITEM");

            // 超出索引越界返回
            if (lIndex >= mCurSkillList.Count || lIndex == mCurSelectedSlot)
                return;

            mCurSelectedSkill = mCurSkillList[lIndex];
            mCurSelectedSlot = lIndex;

            OnClickSkillItem();
        }
    }

    /// <summary>
    /// Showing the panel rewinds the tween to its start position when needed and plays it forward,
    /// so the panel slides in each time. Hiding simply deactivates the object without animating.
    /// </summary>
    void ShowUpgradePanel(bool visible)
    {
        TweenPosition lTween = GetComponent<TweenPosition>("upgrade_advance_evolve");
        if (lTween == null)
            return;

        if (!lTween.enabled)
            lTween.enabled = true;

        if (!lTween.gameObject.activeInHierarchy)
            lTween.gameObject.SetActiveBetter(true);

        if (visible)
        {
            if (lTween.transform.localPosition != lTween.from)
                lTween.ResetToBeginning();

            lTween.PlayForward();
        }
        else
            lTween.gameObject.SetActiveBetter(false);
    }

    // 更新右侧的界面
    void UpdateSkillRightInfo()
    {
        // Toggle highlight and the evolve red point are refreshed before the page body, whichever
        // page is active.
        ShowToggleSelect();
        ShowEvolveRedPoint();

        if (meCurPage == eSkillWindowPage.eUpgrate)
        {
            ShowUpgradeInfo();
        }
        else
        {
            ShowEvolveInfo();
        }
    }

    //显示Tober按钮选中状态
    void ShowToggleSelect()
    {
        // Each toggle shows exactly one of its two sprites: the lit one on the active page and the
        // plain one otherwise.
        bool lbUpgrade = meCurPage == eSkillWindowPage.eUpgrate;

        GameObject lUpgrade = GetSub("skill_upgrade_toggle_button");
        GameCommon.SetUIVisiable(lUpgrade, "light_sprite", lbUpgrade);
        GameCommon.SetUIVisiable(lUpgrade, "common_sprite", !lbUpgrade);

        GameObject lEvolve = GetSub("skill_evolve_toggle_button");
        GameCommon.SetUIVisiable(lEvolve, "light_sprite", !lbUpgrade);
        GameCommon.SetUIVisiable(lEvolve, "common_sprite", lbUpgrade);
    }

    void ShowUpgradeInfo()
    {
        // Hides the evolve section and fills the upgrade section of the shared panel for
        // mCurSelectedSkill, which must be non-null here.
        GameObject lParent = GetSub("upgrade_advance_evolve");
        GameCommon.SetUIVisiable(lParent, false, "evolve_info");

        lParent = GameCommon.FindObject(lParent, "upgrade_advance_info");
        lParent.SetActiveBetter(true);

        // 名称
        GameCommon.SetUIText(lParent, "name", mCurSelectedSkill.GetName());
        // 属性
        string lElementSprite = "P3_sx_pt";
        eSkillElementType lType = (eSkillElementType)mCurSelectedSkill.mAttribute;
        if (lType == eSkillElementType.eSKILLEL_Dark)
            lElementSprite = "P3_sx_an";
        else if (lType == eSkillElementType.eSKILLEL_Fire)
            lElementSprite = "P3_sx_huo";
        else if (lType == eSkillElementType.eSKILLEL_Icy)
            lElementSprite = "P3_sx_bing";
        else if (lType == eSkillElementType.eSKILLEL_Light)
            lElementSprite = "P3_sx_guang";
        GameCommon.SetUISprite(lParent, "element_icon", lElementSprite);
        // 描述
        string desc = (string)DataCenter.mStringList.GetData(GetStringListID(lType), "DESCRIBE");
        // The element description comes from the string list row chosen by GetStringListID. It is
        // reused below as the element name in the damage text.
        GameCommon.SetUIText(lParent, "element_text", desc);

        // 显示星级
        int lStarLevel = mCurSelectedSkill.GetStarLevel();
        // At least five star slots are always drawn, and only the first lStarLevel are lit. For
        // example, star 3 draws five stars with the first three lit, and star 6 draws six, all
        // lit.
        int lStarMax = System.Math.Max(lStarLevel, 5);
        UIGrid lStarGrid = GameCommon.FindComponent<UIGrid>(lParent, "star_grid");
        lStarGrid.MaxCount = lStarMax;
        List<Transform> lStarList = lStarGrid.GetChildList();
        for (int i = 0; i < lStarMax; ++i)
        {
            GameObject lStarObj = lStarList[i].gameObject;
            bool haveStar = (i < lStarLevel);
            UICommon.SetUISpriteGrayState(lStarObj, "star", !haveStar);
        }

        // 显示等级
        int level = mCurSelectedSkill.mLevel - ((int)lStarLevel - 1) * CommonParam.SKILL_ADVANCE_STEP;
        GameCommon.SetUIText(lParent, "level", string.Format("Lv.{0}", level));
        // 描述
        GameCommon.SetUIText(lParent, "des", mCurSelectedSkill.mUpgradeInfo);

        // 显示CD
        GameCommon.SetUIText(lParent, "cd_text", "CD：");
        GameCommon.SetUIText(lParent, "cd", string.Format(GameCommon.Translate("{0}秒"), mCurSelectedSkill.mCd));
        // 伤害描述
        float skillHarm = 0;
        float skillPercent = 0;
        // Damage numbers are computed at the skill level plus GetCoefficent rather than at mLevel
        // alone. SkillNumberical writes both results into the two ref values.
        int skillLevel = mCurSelectedSkill.mLevel + mCurSelectedSkill.GetCoefficent();
        mCurSelectedSkill.SkillNumberical(skillLevel, ref skillHarm, ref skillPercent);
        string lAddColor = GameCommon.GetStrColorByRGB(90, 205, 85);
        bool lbNeedFlash = skillHarm != 0;
        // With a non-zero flat damage the text starts with that number followed by a "+" before
        // the percent. With zero only the colour tag precedes the percent. An element suffix is
        // appended only when the element type is not 0.
        string lNumHarm = lbNeedFlash ? string.Format("{0}{1}+", (int)skillHarm, lAddColor) : lAddColor;
        string lElement = (int)lType == 0 ? string.Empty : string.Format("+{0}{1}", desc, GameCommon.Translate("属性攻击"));
        GameCommon.SetUIText(lParent, "harm_des", string.Format(GameCommon.Translate("{0}{1}%[-]角色攻击{2}"), lNumHarm, (int)skillPercent, lElement));
        GameCommon.SetUIText(lParent, "harm_text", GameCommon.Translate("伤害："));

        // 显示技能升级所需的资源
        bool mbShow = true;
        // A non-empty message marks why the button must not act. SkillUpgradeButton shows it
        // instead of sending a request.
        string lUpgradeMessage = string.Empty;
        string lUpgradeContent = mCurSelectedSkill.IsRisingStar() ? GameCommon.Translate("升星") : GameCommon.Translate("升级");

        // Checks run in priority order: ultra skill, not learned, level too low, max level,
        // missing job transfer. Only the first failing one sets the message and button caption.
        if (mCurSelectedSkill.mSkillType == SKILL_TYPE.eULTRA_SKILL) // 觉醒技能不能升级
        {
            mbShow = false;
            lUpgradeMessage = GameCommon.Translate("觉醒技能不能升级");
        }
        else
        {
            bool isMaxLevel = mCurSelectedSkill.IsMaxLevle();
            int needLevel = mCurSelectedSkill.GetNeedLevel();
            bool enoughNeedLevel = CharacterGameData.Self.mRoleBaseData.mLevel >= needLevel;

            // 没有学习，需要等级多少才可以升级
            if (!mCurSelectedSkill.mLearned)
            {
                lUpgradeMessage = string.Format(GameCommon.Translate("角色到达{0}级才可学习"), mCurSelectedSkill.mLearnLevel);
                lUpgradeContent = string.Format(GameCommon.Translate("需要{0}级"), mCurSelectedSkill.mLearnLevel);
            }
            else if (!enoughNeedLevel)
            {
                lUpgradeMessage = string.Format(GameCommon.Translate("角色到达{0}级才可升级"), needLevel);
                lUpgradeContent = string.Format(GameCommon.Translate("需要{0}级"), needLevel);
            }
            else if (isMaxLevel)
            {
                mbShow = false;
                lUpgradeMessage = GameCommon.Translate("已达到最大等级");
                lUpgradeContent = GameCommon.Translate("最大等级");
            }
            else if (!mCurSelectedSkill.HaveTransfer())
            {
                lUpgradeMessage = GameCommon.Translate("需完成转职任务");
                lUpgradeContent = GameCommon.Translate("需要转职");
            }
        }

        // When the cost list is hidden, resources count as not enough so that the button is drawn
        // red. Otherwise the real cost check below decides.
        bool resourceNotEnough = !mbShow;

        UIGrid lCostGrid = GameCommon.FindComponent<UIGrid>(lParent, "upgrade_cost_grid");
        lCostGrid.gameObject.SetActiveBetter(mbShow);

        if (mbShow)
        {
            List<ResourceData> lCostList = mCurSelectedSkill.GetUpgrateCostList();
            resourceNotEnough = !mCurSelectedSkill.EnoughCost(lCostList, false);
            ShowCostGridInfo(lCostGrid, lCostList);
        }

        GameObject lUpgradeButton = GameCommon.FindObject(lParent, "skill_upgrade_button");

        // The button turns red when there is any blocking message or a missing resource, and green
        // otherwise.
        bool ShowRed = !string.IsNullOrEmpty(lUpgradeMessage) || resourceNotEnough;
        eButtonLabelOutlineColor lLabelColorType = ShowRed ? eButtonLabelOutlineColor.eRed : eButtonLabelOutlineColor.eGreen;

        UICommon.SetButtonInfo(lUpgradeButton, lLabelColorType);
        UILabel[] lLabel = lUpgradeButton.GetComponentsInChildren<UILabel>();
        foreach (UILabel lSingle in lLabel)
        {
            lSingle.text = lUpgradeContent;
            // Captions of up to two characters get letter spacing 10, and longer ones none, so
            // short captions spread across the button.
            lSingle.spacingX = lUpgradeContent.Length > 2 ? 0 : 10;
        }
        // The message is stored on the button's data. SkillUpgradeButton reads it when clicked, so
        // the two stay in step through each redraw.
        GameCommon.GetButtonData(lUpgradeButton).set("MESSAGE", lUpgradeMessage);
    }

    /// <summary>
    /// Fills a cost grid with one entry per resource. Each entry gets an icon, a frame, an amount
    /// coloured by affordability, tip data and a gain-way guide. The same grid code serves both the
    /// upgrade and the evolve cost lists. A null list is logged and the grid left untouched.
    /// </summary>
    void ShowCostGridInfo(UIGrid costGrid, List<ResourceData> costList)
    {
        if (costList == null)
        {
            LOG.logError("costList is null");
            return;
        }

        string lRightColor = GameCommon.GetStrColorByRGB(255, 210, 60);
        string lFalseColor = GameCommon.GetStrColorByRGB(240, 30, 50);

        int lCount = costList.Count;
        costGrid.MaxCount = lCount;

        List<Transform> lCostList = costGrid.GetChildList();
        for (int i = 0; i < lCount; ++i)
        {
            GameObject lCostObj = lCostList[i].gameObject;

            ResourceData lData = costList[i];
            bool enoughCost = UICommon.EnoughResource(lData.meType, lData.mIndex, lData.mNum, false);

            UICommon.SetResSprite(lCostObj, "icon", lData.meType, lData.mIndex);

            GameCommon.GetButtonData(lCostObj, "small_tips_button").set("INDEX", lData.mIndex);
            GameCommon.GetButtonData(lCostObj, "small_tips_button").set("TYPE", (int)lData.meType);
            UICommon.SetResFrameSprite(lCostObj, "frame_icon", lData.meType, lData.mIndex, lData.mNum);

            // The amount label is hidden for zero or negative amounts, and otherwise prefixed with
            // a gold or red colour tag depending on whether the player has enough.
            GameCommon.SetUIVisiable(lCostObj, "num", lData.mNum > 0);
            if (lData.mNum > 0)
                GameCommon.SetUIText(lCostObj, "num", string.Format(
                    "{0}x{1}", enoughCost ? lRightColor : lFalseColor, lData.mNum));

            // In the upgrade grid an effect object with no TweenPosition is hidden.
            // SkillLevelUpEffect destroys its tween when the fly-out finishes, so this cleans up
            // after an earlier animation.
            if (costGrid.name == "upgrade_cost_grid")
            {
                TweenPosition lTween = GameCommon.FindComponent<TweenPosition>(lCostObj, "effect");
                if (lTween == null)
                {
                    GameCommon.SetUIVisiable(lCostObj, "effect", false);
                }
            }

            // 目前只有两个数量
            if (i > 1)
                continue;

            // Only the first two entries reach this point, using guide indices i+10. Page and slot
            // are captured by value, so the callback reopens this window on the same page and
            // skill. When it does not reopen, the window closes.
            int page = (int)meCurPage;
            int slot = mCurSelectedSlot;
            eGainWayGiudeIndex lIndex = (eGainWayGiudeIndex)(i + 10);
            GainWayGuide.ShowGainWayGuide(lIndex, (int)lData.meType, lData.mIndex, !enoughCost, lCostObj, lCostObj, (bool bBack) =>
                {
                    if (bBack)
                        UICommon.OpenWindowByName("RoleSkillWindow", page, slot);
                    else
                        Close();
                });
        }
    }

    /// <summary>
    /// Draws up to four seal buttons from the selected skill's evolve list. It highlights one of
    /// them and shows its details. It returns without drawing when the skill has no evolve list.
    /// </summary>
    void ShowEvolveInfo()
    {
        List<DataTable.DataRecord> mEvolve = mCurSelectedSkill.GetEvolveIndexList();
        if (mEvolve == null)
            return;

        GameObject lParent = GetSub("upgrade_advance_evolve");
        GameCommon.SetUIVisiable(lParent, false, "upgrade_advance_info");

        lParent = GameCommon.FindObject(lParent, "evolve_info");
        lParent.SetActiveBetter(true);

        // 4个格子 现在显示多少按钮
        int lMaxIndex = 4;
        // Selects which seal to highlight, clamped to 4. For example, with evolve order 1 the
        // second seal is chosen, while just after an evolve the first (newly unlocked) seal is
        // chosen instead.
        int lShowButtonIndex = System.Math.Min(lMaxIndex, mCurSelectedSkill.GetEvolveOrder() + (mbShowJustEvolveInfo ? 0 : 1));
        DataTable.DataRecord lInfoShowRecord = null;

        // The grid never shows more than four buttons, even if the evolve list is longer.
        int lButtonIndex = System.Math.Min(lMaxIndex, mEvolve.Count);
        UIGrid lEvolveGrid = GameCommon.FindComponent<UIGrid>(lParent, "evolve_grid");
        lEvolveGrid.MaxCount = lButtonIndex;

        List<Transform> lGridChild = lEvolveGrid.GetChildList();
        for (int i = 0; i < lButtonIndex; ++i)
        {
            GameObject lChildObj = lGridChild[i].gameObject;
            DataTable.DataRecord lRecord = mEvolve[i];
            int index = (int)lRecord["INDEX"];
            int orger = i + 1;

            bool isShow = lShowButtonIndex == orger;
            if (isShow)
            {
                ShowEvolveSelectButton(lChildObj);
                lInfoShowRecord = lRecord;
            }

            // Seals already unlocked and the one next in order stay in colour. Later seals are
            // greyed, for example with order 2 seals 1 to 3 are in colour and 4 is grey.
            bool mbCanSelect = orger <= mCurSelectedSkill.GetEvolveOrder();
            bool mbCanClick = System.Math.Min(lMaxIndex, mCurSelectedSkill.GetEvolveOrder() + 1) == orger;
            bool mbNormal = mbCanSelect || mbCanClick;

            GameObject clickButton = GameCommon.FindObject(lChildObj, "select_skill_evolve_button");
            UISprite[] sprites = clickButton.GetComponentsInChildren<UISprite>();
            foreach (UISprite lSprite in sprites)
                UICommon.SetUISpriteGrayState(lSprite, !mbNormal);

            // Each button carries its record, so SelectSkillEvolveButton can show that seal's
            // details without searching.
            GameCommon.GetButtonData(clickButton).set("RECORD", lRecord);
        }

        if (lInfoShowRecord != null)
            ShowEvolveInfo(lInfoShowRecord);
        else
            LOG.logError("DataRecord is null for show");
    }

    /// <summary>
    /// Shows one seal's details. An unlocked seal shows its icons and a completed label. A locked
    /// one shows its cost, an unlock button with any blocking message, and the success rate.
    /// </summary>
    void ShowEvolveInfo(DataTable.DataRecord record)
    {
        GameObject lParent = GetSub("upgrade_advance_evolve");
        lParent = GameCommon.FindObject(lParent, "evolve_info");

        int index = (int)record["INDEX"];
        int evolve = mCurSelectedSkill.GetEvolveOrder(index);
        // A seal counts as unlocked when its own order is not above the skill's current evolve
        // order.
        bool mbActive = evolve <= mCurSelectedSkill.GetEvolveOrder();

        GameCommon.SetUIVisiable(lParent, mbActive, "activated_info");
        GameCommon.SetUIVisiable(lParent, !mbActive, "common_info");

        lParent = GameCommon.FindObject(lParent, mbActive ? "activated_info" : "common_info");

        // 强化提升
        string enhance = (string)record["INF_ENHANCE"];

        GameCommon.SetUIText(lParent, "des", enhance);

        if (mbActive)
        {
            GameCommon.SetUIText(lParent, "evolve_complete", GameCommon.Translate("已解封"));
            GameCommon.SetUISprite(lParent, "name_icon",
                (string)record["ATLAS_SKILL_ADVANCE"], (string)record["ICON_NAME_SKILL_ADVANCE"]);
            // 图标
            UITexture lTexture = GameCommon.FindComponent<UITexture>(lParent, "evolve_icon");
            if (lTexture != null)
                lTexture.mainTexture = GameCommon.LoadTexture((string)record["ICON_SKILL_ADVANCE"], LOAD_MODE.RESOURCE);
        }
        else
        {
            string mAddInfo = string.Empty;

            if (!mCurSelectedSkill.mLearned)
                mAddInfo = GameCommon.Translate("该技能还未学习");

            // Not learned takes precedence. Otherwise a seal that is not directly next in order
            // gets the "previous seal not unlocked" message.
            bool isRight = evolve == mCurSelectedSkill.GetEvolveOrder() + 1;
            if (!isRight && string.IsNullOrEmpty(mAddInfo))
                mAddInfo = GameCommon.Translate("上个封印还未解封");

            List<ResourceData> costList = mCurSelectedSkill.GetEvolveCostList(record);

            // 设置花费
            UIGrid lCostGrid = GameCommon.FindComponent<UIGrid>(lParent, "cost_grid");
            ShowCostGridInfo(lCostGrid, costList);

            GameObject evolveSkillButton = GameCommon.FindObject(lParent, "skill_evolve_button");

            GameCommon.SetAllLabelText(evolveSkillButton, GameCommon.Translate("解封"));
            bool resourceIsEnough = mCurSelectedSkill.EnoughCost(costList, false);
            eButtonLabelOutlineColor lLabelColorType = (!string.IsNullOrEmpty(mAddInfo) || !resourceIsEnough) ? eButtonLabelOutlineColor.eRed : eButtonLabelOutlineColor.eGreen;
            UICommon.SetButtonInfo(evolveSkillButton, lLabelColorType);
            GameCommon.GetButtonData(evolveSkillButton).set("MESSAGE", mAddInfo);
            // The record is stored under the key REOCRD. SkillEvolveButton reads the same
            // spelling, so both must change together.
            GameCommon.GetButtonData(evolveSkillButton).set("REOCRD", record);

            //成功率
            int failedRate = (int)record["EVOLE_FAILED_RATE"];
            // Success is shown as 100 minus the failure rate and capped at 100. For example, a
            // failure rate of 30 shows 70%.
            int succRate = 100 - failedRate;
            if (succRate > 100)			succRate = 100;
            GameCommon.SetUIVisiable(lParent, true, "success_rate");
            GameCommon.SetUIText(lParent, "succ_rate_num", string.Format("{0}%", succRate));
        }
    }

    /// <summary>
    /// Keeps at most one seal button highlighted by clearing the previous one before marking the
    /// new one. Null is ignored and the old highlight kept.
    /// </summary>
    void ShowEvolveSelectButton(GameObject obj)
    {
        if (obj == null)
            return;

        if (mEvolveSelectButtonObj != null)
            GameCommon.SetUIVisiable(mEvolveSelectButtonObj, false, "select_icon");

        mEvolveSelectButtonObj = obj;

        GameCommon.SetUIVisiable(mEvolveSelectButtonObj, true, "select_icon");
    }

    /// <summary>
    /// The red point on the evolve toggle follows whether the selected skill can evolve now, and
    /// stays hidden with no selection.
    /// </summary>
    void ShowEvolveRedPoint()
    {
        GameObject lEvolveButton = GetSub("skill_evolve_toggle_button");
        bool showEvolveRedPoint = mCurSelectedSkill != null && mCurSelectedSkill.IsCanEvolve();
        GameCommon.SetUIVisiable(lEvolveButton, showEvolveRedPoint, "red_point");
    }
    #endregion

    // webPlayer上可以去掉
    #region 处理人物

    /// <summary>
    /// 创建了假的角色
    /// </summary>
    void ShowFakeUI(bool isShow)
    {

        // isShow true means returning to the game: the fake scene is hidden and the camera follows
        // the character again. False shows the fake scene, parks the camera at (0, 1000, 0) and
        // turns tracking off.
        if (mFakeUI != null)
            mFakeUI.SetActiveBetter(!isShow);

        GameObject lCamera = GameObject.Find("Main Camera");
        if (lCamera != null)
        {
            CameraTrack lTrack = lCamera.GetComponent<CameraTrack>();
            if (lTrack != null && Character.Self != null)
            {
                Vector3 lPos;
                if (isShow)
                {
                    // The restored camera is the character position plus the track offset. It is
                    // shifted by mOffsetX toward the facing direction and clamped to the track
                    // bounds on every axis.
                    lPos = Character.Self.mMainObject.transform.position + lTrack.offset;
                    if (Character.Self.GetDirection().x > 0)
                        lPos.x += lTrack.mOffsetX;
                    else
                        lPos.x -= lTrack.mOffsetX;

                    lPos.x = Mathf.Clamp(lPos.x, lTrack.min.x, lTrack.max.x);
                    lPos.y = Mathf.Clamp(lPos.y, lTrack.min.y, lTrack.max.y);
                    lPos.z = Mathf.Clamp(lPos.z, lTrack.min.z, lTrack.max.z);
                }
                else
                {
                    lPos = new Vector3(0, 1000, 0);
                }

                lCamera.transform.position = lPos;

                lTrack.enabled = isShow;
            }
        }
    }

    /// <summary>
    /// CreatRoleObject
    /// </summary>
    void CreatRoleObject()
    {
        // The fake scene is created once and kept. Each open places it at local height 1000, which
        // is where ShowFakeUI parks the camera.
        if (mFakeUI == null)
        {
            mFakeUI = GameCommon.CreateObject(CommonParam.strUIPrefabsPath + "UIFakesScene", MainStart.msSceneNode);
        }
        mFakeUI.transform.localPosition = new Vector3(0, 1000, 0);
        int objectID = -523;
        // The role is looked up by the fixed ID -523 and built only when ObjectManager has none.
        // Later opens reuse the existing role with its equipment and AI as already set up.
        mUIRole = ObjectManager.Self.GetObject(objectID) as RoleObject;
        if (mUIRole == null)
        {
            mUIRole = ObjectManager.Self.CreateObject(OBJECT_TYPE.eROLE, objectID) as RoleObject;
            mUIRole.mMainObject.transform.parent = GameCommon.FindObject(mFakeUI, "fake_ui_role").transform;
            mUIRole.mCharGender = Character.Self.mCharGender;
            mUIRole.Init(Character.Self.mConfigIndex, 1);
            mUIRole.SetVisible(true);
            mUIRole.PlayAnim("idle_1", true);
            mUIRole.PlayAnim(CommonParam.IdleAnimName, true);
            mUIRole.mMainObject.transform.localPosition = Vector3.zero;
            mUIRole.SetPosition(mUIRole.mMainObject.transform.position);
            mUIRole.SetLookDirection(new Vector3(-1000, mUIRole.mMainObject.transform.position.y, 0), false);

            // The walk ground is a flat line from x -2000 to 2000, 1000 units above the holder's
            // local height. It is also given as both walk path lines, so the preview role only
            // moves horizontally.
            float lY = mUIRole.mMainObject.transform.parent.localPosition.y + 1000;
            mUIRole.mWalkGround = new LinePath(new Vector2(-2000, lY), new Vector2(2000, lY));
            mUIRole.mWalkGround.mWalkPath = new WalkPath();
            mUIRole.mWalkGround.mWalkPath.mLineList = new LinePath[2] { new LinePath(new Vector2(-2000, lY), new Vector2(2000, lY)), new LinePath(new Vector2(-2000, lY), new Vector2(2000, lY)) };
            mUIRole.mWalkGround.mWalkPath.ReadyPath();
            mUIRole.mMainObject.transform.localScale = Vector3.one * (float)Character.Self.mConfigRecord["SCALE"];
            mUIRole.mMoveComponent = new PathMoveComponent();

            // The role copies the player's current equipment dictionary and rebuilds its model
            // parts, so it looks like the player at creation time.
            mUIRole.SetChangeEquipDic(Character.Self.GetChangeEquipDic());
            mUIRole.StartChangeModelAllPart();

            //设置龙的层级
            MeshRenderer lDragon = GameCommon.FindComponent<MeshRenderer>(mUIRole.mMainObject, "dragon");
            if (lDragon != null)
            {
                lDragon.sortingOrder = 0;
            }

            // The preview role's collider and collider event component are disabled if present, so
            // clicks and collisions do not reach it.
            BoxCollider2D lBox = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(mUIRole.mMainObject, true);
            if (lBox != null)
            {
                lBox.enabled = false;
            }
            ActiveColliderEvent lAce = GameCommon.GetEnableComponentTryChild<ActiveColliderEvent>(mUIRole.mMainObject, true);
            if (lAce != null)
            {
                lAce.enabled = false;
            }

            mUIRole.mAINode = mUIRole.StartAINode("Node_FakeRoleDefault");
            mUIRole.mAINode.Run();
        }
    }

    /// <summary>
    /// //角色的技能 
    /// </summary>
    void UIRoleDoSkill()
    {
        // Casts the selected skill on the preview role. Any previous preview skill is finished
        // first, so only one plays at a time, and the shake camera is reset to the height-1000
        // view.
        if (mUIRole == null)
            return;

        if (mSkill != null)
        {
            mSkill.Finish();
            mSkill = null;
        }

        Effect_ShakeCamera.Self.Finish();
        Effect_ShakeCamera.Self.mCameraObject.transform.
            position = new Vector3(0, 1000, Effect_ShakeCamera.Self.mCameraPos.z);

        // 被动技能不可以释放技能
        if (mCurSelectedSkill.mSkillType != SKILL_TYPE.ePASSIVE_SKILL)
        {
            // Passive skills are not cast. The cast uses the selected skill's ID and current
            // level.
            mSkill = mUIRole.DoSkill(mCurSelectedSkill.mId, null, null, mCurSelectedSkill.mLevel);
            if (mSkill != null)
            {
                // Damage sending is switched off and the net event cleared. An exception from
                // DoEvent is caught and logged with the config ID, so a failing preview does not
                // break the window.
                mSkill.mIndexID = (ulong)mCurSelectedSkill.mId;
                mSkill.mbFreeMode = false;
                mSkill.mbNeedSendDamage = false;
                mSkill.mSkillNetEvent = null;

                try
                {
                    mSkill.DoEvent();
                }
                catch
                {
                    LOG.logError("Skill do fail >>> " + mSkill.mConfigId);
                }
            }
        }
    }
    #endregion

    #region 下边配置
    /// <summary>
    /// Switches setup mode on or off. It sets mIconCanDrag and swaps the setup buttons. On entry it
    /// also records the current slot IDs on the confirm button as SLOT_0 to SLOT_3, which
    /// SureSetupButton later compares against.
    /// </summary>
    void ShowSetUpInfo(bool visible)
    {
        mIconCanDrag = visible;

        GameObject lSetup = GetSub("center_content_setup");
        lSetup.SetActiveBetter(visible);

        SetVisible(!visible, "setup_button");
        SetVisible(visible, "setup_button_sure", "setup_button_cancle");

        if (!visible)
            return;

        GameCommon.SetUIText(lSetup, "setup_describe_label", GameCommon.Translate("从下方将技能拖动到右侧对应想要的位置再点击确认就可以了"));

        SetAllLabels(GetSub("setup_button_cancle"), GameCommon.Translate("取消"));
        GameObject lButton = GetSub("setup_button_sure");
        SetAllLabels(lButton, GameCommon.Translate("保存"));

        NiceData lData = GameCommon.GetButtonData(lButton);
        if (lData != null)
        {
            for (int i = 0; i < mSetupSlots.Length; i++)
            {
                lData.set("SLOT_" + i.ToString(), mSetupSlots[i]);
            }
        }
    }

    /// <summary>
    /// Runs after each selection change. It does nothing without a selection or in setup mode.
    /// Otherwise it redraws the right panel and casts the preview once if armed.
    /// </summary>
    void OnClickSkillItem()
    {
        if (mCurSelectedSkill == null)
            return;

        if (mIconCanDrag)
            return;

        //// 刷新右侧数据
        UpdateSkillRightInfo();

        if (mbDoSkill)
        {
            UIRoleDoSkill();

            mbDoSkill = false;
        }
    }

    /// <summary>
    /// 初始配置部分的数据
    /// </summary>
    void InitSkillSetupSlot()
    {
        // Setup slot UIs are numbered 1 to 4 and emptied to -1. Existing entries are reused and
        // only missing ones created.
        for (int i = 0; i < mSetupSlotUI.Length; i++)
        {
            if (mSetupSlotUI[i] == null)
                mSetupSlotUI[i] = new DragSkillSlots();

            mSetupSlotUI[i].mSkillId = -1;
            mSetupSlotUI[i].mSlot = i + 1;
        }

        for (int i = 0; i < mSetupSlots.Length; i++)
        {
            mSetupSlots[i] = -1;

            // Each slot takes the ID of a skill whose mSlot equals the slot number. If several
            // match, the last one iterated wins, and a slot with no match stays -1.
            foreach (SingleSkillDatas data in CharacterGameData.mPerOpenWinData.Values)
            {
                if (data.mSlot == i + 1)
                {
                    mSetupSlots[i] = data.mId;
                }
            }
        }

        mHaveChangedSetup = false;
    }

    /// <summary>
    /// Maps an element to its string list row for the element description. An element outside the
    /// listed cases gives 0.
    /// </summary>
    int GetStringListID(eSkillElementType element)
    {
        int stringID = 0;
        switch (element)
        {
            case eSkillElementType.eSKILLEL_None:
                stringID = 9010;
                break;
            case eSkillElementType.eSKILLEL_Icy:
                stringID = 9011;
                break;
            case eSkillElementType.eSKILLEL_Fire:
                stringID = 9012;
                break;
            case eSkillElementType.eSKILLEL_Light:
                stringID = 9013;
                break;
            case eSkillElementType.eSKILLEL_Dark:
                stringID = 9014;
                break;
            default:
                break;
        }

        return stringID;
    }

    /// <summary>
    /// 刷新底部界面的文字
    /// </summary>
    public void FlushSkillSetupSlotUI()
    {
        // Pushes each slot's skill ID into its UI. Both arrays must already be allocated and of
        // equal length, as OnOpen sets them up.
        for (int i = 0; i < mSetupSlots.Length; i++)
        {
            mSetupSlotUI[i].SetSkill(mSetupSlots[i]);
        }
    }

    /// <summary>
    /// Sends one mount request with slot keys SLOT_1 to SLOT_4. Empty slots (IDs of 0 or below) are
    /// left out of the request.
    /// </summary>
    void SyncSkillSetToServer()
    {
        CS_RequestMountSkill lParam = Net.StartEvent("CS_RequestMountSkill") as CS_RequestMountSkill;
        for (int i = 0; i < mSetupSlots.Length; i++)
        {
            if (mSetupSlots[i] > 0)
                lParam.set("SLOT_" + (i + 1).ToString(), mSetupSlots[i]);
        }
        lParam.Start();
    }
    #endregion

    #region 事件方法
    public void ProcessSkillUpgrade(object param)
    {
        // The success effect plays before the level checks. The check uses mLevel - 1, because the
        // level has already increased when this runs.
        ShowSuccessEffect();

        int lLevel = mCurSelectedSkill.mLevel - 1;
        // A star-up is shown when the level before the upgrade was a positive multiple of the
        // step. Assuming a step of 10, reaching level 21 checks 20 and shows the rising-star
        // window, while reaching 22 only shows the plain upgrade message.
        bool lbNeedShowStar = lLevel > 0 && lLevel % CommonParam.SKILL_ADVANCE_STEP == 0;

        if (lbNeedShowStar)
        {
            int lIndex = (int)DataCenter.mGlobalConfig.GetData("AdvanceCharSkill", "VALUE");
            Sound.PlayAudioInMainCamera(lIndex, "_AdvanceCharSkill");
            UI.OpenWindow("SkillRisingStarSuccessWindow", mCurSelectedSkill);
        }
        else
        {
            int lIndex = (int)DataCenter.mGlobalConfig.GetData("UpgradeCharSkill", "VALUE");
            Sound.PlayAudioInMainCamera(lIndex, "_UpgradeCharSkill");
            UI.ShowTopMessage(GameCommon.Translate("升级成功"));
        }
        

        // Grid and upgrade panel are redrawn so levels, red points and costs match the new level.
        // The fly-out effect is skipped for star-ups, which open their own window instead.
        SetSkillGrid();
        ShowUpgradeInfo();

        if (!lbNeedShowStar)
            // 技能升级的UI特效
            SkillLevelUpEffect();
    }

    void SkillLevelUpEffect()
    {
        // Every child of the upgrade cost grid flies its effect toward the same point and then
        // resets. The tween is destroyed on finish, which ShowCostGridInfo relies on to hide the
        // effect later.
        UIGrid lGrid = GetComponent<UIGrid>("upgrade_cost_grid");

        List<Transform> lList = lGrid.GetChildList();

        int count = lList.Count;
        int i = 0;
        foreach (Transform lChildTran in lList)
        {
            GameObject child = lChildTran.gameObject;
            GameObject effect = GameCommon.FindObject(child, "effect");
            effect.SetActiveBetter(true);
            TweenPosition tween = effect.GetComponent<TweenPosition>();
            if (tween == null)
            {
                tween = effect.AddComponent<TweenPosition>();
            }
            tween.enabled = true;
            tween.ResetToBeginning();
            // A single cost flies to (-320, -210). With several, each starts 115 further left from
            // -265, for example -265 for the first and -380 for the second.
            tween.from = Vector3.zero;

            // 设置终止点
            if (count == 1)
            {
                tween.to = new Vector3(-320f, -210f, 0);
            }
            else if (count > 1)
            {
                tween.to = new Vector3(-265 - (i * 115), -210, 0);
            }
            tween.duration = 1;
            // Old finish handlers are cleared first, so a reused tween runs only this cleanup. The
            // cleanup returns the effect to the origin, destroys the tween and hides the effect.
            tween.onFinished.Clear();
            tween.onFinished.Add(new EventDelegate(() =>
            {
                effect.transform.localPosition = Vector3.zero;
                GameObject.Destroy(tween);
                effect.SetActiveBetter(false);
            }));

            tween.PlayForward();

            i++;
        }
    }

    void ShowSuccessEffect()
    {
        SetVisible(true, "skill_upgrade_effect");

        // The upgrade effect stays visible for 1.3 seconds and is then hidden again by the
        // coroutine.
        this.StartCoroutine(WaitForSeconds(1.3f, () =>
        {
            SetVisible(false, "skill_upgrade_effect");
        }));
    }

    /// <summary>
    /// Applies a server-confirmed evolve to the local skill data. It finds the skill in the same
    /// group whose NEXT_INDEX is the new ID, and removes that old entry. The old server data is
    /// reused with the new ID and the old level and slot, then added back. Zero IDs, missing groups
    /// or a missing predecessor stop it early.
    /// </summary>
    public void ProcessSkillEvolve(int skillid)
    {
        if (skillid == 0)
            return;

        int skillgroup = (int)DataCenter.mSkillConfigTable.GetData(skillid, "SKILL_GROUP");
        if (skillgroup == 0)
            return;

        int oldSkillID = 0;
        // The first matching record in table order is taken as the predecessor.
        foreach (DataTable.DataRecord lRecord in DataCenter.mSkillConfigTable.GetAllRecord().Values)
        {
            if ((int)lRecord["SKILL_GROUP"] == skillgroup
                && (int)lRecord["NEXT_INDEX"] == skillid)
            {
                oldSkillID = (int)lRecord["INDEX"];
                break;
            }
        }

        if (oldSkillID == 0)
        {
            LOG.logError("oldSkillID == 0");
            return;
        }

        // 处理没有显示的技能
        SingleSkillDatas lOldSkill = null;
        if (CharacterGameData.mPerOpenWinData.TryGetValue(oldSkillID, out lOldSkill))
        {
            CharacterGameData.mPerOpenWinData.Remove(oldSkillID);
        }
        else
        {
            LOG.logError("can not find value in mPerOpenWinData >>> " + oldSkillID);
        }

        if (lOldSkill == null)
        {
            LOG.logError("RoleSkillDatas is null >>> " + oldSkillID);
            return;
        }

        // The same server data object is renamed and re-added, so the new entry keeps the old
        // level and setup slot.
        SmartSkillData lSkillData = lOldSkill.mServerData;
        lSkillData.mId = skillid;
        lSkillData.mLevel = lOldSkill.mLevel;
        lSkillData.mSlot = lOldSkill.mSlot;

        // 添加现有技能
        SingleSkillDatas lNewSkill = CharacterGameData.Self.AddList(lSkillData);
        // Local data is updated even while the window is closed. The selection, sound and success
        // window only apply when it is open.
        if (!IsOpen())
            return;

        // 选中新增加的技能
        mCurSelectedSkill = lNewSkill;
        // The slot is copied onto the new skill data as well, matching what was written into the
        // server data above.
        mCurSelectedSkill.mSlot = lOldSkill.mSlot;
        int lIndex = (int)DataCenter.mGlobalConfig.GetData("EvolveCharSkill", "VALUE");
        Sound.PlayAudioInMainCamera(lIndex, "_EvolveCharSkill");
        UI.OpenWindow("SkillEvolveSuccessWindow", mCurSelectedSkill);
        // The flag makes the next evolve page draw highlight the seal just unlocked. Only the
        // details of the new skill's own record are redrawn here.
        mbShowJustEvolveInfo = true;

        DataTable.DataRecord lNewRecord = DataCenter.mSkillConfigTable.GetRecord(skillid);
        if (lNewRecord != null)
        {
            ShowEvolveInfo(lNewRecord);
        }
        else
        {
            LOG.logError("SkillConfigTable DataRecord is null >>> " + skillid);
        }

        ShowEvolveRedPoint();
    }

    public void DragSkillSuccess()
    {
        UI.ShowTopMessage(GameCommon.Translate("技能配置成功"));
    }
    #endregion

    #region OnClickWindow
    // 点击升级
    public void SkillUpgradeToggleButton(NiceData data)
    {
        // Switching to the upgrade page is a no-op when already there. Otherwise only the right
        // panel is redrawn, not the grid.
        if (meCurPage == eSkillWindowPage.eUpgrate)
            return;

        meCurPage = eSkillWindowPage.eUpgrate;
        UpdateSkillRightInfo();

    }
    // 点击封印
    public void SkillEvolveToggleButton(NiceData data)
    {
        if (meCurPage == eSkillWindowPage.eEvolve)
            return;

        // The just-evolved highlight is cleared even if the switch is refused below.
        mbShowJustEvolveInfo = false;

        // The page stays unchanged when the evolve function is not yet open for the player. Only
        // skill type 0 and ordinary skills with an evolve list can switch to it, and the others
        // get a top message instead.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eSkillEvolve))
        {
            return;
        }

        // 只有职业技能才有 第二个情况是是允许升级的粹魄技能
        if (mCurSelectedSkill.mSkillType == 0
            || mCurSelectedSkill.mSkillType == SKILL_TYPE.eORDINARY_SKILL)
        {
            List<DataTable.DataRecord> lIndexList = mCurSelectedSkill.GetEvolveIndexList();
            if (lIndexList == null)
            {
                UI.ShowTopMessage(GameCommon.Translate("此技能不能解封"));
            }
            else
            {
                meCurPage = eSkillWindowPage.eEvolve;
                UpdateSkillRightInfo();
            }
        }
        else
        {

            UI.ShowTopMessage(GameCommon.Translate("只有职业技能才能解封"));
        }
    }

    // 点击升级
    public void SkillUpgradeButton(NiceData data)
    {
        // Relies on the MESSAGE that ShowUpgradeInfo stored on this button. A blocked skill shows
        // that message, and otherwise the cost is checked again before the request is sent.
        if (mCurSelectedSkill == null)
            return;

        string lMessage = (string)data.get("MESSAGE");
        if (!string.IsNullOrEmpty(lMessage))
        {
            UI.ShowTopMessage(lMessage);
        }
        else
        {
            // The cost is re-read instead of trusting the colour on the button, because resources
            // can change between the panel draw and the click.
            List<ResourceData> lCostList = mCurSelectedSkill.GetUpgrateCostList();
            if (!mCurSelectedSkill.EnoughCost(lCostList, true))
                return;

            tEvent lEvent = Net.Start("CS_RequestSkillLevelUp");
            lEvent.set("SKILL_ID", mCurSelectedSkill.mId);
            lEvent.Start();
        }
    }

    public void SelectSkillEvolveButton(NiceData data)
    {
        // The clicked button object arrives in the event data under BUTTON and becomes the
        // highlighted seal. The record stored by ShowEvolveInfo drives the details.
        GameObject lObj = data.getObject("BUTTON") as GameObject;
        ShowEvolveSelectButton(lObj);

        DataTable.DataRecord record = data.getObject("RECORD") as DataTable.DataRecord;
        if (record != null)
            ShowEvolveInfo(record);
    }

    // 点击进化
    public void SkillEvolveButton(NiceData data)
    {
        // Mirrors SkillUpgradeButton for the seal page. When no record was stored, the cost check
        // is skipped and the request is still sent with the selected skill's ID.
        string lMessage = (string)data.get("MESSAGE");
        if (!string.IsNullOrEmpty(lMessage))
        {
            UI.ShowTopMessage(lMessage);
        }
        else
        {
            DataTable.DataRecord lRecord = data.getObject("REOCRD") as DataTable.DataRecord;
            if (lRecord != null)
            {
                // 判断材料够不够
                List<ResourceData> lCostList = mCurSelectedSkill.GetEvolveCostList(lRecord);
                if (!mCurSelectedSkill.EnoughCost(lCostList, true))
                    return;
            }

            tEvent lEvent = Net.StartEvent("CS_RequestSkillIntensify");
            lEvent.set("SKILL_ID", mCurSelectedSkill.mId);
            lEvent.Start();
        }
    }

    // 点击技能图标
    public void SelectSkillItem(NiceData data)
    {
        // Clicking does not change the selection here. It only arms the preview cast for a
        // different index, while the selection itself changes in CenterCallBack.
        mbShowJustEvolveInfo = false;
        int lIndex = (int)data.get("GRIDITEM");

        if (lIndex == mCurSelectedSlot)
            return;

        mbDoSkill = true;
    }

    // 点击调整技能
    public void SetUpButton(NiceData n)
    {
        // Entering setup mode first snapshots the current slot IDs onto the confirm button. The
        // grid is then refreshed for drag mode, the slots are reloaded from skill data, and the
        // slot UI is redrawn.
        ShowSetUpInfo(true);
        ShowUpgradePanel(false);
        mbSkillGridCenter = true;
        UpdateUI();
        InitSkillSetupSlot();
        FlushSkillSetupSlotUI();
    }

    // 点击重置技能
    public void ResetButton(NiceData n)
    {
        // Only opens the separate reset window. Any follow-up refresh happens elsewhere.
        UI.OpenWindow("ResetSkillWindow");
    }

    public void SureSetupButton(NiceData n)
    {
        // Leaves setup mode and redraws the normal view before deciding whether to save.
        ShowSetUpInfo(false);
        ShowUpgradePanel(true);
        mbSkillGridCenter = true;
        UpdateUI();

        // A save is sent only when a change was flagged and at least one slot differs from the
        // snapshot taken on entry. Moving a skill away and back therefore sends nothing.
        if (mHaveChangedSetup)
        {
            mHaveChangedSetup = false;

            // 有改变
            bool changed = false;
            for (int i = 0; i < mSetupSlots.Length; i++)
            {
                int lSkillID = 0;
                if (n.get("SLOT_" + i.ToString(), out lSkillID) && lSkillID != mSetupSlots[i])
                {
                    changed = true;
                    break;
                }
            }

            if (changed)
            {
                FlushSkillSetupSlotUI();
                SyncSkillSetToServer();
            }
        }
    }

    public void CancleSetupButton(NiceData n)
    {
        // Leaves setup mode without saving or clearing mHaveChangedSetup. The next SetUpButton
        // reloads the slots from skill data, and while the flag stays set the close button still
        // offers to save.
        ShowSetUpInfo(false);
        ShowUpgradePanel(true);
        mbSkillGridCenter = true;
        UpdateUI();
    }
    #endregion
}
