/*
 * Keeps the character's equipment: every owned piece is in mEquipDataList, and pieces with a
 * nonzero mUseSlot are also in mRoleIsUsingEquipDataList as the same objects. ChangeRoleEquipData
 * and RemoveEquipDataByID update both lists together. InitGroups fills static tables mapping
 * equipment index to set ID and set ID to effects by piece count; the grouping helpers and
 * GetUsingSuitCount read those tables. mHighestQualityLevelDic holds the best wearable quality
 * level per type and drives the better-gear marker, and the cultivation checks ask whether any
 * worn piece can be improved.
 */
using System.Collections.Generic;
using System.Linq;
using DataTable;

/// <summary>
/// 主角的装备背包: 拥有的装备和正在穿戴的装备; 套装(EquipGroupConfig)的归属和组合特效
/// </summary>
public class RoleEquipData
{
    public List<EquipData> mEquipDataList = new List<EquipData>();
    /// <summary>
    /// Holds the same objects as mEquipDataList, but only those with a nonzero mUseSlot.
    /// </summary>
    public List<EquipData> mRoleIsUsingEquipDataList = new List<EquipData>();

    // 装备部位 -> 拥有的可穿戴装备里最高的品阶
    Dictionary<int, int> mHighestQualityLevelDic = new Dictionary<int, int>();

    // 装备序号 -> 套装ID
    static Dictionary<int, int> msEquipGroupDic = new Dictionary<int, int>();
    // 套装ID -> (激活件数 -> 组合特效)
    static Dictionary<int, Dictionary<int, EffectData>> msGroupEffectDic = new Dictionary<int, Dictionary<int, EffectData>>();

    #region 套装

    public static void InitGroups()
    {
        // Cleared first so a reload drops old rows. With no config table both maps stay empty, and
        // every lookup returns set 0.
        msEquipGroupDic.Clear();
        msGroupEffectDic.Clear();
        if (DataCenter.mEquipGroup == null)
        {
            return;
        }

        foreach (KeyValuePair<int, DataRecord> kv in DataCenter.mEquipGroup.GetAllRecord())
        {
            int groupID = kv.Key;
            DataRecord record = kv.Value;
            // Reads EQUIP_1 to EQUIP_9. An index listed in two sets ends up in the set read last.
            for (int i = 1; i < 10; i++)
            {
                int equipIndex = (int)record["EQUIP_" + i.ToString()];
                if (equipIndex > 0)
                {
                    msEquipGroupDic[equipIndex] = groupID;
                }
            }

            Dictionary<int, EffectData> effects = new Dictionary<int, EffectData>();
            int effectID = (int)record["ACTIVITY_EFFECT"];
            // Effects are added only when ACTIVITY_EFFECT is above 0. Each positive ACTIVE_NUM_n
            // maps that count to the same effect: for example, 2 and 4 give {2: effect, 4:
            // effect}, both at scale 1.
            for (int i = 1; i < 6 && effectID > 0; i++)
            {
                int activeNum = (int)record["ACTIVE_NUM_" + i.ToString()];
                if (activeNum > 0)
                {
                    effects[activeNum] = new EffectData { effectId = effectID, effectScale = 1.0f };
                }
            }
            // Sets without effects still get an empty map.
            msGroupEffectDic[groupID] = effects;
        }
    }

    static int GetEquipGroupID(int equipIndex)
    {
        int groupID;
        // Returns 0 when the piece belongs to no set.
        return msEquipGroupDic.TryGetValue(equipIndex, out groupID) ? groupID : 0;
    }

    public static Dictionary<int, List<EquipData>> GetEquipGroups(IEnumerable<EquipData> equips)
    {
        Dictionary<int, List<EquipData>> groups = new Dictionary<int, List<EquipData>>();
        foreach (EquipData data in equips)
        {
            // Null entries and pieces outside any set are skipped; each set keeps the input order.
            int groupID = data == null ? 0 : GetEquipGroupID(data.mIndex);
            if (groupID <= 0)
            {
                continue;
            }
            if (!groups.ContainsKey(groupID))
            {
                groups.Add(groupID, new List<EquipData>());
            }
            groups[groupID].Add(data);
        }
        return groups;
    }

    public static Dictionary<int, List<int>> GetEquipGroups(IEnumerable<int> equipIndexes)
    {
        Dictionary<int, List<int>> groups = new Dictionary<int, List<int>>();
        foreach (int equipIndex in equipIndexes)
        {
            int groupID = GetEquipGroupID(equipIndex);
            if (groupID <= 0)
            {
                continue;
            }
            if (!groups.ContainsKey(groupID))
            {
                groups.Add(groupID, new List<int>());
            }
            groups[groupID].Add(equipIndex);
        }
        return groups;
    }

