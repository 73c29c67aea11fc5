/// <summary>
/// Three private ints for group index, group quality and activated count.
/// </summary>
internal struct EquipActivatedGroupInfo
{
	private int mGroupIndex;

	private int mGroupQuality;

	private int mActivatedNum;
}
