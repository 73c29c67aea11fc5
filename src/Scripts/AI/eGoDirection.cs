/// <summary>
/// Seven values 0 to 6, with eDummy at zero.
/// </summary>
public enum eGoDirection
{
	eDummy,
	eGoLeft,
	eGoRight,
	eLeftGoUp,
	eLeftGoDown,
	eRightGoUp,
	eRightGoDown
}
