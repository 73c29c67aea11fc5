/// <summary>
/// 吞噬的辅助技能
/// </summary>
public class DevourAidsSkill : CombinationSkill
{
}
