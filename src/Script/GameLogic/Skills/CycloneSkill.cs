/// <summary>
/// 旋风技能
/// </summary>
public class CycloneSkill : CombinationSkill
{
}
