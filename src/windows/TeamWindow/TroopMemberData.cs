/*
 * Holds one member or applicant, read from a server record. It is marked leader when its ID
 * matches the given leader ID, and marked friend from the player's friend data. When the role is
 * in the current scene, the live role object supplies the fashion head.
 */
using DataTable;

/// <summary>
/// 队伍成员(或申请人)的数据
/// </summary>
public class TroopMemberData
{
	public int mDBID;
	public string mName = string.Empty;
	public int mLevel;
	public CHAR_PROFESSION mProfession;
	public CHAR_GENDER mGender;
	public int mFightingNum;
	public int mFashionHeadIndex;
	public bool mbIsleader = false;
	public bool mbOnLine = true;
	public bool mbIsFriend = false;

	public TroopMemberData()
	{
	}

	/// <summary>
	/// 按服务器下发的一条成员记录设置
	/// </summary>
	public void SetData(DataRecord record, int leaderID)
	{
		mDBID = record.getInt("ID");
		mName = record.getString("NAME");
		mLevel = record.getInt("LEVEL");
		mProfession = (CHAR_PROFESSION)record.getInt("OCCUPATION");
		mGender = UICommon.GetGenderTypeByPrfession(mProfession);
		mFightingNum = record.getInt("FIGHT_POWER");
		mFashionHeadIndex = record.getInt("HEAD");
		mbOnLine = record.getInt("ONLINE") != 0;
		// Only the record whose ID equals leaderID gets the leader flag, so a leaderID of 0 marks
		// a record with ID 0.
		mbIsleader = mDBID == leaderID;
		mbIsFriend = CharacterGameData.Self.mFriendData.IsFriend((ulong)mDBID);
	}

	/// <summary>
	/// 同场景里的角色对象 不在同一场景时为null
	/// </summary>
	public RoleObject GetRoleObj()
	{
		return ObjectManager.Self.FindObjectByDBID(mDBID) as RoleObject;
	}

	/// <summary>
	/// 正在使用的时装头像 同场景时以角色身上的为准
	/// </summary>
	public int GetUsingFashionHeadIndex()
	{
		// Prefers the head on the live role; otherwise it uses the value from the last SetData, or
		// one set directly.
		RoleObject role = GetRoleObj();
		if (role != null)
			return role.GetUsingFashionHeadIndex();
		return mFashionHeadIndex;
	}
}
