/// <summary>
/// 后退部件: 释放者面朝前方, 向后移动 MOVE_LENGTH
/// </summary>
public class MoveBackPart : MovePart
{
    protected override bool MoveRight()
    {
        return GetActive().GetDirection().x <= 0f;
    }
}
