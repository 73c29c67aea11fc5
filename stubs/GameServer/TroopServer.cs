// Stands in for the game server's troops: the troops that roles create (a type of TeamConfig, a level range, whether
// applications are accepted at once), the applications, invitations and matching that fill them, the leader's rights
// (accept, kick, appoint, modify) and leaving; every member is told of each change (SC_*TeamMember, SC_*Team), and
// of the troop windows that its leader opens
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public TroopServer mTroopServer = null;

    partial void RegisterTroopServer()
    {
        mTroopServer = new TroopServer(this);
    }
}

public class ServerTroop
{
    public int mID;
    // TeamConfig's INDEX
    public int mType;
    public int mMinLevel;
    public int mMaxLevel;
    public bool mAutoApply;
    public ServerRole mLeader;
    public List<ServerRole> mMemberList = new List<ServerRole>();
    public List<ServerRole> mApplyList = new List<ServerRole>();
}

public partial class ServerRole
{
    public ServerTroop mTroop;
    // the TeamConfig type it waits to be matched to (0: none); the role that invited it last, and to what type
    public int mMatchType;
    public ServerRole mInviter;
    public int mInviteType;
}

public class TroopServer
{
    // TeamConfig's troop of every type (CreateTroopWindow.mIndexForAllTroop): matching it takes any troop
    public const int ALL_TROOP_TYPE = 10101;
    static readonly string[] MEMBER_FIELDS = { "ID", "NAME", "LEVEL", "OCCUPATION", "FIGHT_POWER", "HEAD", "ONLINE" };
    static readonly string[] TEAM_FIELDS = { "TEAM_ID", "TEAM_TYPE", "LEVEL_MIN", "LEVEL_MAX", "AUTO_APPLY", "LEADER_ID",
        "LEADER_NAME", "LEADER_HEAD", "LEADER_LEVEL", "LEADER_OCCUPATION", "MEMBER_COUNT", "ORDER" };

    GameServer mServer;
    List<ServerTroop> mTroopList = new List<ServerTroop>();
    int mLastTroopID = 0;

