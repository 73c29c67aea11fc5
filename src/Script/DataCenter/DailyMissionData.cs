/*
 * Builds the client's list of daily missions for one tag from the local mission table, then
 * overlays progress and state from the server. GetDailyMissions rebuilds the list locally first.
 * It then sends a request, and on the reply copies each mission's progress and state flag onto the
 * item with the same INDEX before passing the list to the callback. Items compare progress with
 * the record's REPEAT_COUNT and read bit value 2 of the state flag as the reward-received mark.
 * The list is shared state that every refresh clears.
 */
using System;
using System.Collections.Generic;

using DataTable;
using Logic;

/// <summary>
/// Fields come either from the local mission table (mRecord, mIndex, mOrder) or from the server
/// reply (mProgress, mStateFlag).
/// </summary>
public class DailyMissionDataItem
{ // 开发注意: 这些变量都会被外部UI检视
    public int mIndex = 0;   // 每日任务中的 任务索引
    public int mProgress = 0;    // 每日任务完成进度
    public int mStateFlag = 0;   // 每日任务的 状态(是否已领取奖福)
    public int mOrder = 0;  // 任务显示的序列
    public DataRecord mRecord = null; // 任务表的原始数据,为null说明上述数据以及无效了

    public bool IsAlreadyReceive()
    {
        // Bit value 2 of mStateFlag marks the reward as received. For example, a flag of 3 gives 3
        // & 2 = 2, so true, while a flag of 1 gives 0, so false.
        var mask = 2;
        var is_already_receive = ((mStateFlag & mask) > 0);
        return is_already_receive;
    }

    public void AlreadyReceiveSuccess()
    {
        int mask = 2;
        // ORing sets the received bit and leaves any other bits intact.
        mStateFlag = mStateFlag | mask;
    }

    public bool IsComplete()
    {
        if (mRecord == null)
        {
            return false;
        }

        // 已领取的任务一定是完成了的
        if (IsAlreadyReceive())
        {
            return true;
        }

        // Example: with REPEAT_COUNT 5, an mProgress of 5 or more is complete and 4 is not.
        var need_progress = (int)mRecord["REPEAT_COUNT"];
        return (mProgress >= need_progress);
    }

    public void Complete()
    {
        // 这里不设置标记,标记由服务器端来设置
        var need_progress = (int)mRecord["REPEAT_COUNT"];
        // Setting progress to exactly REPEAT_COUNT makes IsComplete return true on the next check.
        mProgress = need_progress;
    }
}

public class DailyMissionData
{
    /// <summary>
    /// SetDailyMissionsFromLocal rebuilds this on every request, and callbacks receive it by
    /// reference, so a caller holding it sees it cleared and refilled by the next request.
    /// </summary>
    private List<DailyMissionDataItem> mDailyMissions = new List<DailyMissionDataItem>();
    public DailyMissionData()
    {

    }

    // 获取日常任务的完成状态
    public void GetDailyMissions(eDailyMissionsTag eMissionTag, Action<List<DailyMissionDataItem>> onResult)
    {
        // 数据先直接从本地导
        SetDailyMissionsFromLocal(eMissionTag);

        // The list was rebuilt just before this request, so progress from any earlier reply reads
        // as zero until this reply arrives.
        NetRequest request = Net.StartEvent("CS_RequestDailyMissionInfo") as NetRequest;
        request.set("MISSION_INDEX", -1);   // -1表示该玩家所有的数据下发
        request.set("MISSION_TAG", (int)eMissionTag);
        request.Start((resp) =>
        {
            int ErrorCode = (int)resp.get("RESULT");
            ERROR_CODE result = (ERROR_CODE)ErrorCode;
            if (result != ERROR_CODE.ERROR_NONE)
            {
                // On an error the callback still gets the locally built list, with zero progress
                // and zero flags on every item.
                UI.ShowTopMessage(result);

                // 请求失败的情况
                if (onResult != null)
                {
                    onResult(mDailyMissions);
                }

                return;
            }

            if (eMissionTag == eDailyMissionsTag.eGuild)
            {
                // For guild missions the reply also carries the player's own guild member
                // experience and level, applied only when a member entry is found for the player's
                // DBID.
                GuildMemberData member = CharacterGameData.Self.mRoleGuildData.GetMemberData(CharacterGameData.Self.mRoleBaseData.mDBID);
                if (member != null)
                {
                    member.mTitleLevelExp = (int)resp.get("GMEMBER_EXP");
                    member.mTitleLevel = (int)resp.get("GMEMBER_LEVEL");
                }
            }
            // 每日任务从服务器取得
            var table = resp.getTable("MISSIONS");
            SetDailyMissionsFromServer(table);

            // 请求成功的情况
            if (onResult != null)
            {
                onResult(mDailyMissions);
            }

            return;
        });
    }

    public void SetDailyMissionsFromLocal(eDailyMissionsTag eMissionTag)
    {
        mDailyMissions.Clear();
        if (DataCenter.mDailyMissions != null)
        {
            // Keeps only records whose TAG matches the requested tag and whose MIN_LEVEL does not
            // exceed the player's level. For example, MIN_LEVEL 20 is skipped for a level 15
            // player.
            foreach (DataRecord mission in DataCenter.mDailyMissions.GetAllRecord().Values)
            {
                if (mission == null)
                {
                    continue;
                }
                int tag = (int)mission["TAG"];
                if (tag != (int)eMissionTag)
                {
                    continue;
                }
                int MinLevel = (int)mission["MIN_LEVEL"];
                if (MinLevel > CharacterGameData.Self.mRoleBaseData.mLevel)
                {
                    continue;
                }
                mDailyMissions.Add(new DailyMissionDataItem
                {
                    mRecord = mission,
                    mIndex = (int)mission["INDEX"],
                    mOrder = (int)mission["ORDER"]
                });
            }
        }
    }

    public void SetDailyMissionsFromServer(NiceTable table)
    {
        if (table != null)
        {
            // Each server row updates the first local item with the same INDEX. Rows with no local
            // match are dropped, and a null table leaves the list unchanged.
            foreach (DataRecord mission in table.GetAllRecord().Values)
            {
                //configIndex填入正确位置
                var serverIndex = (int)mission["INDEX"];
                foreach (DailyMissionDataItem dailyMission in mDailyMissions)
                {
                    if (serverIndex == (int)dailyMission.mRecord["INDEX"])
                    {
                        dailyMission.mProgress = (int)mission["PROGRESS"];
                        dailyMission.mStateFlag = (int)mission["STATE_FLAG"];
                        break;
                    }
                }
            }
        }
    }

    // 检查是否有每日任务可以领取
    public bool HaveDailyMissionNoAccept()
    {
        if (mDailyMissions != null)
        {
            foreach (DailyMissionDataItem dailyMission in mDailyMissions)
            {
                // IsComplete treats received missions as complete, so they must be skipped here or
                // a claimed mission would be reported as claimable.
                if (dailyMission.IsAlreadyReceive())
                {
                    continue;
                }

                if (dailyMission.IsComplete())
                {
                    return true;
                }
            }
        }

        return false;
    }

    // 完成每日任务
    public void DailyMissionComplete(int configIndex)
    {
        if (mDailyMissions == null)
        {
            return;
        }

        foreach (DailyMissionDataItem dailyMission in mDailyMissions)
        {
            // Matches on mIndex and completes only the first hit; an unknown index changes
            // nothing.
            if (dailyMission.mIndex == configIndex)
            {
                dailyMission.Complete();
                break;
            }
        }
    }
}
