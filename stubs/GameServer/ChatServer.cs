// Stands in for the game server's chat: a message (ChatMessage's fragments, as ChatMessage.SerializeTo writes them)
// goes to the players of its channel: the world and the nearby players, the troop, the one player of a private chat;
// the world channel's messages of a day beyond the free ones cost what WorldChatCost says
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public ChatServer mChatServer = null;

    partial void RegisterChatServer()
    {
        mChatServer = new ChatServer(this);
    }
}

public partial class ServerRole
{
    // the messages it sent to the world channel on the day mWorldChatDay (days since 1970)
    public int mWorldChatCount;
    public long mWorldChatDay;
}

public class ChatServer
{
    GameServer mServer;

    public ChatServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_Chat", Chat);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    // the role's world messages today; the client reads them from UDPATE_TIME (Chatter.AfterLogin)
    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.UDPATE_TIME, GetWorldChatCount(role));
    }

    int GetWorldChatCount(ServerRole role)
    {
        long today = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
        if (role.mWorldChatDay != today)
        {
            role.mWorldChatDay = today;
            role.mWorldChatCount = 0;
        }
        return role.mWorldChatCount;
    }

    // WorldChatCost's row of the count-th world message of a day: the one of the least MAX_COUNT not below it
    static DataRecord GetWorldChatCost(int count)
    {
        DataRecord cost = null;
        foreach (DataRecord record in DataCenter.mWorldChatCost.GetAllRecord().Values)
        {
            if (count <= (int)record["MAX_COUNT"] && (cost == null || (int)record["MAX_COUNT"] < (int)cost["MAX_COUNT"]))
            {
                cost = record;
            }
        }
        return cost;
    }

    // the role pays the resource (gold, diamonds or items), or it has too little: its error
    ERROR_CODE Pay(ServerRole role, RESOURCE_TYPE type, int index, int count)
    {
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                if (role.mGold < count)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_MONEY;
                }
                role.mGold -= count;
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                if (role.mDiamond < count)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
                }
                role.mDiamond -= count;
                break;
            default:
                return mServer.mRoleServer.RemoveItem(role, index, count) ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
        }
        mServer.mRoleServer.SendRoleChanged(role);
        return ERROR_CODE.ERROR_NONE;
    }

    // the roles that get a message of the channel from the role (TARGET: the one of a private chat), or null when the
    // role may not send on it
    List<ServerRole> GetReceivers(ServerRole role, CHAT_CHANNEL channel, int target)
    {
        List<ServerRole> receivers = new List<ServerRole>();
        switch (channel)
        {
            case CHAT_CHANNEL.CHAT_WORLD:
            case CHAT_CHANNEL.CHAT_NEARBY:
                receivers = mServer.mRoleServer.GetPlayingRoleList();
                break;
            case CHAT_CHANNEL.CHAT_TEAM:
                if (role.mTroop == null)
                {
                    return null;
                }
                receivers.AddRange(role.mTroop.mMemberList);
                break;
            case CHAT_CHANNEL.CHAT_WHISPER:
                ServerRole other = mServer.mRoleServer.FindRole(target);
                if (other != null)
                {
                    receivers.Add(other);
                }
                break;
            default:
                return null;
        }
        receivers.Remove(role);
        return receivers;
    }

    // MSG, CHANNEL, TARGET: RESULT and TIME, WORLD_CHAT (the world messages of the day); the players of the channel get
    // the message (SC_Chat: ID, NAME, LEVEL, VIP_LEVEL, OCCUPATION, HEAD, CHANNEL, MSG, TIME, TARGET_ID); refused: a
    // message without text, a channel the role has no place in, a player of a private chat who is not playing, the
    // world channel's cost unpaid
    void Chat(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataBuffer msg = request.getData("MSG");
        CHAT_CHANNEL channel = (CHAT_CHANNEL)(int)request["CHANNEL"];
        int target = (int)request["TARGET"];
        ChatMessage message = new ChatMessage(channel, 0);
        if (role == null || msg == null || !msg.seek(0) || !message.RestoreFrom(msg) || message.MsgFragments.Count == 0
            || message.MsgFragments.TrueForAll(x => string.IsNullOrEmpty(x.ToString())))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        List<ServerRole> receivers = GetReceivers(role, channel, target);
        if (receivers == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return;
        }
        if (channel == CHAT_CHANNEL.CHAT_WHISPER && (receivers.Count == 0 || !mServer.mRoleServer.IsPlaying(receivers[0])))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_PLAYER_OFFLINE);
            return;
        }
        if (channel == CHAT_CHANNEL.CHAT_WORLD)
        {
            DataRecord cost = GetWorldChatCost(GetWorldChatCount(role) + 1);
            if (cost != null && (int)cost["RESOURCE_TYPE"] > 0)
            {
                ERROR_CODE paid = Pay(role, (RESOURCE_TYPE)(int)cost["RESOURCE_TYPE"], (int)cost["RESOURCE_ID"], (int)cost["RESOURCE_COUNT"]);
                if (paid != ERROR_CODE.ERROR_NONE)
                {
                    resp.set("RESULT", (int)paid);
                    return;
                }
            }
            resp.set("WORLD_CHAT", ++role.mWorldChatCount);
        }
        long time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (ServerRole receiver in receivers)
        {
            tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_Chat");
            evt.set("ID", role.mDBID);
            evt.set("NAME", role.mName);
            evt.set("LEVEL", role.mLevel);
            evt.set("OCCUPATION", role.mProfession);
            evt.set("CHANNEL", (int)channel);
            evt.set("MSG", msg);
            evt.set("TIME", time);
            evt.set("TARGET_ID", target);
            mServer.mRoleServer.Send(receiver, evt);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TIME", time);
    }
}
