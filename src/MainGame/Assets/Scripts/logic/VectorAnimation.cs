/*
 * Moves a 3D point from a start to a target at a fixed speed. Start turns the distance and the
 * speed into a duration, and each Update lerps by the elapsed time until that duration is used up,
 * then snaps to the target. NowValue reads the current point between calls.
 */
using UnityEngine;

/// <summary>
/// 位置按速度匀速移动到目标
/// </summary>
public class VectorAnimation
{
    private Vector3 mFrom = Vector3.zero;
    private Vector3 mTo = Vector3.zero;
    private Vector3 mNowValue = Vector3.zero;
    private float mUseTime = 0;
    private float mNowTime = 0;
    /// <summary>
    /// Starts true, so an Update before Start returns true.
    /// </summary>
    private bool mbFinish = true;

    public void Start(Vector3 from, Vector3 to, float speed)
    {
        mFrom = from;
        mTo = to;
        mNowValue = from;
        // From (0,0,0) to (3,4,0) at speed 10, the distance of 5 takes 0.5 s, giving (1.5,2,0)
        // after 0.25 s. A speed at or below 0.0001 gives a time of 0, so the first Update snaps to
        // the target.
        mUseTime = speed > 0.0001f ? Vector3.Distance(from, to) / speed : 0;
        mNowTime = 0;
        mbFinish = false;
    }

    // 返回是否已到达
    public bool Update(float secondTime)
    {
        if (mbFinish)
        {
            return true;
        }
        mNowTime += secondTime;
        if (mNowTime >= mUseTime)
        {
            mNowValue = mTo;
            mbFinish = true;
        }
        else
        {
            mNowValue = Vector3.Lerp(mFrom, mTo, mNowTime / mUseTime);
        }
        return mbFinish;
    }

    public Vector3 NowValue()
    {
        return mNowValue;
    }

    public bool IsFinish()
    {
        return mbFinish;
    }

    public void Finish()
    {
        // Only the flag is set, so NowValue stays where the last Update left it.
        mbFinish = true;
    }
}
