/// <summary>
/// 匀速数值变化
/// </summary>
public class ValueAnimation : ValueOperate
{
    private float mFrom = 0;
    private float mTo = 0;
    private float mUseTime = 0;
    private float mNowTime = 0;
    /// <summary>
    /// Starts true, so an Update before Start returns mTo, which is 0.
    /// </summary>
    private bool mbFinish = true;

    public override void Start(float from, float to, float useTime)
    {
        mFrom = from;
        mTo = to;
        mUseTime = useTime;
        mNowTime = 0;
        mbFinish = false;
    }

    // speed: 每秒变化量
    public override void StartBySpeed(float from, float to, float speed)
    {
        // Example: going from 2 to 8 at speed 3 takes 2 seconds. A speed at or below 0.0001 gives
        // a time of 0, so the first Update lands on the end value.
        Start(from, to, speed > 0.0001f ? UnityEngine.Mathf.Abs(to - from) / speed : 0);
    }

    public override bool Update(float secondTime, out float value)
    {
        if (!mbFinish)
        {
            mNowTime += secondTime;
            mbFinish = mNowTime >= mUseTime;
        }
        // From 0 to 10 over 2 seconds, 0.5 s in gives 2.5; a finished or zero-length animation
        // gives mTo.
        value = mbFinish || mUseTime <= 0 ? mTo : mFrom + (mTo - mFrom) * mNowTime / mUseTime;
        return mbFinish;
    }

    public override bool IsFinish()
    {
        return mbFinish;
    }

    // 立即停在终点
    public void Finish()
    {
        // The next Update then returns mTo, and IsFinish returns true.
        mbFinish = true;
    }
}
