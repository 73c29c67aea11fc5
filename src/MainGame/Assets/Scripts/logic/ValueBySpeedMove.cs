/// <summary>
/// 按(带方向的)速度一直变化, 不会自己结束
/// </summary>
public class ValueBySpeedMove : ValueOperate
{
    private float mFrom = 0;
    private float mSpeed = 0;
    private float mNowTime = 0;

    public override void Start(float from, float to, float useTime)
    {
        // The speed keeps its sign: going from 0 to 10 in 2 seconds gives 5 per second, so the
        // value is 10 at 2 s and 15 at 3 s. A useTime near zero gives a speed of 0.
        StartBySpeed(from, to, useTime > 0.0001f ? (to - from) / useTime : 0);
    }

    public override void StartBySpeed(float from, float to, float speed)
    {
        mFrom = from;
        mSpeed = speed;
        mNowTime = 0;
    }

    public override bool Update(float secondTime, out float value)
    {
        mNowTime += secondTime;
        value = mFrom + mSpeed * mNowTime;
        return false;
    }

    public override bool IsFinish()
    {
        return false;
    }
}
