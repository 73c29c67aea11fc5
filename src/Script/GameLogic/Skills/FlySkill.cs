/// <summary>
/// 飞行技能
/// </summary>
public class FlySkill : BaseSkill
{
}
