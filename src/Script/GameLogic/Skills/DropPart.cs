/// <summary>
/// 下落部件: 释放者从空中落到下方的地面
/// </summary>
public class DropPart : SkillPart
{
    public override bool NeedSyncPosition()
    {
        return true;
    }

    public override bool _AttackStage()
    {
        bool ret = base._AttackStage();
        ActiveObject owner = GetActive();
        if (owner != null)
        {
            // Runs after the base attack stage. The owner falls at its jump drop speed toward
            // mWalkGround, and nothing falls when GetActive returns null.
            owner.SetDrop(owner.mJumpDropSpeed, owner.mWalkGround);
        }
        return ret;
    }
}
