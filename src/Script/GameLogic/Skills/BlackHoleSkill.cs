/// <summary>
/// 黑洞技能
/// </summary>
public class BlackHoleSkill : CombinationSkill
{
}
