using UnityEngine;

/// <summary>
/// 减速移动到目标: 以加速度大小 mSubSpeed 匀减速, 到达目标时速度为0
/// </summary>
public class SubSpeedMove
{
    private Vector3 mFrom = Vector3.zero;
    private Vector3 mTo = Vector3.zero;
    private float mUseTime = 0;
    private float mNowTime = 0;
    private bool mbFinish = true;

    public void SetPos(Vector3 from, Vector3 to, float subSpeed)
    {
        mFrom = from;
        mTo = to;
        float distance = Vector3.Distance(from, to);
        mUseTime = subSpeed > 0.0001f ? Mathf.Sqrt(2.0f * distance / subSpeed) : 0;
        mNowTime = 0;
        mbFinish = false;
    }

    // 返回是否已到达
    public bool Update(float secondTime, out Vector3 pos)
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
        pos = mFrom + (mTo - mFrom) * (1 - (1 - rate) * (1 - rate));
        return mbFinish;
    }
}
