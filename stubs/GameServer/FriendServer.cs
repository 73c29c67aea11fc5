// Stands in for the game server's friends: the friend list of the role a client plays, from the roles it keeps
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

public class FriendServer
{
    // the fields of a friend that the client reads (FriendData.UpdateDataFromServer)
    static readonly string[] FRIEND_FIELDS = { "ID", "NAME", "LEVEL", "OCCUPATION", "GENDER", "ONLINE", "HEAD", "TEAM_ID" };

    GameServer mServer;

    public FriendServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestFriendList", FriendList);
    }

    // RESULT and FRIEND_LIST: a record per friend of the playing role (ID is its DBID; ONLINE when a client plays it);
    // the server keeps no fashion heads or teams, so HEAD and TEAM_ID read 0
    void FriendList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        NiceTable friendTable = new NiceTable();
        for (int i = 0; i < FRIEND_FIELDS.Length; i++)
        {
            friendTable.SetField(FRIEND_FIELDS[i], i == 1 ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT, i);
        }
        foreach (ServerRole friend in role.mFriendList)
        {
            DataRecord record = friendTable.CreateRecord(friend.mDBID);
            record.set("NAME", friend.mName);
            record.set("LEVEL", friend.mLevel);
            record.set("OCCUPATION", friend.mProfession);
            record.set("GENDER", friend.mGender);
            record.set("ONLINE", mServer.mRoleServer.IsPlaying(friend) ? 1 : 0);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("FRIEND_LIST", friendTable);
    }
}
