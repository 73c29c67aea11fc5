/// <summary>
/// 剑舞的最后一段
/// </summary>
public class JianWuLastPart : SkillPart
{
}
