
/// <summary>
/// Loops every 3 seconds: each timeout sends CS_HeartBeat, resets this event and reruns _DoEvent.
/// </summary>
public class TM_TickTestNet : Logic.CEvent
{
    public override bool _DoEvent()
    {
        WaitTime(3.0f);
        return true;
    }

    public override void _OnTimeOver()
    {
        Logic.tEvent e = Net.StartEvent("CS_HeartBeat");
        e.Send();
        SetFinished(false);
        DoEvent();
    }

}
