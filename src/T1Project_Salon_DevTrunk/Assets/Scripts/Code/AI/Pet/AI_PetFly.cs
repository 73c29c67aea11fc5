/*
 * Keeps a flying pet hovering near its owner. Each frame it eases the pet toward a point behind
 * and above the owner's main object, turning it to face the way it drifts, and it remembers the
 * owner's position once the pet has settled. While the owner stays put, it plays random idle
 * animations weighted by the pet's config, chaining each one through OnAnimFinish. In a town scene
 * it later switches to a looping quiet animation. _DoEvent must run before Update, because it sets
 * mPetObj and the sleep threshold.
 */
using UnityEngine;

public class AI_PetFly : ObjectAI
{
    private PetObject mPetObj;//要跟隨的寵物
    private bool mbPlayAniming;
    private bool mbSleeping;
    public float smoothing = 5f;
    private int mOffsetX = 100;
    private int mOffsetY = 100;
    private float mSpaceTime = 5f;
    private float mSleepSpaceTime = 10f;

    private Vector3 mCurPos;
    private float mCurTime;

    public AI_PetFly()
    {
    }

    public override void InitData()
    {
        base.InitData();
        smoothing = 5f;
        mOffsetX = 100;
        mOffsetY = 100;
        mPetObj = null;
        mbPlayAniming = false;
        mbSleeping = false;
        mCurTime = 0;
        mSpaceTime = 5f;
        mSleepSpaceTime = 10f;
    }

    public override bool _DoEvent()
    {
        mbPlayAniming = false;
        // A far-off position, so the first Update treats the owner as having moved and starts
        // following.
        mCurPos = Vector3.one * 10000;
        mPetObj = GetOwner() as PetObject;
        if(GameScene.Self is TownScene)
        {
            mSleepSpaceTime = 10f;
        }
        else
        {
            // Outside towns the sleep threshold is effectively never reached, and the
            // idle-animation window stays open indefinitely.
            mSleepSpaceTime = float.MaxValue;
        }
        StartUpdate();
        return true;
    }

    public override bool Update(float secondTime)
    {
        #region 寵還在跟隨
        if (mPetObj.GetOwner() == null || mPetObj.GetOwner().mMainObject == null || mPetObj == null)
        {
            return false;
        }
        #endregion
        // While a one-shot idle animation plays, following is paused. OnAnimFinish clears this
        // flag.
        if (mbPlayAniming) return true;

        // mCurPos is only refreshed once the pet has settled, so any owner movement reopens
        // following, wakes the pet and restarts the idle timer.
        if (mCurPos != mPetObj.GetOwner().GetPosition())
        {
            mbSleeping = false;
            mCurTime = Time.time;
            #region 移动
            if(mPetObj.GetCurrentAnimName() != CommonParam.RunAnimName)
            {
                mPetObj.PlayAnim(CommonParam.RunAnimName, true);
            }
            // Target point: mOffsetX behind the owner's facing and mOffsetY above. For example, an
            // owner at (500,0) facing right gives (400,100).
            Vector3 fromPosition = mPetObj.GetOwner().mMainObject.transform.position;
            if(mPetObj.GetOwner().GetDirection().x > 0)
            {
                fromPosition.x -= mOffsetX;
            }
            else
            {
                fromPosition.x += mOffsetX;
            }
            fromPosition.y += mOffsetY;
            // Moves a fraction of the remaining gap each frame. With smoothing 5 and a 0.02 s
            // frame, that is 10%, so the pet slows as it nears the target point.
            Vector3 go = Vector3.Lerp(mPetObj.GetPosition(), fromPosition, smoothing * Time.deltaTime);
            // Ignores tiny horizontal steps so the pet does not flip direction from jitter near
            // the target.
            if (Mathf.Abs(mPetObj.GetPosition().x - go.x) > 0.001f)
            {
                if (mPetObj.GetPosition().x < go.x)
                {
                    if (!mPetObj.mbRight)
                        mPetObj.SetDirection(1, false);
                }
                else
                {
                    if (mPetObj.mbRight)
                        mPetObj.SetDirection(-1, false);
                }
            }
            mPetObj.SetPosition(go);
            mPetObj.OnPositionChanged();
            // Within about 3.16 units (a squared distance under 10), the pet counts as settled. It
            // snapshots the owner's position and turns to face the owner.
            if ((mPetObj.GetPosition() - fromPosition).sqrMagnitude < 10)
            {
                mCurPos = mPetObj.GetOwner().GetPosition();
                mPetObj.SetLookDirection(mPetObj.GetOwner().GetPosition(), false);
            }
            #endregion
        }
        else
        {
            // Idle animations only start between mSpaceTime and mSleepSpaceTime seconds after the
            // owner last moved, for example 5 to 10 s in town.
            if (mCurTime + mSpaceTime <= Time.time && mCurTime + mSleepSpaceTime >= Time.time)//出現動作
            {
                StartAnimator();
            }

            // mbSleeping makes the looped quiet animation start once, rather than every frame.
            if (mCurTime + mSleepSpaceTime <= Time.time && !mbSleeping)//進入睡眠狀態
            {
                string quietAnim = (string)mPetObj.mConfigRecord["QUIET_ANIM"];
                if (!string.IsNullOrEmpty(quietAnim))
                {
                    mPetObj.PlayAnim(quietAnim, true);
                }
                mbSleeping = true;
            }
        }
        return true;
    }

    public override void OnAnimFinish()
    {
        mbPlayAniming = false;
        // Chains the next idle animation only while the owner is still where the pet settled and
        // the idle window is open.
        if (mCurPos == mPetObj.GetOwner().GetPosition() && 
            mCurTime + mSpaceTime <= Time.time && mCurTime + mSleepSpaceTime >= Time.time)//出現動作
        {
            StartAnimator();
        }
    }

    private void StartAnimator()
    {
        mbPlayAniming = true;
        // The integer overload excludes the upper bound, so num is 0 to 100.
        int num = Random.Range(0, 101);//隨機出現機率0~100
        int index = 1;
        // Weighted pick over ANIM_1..ANIM_3 using cumulative PERCENT bands. With PERCENT_1=30 and
        // PERCENT_2=50, num 0–29 picks 1 and 30–79 picks 2. If no band matches, index stays 1.
        for (var i = 1; i < 4; i++)
        {
            string animName = (string)mPetObj.mConfigRecord["ANIM_" + i];
            if (animName != null && animName != string.Empty)
            {
                int lastSpaceNum = 0;
                for (var j = 1; j < i; j++)
                {
                    lastSpaceNum += (int)mPetObj.mConfigRecord["PERCENT_" + j];
                }
                int nowSpaceNum = (int)mPetObj.mConfigRecord["PERCENT_" + i];

                if (lastSpaceNum <= num && num < lastSpaceNum + nowSpaceNum)
                {
                    index = i;
                    break;
                }
            }
        }

        string actName = (string)mPetObj.mConfigRecord["ANIM_" + index];
        if (actName != null && actName != string.Empty)
        {
            mPetObj.PlayAnim(actName, false);
        }
        else
        {
            // With nothing to play, the flag is cleared so Update resumes following and idle
            // checks.
            mbPlayAniming = false;
        }
    }
}
