/// <summary>
/// 地狱火部件
/// </summary>
public class HellFireSkillPart : SkillPart
{
}
