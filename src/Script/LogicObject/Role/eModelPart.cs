/// <summary>
/// Seven values 0 to 6. eTotal, the last one, equals the count of the six before it.
/// </summary>
public enum eModelPart
{
	eMain,
	eHair,
	eWeapon,
	eFace,
	eTrousers,
	eBody,
	eTotal
}
