/*
 * Resumes an object's paused AI when the server says so. If its current AI is an unfinished
 * pausing wait, every buffer that pauses AI is finished and cleared. Animation speed then returns
 * to 1 and the wait ends.
 */
using Logic;

public class SC_NotifyContinueAI : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("ID");
        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            AI_PausingWait ai = obj.mCurrentAI as AI_PausingWait;
            if (ai != null && !ai.GetFinished())
            {
                foreach (GameBuffer b in obj.mAffectList)
                {
                    if (b != null && !b.GetFinished() && b.NeedPauseAI())
                        b.Finish();
                }
                // 把状态暂停的状态去掉
                obj.RemoveFinishedAffectedBuffer();
                obj.mAnim.SetSpeed(1.0f);
                ai.Finish();
            }
        }
        return true;
    }
    public SC_NotifyContinueAI()
    {

    }
};
