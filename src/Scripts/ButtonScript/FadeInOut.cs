/*
 * Fades the UIRect on mMainObject in, holds it, then fades it out in a coroutine, calling an
 * optional callback after the fade-in and another at the end. Only one sequence runs at a time: a
 * new start sets mIsBreaking, the running one stops at its next frame and fires its end callback,
 * and the new one waits until mIsInFading clears. Disabling fires any pending end callback.
 * Exceptions thrown by either callback are caught and discarded.
 */
using UnityEngine;
using System.Collections;
using System;

public class FadeInOut : MonoBehaviour
{

    /// <summary>
    /// mIsInFading is true while a sequence owns the callbacks; mIsBreaking asks the running
    /// sequence to stop.
    /// </summary>
    bool mIsInFading = false;
    bool mIsBreaking = false;
    Action mOnEndCallBack = null;
    Action mOnFadeInOK = null;
    public GameObject mMainObject;

    public void Start()
    {
        Init();
    }

    public void Init()
    {
        if (mMainObject == null)
        {
            // Defaults to this component's own object when no target is assigned.
            mMainObject = transform.gameObject;
        }
        mIsInFading = false;
        mIsBreaking = false;
    }

    // fadeInSeconds <= 0 don't fade in; showSeconds < 0 don't fade out
    public void StartFadeInOut(float showSeconds,
        float fadeOutSeconds,
        bool isShow = true,
        float fadeInSeconds = 0,
        Action onShowEnd = null,
        Action onFadeInOK = null)
    {
        if (mMainObject == null)
        {
            return;
        }

        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object; if a parent is still inactive nothing starts.
        GameObjectExt.SetActiveBetter(mMainObject, true);
        if (mMainObject.activeInHierarchy)
        {
            StartCoroutine(_StartFadeInOut(showSeconds, fadeOutSeconds, isShow, fadeInSeconds, onShowEnd, onFadeInOK));
        }
    }

    /// <summary>
    /// Fires the end callback of an interrupted sequence and clears both flags so a later start
    /// does not wait on stale state.
    /// </summary>
    void OnDisable()
    {
        if (mIsInFading)
            OnShowEnd();

        mIsInFading = false;
        mIsBreaking = false;
    }

    public IEnumerator _StartFadeInOut(
        float showSeconds,
        float fadeOutSeconds,
        bool isShow = true,
        float fadeInSeconds = 0,
        Action onShowEnd = null,
        Action onFadeInOK = null
    )
    {

        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
        // If another new start is already breaking the running sequence, wait for that hand-over
        // to finish before breaking in turn.
        if (mIsInFading)
        {
            while (mIsBreaking)
            {
                yield return waitFrame;
            }

            mIsBreaking = true;
            while (mIsInFading)
            {
                yield return waitFrame;
            }

        }

        mOnEndCallBack = onShowEnd;
        mOnFadeInOK = onFadeInOK;
        mIsInFading = true;
        mIsBreaking = false;


        float startTime = Time.time;
        UIRect uiWidget = mMainObject.GetComponent<UIRect>();
        // Without a UIRect the sequence ends at once, fires no callback and frees the slot.
        if (uiWidget == null)
        {
       
            EditorLOG.logError("FadeInOut: UIRect NOT found at gameObject " + mMainObject);
            mIsInFading = false;
            mOnEndCallBack = null;
            yield break;
            
        }


        GameObjectExt.SetActiveBetter(mMainObject, true);

        if (isShow)
        {
            // fade in
            if (fadeInSeconds > 0 && uiWidget != null)
            {
                uiWidget.alpha = 0f;
            
                while (uiWidget.alpha < 1)
                {
                    if (mIsBreaking)
                    {
                        mIsInFading = false;
                        OnShowEnd();
                        mOnEndCallBack = null;
                        yield break;
                    }
                    yield return waitFrame;
                    // Alpha follows elapsed time; with fadeInSeconds 0.5, a frame 0.25 s after
                    // start sets 0.5.
                    uiWidget.alpha = (Time.time - startTime) / fadeInSeconds;
                    if (uiWidget.alpha > 1)
                    {
                        uiWidget.alpha = 1;
                        break;
                    }
                
                }

                // The fade-in callback fires after a real fade and also when alpha is set to 1
                // straight away.
                OnFadeInOK(true);
            
            }
            else if (uiWidget != null)
            {
                uiWidget.alpha = 1;
                OnFadeInOK(false);

            }
            
            // wait for show seconds
            if (showSeconds > 0)
            {
                uiWidget.alpha = 1;
                startTime = Time.time;

                // Holds at full alpha for showSeconds; a break request ends early with the end
                // callback.
                while (startTime + showSeconds > Time.time)
                {
                    if (mIsBreaking)
                    {
                        mIsInFading = false;
                        OnShowEnd();
                        mOnEndCallBack = null;
                        yield break;
                    }
                    yield return waitFrame;
                }

            }
            else if (showSeconds < 0)
            {
                mIsInFading = false;
                OnShowEnd();
                mOnEndCallBack = null;
                mOnFadeInOK = null;

                yield break;
            }

            // fade out
            if (fadeOutSeconds > 0 && uiWidget != null)
            {
                startTime = Time.time;
                while (uiWidget.alpha > 0.01f)
                {
                    if (mIsBreaking)
                    {
                        mIsInFading = false;
                        OnShowEnd();
                        mOnEndCallBack = null;
                        yield break;
                    }
                    yield return waitFrame;
                    // With fadeOutSeconds 0.3, 0.15 s in gives alpha 0.5; below 0.01 it snaps to
                    // 0.
                    uiWidget.alpha = 1 - (Time.time - startTime) / fadeOutSeconds;
                    if (uiWidget.alpha < 0.01f)
                    {
                        uiWidget.alpha = 0;
                        break;
                    }
                }

            }

            // Even with no fade-out time the widget ends fully transparent, so a positive
            // showSeconds alone hides it abruptly.
            if (uiWidget != null) uiWidget.alpha = 0;
        }
        else
        {
            // isShow false hides the object immediately and still fires the end callback below.
            GameObjectExt.SetActiveBetter(mMainObject, false);
        }

        OnShowEnd();

        mIsInFading = false;
        mOnEndCallBack = null;
        mOnFadeInOK = null;
    }

    /// <summary>
    /// Invokes the fade-in callback if set; any exception it throws is swallowed so the coroutine
    /// continues.
    /// </summary>
    void OnFadeInOK(bool isActualFadeIn)
    {
        if (mOnFadeInOK == null) return;

        try
        {
            mOnFadeInOK();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Invokes the end callback if set; callers null mOnEndCallBack right after so it fires once
    /// per sequence.
    /// </summary>
    void OnShowEnd()
    {
        if (mOnEndCallBack == null) return;

        try
        {
            mOnEndCallBack();
        }
        catch
        {
        }
    }

}
