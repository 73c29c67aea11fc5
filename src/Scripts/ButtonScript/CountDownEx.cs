/*
 * Counts down to a server timestamp and writes the remaining time into a label as minutes:seconds,
 * with an optional second label showing a 99-to-00 fraction that restarts each second.
 * StartCountDown stores the target and callbacks and switches Update on. Each frame Update
 * measures against CommonParam.NowServerTime, starts blinking once the remainder is within
 * BlinkBeforEnd, and at zero stops, restores full alpha and calls OnCountDownEnd once.
 * StopContDown only halts updates; no callback fires.
 */
using UnityEngine;
using System;
// for time counting down
public class CountDownEx : MonoBehaviour
{
    public GameObject ShowAtLabel;
    public GameObject ShowPSAtLabel;
    public int BlinkBeforEnd = 0;
    public float BlinkAlpha = 0.382f;

    UILabel mLabel;
    UILabel mLabelOfPS;
    /// <summary>
    /// Server time to count down to, in the same units as CommonParam.NowServerTime; the label
    /// treats the difference as seconds.
    /// </summary>
    long mDownToServerTime; // close after this time
    bool mIsInBlinking = false;
    float mLastBlinkStart = 0;
    float mBlinkAlpha = 1f;
    bool mIsStarted = false; //time count down gone
    int mLastSecond = -1;
    int mCentiseconds = 0;
    float mLastStartLocalTime = 0;

    public long DownToServerTime
    {
        get
        {
            return mDownToServerTime;
        }
        set
        {
            mDownToServerTime = value;
        }
    }

    public Action OnStartBlink { get; set; }
    public Action OnCountDownEnd { get; set; }
    public bool ShowPecentageSeconds { get; set; }


    public void StartCountDown(long countDownTo, Action onCountDownEnd, Action onBlinkStart = null, bool showPSecond = true)
    {

        DownToServerTime = countDownTo;
        OnCountDownEnd = onCountDownEnd;
        OnStartBlink = onBlinkStart;
        ShowPecentageSeconds = showPSecond;
        mIsInBlinking = false;
        // Copies the inspector BlinkAlpha so each start blinks towards the value current at that
        // moment.
        mBlinkAlpha = BlinkAlpha;
        mLastSecond = -1;
        
        if (mLabel == null && ShowAtLabel != null)
            mLabel = ShowAtLabel.GetComponent<UILabel>();

        if (mLabelOfPS == null && ShowPSAtLabel != null)
            mLabelOfPS = ShowPSAtLabel.GetComponent<UILabel>();

        mIsStarted = true;
    }

    public void StopContDown()
    {
        mIsStarted = false;
    }

    void Update()
    {
        if (!mIsStarted) return;

        long countDown = 0;

        countDown = DownToServerTime - CommonParam.NowServerTime();

        if (mLabelOfPS != null && ShowPecentageSeconds)
        {
            // Hundredths elapsed since the last whole-second change, capped at 99; e.g. 0.37 s
            // after a tick gives 37 and the label shows "62".
            mCentiseconds = (int)((Time.time - mLastStartLocalTime) * 100);
            if (mCentiseconds > 99) mCentiseconds = 99;

            mLabelOfPS.text = string.Format("{0:00}", 99 - mCentiseconds);
        }

        float val = 1f;
        if (mIsInBlinking)
        {
            // Mathf.Lerp clamps its factor to 0..1, so alpha falls from 1 to mBlinkAlpha over one
            // second after each tick and then holds.
            val = Mathf.Lerp(1f, mBlinkAlpha, Time.time - mLastBlinkStart);
        }

        if (mLabel != null) mLabel.alpha = val;
        if (mLabelOfPS != null) mLabelOfPS.alpha = val;

        // The last digit of the remaining seconds changes whenever the second does (125 gives 5,
        // then 124 gives 4), so this block runs once per second.
        int nowSecond = (int)countDown % 10;
        if (nowSecond != mLastSecond)
        {
            mLastSecond = nowSecond;
            mCentiseconds = 0;
            mLastStartLocalTime = Time.time;

            // Blinking starts once and stays on until the countdown ends; OnStartBlink fires only
            // on that first tick.
            if (BlinkBeforEnd > 0 && countDown <= BlinkBeforEnd && !mIsInBlinking)
            {
                mIsInBlinking = true;
                if (OnStartBlink != null) OnStartBlink();
            }

            if (mLabel != null)
            {
                if (mIsInBlinking)
                    mLastBlinkStart = Time.time;

                TimeSpan sp = TimeSpan.FromSeconds(countDown);
                // Hours fold into minutes so long spans still show two fields: 125 seconds gives
                // "02:05", 3725 seconds gives "62:05".
                mLabel.text = string.Format("{0:00}:{1:00}", sp.Minutes + sp.Hours*60, sp.Seconds);
            }
        }

        // A target already in the past ends on the first Update after the label has been written
        // once.
        if (countDown <= 0)
        {
            mIsStarted = false;
            mIsInBlinking = false;

            if (mLabel != null) mLabel.alpha = 1f;
            if (mLabelOfPS != null) mLabelOfPS.alpha = 1f;
            if (OnCountDownEnd != null) OnCountDownEnd();
        }
    }

}
