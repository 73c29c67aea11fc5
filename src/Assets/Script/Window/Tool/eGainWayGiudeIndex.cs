// refine costs from eCultivateRefineStart (1..9), gems from eCultivateGemStart;
// RoleSkillWindow uses 10 and 11 for its two skill costs
public enum eGainWayGiudeIndex
{
	eCultivateStrengthen,
	eCultivateRefineStart,
	eCultivateGemStart = 12,
	eCultivateEnchantment = 20,
	ePetEquip1,
	ePetFood = 30,
	ePetSkillBook
}
