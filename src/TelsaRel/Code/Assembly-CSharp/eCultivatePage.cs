public enum eCultivatePage
{
	eStrengthen,
	eRefine,
	eGem,
	eJewelryStengthen,
	eEnchantment,
	eAwake,
	eClose
}
