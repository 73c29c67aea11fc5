/// <summary>
/// Two attack hints passed to buffs; GROUND_ATTACK and FLY_ATTACK are aliases for eNormal and
/// eFloat.
/// </summary>
public enum eAttackHint
{
	eNormal,
	eFloat,
	GROUND_ATTACK = eNormal,
	FLY_ATTACK = eFloat
}
