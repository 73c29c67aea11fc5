/// <summary>
/// 只作用于释放者自己的技能
/// </summary>
public class SelfTargetOnlySkill : CombinationSkill
{
    public override bool IsSelfTargetOnly()
    {
        // Always true, for every cast of this skill.
        return true;
    }
}
