/*
 * Animates a UISlider health bar from a start HP to a target HP by a fixed step each frame:
 * StarChange sets up and enables the component, Update moves the bar until it reaches the target,
 * and Stop halts it on the next frame.
 */
using UnityEngine;

public class ChangeHpHelp : MonoBehaviour
{
    UILabel mLabel = null;
    int mNowHp = 0;
    int mTargetHp = 0;
    int mStep = 0;
    UISlider mHpBar = null;
    int mMaxHp = 0;
    bool bStop = false;

    public void StarChange(GameObject hpBarObj, int maxHp, int beginHp, int targetHp, float totalTime)
    {
        bStop = false;
        mNowHp = beginHp;
        mTargetHp = targetHp;
        mMaxHp = maxHp;
        mHpBar = hpBarObj.GetComponent<UISlider>();
        mLabel = gameObject.GetComponent<UILabel>();

        if (mHpBar == null || mLabel == null || targetHp == beginHp)
		{
            enabled = false;
            return;
        }	

		enabled = true;
        // The step is fixed once, using the frame time at the moment of the call. For example,
        // maxHp 1000, totalTime 2 and deltaTime 0.02 give 500 × 0.02 = 10 HP per frame. The
        // minimum of 1 stops a small result from truncating to zero.
        mStep = Mathf.Max(1, (int)((maxHp / totalTime) * Time.deltaTime));
        if (targetHp < beginHp)
            mStep = -mStep;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (bStop == true)
        {
            enabled = false;
            return;
        }

        if (mLabel != null)
        {
            mNowHp += mStep;
            if ((mStep > 0 && mNowHp >= mTargetHp) || (mStep < 0 && mNowHp <= mTargetHp))
            {
                mNowHp = mTargetHp;
                enabled = false;
            }

            mLabel.text = mTargetHp.ToString();
            mHpBar.value = (float)mNowHp / (float)mMaxHp;
        }

    }

    public void Stop()
    {
        bStop = true;
    }
}
