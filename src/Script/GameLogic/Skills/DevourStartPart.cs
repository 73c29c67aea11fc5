/// <summary>
/// 吞噬开始的部件
/// </summary>
public class DevourStartPart : SkillPart
{
}
