using UnityEngine;

/// <summary>
/// 起跳: 水平匀速, 竖直减速上升, 到最高点结束
/// </summary>
public class JumpVector2Operate
{
    private Vector2 mFrom = Vector2.zero;
    private Vector2 mTo = Vector2.zero;
    private float mUseTime = 0;
    private float mNowTime = 0;
    private bool mbFinish = true;

    public void Start(Vector2 from, Vector2 to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mUseTime = useTime;
        mNowTime = 0;
        mbFinish = false;
    }

    // speed 为起跳时的竖直速度, 减速到0时到达最高点
    public void StartBySpeed(Vector2 from, Vector2 to, float speed)
    {
        float useTime = speed > 0.0001f ? 2.0f * Mathf.Abs(to.y - from.y) / speed : 0;
        Start(from, to, useTime);
    }

    // 返回是否已到最高点
    public bool Update(float secondTime, out Vector2 pos)
    {
        if (!mbFinish)
        {
            mNowTime += secondTime;
            if (mNowTime >= mUseTime)
            {
                mNowTime = mUseTime;
                mbFinish = true;
            }
        }
        float rate = mUseTime > 0 ? mNowTime / mUseTime : 1;
        pos.x = mFrom.x + (mTo.x - mFrom.x) * rate;
        pos.y = mFrom.y + (mTo.y - mFrom.y) * (1 - (1 - rate) * (1 - rate));
        return mbFinish;
    }
}
