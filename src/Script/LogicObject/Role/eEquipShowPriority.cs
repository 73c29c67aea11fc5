/// <summary>
/// Three values numbered 0 to 2, starting with eEmpty.
/// </summary>
public enum eEquipShowPriority
{
	eEmpty,
	eEquipJewelry,
	eFashion
}
