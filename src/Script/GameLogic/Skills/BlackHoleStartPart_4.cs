/// <summary>
/// 黑洞开始的第四段
/// </summary>
public class BlackHoleStartPart_4 : SkillPart
{
}
