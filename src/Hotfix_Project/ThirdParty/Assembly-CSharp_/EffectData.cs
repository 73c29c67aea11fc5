/// <summary>
/// Pairs an effect id with a float scale; by default both are zero.
/// </summary>
public struct EffectData
{
	public int effectId;

	public float effectScale;
}