    public static Dictionary<int, EffectData> GetEquipGroupEffectInfos(int groupID)
    {
        Dictionary<int, EffectData> effects;
        if (!msGroupEffectDic.TryGetValue(groupID, out effects))
        {
            // An unknown set gets a fresh empty map, never null; a known set returns the stored
            // map itself.
            effects = new Dictionary<int, EffectData>();
        }
        return effects;
    }

    public int GetUsingSuitCount(int groupID)
    {
        List<EquipData> suit;
        // Counts the worn pieces in the set; for example, three worn pieces of set 5 give 3.
        return GetEquipGroups(mRoleIsUsingEquipDataList).TryGetValue(groupID, out suit) ? suit.Count : 0;
    }

    #endregion

    #region 数据

    public void SetEquipData(NiceTable dataTable)
    {
        // Both lists are cleared before the null check, so a null table leaves the bag empty.
        mEquipDataList.Clear();
        mRoleIsUsingEquipDataList.Clear();
        if (dataTable == null)
        {
            LOG.logError("NiceTable is null");
            return;
        }

        foreach (DataRecord record in dataTable.GetAllRecord().Values)
        {
            EquipData data = InitEquipDataByServerRecord(record);
            mEquipDataList.Add(data);
            if (data.mUseSlot != 0)
            {
                mRoleIsUsingEquipDataList.Add(data);
            }
        }
    }

    public static EquipData InitEquipDataByServerRecord(DataRecord serverRecord)
    {
        // The gem loop reads as many GEM_n columns as mGemIDlist already holds.
        EquipData data = new EquipData((int)serverRecord["EQUIP_INDEX"]);
        data.mID = (int)serverRecord["DBID"];
        data.mUseSlot = (int)serverRecord["USE_SLOT"];
        data.mStrengthenLevel = (int)serverRecord["STRENGTHEN_LEVEL"];
        data.mStrengthenExp = (int)serverRecord["STRENGTHEN_EXP"];
        data.mRefineLevel = (int)serverRecord["REFINE_LEVEL"];
        data.mExpireTime = (int)serverRecord["EXPIRE_TIME"];
        data.mEnchantmentID = (int)serverRecord["ATTM_ID"];
        data.mEnchantmentExp = (int)serverRecord["ATTM_EXP"];
        data.mEnchantmentStar = (int)serverRecord["ATTM_STAR"];
        for (int i = 0; i < data.mGemIDlist.Count; i++)
        {
            data.mGemIDlist[i] = (int)serverRecord["GEM_" + (i + 1).ToString()];
        }
        // Reads ATTR_1 to ATTR_3 and keeps only the positive ones.
        for (int i = 1; i < 4; i++)
        {
            int attr = (int)serverRecord["ATTR_" + i.ToString()];
            if (attr > 0)
            {
                data.mRandomAttrList.Add(attr);
            }
        }
        return data;
    }

    public EquipData AddEuiqpDataByIDAndIndex(int id, int index, ref bool bAddEquip, List<int> randomAttrList = null)
    {
        // If the ID is already owned, the existing piece is returned with bAddEquip false, and
        // nothing else changes.
        EquipData data = GetEquipDataByID(id);
        if (data != null)
        {
            bAddEquip = false;
            return data;
        }

        data = new EquipData(index);
        data.mID = id;
        // Stays marked as new until RemoveNew is called.
        data.mbNew = true;
        if (randomAttrList != null)
        {
            data.mRandomAttrList.AddRange(randomAttrList);
        }
        mEquipDataList.Add(data);

        // 新得到的装备比穿着的好
        InitHighestQualityLevelDic();
        bAddEquip = VisibleHighestQualityLevelIcon(data);
        return data;
    }

    public void RemoveEquipDataByID(int id)
    {
        EquipData data = GetEquipDataByID(id);
        if (data != null)
        {
            // Removed from both lists so the worn list stays a subset.
            mEquipDataList.Remove(data);
            mRoleIsUsingEquipDataList.Remove(data);
        }
    }

    public EquipData GetEquipDataByID(int id)
    {
        return mEquipDataList.Find(data => data.mID == id);
    }

    public IEnumerable<EquipData> GetAllEquipsByIndex(int index)
    {
        // Evaluated lazily, so every use rescans the list.
        return mEquipDataList.Where(data => data.mIndex == index);
    }

    public int GetEquipCountByIndex(int index)
    {
        return GetAllEquipsByIndex(index).Count();
    }

    public bool HaveEquipByIndex(int index)
    {
        return GetEquipCountByIndex(index) > 0;
    }

    // 同一序号的装备里优先取穿着的, 其次觉醒星级和强化等级高的
    public EquipData GetHighestQualtiyLevelEquip(int index)
    {
        // A later piece replaces the current best only if it sorts strictly ahead, so ties keep
        // the earlier one. Returns null when the index is not owned.
        EquipData best = null;
        foreach (EquipData data in GetAllEquipsByIndex(index))
        {
            if (best == null || SortByBetter(data, best) < 0)
            {
                best = data;
            }
        }
        return best;
    }

