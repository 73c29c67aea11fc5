/*
 * Time-driven arc. Start sets the duration and endpoints, and each Update adds elapsed seconds and
 * returns the straight-line point lifted by height times sin(pi times rate). The lift peaks at
 * half time.
 */
using UnityEngine;

/// <summary>
/// 正弦曲线的移动: 在总时间内从起点移到终点, 途中按半个正弦波向上拱起 height
/// </summary>
public class SinCurveWave
{
    private float mTotalTime;
    private float mNowTime;
    private Vector2 mFrom;
    private Vector2 mTo;
    private float mHeight;

    public void Start(float totalTime, Vector2 from, Vector2 to, float height)
    {
        mTotalTime = totalTime;
        mNowTime = 0f;
        mFrom = from;
        mTo = to;
        mHeight = height;
    }

    /// <summary>
    /// 返回 true 时已到终点
    /// </summary>
    public bool Update(float secondTime, out Vector2 pos)
    {
        mNowTime += secondTime;
        // Reaching or passing total time snaps to mTo and reports done, so a zero total ends on
        // the first Update. At rate 0.5 the full height is added.
        if (mNowTime >= mTotalTime)
        {
            pos = mTo;
            return true;
        }
        float rate = mNowTime / mTotalTime;
        pos = mFrom + (mTo - mFrom) * rate;
        pos.y += mHeight * Mathf.Sin(rate * Mathf.PI);
        return false;
    }
}
