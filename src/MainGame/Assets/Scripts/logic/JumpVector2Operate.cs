/*
 * Moves a 2D point between two positions using two separate rates that run from 0 to 1. The x rate
 * is a ValueAnimation, so x advances evenly, and y follows mYRate. Both rates start together over
 * the same time, and Update reports completion from the y rate alone.
 */
using UnityEngine;

/// <summary>
/// 起跳: 水平匀速, 竖直减速上升, 到最高点结束
/// </summary>
public class JumpVector2Operate
{
    private Vector2 mFrom = Vector2.zero;
    private Vector2 mTo = Vector2.zero;
    private ValueAnimation mXRate = new ValueAnimation();
    private SubSpeedValue mYRate = new SubSpeedValue();

    public void Start(Vector2 from, Vector2 to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mXRate.Start(0, 1, useTime);
        mYRate.Start(0, 1, useTime);
    }

    // speed 为起跳时的竖直速度, 减速到0时到达最高点
    public void StartBySpeed(Vector2 from, Vector2 to, float speed)
    {
        // This is the time for the speed to fall evenly to 0 while covering the height, since the
        // average speed is speed/2. For example, a rise of 4 at speed 8 takes 1 second.
        float useTime = speed > 0.0001f ? 2.0f * Mathf.Abs(to.y - from.y) / speed : 0;
        Start(from, to, useTime);
    }

    // 返回是否已到最高点
    public bool Update(float secondTime, out Vector2 pos)
    {
        float xRate, yRate;
        mXRate.Update(secondTime, out xRate);
        bool bFinish = mYRate.Update(secondTime, out yRate);
        pos.x = mFrom.x + (mTo.x - mFrom.x) * xRate;
        pos.y = mFrom.y + (mTo.y - mFrom.y) * yRate;
        return bFinish;
    }
}