    public void RemoveNew(int id)
    {
        EquipData data = GetEquipDataByID(id);
        if (data != null)
        {
            data.mbNew = false;
        }
    }

    public EquipData GetNewFashion()
    {
        // Returns the first new fashion piece in list order.
        return mEquipDataList.Find(data => data.mbNew && data.IsThisType(eEquipType.eFashion));
    }

    #endregion

    #region 穿戴

    public EquipData GetUsingDataByType(int type)
    {
        return mRoleIsUsingEquipDataList.Find(data => data.mType == type);
    }

    public int GetUsingFashionHeadIndex()
    {
        EquipData data = GetUsingDataByType((int)EQUIP_LOCATION.FASHION_HEAD);
        // Returns 0 when no fashion head is worn.
        return data == null ? 0 : data.mIndex;
    }

    /// <summary>
    /// 穿上一件装备时返回同部位要换下的装备ID, 否则返回0
    /// </summary>
    public int ChangeRoleUsingEquip(EquipData equipData)
    {
        // Returns 0 for a piece that is already worn. Example: wearing 301 and putting on 305 of
        // the same type returns 301.
        if (equipData.mUseSlot != 0)
        {
            return 0;
        }
        EquipData usingData = GetUsingDataByType(equipData.mType);
        return (usingData == null || usingData.mID == equipData.mID) ? 0 : usingData.mID;
    }

    public void ChangeRoleEquipData(int id, int useSlot)
    {
        EquipData data = GetEquipDataByID(id);
        // An unknown ID is logged and nothing changes.
        if (data == null)
        {
            LOG.logError("EquipData is null >>> " + id.ToString());
            return;
        }

        data.mUseSlot = useSlot;
        // Removed and then re-added, so the piece appears once, and only while worn.
        mRoleIsUsingEquipDataList.Remove(data);
        if (useSlot != 0)
        {
            mRoleIsUsingEquipDataList.Add(data);
        }
    }

    public List<EquipData> GetEquipDataNotUsed(eEquipType equipType, int type = 0)
    {
        // A type of 0 matches any type.
        return mEquipDataList.Where(data => data.mUseSlot == 0 && data.IsThisType(equipType) && (type == 0 || data.mType == type)).ToList();
    }

    public List<EquipData> GetEquipDataListByPageType(bool bUsing, eEquipType equipType)
    {
        // bUsing true selects worn pieces; false selects unworn ones.
        return mEquipDataList.Where(data => (data.mUseSlot != 0) == bUsing && data.IsThisType(equipType)).ToList();
    }

    bool CanWear(EquipData data)
    {
        DataRecord record = data.mConfigRecord;
        if (record == null)
        {
            return false;
        }
        // GENDER 3 and OCCUPATION 4 match any character. A piece with no config row cannot be
        // worn.
        int gender = (int)record["GENDER"];
        int occupation = (int)record["OCCUPATION"];
        RoleBaseData baseData = CharacterGameData.Self.mRoleBaseData;
        return (gender == 3 || gender == baseData.mGender) && (occupation == 4 || occupation == baseData.mOccupation);
    }

    public void InitHighestQualityLevelDic()
    {
        mHighestQualityLevelDic.Clear();
        foreach (EquipData data in mEquipDataList)
        {
            // Fashion and unwearable pieces never set the maximum.
            if (data.IsThisType(eEquipType.eFashion) || !CanWear(data))
            {
                continue;
            }
            int level;
            // Example: type 2 pieces at quality levels 3 and 5 leave 5.
            if (!mHighestQualityLevelDic.TryGetValue(data.mType, out level) || data.mQualityLevel > level)
            {
                mHighestQualityLevelDic[data.mType] = data.mQualityLevel;
            }
        }
    }

    /// <summary>
    /// 没穿的装备是这个部位最高品阶的, 且比穿着的好 (神器标记)
    /// </summary>
    public bool VisibleHighestQualityLevelIcon(EquipData data)
    {
        int level;
        // False for null, worn, unknown-type or below-maximum pieces; a piece equal to the maximum
        // passes. The table must be current, which AddEuiqpDataByIDAndIndex and
        // HaveHighestQualityLevelNoWear ensure by rebuilding it first.
        if (data == null || data.mUseSlot != 0 || !mHighestQualityLevelDic.TryGetValue(data.mType, out level) || data.mQualityLevel < level)
        {
            return false;
        }
        EquipData usingData = GetUsingDataByType(data.mType);
        // Example: with a maximum of 5, a piece at 5 passes if the worn piece is 4, but not if it
        // is 5.
        return usingData == null || data.mQualityLevel > usingData.mQualityLevel;
    }

