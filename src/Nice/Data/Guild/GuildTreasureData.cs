/*
 * Reads one guild treasure entry from a server buffer in a fixed field order, then derives
 * absolute times, a gain count and a rob income estimate. The buffer's fields must arrive in
 * exactly the order they are read.
 */
using System.Collections.Generic;
using DataTable;

public class GuildTreasureData
{
    public enum TreasuerRequestType
    {
        eMyTreasure = 0,//自己公会中宝藏
        ePickUpableTreasures,//返回自己公会当前，已满员宝藏。如果该宝藏已有玩家开拾取，则不能拾取。
        eRobableTreasures,//返回其它公会成员当前可打劫宝藏
        eJoinableTreasures//返回自己公会当前可加入宝藏。
    }
    public int mID;
    public int mIndex;
    public long mEndTime;
    public int mSuonerDBID;
    public string mSuonerName = string.Empty;
    public string mGuildName = string.Empty;
    public int mRobCount;
    public bool mPickState;
    public DataRecord mRecord;
    public int mMemberCount;
    public int mDiscardNum;
    public long mNextDiscardTime;
    public float mTotalFightPower;
    public long mNextGetTreasureTime;
    public int mCurGainNum;
    public int mRobableResNum;
    public List<GuildTreasureEventData> mEventList = new List<GuildTreasureEventData>();//自己宝藏拾取事件
    /// <summary>
    /// Optional trailing fields, namely evtLogCount events, discard progress and the next gain
    /// time, are read only when the buffer's flag is true. Otherwise mNextGetTreasureTime is 0 and
    /// the events list is empty.
    /// </summary>
    public GuildTreasureData(DataBuffer serverData,int evtLogCount = 0)
    {
        serverData.read(out mID);
        serverData.read(out mIndex);
        ulong year;
        int sec;
        serverData.read(out year);
        serverData.read(out sec);
        // The first ulong acts as a base that each later seconds value (end, discard, next gain)
        // is added to.
        mEndTime = (long)year + sec;
        serverData.read(out mSuonerDBID);
        serverData.read(out mRobCount);
        serverData.read(out mPickState);
        serverData.read(out mRobableResNum);
        serverData.readString(out mSuonerName);
        serverData.readString(out mGuildName);
        serverData.read(out mMemberCount);
        serverData.read(out mTotalFightPower);
        serverData.read(out mDiscardNum);
        int discardTime;
        serverData.read(out discardTime);
        mNextDiscardTime = (long)year + discardTime;
        bool isReadEvtTimeInfo;
        serverData.read(out isReadEvtTimeInfo);
        mEventList.Clear();
        if (isReadEvtTimeInfo)
        {
            for (int i = 0; i < evtLogCount; ++i)
            {
                mEventList.Add(new GuildTreasureEventData(serverData));
            }
            float curDiscardTime,maxDiscardTime;
            serverData.read(out curDiscardTime);
            serverData.read(out maxDiscardTime);
            // Gain is the truncated excess over the maximum: cur 5.5 and max 3 give 2, and any cur
            // at or below max gives 0.
            if (curDiscardTime > maxDiscardTime)
            {
                mCurGainNum = (int)(curDiscardTime-maxDiscardTime);
            }
            else
                mCurGainNum = 0;
            int getTime;
            serverData.read(out getTime);
            mNextGetTreasureTime = (long)year + getTime;
        }
        else
        {
            mNextGetTreasureTime = 0;
        }
        mRecord = DataCenter.mGuildTreasureConfig.GetRecord(mIndex);
    }
    /// <summary>
    /// True once the end time is reached or passed, compared against the server clock at each read.
    /// </summary>
    public bool mbComplete
    {
        get
        {
            return mEndTime <= CommonParam.NowServerTime();
        }
    }
    /// <summary>
    /// Reads the config record looked up by mIndex during construction.
    /// </summary>
    public int GetMaxMemberCount()
    {
        return (int) mRecord["MAX_MEMBERS"];
    }

    public bool IsFullStarffed()
    {
        return mMemberCount >= GetMaxMemberCount();
    }

    public int GetRobEstimateIncome()
    {
        if (CharacterGameData.Self.mRoleGuildData.mTreasureData == null)
        {
            return 0;
        }
        return GetRobEstimateIncome(CharacterGameData.Self.mRoleGuildData.mTreasureData.mMemberCount);
    }
    /// <summary>
    /// Splits the robbable amount evenly with integer division: 100 over 3 members gives 33, and a
    /// count of 0 or less returns the whole amount.
    /// </summary>
    public int GetRobEstimateIncome(int robMemberCount)
    {
        int income = robMemberCount > 0 ? mRobableResNum/robMemberCount: mRobableResNum;
        return income;
    }
}
