/*
 * Drives a skill cooldown display: StartCD sets the remaining time, Update counts it down each
 * frame, and SetCDInfo redraws the fill and seconds label, playing a one-shot effect when it
 * reaches zero. IninInfo must supply all three objects first.
 */
using UnityEngine;

public class SkillCDHelp : MonoBehaviour
{
    UISprite mCDSprite = null;
    UILabel mCDLabel = null;
    GameObject mEffectObj = null;

    float mTotalCDTime = 0.0f;
    float mCurCDTime = 0.0f;

    public void IninInfo(UISprite sprite, UILabel label, GameObject cdOverEffectObj)
    {
        if(sprite == null || label == null || cdOverEffectObj == null)
        {
            // Any missing object disables the component, so Update never runs against null fields.
            enabled = false;
            return;
        }

        mCDSprite = sprite;
        mCDLabel = label;
        mEffectObj = cdOverEffectObj;
        mEffectObj.SetActiveBetter(false);
    }

    public void StartCD(float totalCDTime)
    {
        enabled = true;

        mTotalCDTime = totalCDTime;
        mCurCDTime = totalCDTime;
        SetCDInfo();
    }

    void SetCDInfo()
    {
        // For example, 2.3 of 5 seconds left gives a fill of 0.46 and the label 3.
        mCDSprite.fillAmount = mCurCDTime / mTotalCDTime;
        mCDLabel.text = System.Math.Ceiling(mCurCDTime).ToString();
        mCDSprite.gameObject.SetActiveBetter(mCurCDTime != 0.0f);
        if (mCurCDTime == 0.0f)
        {
            mEffectObj.SetActiveBetter(true);
            SkeletonAnimation ske = GameCommon.FindComponent<SkeletonAnimation>(mEffectObj, "dragon");
            ske.loop = false;
            ske.Reset(); 
            ske.state.GetCurrent(0).End += delegate(Spine.AnimationState state, int trackIndex)
            {
                mEffectObj.SetActiveBetter(false);
            };
        }
    }

    public bool SkillCDIsOver()
    {
        return mCurCDTime == 0.0f;
    }

    void Update()
    {
        mCurCDTime -= Time.deltaTime;
        // Clamping to exactly zero matters, because SkillCDIsOver and the effect branch test
        // equality with 0.
        if (mCurCDTime < 0.0f)
        {
            mCurCDTime = 0.0f;
            enabled = false;
        }

        SetCDInfo();
    }
}
