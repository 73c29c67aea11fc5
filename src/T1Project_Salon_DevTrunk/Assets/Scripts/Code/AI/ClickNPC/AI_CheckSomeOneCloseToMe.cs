/*
 * Polls on each update until the owner is within 200 units of the target. Then it turns the owner
 * toward the target, starts the owner's click-event AI and ends its own update.
 */
using UnityEngine;

public class AI_CheckSomeOneCloseToMe : ObjectAI
{
    public BaseObject mTarget;

    public AI_CheckSomeOneCloseToMe()
    {
    }

    public override void SetTarget(BaseObject obj)
    {
        mTarget = obj;
    }

    public override bool _DoEvent()
    {
        StartUpdate();

        return true;
    }

    public override bool Update(float secondTime)
    {
        if (mOwner != null && mTarget != null)
        {
            Vector3 fromPosition = mOwner.GetPosition();
            Vector3 toPosition = mTarget.GetPosition();
            float mag = Vector3.Distance(fromPosition, toPosition);
            if (mag <= 200f)
            {
                Vector3 dir = toPosition - fromPosition;
                FindEnemy(dir);
                return false;
            }
        }
        return true;
    }

    private void FindEnemy(Vector3 dir)
    {
        mOwner.PlayBattleIdleAnim(false);
        mOwner.SetDirection(dir.x, false);

        // The owner is cast to NpcObject, so this expects an NPC owner; a returned AI is run at
        // once.
        ObjectAI ai = mOwner.StartAI(((NpcObject)mOwner).mClickEvent);
        if (ai != null)
        {
            ai.DoEvent();
        }

        WaitTime(1f);
    }
}
