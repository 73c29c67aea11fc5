/// <summary>
/// Nine consecutive values from 6200 (eShop) to 6208 (eFestivalCake).
/// </summary>
public enum eGuildFunction
{
	eShop = 6200,
	eSkill,
	ePrivateDonate,
	eFrangmentDonate,
	eMemberLevel,
	eTreasure,
	eStage,
	eBattle,
	eFestivalCake
}
