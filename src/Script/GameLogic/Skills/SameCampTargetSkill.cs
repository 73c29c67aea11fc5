/// <summary>
/// 以同阵营的对象为目标的技能 (如治疗)
/// </summary>
public class SameCampTargetSkill : CombinationSkill
{
    public override bool CanBeTarget(BaseObject obj)
    {
        // With no owner nothing qualifies; otherwise only objects in the owner's camp do.
        return mOwner != null && mOwner.IsSameCamp(obj);
    }
}
