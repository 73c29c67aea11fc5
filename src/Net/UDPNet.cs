using Logic;
using System.Net;
using System.Net.Sockets;

// A UDP socket bound to one server address: sends datagrams there and reads the ones that came back without blocking
public class UDPNet
{
    Socket mSocket = null;

    public void InitNet(IPAddress address, int port)
    {
        Close();
        mSocket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        mSocket.Connect(new IPEndPoint(address, port));
    }

    public int SendData(byte[] data, int beginPos, int size)
    {
        if (mSocket == null)
        {
            LOG.logError("UDP net not init, send fail");
            return 0;
        }
        try
        {
            return mSocket.Send(data, beginPos, size, SocketFlags.None);
        }
        catch (SocketException e)
        {
            LOG.logError("UDP send fail >" + e.Message);
            return 0;
        }
    }

    // returns the size of one datagram read into data, 0 when none arrived within waitMilliSecond
    public int _AsynReceiveData(ref byte[] data, int beginPos, int size, int waitMilliSecond)
    {
        if (mSocket == null || !mSocket.Poll(waitMilliSecond * 1000, SelectMode.SelectRead))
        {
            return 0;
        }
        try
        {
            return mSocket.Receive(data, beginPos, size, SocketFlags.None);
        }
        catch (SocketException e)
        {
            LOG.logWarn("UDP receive fail >" + e.Message);
            return 0;
        }
    }

    public void Close()
    {
        if (mSocket != null)
        {
            mSocket.Close();
            mSocket = null;
        }
    }
}
