/// <summary>
/// 吞噬部件
/// </summary>
public class DevourPart : SkillPart
{
}
