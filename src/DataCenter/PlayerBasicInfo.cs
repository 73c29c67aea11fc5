/// <summary>
/// 其他玩家的基本信息 (好友 最近联系人 申请人等)
/// </summary>
public class PlayerBasicInfo : object
{
	/// <summary>
	/// Compared with the given ID when FriendApplierData removes an applicant.
	/// </summary>
	public ulong mID;
	public string mName = "";
	public int mLevel;
	public CHAR_PROFESSION mProfession;
	public CHAR_GENDER mGender;
	public int mHead;
	public int mTeamID;
	public bool mOnLine = false;

	public PlayerBasicInfo()
	{
	}
}
