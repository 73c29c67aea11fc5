/// <summary>
/// 无目标的下落: 以速度一直减小, 由外部判断落地
/// </summary>
public class FreeDropValue : ValueOperate
{
    private float mFrom = 0;
    private float mSpeed = 0;
    private float mNowTime = 0;

    public override void Start(float from, float to, float useTime)
    {
        // The target only sets the speed: going from 10 to 4 in 2 seconds gives 3 per second,
        // which reaches 4 at 2 s and -2 at 4 s.
        StartBySpeed(from, to, useTime > 0.0001f ? UnityEngine.Mathf.Abs(from - to) / useTime : 0);
    }

    public override void StartBySpeed(float from, float to, float speed)
    {
        mFrom = from;
        // The sign of the speed is dropped, so the value always falls.
        mSpeed = UnityEngine.Mathf.Abs(speed);
        mNowTime = 0;
    }

    public override bool Update(float secondTime, out float value)
    {
        mNowTime += secondTime;
        value = mFrom - mSpeed * mNowTime;
        return false;
    }

    public override bool IsFinish()
    {
        return false;
    }
}
