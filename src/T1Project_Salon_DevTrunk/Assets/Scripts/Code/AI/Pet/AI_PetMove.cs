/*
 * Keeps a walking pet near a target object, using the movement it inherits from AI_MoveTo.
 * _DoEvent reads the follow distance from global config, issues a first Move and starts updates.
 * Each Update then measures the distance to the target. Beyond mDistance+10, it re-issues Move
 * unless an animation is playing, and it resets the idle timer. Within that range, after
 * mSpaceTime seconds it starts weighted random idle animations, which OnAnimFinish chains until
 * the target leaves. Move picks a ground point behind the target: it walks there when on the same
 * path, and otherwise places the pet there directly.
 */
using UnityEngine;

public class AI_PetMove : AI_MoveTo
{
    private PetObject mPetObj;
    private float mCurTime;
    private bool mbPlayAniming;//是否正在播放动作
    private bool mbStartPlayAnim;//是否已开始随机播放动作
    private bool mbRunning;//是否正在移动
    private float mDistance = 200;
    private float mSpaceTime = 5f;

    public AI_PetMove()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mDistance = 200;
        mPetObj = null;
        mSpaceTime = 5f;
        mCurTime = 0;
        mbPlayAniming = false;
        mbStartPlayAnim = false;
        mbRunning = false;
    }

    /// <summary>
    /// Only stores the target; Move computes the actual destination.
    /// </summary>
    public override void SetTarget(BaseObject obj)
    {
        mTarget = obj;
    }

    /// <summary>
    /// Accepts every animation name.
    /// </summary>
    public override bool AllowPlayAnimation(string animName)
    {
        return true;
    }

    public override bool _DoEvent()
    {
        if (mTarget == null)
        {
            Finish();
            return false;
        }
        // The config value is unboxed as float, so it must be stored as one.
        mDistance = (float)DataCenter.mGlobalConfig.GetData("PET_DISTANCE", "VALUE");
        mPetObj = GetOwner() as PetObject;
        if (mPetObj == null)
        {
            return false;
        }
        mCurTime = Time.time;
        mbPlayAniming = false;
        mbStartPlayAnim = false;
        mbRunning = false;
        Move();
        StartUpdate();
        return true;
    }

    public override bool Update(float secondTime)
    {
        if (mTarget == null || mTarget.IsDead())
        {
            return false;
        }

        // The 10-unit margin stops Move being re-issued once the pet arrives about mDistance away.
        // For mDistance 200, anything within 210 counts as close (squared threshold 44100).
        if ((mTarget.GetPosition() - mPetObj.GetPosition()).sqrMagnitude < (mDistance + 10) * (mDistance + 10))
        {
            // Starts idle animations once per stay in range, after mSpaceTime seconds.
            // mbStartPlayAnim then lets OnAnimFinish keep chaining them.
            if (!mbStartPlayAnim && mCurTime <= Time.time - mSpaceTime)
            {
                mbStartPlayAnim = true;
                StartAnimator();
            }
        }
        else
        {
            // Leaving range stops chaining. Move is re-issued every frame that no animation is
            // playing.
            mbStartPlayAnim = false;
            mCurTime = Time.time;
            if (!mbPlayAniming)
            {
                Move();
            }
        }
        return true;
    }

    public override void OnAnimFinish()
    {
        mbPlayAniming = false;
        // Plays the next idle animation while the pet is still in its idle phase.
        if (mbStartPlayAnim)
        {
            StartAnimator();
        }
    }

    private void StartAnimator()
    {
        if (mTarget == null) return;
        mbPlayAniming = true;
        // Same band pick as in the flying pet: num 0–100 is matched against cumulative
        // PERCENT_1..PERCENT_3 ranges, and index defaults to 1.
        int num = Random.Range(0, 101);//隨機出現機率0~100
        int index = 1;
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
            mbPlayAniming = false;
        }
    }

    private void Move()
    {
        ActiveObject activeObject = mTarget as ActiveObject;
        // No new destination is chosen while the target is in the air.
        if (activeObject.IsJumping()) return;
        LinePath walkGround = activeObject.mWalkGround;
        if (walkGround == null) return;
        // The horizontal offset shrinks as mRakeRatio grows. For example, mDistance 200 with ratio
        // 1 gives 100.
        float dist = mDistance / (1 + walkGround.mRakeRatio);
        // Places the point on the side opposite the target's facing, that is, behind it.
        float tx = activeObject.GetPosition().x + (activeObject.mbRight ? -dist : dist);
        Vector2 inter;
        // If that x is off the line, the pet heads for the target's own position instead.
        if (walkGround.IsInLine(tx))
            walkGround.Intersect(tx, out inter);
        else
            inter = new Vector2(activeObject.GetPosition().x, activeObject.GetPosition().y);
        mTargetPos = new Vector3(inter.x, inter.y, 0);

        // On a shared path the pet walks via the base move to mTargetPos. Otherwise it is placed
        // there at once, finishes the move and adopts the target's ground height.
        if (activeObject.IsSamePath(GetOwner()))
        {
            mbRunning = true;
            base._DoEvent();
        }
        else
        {
            GetOwner().SetPosition(mTargetPos);
            OnMoveEnd();
            PetObject owner = GetOwner() as PetObject;
            if (owner != null)
            {
                owner.ModifyGroundHeight(activeObject.mWalkGround);
            }
        }
    }

    /// <summary>
    /// Runs after a walk or an instant placement, turning the pet to face the target.
    /// </summary>
    public override bool OnMoveEnd()
    {
        mbRunning = false;
        mPetObj.SetLookDirection(mTarget.GetPosition(), false);
        return false;
    }
}
