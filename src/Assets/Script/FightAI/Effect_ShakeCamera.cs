/*
 * Shakes the camera up and down as one shared event: InitCamera must run first to create the event
 * and store the camera and its resting position, and Shake then starts a shake. Each Update sets
 * the height from a sine wave that fades out linearly, and finishing puts the camera back at its
 * resting height.
 */
using UnityEngine;

/// <summary>
/// 镜头震动: 相机在原位置上下摆动 height, 摆动速度 rate (度/秒), time 秒内逐渐停下, 结束时回到原位置
/// </summary>
public class Effect_ShakeCamera : Logic.CEvent
{
    static public Effect_ShakeCamera Self = null;

    public GameObject mCameraObject;
    public Vector3 mCameraPos;

    private float mHeight;
    private float mTime;
    private float mRate;
    private float mNowTime;

    static public void InitCamera(GameObject cameraObject)
    {
        if (Self == null)
        {
            Self = Logic.EventCenter.Start("Effect_ShakeCamera") as Effect_ShakeCamera;
        }
        if (Self != null)
        {
            Self.mCameraObject = cameraObject;
            Self.mCameraPos = cameraObject.transform.position;
            Self.SetFinished(true);
        }
    }

    static public void Shake(float height, float time, float rate)
    {
        if (Self == null || Self.mCameraObject == null || time < 0.001f)
        {
            return;
        }
        Self.StartShake(height, time, rate);
    }

    public void StartShake(float height, float time, float rate)
    {
        // When idle, the rest position is taken again and the event restarts; during a shake, a
        // new one weaker than the current faded height is ignored, e.g. height 1 halfway through a
        // height-4 shake (remaining 2), otherwise it replaces the current one from time zero.
        if (GetFinished())
        {
            mCameraPos = mCameraObject.transform.position;
            SetFinished(false);
        }
        else if (Mathf.Abs(height) < Mathf.Abs(mHeight) * (1f - mNowTime / mTime))
        {
            return;     // 正在更强的震动中
        }
        mHeight = height;
        mTime = time;
        mRate = rate;
        mNowTime = 0f;
        StartUpdate();
    }

    public override bool Update(float secondTime)
    {
        mNowTime += secondTime;
        if (mNowTime >= mTime)
        {
            Finish();
            return false;
        }
        Vector3 pos = mCameraObject.transform.position;
        pos.y = mCameraPos.y + mHeight * Mathf.Sin(mRate * mNowTime * Mathf.Deg2Rad) * (1f - mNowTime / mTime);
        mCameraObject.transform.position = pos;
        return true;
    }

    public override bool _OnFinish()
    {
        if (mCameraObject != null)
        {
            Vector3 pos = mCameraObject.transform.position;
            pos.y = mCameraPos.y;
            mCameraObject.transform.position = pos;
        }
        return true;
    }
}
