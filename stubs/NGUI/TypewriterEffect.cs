// Stands in for NGUI's TypewriterEffect: shows a label's text a few characters at a time.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    /// <summary>
    /// Fixed here; NGUI exposes this as charsPerSecond, 20 by default.
    /// </summary>
    private const int mCharsPerSecond = 20;

    private UILabel mLabel;
    private string mFullText = "";
    private int mOffset;
    private float mNextChar;
    private bool mReset = true;
    private bool mActive;

    void OnEnable()
    {
        mReset = true;
        mActive = true;
    }

    public void ResetToBeginning()
    {
        Finish();
        mReset = true;
        mActive = true;
    }

    /// <summary>
    /// Unlike NGUI's, neither this Finish nor the end of Update runs onFinished delegates.
    /// </summary>
    public void Finish()
    {
        if (!mActive)
            return;
        mActive = false;
        if (!mReset && mLabel != null)
        {
            mOffset = mFullText.Length;
            mLabel.text = mFullText;
        }
    }

    void Update()
    {
        if (!mActive)
            return;
        if (mReset)
        {
            mReset = false;
            mLabel = GetComponent<UILabel>();
            if (mLabel == null)
            {
                mActive = false;
                return;
            }
            mFullText = mLabel.text;
            mOffset = 0;
            mNextChar = Time.time;
        }
        while (mOffset < mFullText.Length && mNextChar <= Time.time)
        {
            mOffset = UILabel.SkipSymbol(mFullText, mOffset) + 1;
            mNextChar += 1f / mCharsPerSecond;
        }
        mOffset = Mathf.Min(mOffset, mFullText.Length);
        mLabel.text = mFullText.Substring(0, mOffset);
        if (mOffset >= mFullText.Length)
            mActive = false;
    }
}
