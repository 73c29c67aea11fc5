using System.Net;

// The UDP channel of the game server (position, move and skill sync): one net for the whole client, msUDPMsgNet;
// each frame ProcessReceive hands every datagram that arrived to OnReceiveMsg
public abstract class UDPMessageNet
{
    public const int MAX_UDP_MSG_SIZE = 1400;

    static public UDPMessageNet msUDPMsgNet = null;

    protected UDPNet mNet = new UDPNet();
    protected DataBuffer mRevData = new DataBuffer(MAX_UDP_MSG_SIZE + 16);

    static public void Init(UDPMessageNet udpNet)
    {
        msUDPMsgNet = udpNet;
    }

    static public void Connect(string ip, int port)
    {
        msUDPMsgNet.mNet.InitNet(IPAddress.Parse(ip), port);
    }

    static public void Send(DataBuffer data, int beginPos, int size)
    {
        msUDPMsgNet.mNet.SendData(data.mData, beginPos, size);
    }

    static public void Close()
    {
        if (msUDPMsgNet != null)
        {
            msUDPMsgNet.mNet.Close();
        }
    }

    public void ProcessReceive()
    {
        int size = mNet._AsynReceiveData(ref mRevData.mData, 0, mRevData.mData.Length, 0);
        while (size > 0)
        {
            OnReceiveMsg(mRevData, size);
            size = mNet._AsynReceiveData(ref mRevData.mData, 0, mRevData.mData.Length, 0);
        }
    }

    public abstract void OnReceivePacket(DataBuffer revPacket, int packetSize);

    public abstract void OnReceiveMsg(DataBuffer revData, int revSize);
}
