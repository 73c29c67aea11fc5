/*
 * Drives the role screen shown after login. It switches between a page that lists up to three
 * existing roles and a page that creates a new wizard or fighter. Open reads the role slots from
 * the login event into mRoleInfoList and picks the select page when any role exists; Refresh then
 * redraws the widget groups of the current page. mePage and mSlot are the shared state: each
 * button handler changes them and then redraws only what depends on them, while ShowUIRoleObject
 * keeps one 3D role model per page and slot in ObjectManager under negative ids. The OK button
 * either requests an existing role's data or sends a create-role request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Logic;

public class CreatRoleWindow : tWindow
{
    private enum ePage
    {
        eNone   = 0,
        eSelect = 1,
        eCreat  = 2,
    }

    /// <summary>
    /// One existing role read from the login event. mOrder keeps the server slot number 1 to 3,
    /// which can differ from the role's index in mRoleInfoList when a lower slot is empty.
    /// </summary>
    private class RoleInfo
    {
        public string mName = string.Empty;
        public string mUnionName   = string.Empty;
        public int    mProfession  = 0;
        public int    mLevel       = 0;
        public int    mFightNum    = 0;
        public int    mOrder       = 0;
        public bool   mIsFirstGuided = false;
        /// <summary>
        /// Equipment ids read from EQUIP_LIST_n; used only to dress the model on the select page,
        /// and may stay null.
        /// </summary>
        public int[]  mUseEquip = null;
    }

    /// <summary>
    /// Set to the role count plus one when a create request is sent, e.g. two existing roles give
    /// 3.
    /// </summary>
    public static int mOrder = 1;
    public static bool mcOpenRealNameAuthentication = false;
    /// <summary>
    /// Set to true when a create request is sent; nothing in this class resets it.
    /// </summary>
    public static bool mcCreateRole                 = false;

	/// <summary>
	/// Current page; changed only by Open, the back button and the add button.
	/// </summary>
	private ePage mePage = ePage.eSelect;

    /// <summary>
    /// On the select page this is an index into mRoleInfoList; on the create page 0 means wizard
    /// and 1 means fighter. Entering either page through its button resets it to 0.
    /// </summary>
    private int mSlot = 0;

    /// <summary>
    /// Grid entry whose select marker is shown, kept so VisibleSelectObj can turn it back off.
    /// </summary>
    private GameObject mSelectObj = null;
    /// <summary>
    /// Name to submit; kept in step with the input by its onChange delegate and by RandomName.
    /// </summary>
    private string mName = string.Empty;


    private List<RoleInfo> mRoleInfoList = new List<RoleInfo>();

    public CreatRoleWindow() { }

    /// <summary>
    /// Each registration binds a UI button event to the public handler of this window named by the
    /// second string, so renaming a handler breaks its binding.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_creat_role_back_button", new WindowEventFactory(this, "CreatRoleBackButton"));
        EventCenter.StaticRegister("Button_creat_role_ok_button",   new WindowEventFactory(this, "CreatRoleOkButton"));
        EventCenter.StaticRegister("Button_select_role_icon_button", new WindowEventFactory(this, "SelectRoleIconButton"));
        EventCenter.StaticRegister("Button_add_role_icon_button", new WindowEventFactory(this, "AddRoleIconButton"));
        EventCenter.StaticRegister("Button_random_name_button", new WindowEventFactory(this, "RandomNameButton"));

        EventCenter.StaticRegister("Button_creat_role_icon_button", new WindowEventFactory(this, "CreatRoleIconButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        // Must run before the page choice below, because that choice depends on the role count
        // this produces.
        InitRoleInfoData(param);

        //-- 分配页面
        //-- 有角色，就进入选择角色界面
        mePage = mRoleInfoList.Count > 0 ? ePage.eSelect : ePage.eCreat;

        //-- 刷新界面
        Refresh(null);
    }

    public override void OnOpen()
    {
		GameMain.Show("RealNameAuthenticationWindow >" + mcOpenRealNameAuthentication.ToString());

		if (mcOpenRealNameAuthentication)
		{
        }
    }

    /// <summary>
    /// 登录成功初始化数据
    /// </summary>
    private void InitRoleInfoData(object param)
    {
        // When param is not a tEvent the role list is left as it is; after OnClose has cleared it,
        // this makes the create page open.
        Logic.tEvent tempEvent = param as Logic.tEvent;
        if(tempEvent == null)
        {
            LOG.logError("tEvent is null");
            return;
        }

        mRoleInfoList.Clear();
        // Slots 1 to 3 are read from keys suffixed with the slot number, and only slots with a
        // DBID above 0 are added. With only slot 2 filled, the list holds one role at index 0
        // whose mOrder is 2.
        for (int i = 1; i < 4; i++)
        {
            string indexKey = i.ToString();
            int dbid = 0;
            tempEvent.get("DBID_" + indexKey, out dbid);

            if(dbid > 0)
            {
                RoleInfo tempRoleInfo = new RoleInfo();
                tempRoleInfo.mName = (string)tempEvent.get("NAME_" + indexKey);
                tempRoleInfo.mLevel = (int)tempEvent.get("LEVEL_" + indexKey);
                tempRoleInfo.mFightNum = (int)tempEvent.get("FIGHT_POWER_" + indexKey);
                tempRoleInfo.mProfession = (int)tempEvent.get("OCCUPATION_" + indexKey);
                tempRoleInfo.mUnionName = string.Empty;
                tempRoleInfo.mOrder = i;
                // Read as int and narrowed to sbyte; any positive value counts as already guided.
                sbyte tempIsFirstGuided = (sbyte)(int)tempEvent.get("IS_GUIDED_" + indexKey);
                tempRoleInfo.mIsFirstGuided = tempIsFirstGuided > 0;

                tempEvent.getData().GetIntArray("EQUIP_LIST_" + indexKey, out tempRoleInfo.mUseEquip);
                
                mRoleInfoList.Add(tempRoleInfo);
            }
        }
    }
    
    /// <summary>
    /// 获得角色数据
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    private RoleInfo GetRoleInfo(int slot)
    {
        // Returns null for any slot outside the list, which callers treat as an empty entry or as
        // nothing to show.
        if (slot >= 0 && slot < mRoleInfoList.Count)
        {
            return mRoleInfoList[slot];
        }

        return null;
    }

    /// <summary>
    /// 刷新选择或创建角色界面
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public override bool Refresh(object param)
    {
        bool isSelectPage = mePage == ePage.eSelect;

        //-- 可见性开关
        SetVisible(isSelectPage, "down_select_info", "down_right_select_info", "top_left_select_info");
        // The two pages use separate widget groups, so only one page's set is visible at a time.
        SetVisible(!isSelectPage, "down_creat_info", "top_left_creat_info", "top_right_creat_info");

        //-- Ok按钮的文本和返回按钮
        GameObject okButton = GetSub("creat_role_ok_button");
        if (okButton != null)
        {
            SetAllLabels(okButton, isSelectPage ? GameCommon.Translate("开始游戏") : GameCommon.Translate("创建角色"));
        }
        // The back button exists only on the create page; the select page has nothing to go back
        // to.
        SetVisible(!isSelectPage, "creat_role_back_button");

        // Drawn on both pages so the model matches mePage and mSlot before the page details are
        // filled.
        ShowUIRoleObject();

        if (isSelectPage)
        {
            ShowSelectInfo();
        }
        else
        {
            ShowCreatInfo();
        }
        
        return true;
    }

    public override void OnClose()
    {
        // Both object id ranges used by ShowUIRoleObject are deleted here, so no role model
        // outlives the window.
        mSlot       = 0;
        mSelectObj  = null;
        mName       = string.Empty;
        mRoleInfoList.Clear();

        int start = -460;
        int end = -450;
        for (int i = start; i <= end; i++)
        {
            ObjectManager.Self.DeleteObject(i);
        }

        start = -480;
        end = -470;
        for (int i = start; i <= end; i++)
        {
            ObjectManager.Self.DeleteObject(i);
        }

        Destroy();
    }

    #region 选择页面

    /// <summary>
    /// 展示选择页面信息
    /// </summary>
    private void ShowSelectInfo()
    {
        ShowTopLeftSelectInfo();
        ShowDownSelectInfo();
    }

    /// <summary>
    /// 展示左上角选择角色界面
    /// </summary>
    private void ShowTopLeftSelectInfo()
    {
        // The grid always shows three entries: roles by list index first, then empty entries.
        int maxCount = 3;

        GameObject topLeftSelectInfo = GetSub("top_left_select_info");
        UIGrid iconGrid = GameCommon.FindComponent<UIGrid>(topLeftSelectInfo, "icon_grid");
        iconGrid.MaxCount = maxCount;
        System.Collections.Generic.List<Transform> tempList = iconGrid.GetChildList();
        
        RoleInfo roleInfo = null;
        for (int i = 0; i < maxCount; i++)
        {
            GameObject tempObj = tempList[i].gameObject;
            roleInfo = GetRoleInfo(i);

            GameObject infoObj = GameCommon.FindObject(tempObj, "info");
            infoObj.SetActiveBetter(roleInfo != null);
            GameObject emptyObj = GameCommon.FindObject(tempObj, "empty");
            emptyObj.SetActiveBetter(roleInfo == null);
            if (roleInfo != null)
            {
                // Professions are grouped by hundreds, e.g. 101 gives 1 and 201 gives 2. Group 1
                // gets the first sprite of each pair and every other group the second.
                int sprite_index = roleInfo.mProfession / 100;
                UISprite selectSprite = GameCommon.FindComponent<UISprite>(infoObj, "select_sprite");
                if (selectSprite != null)
                {
                    selectSprite.spriteName = sprite_index == 1 ? "xzjs3_2" : "xzjs3_3";
                    // The select marker starts hidden and is turned on only for the entry at
                    // mSlot, through VisibleSelectObj.
                    selectSprite.gameObject.SetActiveBetter(false);
                }
                UISprite commonSprite = GameCommon.FindComponent<UISprite>(infoObj, "common_sprite");
                if (commonSprite != null)
                {
                    commonSprite.spriteName = sprite_index == 1 ? "xzjs3_4" : "xzjs3_5";
                }

                if (i == mSlot)
                {
                    VisibleSelectObj(tempObj);
                }

                GameCommon.SetUIText(infoObj, "level", string.Format("Lv{0}", roleInfo.mLevel));
                GameCommon.SetUIText(infoObj, "name", roleInfo.mName);

                GameObject selectRoleIconButton = GameCommon.FindObject(infoObj, "select_role_icon_button");
                if (selectRoleIconButton != null)
                {
                    // SLOT and PARENT are read back by SelectRoleIconButton to switch the role and
                    // move the marker.
                    GameCommon.GetButtonData(selectRoleIconButton).set("SLOT", i);
                    GameCommon.GetButtonData(selectRoleIconButton).set("PARENT", tempObj);
                    GameCommon.FindComponent<UISprite>(selectRoleIconButton, "occupation_icon").spriteName = sprite_index == 1 ? "cjjs3_7" : "cjjs3_8";
                }
            }
            else
            {
                // Each empty entry offers the add button except the last one, which shows the
                // closed sprite. With two roles the only empty entry is the last, so the add
                // button appears only while fewer than two roles exist.
                GameCommon.SetUIVisiable(emptyObj, "add_role_icon_button", i < maxCount - 1);
                GameCommon.SetUIVisiable(emptyObj, "close_sprite", i == maxCount - 1);
            }
        }
    }

    /// <summary>
    /// 展示下方角色信息
    /// </summary>
    private void ShowDownSelectInfo()
    {
        GameObject downSelectInfo = GetSub("down_select_info");
        // Hidden when mSlot points past the list, e.g. when no role exists.
        RoleInfo roleInfo = GetRoleInfo(mSlot);
        downSelectInfo.SetActiveBetter(roleInfo != null);
        if (roleInfo == null)
        {
            return;
        }

        GameCommon.SetUIText(downSelectInfo, "level", string.Format("Lv{0}", roleInfo.mLevel));
        GameCommon.SetUIText(downSelectInfo, "name", roleInfo.mName);
    }

    /// <summary>
    /// 显示选中标记
    /// </summary>
    /// <param name="obj"></param>
    private void VisibleSelectObj(GameObject obj)
    {
        // Reverts the previous marker to its common sprite before marking obj; a null obj only
        // reverts the previous one.
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, "select_sprite", false);
            GameCommon.SetUIVisiable(mSelectObj, "common_sprite", true);
        }
        if (obj != null)
        {
            mSelectObj = obj;
            GameCommon.SetUIVisiable(mSelectObj, "select_sprite", true);
            GameCommon.SetUIVisiable(mSelectObj, "common_sprite", false);
        }
    }
    #endregion

    #region 创建页面

    /// <summary>
    /// 展示创建页面
    /// </summary>
    private void ShowCreatInfo()
    {
        // bInit is true here so the two occupation buttons receive their SLOT values; later
        // switches skip that step.
        ShowTopLeftCreatInfo(true);
        ShowTopRightCreatInfo();
        ShowDownCreatInfo();
    }

    /// <summary>
    /// 展示左上方创建角色界面
    /// </summary>
    private void ShowTopLeftCreatInfo(bool bInit = false)
    {
        // Marks whichever of the two occupation entries matches mSlot and unmarks the other.
        CHAR_OCCUPATION occupation = GetOccupationBySlot();

        GameObject topLeftSelectInfo = GetSub("top_left_creat_info");
        GameObject selectWizard = GameCommon.FindObject(topLeftSelectInfo, "select_wizard");
        GameObject creatRoleIconButton = GameCommon.FindObject(selectWizard, "creat_role_icon_button");
        if (bInit)
        {
            // The wizard button carries slot 0 and the fighter button slot 1; CreatRoleIconButton
            // reads these back.
            GameCommon.GetButtonData(creatRoleIconButton).set("SLOT", GetSlotByOccupation(CHAR_OCCUPATION.WIZARD));
        }
        GameCommon.SetUIVisiable(selectWizard, "select_sprite", occupation == CHAR_OCCUPATION.WIZARD);
        GameCommon.SetUIVisiable(selectWizard, "common_sprite", occupation != CHAR_OCCUPATION.WIZARD);

        GameObject selectFighter = GameCommon.FindObject(topLeftSelectInfo, "select_fighter");
        creatRoleIconButton = GameCommon.FindObject(selectFighter, "creat_role_icon_button");
        if (bInit)
        {
            GameCommon.GetButtonData(creatRoleIconButton).set("SLOT", GetSlotByOccupation(CHAR_OCCUPATION.FIGHTER));
        }
        GameCommon.SetUIVisiable(selectFighter, "select_sprite", occupation == CHAR_OCCUPATION.FIGHTER);
        GameCommon.SetUIVisiable(selectFighter, "common_sprite", occupation != CHAR_OCCUPATION.FIGHTER);
    }

    /// <summary>
    /// 展示右上方角色信息
    /// </summary>
    private void ShowTopRightCreatInfo()
    {
        GameObject topLeftSelectInfo = GetSub("top_right_creat_info");

        // Base record id per occupation: 201 for wizard, 101 for fighter. The same number is cast
        // to a profession for the head icon.
        int char_base = GetOccupationBySlot() == CHAR_OCCUPATION.WIZARD ? 201 : 101;
        DataTable.DataRecord charRecord = DataCenter.mCharBase.GetRecord(char_base);
        if (charRecord == null)
        {
            LOG.logError("CharBase DataRecord is null >>>" + char_base.ToString());
            return;
        }

        string spriteName = "cjjs3_21";
        if (GetOccupationBySlot() == CHAR_OCCUPATION.WIZARD)
        {
            spriteName = "cjjs3_22";
        }
        UISprite occupationNameIcon = GameCommon.FindComponent<UISprite>(topLeftSelectInfo, "occupation_name_icon");
        if (occupationNameIcon != null)
        {
            occupationNameIcon.spriteName = spriteName;    
        }

        UICommon.SetRoleHeadIcon(topLeftSelectInfo, "head_icon", (CHAR_PROFESSION)char_base,0, false);

        string desCont = string.Empty;
        if (GetOccupationBySlot() == CHAR_OCCUPATION.FIGHTER)
        {
            desCont = (string)DataCenter.mGlobalConfig.GetData("WARRIOR_CREAT_DES", "VALUE");        
        }
        else
        {
            desCont = (string)DataCenter.mGlobalConfig.GetData("MAGICIANT_CREAT_DES", "VALUE");    
        }
        GameCommon.SetUIText(topLeftSelectInfo, "occupation_des", desCont);

        // Three ratings, each drawn with the icon sprite at the same index in spriteNameList.
        List<int> starList = new List<int>()
        {
            (int)charRecord["ATTR_STAR"],
            (int)charRecord["DEF_STAR"],
            (int)charRecord["CONTROL_STAR"],
        };
        List<string> spriteNameList = new List<string>() { "cjjs3_9","cjjs3_10","cjjs3_11" };

        int count = starList.Count;
        UIGrid uiGrid = GameCommon.FindComponent<UIGrid>(topLeftSelectInfo, "occupation_base_attr_grid");
        uiGrid.MaxCount = count;
        System.Collections.Generic.List<Transform> list = uiGrid.GetChildList();

        for (int i = 0; i < count; i++)
        {
            GameObject tempObj = list[i].gameObject;
            int starNum = starList[i];
            string tempName = spriteNameList[i];

            GameCommon.SetUISprite(tempObj, "icon", tempName);

            UIGrid starGrid = GameCommon.FindComponent<UIGrid>(tempObj, "star_grid");
            starGrid.MaxCount = 5;
            List<Transform> starList1 = starGrid.GetChildList();

            // Each row has five stars. All are hidden first, then the first starNum appear 0.1 s
            // apart: a rating of 3 shows stars 1, 2 and 3 at 0, 0.1 and 0.2 s.
            for (int j = 0; j < 5; j++)
            {
                GameObject starObj = starList1[j].gameObject;
                GameCommon.SetUIVisiable(starObj, false, "star");
                if (j + 1 <= starNum)
                {
                    this.StartCoroutine(WaitForSeconds(j * 0.1f,
                        () =>
                      {
                          GameCommon.SetUIVisiable(starObj, true, "star");
                      }
                      ));
                }
            }
        }

        // ATTR_TYPE holds property ids joined by underscores; each id picks the sprite of one icon
        // in the grid.
        string attrTypeStr = (string)charRecord["ATTR_TYPE"];
        string[] attrTypeArr = attrTypeStr.Split('_');
        int attrTypeArrLength = attrTypeArr.Length;

        UIGrid attrTypeGrid = GameCommon.FindComponent<UIGrid>(topLeftSelectInfo, "occupation_attr_icon_grid");
        attrTypeGrid.MaxCount = attrTypeArrLength;
        List<Transform> attrList = attrTypeGrid.GetChildList();

        for (int i = 0; i < attrTypeArrLength; i++)
        {
            GameObject tempObj = attrList[i].gameObject;
            int attrType = Convert.ToInt32(attrTypeArr[i]);
            string spriteName1 = UICommon.GetPropertySpriteName((eProperty)attrType);
            GameCommon.SetUISprite(tempObj, "icon", spriteName1);
        }
    }
    

    /// <summary>
    /// 展示下方输入名字界面
    /// </summary>
    private void ShowDownCreatInfo()
    {
        GameObject DownCreatInfo = GetSub("down_creat_info");

        UIInput nameInput = GameCommon.FindComponent<UIInput>(DownCreatInfo, "name_input");
        // Matches the eight-character upper bound in CheckNameRule.
        nameInput.characterLimit = 8;
        nameInput.defaultText = GameCommon.Translate("输入玩家名字");
        
        // Keeps mName equal to whatever the player types.
        EventDelegate del = new EventDelegate(() => 
            {
                mName = nameInput.value;
            });
        nameInput.onChange.Add(del);

        // The create page always starts with a random name filled in.
        RandomName();
    }

    private void RandomName()
    {
        string names = string.Empty;

        // Integer Random.Range excludes its upper bound, so any record id from 1 to the record
        // count can be chosen.
        int first = UnityEngine.Random.Range(1, DataCenter.mNameFirst.GetRecordCount() + 1);
        int second = UnityEngine.Random.Range(1, DataCenter.mNameSecond.GetRecordCount() + 1);
        names = (string)DataCenter.mNameFirst.GetData(first, "VALUE");
        names += (string)DataCenter.mNameSecond.GetData(second, "VALUE");

        UIInput nameInput = GetComponent<UIInput>("name_input");
        nameInput.isSelected = false;
        // The two parts together may exceed the limit; five plus four characters give nine, cut to
        // the first eight.
        if (names.Length > nameInput.characterLimit)
        {
            names = names.Substring(0, nameInput.characterLimit);
        }
        nameInput.value = names;

        // Set directly so mName holds the name without relying on an input change event.
        mName = names;
    }
    
    /// <summary>
    /// 根据选择的
    /// </summary>
    /// <returns></returns>
    private CHAR_OCCUPATION GetOccupationBySlot()
    {
        // Meaningful only on the create page: slot 0 is wizard and any other slot is fighter.
        // GetSlotByOccupation below maps back the other way.
        if (mSlot == 0)
        {
            return CHAR_OCCUPATION.WIZARD;
        }
        else
        {
            return CHAR_OCCUPATION.FIGHTER;
        }
    }

    private int GetSlotByOccupation(CHAR_OCCUPATION eType)
    {
        if (eType == CHAR_OCCUPATION.FIGHTER)
        {
            return 1;
        }

        return 0;
    }
    #endregion

    #region 展示模型

    /// <summary>
    /// Shows the model for the current page and slot and hides all others. Select-page models use
    /// ids -460 to -450 and create-page models -480 to -470, counting down from the top of the
    /// range by mSlot: select slot 1 gives -451 and create slot 0 gives -470. An existing model is
    /// reused; otherwise one is created under role_point.
    /// </summary>
    private void ShowUIRoleObject()
    {
        int objID = 0;
        int start = 0;
        int end = 0;
        BaseObject tempObj = null;
        bool isSelectPage = mePage == ePage.eSelect;

        start = -460;
        end = -450;
        for (int i = start; i <= end; i++)
        {
            tempObj = ObjectManager.Self.GetObject(i);
            if(tempObj != null)
            {
                tempObj.SetVisible(false);
            }
        }

        start = -480;
        end = -470;
        for (int i = start; i <= end; i++)
        {
            tempObj = ObjectManager.Self.GetObject(i);
            if (tempObj != null)
            {
                tempObj.SetVisible(false);
            }
        }
        
        if (isSelectPage)
        {
            start = -460;
            end = -450;
        }
        else
        {
            start = -480;
            end = -470;
        }

        objID = end - mSlot;

        // A slot past the eleven ids of the range falls back to the top id, whose old model is
        // deleted so it is rebuilt for this role.
        if (objID < start)
        {
            objID = end;
            ObjectManager.Self.DeleteObject(objID);
        }

        tempObj = ObjectManager.Self.GetObject(objID);
        if (tempObj != null)
        {
            tempObj.SetVisible(true);
        }
        else
        {
            // The defaults fit the create page's wizard. The select page takes the role's
            // profession instead, and profession group 1 (e.g. 101) uses the male model.
            int profession = 201;
            CHAR_GENDER gender = CHAR_GENDER.GENDER_FEMAIL;

            GameObject parent = GetSub("role_point");

            if (isSelectPage)
            {
                profession = mRoleInfoList[mSlot].mProfession;
                int sprite_index = profession / 100;
                if (sprite_index == 1)
                {
                    gender = CHAR_GENDER.GENDER_MALE;
                }
            }
            else
            {
                if (mSlot == 1)
                {
                    profession = 101;
                    gender = CHAR_GENDER.GENDER_MALE;
                }
            }

            tempObj = UICommon.CreatUIRoleObject(profession, objID, gender, null, parent);
            if (tempObj != null)
            {
                tempObj.mMainObject.transform.localScale = Vector3.one * 100f;

                // Create-page models carry no equipment, so setup ends here.
                if (!isSelectPage)
                {
                    return;
                }

                RoleObject roleObj = tempObj as RoleObject;

                #region 展示选择角色的装备效果
                RoleInfo roleInfo = GetRoleInfo(mSlot);
                if (roleInfo != null)
                {
                    if (roleInfo.mUseEquip != null)
                    {
                        foreach (int id in roleInfo.mUseEquip)
                        {
                            DataTable.DataRecord tempEquipRecord = DataCenter.mEquipConfig.GetRecord(id);
                            if (tempEquipRecord != null)
                            {
                                int change_index = (int)tempEquipRecord["CHANGE_INDEX"];
                                int change_part = (int)tempEquipRecord["CHANGE_PART"];

                                // Only equipment whose config has both a nonzero CHANGE_INDEX and
                                // a nonzero CHANGE_PART changes the model; other items are skipped
                                // without error.
                                if (change_index != 0 && change_part != 0)
                                {
                                    int type = (int)tempEquipRecord["TYPE"];
                                    roleObj.AddUseEquip(type, id);
                                    roleObj.AddOrRemoveChangeModelPartData(change_part, UICommon.GetEquipShowPriority(type), change_index);
                                    roleObj.StartChangeModelPart(change_part);
                                }
                            }
                            else
                            {
                                LOG.logError("EquipConfig DataRecord is null >>>" + id.ToString());
                            }
                        }
                    }
                }
                #endregion
            }
        }
    }
    #endregion

    #region 按钮

    public void CreatRoleBackButton(NiceData data)
    {
        // Leaving the create page is refused until at least one role exists, since the select page
        // would be empty.
        if (mRoleInfoList.Count == 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先创建一个角色"));
            return;
        }

        mePage = ePage.eSelect;
        mSlot = 0;
        Refresh(null);
    }

    public void CreatRoleOkButton(NiceData data)
    {
        // Credentials are read from this window's own data and sent with every request below.
        string account          = (string)@get("ACCOUNT");
        string pswordmd5        = (string)@get("PSWORDMD5");

        if(mePage == ePage.eSelect)
        {
            RoleInfo roleInfo = GetRoleInfo(mSlot);
            if(roleInfo != null)
            {
                Close();
                UI.OpenWindow("LoadingWindow");
                // Roles already guided request their normal data; others request the first-guide
                // data. Both requests send the role's server slot mOrder, not its list index.
                if(roleInfo.mIsFirstGuided)
                {
                    tEvent tempEvent = Net.StartEvent("CS_RequestRoleData");
                    tempEvent.set("INDEX", roleInfo.mOrder);
                    tempEvent.set("ACCOUNT", account);
                    tempEvent.set("PSWORDMD5", pswordmd5);
                    tempEvent.Start();
                }
                else
                {
                    tEvent tempEvent = Net.StartEvent("CS_RequestFirstGuideRoleData");
                    tempEvent.set("INDEX", roleInfo.mOrder);
                    tempEvent.set("ACCOUNT", account);
                    tempEvent.set("PSWORDMD5", pswordmd5);
                    tempEvent.Start();
                }
                return;
            }
        }

        // Creation path; also reached on the select page when no role exists at mSlot.
        if(string.IsNullOrEmpty(account))
        {
            LOG.logError("account is null");
            return;
        }

		if (string.IsNullOrEmpty(mName))
		{
			UI.ShowTopMessage(GameCommon.Translate("请输入名字"));
			return;
		}

        // The check takes the name by reference. When it reports sensitive text, the name is
        // cleared and the player must enter another.
        if (UICommon.CheckSensitiveCharacter(ref mName))
        {
            mName = string.Empty;
            UI.ShowTopMessage(GameCommon.Translate("你的名字包含敏感字, 请重新输入"));
            return;
        }

        if (!CheckNameRule())
        {
            UI.ShowTopMessage(GameCommon.Translate("你输入的名字不符合规则"));
            return;
        }

        // From here the create request is sent while this window stays open.
        UI.OpenWindow("LoadingWindow");

        mcCreateRole = true;
        mOrder = mRoleInfoList.Count + 1;
        CHAR_OCCUPATION occupation = GetOccupationBySlot();
        tEvent createEvent = Net.StartEvent("CS_RequestCreateMainRole");
        createEvent.set("ACCOUNT", account);
        createEvent.set("PSWORDMD5", pswordmd5);
        createEvent.set("NAME", mName);
        createEvent.set("LEVEL", 1);
        createEvent.set("OCCUPATION", (int)occupation);
        // Gender follows occupation: fighter is male and wizard female, matching the models shown
        // on this page.
        createEvent.set("GENDER", occupation == CHAR_OCCUPATION.FIGHTER ? (int)CHAR_GENDER.GENDER_MALE : (int)CHAR_GENDER.GENDER_FEMAIL );
        createEvent.Start();
    }

    private bool  CheckNameRule()
    {
        // One to eight characters, each an ASCII letter, a digit or a CJK ideograph between 一 and
        // 龥.
        string pattern = @"^[a-zA-Z0-9一-龥]{1,8}$";
        if (!Regex.IsMatch(mName, pattern)) return false;
        return true;
    }

    /// <summary>
    /// Switches the selected role; clicking the role already selected does nothing.
    /// </summary>
    public void SelectRoleIconButton(NiceData data)
    {
        int slot = (int)data.@get("SLOT");
        if (mSlot == slot)
        {
            return;
        }

        mSlot = slot;

        ShowUIRoleObject();
        ShowDownSelectInfo();

        GameObject parentObj = data.getObject("PARENT") as GameObject;
        if (parentObj != null)
        {
            VisibleSelectObj(parentObj);
        }
    }

    /// <summary>
    /// Opens the create page with the wizard preselected.
    /// </summary>
    public void AddRoleIconButton(NiceData data)
    {
        mePage = ePage.eCreat;
        mSlot = 0;
        Refresh(null);
    }

    public void RandomNameButton(NiceData data)
    {
        // The button's events are disabled for half a second, so names cannot be rerolled faster
        // than that.
        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
        buttonObj.GetComponent<UIButtonEvent>().enabled = false;
        this.StartCoroutine(WaitForSeconds(0.5f,
            () =>
            {
                buttonObj.GetComponent<UIButtonEvent>().enabled = true;
            }));

        RandomName();
    }

    /// <summary>
    /// Switches occupation on the create page. ShowTopLeftCreatInfo runs without bInit because the
    /// button slots are already set.
    /// </summary>
    public void CreatRoleIconButton(NiceData data)
    {
        int slot = (int)data.@get("SLOT");
        if (mSlot == slot)
        {
            return;
        }

        mSlot = slot;
        ShowUIRoleObject();
        ShowTopLeftCreatInfo();
        ShowTopRightCreatInfo();
    }

    #endregion

    /// <summary>
    /// Runs callBack after waitTime seconds when started with StartCoroutine; a null callback is
    /// skipped.
    /// </summary>
    private IEnumerator WaitForSeconds(float waitTime, Action callBack)
    {
        yield return new WaitForSeconds(waitTime);
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Like WaitForSeconds, but waits for the end of the current frame.
    /// </summary>
    private IEnumerator  WaitForEndOfFrame(Action callBack)
    {
        yield return new WaitForEndOfFrame();
        if (callBack != null)
        {
            callBack();
        }
    }
}
