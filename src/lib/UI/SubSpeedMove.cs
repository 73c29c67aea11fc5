/*
 * Moves a point in a straight line from start to target. A 0-to-1 rate from SubSpeedValue places
 * the point along that segment.
 */
using UnityEngine;

/// <summary>
/// 减速移动到目标: 以加速度大小 mSubSpeed 匀减速, 到达目标时速度为0
/// </summary>
public class SubSpeedMove
{
    private Vector3 mFrom = Vector3.zero;
    private Vector3 mTo = Vector3.zero;
    private SubSpeedValue mRate = new SubSpeedValue();

    public void SetPos(Vector3 from, Vector3 to, float subSpeed)
    {
        mFrom = from;
        mTo = to;
        float distance = Vector3.Distance(from, to);
        // Passes sqrt(2d/a), the time that uniform deceleration a needs to cover distance d, so 8
        // units at 4 gives 2 s; a rate of 0.0001 or less gives 0.
        mRate.Start(0, 1, subSpeed > 0.0001f ? Mathf.Sqrt(2.0f * distance / subSpeed) : 0);
    }

    // 返回是否已到达
    public bool Update(float secondTime, out Vector3 pos)
    {
        float rate;
        bool bFinish = mRate.Update(secondTime, out rate);
        pos = mFrom + (mTo - mFrom) * rate;
        return bFinish;
    }
}
