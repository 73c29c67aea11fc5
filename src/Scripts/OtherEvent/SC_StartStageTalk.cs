/*
 * Starts the given stage talk; a talk index of zero or below is ignored.
 */
using Logic;

public class SC_StartStageTalk : CEvent
{
    public override bool _DoEvent()
    {
        int talkIndex = get("TALK_INDEX");
        if (talkIndex > 0)
        {
            UI.StartStageTalk(talkIndex, null);
        }
        return true;
    }
};
