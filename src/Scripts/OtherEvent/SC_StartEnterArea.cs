/*
 * Moves the player into a new area. It reveals and starts hidden living objects whose area id does
 * not exceed the new one. It then finishes any earlier area-entry node and runs a new one with the
 * area bounds, talk and next direction.
 */
using Logic;
using UnityEngine;

public class SC_StartEnterArea : CEvent
{
    public override bool _DoEvent()
    {
        if (Character.Self != null)
        {
            Character.Self.mAreaID = get("AREA_ID");

            // 重新激活加载区域物件
            foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
            {
                // Item drops and the Character itself are never revealed here.
                if (!obj.IsDead() && !obj.mbVisible && obj.mAreaID <= Character.Self.mAreaID
                    && !(obj is ItemDropObject))
                {
                    if (obj is Character)
                        continue;
                    obj.SetVisible(true);
                    obj.Start();
                }
            }

            if (Character.msEnterAreaEvent != null)
                Character.msEnterAreaEvent.Finish();

            Node_CharacterStartEnterArea n = EventCenter.Start("Node_CharacterStartEnterArea") as Node_CharacterStartEnterArea;
            n.mOwner = Character.Self;
            n.mAreaMin.x = get("MIN_X");
            n.mAreaMin.y = get("MIN_Y");
            n.mAreaMax.x = get("MAX_X");
            n.mAreaMax.y = get("MAX_Y");
            n.mStageTalk = get("STATGE_TALK");
            n.mNextAreaDir = (eGoDirection)(int)get("GO_DIR");

            // Stored so the next area entry can finish this node first.
            Character.msEnterAreaEvent = n;
            n.Run();

        }
        return true;
    }
};
