/*
 * Shows a combo counter that counts up towards the real hit total instead of jumping to it.
 * ShowCombo only adds to the total and, on the first hit of a streak, starts the update loop.
 * Update then shows the next number at each display interval and takes bigger steps as the gap
 * grows. It hides the mark and re-arms the first start once no number has been shown for
 * CharacterGameData.mSpaceTime.
 */
using UnityEngine;
using GameDefine;
using Utility;

public class CombosWindow : tWindow
{
    /// <summary>
    /// Set to the most recently built instance.
    /// </summary>
    public static CombosWindow Self = null;

    private GameObject mNum = null;
    private GameObject mMark = null;

    private UILabel mLabelNum = null;
    private UILabel mLabelMark = null;

    private TweenPosition mTweenPos = null;
    private TweenScale mTweenScale = null;

    private float mComboInterval = 0f;
    private int mStage = 1;
    private float mLastShowTime = 0f;
    private bool mIsFirstStart = true;
    private float mShowInterval = 0.033f;
    private int mStep = 1;

    private UIFont[] mFonts = new UIFont[3];
    private int[] mFontSizes = new int[3];

    /// <summary>
    /// The real hit total and the next number to show both start at 1. The gap between them is the
    /// backlog that Update works through.
    /// </summary>
    private int mTotalComboCount = 1;
    private int mShowComboCount = 1;

    public CombosWindow()
    {
        Self = this;
    }
    public override void OnOpen()
    {
        base.OnOpen();
        mNum = GetSub("_ComboNum");
        mMark = GetSub("_ComboMark");

        mLabelNum = mNum.GetComponent<UILabel>();
        mLabelMark = mMark.GetComponent<UILabel>();
        mTweenPos = mMark.GetComponent<TweenPosition>();
        mTweenScale = mNum.GetComponent<TweenScale>();

        InitResData();

        if (mTweenPos != null)
        {
            // The mark's slide tween lasts as long as the configured combo interval.
            mTweenPos.duration = mComboInterval;
        }

        ResetAll();
    }

    /// <summary>
    /// Ends a streak's display but keeps both counts. Only ResetAll puts them back to 1.
    /// </summary>
    void ResetPrefab()
    {
        mIsFirstStart = true;
        if (mMark != null)
        {
            mMark.SetActive(false);
        }
        mStep = 1;
        mShowInterval = 0.03f;
    }
    public void ResetAll()
    {
        mTotalComboCount = 1;
        mShowComboCount = 1;
        ResetPrefab();
    }
    private void InitResData()
    {
        mComboInterval = (float)DataCenter.mGlobalConfig.GetData("ComboInterval", "VALUE");

        GameObject font1 = Resources.Load<GameObject>("Fonts/Combo_1");
        UIFont label1 = font1.GetComponent<UIFont>();
        mFonts[0] = label1;
        mFontSizes[0] = 26;

        GameObject font2 = Resources.Load<GameObject>("Fonts/Combo_2");
        mFonts[1] = font2.GetComponent<UIFont>();
        mFontSizes[1] = 26;

        GameObject font3 = Resources.Load<GameObject>("Fonts/Combo_3");
        mFonts[2] = font3.GetComponent<UIFont>();
        mFontSizes[2] = 26;
    }
    public void ShowCombo()
    {
        mTotalComboCount++;

        if (mIsFirstStart)
        {
            mIsFirstStart = false;
            // Setting the last show time half an interval ahead delays the first number by 1.5
            // intervals, which is 0.045 s at 0.03. It also keeps Update's idle check from firing
            // at once.
            mLastShowTime = Time.time + mShowInterval * 0.5f;
            StartUpdate();
        }
    }

    /// <summary>
    /// Stage depends on the total divided by 10: totals 1–9 give stage 1, 10–39 give stage 2, and
    /// 40 or more give stage 3.
    /// </summary>
    private void CaluateStage()
    {
        int a = mTotalComboCount / 10;
        if (a <= 0)
        {
            mStage = 1;
        }
        else if (a > 0 && a < 4)
        {
            mStage = 2;
        }
        else
        {
            mStage = 3;
        }
    }
    private void SetPrefab()
    {
        //number
        mLabelNum.bitmapFont = mFonts[0];
        mLabelNum.overflowMethod = UILabel.Overflow.ResizeFreely;
        mLabelNum.fontStyle = FontStyle.Bold;
        mLabelNum.fontSize = mFontSizes[0];
        mLabelNum.pivot = UIWidget.Pivot.Right;


        //mark
        mLabelMark.bitmapFont = mFonts[0];
        mLabelMark.overflowMethod = UILabel.Overflow.ResizeFreely;
        mLabelMark.fontStyle = FontStyle.Italic;
        mLabelMark.fontSize = mFontSizes[0];
        mLabelMark.pivot = UIWidget.Pivot.Left;
    }
    private void UpdateSetPrefab()
    {
        if (mMark != null)
        {
            if (!mMark.activeInHierarchy)
            {
                mMark.SetActive(true);
            }
        }
        CaluateStage();
        SetPrefab();

        // Only the first shown number slides the mark in. Every later number plays the scale pulse
        // on the number instead.
        if (mShowComboCount == 1)
        {
            if (!mTweenPos.enabled)
            {
                mTweenPos.enabled = true;
            }
            mTweenPos.ResetToBeginning();
            mTweenPos.PlayForward();
        }
        else
        {
            if (!mTweenScale.enabled)
            {
                mTweenScale.enabled = true;
            }
            mTweenScale.ResetToBeginning();
            mTweenScale.PlayForward();
        }
        // The label shows the current value and then moves ahead by the step. After the first hit
        // (total 2), "1" is shown and the next number becomes 2.
        mLabelNum.text = mShowComboCount.ToString();
        mShowComboCount += mStep;
    }
    public override bool Update(float d)
    {
        if (!IsOpen() || mGameObjUI == null)
            return false;

        int sub = mTotalComboCount - mShowComboCount;
        if (sub > 0 && Time.time >= (mLastShowTime + mShowInterval))
        {
            mLastShowTime = Time.time;
            // Bigger backlogs use bigger steps. A gap of 52 gives 52/13 = 4, a gap of 35 gives 3,
            // a gap of 25 gives 2, and any gap of 20 or less gives 1.
            if (sub > 40)
            {
                mStep = sub / 13;
            }
            else if (sub > 30)
            {
                mStep = 3;
            }
            else if (sub > 20)
            {
                mStep = 2;
            }
            else
            {
                mStep = 1;
            }
            UpdateSetPrefab();
        }
        // If no number has been shown for longer than mSpaceTime, the streak display resets and
        // Update returns false. The next ShowCombo restarts it.
        if (((float)Time.time - mLastShowTime) > CharacterGameData.mSpaceTime)
        {
            ResetPrefab();
            return false;
        }
        return true;
    }
}
