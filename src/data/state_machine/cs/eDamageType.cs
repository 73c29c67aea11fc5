/// <summary>
/// Shapes of a skill's damage area, plus a bullet hit, numbered from 0.
/// </summary>
public enum eDamageType
{
	eDamageRect,
	eDamageCircle,
	eDamageSector,
	eBulletHit
}
