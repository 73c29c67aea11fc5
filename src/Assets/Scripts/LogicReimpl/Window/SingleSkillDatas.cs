/*
 * Holds one skill's state for the skill screen and answers questions about it from the skill
 * config, advance and part tables. InitGroupList must run after mGroupID is set: it builds the
 * group's evolution chain, which GetEvolveIndexList and GetEvolveOrder then read. Level-based
 * lookups turn mLevel into a star step through CommonParam.SKILL_ADVANCE_STEP and read per-step
 * columns for the icon, name and coefficient. The upgrade and evolve checks build lists of
 * ResourceData costs and hand them to EnoughCost, which asks UICommon about each cost.
 */
using System;
using DataTable;
using System.Collections.Generic;

/// <summary>
/// 技能界面单个技能数据
/// </summary>
public class SingleSkillDatas
{
    //技能id
    public int mId;

    //技能组
    public int mGroupID;

    //当前技能等级
    public int mLevel;

    //当前技能最大等级
    public int mMaxLevel;

    //技能槽
    public int mSlot = -1;

    //技能冷却时间
    public float mCd = 0.0f;

    //是否已经学习
    public bool mLearned = false;

    //学习等级
    public int mLearnLevel;

    //成长等级
    public int mGrowLevel;

    //属性
    public int mAttribute = 0;

    //职业
    public int mProfession = 0;

    //技能等级资源升级数据 重数据表中读取
    public string mUpgradeInfo = string.Empty;

    //技能类型  必杀或者大招默认为-1
    public SKILL_TYPE mSkillType = SKILL_TYPE.eORDINARY_SKILL;

    //数据收到肯定是基础技能组里等级最基础的（小于等于角色此时等级的最大值）
    public SmartSkillData mServerData = null;

    //技能部件
    public string mSkillParts = string.Empty;

    //技能组表中查出的数据单条数据的集合
    private List<DataTable.DataRecord> mGroupDataRecordList = new List<DataTable.DataRecord>();

    //构造函数
    public SingleSkillDatas()
    {

    }

    /// <summary>
    /// 初始化技能组
    /// </summary>
    public void InitGroupList()
    {
        //技能组字典
        Dictionary<DataTable.DataRecord, int> tmpRecordList = new Dictionary<DataTable.DataRecord, int>();

        //遍历技能配置表
        foreach (DataTable.DataRecord mRecord in DataCenter.mSkillConfigTable.GetAllRecord().Values)
        {
            //如果技能组id和SingleSkillDatas类中的id相同
            if ((int)mRecord["SKILL_GROUP"] == mGroupID)
            {
                // Each record of the group is stored with the index of the skill that follows it;
                // a NEXT_INDEX of 0 marks the end of the chain.
                int nextIndex = (int)mRecord["NEXT_INDEX"];
                if (!tmpRecordList.ContainsKey(mRecord))
                {
                    //把符合条件的技能存储在字典中
                    tmpRecordList.Add(mRecord, nextIndex);
                }
            }
        }

        // The list is rebuilt from scratch, so calling InitGroupList again does not stack a second
        // chain.
        mGroupDataRecordList.Clear();

        // The walk starts at the record whose NEXT_INDEX is 0 and follows predecessors. Take A
        // (INDEX 101, NEXT 102), B (102, NEXT 103) and C (103, NEXT 0): the walk adds C, then B,
        // then A, and stops because no record has NEXT_INDEX 101.
        int findKey = 0;

        // The loop also ends when a pass adds nothing, so a record that points back into the chain
        // cannot keep it running.
        while (tmpRecordList.ContainsValue(findKey))
        {
            //把字典里存储的技能id和技能那个类型存入实体类SingleSkillDatas 的技能组的集合mGroupDataRecordList中
            bool bContain = false;
            foreach (var node in tmpRecordList)
            {
                // findKey changes during this pass, so later entries in the same enumeration can
                // already match the new key; the Contains check keeps a record from being added
                // twice.
                if (node.Value == findKey && !mGroupDataRecordList.Contains(node.Key))
                {
                    mGroupDataRecordList.Add(node.Key);
                    findKey = (int)node.Key["INDEX"];
                    bContain = true;
                }
            }
            if (!bContain) break;
        }

        // Reversing gives start-to-end order, so the example above becomes A, B, C.
        mGroupDataRecordList.Reverse();
    }

