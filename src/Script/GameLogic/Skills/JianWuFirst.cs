/// <summary>
/// 剑舞的第一段
/// </summary>
public class JianWuFirst : SkillPart
{
}
