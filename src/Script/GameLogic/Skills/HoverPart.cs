/// <summary>
/// 悬停部件
/// </summary>
public class HoverPart : SkillPart
{
}
