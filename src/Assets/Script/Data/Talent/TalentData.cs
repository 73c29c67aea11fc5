/*
 * Holds one talent's level and state, and decides from its genius config record and the
 * character's data whether it is activated, learned and upgradable. Activation takes two routes:
 * InitActive handles talents without prerequisites, while JudgeActiveByPreData checks
 * prerequisites through the character's talent data and then calls InitUnlock, which marks talents
 * without an unlock task as learned. The level needed and the talent point cost grow with the
 * current level through config values and formulas. GetDescribleByLevel formats the attribute
 * bonus for any level into the description text.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 主角的一项天赋 (GeniusConfig 表的一行加上服务器下发的状态)
/// 激活(mbActive): 前置天赋和等级条件满足; 解锁(mbUnlock): 解锁任务完成, 已学会, 可以升级
/// </summary>
public class TalentData
{
    public int mID;
    public int mLevel;
    public int mMaxLevel;
    public string mName;
    public string mAtlas;
    public string mIconName;
    public int mUnlockTaskID;           //解锁任务, 为0则激活后直接解锁
    public string mUnlockTaskName;
    public int mOccupationID;           //以本天赋为前置条件的职业转换

    public bool mbActive = false;       //已激活
    public bool mbUnlock = false;       //已解锁(学会)
    public bool mbIsUnlocking = false;  //解锁任务进行中

    public bool mIsNewLearned = false;
    public bool mIsNewUnlock = false;

    public List<TalentConditionData> mPreConditionList = new List<TalentConditionData>();  //前置天赋, 满足其一即可
    public List<TalentConditionData> mPosConditionList = new List<TalentConditionData>();  //以本天赋为前置的天赋

    /// <summary>
    /// Looked up on each access; when the record is missing, callers return 0, false or an empty
    /// string.
    /// </summary>
    DataRecord mConfigRecord
    {
        get
        {
            return DataCenter.mGeniusConfig.GetRecord(mID);
        }
    }

    /// <summary>
    /// 没有前置天赋的天赋, 职业和等级达到即激活; 有前置的由 JudgeActiveByPreData 判断
    /// </summary>
    public void InitActive()
    {
        if (mbActive || mPreConditionList.Count > 0)
        {
            return;
        }

        if (IsEnoughTransferLevel() && IsEnoughLevel())
        {
            mbActive = true;
        }
    }

    /// <summary>
    /// 独立解锁类型: 没有解锁任务的天赋激活后即解锁
    /// </summary>
    public void InitUnlock()
    {
        // A talent is marked learned here only when it is activated, not yet learned, has no
        // unlock task in progress, and its task ID is zero or less.
        if (mbActive && !mbUnlock && !mbIsUnlocking && mUnlockTaskID <= 0)
        {
            mbUnlock = true;
        }
    }

    /// <summary>
    /// 按前置天赋的等级判断是否激活
    /// </summary>
    public void JudgeActiveByPreData()
    {
        if (mbActive || !IsEnoughTransferLevel() || !IsEnoughLevel())
        {
            return;
        }

        if (mPreConditionList.Count == 0)
        {
            mbActive = true;
        }

        foreach (TalentConditionData cond in mPreConditionList)
        {
            // Any one prerequisite is enough: it must be learned and at or above its required
            // level, e.g. a need of level 3 is met at level 3.
            TalentData preData = CharacterGameData.Self.mRoleTalentData.GetDataByID(cond.mID);
            if (preData != null && preData.IsLearned() && preData.mLevel >= cond.mLevel)
            {
                mbActive = true;
                break;
            }
        }

        if (mbActive)
        {
            InitUnlock();
        }
    }

    public bool IsLearned()
    {
        return mbUnlock;
    }

    //已激活, 等待解锁
    public bool IsLocked()
    {
        return mbActive && !mbUnlock;
    }

    public bool IsActivated()
    {
        return mbActive;
    }

    public bool CanUpgrade()
    {
        // An upgrade needs the talent learned, below max level, the character level for the next
        // level, and enough talent points for the cost.
        return IsLearned()
            && mLevel < mMaxLevel
            && IsEnoughLevel()
            && CharacterGameData.Self.mRoleBaseData.mTalentPoint >= GetNeedTalentPointForUpgrade();
    }

    //天赋所属的副职业是否已经转职到
    public bool IsEnoughTransferLevel()
    {
        DataRecord record = mConfigRecord;
        return record != null && (int)record["SUB_OCCUPATION"] <= CharacterGameData.Self.mRoleBaseData.mOccupationLevel;
    }

    public bool IsEnoughLevel()
    {
        return CharacterGameData.Self.mRoleBaseData.mLevel >= GetNeedCharacterLevel();
    }

    //学会或升到下一级需要的主角等级
    public int GetNeedCharacterLevel()
    {
        DataRecord record = mConfigRecord;
        if (record == null)
        {
            return 0;
        }
        // The needed level rises linearly with the current level, e.g. LEARN_LEVEL 10 and
        // LEARN_LEVEL_UP 5 at level 2 give 10 + 2·5 = 20; a negative level counts as 0.
        return (int)record["LEARN_LEVEL"] + System.Math.Max(mLevel, 0) * (int)record["LEARN_LEVEL_UP"];
    }

    //升到下一级需要的声望(天赋点)
    public int GetNeedTalentPointForUpgrade()
    {
        DataRecord record = mConfigRecord;
        if (record == null)
        {
            return 0;
        }
        string formula = (string)record["CONSUME"];
        if (string.IsNullOrEmpty(formula))
        {
            return 0;
        }
        // The CONSUME formula is evaluated at the current level (at least 0) and truncated to int;
        // an empty formula costs nothing.
        return (int)UICommon.GetFloatNumByFormula(formula, System.Math.Max(mLevel, 0));
    }

    public string GetDescribleByLevel(int level)
    {
        DataRecord record = mConfigRecord;
        if (record == null)
        {
            LOG.logError("GeniusConfig DataRecord is null >>> " + mID.ToString());
            return string.Empty;
        }

        int attrType = (int)record["ATTR_TYPE_1"];
        bool bPercent;
        // Buff attributes take the percent flag from the buffer config by BUFFER_ID; all other
        // attributes take it from the item attribute table by attribute type.
        if (attrType == (int)CHAR_ATTR_INDEX.ATTR_BUFF_ATTR)
        {
            bPercent = (bool)DataCenter.mBufferConfig.GetData((int)record["BUFFER_ID"], "IS_PERCENT");
        }
        else
        {
            bPercent = (bool)DataCenter.mItemAttribute.GetData(attrType, "IS_PERCENT");
        }

        string formula = (string)record["ATTR_NUM_1"];
        float num = string.IsNullOrEmpty(formula) ? 0.0f : UICommon.GetFloatNumByFormula(formula, level);
        // Positive values get a plus sign; percents show one decimal and a %, others none, e.g.
        // 12.5 percent gives +12.5% and a flat 30 gives +30.
        string showNum = (num > 0 ? "+" : string.Empty) + (bPercent ? num.ToString("f1") + "%" : num.ToString("f0"));
        return string.Format((string)record["DESCRIBE"], showNum);
    }
}
