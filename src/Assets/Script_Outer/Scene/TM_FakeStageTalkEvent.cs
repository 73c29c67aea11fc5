/*
 * Pauses for half a second and then finishes. On finishing it runs the stored talk event if that
 * event is unfinished, and tells UI that the stage talk is over.
 */
using UnityEngine;

class TM_FakeStageTalkEvent : Logic.CEvent
{
    public override bool _DoEvent()
    {
        WaitTime(0.5f);
        return base._DoEvent();
    }

    public override void _OnTimeOver()
    {
        base._OnTimeOver();
        Finish();
    }

    public override bool _OnFinish()
    {
        Logic.tEvent talkEvent = getObject(string.Empty) as Logic.tEvent;
        if (talkEvent != null && !talkEvent.GetFinished())
            talkEvent.DoEvent();

        UI.OnStageTalkFinish(this);
        return base._OnFinish();
    }
}
