/// <summary>
/// 龙卷技能
/// </summary>
public class TwisterSkill : BaseSkill
{
}
