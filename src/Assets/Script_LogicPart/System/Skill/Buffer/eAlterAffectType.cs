/// <summary>
/// Damage stages at which buffs act: FightDamage passes eAfterAnti to shields and the others to
/// alters.
/// </summary>
public enum eAlterAffectType
{
	eBeforeHit,
	eInAttackValue,
	eAfterAttackValue,
	eAfterShield,
	eAfterAnti
}
