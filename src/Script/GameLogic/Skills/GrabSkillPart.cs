/// <summary>
/// 抓取部件
/// </summary>
public class GrabSkillPart : SkillPart
{
}
