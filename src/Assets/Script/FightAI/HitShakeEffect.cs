/*
 * Rocks an object's model about the z axis on a fading sine wave; _DoEvent registers the event as
 * the owner's shake event and starts the updates. Both ways of ending reset the rotation to the
 * owner's facing.
 */
using UnityEngine;

/// <summary>
/// 受击抖动: 对象的模型绕 z 轴来回转动 Magnitude 度, 速度 mRate (度/秒), Duration 秒后复原
/// </summary>
public class HitShakeEffect : Logic.CEvent
{
    public ActiveObject mOwner;
    public float mRate;
    public float Magnitude { get; set; }
    public float Duration { get; set; }

    private float mNowTime;

    public override bool _DoEvent()
    {
        if (mOwner == null || mOwner.mMainObject == null)
        {
            Finish();
            return false;
        }
        mOwner.mShakeEvent = this;
        mNowTime = 0f;
        StartUpdate();
        return true;
    }

    public override bool Update(float secondTime)
    {
        mNowTime += secondTime;
        // The shake also ends if the model is destroyed partway through.
        if (mNowTime >= Duration || mOwner.mMainObject == null)
        {
            Finish();
            return false;
        }
        float angle = Magnitude * Mathf.Sin(mRate * mNowTime * Mathf.Deg2Rad) * (1f - mNowTime / Duration);
        // A y rotation of 180 keeps a left-facing model mirrored while it rocks.
        mOwner.mMainObject.transform.rotation = Quaternion.Euler(0f, mOwner.mbRight ? 0f : 180f, angle);
        return true;
    }

    public override bool _OnFinish()
    {
        if (mOwner != null && mOwner.mMainObject != null)
        {
            mOwner.mMainObject.transform.rotation = mOwner.mbRight ? Quaternion.identity : Quaternion.Euler(0f, 180f, 0f);
        }
        return true;
    }
}
