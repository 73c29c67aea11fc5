/// <summary>
/// 潜伏技能
/// </summary>
public class LurkerSkill : BaseSkill
{
}