    public TroopServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_TeamList", TeamList);
        server.Register("CS_CreateTeam", CreateTeam);
        server.Register("CS_TeamInfo", TeamInfo);
        server.Register("CS_ApplyTeam", ApplyTeam);
        server.Register("CS_AcceptApply", AcceptApply);
        server.Register("CS_InviteMember", InviteMember);
        server.Register("CS_AcceptInvite", AcceptInvite);
        server.Register("CS_KickTeamMember", KickTeamMember);
        server.Register("CS_LeaveTeam", LeaveTeam);
        server.Register("CS_AppointTeamLeader", AppointTeamLeader);
        server.Register("CS_ModifyTeam", ModifyTeam);
        server.Register("CS_StartTeamMatch", StartTeamMatch);
        server.Register("CS_StopTeamMatch", StopTeamMatch);
        server.RegisterEvent("CS_NotifyTeamWinOperate", NotifyTeamWinOperate);
        server.Register("CS_RequestRoleData", MemberLogin);
        server.mClientClosedFunction += MemberLogout;
    }

    public int GetTeamID(ServerRole role)
    {
        return role.mTroop == null ? 0 : role.mTroop.mID;
    }

    // sends each member the event about a role (ID, NAME)
    void TellMembers(ServerTroop troop, string eventName, ServerRole about)
    {
        foreach (ServerRole member in troop.mMemberList)
        {
            tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
            evt.set("ID", about.mDBID);
            evt.set("NAME", about.mName);
            mServer.mRoleServer.Send(member, evt);
        }
    }

    // the role is a member of the troop now; every member is told (SC_AddTeamMember: ID, NAME)
    void AddMember(ServerTroop troop, ServerRole role)
    {
        role.mTroop = troop;
        role.mMatchType = 0;
        troop.mMemberList.Add(role);
        troop.mApplyList.Remove(role);
        foreach (ServerTroop other in mTroopList)
        {
            other.mApplyList.Remove(role);
        }
        TellMembers(troop, "SC_AddTeamMember", role);
    }

    bool CanJoin(ServerTroop troop, ServerRole role)
    {
        return troop.mMemberList.Count < TroopData.MAX_MEMBER_COUNT && role.mLevel >= troop.mMinLevel && role.mLevel <= troop.mMaxLevel;
    }

    // a troop of the type (ALL_TROOP_TYPE: any) that takes the role, or null
    ServerTroop FindTroopFor(ServerRole role, int type)
    {
        return mTroopList.Find(t => (type == ALL_TROOP_TYPE || t.mType == type) && CanJoin(t, role));
    }

    // the roles waiting to be matched to the troop's type join it while it takes them
    void MatchWaiting(ServerTroop troop)
    {
        foreach (ServerRole role in mServer.mRoleServer.GetPlayingRoleList())
        {
            if (role.mMatchType != 0 && role.mTroop == null && (role.mMatchType == ALL_TROOP_TYPE || role.mMatchType == troop.mType)
                && CanJoin(troop, role))
            {
                AddMember(troop, role);
            }
        }
    }

    // a new troop of the type led by the role; the type's level range unless given
    ServerTroop CreateTroop(ServerRole leader, int type, int minLevel, int maxLevel, bool autoApply)
    {
        ServerTroop troop = new ServerTroop();
        troop.mID = ++mLastTroopID;
        troop.mType = type;
        troop.mMinLevel = minLevel;
        troop.mMaxLevel = maxLevel;
        troop.mAutoApply = autoApply;
        troop.mLeader = leader;
        troop.mMemberList.Add(leader);
        leader.mTroop = troop;
        leader.mMatchType = 0;
        mTroopList.Add(troop);
        LOG.log("Troop created > " + troop.mID + " by " + leader.mName);
        return troop;
    }

    // the role leaves its troop; its members are told (SC_LeaveTeam: ID, NAME); a leader's place goes to the next
    // member (SC_AppointTeamLeader), and the last member's leaving ends the troop
    void RemoveMember(ServerRole role)
    {
        ServerTroop troop = role.mTroop;
        troop.mMemberList.Remove(role);
        role.mTroop = null;
        if (troop.mMemberList.Count == 0)
        {
            mTroopList.Remove(troop);
            return;
        }
        TellMembers(troop, "SC_LeaveTeam", role);
        if (troop.mLeader == role)
        {
            troop.mLeader = troop.mMemberList[0];
            TellMembers(troop, "SC_AppointTeamLeader", troop.mLeader);
        }
    }

    NiceTable MemberTable(List<ServerRole> roleList)
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < MEMBER_FIELDS.Length; i++)
        {
            table.SetField(MEMBER_FIELDS[i], i == 1 ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT, i);
        }
        foreach (ServerRole role in roleList)
        {
            DataRecord record = table.CreateRecord(role.mDBID);
            record.set("NAME", role.mName);
            record.set("LEVEL", role.mLevel);
            record.set("OCCUPATION", role.mProfession);
            record.set("ONLINE", mServer.mRoleServer.IsPlaying(role) ? 1 : 0);
        }
        return table;
    }

    // the playing role that leads a troop, else RESULT refuses it
    ServerRole GetLeader(GameClientNet client, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mTroop == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return null;
        }
        if (role.mTroop.mLeader != role)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_PLAYER_NO_PRIORITY);
            return null;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        return role;
    }

    // PUBLIC_DATA's TEAM_ID and IS_LEADER of the role entering the game; its members are told (SC_TeamMemberLogin)
    void MemberLogin(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceData publicData = resp.getNice("PUBLIC_DATA");
        EndUnplayedTroops();
        if (role != null && publicData != null && role.mTroop != null)
        {
            publicData.set("TEAM_ID", role.mTroop.mID);
            publicData.set("IS_LEADER", role.mTroop.mLeader == role);
            TellMembers(role.mTroop, "SC_TeamMemberLogin", role);
        }
    }

    // the members are told of a member who left the game (SC_TeamMemberLogout); a troop that nobody plays any more ends
    void MemberLogout(GameClientNet client)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || mServer.mRoleServer.IsPlaying(role))
        {
            return;
        }
        role.mMatchType = 0;
        ServerTroop troop = role.mTroop;
        if (troop == null)
        {
            return;
        }
        TellMembers(troop, "SC_TeamMemberLogout", role);
        EndUnplayedTroops();
    }

    // the troops that nobody plays any more end (a client that plays another role no longer plays the one before)
    void EndUnplayedTroops()
    {
        foreach (ServerTroop troop in mTroopList.FindAll(t => !t.mMemberList.Exists(x => mServer.mRoleServer.IsPlaying(x))))
        {
            troop.mMemberList.ForEach(x => x.mTroop = null);
            mTroopList.Remove(troop);
        }
    }

    // TEAM_LIST: a record a troop, its leader's name, level and occupation among them
    void TeamList(GameClientNet client, tEvent request, tEvent resp)
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < TEAM_FIELDS.Length; i++)
        {
            table.SetField(TEAM_FIELDS[i], TEAM_FIELDS[i] == "LEADER_NAME" ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT, i);
        }
        foreach (ServerTroop troop in mTroopList)
        {
            DataRecord record = table.CreateRecord(troop.mID);
            record.set("TEAM_TYPE", troop.mType);
            record.set("LEVEL_MIN", troop.mMinLevel);
            record.set("LEVEL_MAX", troop.mMaxLevel);
            record.set("AUTO_APPLY", troop.mAutoApply ? 1 : 0);
            record.set("LEADER_ID", troop.mLeader.mDBID);
            record.set("LEADER_NAME", troop.mLeader.mName);
            record.set("LEADER_LEVEL", troop.mLeader.mLevel);
            record.set("LEADER_OCCUPATION", troop.mLeader.mProfession);
            record.set("MEMBER_COUNT", troop.mMemberList.Count);
            record.set("ORDER", troop.mID);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TEAM_LIST", table);
    }

    // TEAM_TYPE, LEVEL_MIN, LEVEL_MAX, AUTO_APPLY: RESULT and TEAM_ID of the new troop; refused: a troop already, a
    // type the role's level is not in (TeamConfig's MIN, MAX)
    void CreateTeam(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mTeamConfig.GetRecord((int)request["TEAM_TYPE"]);
        if (role == null || role.mTroop != null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_EXIST);
            return;
        }
        if (config == null || role.mLevel < (int)config["MIN"] || role.mLevel > (int)config["MAX"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_LOW_LEVEL);
            return;
        }
        ServerTroop troop = CreateTroop(role, (int)request["TEAM_TYPE"], (int)request["LEVEL_MIN"], (int)request["LEVEL_MAX"],
            (int)request["AUTO_APPLY"] != 0);
        MatchWaiting(troop);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TEAM_ID", troop.mID);
    }

    // the troop of the playing role (TroopData.SetData), the leader's scene and line; none: TEAM_ID 0
    void TeamInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        if (role == null || role.mTroop == null)
        {
            resp.set("TEAM_ID", 0);
            return;
        }
        ServerTroop troop = role.mTroop;
        resp.set("TEAM_ID", troop.mID);
        resp.set("TEAM_TYPE", troop.mType);
        resp.set("LEVEL_MIN", troop.mMinLevel);
        resp.set("LEVEL_MAX", troop.mMaxLevel);
        resp.set("AUTO_APPLY", troop.mAutoApply ? 1 : 0);
        resp.set("LEADER_ID", troop.mLeader.mDBID);
        resp.set("LEADER_SCENE_ID", RoleServer.TOWN_SCENE_INDEX);
        resp.set("LEADER_LINE", RoleServer.TOWN_THREAD_CODE);
        resp.set("MEMBER_LIST", MemberTable(troop.mMemberList));
        resp.set("APPLY_LIST", MemberTable(troop.mApplyList));
    }

    // TEAM_ID: the role joins a troop that accepts at once (TEAM_ID of the answer), else waits for its leader, who is
    // told (SC_ApplyTeam: ID, NAME, LEVEL, OCCUPATION, HEAD); refused: no such troop, a troop already, full, the level
    void ApplyTeam(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int teamID = (int)request["TEAM_ID"];
        ServerTroop troop = mTroopList.Find(t => t.mID == teamID);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (troop == null || role == null)
        {
            result = ERROR_CODE.ERROR_TEAM_NOT_EXIST;
        }
        else if (role.mTroop != null)
        {
            result = ERROR_CODE.ERROR_IS_TEAM_MEMBER;
        }
        else if (troop.mMemberList.Count >= TroopData.MAX_MEMBER_COUNT)
        {
            result = ERROR_CODE.ERROR_TEAM_FULL;
        }
        else if (!CanJoin(troop, role))
        {
            result = ERROR_CODE.ERROR_LOW_LEVEL;
        }
        else if (troop.mAutoApply)
        {
            AddMember(troop, role);
            resp.set("TEAM_ID", troop.mID);
        }
        else if (!troop.mApplyList.Contains(role))
        {
            troop.mApplyList.Add(role);
            tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_ApplyTeam");
            notify.set("ID", role.mDBID);
            notify.set("NAME", role.mName);
            notify.set("LEVEL", role.mLevel);
            notify.set("OCCUPATION", role.mProfession);
            mServer.mRoleServer.Send(troop.mLeader, notify);
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID, IS_REFUSE: the leader's answer to an application; agreed, the applicant joins and is told
    // (SC_AcceptApply: NAME of the leader); refused: not the leader, no such application, full, in another troop
    void AcceptApply(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole leader = GetLeader(client, resp);
        if (leader == null)
        {
            return;
        }
        ServerTroop troop = leader.mTroop;
        ServerRole applicant = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        if (applicant == null || !troop.mApplyList.Remove(applicant))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_APPLY);
            return;
        }
        if ((int)request["IS_REFUSE"] != 0)
        {
            return;
        }
        if (applicant.mTroop != null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_OTHER_TEAM_EXIST);
            return;
        }
        if (troop.mMemberList.Count >= TroopData.MAX_MEMBER_COUNT)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_FULL);
            return;
        }
        AddMember(troop, applicant);
        tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_AcceptApply");
        notify.set("NAME", leader.mName);
        mServer.mRoleServer.Send(applicant, notify);
    }

    // PLAYER_ID, TYPE: the role invites a player to its troop (or, without one, to a troop of the type it will lead);
    // the player is told (SC_InviteMember: NAME, PLAYER_ID, TEAM_ID, LEVEL, OCCUPATION, TYPE); refused: not playing,
    // in a troop already, full
    void InviteMember(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole invited = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || invited == null || !mServer.mRoleServer.IsPlaying(invited))
        {
            result = ERROR_CODE.ERROR_PLAYER_OFFLINE;
        }
        else if (invited.mTroop != null)
        {
            result = ERROR_CODE.ERROR_OTHER_TEAM_EXIST;
        }
        else if (role.mTroop != null && role.mTroop.mMemberList.Count >= TroopData.MAX_MEMBER_COUNT)
        {
            result = ERROR_CODE.ERROR_TEAM_FULL;
        }
        else
        {
            invited.mInviter = role;
            invited.mInviteType = role.mTroop != null ? role.mTroop.mType : (int)request["TYPE"];
            tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_InviteMember");
            notify.set("NAME", role.mName);
            notify.set("PLAYER_ID", role.mDBID);
            notify.set("TEAM_ID", GetTeamID(role));
            notify.set("LEVEL", role.mLevel);
            notify.set("OCCUPATION", role.mProfession);
            notify.set("TYPE", invited.mInviteType);
            mServer.mRoleServer.Send(invited, notify);
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID (the inviter), IS_REFUSE: the answer to an invitation; agreed, the role joins the inviter's troop (a new
    // one of the invitation's type, without one); refused, the inviter is told (SC_AcceptInvite: NAME); refused: no
    // such invitation, a troop already, full
    void AcceptInvite(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole inviter = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        if (role == null || inviter == null || role.mInviter != inviter)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return;
        }
        role.mInviter = null;
        if ((int)request["IS_REFUSE"] != 0)
        {
            tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_AcceptInvite");
            notify.set("NAME", role.mName);
            mServer.mRoleServer.Send(inviter, notify);
            return;
        }
        if (role.mTroop != null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_IS_TEAM_MEMBER);
            return;
        }
        ServerTroop troop = inviter.mTroop;
        if (troop == null)
        {
            DataRecord config = DataCenter.mTeamConfig.GetRecord(role.mInviteType);
            troop = CreateTroop(inviter, role.mInviteType, config == null ? 1 : (int)config["MIN"], config == null ? 1 : (int)config["MAX"], false);
        }
        if (troop.mMemberList.Count >= TroopData.MAX_MEMBER_COUNT)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_FULL);
            return;
        }
        AddMember(troop, role);
    }

    // PLAYER_ID: the leader sends a member away; the members and the member are told (SC_KickTeamMember: ID, NAME)
    void KickTeamMember(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole leader = GetLeader(client, resp);
        ServerRole member = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        if (leader == null)
        {
            return;
        }
        if (member == null || member == leader || member.mTroop != leader.mTroop)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return;
        }
        TellMembers(leader.mTroop, "SC_KickTeamMember", member);
        leader.mTroop.mMemberList.Remove(member);
        member.mTroop = null;
    }

    // the playing role leaves its troop
    void LeaveTeam(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mTroop == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return;
        }
        RemoveMember(role);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // PLAYER_ID: the leader hands its place to a member; the members are told (SC_AppointTeamLeader: ID, NAME)
    void AppointTeamLeader(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole leader = GetLeader(client, resp);
        ServerRole member = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        if (leader == null)
        {
            return;
        }
        if (member == null || member.mTroop != leader.mTroop)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TEAM_NOT_EXIST);
            return;
        }
        leader.mTroop.mLeader = member;
        TellMembers(member.mTroop, "SC_AppointTeamLeader", member);
    }

    // TEAM_TYPE, LEVEL_MIN, LEVEL_MAX, AUTO_APPLY: the leader changes the troop; the members are told (SC_ModifyTeam)
    void ModifyTeam(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole leader = GetLeader(client, resp);
        if (leader == null)
        {
            return;
        }
        ServerTroop troop = leader.mTroop;
        troop.mType = (int)request["TEAM_TYPE"];
        troop.mMinLevel = (int)request["LEVEL_MIN"];
        troop.mMaxLevel = (int)request["LEVEL_MAX"];
        troop.mAutoApply = (int)request["AUTO_APPLY"] != 0;
        foreach (ServerRole member in troop.mMemberList)
        {
            mServer.mRoleServer.Send(member, mServer.mEventCenter.StartDefaultEvent("SC_ModifyTeam"));
        }
        MatchWaiting(troop);
    }

    // TEAM_TYPE: the role joins a troop of the type that takes it, else waits for one
    void StartTeamMatch(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mTroop != null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_IS_TEAM_MEMBER);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        role.mMatchType = (int)request["TEAM_TYPE"];
        ServerTroop troop = FindTroopFor(role, role.mMatchType);
        if (troop != null)
        {
            AddMember(troop, role);
        }
    }

    // WIN_NAME, IS_OPEN, INBATTLE: the leader opened or closed a troop's window (TeamWindow); the other members'
    // clients do the same (SC_NotifyWinOperate)
    void NotifyTeamWinOperate(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mTroop == null || role.mTroop.mLeader != role)
        {
            return;
        }
        foreach (ServerRole member in role.mTroop.mMemberList)
        {
            if (member != role)
            {
                tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyWinOperate");
                notify.set("WIN_NAME", (string)evt["WIN_NAME"]);
                notify.set("IS_OPEN", (bool)evt["IS_OPEN"]);
                notify.set("INBATTLE", (bool)evt["INBATTLE"]);
                mServer.mRoleServer.Send(member, notify);
            }
        }
    }

    void StopTeamMatch(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            role.mMatchType = 0;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }
}
