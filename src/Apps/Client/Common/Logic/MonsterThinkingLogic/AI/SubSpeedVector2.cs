using UnityEngine;

/// <summary>
/// 匀减速移动的位置: 从起点出发, 到终点时速度减为零 (被击退)
/// </summary>
public class SubSpeedVector2
{
    private Vector2 mFrom;
    private Vector2 mTo;
    private float mUseTime;
    private float mNowTime;

    public void Start(Vector2 from, Vector2 to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mUseTime = useTime;
        mNowTime = 0f;
    }

    public bool Update(float secondTime, out Vector2 pos)
    {
        mNowTime += secondTime;
        if (mNowTime >= mUseTime)
        {
            pos = mTo;
            return true;
        }
        float leftRate = 1f - mNowTime / mUseTime;
        pos = mFrom + (mTo - mFrom) * (1f - leftRate * leftRate);
        return false;
    }
}
