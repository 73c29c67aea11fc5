/// <summary>
/// One damage entry with database id, name, level, occupation, HP and a self flag.
/// </summary>
public struct DamageInfo
{
	public int mDBID;

	public string mName;

	public int mLevel;

	public int mOccupation;

	public int mHP;

	public bool mbSelf;
}
