using UnityEngine;

/// <summary>
/// 匀减速变化的数值: 从起点以初速度出发, 到终点时速度减为零 (如子弹上升到最高点)
/// </summary>
public class SubSpeedValue : ValueOperate
{
    private float mFrom;
    private float mTo;
    private float mUseTime;
    private float mNowTime;

    public override void Start(float from, float to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mUseTime = useTime;
        mNowTime = 0f;
    }

    /// <summary>
    /// speed 为初速度
    /// </summary>
    public override void StartBySpeed(float from, float to, float speed)
    {
        Start(from, to, speed > 0.001f ? 2f * Mathf.Abs(to - from) / speed : 0f);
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
        float leftRate = 1f - mNowTime / mUseTime;
        value = mFrom + (mTo - mFrom) * (1f - leftRate * leftRate);
        return false;
    }
}