    /// <summary>
    /// 获取技能进化列表
    /// </summary>
    public List<DataTable.DataRecord> GetEvolveIndexList()
    {
        System.Collections.Generic.List<DataTable.DataRecord> evolveList = new System.Collections.Generic.List<DataTable.DataRecord>();

        //复制一份技能组的集合
        for (int i = 0; i < mGroupDataRecordList.Count; i++)
        {
            evolveList.Add(mGroupDataRecordList[i]); 
        }

        if (null != evolveList && evolveList.Count > 0)
        {
            // The first chain entry is dropped, so only the later evolutions are returned; a chain
            // of zero or one entries gives null, not an empty list.
            evolveList.RemoveAt(0);
            if (evolveList.Count > 0)
            {
                return evolveList;
            }
        }

        return null;
    }

    /// <summary>
    /// 是否时升星（大招，必杀除外）
    /// </summary>
    public bool IsRisingStar()
    {
        if (IsMaxLevle())
            return false;

        // This is true only for a learned skill below max level whose level is a positive multiple
        // of the step. With a step of 5, levels 5 and 10 qualify and level 6 does not.
        if (mLevel > 0 && (mLevel % CommonParam.SKILL_ADVANCE_STEP == 0))
        {
            return mLearned;
        }
        return false;
    }

    /// <summary>
    /// 是否可以升级
    /// </summary>
    public bool IsCanUpgrade()
    {
        if (IsMaxLevle())
            return false;

        int learnLevel = GetNeedLevel();

        int profession = CharacterGameData.Self.mRoleBaseData.mProfession;
        // All five conditions must hold: the next level's costs are affordable, the skill is
        // learned, the character level reaches GetNeedLevel, the skill is not an ultra skill, and
        // the profession requirement is met.
        return (EnoughCost(GetUpgrateCostList()) &&
                mLearned &&
                Character.Self.mLevel >= learnLevel &&
                mSkillType != SKILL_TYPE.eULTRA_SKILL &&
                HaveTransfer());
    }

    /// <summary>
    /// 判断技能是否可以进化
    /// </summary>
    public bool IsCanEvolve()
    {
        //功能没有别打开时，返回false
        if (!OpenFunction.FunctionIsOpen(eFunctionIndex.eSkillEvolve) || !mLearned)
        {
            return false;
        }
        // Only ordinary and bisha skills can evolve. A NEXT_INDEX of 0 in the skill's own config
        // row means there is no next skill; otherwise that next row's evolve costs must be
        // affordable.
        if (mSkillType == SKILL_TYPE.eBISHA_SKILL || mSkillType == SKILL_TYPE.eORDINARY_SKILL)
        {
            //技能没有其他进化技能时，返回false
            int nextIndex = (int)DataCenter.mSkillConfigTable.GetData(mId, "NEXT_INDEX");
            if (nextIndex != 0)
            {
                return EnoughCost(GetEvolveCostList(nextIndex));
            }
        }
        return false;
    }

    /// <summary>
    /// 获取升级花费
    /// </summary>
    public System.Collections.Generic.List<ResourceData> GetUpgrateCostList()
    {
        System.Collections.Generic.List<ResourceData> upgradeCostList = new System.Collections.Generic.List<ResourceData>();
        // The advance table is keyed by the target level, so a level-3 skill reads record 4.
        int curAdvanceID = mLevel + 1;
        DataTable.DataRecord advanceRecord = DataCenter.mSkillAdvance.GetRecord(curAdvanceID);
        if (advanceRecord != null)
        {
            //道具

            for (int i = 1; i < 5; ++i)
            {
                // Columns ITEM_1 to ITEM_4 are read, and a slot with no positive item ID or no
                // positive count adds nothing.
                int iItemId = (int)advanceRecord["ITEM_" + i.ToString()];
                if (iItemId <= 0)
                {
                    continue;
                }
                int iItemNum = (int)advanceRecord["NUM_ITEM_" + i.ToString()];
                if (iItemNum > 0)
                {
                    upgradeCostList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_ITEM, mIndex = iItemId, mNum = iItemNum });
                }
            }

