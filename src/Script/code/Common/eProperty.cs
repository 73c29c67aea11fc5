/// <summary>
/// Five values 0 to 4, with eNone at zero.
/// </summary>
public enum eProperty
{
	eNone,
	eIce,
	eFire,
	eLight,
	eDark
}
