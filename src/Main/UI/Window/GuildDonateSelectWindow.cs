/*
 * Builds a picker of fragments the player can ask the guild for, split into five tabs: pets, plus
 * two quality levels each of weapons and defense equipment. Refresh draws the tab buttons and then
 * the list for mCurType. A tab click changes mCurType and redraws only the list. The pet tab fills
 * mPetGrid from the role's pet list. The equipment tabs fill mTable rows from weapon and defense
 * dictionaries, which are built from config tables on first use and dropped on close. Each
 * fragment slot stores equip, item and pet indexes on its button, and clicking it passes them to
 * GuildDonateTipWindow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;
using DataTable;


public class GuildDonateSelectWindow : tWindow
{
    /// <summary>
    /// Tab kinds, whose numeric values are stored on each tab button under TYPE and cast back in
    /// SelectFragmentTypeButton; eNone is not among the tabs built in ShowTypeButton.
    /// </summary>
    private enum eDonateFrangmentType
    {
        eNone = 0,
        ePet,
        eOrangeWeapon,
        eOrangeDefense,
        eOrangePlusWeappon,
        eOrangePlusDefense,
    }

    /// <summary>
    /// Tab currently shown; OnOpen resets it to ePet on every open.
    /// </summary>
    private GuildDonateSelectWindow.eDonateFrangmentType mCurType = GuildDonateSelectWindow.eDonateFrangmentType.ePet;
    /// <summary>
    /// Tab button whose select_sprite is currently lit, so the next selection can switch it off.
    /// </summary>
    private GameObject mSelectObj;
    private UIScrollView mScrollView;
    private UIGrid mPetGrid;
    private UITable mTable;
    /// <summary>
    /// Weapon fragment records keyed by weapon sub-type, limited to the sub-types for the role's
    /// occupation; null until a weapon tab is first drawn.
    /// </summary>
    private Dictionary<int, List<DataRecord>> mWeaponDic;
    /// <summary>
    /// Defense equipment group records keyed by quality; null until a defense tab is first drawn.
    /// </summary>
    private Dictionary<int, List<DataRecord>> mDefenseDic;

    public override void Init()
    {
        // The second factory argument names the handler method on this window, so the string must
        // match the public method names below.
        EventCenter.StaticRegister("Button_guild_donate_select_type_button", new WindowEventFactory(this, "SelectFragmentTypeButton"));
        EventCenter.StaticRegister("Button_guild_donate_select_button", new WindowEventFactory(this, "DonateSelectButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        //默认选择宠物
        mCurType = GuildDonateSelectWindow.eDonateFrangmentType.ePet;
        // Components are looked up again on each open because OnClose clears these references.
        mScrollView = this.GetComponent<UIScrollView>("scroll_view");
        mPetGrid = this.GetComponent<UIGrid>("pet_grid");
        mTable = this.GetComponent<UITable>("table");

        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        ShowTypeButton();
        ShowFrangmentInfo();
        return true;
    }

    public override void OnClose()
    {
        mSelectObj = null;
        mScrollView = null;
        mPetGrid = null;
        mTable = null;
        // Dropping both dictionaries makes the next open rebuild them from config, so the role's
        // occupation is read again.
        if (mWeaponDic != null)
            mWeaponDic.Clear();
        mWeaponDic = null;
        if (mDefenseDic != null)
            mDefenseDic.Clear();
        mDefenseDic = null;
        
    }

    //显示装备、宠物类型按钮
    private void ShowTypeButton()
    {
        // The order of this list is the order of the children in button_grid, and the grid is
        // sized to exactly these five entries.
        List<GuildDonateSelectWindow.eDonateFrangmentType> typeList = new List<GuildDonateSelectWindow.eDonateFrangmentType>();
        typeList.Add(GuildDonateSelectWindow.eDonateFrangmentType.ePet);
        typeList.Add(GuildDonateSelectWindow.eDonateFrangmentType.eOrangeWeapon);
        typeList.Add(GuildDonateSelectWindow.eDonateFrangmentType.eOrangeDefense);
        typeList.Add(GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusWeappon);
        typeList.Add(GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusDefense);
        int count = typeList.Count;
        UIGrid grid = this.GetComponent<UIGrid>("button_grid");
        grid.MaxCount = count;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < count; i++ )
        {
            GameObject obj = childList[i].gameObject;
            GuildDonateSelectWindow.eDonateFrangmentType type = typeList[i];
            string name = GameCommon.Translate("宠物");
            if (type == GuildDonateSelectWindow.eDonateFrangmentType.eOrangeWeapon)
            {
                name = GameCommon.Translate("20品武器");
            }
            else if (type == GuildDonateSelectWindow.eDonateFrangmentType.eOrangeDefense)
            {
                name = GameCommon.Translate("20品防具");
            }
            else if (type == GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusWeappon)
            {
                name = GameCommon.Translate("22品武器");
            }
            else if (type == GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusDefense)
            {
                name = GameCommon.Translate("22品防具");
            }
            UILabel[] labels = obj.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel label in labels)
            {
                label.text = name;
            }
            // Every tab's highlight is cleared first, and only the tab matching mCurType is lit
            // again below.
            GameCommon.SetUIVisiable(obj, false, new string[]{"select_sprite"});
            GameObject button = GameCommon.FindObject(obj, "guild_donate_select_type_button");
            // SelectFragmentTypeButton reads TYPE back to switch tabs.
            GameCommon.GetButtonData(button).set("TYPE", (int)type);
            if (mCurType == type)
            {
                ShowSelectTypeButton(button);
            }
        }
    }

    //显示选择光效
    private void ShowSelectTypeButton(GameObject obj)
    {
        // Turns off the previous highlight before lighting the new one; a null obj only clears it
        // and leaves mSelectObj pointing at the old tab.
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, false, new string[] { "select_sprite" });
        }
        if (obj != null)
        {
            mSelectObj = obj;
            GameCommon.SetUIVisiable(obj, true, new string[] { "select_sprite" });
        }
    }

    //显示碎片信息
    private void ShowFrangmentInfo()
    {
        if (mScrollView != null)
        {
            // Scrolls back to the start so a newly chosen tab does not open partway down the list.
            mScrollView.ResetPosition();
        }
        // The pet tab uses the grid, while all four equipment tabs share the table.
        mPetGrid.gameObject.SetActiveBetter(mCurType == GuildDonateSelectWindow.eDonateFrangmentType.ePet);
        mTable.gameObject.SetActiveBetter(mCurType != GuildDonateSelectWindow.eDonateFrangmentType.ePet);
        if (mCurType == GuildDonateSelectWindow.eDonateFrangmentType.ePet)
        {
            CharacterGameData.Self.mRolePetData.SortRolePetList();
            List<PetData> petList = CharacterGameData.Self.mRolePetData.mRolePetList;
            int count = petList.Count;
            // At least 20 slots are always created. For example, 7 pets give 20 slots with slots 7
            // to 19 hiding their info, while 25 pets give 25 slots.
            int maxCount = Mathf.Max(count, 20);
            mPetGrid.MaxCount = maxCount;
            for (int i = 0; i < maxCount; i++)
            {
                GameObject obj = mPetGrid.GetChildList()[i].gameObject;
                bool active = i < count;
                GameCommon.SetUIVisiable(obj, active, new string[] { "info" });
                if (active)
                {
                    PetData petData = petList[i];
                    UIGrid grid = GameCommon.FindComponent<UIGrid>(obj, "star_grid");
                    // Stars are shown only for pets the role owns.
                    grid.gameObject.SetActiveBetter(petData.mbHave);
                    if (petData.mbHave)
                    {
                        grid.MaxCount = petData.mStar;
                    }
                    DataRecord record = DataCenter.mPetConfig.GetRecord(petData.mIndex);
                    int itemIndex = 0;
                    if (record != null)
                    {
                        // PATCH holds the pet's fragment item index, which is used for the owned
                        // count, the icon and the button data.
                        itemIndex = (int)record["PATCH"];
                        int maxCount2 = petData.GetNeedFragmentCount();
                        int count2 = CharacterGameData.Self.mRoleItemData.GetItemCountByID(itemIndex);
                        // For example, 30 fragments owned of 50 needed gives 0.6 and the text
                        // 30/50. Owning more than needed caps the bar at full, while the text
                        // still shows the real count.
                        float percent = (float)count2 / (float)maxCount2;
                        if (percent > 1)
                        {
                            percent = 1;
                        }
                        string countStr = string.Format("{0}/{1}", count2, maxCount2);
                        UISlider slider = GameCommon.FindComponent<UISlider>(obj, "progress_bar");
                        if (slider != null)
                            slider.value = percent;
                        GameCommon.SetUIText(obj, "count", countStr);
                        UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, itemIndex);
                        UICommon.SetResFrameSprite(obj, "frame_bg", RESOURCE_TYPE.RESOURCE_ITEM, itemIndex, -1);
                        GameObject button = GameCommon.FindObject(obj, "guild_donate_select_button");
                        NiceData data = GameCommon.GetButtonData(button);
                        if (data != null)
                        {
                            // An EQUIP_INDEX of 0 marks a pet request, because
                            // GuildDonateTipWindow treats only a positive EQUIP_INDEX as
                            // equipment.
                            data.set("EQUIP_INDEX", 0);
                            data.set("ITEM_INDEX", itemIndex);
                            data.set("PET_INDEX", petData.mIndex);
                        }
                    }
                    else
                    {
                        LOG.logError("PetConfig DataRecord is null >>> " + petData.mIndex.ToString());
                    }
                }
            }
        }
        else if (mCurType == GuildDonateSelectWindow.eDonateFrangmentType.eOrangeWeapon || mCurType == GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusWeappon)
        {
            //橙色武器
            if (mWeaponDic == null)
                InitWeaponDic();
            // Both weapon tabs share mWeaponDic and differ only in the QUALITY value they filter
            // on: 7 for the plus tab, otherwise 6.
            int quality = mCurType == GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusWeappon ? 7 : 6;
            int count = mWeaponDic.Count;
            // There is one table row per weapon sub-type in the dictionary, taken in the
            // dictionary's enumeration order.
            mTable.MaxCount = count;
            List<Transform> childList = mTable.GetChildList();
            int d = 0;
            List<DataRecord> list = new List<DataRecord>();
            UIGrid grid = null;
            foreach (var weapon in mWeaponDic)
            {
                GameObject obj = childList[d++].gameObject;
                int subType = weapon.Key;
                string subTypeName = UICommon.GetStrLocation(1, subType);
                GameCommon.SetUIText(obj, "type_name", subTypeName);
                list = weapon.Value.FindAll(lhs => (int)lhs["QUALITY"] == quality);
                int leftCount = list.Count;
                // Each row has at least 5 slots, so a sub-type with no records at this quality
                // still gets a row of 5 empty slots.
                int maxCount = Mathf.Max(leftCount, 5);
                grid = GameCommon.FindComponent<UIGrid>(obj, "grid");
                grid.MaxCount = maxCount;
                List<Transform> listP = grid.GetChildList();
                for (int k = 0; k < maxCount; k++)
                {
                    bool active = k < leftCount;
                    GameCommon.SetUIVisiable(listP[k].gameObject, active, new string[] { "info" });
                    if (active)
                    {
                        ShowSingleEquipFrangment(listP[k].gameObject, list[k]);
                    }
                }
            }
        }
        else
        {
            //橙色防具             
            if (mDefenseDic == null)
                InitDefenseDic();
            // Defense tabs pick a dictionary key by quality, 7 for the plus tab and 6 otherwise.
            // The table is redrawn only when groups of that quality exist.
            int qua = mCurType == GuildDonateSelectWindow.eDonateFrangmentType.eOrangePlusDefense ? 7 : 6;
            if (mDefenseDic.ContainsKey(qua))
            {
                int count = mDefenseDic[qua].Count;
                mTable.MaxCount = count;
                List<Transform> childList = mTable.GetChildList();
                UIGrid grid = null;

                for (int i = 0; i < count; i++)
                {
                    GameObject obj = childList[i].gameObject;
                    DataRecord record = mDefenseDic[qua][i];
                    string typeName = (string)record["NAME"];
                    GameCommon.SetUIText(obj, "type_name", typeName);

                    List<int> indexList = new List<int>();
                    // Each group record lists equipment IDs in columns EQUIP_1 to EQUIP_9. Values
                    // of 0 or below are skipped, so the grid gets exactly as many slots as listed
                    // IDs.
                    for (int m = 1; m < 10; m++)
                    {
                        int index = (int)record["EQUIP_" + m.ToString()];
                        if (index > 0)
                        {
                            indexList.Add(index);
                        }
                    }
                    grid = GameCommon.FindComponent<UIGrid>(obj, "grid");
                    grid.MaxCount = indexList.Count;
                    List<Transform> list = grid.GetChildList();
                    for (int k = 0; k < indexList.Count; k++)
                    {
                        DataRecord defenseRecord = DataCenter.mEquipConfig.GetRecord(indexList[k]);
                        if(defenseRecord != null)
                        {
                            ShowSingleEquipFrangment(list[k].gameObject, defenseRecord);
                        }
                        else
                        {
                            // A listed ID with no equipment record leaves its slot as it was and
                            // only logs the missing ID.
                            LOG.logError("EquipConfig DataRecord is null >>> " + indexList[k].ToString());
                        }
                        
                    }
                }
            }
        }
    }

    //初始化橙色武器类型字典
    private void InitWeaponDic()
    {
        mWeaponDic = new Dictionary<int, List<DataRecord>>();
        List<int> typeList = new List<int>();
        // Occupation 1 gets the single-handed sword, axe and staff sub-types; any other value gets
        // the double-handed sword, axe and spear.
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
        {
            typeList.Add((int)SUB_TYPE_WEAPON.SINGLE_SWORD);
            typeList.Add((int)SUB_TYPE_WEAPON.SINGLE_AXE);
            typeList.Add((int)SUB_TYPE_WEAPON.SINGLE_STAFF);
        }
        else
        {
            typeList.Add((int)SUB_TYPE_WEAPON.DOUBLE_SWORD);
            typeList.Add((int)SUB_TYPE_WEAPON.DOUBLE_AXE);
            typeList.Add((int)SUB_TYPE_WEAPON.DOUBLE_SPEAR);
        }
        bool result = false;
        foreach (var kvp in DataCenter.mEquipConfig.GetAllRecord())
        {
            // Records whose DONATE column is 0 are never offered.
            result = (int)kvp.Value["DONATE"] == 0;
            if (result)
                continue;
            if ((int)kvp.Value["TYPE"] == (int)EQUIP_LOCATION.EQUIP_WEAPON)
            {
                int subType = (int)kvp.Value["WEAPON_TYPE"];
                int qua = (int)kvp.Value["QUALITY"];
                // Only weapon records of a listed sub-type at ORANGE quality or above are kept;
                // the two weapon tabs narrow this to one quality each.
                if (typeList.Contains(subType) && qua >= (int)QUALITY_TYPE.ORANGE)
                {
                    if (mWeaponDic.ContainsKey(subType))
                    {
                        mWeaponDic[subType].Add(kvp.Value);
                    }
                    else
                    {
                        mWeaponDic.Add(subType, new List<DataRecord>() {
                            kvp.Value
                        });
                    }
                }
            }
        }
    }

    //初始化橙色防具类型字典
    private void InitDefenseDic()
    {
        mDefenseDic = new Dictionary<int, List<DataRecord>>();
        bool result = false;
        // Reads equipment groups rather than single equipment records, and keys them by quality.
        foreach (var kvp in DataCenter.mEquipGroup.GetAllRecord())
        {
            result = (int)kvp.Value["DONATE"] == 0;
            if (result)
                continue;
            int qua = (int)kvp.Value["QUALITY"];
            if (qua >= (int)QUALITY_TYPE.ORANGE)
            {
                if (mDefenseDic.ContainsKey(qua))
                {
                    mDefenseDic[qua].Add(kvp.Value);
                }
                else
                {
                    mDefenseDic.Add(qua, new List<DataRecord>() {
                        kvp.Value
                    });
                }
            } 
        }
    }

    //显示单个装备碎片信息
    private void ShowSingleEquipFrangment(GameObject obj, DataRecord record)
    {
        GameCommon.SetUIVisiable(obj, true, new string[] { "info" });
        int equipIndex = (int)record["ID"];
        DataRecord composeRecord = DataCenter.mEquipComposition.GetRecord(equipIndex);
        // Without a composition record the slot keeps info visible, but its counts, icon and
        // button data are not updated.
        if (composeRecord == null)
        {
            LOG.logError("EquipComposition DataReocrd is null >>> " + equipIndex.ToString());
            return;
        }
        // have_info is shown when the role owns at least one piece of this equipment.
        bool result = CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(equipIndex) != 0;
        GameCommon.SetUIVisiable(obj, result, new string[] { "have_info" });

        int itemIndex = (int)composeRecord["ITEM_INDEX"];
        // ITEM_NUM is the fragment count the composition needs. The same cap as the pet path keeps
        // the bar at most full.
        int maxCount2 = (int)composeRecord["ITEM_NUM"];
        int count2 = CharacterGameData.Self.mRoleItemData.GetItemCountByID(itemIndex);

        float percent = (float)count2 / (float)maxCount2;
        percent = Mathf.Min(percent, 1);

        string countStr = string.Format("{0}/{1}", count2, maxCount2);
        UISlider slider = GameCommon.FindComponent<UISlider>(obj, "progress_bar");
        if (slider != null)
            slider.value = percent;
        GameCommon.SetUIText(obj, "count", countStr);
        UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, itemIndex);
        UICommon.SetResFrameSprite(obj, "frame_bg", RESOURCE_TYPE.RESOURCE_ITEM, itemIndex, -1);
        GameObject button = GameCommon.FindObject(obj, "guild_donate_select_button");
        NiceData data = GameCommon.GetButtonData(button);
        if (data != null)
        {
            // A positive EQUIP_INDEX with PET_INDEX 0 marks an equipment request for the tip
            // window.
            data.set("EQUIP_INDEX", equipIndex);
            data.set("ITEM_INDEX", itemIndex);
            data.set("PET_INDEX", 0);
        }
    }

    //选择装备、宠物
    public void SelectFragmentTypeButton(NiceData data)
    {
        int index = (int)data.get("TYPE");
        GuildDonateSelectWindow.eDonateFrangmentType type = (GuildDonateSelectWindow.eDonateFrangmentType)index;
        // Clicking the tab already shown does nothing, so the list is not rebuilt and the scroll
        // position is kept.
        if (type == mCurType)
            return;
        mCurType = type;
        // BUTTON holds the clicked tab object, which becomes the highlighted tab.
        GameObject button = data.getObject("BUTTON") as GameObject;
        ShowSelectTypeButton(button);
        ShowFrangmentInfo();
    }

    //选择捐赠具体物品
    public void DonateSelectButton(NiceData data)
    {
        int equipIndex = (int)data.get("EQUIP_INDEX");
        int itemIndex = (int)data.get("ITEM_INDEX");
        int petIndex = (int)data.get("PET_INDEX");

        // The indexes are handed over through the tip window's set values before Open, and its
        // Refresh reads them back.
        tWindow win = UI.GetWindow("GuildDonateTipWindow");
        win.set("EQUIP_INDEX", equipIndex);
        win.set("ITEM_INDEX", itemIndex);
        win.set("PET_INDEX", petIndex);
        win.Open(true);
    }
}
