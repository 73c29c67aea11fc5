/// <summary>
/// 随机全部技能
/// </summary>
public class RandAllSkill : BaseSkill
{
}