            //铜钱
            int iMoney = (int)advanceRecord["MONEY"];
            if (iMoney > 0)
            {
                upgradeCostList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_GOLD, mNum = iMoney});
            }

            //学习点
            int iSkillPoint = (int)advanceRecord["SKILL_POINT"];
            if (iSkillPoint > 0)
            {
                upgradeCostList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_SKILL_POINT, mNum = iSkillPoint });
            }

            //声望
            int iPrestige = (int)advanceRecord["TAIENT_POINT"];
            if (iPrestige > 0)
            {
                upgradeCostList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT, mNum = iPrestige });
            }
        }
        else
        {
            // A missing record is logged and gives an empty list, which EnoughCost treats as
            // affordable.
            LOG.logError("SkillAdvance DataRecord is null >>> " + curAdvanceID);
        }
        return upgradeCostList;
    }

    /// <summary>
    /// 获取技能进化所需的资源
    /// </summary>
    /// <param name="evolveIndex">技能进化路线id</param>
    public System.Collections.Generic.List<ResourceData> GetEvolveCostList(int evolveIndex)
    {
        // evolveIndex is a row ID in the skill config table; a missing row is logged and gives an
        // empty list.
        DataTable.DataRecord record = DataCenter.mSkillConfigTable.GetRecord(evolveIndex);
        if (record == null)
        {
            LOG.logError("SkillConfigTable DataRecord is null >>> " + evolveIndex);
            return new List<ResourceData>();
        }
        return GetEvolveCostList(record);
    }

    public System.Collections.Generic.List<ResourceData> GetEvolveCostList(DataTable.DataRecord record)
    {
        System.Collections.Generic.List<ResourceData> requestList = new List<ResourceData>();
        if (null != record)
        {
            //道具
            int item = (int)record["ITEM_EVOLVE"];
            // An item cost is added for any non-zero item ID, with NUM_ITEM taken as it is.
            if (item != 0)
            {
                int itemNum = (int)record["NUM_ITEM"];
                requestList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_ITEM, mIndex = item, mNum = itemNum });
            }

            //铜钱
            int iMoney = (int)record["MONEY_EVOLVE"];
            if (iMoney > 0)
            {
                requestList.Add(new ResourceData() { meType = RESOURCE_TYPE.RESOURCE_GOLD, mNum = iMoney });
            }
        }

        return requestList;
    }

    /// <summary>
    /// 判断资源是否足够
    /// </summary>
    public bool EnoughCost(System.Collections.Generic.List<ResourceData> costList, bool bShowMessage = false)
    {
        if (costList != null)
        {
            ResourceData request = null;
            for (int i = 0; i < costList.Count; ++i)
            {
                request = costList[i];
                if (request == null)
                    continue;

                // The check stops at the first cost that falls short, so with bShowMessage set
                // only that resource's message can appear. A null list and null entries count as
                // affordable.
                if (!UICommon.EnoughResource(request.meType, request.mIndex, request.mNum, bShowMessage))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 是否已经达到最高等级
    /// </summary>
    public bool IsMaxLevle()
    {
        return mLevel >= mMaxLevel;
    }

    /// <summary>
    /// 获取学习该技能所需的等级…
    /// </summary>
    public int GetNeedLevel()
    {
        // The required level grows linearly with the skill level, for example mLearnLevel 10,
        // mGrowLevel 2 and mLevel 3 give 10 + 6 = 16.
        int iOffset = this.mGrowLevel * mLevel;
        return mLearnLevel + iOffset;
    }

    /// <summary>
    /// Stars the level.
    /// </summary>
    /// <returns>The level.</returns>
    public int GetStarLevel()
    {
        return GetStarLevel(mLevel);
    }

    /// <summary>
    /// Stars the level.
    /// </summary>
    /// <returns>The level.</returns>
    /// <param name="level">Level.</param>
    public int GetStarLevel(int level)
    {
        // Integer division groups levels into steps that start at 1. With a step of 5, levels 1 to
        // 5 give 1 and levels 6 to 10 give 2. Level 0 also gives 1, because -1 / 5 is 0 in C#.
        return (level - 1) / CommonParam.SKILL_ADVANCE_STEP + 1;
    }

    /// <summary>
    /// 获取技能图标
    /// </summary>
    public string GetIcon()
    {
        return GetIcon(mLevel);
    }

    /// <summary>
    /// Gets the icon.
    /// </summary>
    /// <returns>The icon.</returns>
    /// <param name="level">Level.</param>
    public string GetIcon(int level)
    {
        string icon = "10101";
        //通过当前等级算出技能提升到当前步数
        int step = GetStarLevel(level);
        // The star step picks the column, for example step 2 reads ICON_ADVANCE_2 from this
        // skill's config row.
        icon = (string)DataCenter.mSkillConfigTable.GetData(mId, string.Format("ICON_ADVANCE_{0}", step));

        return icon;
    }

    /// <summary>
    /// 获取技能显示的名称
    /// </summary>
    public string GetName()
    {
        string name = GameCommon.Translate("打狗棒法");
        int step = GetStarLevel();
        name = (string)DataCenter.mSkillConfigTable.GetData(mId, string.Format("NAME_ADVANCE_{0}", step));

        return name;
    }

    /// <summary>
    /// 获取技能显示的暴击系数
    /// </summary>
    public int GetCoefficent()
    {
        int critCoefficent = 1;
        int step = GetStarLevel();
        // The current star step picks the LEVEL_ADVANCE column read from this skill's config row.
        critCoefficent = (int)DataCenter.mSkillConfigTable.GetData(mId, string.Format("LEVEL_ADVANCE_{0}", step));

        return critCoefficent;
    }

    /// <summary>
    /// Gets the coefficent.
    /// </summary>
    /// <returns>The coefficent.</returns>
    public int GetBeforeCoefficent()
    {
        int critCoefficent = 1;
        // This reads the column of the previous step; at step 1 the column asked for is
        // LEVEL_ADVANCE_0.
        int step = GetStarLevel() - 1;
        critCoefficent = (int)DataCenter.mSkillConfigTable.GetData(mId, string.Format("LEVEL_ADVANCE_{0}", step));

        return critCoefficent;
    }

    /// <summary>
    /// Gets the evolve order.
    /// </summary>
    /// <returns>The evolve order.</returns>
    public int GetEvolveOrder()
    {
        return GetEvolveOrder(mId);
    }

    /// <summary>
    /// Gets the evolve order.
    /// </summary>
    /// <returns>The evolve order.</returns>
    /// <param name="skillID">Skill I.</param>
    public int GetEvolveOrder(int skillID)
    {
        int allSkillInGroup = mGroupDataRecordList.Count;
        for(int i = 0; i < allSkillInGroup; ++i)
        {
            // Returns the skill's position in the chain from InitGroupList, with 0 for the first
            // entry; an ID not in the chain, or an empty chain, also gives 0.
            if((int)mGroupDataRecordList[i]["INDEX"] == skillID)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// 是否已满足职业要求
    /// </summary>
    public bool HaveTransfer()
    {
        // The requirement is met when the skill's profession value is at most the role's current
        // profession value.
        return mProfession <= CharacterGameData.Self.mRoleBaseData.mProfession;
    }

    /// <summary>
    /// 技能属性判断
    /// </summary>
    public void SkillNumberical(int damageLevel, ref float totalFixed, ref float totalPercent)
    {
        System.Collections.Generic.List<int> skillParts = new System.Collections.Generic.List<int>();
        if (!string.IsNullOrEmpty(mSkillParts))
        {
            char[] pattern = { ' ' };
            // mSkillParts is a list of part IDs separated by spaces; tokens that don't parse,
            // including empty ones from doubled spaces, are logged and skipped.
            string[] strNumArray = mSkillParts.Split(pattern);
            foreach (string str in strNumArray)
            {
                int result;
                if (int.TryParse(str, out result))
                {
                    skillParts.Add(result);
                }
                else
                {
                    LOG.logError("the parts of skill config is wrong !!>>>" + str);
                }
            }
        }
        for (int i = 0; i < skillParts.Count; ++i)
        {
            DataTable.DataRecord partRecord = DataCenter.mSkillPartTable.GetRecord(skillParts[i]);
            if(partRecord != null)
			{
				float fixed1 = (float)partRecord["DAMAGE_FIXED_1"];
				float fixed2 = (float)partRecord["DAMAGE_FIXED_2"];
				float fixed3 = (float)partRecord["DAMAGE_FIXED_3"];
				// Each part adds a quadratic in damageLevel. For example, coefficients 1, 2 and 3
				// at level 2 give 4 + 4 + 3 = 11.
				float damageFixed = fixed1 * damageLevel*damageLevel + fixed2*damageLevel + fixed3;
				
				float percent1 = (float)partRecord["DAMAGE_PERCENT_1"];
				float percent2 = (float)partRecord["DAMAGE_PERCENT_2"];
				float percent3 = (float)partRecord["DAMAGE_PERCENT_3"];
				float damagePercent = percent1 * damageLevel*damageLevel + percent2*damageLevel + percent3;
				
				int partCount = (int)partRecord["DAMAGE_COUNT"];
				// The result is multiplied by DAMAGE_COUNT and added to the caller's totals, not
				// written over them, so any starting values are kept. In the example above, a
				// count of 2 adds 22.
				totalFixed += damageFixed * partCount;
				totalPercent += damagePercent * partCount;
			}
            else
            {
                LOG.logError("mSkillPartTable DataRecord is null >>> " + skillParts[i]);
            }
        }
    }
}
