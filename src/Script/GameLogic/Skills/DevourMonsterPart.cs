/// <summary>
/// 吞噬怪物的部件
/// </summary>
public class DevourMonsterPart : SkillPart
{
}
