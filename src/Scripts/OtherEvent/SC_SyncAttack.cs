/*
 * Replays a server-reported attack: the object snaps to the sent position and casts the skill at
 * level 1 with no target; unknown objects are skipped.
 */
using Logic;
using UnityEngine;

public class SC_SyncAttack : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("OBJECT_ID");

        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            int skillId = get("SKILL");

            Vector3 pos = new Vector3((float)get("X"), (float)get("Y"), 0.0f);
            obj.SetPositionByServer(pos);

            Skill skill = obj.DoSkill(skillId, null, null, 1);
            if (skill != null)
                skill.DoEvent();
        }
        return true;
    }
};
