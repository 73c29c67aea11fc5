// Stands in for the game's login and game server: accepts the client on 127.0.0.1, decodes its events with the
// client's own net classes (Logic.EventCenter.RestoreMsg/SerializeMsg) and answers its requests
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Logic;

public partial class GameServer
{
    // fills the answer (its fields, RESULT) to a request of one client; may send the client other events first
    // (client.SendEvent) or after the answer (client.mAfterAnswerList)
    public delegate void AnswerFunction(GameClientNet client, tEvent request, tEvent resp);
    // takes an event of one client that is no request (nothing goes back)
    public delegate void EventFunction(GameClientNet client, tEvent evt);
    // told of a client whose connection closed (`+=` a job's function)
    public delegate void ClientFunction(GameClientNet client);
    public ClientFunction mClientClosedFunction = null;
    // what goes on with the server's time (the fights), each Process
    public delegate void ProcessFunction(float secondTime);

    public EventCenter mEventCenter = new EventCenter();
    public LoginServer mLoginServer = null;
    public ProcessFunction mProcessFunction = null;

    Dictionary<string, AnswerFunction> mAnswerMap = new Dictionary<string, AnswerFunction>();
    Dictionary<string, EventFunction> mEventMap = new Dictionary<string, EventFunction>();

    TcpListener mListener = null;
    List<GameClientNet> mClientList = new List<GameClientNet>();
    // its settings: GameServer.txt beside the program, NAME=VALUE a line (PORT, and what a new role has)
    public Dictionary<string, string> mSettingMap = new Dictionary<string, string>();
    DateTime mStartTime = DateTime.UtcNow;

