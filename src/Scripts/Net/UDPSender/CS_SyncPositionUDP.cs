/// <summary>
/// Sends an SC_SyncPosition-shaped event over UDP by overriding Start to call tUDPSyncEvent.Start.
/// </summary>
public class CS_SyncPositionUDP : SC_SyncPosition
{
    public CS_SyncPositionUDP()
    {
    }

    public override void Start()
    {
        tUDPSyncEvent.Start(this);
    }
}
