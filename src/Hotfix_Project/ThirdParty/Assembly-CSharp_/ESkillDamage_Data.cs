/// <summary>
/// Thirteen named slots, numbered from TYPE at zero to HIT_NUM at twelve.
/// </summary>
internal enum ESkillDamage_Data
{
	TYPE,
	SKILL,
	ATTACKER,
	X,
	Y,
	HIT_OBJECT,
	SKILL_CONFIG,
	W,
	Z,
	SKILLPART,
	HIT_DIR,
	HIT_FLY,
	HIT_NUM
}
