/*
 * Chases a target using the base move-to logic and, once within the hunt skill's bound, casts
 * mDevoiurSkillId on it. _DoEvent attacks at once if the target is already in range; otherwise it
 * starts moving and locks the AI. Each Update either finishes once CheckAttackTarget succeeds or
 * re-aims the move at the target's current position. The lock is cleared on attack, on a dead or
 * missing target, and on finish.
 */
using UnityEngine;

public class AI_HuntPrey : AI_MoveTo
{
    public int mDistributedOpId;
    public int mDevoiurSkillId;
    private float mOffTargetDistance = 10;
    private bool mLockAI = false;
    private int mHuntSkillIndex = 5008;

    public System.Action mOnComplete;

    public override float AffectSpeed() { return 0; }
    public override bool LockAI() { return mLockAI; }

    public override void SetTarget(BaseObject obj)
    {
        mTarget = obj;
    }

    public override bool _DoEvent()
    {
        // Try to run to target, if can not, just do skill
        mTargetPos = mTarget.GetPosition();
        // The range comes from the bound of skill 5008, while the skill actually cast is
        // mDevoiurSkillId.
        mOffTargetDistance = GetOwner().SkillBound(mHuntSkillIndex);
        if (mOffTargetDistance <= 0.01f)
            LOG.logError("Attack bound is zero, skill>" + mHuntSkillIndex);

        if (!CheckAttackTarget())
        {
            base._DoEvent();
            mLockAI = true;
            StartUpdate();
        }

        return true;
    }

    public virtual bool CheckAttackTarget()
    {
        // Returning true also covers a null or dead target, which ends the hunt without casting.
        if (mTarget != null && !mTarget.IsDead())
        {
            float dist = Vector3.Distance(GetOwner().GetPosition(), mTarget.GetPosition());
            if (dist < mOffTargetDistance)
            {
                mLockAI = false;
                Skill skill = GetOwner().DoSkill(mDevoiurSkillId, mTarget, null, 1);
                if (skill != null)
                {
                    skill.DoEvent();
                }

                return true;
            }
        }
        else
        {
            mLockAI = false;
            return true;
        }

        return false;
    }

    public override bool _OnFinish()
    {
        mLockAI = false;

        return base._OnFinish();
    }

    public override bool Update(float secondTime)
    {
        // The target is cast to ActiveObject, so it must be one. When either side has no walk
        // ground, or they stand on different walk paths, the route is rebuilt without trying to
        // attack.
        ActiveObject activeObject = mTarget as ActiveObject;
        //mTarget可能會换岸(在浮台上被NPC主动拉下去),换岸之后需要重新评估路径
        if (activeObject.mWalkGround == null || GetActive().mWalkGround == null || 
            activeObject.mWalkGround.mWalkPath != GetActive().mWalkGround.mWalkPath)
        {
            mTargetPos = mTarget.GetPosition();
            mOffTargetDistance = GetOwner().SkillBound(mHuntSkillIndex);
            base._DoEvent();
            return true;
        }

        if (CheckAttackTarget())
        {
            Finish();
            return false;
        }

        mTargetPos = mTarget.GetPosition();
        mOffTargetDistance = GetOwner().SkillBound(mHuntSkillIndex);
        base._DoEvent();
        return true;
    }
}
