/*
 * Shows a slide-in prompt with a head icon, text lines and an accept button that counts down from
 * 6 seconds, and queues prompts that arrive while one is already on screen. Open either shows the
 * message at once or, when one is showing, appends it to mMessagesList up to a per-type cap and
 * refuses the rest with false. The shown message's mAction is answered once, with true from
 * OkButton or false from timeout, cancel or close, and then the panel tweens out. The tween-out
 * finish handler reopens with the next queued message or closes the window, and OnClose answers
 * false to every message still queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AutoTweenMessageWindow : tWindow
{
    /// <summary>
    /// Callback of the message on screen. It is set to null right after being invoked, so later
    /// clicks, timeouts or closes deliver no second answer.
    /// </summary>
    public Action<bool> mAction;
    /// <summary>
    /// Countdown length in seconds. It is set to 6 each time a message is shown.
    /// </summary>
    private int mWaitTime;
    /// <summary>
    /// Unscaled time when the current message was shown; Update measures the countdown from it.
    /// </summary>
    private float mStartTime;
    private GameObject mButtonObj;
    /// <summary>
    /// Set once the player accepts, which makes Update stop driving the countdown.
    /// </summary>
    private bool mbOk;
    /// <summary>
    /// Decides whether Open shows the message or queues it. The tween-out handler clears it before
    /// reopening, so the queued message takes the show branch.
    /// </summary>
    private bool mbShowing;
    /// <summary>
    /// Messages waiting to be shown, in arrival order; Tween(false) takes them from the front.
    /// </summary>
    private List<AutoTweenMessage> mMessagesList = new List<AutoTweenMessage>();

    public AutoTweenMessageWindow()
    {

    }
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_tween_meesage_ok_button", new WindowEventFactory(this, "OkButton"));
    }
    // 打开会带入参
    public override void Open(object param)
    {
        if (param.GetType() != typeof(AutoTweenMessage))
        {
            LOG.logError("param type is not AutoTweenMessage");
            return;
        }
        base.Open(param);
       
            // Reassigned on each open so that closing through the cancel button runs TimeIsOver,
            // which answers false and tweens out.
            CloseWinButton();
            AutoTweenMessage msg = (AutoTweenMessage)param;
            if (!mbShowing)
            {
                SetAllLabels(GetSub("tween_meesage_cancel_button"), GameCommon.Translate("拒绝"));
                mButtonObj = GetSub("tween_meesage_ok_button");
                if (mButtonObj != null)
                {
                    GameCommon.SetAllLabels(mButtonObj, "button_name", GameCommon.Translate("同意"));
                }
                mWaitTime = 6;
                Tween(true);
                mbOk = false;
                // realtimeSinceStartup ignores Time.timeScale, so the countdown runs at wall-clock
                // speed.
                mStartTime = Time.realtimeSinceStartup;
                StartUpdate();
                mbShowing = true;
                ShowHeadIcon(msg.mProfession, msg.mFashionHeadIndex);
                ShowTexts(msg.mTexts);
                mAction = msg.mAction;
            }
            else
            {
                // Cap on queued messages of the same type: 3 for eInviteTeam and 10 for any other
                // type.
                int count = 10;
                if (msg.mType == eAutoTweenType.eInviteTeam)
                {
                    count = 3;
                }

                // Only queued messages of the incoming type count. A fourth queued team invite is
                // refused while other types can still queue up to 10 each.
                int typeCount = mMessagesList.FindAll(lhs => { return lhs.mType == msg.mType; }).Count;
                if (typeCount < count)
                {
                    mMessagesList.Add(msg);
                }
                else
                {
                    // An overflowing message is answered false at once and its callback cleared,
                    // so the sender gets a reply even though it is never shown.
                    if (msg.mAction != null)
                    {
                        msg.mAction(false);
                        msg.mAction = null;
                    }
                }
               
            }
        
    }
    private void CloseWinButton()
    {
        UIButtonClose mbutton = GetComponent<UIButtonClose>("tween_meesage_cancel_button");
        if (mbutton!= null)
        {
            mbutton.mCloseHandle = TimeIsOver;
        }
    }
    //  关闭动画结束时调用
    public override void OnClose()
    {
        // Answers false for the displayed message if it is still pending; TimeIsOver does nothing
        // once mAction is null.
        TimeIsOver();

        mbShowing = false;
        // Queued messages that were never shown are all refused.
        foreach (AutoTweenMessage msg in mMessagesList)
        {
            if (msg.mAction != null)
            {
                msg.mAction(false);
            }
        }
        mMessagesList.Clear();
        mbOk = false;
        mWaitTime = 0;
        mStartTime = 0;
        mButtonObj = null;
    }
    public override bool Update(float secondTime)
    {
        // Returning false ends updates once the window is closed or the message was accepted.
        if (!IsOpen() || mbOk)
            return false;

        // Shown at 100.0 with a 6 s wait, at 103.7 remainTime is 2.3 and the label reads ( 2 );
        // the value is clamped so it never goes below 0.
        float remainTime = mStartTime + mWaitTime - Time.realtimeSinceStartup;
        remainTime = Math.Max(remainTime, 0);

        if(mButtonObj != null)
        {
            GameCommon.SetAllLabels(mButtonObj, "time_label", string.Format(" ( {0} )", (int)remainTime));
        }
       
        // TimeIsOver acts only the first time because it clears mAction, and returning false stops
        // further updates.
        if (remainTime == 0)
        {
            TimeIsOver();
        }
        return remainTime > 0;
    }
    /// <summary>
    /// Forward builds a fresh TweenPosition that slides the panel from x=400 to its rest position
    /// over 1 s. Backward plays the existing tween in reverse and attaches the handler that
    /// advances the queue.
    /// </summary>
    private void Tween(bool bForward)
    {
        GameObject parent = GetSub("tween_parent");
        var tween = parent.GetComponent<TweenPosition>();
        if (bForward)
        {
            if (tween != null)
            {
                // Replacing the component drops the finish handlers that earlier backward plays
                // attached to the old tween.
                UnityEngine.Object.Destroy(tween);
            }
            tween = parent.AddComponent<TweenPosition>();
            tween.from = new Vector3(400, 0, 0);
            tween.to = Vector3.zero;
        }
        else
        {
            tween.AddOnFinished(()=>
            {
                if (mMessagesList.Count > 0)
                {
                    mbShowing = false;
                    AutoTweenMessage msg = mMessagesList[0];
                    Open(msg);
                    // The message is removed only after Open has taken it into the show branch.
                    mMessagesList.RemoveAt(0);
                }
                else
                {
                    Close();
                }
            });
        }
        tween.duration = 1;
        tween.Play(bForward);
    }
    private void ShowHeadIcon(CHAR_PROFESSION profession, int fashionHeadIndex)
    {
        UICommon.SetRoleHeadIcon(mGameObjUI, "icon", profession, fashionHeadIndex);
    }
    private void ShowTexts(params string[] texts)
    {
        // Sizes the grid to one row per text, then writes each text into the matching child.
        int count = texts.Length;
        UIGrid mgrid = GetComponent<UIGrid>("grid");
        mgrid.MaxCount = count;
        List<Transform> childList = mgrid.GetChildList();
        for (int i = 0; i < count; i++)
        {
            GameObject text = childList[i].gameObject;
            string tes = texts[i];
            GameCommon.SetUIText(text, "text", tes);
        }
    }
    /// <summary>
    /// Timeout, cancel, the cancel button's close handler and OnClose all route here. It answers
    /// false and tweens out only while a message is pending.
    /// </summary>
    private void TimeIsOver()
    {
        if (mAction != null)
        {
            mAction(false);
            mAction = null;
            Tween(false);
        }
    }
    public void OkButton(NiceData data)
    {
        float remainTime =  Time.realtimeSinceStartup - mStartTime;
        // Accepts only while a message is pending. mbOk stops Update before true is delivered and
        // the panel tweens out.
        if (remainTime > 0 && mAction != null)
        {
            mbOk = true;
            mAction(true);
            mAction = null;
            Tween(false);
        }
    }
    public void CancelButton(NiceData data)
    {
        TimeIsOver();
    }
}
