/// <summary>
/// 弹劾会长的一张投票: 投票成员的ID, 是否同意
/// </summary>
public struct GuildImpeachStruct
{
	/// <summary>
	/// As a struct, a vote is copied on assignment, so changing a copy leaves the stored vote
	/// unchanged.
	/// </summary>
	public int mID;
	public bool mbIsAgree;
}
