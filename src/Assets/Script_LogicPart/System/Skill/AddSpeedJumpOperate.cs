/*
 * Interpolates a 2D position from start to end with a 0-to-1 rate from mRate; a DropValue rate
 * gives accelerating motion, and subclasses swap mRate for other curves.
 */
using UnityEngine;

/// <summary>
/// 匀加速移动的位置: 从起点静止出发, 加速到终点 (滑步带起的目标)
/// </summary>
public class AddSpeedJumpOperate
{
    private Vector2 mFrom;
    private Vector2 mTo;
    protected ValueOperate mRate = new DropValue();

    public void Start(Vector2 from, Vector2 to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mRate.Start(0f, 1f, useTime);
    }

    public bool Update(float secondTime, out Vector2 pos)
    {
        float rate;
        bool bFinish = mRate.Update(secondTime, out rate);
        pos = bFinish ? mTo : mFrom + (mTo - mFrom) * rate;
        return bFinish;
    }
}
