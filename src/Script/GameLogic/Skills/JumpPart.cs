/// <summary>
/// 跳跃部件: 释放者跳起自身的跳跃高度, 同时沿朝向移动 MOVE_LENGTH, 在部件的攻击时间内完成
/// </summary>
public class JumpPart : SkillPart
{
    public override bool NeedSyncPosition()
    {
        return true;
    }

    public override bool _AttackStage()
    {
        bool ret = base._AttackStage();
        ActiveObject owner = GetActive();
        // Duration is the attack time divided by the speed scale: 0.6 at scale 2 gives 0.3. A
        // duration at or below 0.001 skips the jump.
        float useTime = (float)mConfig["ATTACK_TIME"] / GetSpeedScale();
        if (!GetFinished() && owner != null && useTime > 0.001f)
        {
            // The sign follows facing, so an x of 0 or less jumps left.
            float offX = (owner.GetDirection().x > 0f ? 1f : -1f) * (float)mConfig["MOVE_LENGTH"];
            owner.mMoveComponent.StartJump(owner, owner.mJumpHeight, offX, useTime, true);
        }
        return ret;
    }
}
