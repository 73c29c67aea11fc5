/*
 * Moves the owner to mTargetPos with the run animation, then finishes. MoveTo gets this AI as its
 * callback, so arrival calls CallBack, which calls Finish. If mTarget was never set, _DoEvent
 * finishes at once and returns false. On finish, a stored finish event is notified; with none, the
 * AI restarts, but only while this is still the owner's current AI.
 */
using Logic;
using UnityEngine;

public class AI_MoveTo : ObjectAI
{
    public Vector3 mTargetPos;

    public ObjectAI mFinishEvent;

    public BaseObject mTarget;

    public override void InitData()
    {
        base.InitData();
        this.mTarget = null;
        this.mFinishEvent = null;
    }

    public override void SetTarget(BaseObject obj)
    {
        this.mTarget = obj;
    }

    public override bool AllowPlayAnimation(string animName)
    {
        // Allows only the run animation, and only while it is not already playing.
        return this.GetOwner().GetCurrentAnimName() != CommonParam.RunAnimName && animName == CommonParam.RunAnimName;
    }

    public override bool _DoEvent()
    {
        if (this.mTarget == null)
        {
            this.Finish();
            return false;
        }
        this.GetOwner().MoveTo(this.mTargetPos, this, null);
        if (this.GetOwner().GetCurrentAnimName() != CommonParam.RunAnimName)
        {
            this.GetOwner().PlayAnim(CommonParam.RunAnimName, true);
        }
        return true;
    }

    public override bool _OnFinish()
    {
        // The field is cleared before the callback runs, so the event fires at most once.
        Logic.tEvent finishEvent = this.mFinishEvent;
        this.mFinishEvent = null;
        if (this.IsNowAI())
        {
            if (finishEvent != null)
            {
                finishEvent.CallBack(this);
            }
            else
            {
                this.RestartAI(0f);
            }
        }
        return true;
    }

    public override void CallBack(object caller)
    {
        this.Finish();
    }
}
