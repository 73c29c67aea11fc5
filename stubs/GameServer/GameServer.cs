// Stands in for the game's login and game server: accepts the client on 127.0.0.1, decodes its events with the
// client's own net classes (Logic.EventCenter.RestoreMsg/SerializeMsg) and answers its requests
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Logic;

public class GameServer
{
    public EventCenter mEventCenter = new EventCenter();

    TcpListener mListener = null;
    List<GameClientNet> mClientList = new List<GameClientNet>();

    // listens on port (0: a free one) and returns the port it listens on
    public int Start(int port)
    {
        mListener = new TcpListener(IPAddress.Loopback, port);
        mListener.Start();
        port = ((IPEndPoint)mListener.LocalEndpoint).Port;
        LOG.log("Game server listen on 127.0.0.1:" + port.ToString());
        return port;
    }

    public void Process(float secondTime)
    {
        while (mListener.Pending())
        {
            GameClientNet client = new GameClientNet(this, mListener.AcceptSocket());
            LOG.log("Client connected > " + client.GetIP() + ":" + client.GetPort().ToString());
            mClientList.Add(client);
        }
        foreach (GameClientNet client in mClientList.ToArray())
        {
            client.Process(secondTime);
            if (!client.IsConnected())
            {
                LOG.log("Client closed > " + client.GetIP() + ":" + client.GetPort().ToString());
                mClientList.Remove(client);
            }
        }
    }

    public void Stop()
    {
        foreach (GameClientNet client in mClientList)
        {
            client.Close();
        }
        mClientList.Clear();
        mListener.Stop();
    }

    // the answer to a request, under the request's id
    public tEvent Answer(tEvent request)
    {
        tEvent resp = mEventCenter.StartDefaultEvent(request.GetEventName());
        resp.mNetID = request.mNetID;
        resp.mbNetResp = true;
        LOG.logWarn("No answer for > " + request.GetEventName());
        resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
        resp.set("ERROR", "Server has no answer for " + request.GetEventName());
        return resp;
    }
}

// one client's connection: its requests are answered, its other events only logged
public class GameClientNet : TcpClientNet
{
    GameServer mServer;

    public GameClientNet(GameServer server, Socket socket)
    {
        mServer = server;
        mEventCenter = server.mEventCenter;
        mSocket = socket;
        mSocket.NoDelay = true;
        IPEndPoint address = (IPEndPoint)socket.RemoteEndPoint;
        mIP = address.Address.ToString();
        mPort = address.Port;
    }

    public override bool OnReceive(ref DataBuffer data, int target)
    {
        tEvent evt = mEventCenter.RestoreMsg(ref data, 0, target);
        if (evt == null)
        {
            return false;
        }
        evt.Dump();
        bool bSucceed = true;
        if (evt.mNetID != 0 && !evt.mbNetResp)
        {
            tEvent resp = mServer.Answer(evt);
            bSucceed = SendEvent(resp);
            resp.Free();
        }
        evt.Free();
        return bSucceed;
    }
}
