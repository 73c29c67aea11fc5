/// <summary>
/// 吞噬技能
/// </summary>
public class DevourSkill : CombinationSkill
{
}