    public bool HaveHighestQualityLevelNoWear()
    {
        return HaveHighestQualityLevelNoWear(eEquipType.eEquip) || HaveHighestQualityLevelNoWear(eEquipType.eJewelry);
    }

    public bool HaveHighestQualityLevelNoWear(eEquipType equipType)
    {
        // Rebuilt on every call so the check sees the current bag.
        InitHighestQualityLevelDic();
        foreach (EquipData data in GetEquipDataNotUsed(equipType))
        {
            if (VisibleHighestQualityLevelIcon(data))
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region 养成

    public int GetMaxRefineLevel()
    {
        int maxLevel = 0;
        // Returns the largest refine level key, or 0 if the table is empty.
        foreach (int level in DataCenter.mEquipRefineLevel.GetAllRecord().Keys)
        {
            maxLevel = System.Math.Max(maxLevel, level);
        }
        return maxLevel;
    }

    public bool CanAutoAddDataForStrengthen()
    {
        return CanAutoAddDataForStrengthen(eEquipType.eEquip) || CanAutoAddDataForStrengthen(eEquipType.eJewelry);
    }

    public bool CanAutoAddDataForStrengthen(eEquipType equipType)
    {
        // Only worn pieces are checked.
        return GetEquipDataListByPageType(true, equipType).Exists(data => data.CanAutoAddEquipForStrengthen(equipType));
    }

    public bool CanRefineEquip()
    {
        return GetEquipDataListByPageType(true, eEquipType.eEquip).Exists(data => data.CanRefineEquip());
    }

    public bool CanWearGem()
    {
        return GetEquipDataListByPageType(true, eEquipType.eEquip).Exists(data => data.CanWearGem());
    }

    public bool CanEnchantment()
    {
        return GetEquipDataListByPageType(true, eEquipType.eEquip).Exists(data => data.CanEnchantment());
    }

    public List<EquipData> GetEquipDataCanAwake(eEquipType equipType)
    {
        return mEquipDataList.Where(data => data.IsThisType(equipType) && data.mbCanAwake).ToList();
    }

    // 觉醒需要一件同序号的装备作附加
    public bool CanAwake()
    {
        // Awakening candidates of type eEquip count only if they have an attach equip.
        return GetEquipDataCanAwake(eEquipType.eEquip).Exists(data => data.HaveAttachEquip());
    }

    public bool HaveNewCultivate()
    {
        // Stops at the first check that returns true.
        return CanAutoAddDataForStrengthen() || CanRefineEquip() || CanWearGem() || CanEnchantment() || CanAwake();
    }

    #endregion

    #region 排序

    // 背包显示: 品质, 品阶高的在前, 再按部位, 序号
    public int SortByDefault(EquipData a, EquipData b)
    {
        // The false flag sorts quality and quality level high first; ID comes last so pieces with
        // distinct IDs always order the same way.
        SortListParam param1 = new SortListParam(a.mQuality, b.mQuality, false);
        SortListParam param2 = new SortListParam(a.mQualityLevel, b.mQualityLevel, false);
        SortListParam param3 = new SortListParam(a.mType, b.mType);
        SortListParam param4 = new SortListParam(a.mIndex, b.mIndex);
        SortListParam param5 = new SortListParam(a.mID, b.mID);
        return UICommon.SortList(new SortListParam[] { param1, param2, param3, param4, param5 });
    }

    int SortByBetter(EquipData a, EquipData b)
    {
        // Worn pieces sort first, then higher awake star, strengthen level and refine level.
        SortListParam param1 = new SortListParam(a.mUseSlot != 0, b.mUseSlot != 0, false);
        SortListParam param2 = new SortListParam(a.mAwakeStar, b.mAwakeStar, false);
        SortListParam param3 = new SortListParam(a.mStrengthenLevel, b.mStrengthenLevel, false);
        SortListParam param4 = new SortListParam(a.mRefineLevel, b.mRefineLevel, false);
        return UICommon.SortList(new SortListParam[] { param1, param2, param3, param4 });
    }

    // 作为强化材料: 品质, 品阶, 强化等级低的在前
    public void SortRoleEuiqpDataForConsume()
    {
        // Sorts mEquipDataList in place, which changes which piece the Find-based lookups return
        // first.
        mEquipDataList.Sort((a, b) =>
        {
            SortListParam param1 = new SortListParam(a.mQuality, b.mQuality);
            SortListParam param2 = new SortListParam(a.mQualityLevel, b.mQualityLevel);
            SortListParam param3 = new SortListParam(a.mStrengthenLevel, b.mStrengthenLevel);
            SortListParam param4 = new SortListParam(a.mID, b.mID);
            return UICommon.SortList(new SortListParam[] { param1, param2, param3, param4 });
        });
    }

    #endregion
}
