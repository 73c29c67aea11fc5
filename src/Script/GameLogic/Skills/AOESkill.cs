/// <summary>
/// 范围技能
/// </summary>
public class AOESkill : BaseSkill
{
}
