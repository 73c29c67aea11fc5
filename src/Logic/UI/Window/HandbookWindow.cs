/*
 * Builds a handbook window that lists equipment records under category tabs. Refresh runs a fixed
 * pipeline: subclasses fill mTypeList in InitAllType, InitDic groups equipment config or group
 * records per category into mDic, CheckType drops categories that matched nothing (pets excepted),
 * the first remaining category becomes current, the tab buttons are built, and the current
 * category's content is drawn. A tab click changes meCurType and re-runs only ShowHandbook, so the
 * tab list stays as Refresh left it. Pet content, ownership marks, fragment info, per-item clicks
 * and config filtering go through virtual hooks that do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DataTable;

public class HandbookWindow : tWindow
{
    /// <summary>
    /// Category currently drawn; set by InitCurType on Refresh and by ClickHandbookTypebutton
    /// afterwards.
    /// </summary>
    protected eHandbookType meCurType;
    /// <summary>
    /// Ordered categories, filled by InitAllType; the order fixes both the tab order and the
    /// default category.
    /// </summary>
    protected List<eHandbookType> mTypeList = new List<eHandbookType>();
    /// <summary>
    /// Object whose "select_sprite" is currently shown, kept so the next selection can hide it
    /// first.
    /// </summary>
    private GameObject mSelectObj = null;

    /// <summary>
    /// Weapon categories hold mEquipConfig rows and defense/jewelry categories hold mEquipGroup
    /// rows; a category gets a key only once a row matches, and pets never get one.
    /// </summary>
    private Dictionary<eHandbookType, List<DataRecord>> mDic = new Dictionary<eHandbookType, List<DataRecord>>();

    public HandbookWindow()
        : base()
    {
    }

    public override void OnOpen()
    {
        // Refresh ignores its argument, so passing null is fine.
        this.PlayTweenAlphaAnim("black_background",true,null,null);
        this.PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        this.Refresh(null);
    }

    public override void OnClose()
    {
        // Clears per-open state so the next open rebuilds categories and records from scratch and
        // does not hide a highlight on a tab object from the previous session.
        mTypeList.Clear();
        mSelectObj = null;
        mDic.Clear();
    }


    /// <summary>
    /// The call order matters: InitDic reads mTypeList, CheckType reads mDic, and InitCurType must
    /// run after CheckType so the default tab is one that has data. Always returns true.
    /// </summary>
    public override bool Refresh(object param)
    {
        // 初始化全部数据
        InitAllType();

        InitDic();

        // Without this step an empty category would still get a tab, and selecting it would only
        // log an error in ShowHandbook.
        CheckType();

        // 初始化当前应该显示的数据
        InitCurType();

        // 显示类型按钮
        ShowType();

        //显示图鉴
        ShowHandbook();

        return true; 
    }

    /// <summary>
    /// Base adds no categories; without an override mTypeList stays empty, InitCurType logs an
    /// error and meCurType keeps whatever value it had.
    /// </summary>
    protected virtual void InitAllType()
    {
    }

    private void InitCurType()
    {
        if (null == mTypeList || mTypeList.Count == 0)
        {
            LOG.logError("data init error");
            return;
        }
        // Default is the first surviving category, e.g. [ePet, eFifteenWeapon] selects ePet.
        meCurType = mTypeList[0];
    }

    
    private void ShowType()
    {
        int count = mTypeList.Count;

        UIGrid grid = GetComponent<UIGrid>("button_grid");
        // MaxCount sizes the grid to one child per category; the loop below indexes GetChildList
        // by that count.
        grid.MaxCount = count;

        List<Transform> tranList = grid.GetChildList();

        for (int i = 0; i < count; i++)
        {
            GameObject obj = tranList[i].gameObject;
            eHandbookType eType = mTypeList[i];
            string name = GetHandbookTypeName(eType);
            UILabel[] labels = obj.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel l in labels)
            {
                l.text = name;
            }

            // Every tab's highlight is hidden first so only the current category is re-highlighted
            // below.
            GameCommon.SetUIVisiable(obj, false, "select_sprite");

            GameObject clickObj = GameCommon.FindObject(obj, "handbook_type_button");
            // eType and obj are declared inside the loop, so each closure captures its own tab's
            // values rather than the last iteration's.
            Action buttonAction = delegate() { ClickHandbookTypebutton(eType, obj); };
            GameCommon.GetButtonData(clickObj).set("ACTION", buttonAction);
            if (meCurType == eType)
            {
                ShowSelectTypeButton(clickObj);
            }
        }
    }

    /// <summary>
    /// Hides the previous highlight, then shows the new one; a null obj only hides the old one and
    /// leaves mSelectObj unchanged.
    /// </summary>
    private void ShowSelectTypeButton(GameObject obj)
    {
        //显示当前的类型按钮
        //点击类型按钮
        if (mSelectObj != null)
        {
            GameCommon.SetUIVisiable(mSelectObj, false, "select_sprite");
        }
        if (obj != null)
        {
            mSelectObj = obj;
            GameCommon.SetUIVisiable(obj, true, "select_sprite");
        }
    }

    /// <summary>
    /// Maps a category to its translated tab label; a category not listed here yields an empty
    /// string.
    /// </summary>
    private string GetHandbookTypeName(eHandbookType eType)
    {
        string name = string.Empty;
        if (eType == eHandbookType.ePet)
        {
            name = GameCommon.Translate("宠物");
        }
        else if (eType == eHandbookType.eFifteenWeapon)
        {
            name = GameCommon.Translate("15品武器");
        }
        else if (eType == eHandbookType.eFifteenDefense)
        {
            name = GameCommon.Translate("15品防具");
        }
        else if (eType == eHandbookType.eSeventeenWeapon)
        {
            name =GameCommon.Translate("17品武器");
        }
        else if (eType == eHandbookType.eSeventeenDefense)
        {
            name =GameCommon.Translate("17品防具");
        }
        else if (eType == eHandbookType.eTwentyWeapon)
        {
            name =GameCommon.Translate("20品武器");
        }
        else if (eType == eHandbookType.eTwentyDefense)
        {
            name = GameCommon.Translate("20品防具");
        }
        else if (eType == eHandbookType.eTwentyTwoWeapon)
        {
            name = GameCommon.Translate("22品武器");
        }
        else if (eType == eHandbookType.eTwentyTwoDefense)
        {
            name = GameCommon.Translate("22品防具");
        }
        else if (eType == eHandbookType.eTwentyJewelry)
        {
            name = GameCommon.Translate("20品首饰");
        }
        else if (eType == eHandbookType.eTwentyTwoJewelry)
        {
            name = GameCommon.Translate("22品首饰");
        }
        return name;
    }

    //得到当前数据
    private void InitDic()
    {
        // Rebuilt from scratch each call; a pet category is neither weapon nor defense, so it
        // never gains a key here.
        mDic.Clear();
        for (int i = 0; i < mTypeList.Count; i++)
        {
            eHandbookType eType = mTypeList[i];
            if (IsWeaponType(eType))
            {
                InitWeaponDic(eType);
            }
            else if (IsDefenseType(eType))
            {
                InitDefensDic(eType);
            }
        }
    }


    /// <summary>
    /// Keeps mEquipConfig rows that pass CanShowFromConfig, have TYPE 1, a WEAPON_TYPE in the
    /// player's occupation set and a QUALITY_LEVEL equal to the category's. E.g. eTwentyWeapon
    /// gives level 20, so a row with level 17 is skipped.
    /// </summary>
    private void InitWeaponDic(eHandbookType eType)
    {
        List<int> genderAndOccupation = new List<int>();
        // Occupation 1 picks the first set; every other occupation value falls to the second.
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
        {
            //狮牛狼族 //近战
            genderAndOccupation.Add(2);
            genderAndOccupation.Add(1);
            genderAndOccupation.Add(3);
        }
        else
        {
            //蝎虫鹰族//远程
            genderAndOccupation.Add(7);
            genderAndOccupation.Add(6);
            genderAndOccupation.Add(8);
        }
        int qualityLevel = GetQualityLevel(eType);
        DataRecordSet wRecords = DataCenter.mEquipConfig.GetAllRecord();
        foreach (DataRecord r in wRecords.Values)
        {
            if (!CanShowFromConfig(r))
            {
                continue;    
            }
            int equipType = (int)r["TYPE"];
            if (equipType != 1) continue;
            int weaponType = (int)r["WEAPON_TYPE"];
            if (!genderAndOccupation.Contains(weaponType))
            {
                continue;
            }
            int qLevel = (int)r["QUALITY_LEVEL"];
            if (qualityLevel != qLevel) continue;

            if (mDic.ContainsKey(eType))
            {
                mDic[eType].Add(r);
            }
            else
            {
                List<DataRecord> list = new List<DataRecord>();
                list.Add(r);
                mDic.Add(eType, list);
            }
        }
    }
    
    /// <summary>
    /// Walks mEquipGroup; each group lists up to nine equipment ids in EQUIP_1 to EQUIP_9, and its
    /// first valid id decides whether the whole group matches gender and slot range.
    /// </summary>
    private void InitDefensDic(eHandbookType eType)
    {
        // Jewelry categories check a different TYPE range from the other defense categories.
        eEquipType en = eEquipType.eEquip;
        if (eType == eHandbookType.eTwentyJewelry
            || eType == eHandbookType.eTwentyTwoJewelry)
        {
            en = eEquipType.eJewelry;
        }
        int qualityLevel = GetQualityLevel(eType);
        DataRecord firstR = null;

        DataRecordSet dRecords = DataCenter.mEquipGroup.GetAllRecord();
        foreach (DataRecord r in dRecords.Values)
        {
            if (!CanShowFromConfig(r))
            {
                continue;
            }
            int level =  (int)r["QUALITY_LEVEL"];
            if (level != qualityLevel) continue;

            List<int> list = new List<int>();
            // Ids of zero or below are empty slots and are skipped; a group with none is dropped.
            for (int i = 1; i < 10; i++)
            {
                int id = (int)r[ "EQUIP_" + i.ToString()];
                if (id > 0)
                {
                    list.Add(id);
                }
            }
            if (list.Count == 0)
            {
                continue;
            }
            firstR = DataCenter.mEquipConfig.GetRecord(list[0]);
            if (null == firstR)
            {
                LOG.logError("EquipConfig DataRecord is null >>> " + list[0].ToString());
                continue;
            }
            int gen = (int)firstR["GENDER"];
            // GENDER 3 matches any player; any other value must equal the player's gender.
            if (gen != 3 && CharacterGameData.Self.mRoleBaseData.mGender != gen) continue;
            
            int equipType = (int)firstR["TYPE"];
            // Accepts TYPE values with type < TYPE <= type + 6. E.g. if en converts to 2, type is
            // 6 and TYPE 7 through 12 pass.
            int type = (6 * ((int)en - 1));
            if (equipType <= type || type + 6 <equipType)
            {
                continue;
            }

            if (mDic.ContainsKey(eType))
            {
                mDic[eType].Add(r);
            }
            else
            {
                List<DataRecord> dList = new List<DataRecord>();
                dList.Add(r);
                mDic.Add(eType, dList);
            }
        }
    }

    private void CheckType()
    {
        // Removals are collected first because removing from mTypeList inside its own foreach
        // would throw InvalidOperationException.
        List<eHandbookType> removeList = new List<eHandbookType>();
        foreach (eHandbookType e in mTypeList)
        {
            if (!IsPet(e) && !mDic.ContainsKey(e))
            {
                removeList.Add(e);
            }
        }
        foreach (eHandbookType el in removeList)
        {
            if (mTypeList.Contains(el))
            {
                mTypeList.Remove(el);
            }
        }
    }

    private bool IsWeaponType(eHandbookType eType)
    {
        return eType == eHandbookType.eFifteenWeapon
            || eType == eHandbookType.eSeventeenWeapon
            || eType == eHandbookType.eTwentyWeapon
            || eType == eHandbookType.eTwentyTwoWeapon;
    }

    private bool IsDefenseType(eHandbookType eType)
    {
        return eType == eHandbookType.eFifteenDefense
            || eType == eHandbookType.eSeventeenDefense
            || eType == eHandbookType.eTwentyDefense
            || eType == eHandbookType.eTwentyTwoDefense
            || eType == eHandbookType.eTwentyJewelry
            || eType == eHandbookType.eTwentyTwoJewelry;
    }

    protected bool IsPet(eHandbookType eType)
    {
        if (eType == eHandbookType.ePet)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Quality level that records must match for a category; anything unlisted, such as ePet, gives
    /// 0.
    /// </summary>
    private int GetQualityLevel(eHandbookType eType)
    {
        if (eType == eHandbookType.eFifteenDefense ||
            eType == eHandbookType.eFifteenWeapon)
        {
            return 15;
        }
        else if (eType == eHandbookType.eSeventeenWeapon ||
                eType == eHandbookType.eSeventeenDefense)
        {
            return 17;
        }
        else if (eType == eHandbookType.eTwentyWeapon ||
            eType == eHandbookType.eTwentyDefense ||
            eType == eHandbookType.eTwentyJewelry)
        {
            return 20;
        }
        else if (eType == eHandbookType.eTwentyTwoWeapon ||
            eType == eHandbookType.eTwentyTwoDefense ||
            eType == eHandbookType.eTwentyTwoJewelry)
        {
            return 22;
        }
        return 0;
    }

    /// <summary>
    /// A non-pet category without a key gets one rebuild of mDic; if it is still missing, nothing
    /// is drawn. VisiblePet runs for every category before the branch.
    /// </summary>
    private void ShowHandbook()
    {

        if (!IsPet(meCurType))
        {
            if (!mDic.ContainsKey(meCurType))
            {
                InitDic();
            }
            if (!mDic.ContainsKey(meCurType))
            {
                LOG.logError("data init error");
                return;
            }
        }
        
        //显示宠物
        VisiblePet();
        if (IsWeaponType(meCurType))
        {
            ShowWeaponHandbook();
        }
        else if (IsDefenseType(meCurType))
        {
            ShowDefenseHandbook();
        }
        else
        {
            ShowPetHandbook();
        }
    }

    /// <summary>
    /// Groups the current records by WEAPON_TYPE and gives one table row per weapon type in the
    /// player's set, in set order; a row whose type has no records is hidden.
    /// </summary>
    private void ShowWeaponHandbook()
    {
        List<int> genderAndOccupation = new List<int>();
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
        {
            //狮牛狼族 //近战
            genderAndOccupation.Add(2);
            genderAndOccupation.Add(1);
            genderAndOccupation.Add(3);
        }
        else
        {
            //蝎虫鹰族//远程
            genderAndOccupation.Add(7);
            genderAndOccupation.Add(6);
            genderAndOccupation.Add(8);
        }

        Dictionary<int, List<DataRecord>> dic = new Dictionary<int, List<DataRecord>>();
        // Reuses the player-set rule from InitWeaponDic, so every record here has a type in
        // genderAndOccupation.
        List<DataRecord> records = mDic[meCurType];
        for (int i = 0; i < records.Count; i++)
        {
            int type = (int)(records[i]["WEAPON_TYPE"]);
            if (dic.ContainsKey(type))
            {
                dic[type].Add(records[i]);
            }
            else
            {
                List<DataRecord> list = new List<DataRecord>();
                list.Add(records[i]);
                dic.Add(type, list);
            }
        }
        
        UITable table = GetComponent<UITable>("table");
        int typeCount = genderAndOccupation.Count;
        table.MaxCount = typeCount;
        List<Transform> tableList = table.GetChildList();

        UIGrid grid = null;
        for (int i = 0; i < typeCount; i++)
        {
            GameObject resultObj = tableList[i].gameObject;
            int type = genderAndOccupation[i];
            if (!dic.ContainsKey(type))
            {
                resultObj.SetActiveBetter(false);
                continue;
            }
            string typeName = UICommon.GetStrLocation(1, type);
            GameCommon.SetUIText(resultObj, "type_name", typeName);
                            
            grid = GameCommon.FindComponent<UIGrid>(resultObj, "grid");
            records = dic[type];
            int recordCount = records.Count;
            int columnCount = grid.maxPerLine;
            // Pads the grid to whole lines. E.g. 7 records with maxPerLine 5 give lineCount 2 and
            // itemCount 10; the last 3 cells have "info" hidden.
            int lineCount = (recordCount - 1) / columnCount + 1;
            int itemCount = Mathf.Max(recordCount, lineCount * columnCount);
            grid.MaxCount = itemCount;

            List<Transform> gridList = grid.GetChildList();
            for (int j = 0; j < itemCount; j++)
            {
                bool visibilityBool = j < recordCount;
                // Cells past the record count keep their frame but hide "info", so partly filled
                // lines still show empty slots.
                GameCommon.SetUIVisiable(gridList[j].gameObject, visibilityBool, "info");
                if (visibilityBool)
                {
                    ShowSingleEquipHandbook(gridList[j].gameObject, records[j]);
                }
            }
        }

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(table.gameObject);
        if (scrollView != null)
        {
            // Returns the scroll view to its start after the content changed size.
            scrollView.ResetPosition();
        }
        // Delay is two frame times taken from Time.deltaTime.
        WaitTime(Time.deltaTime * 2);
    }

    /// <summary>
    /// One table row per matching group, titled by its NAME, with one grid cell per equipment id
    /// the group lists, each looked up in mEquipConfig.
    /// </summary>
    private void ShowDefenseHandbook()
    {
        UITable table = GetComponent<UITable>("table");
        int typeCount = mDic[meCurType].Count;
        table.MaxCount = typeCount;
        List<Transform> tableList = table.GetChildList();
        UIGrid grid = null;

        for (int i = 0; i < typeCount; i++)
        {
            GameObject resultObj = tableList[i].gameObject;
            DataRecord empR = mDic[meCurType][i];
            string typeName = (string)empR["NAME"];
            GameCommon.SetUIText(resultObj, "type_name", typeName);

            List<int> equipIndexList= new List<int>();
            for (int j =1; j < 10; j++)
            {
                int index = (int)(empR["EQUIP_" + j.ToString()]);
                if (index > 0)
                {
                    equipIndexList.Add(index);
                }
            }
            grid = GameCommon.FindComponent<UIGrid>(resultObj, "grid");
            // Groups without any id were skipped in InitDefensDic, so recordCount is at least 1
            // here.
            int recordCount = equipIndexList.Count;
            int columnCount = grid.maxPerLine;
            int lineCount = (recordCount - 1) / columnCount + 1;
            int itemCount = Mathf.Max(recordCount, lineCount * columnCount);
            grid.MaxCount = itemCount;

            List<Transform> gridList = grid.GetChildList();
            for (int j = 0; j < itemCount; j++)
            {
                bool visibilityBool = j < recordCount;
                GameCommon.SetUIVisiable(gridList[j].gameObject, visibilityBool, "info");
                if (visibilityBool)
                {
                    DataRecord r = DataCenter.mEquipConfig.GetRecord(equipIndexList[j]);
                    if (null != r)
                    {
                        ShowSingleEquipHandbook(gridList[j].gameObject, r);
                    }
                    else
                    {
                        // A missing equipment row is logged and its cell is not filled in.
                        LOG.logError("EquipConfig DataRecord is null >>> " + equipIndexList[j].ToString());
                    }
                }
            }
        }


        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(table.gameObject);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
        WaitTime(Time.deltaTime * 2);

    }

    public override void _OnTimeOver()
    {
        // Re-lays out the table rows after their grids were resized; a missing table is skipped.
        UITable tuTable = GetComponent<UITable>("table");
        if (tuTable != null)
        {
            tuTable.Reposition();
        }
    }
    
    /// <summary>
    /// Fills one grid cell: the record's ID drives the icon, the frame, the owned count and the
    /// click handler.
    /// </summary>
    private void ShowSingleEquipHandbook(GameObject obj, DataRecord record)
    {
        GameCommon.SetUIVisiable(obj, true, "info");

        int index = (int)(record["ID"]);
        UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_EQUIP, index);
        UICommon.SetResFrameSprite(obj, "frame_bg", RESOURCE_TYPE.RESOURCE_EQUIP, index, -1);
        int localCount =CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(index);
        // Any owned count above zero counts as owned.
        ShowHave(localCount > 0, obj);
        ShwoEquipAboutFrangment(obj, record);
        GameObject btn = GameCommon.FindObject(obj, "handbook_single_button");
        // index is a local of this call, so each cell's handler keeps its own equipment id.
        Action buttonAction = delegate() { ClickHandbookSingleButton(index); };
        GameCommon.GetButtonData(btn).set("ACTION", buttonAction);
    }

    /// <summary>
    /// Base accepts every row; overrides can hide entries from both weapon and group tables.
    /// </summary>
    protected virtual bool CanShowFromConfig(DataRecord r)
    {
        return true;
    }

    protected virtual void ShowPetHandbook()
    {

    }

    protected virtual void VisiblePet()
    {

    }

    protected virtual void ShowHave(bool bGian,GameObject obj)
    {
    }

    protected virtual void ShwoEquipAboutFrangment(GameObject obj, DataRecord record)
    {
    }

    protected virtual void ClickHandbookSingleButton(int equipIndex)
    {
    }

    /// <summary>
    /// A click on the category already shown does nothing; otherwise it moves the highlight and
    /// redraws only the content, not the tab list.
    /// </summary>
    public void ClickHandbookTypebutton(eHandbookType eType, GameObject obj)
    {
        //点击类型按钮
        if (meCurType == eType)
        {
            return;
        }
        meCurType = eType;
        //显示当前的类型按钮
        if (obj != null)
        {
            ShowSelectTypeButton(obj);
        }
        
        //显示图鉴
        ShowHandbook();
    }
}
