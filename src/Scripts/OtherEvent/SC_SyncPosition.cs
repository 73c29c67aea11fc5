/*
 * Applies a server position and action state to an object, read from array fields.
 */
using Logic;
using UnityEngine;

public class SC_SyncPosition : tArrayDataNetEvent
{
    public override bool _DoEvent()
    {
        int i_id = get(0);
        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            int action = get(4);

            // For a hit-fly-stiff update, the sync is dropped while the object's skill still must
            // send damage and has not finished applying, or while an unbreakable flight runs.
            if (action == (int)ActionState.ACTION_HIT_FLY_STIFF)
            {
                Skill skill = obj.mCurrentAI as Skill;
                if (skill != null && skill.mbNeedSendDamage && !skill.IsApplyFinish())
                {
                    return true;
                }

                AI_HitFlyStiff flyStiff = obj.mCurrentAI as AI_HitFlyStiff;
                if (flyStiff != null && !flyStiff.mbCanBreak && !flyStiff.GetFinished())
                    return true;
            }

            // Field 7 says whether fields 1 and 2 hold a position to apply.
            if ((bool)get(7))
            {
                Vector3 pos = new Vector3((float)get(1), (float)get(2), 0.0f);
                obj.SetPositionByServer(pos);
            }

            obj.ChangeAction((ActionState)action);
        }
        return true;
    }
};
