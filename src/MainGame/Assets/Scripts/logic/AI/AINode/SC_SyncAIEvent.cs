/*
 * Applies a synced AI command to the object whose ID is given. START runs the named AI with this
 * event's full data as its parameters. Otherwise the named AI is stopped, but only if it is the
 * object's current AI.
 */
using Logic;
using UnityEngine;

public class SC_SyncAIEvent : Logic.CEvent
{
    public override bool _DoEvent()
    {
        ActiveObject obj = ObjectManager.Self.GetObject((int)get("ID")) as ActiveObject;
        if (obj != null)
        {
            string aiName = (string)get("AI_NAME");
            if ((bool)get("START"))
            {
                //用指定的参数运行特定的AI
                tEvent eve = obj.StartAI(aiName);
                if (eve != null)
                {
                    // Passes on every field of this event's data, including ID and START, to the
                    // new AI.
                    eve.setData(getData());
                    eve.DoEvent();
                }
            }
            else
            {
                if (obj.mCurrentAI != null && obj.mCurrentAI.GetEventName() == aiName)
                    obj.StopAI();
            }
        }
        return true;
    }
}
