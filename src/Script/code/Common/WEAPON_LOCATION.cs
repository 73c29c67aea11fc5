/// <summary>
/// Six values numbered 1 through 6, with none at zero.
/// </summary>
public enum WEAPON_LOCATION
{
	eJuJian = 1,
	eTaiDao,
	eZhanFu,
	eFaZhang,
	eMoZhang,
	eLianDao
}
