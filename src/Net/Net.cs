using Logic;

// The client's network: the connection to the login server, then the game server (one at a time),
// over which the net events registered here are sent and the server's events come back
public class Net
{
    static public EventCenter gNetEventCenter = null;
    // the request sent last, timed out by Net_CloseEvent when the connection closes before it is answered
    static public Logic.tNetEvent mLastSendEvent = null;

    static public void Init()
    {
        gNetEventCenter = EventCenter.Self;
    }

    static public void Register(string eventName, tEventFactory factory)
    {
        gNetEventCenter.RegisterEvent(eventName, factory);
    }

    static public tEvent StartEvent(string eventName)
    {
        return gNetEventCenter.StartEvent(eventName);
    }

    static public tEvent Start(string eventName)
    {
        return StartEvent(eventName);
    }

    // connects to ip:port, trying autoReconnectCount times fReconnectDelayTime apart; then runs connectFinishEvent,
    // or starts the event named connectFailEvent; the event named closeEvent is started when the server closes it
    // (both with IP and PORT); bUseSSL: the server stand-in speaks plain TCP
    static public void StartConnect(string ip, int port, bool bUseSSL, tEvent connectFinishEvent, string closeEvent,
        string connectFailEvent, int autoReconnectCount, float fReconnectDelayTime = 6.0f)
    {
        Stop();
        TcpClientNet net = new TcpClientNet();
        net.mEventCenter = gNetEventCenter;
        gNetEventCenter.mNetTool = net;
        net.StartConnect(ip, port, connectFinishEvent, closeEvent, connectFailEvent, autoReconnectCount, fReconnectDelayTime);
    }

    static public void Stop()
    {
        if (gNetEventCenter != null && gNetEventCenter.mNetTool != null)
        {
            gNetEventCenter.mNetTool.Close();
            gNetEventCenter.mNetTool = null;
        }
        mLastSendEvent = null;
    }

    // a server address as the login server sends it: the IPv4 address in the low 32 bits, the port above them
    static public bool ParseIp(ulong netAddress, out string ip, out int port)
    {
        long address = (long)(netAddress & 0xFFFFFFFF);
        port = (int)((netAddress >> 32) & 0xFFFF);
        ip = new System.Net.IPAddress(address).ToString();
        return address != 0 && port > 0;
    }
}
