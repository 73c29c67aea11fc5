/// <summary>
/// 移动部件: 部件开始时释放者沿朝向移动 MOVE_LENGTH, 在部件的攻击时间内走完, 结束时同步位置
/// </summary>
public class MovePart : SkillPart
{
    public override bool NeedSyncPosition()
    {
        return true;
    }

    /// <summary>
    /// 是否向右移动
    /// </summary>
    protected virtual bool MoveRight()
    {
        // An x of exactly 0 moves left.
        return GetActive().GetDirection().x > 0f;
    }

    public override bool _AttackStage()
    {
        bool ret = base._AttackStage();
        ActiveObject owner = GetActive();
        float moveLength = (float)mConfig["MOVE_LENGTH"];
        if (!GetFinished() && owner != null && moveLength > 0.001f)
        {
            // Time is scaled like the animation, and speed covers MOVE_LENGTH within it. Length
            // 300 with time 0.5 and scale 1 gives 600.
            float useTime = (float)mConfig["ATTACK_TIME"] / GetSpeedScale();
            // A near-zero time passes speed 0 instead of dividing by it.
            float speed = useTime > 0.001f ? moveLength / useTime : 0f;
            owner.mMoveComponent.StartSceneMove(owner, moveLength, MoveRight(), false, speed);
        }
        return ret;
    }
}
