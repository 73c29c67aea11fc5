/// <summary>
/// Daily mission tags, numbered by declaration order: eCommon is 0 and eGuild is 1.
/// </summary>
public enum eDailyMissionsTag
{
	eCommon,
	eGuild
}
