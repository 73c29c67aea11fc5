/*
 * Moves a value from a start to an end over a set time, its change growing with the square of
 * elapsed time so it starts still and speeds up; each Update adds the frame time and returns the
 * value and whether the end is reached.
 */
using UnityEngine;

/// <summary>
/// 下落的数值: 从起点静止开始匀加速到终点
/// </summary>
public class DropValue : ValueOperate
{
    protected float mFrom;
    protected float mTo;
    protected float mUseTime;
    protected float mNowTime;

    public override void Start(float from, float to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mUseTime = useTime;
        mNowTime = 0f;
    }

    /// <summary>
    /// speed 为下落的加速度
    /// </summary>
    public override void StartBySpeed(float from, float to, float speed)
    {
        // Time comes from distance = accel·t²/2, e.g. 0 to 8 at speed 4 gives sqrt(2·8/4) = 2 s;
        // an acceleration of 0.001 or less gives zero time, so the first Update returns the end
        // value.
        Start(from, to, speed > 0.001f ? Mathf.Sqrt(2f * Mathf.Abs(to - from) / speed) : 0f);
    }

    public float GetUseTime()
    {
        return mUseTime;
    }

    public override bool IsFinish()
    {
        return mNowTime >= mUseTime;
    }

    public override bool Update(float secondTime, out float value)
    {
        mNowTime += secondTime;
        if (mNowTime >= mUseTime)
        {
            value = mTo;
            return true;
        }
        value = mFrom + (mTo - mFrom) * GetRate(mNowTime / mUseTime);
        return false;
    }

    /// <summary>
    /// 用去的时间比例对应的变化比例: 匀加速
    /// </summary>
    protected virtual float GetRate(float timeRate)
    {
        return timeRate * timeRate;
    }
}
