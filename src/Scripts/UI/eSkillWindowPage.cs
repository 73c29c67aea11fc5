/// <summary>
/// Two values: eUpgrate is 0 and eEvolve is 1.
/// </summary>
public enum eSkillWindowPage
{
	eUpgrate,
	eEvolve
}
