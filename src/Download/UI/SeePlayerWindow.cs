/*
 * Shows another player's profile: equipment, jewelry and fashion slots, base stats, PvP rank, pets
 * and a 3D role model. Open takes an int player DB id and sends a CS_OtherPlayerData request. If
 * the request succeeds and the window is still open, the response goes to Refresh, which stores it
 * in mRespEvt and rebuilds the attribute data and the equipped-item list before drawing every
 * section. The draw methods and button handlers all read mRespEvt and mUsingEquipDataList, so they
 * depend on Refresh having run. OnClose drops that state and deletes the role object under key
 * -520, the same key CreatRoleObject uses to create it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public class SeePlayerWindow : tWindow
{
    /// <summary>
    /// The enum values are used as numbers: they are stored as TYPE on the page buttons, cast to
    /// eEquipType in IsThisType, and used in slot arithmetic such as (pageType - 1) * 6. They must
    /// stay 1, 2, 3 in this order.
    /// </summary>
    enum eSeePlayPage
    {
        eEquip = 1,
        eJewelry = 2,
        eFashion = 3,
    }
    /// <summary>
    /// Holds the response of the latest successful CS_OtherPlayerData request. It is null before
    /// the first Refresh and after OnClose; AddFriend and InviteTroop read PLAYER_ID and NAME from
    /// it.
    /// </summary>
    tEvent mRespEvt;
    /// <summary>
    /// Holds only items with a nonzero mUseSlot and is rebuilt on each Refresh. It feeds the slot
    /// icons, the suit counts passed to the tip windows, and the role model's appearance.
    /// </summary>
    List<EquipData> mUsingEquipDataList = new List<EquipData>();

    BaseAttributeData mBaseAttributeData = new BaseAttributeData();


    /// <summary>
    /// Each button name is bound to a public handler of this window by the method's name string, so
    /// renaming PageButton, AddFriend and the other handlers breaks the binding. Three page buttons
    /// share PageButton and are told apart by their TYPE data.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_see_fashion_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_see_equip_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_see_jewelry_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_see_using_icon_button", new WindowEventFactory(this, "UsingIconButton"));
        EventCenter.StaticRegister("Button_see_pet_tips_button", new WindowEventFactory(this, "PetTipsButton"));
        EventCenter.StaticRegister("Button_see_details_button", new WindowEventFactory(this, "DetailsButton"));
        EventCenter.StaticRegister("Button_see_add_friend_button", new WindowEventFactory(this, "AddFriend"));
        EventCenter.StaticRegister("Button_see_invite_troop_button", new WindowEventFactory(this, "InviteTroop"));

        Net.Register("CS_OtherPlayerData", new DefineFactory<NetRequest>(2, true));
    }

    /// <summary>
    /// Refresh resets this to eEquip, so each newly loaded player opens on the equipment page.
    /// </summary>
    eSeePlayPage mePageType = eSeePlayPage.eEquip;
    /// <summary>
    /// Set to true only when the viewed player's object is found locally by DB id; it controls
    /// whether the details button is visible.
    /// </summary>
    bool mShowDetail;
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // Here mShowDetail still holds the value from the previous request. Refresh applies the
        // value computed below once the response arrives.
        GameCommon.SetUIVisiable(mGameObjUI, mShowDetail, "see_details_button");
        // Only an int parameter starts a request; any other type opens the window without loading
        // data.
        if (param.GetType() == typeof(int))
        {
            int playerDBID = (int)param;
            NetRequest request = Net.StartEvent("CS_OtherPlayerData") as NetRequest;
            request.set("PLAYER_ID", playerDBID);

            var obj = ObjectManager.Self.FindObjectByDBID(playerDBID);
            if (null == obj)
            {
                mShowDetail = false;
            }
            else
            {
                mShowDetail = true;
            }

            // The callback runs once the server answers, and by then the window may already be
            // closed, so Refresh runs only while IsOpen. PLAYER_ID is written back into the
            // response because AddFriend and InviteTroop read it from mRespEvt.
            request.Start((respEvent) =>
            {
                ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
                if (result == ERROR_CODE.ERROR_NONE)
                {
                    //兼容BUG,缺属性
                    respEvent.set("PLAYER_ID", playerDBID);
                    //检查窗口是是否在打开状态
                    if (IsOpen())
                    {
                        Refresh(respEvent);
                    }
                }
                else
                {
                    UI.ShowTopMessage(result);
                }
            });
        }
    }

    public override void OnClose()
    {
        // The list is cleared rather than nulled, so GetUsingFashionSuitCount and
        // InitUsingEquipData can still use it later. mBaseAttributeData is recreated at the next
        // Refresh.
        mRespEvt = null;
        mUsingEquipDataList.Clear();
        mBaseAttributeData = null;
        // Removes the preview role created with key -520 in CreatRoleObject.
        ObjectManager.Self.DeleteObject(-520);
    }

    /// <summary>
    /// The button labels are set before the null check, so they update even when param is not a
    /// tEvent, in which case the method returns false. InitUsingEquipData must run before
    /// ShowTweenUsingEquipIcon and CreatRoleObject, because both read the list it fills.
    /// </summary>
    public override bool Refresh(object param)
    {
        SetAllLabels(GetSub("see_add_friend_button"), GameCommon.Translate("添加好友"));
        var label = GameCommon.Translate("邀请组队");
        // The invite button's text changes depending on whether the local player already has a
        // troop.
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            label = GameCommon.Translate("邀请入队");
        }
        SetAllLabels(GetSub("see_invite_troop_button"), label);
        mRespEvt = param as tEvent;
        if (mRespEvt == null)
        {
            return false;
        }
        GameCommon.SetUIVisiable(mGameObjUI, mShowDetail, "see_details_button");
        mBaseAttributeData = new BaseAttributeData();
        NiceData playerAttributes = mRespEvt.getData() as NiceData;
        if (playerAttributes != null)
        {
            mBaseAttributeData.UpdateAttributeData(playerAttributes);
        }
        SetPageButtonData();
        InitUsingEquipData();

        mePageType = eSeePlayPage.eEquip;
        ShowPageButton();
        ShowTweenUsingEquipIcon();
        ShowBaseLabels();
        ShowPetInfos();
        CreatRoleObject();
        return true;
    }

    /// <summary>
    /// Fills mUsingEquipDataList from the EQUIP_DATA table. If the table is missing, the method
    /// logs an error and returns before clearing, so the list keeps whatever it already held.
    /// </summary>
    void InitUsingEquipData()
    {
        var table = mRespEvt.getTable("EQUIP_DATA");
        if (null == table)
        {
            LOG.logError("NiceTable is null");
            return;
        }
        mUsingEquipDataList.Clear();
        var records = table.GetAllRecord();
        foreach (var r in records.Values)
        {
            var data = RoleEquipData.InitEquipDataByServerRecord(r);
            if (data.mUseSlot != 0)  //没有装备的不管它
            {
                mUsingEquipDataList.Add(data);
            }
        }
    }

    /// <summary>
    /// Both tween parents are activated, their old UITweener components destroyed, and their alpha
    /// set to 0. This keeps repeated page switches from stacking tweens. Only the parent chosen in
    /// ShowUsingEqupIcon fades back in; the other stays invisible at alpha 0.
    /// </summary>
    void ShowTweenUsingEquipIcon()
    {
        var durationTime = 0.25f;
        var equipTweenParent = GetSub("equip_tween_parent");
        equipTweenParent.SetActiveBetter(true);
        var fashionTweenParent = GetSub("fashion_tween_parent");
        fashionTweenParent.SetActiveBetter(true);
        var tweenParent = new List<GameObject>()
        {
            equipTweenParent, fashionTweenParent,
        };
        foreach (var t in tweenParent)
        {
            var oldTweens = t.GetComponents<UITweener>();
            foreach (var oldTween in oldTweens)
            {
                UnityEngine.Object.Destroy(oldTween);
            }

            var ui = t.GetComponent<UIWidget>();
            if (ui != null)
            {
                ui.alpha = 0;
            }
        }
        ShowUsingEqupIcon(fashionTweenParent, equipTweenParent, durationTime);
    }

    void ShowUsingEqupIcon(GameObject fashionTweenParent, GameObject equipTweenParent, float durationTime)
    {
        var pageType = (int)mePageType;
        var isFashion = mePageType == eSeePlayPage.eFashion;
        var tweenParent = isFashion ? fashionTweenParent : equipTweenParent;

        var tweenAlpha = tweenParent.AddComponent<TweenAlpha>();
        // The fade lasts twice durationTime, which is 0.5 seconds with the 0.25 passed in.
        tweenAlpha.duration = durationTime * 2;
        tweenAlpha.delay = 0;
        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        tweenAlpha.PlayForward();

        var grid = tweenParent.GetComponentInChildren<UIGrid>();
        // Suit effects on the equipment grid are hidden first, so they do not show through on the
        // fashion page.
        if (isFashion)
        {
            //时装试试先隐藏哥
            var parentGrid = equipTweenParent.GetComponentInChildren<UIGrid>();
            foreach (var g in parentGrid.GetChildList())
            {
                GameCommon.SetUIVisiable(g.gameObject, false, "suit_effect");
            }

            // Each of the three fashion slots is matched by index to the fashion type list. The
            // first equipped item of that type fills the slot; if none matches, the icon button is
            // hidden.
            int max = 3;
            var fashionTypes = UICommon.GetFashionTypeList();
            grid.MaxCount = max;
            var childs = grid.GetChildList();
            for (int i = 0; i < max; ++i)
            {
                var icon = childs[i].gameObject;
                var fashionType = fashionTypes[i];
                EquipData findData = null;
                foreach (var ed in mUsingEquipDataList)
                {
                    if (ed.mType == fashionType)
                    {
                        findData = ed;
                        break;
                    }
                }
                GameCommon.SetUIVisiable(icon, findData != null, "see_using_icon_button");
                if (findData != null)
                {
                    // fuwenIndex 1 and 2 read gem ids 0 and 1, and fuwen_icon_N is shown only when
                    // its gem id is above 0.
                    for (int fuwenIndex = 1; fuwenIndex < 3; ++fuwenIndex)
                    {
                        var gemId = findData.mGemIDlist[fuwenIndex - 1];
                        GameCommon.SetUIVisiable(icon, "fuwen_icon_" + fuwenIndex, gemId > 0);
                    }

                    var iconButton = GameCommon.FindObject(icon, "see_using_icon_button");
                    UICommon.SetResSprite(iconButton, RESOURCE_TYPE.RESOURCE_ICON, findData.mIndex);
                    GameCommon.GetButtonData(iconButton).set("DATA", findData);
                }
            }
        }
        else
        {
            bool isJewelry = mePageType == eSeePlayPage.eJewelry;
            // The jewelry page has 4 slots with cells twice as tall (194 against 97); the
            // equipment page has 6.
            var max = isJewelry ? 4 : 6;
            grid.cellHeight = isJewelry ? 194 : 97;
            grid.MaxCount = max;
            var childs = grid.GetChildList();
            //先重置成默认背景
            for (int i = 0; i < max; ++i)
            {
                var icon = childs[i].gameObject;
                // Sets each slot's default background. For example, the equipment page (pageType
                // 1) at slot 0 gets "zj3_3", and the jewelry page (pageType 2) at slot 0 gets
                // "zj3_9".
                var backgroundIndex = "zj3_" + ((pageType - 1) * 6 + i + 3);
                GameCommon.SetUISprite(icon, "empty", backgroundIndex);
                GameCommon.SetUIVisiable(icon, false, "see_using_icon_button");
                GameCommon.SetUIVisiable(icon, true, "empty");
            }

            // Items on a page have mType values from index+1 upward, so slot = mType - index - 1.
            // For example, on the jewelry page index is 6, and an item with mType 8 goes to
            // childs[1]. An mType outside index+1..index+max would index past the grid.
            var index = 6 * (pageType - 1);
            var suitDic = RoleEquipData.GetEquipGroups(mUsingEquipDataList);
            foreach (var ed in mUsingEquipDataList)
            {
                if (ed != null && ed.IsThisType((eEquipType)pageType))
                {
                    var record = ed.mConfigRecord;
                    if (null == record)
                    {
                        continue;
                    }
                    var childId = ed.mType;
                    childId -= index;
                    var icon = childs[childId - 1].gameObject;
                    var iconButton = GameCommon.FindObject(icon, "see_using_icon_button");
                    iconButton.SetActiveBetter(true);
                    GameCommon.SetUIVisiable(icon, false, "empty", "wear_effect");

                    var groupId = ed.mActivatedGroup;
                    bool visibleSuitEffect = false;
                    // The suit effect appears only when at least two equipped items share this
                    // item's activated group.
                    if (suitDic.ContainsKey(groupId))
                    {
                        visibleSuitEffect = suitDic[groupId].Count > 1;
                    }
                    var suitEffect = GameCommon.FindObject(icon, "suit_effect");
                    suitEffect.SetActiveBetter(visibleSuitEffect);
                    if (visibleSuitEffect)
                    {
                        var panel = mGameObjUI.GetComponent<UIPanel>();
                        // The effect is drawn one sorting order above the window panel, or at 0
                        // when there is no panel.
                        var depth = panel != null ? panel.sortingOrder + 1 : 0;
                        UICommon.ShowSuitEffect(suitEffect, groupId, depth);
                    }

                    UICommon.SetResSprite(iconButton, RESOURCE_TYPE.RESOURCE_ICON, ed.mIndex);
                    UICommon.SetResFrameSpriteWithQuality(icon, "frame_icon", ed.mQuality);

                    UICommon.AddAwakeStar(iconButton.GetComponent<UISprite>(), ed.mAwakeStar);

                    GameCommon.GetButtonData(iconButton).set("DATA", ed);
                }
            }
            // The grid is repositioned after MaxCount and the cell height change, so the slots are
            // laid out again.
            grid.Reposition();
        }
    }

    /// <summary>
    /// These TYPE values are read back in PageButton to pick the page.
    /// </summary>
    void SetPageButtonData()
    {
        SetButtonData("see_equip_button", "TYPE", (int)eSeePlayPage.eEquip);
        SetButtonData("see_jewelry_button", "TYPE", (int)eSeePlayPage.eJewelry);
        SetButtonData("see_fashion_button", "TYPE", (int)eSeePlayPage.eFashion);
    }

    /// <summary>
    /// The current page's button shows its select sprite and the others their common sprite.
    /// </summary>
    void ShowPageButton()
    {
        string buttonSelectName = "see_equip_button";
        if (mePageType == eSeePlayPage.eJewelry)
        {
            buttonSelectName = "see_jewelry_button";
        }
        else if (mePageType == eSeePlayPage.eFashion)
        {
            buttonSelectName = "see_fashion_button";
        }
        var allButtonList = new List<string>()
        {
            "see_equip_button", "see_jewelry_button", "see_fashion_button",
        };
        foreach (var buttonName in allButtonList)
        {
            VisibleButtonSelectSprite(GetSub(buttonName), buttonName == buttonSelectName);
        }
    }
    void VisibleButtonSelectSprite(GameObject buttonObj, bool bVisible)
    {
        GameCommon.SetUIVisiable(buttonObj, bVisible, "select_sprite");
        GameCommon.SetUIVisiable(buttonObj, !bVisible, "common_sprite");
    }


    /// <summary>
    /// Counts equipped items of any type whose config GROUPID equals suitID.
    /// FrangmentFashionTipsWindow calls this through a callback set in UsingIconButton.
    /// </summary>
    int GetUsingFashionSuitCount(int suitID)
    {
        int count = 0;
        if (mUsingEquipDataList != null)
        {
            foreach (var v in mUsingEquipDataList)
            {
                if ((int)v.mConfigRecord["GROUPID"] == suitID)
                {
                    count += 1;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// Groups the equipped items for FrangmentEquipTipsWindow, which calls this through
    /// mGetUsingEquipSuitDic. It returns null only when the list is null.
    /// </summary>
    Dictionary<int, List<EquipData>> GetUsingEquipSuitDic()
    {
        if (mUsingEquipDataList != null)
        {
            return RoleEquipData.GetEquipGroups(mUsingEquipDataList);
        }
        return null;
    }
    void CreatRoleObject()
    {
        Int32 occupation = (Int32)mRespEvt.get("OCCUPATION");
        CHAR_GENDER gender = CHAR_GENDER.GENDER_MALE;
        // The hundreds digit picks the gender: for example, occupation 203 gives oc 2, which is
        // female, while 101 gives 1, which stays male.
        var oc = occupation / 100;
        if (oc == 2)
        {
            gender = CHAR_GENDER.GENDER_FEMAIL;
        }
        int key = -520;
        var rolePoint = GetSub("role_point");
        // Maps CHANGE_PART to priority to CHANGE_INDEX. Items with CHANGE_PART 0 leave the model
        // unchanged. When two items share both part and priority, the later one in the list
        // overwrites the earlier.
        var dic = new Dictionary<int, Dictionary<eEquipShowPriority, int>>();
        foreach (var v in mUsingEquipDataList)
        {
            var temp = v.mConfigRecord;
            int changePart = (int)temp["CHANGE_PART"];
            if (changePart != 0)
            {
                int changeIndex = (int)temp["CHANGE_INDEX"];
                eEquipShowPriority priority = UICommon.GetEquipShowPriority(v.mType);

                if (dic.ContainsKey(changePart))
                {
                    if (dic[changePart].ContainsKey(priority))
                    {
                        dic[changePart][priority] = changeIndex;
                    }
                    else
                    {
                        dic[changePart].Add(priority, changeIndex);
                    }
                }
                else
                {
                    var prioDic = new Dictionary<eEquipShowPriority, int>();
                    prioDic.Add(priority, changeIndex);
                    dic.Add(changePart, prioDic);
                }
            }
        }

        var tempPanel = mGameObjUI.GetComponent<UIPanel>();
        int sortingOrderFront = tempPanel != null ? tempPanel.sortingOrder + 1 : 0;
        var roleObj = UICommon.CreatUIRoleObject(occupation, key, gender, dic, rolePoint, sortingOrderFront);
        if (roleObj != null)
        {
            // The model is scaled up by 120 to fit the UI's role_point anchor.
            roleObj.mMainObject.transform.localScale = Vector3.one * 120;
        }
    }


    /// <summary>
    /// Reads the profile fields from mRespEvt and the attack and max HP values from
    /// mBaseAttributeData, which Refresh must already have filled. Attack is taken from mBaseAttr
    /// index 1.
    /// </summary>
    void ShowBaseLabels()
    {
        string name = (string)mRespEvt.get("NAME");
        Int32 occupation = (Int32)mRespEvt.get("OCCUPATION");
        Int32 level = (Int32)mRespEvt.get("LEVEL");
        Int32 fightPower = (Int32)mRespEvt.get("FIGHT_POWER");
        string guildName = (string)mRespEvt.get("GUILD_NAME");

        //attack
        Int32 attackValue = (Int32)mBaseAttributeData.mBaseAttr[1];
        //hp
        int maxHp = mBaseAttributeData.mMaxHp;

        //pvp level
        Int32 pvp_rank = (Int32)mRespEvt.get("PVP_RANK");
        int rankInLevel;
        // When the rank maps to no PvP level, the level text keeps the translated "none" and the
        // rank sprite is hidden further down.
        var pvpData = PVPScene.GetPVPLevelByRanking(pvp_rank, out rankInLevel);
        var pvpLevelText = GameCommon.Translate("无");
        if (pvpData != null)
        {
            pvpLevelText = (string)pvpData["RANK_NAME"];
        }
        var info = GetSub("info");
        string professionName = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)occupation);
        var level_label = GameCommon.FindComponent<UILabel>(info, "level");
        if (level_label != null)
        {
            level_label.text = string.Format("Lv.{0} {1}", level, professionName);
            var name_label = GameCommon.FindComponent<UILabel>(level_label.gameObject, "name");
            if (name_label != null)
            {
                name_label.text = name;
                // The name is placed 20 units to the right of the level label, after the level
                // text is set, so the label's width already matches that text.
                name_label.transform.localPosition = new Vector3(level_label.width + 20, 0, 0);
            }
            GameCommon.SetUIText(level_label.gameObject, "name", name);
        }
        Int32 id = (Int32)mRespEvt.get("ID");
        GameCommon.SetUIText(info, "DBID", string.Format("ID: {0}", id));

        Int32 vipLevel = (Int32)mRespEvt.get("VIP_LEVEL");
        var vip_label = GameCommon.FindComponent<UILabel>(info, "vip_level");
        if (vip_label != null)
        {
            vip_label.text = string.Format("V{0}", vipLevel);
            // The VIP label is hidden at VIP level 0.
            vip_label.gameObject.SetActiveBetter(vipLevel > 0);
        }

        GameCommon.SetUIText(info, "profession_text", GameCommon.Translate("职业:"));
        GameCommon.SetUIText(info, "profession_level", GetOccupationName(occupation));

        GameCommon.SetUIText(info, "fight_text", GameCommon.Translate("战斗力:"));
        GameCommon.SetUIText(info, "fight_num", fightPower.ToString());

        GameCommon.SetUIText(info, "attack_text", GameCommon.Translate("攻击:"));
        GameCommon.SetUIText(info, "attack_num", attackValue.ToString());

        GameCommon.SetUIText(info, "hp_text", GameCommon.Translate("生命:"));
        GameCommon.SetUIText(info, "hp_num", maxHp.ToString());

        var pvpLevelSprite = GameCommon.FindObject(info, "pvp_level_sprite");
        pvpLevelSprite.SetActiveBetter(pvpData != null);
        if (pvpData != null)
        {
            GameCommon.SetUISprite(info, "pvp_level_sprite", (string)pvpData["RANK_ATLAS_NAME"], (string)pvpData["RANK_SPRITE_NAME"]);
        }


        GameCommon.SetUIText(info, "pvp_rank_text", GameCommon.Translate("竞技排名:"));
        GameCommon.SetUIText(info, "pvp_rank", pvp_rank.ToString());

        GameCommon.SetUIText(info, "pvp_level_text", GameCommon.Translate("段位:"));
        GameCommon.SetUIText(info, "pvp_level", pvpLevelText);

        GameCommon.SetUIText(info, "guild_text", GameCommon.Translate("公会:"));
        GameCommon.SetUIText(info, "guild_name", guildName);

        GameCommon.SetUIText(info, "pet_text", GameCommon.Translate("宠物:"));
        GameCommon.SetUIText(info, "not_pet_text", GameCommon.Translate("未拥有"));
    }

    /// <summary>
    /// Builds "&lt;change level&gt; + profession" from the code. For example, 203 gives proType 2,
    /// which selects the translated 法师, and changeLevel 3, which is formatted into the translated
    /// "{0}转{1}". Any proType other than 2 keeps 战士.
    /// </summary>
    string GetOccupationName(Int32 profession)
    {
        string professionName = GameCommon.Translate("战士");
        var proType = profession / 100;
        if (proType == 2)
        {
            professionName = GameCommon.Translate("法师");
        }

        int changeLevel = profession % 100;
        professionName = string.Format(GameCommon.Translate("{0}转{1}"), changeLevel, professionName);
        return professionName;
    }
    /// <summary>
    /// Pets are sorted by descending level and at most four are shown. not_pet_text is visible only
    /// when there are none. A missing PET_DATA table logs an error and leaves the pet grid
    /// unchanged.
    /// </summary>
    void ShowPetInfos()
    {
        var table = mRespEvt.getTable("PET_DATA");
        if (null == table)
        {
            LOG.logError("NiceTable is null");
            return;
        }
        List<PetData> data = new List<PetData>();
        var records = table.GetAllRecord();
        foreach (var r in records.Values)
        {
            // Each pet is built by passing false as the second argument of
            // InitPetDataByServerRecord.
            var pet = CharacterGameData.Self.mRolePetData.InitPetDataByServerRecord(r, false);
            data.Add(pet);
        }
        data.Sort(delegate (PetData a, PetData b)
        {
            return b.mLevel.CompareTo(a.mLevel);
        });

        int max = Math.Min(4, data.Count);
        SetVisible(max <= 0, "not_pet_text");
        UIGrid grid = GetComponent<UIGrid>("pet_grid");
        grid.MaxCount = max;
        var childs = grid.GetChildList();
        for (int i = 0; i < max; ++i)
        {
            var icon = childs[i].gameObject;
            var d = data[i];

            UICommon.SetResFrameSprite(icon, "frame_icon", RESOURCE_TYPE.RESOURCE_PET, d.mIndex, -1);
            UICommon.SetResSprite(icon, "icon", RESOURCE_TYPE.RESOURCE_PET, d.mEvolveIndex);

            GameCommon.SetUIText(icon, "level", string.Format("Lv.{0}", d.mLevel));
            var iconButton = GameCommon.FindObject(icon, "see_pet_tips_button");
            // The PetData is stored on the button, where PetTipsButton reads it back.
            GameCommon.GetButtonData(iconButton).set("DATA", d);
        }
    }
    void ShowPetTipsWindow(PetData data)
    {
        UI.OpenWindow("PetTipsWindow", data);
    }

    #region ButtonHandler
    /// <summary>
    /// Clicking the page that is already shown does nothing. Switching pages redraws only the page
    /// buttons and slot icons, not the labels, pets or model.
    /// </summary>
    public void PageButton(NiceData data)
    {
        int pageType = (int)data.get("TYPE");
        var tryPageType = (eSeePlayPage)pageType;
        if (mePageType == tryPageType)
        {
            return;
        }
        mePageType = tryPageType;
        ShowPageButton();
        ShowTweenUsingEquipIcon();
    }
    /// <summary>
    /// Picks the fashion or the equipment tip window by item type. It gives that window a callback
    /// into this window's equipped list for suit information, then applies the shared depth,
    /// position and background settings.
    /// </summary>
    public void UsingIconButton(NiceData data)
    {
        EquipData ed = data.getObject("DATA") as EquipData;
        FrangmentTipsWindow win = null;
        if (ed.IsThisType(eEquipType.eFashion))
        {
            var fashionWin = UI.GetWindow("FrangmentFashionTipsWindow") as FrangmentFashionTipsWindow;
            fashionWin.mGetUsingFashionSuitCount = c =>
            {
                return GetUsingFashionSuitCount(c);
            };
            fashionWin.Open(ed);
            win = fashionWin;
        }
        else
        {
            var equipWin = UI.GetWindow("FrangmentEquipTipsWindow") as FrangmentEquipTipsWindow;
            equipWin.mGetUsingEquipSuitDic = GetUsingEquipSuitDic;
            equipWin.Open(ed);
            win = equipWin;
        }
        //公共设置
        if (win != null)
        {
            // Raises the tip window's panel depth by 25, so it draws above this window.
            win.AdjustPanelDepth(25);
            win.SetPosition(new Vector3(0, 0, 0));
            win.VisibleBlackBackground(true);
        }
    }
    public void PetTipsButton(NiceData data)
    {
        PetData pd = data.getObject("DATA") as PetData;
        if (null == pd)
        {
            LOG.logError("PetData is null");
            return;
        }
        ShowPetTipsWindow(pd);
    }
    public void DetailsButton(NiceData data)
    {
        var win = UI.GetWindow("RoleDetailsWindow");
        if (win != null)
        {
            win.Open(mBaseAttributeData);
        }
    }
    /// <summary>
    /// PLAYER_ID comes from the value written back in Open's callback. If the player is already in
    /// the local friend list, a message is shown and no request is sent.
    /// </summary>
    public void AddFriend(NiceData data)
    {
        int playerID = (int)mRespEvt.get("PLAYER_ID");
        bool isFriend = CharacterGameData.Self.mFriendData.IsFriend((ulong)playerID);
        if (isFriend == true)
        {
            UI.ShowTopMessage(GameCommon.Translate("该玩家已是你的好友"));
            return;
        }
        string name = (string)mRespEvt.get("NAME");
        tEvent addFriendEvent = Net.StartEvent("CS_RequestAddFriend");
        addFriendEvent.set("FRIEND_ID", playerID);
        addFriendEvent.set("CLICK_NAME", name);
        addFriendEvent.Start();
    }
    public void InviteTroop(NiceData data)
    {
        int playerID = (int)mRespEvt.get("PLAYER_ID");
        string name = (string)mRespEvt.get("NAME");
        // Without a troop, 10101 is sent as TYPE; with one, the local troop's index is sent
        // instead.
        var type = 10101;
        var isMemberInThisTroop = false;
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            type = CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex;
            isMemberInThisTroop = CharacterGameData.Self.mRoleTroopData.mTroopData.IsTroopMember(playerID);
        }
        // If the player is already in the local player's troop, a message is shown and no invite
        // is sent.
        if (isMemberInThisTroop == true)
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家'{0}'已和您在同一队伍中"), name));
            return;
        }
        tEvent evt = Net.StartEvent("CS_InviteMember");
        evt.set("PLAYER_ID", playerID);
        evt.set("PLAYER_NAME", name);
        evt.set("TYPE", type);
        evt.Start();
    }

    #endregion
}
