/// <summary>
/// 随机攻击技能
/// </summary>
public class RandAttackSkill : BaseSkill
{
}
