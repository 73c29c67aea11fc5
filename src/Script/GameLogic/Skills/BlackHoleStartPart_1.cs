/// <summary>
/// 黑洞开始的第一段
/// </summary>
public class BlackHoleStartPart_1 : SkillPart
{
}
