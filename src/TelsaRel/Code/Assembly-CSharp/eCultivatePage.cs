/// <summary>
/// Seven values 1 to 7, with eClose last at 7.
/// </summary>
public enum eCultivatePage
{
	eStrengthen = 1,
	eRefine,
	eGem,
	eJewelryStengthen,
	eEnchantment,
	eAwake,
	eClose
}
