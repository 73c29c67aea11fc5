/*
 * Holds one team's data. It is filled either from a full server event with member and applicant
 * tables, or from a single team-list record that carries only the leader and the member count.
 * Members and applicants are lists of TroopMemberData, and the lookup helpers search the member
 * list by database ID. The leader is found through mLeaderID, so that ID must be set before the
 * member tables are read. Applicants are kept as one entry per ID.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 一支队伍的数据
/// </summary>
public class TroopData
{
	// 队伍最多人数
	public const int MAX_MEMBER_COUNT = 4;

	public int mTeamID;
	public int mTroopIndex;					// 队伍类型 TeamConfig 的 INDEX
	public int mMinLevel;
	public int mMaxLevel;
	public bool mbAutoAccept = false;
	public int mLeaderID;
	public string mLeaderName = string.Empty;
	public int mLeaderHead;
	public int mLeaderSceneID;
	public int mLeaderLine;
	public int mMemberCount;
	public int mOrder;						// 服务器给出的排序
	public List<TroopMemberData> mMemberList = new List<TroopMemberData>();
	public List<TroopMemberData> mApplyList = new List<TroopMemberData>();

	public TroopData()
	{
	}

	/// <summary>
	/// 按服务器数据设置 成员表 MEMBER_LIST 申请表 APPLY_LIST
	/// </summary>
	public void SetData(Logic.tEvent evt)
	{
		// Each (int) unboxing throws if the field is absent or is not an int.
		mTeamID = (int)evt.get("TEAM_ID");
		mTroopIndex = (int)evt.get("TEAM_TYPE");
		mMinLevel = (int)evt.get("LEVEL_MIN");
		mMaxLevel = (int)evt.get("LEVEL_MAX");
		mbAutoAccept = (int)evt.get("AUTO_APPLY") != 0;
		mLeaderID = (int)evt.get("LEADER_ID");
		mLeaderSceneID = (int)evt.get("LEADER_SCENE_ID");
		mLeaderLine = (int)evt.get("LEADER_LINE");

		// mLeaderID is already set here, so ReadMembers can mark the leader; a missing table gives
		// an empty list.
		mMemberList = ReadMembers(evt.getTable("MEMBER_LIST"));
		mApplyList = ReadMembers(evt.getTable("APPLY_LIST"));
		// In this form the count comes from the member table; the record form takes it from
		// MEMBER_COUNT instead.
		mMemberCount = mMemberList.Count;

		// If the leader is not among the members, the name and head keep their previous values.
		TroopMemberData leader = GetCaptainData();
		if (leader != null)
		{
			mLeaderName = leader.mName;
			mLeaderHead = leader.mFashionHeadIndex;
		}
	}

	/// <summary>
	/// 按队伍列表里的一条记录设置 (只有队长和人数)
	/// </summary>
	public void SetData(DataRecord record)
	{
		mTeamID = record.getInt("TEAM_ID");
		mTroopIndex = record.getInt("TEAM_TYPE");
		mMinLevel = record.getInt("LEVEL_MIN");
		mMaxLevel = record.getInt("LEVEL_MAX");
		mbAutoAccept = record.getInt("AUTO_APPLY") != 0;
		mLeaderID = record.getInt("LEADER_ID");
		mLeaderName = record.getString("LEADER_NAME");
		mLeaderHead = record.getInt("LEADER_HEAD");
		mMemberCount = record.getInt("MEMBER_COUNT");
		mOrder = record.getInt("ORDER");

		TroopMemberData leader = new TroopMemberData();
		leader.mDBID = mLeaderID;
		leader.mName = mLeaderName;
		leader.mLevel = record.getInt("LEADER_LEVEL");
		leader.mProfession = (CHAR_PROFESSION)record.getInt("LEADER_OCCUPATION");
		leader.mGender = UICommon.GetGenderTypeByPrfession(leader.mProfession);
		leader.mFashionHeadIndex = mLeaderHead;
		leader.mbIsleader = true;
		// The list is replaced by the leader alone, so mMemberCount can exceed mMemberList.Count:
		// MEMBER_COUNT 3 leaves one entry. The applicant list is left as it was.
		mMemberList.Clear();
		mMemberList.Add(leader);
	}

	List<TroopMemberData> ReadMembers(NiceTable table)
	{
		List<TroopMemberData> list = new List<TroopMemberData>();
		if (table == null)
			return list;

		foreach (DataRecord record in table.GetAllRecord().Values)
		{
			TroopMemberData member = new TroopMemberData();
			member.SetData(record, mLeaderID);
			list.Add(member);
		}
		return list;
	}

	/// <summary>
	/// 队伍还能加人
	/// </summary>
	public bool CanAddMember()
	{
		// With the limit of 4, counts from 0 to 3 allow one more member and a count of 4 does not.
		return mMemberCount < MAX_MEMBER_COUNT;
	}

	public TroopMemberData GetMemberData(int dbID)
	{
		// Returns the first member with this ID, or null.
		return mMemberList.Find((TroopMemberData x) => { return x.mDBID == dbID; });
	}

	/// <summary>
	/// 除了自己的队员
	/// </summary>
	public List<TroopMemberData> GetMemberDataExcludeMy()
	{
		int myID = CharacterGameData.Self.mRoleBaseData.mDBID;
		// Compares against the current player's database ID, so the player's own role data must
		// already be loaded.
		return mMemberList.FindAll((TroopMemberData x) => { return x.mDBID != myID; });
	}

	/// <summary>
	/// 队长的数据
	/// </summary>
	public TroopMemberData GetCaptainData()
	{
		return GetMemberData(mLeaderID);
	}

	public bool IsTroopMember(int dbID)
	{
		return GetMemberData(dbID) != null;
	}

	/// <summary>
	/// 新的申请人 同一个人只留最新的一条
	/// </summary>
	public void AddApplyList(TroopMemberData data)
	{
		// Removing first keeps one entry per ID, with the newest at the end of the list.
		RemoveApplyListByID(data.mDBID);
		mApplyList.Add(data);
	}

	public void RemoveApplyListByID(int dbID)
	{
		mApplyList.RemoveAll((TroopMemberData x) => { return x.mDBID == dbID; });
	}
}
