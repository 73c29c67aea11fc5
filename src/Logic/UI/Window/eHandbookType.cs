/// <summary>
/// Handbook categories numbered from 0, pet first, then weapon, defense and jewelry groups.
/// </summary>
public enum eHandbookType
{
	ePet,
	eFifteenWeapon,
	eFifteenDefense,
	eSeventeenWeapon,
	eSeventeenDefense,
	eTwentyWeapon,
	eTwentyDefense,
	eTwentyTwoWeapon,
	eTwentyTwoDefense,
	eTwentyJewelry,
	eTwentyTwoJewelry
}
