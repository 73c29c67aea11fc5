/// <summary>
/// Strengthen entry kinds from eEquip to eTalent, numbered from 0 in order.
/// </summary>
public enum eStrongType
{
	eEquip,
	eEquipStrengthen,
	eEquipRefine,
	eEquipGem,
	eEquipEnchantment,
	eJewelry,
	eJewelryStrengthen,
	eFashion,
	eFuWen,
	eSKillUpgrate,
	eSkillEvolve,
	ePet,
	eTalent
}
