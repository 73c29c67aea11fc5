using UnityEngine;

/// <summary>
/// 匀加速移动的位置: 从起点静止出发, 加速到终点 (滑步带起的目标)
/// </summary>
public class AddSpeedJumpOperate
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
        float rate = mNowTime / mUseTime;
        pos = mFrom + (mTo - mFrom) * (rate * rate);
        return false;
    }
}
