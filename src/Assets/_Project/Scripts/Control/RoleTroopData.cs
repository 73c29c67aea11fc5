/*
 * Tracks the character's team: the team ID, leader and following flags, the current team's data,
 * the joinable team list and the team type being matched. SetTroopData copies a team reply and
 * derives mTeamID and leader status from the character's DBID; LevelTroop resets all of these
 * locally. Match state lives only in mMatchIndex, which StartMatch sets before sending its request
 * and StopMatch zeroes, notifying the server only when asked.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 主角的组队数据
/// </summary>
public class RoleTroopData
{
    public int mTeamID = 0;                                         // 所在队伍 0 没有队伍
    public bool mbIsLeader = false;                                 // 是否队长
    public bool mbIsFollowing = false;                              // 是否在跟随队长
    public float mLastTrumpetYellTime = -1000.0f;                   // 上次喊话招募的时间
    public TroopData mTroopData = new TroopData();                  // 所在队伍
    public List<TroopData> mAllTroopList = new List<TroopData>();   // 可加入的队伍列表

    /// <summary>
    /// Holds a TeamConfig INDEX, which GetMatchRecord looks up.
    /// </summary>
    int mMatchIndex = 0;                                            // 正在匹配的队伍类型 0 没有匹配

    public RoleTroopData()
    {
    }

    public bool HaveTroop()
    {
        return mTeamID > 0;
    }

    public bool IsTroopMember(int dbID)
    {
        // False whenever mTeamID is 0, whatever mTroopData still holds.
        return HaveTroop() && mTroopData.IsTroopMember(dbID);
    }

    /// <summary>
    /// 所在队伍的数据 (CS_TeamInfo 的回复)
    /// </summary>
    public void SetTroopData(Logic.tEvent respEvent)
    {
        mTroopData.SetData(respEvent);
        mTeamID = mTroopData.mTeamID;
        // Leader status is true when the team's leader ID equals the character's DBID, so
        // CharacterGameData.Self must already be set.
        mbIsLeader = mTroopData.mLeaderID == CharacterGameData.Self.mRoleBaseData.mDBID;
    }

    /// <summary>
    /// 队伍列表 (CS_TeamList 的回复 表 TEAM_LIST)
    /// </summary>
    public void SetTroopListData(Logic.tEvent respEvent)
    {
        // Cleared before reading, so a reply without TEAM_LIST leaves the list empty.
        mAllTroopList.Clear();
        NiceTable table = respEvent.getTable("TEAM_LIST");
        if (table == null)
            return;

        foreach (DataRecord record in table.GetAllRecord().Values)
        {
            TroopData data = new TroopData();
            data.SetData(record);
            mAllTroopList.Add(data);
        }
    }

    /// <summary>
    /// 向服务器请求队伍列表 回复后执行 action
    /// </summary>
    public void UpdataTeamList(System.Action action)
    {
        CS_TeamList evt = Net.StartEvent("CS_TeamList") as CS_TeamList;
        evt.mRespAction = action;
        evt.Start();
    }

    /// <summary>
    /// 离开队伍
    /// </summary>
    public void LevelTroop()
    {
        mTeamID = 0;
        mbIsLeader = false;
        mbIsFollowing = false;
        // A new object is assigned instead of clearing the old one, so references held elsewhere
        // to the old team data stay as they were.
        mTroopData = new TroopData();
    }

    public bool IsMatching()
    {
        return mMatchIndex > 0;
    }

    /// <summary>
    /// 正在匹配的队伍类型配置
    /// </summary>
    public DataRecord GetMatchRecord()
    {
        return DataCenter.mTeamConfig.GetRecord(mMatchIndex);
    }

    /// <summary>
    /// 开始自动匹配 teamIndex: TeamConfig 的 INDEX
    /// </summary>
    public void StartMatch(int teamIndex)
    {
        // Set before the request is sent, so IsMatching is true at once.
        mMatchIndex = teamIndex;
        Logic.tEvent evt = Net.StartEvent("CS_StartTeamMatch");
        evt.set("TEAM_TYPE", teamIndex);
        evt.Start();
    }

    /// <summary>
    /// 停止匹配 bNotifyServer 为真时通知服务器
    /// </summary>
    public void StopMatch(bool bNotifyServer)
    {
        // Cleared locally even when the server is not notified.
        mMatchIndex = 0;
        if (bNotifyServer)
        {
            Logic.tEvent evt = Net.StartEvent("CS_StopTeamMatch");
            evt.Start();
        }
    }
}
