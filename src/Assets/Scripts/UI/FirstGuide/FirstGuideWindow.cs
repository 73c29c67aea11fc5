/*
 * Runs a first-time tutorial overlay with three parts: a timed text caption, a full-screen mask,
 * and a click button placed over a target object that copies the target's 2D collider.
 * OpenGuideClick stores a finish callback and can start a timeout through MainStart's
 * unscaled-time wait. Presses, the timeout and StopGuiding all pass through VisibleGuideClick. In
 * repeat mode it only toggles the hand effect; otherwise it calls GuideClickOver. GuideClickOver
 * hands the current finish type to the callback as an int, so each path sets
 * meFirstGuideFinishType before reaching it.
 */
using UnityEngine;
using System;

/// <summary>
/// The callback receives these as ints by declaration order: eFinish is 0 and eFinishByCancel is 4.
/// </summary>
public enum eFirstGuideFinishType
{
    eFinish,            // 完成
    eFinishByRole,      // 角色操作
    eFinishByTimeOut,   // 时间结束
    eFinishByBreak,     // 打断
    eFinishByCancel,    // 被迫点击“取消”按钮
};

public class FirstGuideWindow : tWindow {

    /// <summary>
    /// OpenGuideClick resets this to eFinishByRole, so a plain release reports role completion
    /// unless a timeout, break or stop overwrote it first.
    /// </summary>
    eFirstGuideFinishType meFirstGuideFinishType = eFirstGuideFinishType.eFinishByRole;

    FirstGuideButton mFirstGuideButton;     // guide on Window

    private Action<int> mGuideFinishAction;
    /// <summary>
    /// When true, presses and timeouts only hide or show the hand effect and never end the guide;
    /// StopGuiding clears it to force an end.
    /// </summary>
    private bool mbNotOnlyOnce;
    /// <summary>
    /// Chooses between the looping hand tween and a fixed hand position in ShowClickEffectInfo.
    /// </summary>
    private bool mbIsYaoGan;

    private Coroutine mClickCoroutine;
    private Coroutine mShowTextCoroutine;

    public override void OnOpen()
    {
        if (mFirstGuideButton == null)
            mFirstGuideButton = GetComponent<FirstGuideButton>("click_button");
        if (mFirstGuideButton == null)
            Debug.LogError("FirstGuideButton Component is null >>> click_button");
        
        ShowClickButton(false);
        ShowClickMask(false);
        ShowGuideText(false);
        ShowMask(false);

        mbNotOnlyOnce = false;
    }

    public override void OnClose()
    {
        if (mFirstGuideButton != null)
        {
            mFirstGuideButton.mTargetObj = null;
            mFirstGuideButton = null;
        }
        mbNotOnlyOnce = false;
        mbIsYaoGan = false;

        mClickCoroutine = null;
        mShowTextCoroutine = null;
    }

    //显示隐藏屏幕文字
    void ShowGuideText(string text,int showTime = 3)
    {
        ShowGuideText(!string.IsNullOrEmpty(text));
        if (!string.IsNullOrEmpty(text))
        {
            // Stops the previous caption timer so an older timeout cannot hide this newer text
            // early.
            if (null != mShowTextCoroutine)
            {
                MainStart.Instance.StopWait(mShowTextCoroutine);
                mShowTextCoroutine = null;
            }
            SetText("des", text);
            // A negative showTime leaves the caption up until ShowGuideText(false) hides it.
            if (showTime >= 0)
            {
                mShowTextCoroutine = MainStart.Instance.WaiEventActionInUnScaledTime(this, GuideTextOut, showTime);
            }
        }
    }
    public void GuideTextOut()
    {
        mShowTextCoroutine = null;
        ShowGuideText(false);
    }

    public void ShowGuideText(bool isShow)
    {
        if (!isShow && null != mShowTextCoroutine)
        {
            MainStart.Instance.StopWait(mShowTextCoroutine);
            mShowTextCoroutine = null;
        }
        SetVisible(isShow, "des");
    }

    void ShowMask(bool isShow)
    {
        SetVisible(isShow, "mask");
    }

    void ShowClickButton(bool isShow)
    {
        SetVisible(isShow, "click_button");
    }

    void ShowClickMask(bool isShow)
    {
        SetVisible(isShow, "click_mask");
    }

    void ShowClickEffectInfo(bool isShow)
    {
        SetVisible(isShow, "click_effect_info");   
        if (isShow)
        {
            GameObject notice01 = GetSub("hand_icon");
            if (notice01 != null)
            {
                TweenPosition tp = notice01.GetComponent<TweenPosition>();
                // The hand tween is only added once: it slides x from -10 to 40 and back every
                // second.
                if (tp == null && mbIsYaoGan == true)
                {
					tp = notice01.AddComponent<TweenPosition>();
					tp.style = UITweener.Style.Loop;
					tp.duration = 1f;
					tp.from = new Vector3(-10, 0, 0);
					tp.to = new Vector3(40, 0, 0);
                }
                else
                {
                    // Outside joystick mode any leftover tween is removed, and the hand is pinned
                    // at (5, -12).
                    if(mbIsYaoGan == false)
                        NGUITools.Destroy(tp);
                    notice01.transform.localPosition = new Vector3(5f, -12f, 0);
                }
            }
        }
    }

    bool IsShowClick()
    {
        GameObject go = GetSub("click_button");
        if (go != null)
            return go.activeSelf;
        return false;
    }

