/// <summary>
/// 吞噬技能的部件
/// </summary>
public class DevourSkillPart : SkillPart
{
}
