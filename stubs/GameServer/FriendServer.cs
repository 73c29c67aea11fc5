// Stands in for the game server's friends: the friend list of the role a client plays, from the roles it keeps; the
// search and recommendation of other roles, a friend's application and its answer, the deletion of a friend, the
// flowers sent to a friend (a mail) and the friends told when a role enters the game or leaves it
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public FriendServer mFriendServer = null;

    partial void RegisterFriendServer()
    {
        mFriendServer = new FriendServer(this);
    }
}

public partial class ServerRole
{
    // the roles that applied to be its friends, and are not answered yet
    public List<ServerRole> mFriendApplyList = new List<ServerRole>();
}

public class FriendServer
{
    // the fields of a friend that the client reads (FriendData.UpdateDataFromServer)
    static readonly string[] FRIEND_FIELDS = { "ID", "NAME", "LEVEL", "OCCUPATION", "GENDER", "ONLINE", "HEAD", "TEAM_ID" };
    // the friends that a role has at most (FriendChatWindow: "当前好友：{0}/40"), the recommended roles at most
    public const int MAX_FRIEND = 40;
    public const int MAX_RECOMMEND = 6;

    GameServer mServer;

    public FriendServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestFriendList", FriendList);
        server.Register("CS_RequestSearchFriend", SearchFriend);
        server.Register("CS_RequestRecommendFriend", RecommendFriend);
        server.Register("CS_RequestAddFriend", AddFriend);
        server.Register("CS_RequestFriendRequestData", FriendRequestData);
        server.Register("CS_AcceptFriend", AcceptFriend);
        server.Register("CS_RequestDeleteFriend", DeleteFriend);
        server.Register("CS_SendFlower", SendFlower);
        server.Register("CS_RequestRoleData", FriendLogin);
        server.mClientClosedFunction += FriendLogout;
    }

    // a table of the roles, a record each as FRIEND_FIELDS (ID is its DBID; ONLINE when a client plays it); the
    // server keeps no fashion heads, so HEAD reads 0
    NiceTable RoleTable(IEnumerable<ServerRole> roleList)
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < FRIEND_FIELDS.Length; i++)
        {
            table.SetField(FRIEND_FIELDS[i], i == 1 ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT, i);
        }
        foreach (ServerRole role in roleList)
        {
            DataRecord record = table.CreateRecord(role.mDBID);
            record.set("NAME", role.mName);
            record.set("LEVEL", role.mLevel);
            record.set("OCCUPATION", role.mProfession);
            record.set("GENDER", role.mGender);
            record.set("ONLINE", mServer.mRoleServer.IsPlaying(role) ? 1 : 0);
            record.set("TEAM_ID", mServer.mTroopServer.GetTeamID(role));
        }
        return table;
    }

    // tells the role's friends that play (SC_FriendLogin, SC_FriendLogout: ID)
    void TellFriends(ServerRole role, string eventName)
    {
        foreach (ServerRole friend in role.mFriendList)
        {
            tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
            evt.set("ID", role.mDBID);
            mServer.mRoleServer.Send(friend, evt);
        }
    }

    // PUBLIC_DATA's FRIEND_INVITE_COUNT of the role entering the game; its friends are told
    void FriendLogin(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceData publicData = resp.getNice("PUBLIC_DATA");
        if (role != null && publicData != null)
        {
            publicData.set("FRIEND_INVITE_COUNT", role.mFriendApplyList.Count);
            TellFriends(role, "SC_FriendLogin");
        }
    }

    void FriendLogout(GameClientNet client)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && !mServer.mRoleServer.IsPlaying(role))
        {
            TellFriends(role, "SC_FriendLogout");
        }
    }

    // RESULT and FRIEND_LIST: the friends of the playing role
    void FriendList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("FRIEND_LIST", RoleTable(role.mFriendList));
    }

    // KEY: a role's name or its ID; FRIEND_LIST holds it, no such role: no FRIEND_LIST
    void SearchFriend(GameClientNet client, tEvent request, tEvent resp)
    {
        string key = (string)request["KEY"];
        int dbid;
        ServerRole found = mServer.mRoleServer.FindRole(key);
        if (found == null && int.TryParse(key, out dbid))
        {
            found = mServer.mRoleServer.FindRole(dbid);
        }
        if (found == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_FRIEND_SEARCH_NULL);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("FRIEND_LIST", RoleTable(new ServerRole[] { found }));
    }

    // RESULT_TABLE: roles that play, neither the role nor its friends nor those it applied to, at most MAX_RECOMMEND
    void RecommendFriend(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        List<ServerRole> recommendList = new List<ServerRole>();
        foreach (ServerRole other in mServer.mRoleServer.GetPlayingRoleList())
        {
            if (recommendList.Count < MAX_RECOMMEND && other != role && role != null && !role.mFriendList.Contains(other)
                && !other.mFriendApplyList.Contains(role))
            {
                recommendList.Add(other);
            }
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("RESULT_TABLE", RoleTable(recommendList));
    }

    // FRIEND_ID: the role applies to be that role's friend, who is told (SC_NotifyAddFriend: PLAYER_ID, NAME); refused:
    // no such role, oneself, a friend already, a full friend list
    void AddFriend(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole friend = mServer.mRoleServer.FindRole((int)request["FRIEND_ID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || friend == null)
        {
            result = ERROR_CODE.ERROR_FRIEND_SEARCH_NULL;
        }
        else if (friend == role)
        {
            result = ERROR_CODE.ERROR_FRIEND_RECOMMEND_SELF;
        }
        else if (role.mFriendList.Contains(friend))
        {
            result = ERROR_CODE.ERROR_FRIEND_IS_FRIEND;
        }
        else if (role.mFriendList.Count >= MAX_FRIEND)
        {
            result = ERROR_CODE.ERROR_FRIEND_FULL;
        }
        else if (!friend.mFriendApplyList.Contains(role))
        {
            friend.mFriendApplyList.Add(role);
            tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyAddFriend");
            notify.set("PLAYER_ID", role.mDBID);
            notify.set("NAME", role.mName);
            mServer.mRoleServer.Send(friend, notify);
        }
        resp.set("RESULT", (int)result);
    }

    // RESULT and RESULT_TABLE: the roles that applied to the playing role
    void FriendRequestData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("RESULT_TABLE", RoleTable(role.mFriendApplyList));
    }

    // FRIEND_ID, IS_REFUSE: the answer to an application; agreed, the two are friends; the applicant is told
    // (SC_NotifyAcceptFriend: PLAYER_ID, NAME, IS_REFUSE); refused: no such application, a full friend list
    void AcceptFriend(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole applicant = mServer.mRoleServer.FindRole((int)request["FRIEND_ID"]);
        bool isRefuse = (bool)request["IS_REFUSE"];
        if (role == null || applicant == null || !role.mFriendApplyList.Remove(applicant))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_FRIEND_SEARCH_NULL);
            return;
        }
        if (!isRefuse && (role.mFriendList.Count >= MAX_FRIEND || applicant.mFriendList.Count >= MAX_FRIEND))
        {
            resp.set("RESULT", (int)(role.mFriendList.Count >= MAX_FRIEND ? ERROR_CODE.ERROR_FRIEND_FULL : ERROR_CODE.ERROR_FRIEND_OTHER_FULL));
            return;
        }
        if (!isRefuse && !role.mFriendList.Contains(applicant))
        {
            role.mFriendList.Add(applicant);
            applicant.mFriendList.Add(role);
            applicant.mFriendApplyList.Remove(role);
        }
        tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyAcceptFriend");
        notify.set("PLAYER_ID", role.mDBID);
        notify.set("NAME", role.mName);
        notify.set("IS_REFUSE", isRefuse);
        mServer.mRoleServer.Send(applicant, notify);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // FRIEND_ID: a friend no more, on both sides; the other is told (SC_NotifyDeleteFriend: PLAYER_ID)
    void DeleteFriend(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole friend = mServer.mRoleServer.FindRole((int)request["FRIEND_ID"]);
        if (role == null || friend == null || !role.mFriendList.Remove(friend))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_FRIEND_ISNOT_FRIEND);
            return;
        }
        friend.mFriendList.Remove(role);
        tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyDeleteFriend");
        notify.set("PLAYER_ID", role.mDBID);
        mServer.mRoleServer.Send(friend, notify);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // FRIEND_ID: the friend gets a flower in a mail from the role (MailConfig's FLOWER_MAIL, the role's name after
    // its text); refused: not a friend
    void SendFlower(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole friend = mServer.mRoleServer.FindRole((int)request["FRIEND_ID"]);
        if (role == null || friend == null || !role.mFriendList.Contains(friend))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_FRIEND_ISNOT_FRIEND);
            return;
        }
        DataRecord config = DataCenter.mMailConfig.GetRecord(MailServer.FLOWER_MAIL);
        mServer.mMailServer.SendMail(friend, (string)config["TITLE"], string.Format((string)config["INFO"], role.mName), role.mName,
            1, (int)RESOURCE_TYPE.RESOURCE_FLOWER, 0, 1);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }
}
