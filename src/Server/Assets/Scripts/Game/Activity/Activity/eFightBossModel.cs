/// <summary>
/// Two values: eCommon is 0 and eHero is 1.
/// </summary>
public enum eFightBossModel
{
	eCommon,
	eHero
}
