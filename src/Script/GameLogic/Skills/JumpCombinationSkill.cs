/// <summary>
/// 跳跃中的组合技能
/// </summary>
public class JumpCombinationSkill : CombinationSkill
{
}
