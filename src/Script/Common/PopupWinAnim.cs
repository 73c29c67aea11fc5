/*
 * Show starts a clock that Update advances each frame. While the clock runs, Play sets the UIRect
 * alpha from the elapsed time and lifts the node linearly by up to mShiftHeight. At the end the
 * node returns to its start position at zero alpha, and the callback fires once.
 */
using UnityEngine;

/// <summary>
/// 弹出动画: 淡入并上移, 停留, 再淡出, 结束后回调
/// </summary>
public class PopupWinAnim : MonoBehaviour
{
    public GameObject mMainObject;
    public float mFadeInTime = 0.3f;
    public float mStayTime = 1.5f;
    public float mFadeOutTime = 0.5f;
    public float mShiftHeight = 60.0f;

    private UIRect mRect;
    private Vector3 mStartPos;
    /// <summary>
    /// -1 means idle, and Update does nothing then.
    /// </summary>
    private float mTime = -1.0f;
    private System.Action mOnFinish;

    public void Show(System.Action onFinish = null)
    {
        if (mMainObject == null)
        {
            mMainObject = gameObject;
        }
        if (mTime < 0)
        {
            // Captured only while idle, so a Show during a run restarts from the original spot,
            // not the lifted one.
            mStartPos = mMainObject.transform.localPosition;
        }
        mRect = mMainObject.GetComponent<UIRect>();
        mOnFinish = onFinish;
        mTime = 0.0f;
        mMainObject.SetActive(true);
        Play(0.0f);
    }

    void Update()
    {
        if (mTime < 0)
        {
            return;
        }

        mTime += Time.deltaTime;
        if (mTime < mFadeInTime + mStayTime + mFadeOutTime)
        {
            Play(mTime);
            return;
        }

        mTime = -1.0f;
        mMainObject.transform.localPosition = mStartPos;
        SetAlpha(0.0f);
        System.Action onFinish = mOnFinish;
        // Cleared before the call so that a Show made inside the callback keeps its new callback.
        mOnFinish = null;
        if (onFinish != null)
        {
            onFinish();
        }
    }

    void Play(float time)
    {
        float alpha = 1.0f;
        if (time < mFadeInTime)
        {
            alpha = time / mFadeInTime;
        }
        else if (time > mFadeInTime + mStayTime)
        {
            // With 0.3, 1.5 and 0.5 seconds, t = 2.05 gives alpha 1 - 0.25 / 0.5 = 0.5 and a lift
            // of 60 × 2.05 / 2.3 ≈ 53.5.
            alpha = 1.0f - (time - mFadeInTime - mStayTime) / mFadeOutTime;
        }
        SetAlpha(Mathf.Clamp01(alpha));

        float rate = Mathf.Clamp01(time / (mFadeInTime + mStayTime + mFadeOutTime));
        mMainObject.transform.localPosition = mStartPos + new Vector3(0, mShiftHeight * rate, 0);
    }

    void SetAlpha(float alpha)
    {
        if (mRect != null)
        {
            mRect.alpha = alpha;
        }
    }
}
