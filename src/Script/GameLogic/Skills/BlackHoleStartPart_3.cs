/// <summary>
/// 黑洞开始的第三段
/// </summary>
public class BlackHoleStartPart_3 : SkillPart
{
}
