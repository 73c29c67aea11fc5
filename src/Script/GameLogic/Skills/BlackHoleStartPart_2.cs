/// <summary>
/// 黑洞开始的第二段
/// </summary>
public class BlackHoleStartPart_2 : SkillPart
{
}