    public GameServer()
    {
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "GameServer.txt")))
        {
            int equal = line.IndexOf('=');
            if (equal > 0)
            {
                mSettingMap[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
            }
        }
        mLoginServer = new LoginServer(this);
        RegisterRoleServer();
        RegisterMiscServer();
        RegisterFriendServer();
        RegisterCashServer();
        RegisterTownServer();
        RegisterTownSceneServer();
        RegisterTaskServer();
        RegisterMailServer();
        RegisterShopServer();
        RegisterGuildServer();
        RegisterGuildStageServer();
        RegisterGuildTreasureServer();
        RegisterGuildBattleServer();
        RegisterBattleServer();
        RegisterStageServer();
        RegisterSkillServer();
        RegisterPetServer();
        RegisterGeniusServer();
        RegisterSignServer();
        RegisterDailyMissionServer();
        RegisterLotteryServer();
        RegisterActivityServer();
        RegisterTroopServer();
        RegisterChatServer();
        RegisterRankingServer();
        RegisterOtherPlayerServer();
        RegisterEquipServer();
        RegisterPVPServer();
        RegisterCultivateServer();
        RegisterGoldMineServer();
        RegisterFashionServer();
        RegisterTitleServer();
        RegisterClimbTowerServer();
        RegisterArenaServer();
        RegisterHangUpServer();
        RegisterWorldBossServer();
        RegisterWorldBattleServer();
        RegisterActivityStageServer();
        RegisterEscortServer();
        RegisterWaBaoServer();
    }

    // each job family's answers register here from its own file (partial GameServer: RoleServer.cs, MiscServer.cs, ...)
    partial void RegisterRoleServer();
    partial void RegisterMiscServer();
    partial void RegisterFriendServer();
    partial void RegisterCashServer();
    partial void RegisterTownServer();
    partial void RegisterTownSceneServer();
    partial void RegisterTaskServer();
    partial void RegisterMailServer();
    partial void RegisterShopServer();
    partial void RegisterGuildServer();
    partial void RegisterGuildStageServer();
    partial void RegisterGuildTreasureServer();
    partial void RegisterGuildBattleServer();
    partial void RegisterBattleServer();
    partial void RegisterStageServer();
    partial void RegisterSkillServer();
    partial void RegisterPetServer();
    partial void RegisterGeniusServer();
    partial void RegisterSignServer();
    partial void RegisterDailyMissionServer();
    partial void RegisterLotteryServer();
    partial void RegisterActivityServer();
    partial void RegisterTroopServer();
    partial void RegisterChatServer();
    partial void RegisterRankingServer();
    partial void RegisterOtherPlayerServer();
    partial void RegisterEquipServer();
    partial void RegisterPVPServer();
    partial void RegisterCultivateServer();
    partial void RegisterGoldMineServer();
    partial void RegisterFashionServer();
    partial void RegisterTitleServer();
    partial void RegisterClimbTowerServer();
    partial void RegisterArenaServer();
    partial void RegisterHangUpServer();
    partial void RegisterWorldBossServer();
    partial void RegisterWorldBattleServer();
    partial void RegisterActivityStageServer();
    partial void RegisterEscortServer();
    partial void RegisterWaBaoServer();

    // a setting's value, empty when GameServer.txt has none
    public string GetSetting(string name)
    {
        string value;
        return mSettingMap.TryGetValue(name, out value) ? value : string.Empty;
    }

    public int GetIntSetting(string name)
    {
        int value;
        int.TryParse(GetSetting(name), out value);
        return value;
    }

    // the server's clock (UTC): the real time, or with CLOCK=HH:MM in its settings that time of the day the server
    // started, going on from there, so that a try reaches the timed activities (the client takes it as the server's time)
    public DateTime Now()
    {
        TimeSpan clock;
        if (!TimeSpan.TryParse(GetSetting("CLOCK"), out clock))
        {
            return DateTime.UtcNow;
        }
        return mStartTime.Date + clock + (DateTime.UtcNow - mStartTime);
    }

    // a second answer registered under a name runs after the first, on the same answer event
    public void Register(string requestName, AnswerFunction answer)
    {
        AnswerFunction first;
        if (mAnswerMap.TryGetValue(requestName, out first))
        {
            answer = first + answer;
        }
        mAnswerMap[requestName] = answer;
    }

    // as with the answers, a second function registered for an event runs after the first (the town's walking, a fight's)
    public void RegisterEvent(string eventName, EventFunction function)
    {
        EventFunction first;
        if (mEventMap.TryGetValue(eventName, out first))
        {
            function = first + function;
        }
        mEventMap[eventName] = function;
    }

    public void OnEvent(GameClientNet client, tEvent evt)
    {
        EventFunction function;
        if (mEventMap.TryGetValue(evt.GetEventName(), out function))
        {
            function(client, evt);
        }
    }

    // listens on port (0: a free one) and returns the port it listens on
    public int Start(int port)
    {
        mListener = new TcpListener(IPAddress.Loopback, port);
        mListener.Start();
        port = ((IPEndPoint)mListener.LocalEndpoint).Port;
        LOG.log("Game server listen on 127.0.0.1:" + port.ToString());
        return port;
    }

    // the address that the client connects to, as the login server sends it (Net.ParseIp): IPv4 low, port above
    public ulong GetNetAddress()
    {
        IPEndPoint address = (IPEndPoint)mListener.LocalEndpoint;
        return BitConverter.ToUInt32(address.Address.GetAddressBytes(), 0) | ((ulong)address.Port << 32);
    }

    public string GetAddressText()
    {
        return mListener.LocalEndpoint.ToString();
    }

    // the players in the game: the connections that entered it with an account
    public int GetOnlineCount()
    {
        int count = 0;
        foreach (GameClientNet client in mClientList)
        {
            if (client.mAccount != null)
            {
                ++count;
            }
        }
        return count;
    }

    // a stopped server (Stop, until Start again) processes nothing
    public void Process(float secondTime)
    {
        if (mListener == null)
        {
            return;
        }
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
                if (mClientClosedFunction != null)
                {
                    mClientClosedFunction(client);
                }
            }
        }
        if (mProcessFunction != null)
        {
            mProcessFunction(secondTime);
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
        mListener = null;
    }

    // the answer to a request, under the request's id
    public tEvent Answer(GameClientNet client, tEvent request)
    {
        tEvent resp = mEventCenter.StartDefaultEvent(request.GetEventName());
        resp.mNetID = request.mNetID;
        resp.mbNetResp = true;
        AnswerFunction answer;
        if (mAnswerMap.TryGetValue(request.GetEventName(), out answer))
        {
            answer(client, request, resp);
            return resp;
        }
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
    // the account this connection logged in (LoginServer), null before
    public LoginAccount mAccount = null;
    // events an answer sends after itself (made with StartDefaultEvent; freed once sent)
    public List<tEvent> mAfterAnswerList = new List<tEvent>();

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
            tEvent resp = mServer.Answer(this, evt);
            bSucceed = SendEvent(resp);
            resp.Free();
            foreach (tEvent after in mAfterAnswerList)
            {
                bSucceed = SendEvent(after) && bSucceed;
                after.Free();
            }
            mAfterAnswerList.Clear();
        }
        else if (!evt.mbNetResp)
        {
            mServer.OnEvent(this, evt);
        }
        evt.Free();
        return bSucceed;
    }
}
