/*
 * Holds the list of players asking to be friends. The list is rebuilt from a server table or
 * shrunk one entry at a time, and after each change HaveApplyChar is reset to whether any entries
 * remain.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 申请加玩家为好友的名单
/// </summary>
public class FriendApplierData : object
{
	//申请人名单
	public List<PlayerBasicInfo> mApplierList = new List<PlayerBasicInfo>();

	//是否有人申请
	public bool HaveApplyChar = false;

	public FriendApplierData()
	{
	}

	/// <summary>
	/// 按服务器数据更新申请人名单
	/// </summary>
	public void UpdateList(DataTable.NiceTable serverDataTable)
	{
		// Cleared first, so a null table leaves an empty list and the flag false.
		mApplierList.Clear();
		if (serverDataTable != null)
		{
			foreach (KeyValuePair<int, DataTable.DataRecord> kvp in serverDataTable.GetAllRecord())
			{
				DataTable.DataRecord record = kvp.Value;
				if (record == null)
					continue;

				PlayerBasicInfo info = new PlayerBasicInfo();
				info.mID = (ulong)(record.get("ID"));
				info.mLevel = record.getInt("LEVEL");
				info.mName = record.getString("NAME");
				// Any nonzero ONLINE value counts as online.
				info.mOnLine = Convert.ToBoolean(record.getInt("ONLINE"));
				info.mProfession = (CHAR_PROFESSION)record.getInt("OCCUPATION");
				info.mGender = (CHAR_GENDER)record.getInt("GENDER");
				info.mHead = record.getInt("HEAD");
				mApplierList.Add(info);
			}
		}
		HaveApplyChar = mApplierList.Count > 0;
	}

	/// <summary>
	/// 删除一个申请人
	/// </summary>
	public void DeleteOneApplyer(ulong playerID)
	{
		// Removes every entry with that ID; an unknown ID changes nothing.
		mApplierList.RemoveAll((x) => { return x.mID == playerID; });
		HaveApplyChar = mApplierList.Count > 0;
	}
}
