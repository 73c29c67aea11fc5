/*
 * Pet version of following that adds idle animations once the pet stops. After Stopping, a visible
 * pet waits mSpaceTime, then plays a random configured animation and waits out the rest of
 * mSleepSpaceTime before it is marked asleep. A hidden pet goes straight to its quiet animation.
 * OnAnimFinish keeps chaining random animations while the pet stays idle, and MoveToNextPosition
 * holds movement back while one of them is playing.
 */
using UnityEngine;

public class AI_PetFollow : AI_Follow
{
    private PetObject mPetOwner;
    private bool mbPlayAniming;
    private bool mbRunning;
    private bool mbSleeping;
    private float mSpaceTime = 5f;
    private float mSleepSpaceTime = 10f;
    private int mWaitTime;//0:未開始，1:mSpaceTime開始等待，2:mSpaceTime結束

    public AI_PetFollow()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mPetOwner = null;
        mbPlayAniming = false;
        mbRunning = false;
        mSpaceTime = 5f;
        mbSleeping = false;
        mSleepSpaceTime = 10f;
        mWaitTime = 0;
    }

    public override bool AllowPlayAnimation(string animName)
    {
        return true;
    }

    public override bool _DoEvent()
    {
        // The gap is set before the base call so the first path uses 150 instead of the 200 set by
        // InitData.
        mFollowSpace = 150;
        if (GetOwner() != null)
        {
            mPetOwner = GetOwner() as PetObject;
        }
        return base._DoEvent();
    }

    public override void Stopping()
    {
        base.Stopping();
        mbRunning = false;
        if (mPetOwner != null && mPetOwner.mbVisible)
        {
            mWaitTime = 0;
            WaitTime(mSpaceTime);
            mWaitTime++;
        }
        else
        {
            mbSleeping = true;
            string quietAnim = (string)mPetOwner.mConfigRecord["QUIET_ANIM"];
            if (!string.IsNullOrEmpty(quietAnim))
            {
                mPetOwner.PlayAnim(quietAnim, true);
            }
        }
    }

    public override void _OnTimeOver()
    {
        if (mWaitTime == 1)
        {
            if (!mbSleeping)
            {
                // The second wait covers the remainder, so with 5 and 10 the pet is marked
                // sleeping 10 s after it stops.
                WaitTime(mSleepSpaceTime - mSpaceTime);
                mWaitTime++;
            }
            StartAnimator();
        }
        else if (mWaitTime == 2)
        {
            mbSleeping = true;
        }
    }

    public override void OnAnimFinish()
    {
        mbPlayAniming = false;
        // Another animation is chained only when the path is finished, the followed role hasn't
        // moved, and the pet is neither asleep nor running.
        if (mCurIndex >= mPath.Count - 1 && mFollowObjPosition == mFollowObj.GetPosition()
            && !mbSleeping && !mbRunning)
        {
            StartAnimator();
        }
        else if (mbSleeping)
        {
            string quietAnim = (string)mPetOwner.mConfigRecord["QUIET_ANIM"];
            if (!string.IsNullOrEmpty(quietAnim))
            {
                mPetOwner.PlayAnim(quietAnim, true);
            }
        }
    }

    private void StartAnimator()
    {
        if (mPetOwner == null)
            return;

        // The integer Range excludes its max, so num is 0 to 100. ANIM_1..3 own back-to-back bands
        // sized by PERCENT_1..3: with 30, 50 and 20, values 0–29 pick 1, 30–79 pick 2 and 80–99
        // pick 3, and a value outside every band keeps index 1.
        int num = Random.Range(0, 101);//隨機出現機率0~100
        int index = 1;
        for (var i = 1; i < 4; i++)
        {
            string animName = (string)mPetOwner.mConfigRecord["ANIM_" + i];
            if (animName != null && animName != string.Empty)
            {
                int lastSpaceNum = 0;
                for (var j = 1; j < i; j++)
                {
                    lastSpaceNum += (int)mPetOwner.mConfigRecord["PERCENT_" + j];
                }
                int nowSpaceNum = (int)mPetOwner.mConfigRecord["PERCENT_" + i];

                if (lastSpaceNum <= num && num < lastSpaceNum + nowSpaceNum)
                {
                    index = i;
                    break;
                }
            }
        }

        string animTemp = (string)mPetOwner.mConfigRecord["ANIM_" + index];
        if (!string.IsNullOrEmpty(animTemp))
        {
            mbPlayAniming = true;
            mPetOwner.PlayAnim(animTemp, false);
        }
    }

    public override void MoveToNextPosition()
    {
        mbRunning = true;
        // While an idle animation plays, the move is skipped, but mbRunning is still set.
        if(!mbPlayAniming)
        {
            mbSleeping = false;
            base.MoveToNextPosition();
        }
    }

    public override void AutoMoveStart()
    {
    }

    public override void AutoMoveStop()
    {
    }
}
