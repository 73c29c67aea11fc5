/*
 * Tracks one occupation transfer: it activates when it has no prerequisites or any listed talent
 * reaches its level, and it counts as unlocked once the character's occupation level reaches its
 * tier.
 */
using System.Collections.Generic;

/// <summary>
/// 职业转换 (OccupationTransfer 表的一行): 前置天赋达到等级后激活, 完成转职任务后解锁
/// </summary>
public class TalentOccupationData
{
    public int mID;
    public int mLevel;          //转职的阶数
    public int mTaskIndex;      //转职任务
    public string mTaskName;
    public bool mbActive = false;
    public bool mbUnlock = false;

    public List<TalentConditionData> mPreIndexList = new List<TalentConditionData>();

    /// <summary>
    /// 天赋数据还在建立时(尚未交给 CharacterGameData)按它判断
    /// </summary>
    public void InitActive(RoleTalentData roleTalentData)
    {
        if (mbActive)
        {
            return;
        }

        if (mPreIndexList.Count == 0)
        {
            mbActive = true;
            return;
        }

        foreach (TalentConditionData cond in mPreIndexList)
        {
            TalentData data = roleTalentData.GetDataByID(cond.mID);
            // Here a prerequisite only needs its level, not that the talent is learned.
            if (data != null && data.mLevel >= cond.mLevel)
            {
                mbActive = true;
                break;
            }
        }
    }

    public void JudgeActive()
    {
        InitActive(CharacterGameData.Self.mRoleTalentData);
    }

    //已转职到这一阶
    public void InitUnlock()
    {
        // Recomputed on every call, so a transfer that is not activated is set back to locked.
        mbUnlock = mbActive && mLevel <= CharacterGameData.Self.mRoleBaseData.mOccupationLevel;
    }
}
