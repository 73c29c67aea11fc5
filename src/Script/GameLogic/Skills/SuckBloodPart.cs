/// <summary>
/// 吸血部件
/// </summary>
public class SuckBloodPart : SkillPart
{
}
