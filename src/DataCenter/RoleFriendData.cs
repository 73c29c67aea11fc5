/*
 * Keeps the player's friend list as PlayerBasicInfo entries. UpdateDataFromServer rebuilds it from
 * the event's FRIEND_LIST table and assigns it through FriendDataSet, whose setter passes the new
 * list to UICommon.SortPlayerList. WriteBack replaces the contents in place without going through
 * the setter. IsFriend looks players up by ID, and IsTroop asks the troop data instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendData : object
{
	private List<PlayerBasicInfo> mFriendDataSet = new List<PlayerBasicInfo>();

	/// <summary>
	/// 构造函数
	/// </summary>
	public FriendData()
	{
	}

	/// <summary>
	/// 更新玩家好友数据
	/// </summary>
	/// <param name="evt"></param>
	public void UpdateDataFromServer(Logic.tEvent evt)
	{
		//解析好友数据
		DataTable.NiceTable serverDataTable = evt.getTable("FRIEND_LIST");
		// Rows are collected in a separate list and assigned once at the end. If the table is
		// missing, the friend list becomes empty.
		List<PlayerBasicInfo> tempDataList = new List<PlayerBasicInfo>();
		if (serverDataTable != null)
		{
			//遍历数据
			Dictionary<int, DataTable.DataRecord> recordList = serverDataTable.GetAllRecord();
			foreach (KeyValuePair<int, DataTable.DataRecord> kvp in recordList)
			{
				DataTable.DataRecord record = kvp.Value;
				if (record != null)
				{
					//根据服务器数据初始化本地数据
					PlayerBasicInfo info = new PlayerBasicInfo();
					info.mID = (ulong)(record.get("ID"));
                    info.mLevel = record.getInt("LEVEL");
                    info.mName = record.getString("NAME");
					// A nonzero ONLINE value gives true, and 0 gives false.
					info.mOnLine = Convert.ToBoolean(record.getInt("ONLINE"));
                    info.mProfession = (CHAR_PROFESSION)record.getInt("OCCUPATION");
                    info.mGender = (CHAR_GENDER)record.getInt("GENDER");
                    info.mHead = record.getInt("HEAD");
                    info.mTeamID = record.getInt("TEAM_ID");

					//添加到列表
					tempDataList.Add(info);
				}
			}
		}
		//更新数据
		FriendDataSet = tempDataList;
	}

	/// <summary>
	/// 获取或者设置玩家好友数据
	/// </summary>
	/// <returns></returns>
	public List<PlayerBasicInfo> FriendDataSet
	{
		get
		{
			// The setter accepts null, so the getter recreates an empty list rather than return
			// null to callers such as IsFriend and WriteBack.
			if (mFriendDataSet == null)
			{
				mFriendDataSet = new List<PlayerBasicInfo>();
			}

			return mFriendDataSet;
		}

		set
		{
			// The list passed in is stored as the friend list itself and is then handed to the
			// sort.
			mFriendDataSet = value;
			//排序
            UICommon.SortPlayerList(mFriendDataSet);
		}
	}
    
	/// <summary>
	/// 是否是玩家好友
	/// </summary>
	/// <param name="playerID">玩家ID</param>
	public bool IsFriend(ulong playerID)
	{
		//默认不是好友
		bool isFriend = false;

		//查询
		if (FriendDataSet != null && FriendDataSet.Count > 0)
		{
			//发现玩家
			isFriend = FriendDataSet.Exists((x) => { return (x.mID == playerID); });
		}
		return isFriend;
	}

	/// <summary>
	/// 是否是队伍成员
	/// </summary>
	/// <param name="playerID">玩家id</param>
	public bool IsTroop(ulong playerID)
	{
        // The troop lookup takes an int id, so the ulong player ID is cast before the call.
        return CharacterGameData.Self.mRoleTroopData.IsTroopMember((int)playerID);
	}

	/// <summary>
	/// 回写玩家好友数据
	/// </summary>
	/// <param name="friendList"></param>
	public void WriteBack(List<PlayerBasicInfo> friendList)
	{
		//数据合理性判断
		if (friendList == null || friendList.Count <= 0)
		{
			// A null or empty input leaves the current friends untouched rather than clearing
			// them.
			return;
		}

		//获得好友列表
		FriendDataSet.Clear();
		foreach (PlayerBasicInfo info in friendList)
		{
			// Entries are added directly to the stored list, so the setter's sort does not run
			// here.
			FriendDataSet.Add(info);
		}
	}
}