    /// <summary>
    /// 显示屏幕上的文字提示
    /// </summary>
    /// <param name="text"></param>
    public void OpenGuideText(string text,int showTime = 3)
    {
        if (!IsOpen())
        {
            Open(true);
        }
        // Makes the caption visible first; the next call hides it again if text is null or empty.
        ShowGuideText(true);
        ShowGuideText(text, showTime);
    }

    /// <summary>
    /// 显示屏幕上的蒙版
    /// </summary>
    /// <param name="isShow"></param>
    public void OpenGuideMask(bool isShow)
    {
        // The window is only opened to show the mask, so hiding it on a closed window does
        // nothing.
        if (!IsOpen() && isShow)
        {
            Open(true);
        }
        if (IsOpen())
        {
            ShowMask(isShow);
        }
    }

    public void OpenGuideClick(Action<int> guideAction,bool bMask,int timeOut, GameObject targetObj,bool bOnlyOnce,bool isYaoGan)
    {
        if (!IsOpen())
        {
            Open(true);
        }
        // A still-visible button means the previous click guide never ended, so its callback fires
        // now with eFinishByBreak before the new guide replaces it.
        if (IsShowClick())//如果显示 代表有点击 还没完成 就执行了新的引导
        {
            meFirstGuideFinishType = eFirstGuideFinishType.eFinishByBreak;
            GuideClickOver();
        }
        // With no button component the method returns early, so the new guideAction is never
        // stored or called.
        if (mFirstGuideButton == null)
        {
            GuideClickOver();
            return;
        }

        meFirstGuideFinishType = eFirstGuideFinishType.eFinishByRole;
        ShowClickMask(bMask);
        ShowClickButton(true);
        // A negative timeOut means the guide waits for a press indefinitely.
        if(timeOut >= 0)
            mClickCoroutine = MainStart.Instance.WaiEventActionInUnScaledTime(this, ClickTimeOut, timeOut);
        mbIsYaoGan = isYaoGan;
        mbNotOnlyOnce = !bOnlyOnce;
        mGuideFinishAction = guideAction;
        if (targetObj != null)
        {
            mFirstGuideButton.mTargetObj = targetObj;
            ShowClickEffectInfo(true);
            GameObject obj = GetSub("click_button");
            if (obj != null)
            {
                GameObjectExt.SetActiveBetter(obj, true);
                // Copies the world position so the button sits exactly over the target, whatever
                // its parent.
                obj.transform.position = targetObj.transform.position;
            }

            // The old collider is removed so the button's hit area comes only from the target
            // copied below; targets with other collider types leave the button with none.
            Collider2D collider = obj.GetComponent<Collider2D>();
            if (collider != null)
            {
                NGUITools.Destroy(collider);
            }

            Collider2D targetCol = targetObj.GetComponent<Collider2D>();
            if (targetCol != null)
            {
                if (targetCol is BoxCollider2D)
                {
                    BoxCollider2D col = obj.AddComponent<BoxCollider2D>();
                    col.offset = (targetCol as BoxCollider2D).offset;
                    col.size = (targetCol as BoxCollider2D).size;
                }
                else if (targetCol as CircleCollider2D)
                {
                    CircleCollider2D col = obj.AddComponent<CircleCollider2D>();
                    col.radius = (targetCol as CircleCollider2D).radius;
                    col.offset = (targetCol as CircleCollider2D).offset;
                }
            }
        }
    }
    //引导步骤超时回调
    /// <summary>
    /// Clicks the time out.
    /// </summary>
    public void ClickTimeOut()
    {
        // The wait has already run, so only the handle is cleared; in repeat mode the guide stays
        // open.
        mClickCoroutine = null;
        meFirstGuideFinishType = eFirstGuideFinishType.eFinishByTimeOut;
        VisibleGuideClick(false);
    }

    //客户端强制取消引导
    /// <summary>
    /// Stops the guiding.
    /// </summary>
    public void StopGuiding()
    {
        if (null != mClickCoroutine)
        {
            MainStart.Instance.StopWait(mClickCoroutine);
        }

        meFirstGuideFinishType = eFirstGuideFinishType.eFinish;
        if (mFirstGuideButton != null)
        {
            mFirstGuideButton.StopGuiding();
        }
        // Clearing repeat mode makes VisibleGuideClick finish the guide with eFinish rather than
        // only toggling the effect.
        mbNotOnlyOnce = false;
        VisibleGuideClick(false);
    }

    /// <summary>
    /// Fingers the button callback.
    /// </summary>
    /// <param name="isPressed">If set to <c>true</c> is pressed.</param>
    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Pressing cancels the timeout so a held button cannot time out; a release in
            // once-only mode then ends the guide.
            if (null != mClickCoroutine)
            {
                MainStart.Instance.StopWait(mClickCoroutine);
            } 
        }
        VisibleGuideClick(isPressed);
    }

    private void VisibleGuideClick(bool isPressed = false)
    {
        // Repeat mode hides the hand while pressed and shows it again on release.
        if (mbNotOnlyOnce)
        {
            ShowClickEffectInfo(!isPressed);
        }
        else if (!isPressed && IsOpen())
        {
            GuideClickOver();
        }
    }

    void GuideClickOver()
    {       
        if (mGuideFinishAction != null)
        {
            // The callback is cleared after it is invoked, so a later break, stop or release
            // cannot report the same guide twice.
            mGuideFinishAction((int)meFirstGuideFinishType);
            mGuideFinishAction = null;
        }
        ShowClickButton(false);
        ShowClickMask(false);
        if (null != mClickCoroutine)
        {
            MainStart.Instance.StopWait(mClickCoroutine);
        }
        mClickCoroutine = null;
    }
}
