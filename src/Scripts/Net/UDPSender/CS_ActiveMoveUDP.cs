/*
 * Sends an SC_ActiveMove-shaped move event over UDP by routing Start to tUDPSyncEvent.Start.
 */
using Logic;

/// <summary>
/// 代替发出的移动
/// </summary>
public class CS_ActiveMoveUDP : SC_ActiveMove
{
    public CS_ActiveMoveUDP()
    {

    }

    public override void Start()
    {
        tUDPSyncEvent.Start(this);
    }
}
