public enum eGuildFunction
{
	eShop,
	eSkill,
	ePrivateDonate,
	eFrangmentDonate,
	eMemberLevel,
	eTreasure,
	eStage,
	eBattle,
	eFestivalCake
}
