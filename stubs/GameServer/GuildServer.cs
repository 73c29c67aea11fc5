// Stands in for the game server's guilds: the guilds it keeps (members, positions, applications, funds, levels, skills,
// titles, chat, impeachment, fragment asks), the requests of the guild windows, and what it tells each member's client
// (SC_*Guild*); the guild play (stage, treasure, battle) reaches the same guilds through mGuildServer
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public GuildServer mGuildServer = null;

    partial void RegisterGuildServer()
    {
        mGuildServer = new GuildServer(this);
    }
}

// what the server keeps of a role for the guilds
public partial class ServerRole
{
    // its guild, null outside one
    public ServerGuild mGuild;
    // the day it last signed in at its guild, the day of its donations and which it made (bit GuildDonate INDEX - 1)
    public DateTime mGuildSignDay;
    public DateTime mGuildDonateDay;
    public int mGuildDonate;
    // the guild contribution it has to spend (GUILD_CONTRIBUTION_LEFT)
    public int mGuildContribution;
    // its period quotas (PERIOD_INT_QUOTA: QUOTA_ID, QUOTA_VALUE, EXTRA_CTX), as PeriodQuotas gives them each day
    public NiceTable mQuotaTable;
    public DateTime mQuotaDay;
}

public class ServerGuildMember
{
    public ServerRole mRole;
    // GUILD_POSTION
    public int mPosition;
    public int mContribution;
    // its member title's level (GuildMemberLevel) and the points towards the next
    public int mTitleLevel = 1;
    public int mTitleExp;
}

public partial class ServerGuild
{
    public int mID;
    public string mName;
    public int mIcon = 1;
    // its GuildBase level, the experience towards the next, its funds and its activity (POINT)
    public int mLevel = 1;
    public int mExp;
    public int mFunds;
    public int mPoint;
    public string mNotice = string.Empty;
    // applicants of at least mApplyLevel join without the leader's consent
    public bool mAutoApply;
    public int mApplyLevel = 1;
    // the war readiness (WAR), and whether it was closed (WAR_PAY bit 1)
    public bool mWar;
    public bool mWarShutDown;
    public List<ServerGuildMember> mMemberList = new List<ServerGuildMember>();
    public List<ServerRole> mApplyList = new List<ServerRole>();
    // the member who impeaches the leader, since when (unix seconds), and the votes (member -> agrees)
    public ServerRole mImpeacher;
    public long mImpeachTime;
    public Dictionary<ServerRole, bool> mImpeachVoteMap = new Dictionary<ServerRole, bool>();
    // SKILL_ID -> its GuildSkills INDEX
    public Dictionary<int, int> mSkillMap = new Dictionary<int, int>();
    // GuildMemberLevel level -> the title the guild gave it
    public Dictionary<int, string> mLevelTitleMap = new Dictionary<int, string>();
    // the guild chat (MESSAGE: SENDER_ID, TEXT, TIME) and the members' fragment asks (FRAGMENT_TABLE, by ASKER_ID)
    public NiceTable mMessageTable = GuildServer.NewTable("INDEX", FIELD_TYPE.FIELD_INT, "SENDER_ID", FIELD_TYPE.FIELD_INT,
        "TEXT", FIELD_TYPE.FIELD_STRING, "TIME", FIELD_TYPE.FIELD_UINT64);
    public NiceTable mFragmentAskTable = GuildServer.NewTable("ASKER_ID", FIELD_TYPE.FIELD_INT, "FRAGMENT_INDEX", FIELD_TYPE.FIELD_INT,
        "ASK_COUNT", FIELD_TYPE.FIELD_INT, "OBTAIN_COUNT", FIELD_TYPE.FIELD_INT);

    public ServerGuildMember GetMember(ServerRole role)
    {
        return mMemberList.Find(member => member.mRole == role);
    }

    public ServerGuildMember GetLeader()
    {
        return mMemberList.Find(member => member.mPosition == (int)GUILD_POSTION.LEADER);
    }

    // its GuildBase row
    public DataRecord GetRecord()
    {
        return GuildServer.GetBaseRecord(mLevel);
    }
}

public class GuildServer
{
    // a leader away this long (seconds) may be impeached; an impeachment lasts a day
    public const int IMPEACH_ABSENT_TIME = 3 * 24 * 3600;
    public const int IMPEACH_TIME = 24 * 3600;
    // the guild shop: MyGuildFunctionInfoWindow opens it as ShopWindow's child shop of this ID
    public const int GUILD_SHOP_ID = 50030;

    GameServer mServer;
    public List<ServerGuild> mGuildList = new List<ServerGuild>();
    // a role invited -> the member who invited it
    Dictionary<ServerRole, ServerRole> mInviteMap = new Dictionary<ServerRole, ServerRole>();
    int mLastGuildID = 0;
    int mLastMessageID = 0;

    public GuildServer(GameServer server)
    {
        mServer = server;
        server.mRoleServer.mPlayerDataFunction += PlayerData;
        server.Register("CS_RequestRoleData", PublicData);
        server.Register("CS_GuildList", GuildList);
        server.Register("CS_SearchGuild", SearchGuild);
        server.Register("CS_CreateGuild", CreateGuild);
        server.Register("CS_GuildInfo", GuildInfo);
        server.Register("CS_ApplyGuild", ApplyGuild);
        server.Register("CS_GuildAcceptApply", AcceptApply);
        server.Register("CS_GuildInviteMember", InviteMember);
        server.Register("CS_GuildAcceptInvite", AcceptInvite);
        server.Register("CS_ModifyGuild", ModifyGuild);
        server.Register("CS_LeaveGuild", LeaveGuild);
        server.Register("CS_KickGuildMember", KickMember);
        server.Register("CS_SetGuildPosition", SetPosition);
        server.Register("CS_ImpeachGuild", Impeach);
        server.Register("CS_AcceptImpeach", AcceptImpeach);
        server.Register("CS_RequestGuildLevelTitles", LevelTitles);
        server.Register("CS_RequestEditLevelTitle", EditLevelTitle);
        server.Register("CS_GuildLevelUp", LevelUp);
        server.Register("CS_RequestGuildSign", Sign);
        server.Register("CS_StartGuildWar", StartWar);
        server.Register("CS_GuildSkillList", SkillList);
        server.Register("CS_RequestGuildSkillUpgrate", SkillUpgrade);
        server.Register("CS_RequestGuildDonate", Donate);
        server.Register("CS_RequestBuyGuildFestivalCake", BuyCake);
        server.Register("CS_RequestCurrentFragmentAsk", FragmentAskList);
        server.Register("CS_RequestAskFragment", AskFragment);
        server.Register("CS_RequestFragmentDonate", DonateFragment);
        server.Register("CS_GuildChat", Chat);
        server.Register("CS_RequestDailyMissionInfo", MemberLevel);
    }

    // a table of those fields (name, type, ...), the first its index
    public static NiceTable NewTable(params object[] fields)
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < fields.Length; i += 2)
        {
            table.SetField((string)fields[i], (FIELD_TYPE)fields[i + 1], i / 2);
        }
        return table;
    }

    public static DataRecord GetBaseRecord(int level)
    {
        foreach (DataRecord record in DataCenter.mGuildBaseConfig.GetAllRecord().Values)
        {
            if ((int)record["LEVEL"] == level)
            {
                return record;
            }
        }
        return null;
    }

    public ServerGuild GetGuild(int id)
    {
        return mGuildList.Find(guild => guild.mID == id);
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // when the role was last there (its last heartbeat, unix seconds)
    static long LastSeen(ServerRole role)
    {
        return Math.Max(0L, (long)(role.mHeartBeatTime - DateTime.UnixEpoch).TotalSeconds);
    }

    // sends each member of the guild (but except) the event that fill fills; the client that asked gets it after the answer
    void SendToMembers(GameClientNet client, ServerGuild guild, ServerRole except, string eventName, Action<tEvent> fill)
    {
        foreach (ServerGuildMember member in guild.mMemberList.ToArray())
        {
            if (member.mRole == except)
            {
                continue;
            }
            tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
            fill(evt);
            if (client != null && mServer.mRoleServer.GetClient(member.mRole) == client)
            {
                client.mAfterAnswerList.Add(evt);
            }
            else
            {
                mServer.mRoleServer.Send(member.mRole, evt);
            }
        }
    }

    // the playing role's guild member, or the error that refuses its request (no role, no guild)
    ERROR_CODE GetSelf(GameClientNet client, out ServerRole role, out ServerGuildMember self)
    {
        role = mServer.mRoleServer.GetPlayingRole(client);
        self = role == null || role.mGuild == null ? null : role.mGuild.GetMember(role);
        return role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : self == null ? ERROR_CODE.ERROR_REQUIRE_GUILD_MEMBERSHIP : ERROR_CODE.ERROR_NONE;
    }

    // the role pays that many of a resource (ShopServer.Pay: gold, diamonds, items, guild contribution), else the error
    ERROR_CODE Pay(ServerRole role, int type, int index, int num)
    {
        return mServer.mShopServer.Pay(role, (RESOURCE_TYPE)type, index, num);
    }

    // the role gets that many of a resource: gold, diamonds, items, guild contribution, its guild's funds or experience
    void Give(ServerRole role, int type, int index, int num)
    {
        ServerGuildMember member = role.mGuild == null ? null : role.mGuild.GetMember(role);
        switch ((RESOURCE_TYPE)type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                role.mGold += num;
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                role.mDiamond += num;
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM:
                mServer.mRoleServer.AddItem(role, index, num);
                return;
            case RESOURCE_TYPE.RESOURCE_GUILD_DONATE_PONT:
                role.mGuildContribution += num;
                if (member != null)
                {
                    member.mContribution += num;
                }
                SendContribution(role);
                return;
            case RESOURCE_TYPE.RESOURCE_GUILD_FUNDS:
                role.mGuild.mFunds += num;
                return;
            case RESOURCE_TYPE.RESOURCE_GUILD_EXP:
                role.mGuild.mExp += num;
                return;
            default:
                return;
        }
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // tells the role's client the guild contribution it has to spend (SC_CharSelf: GUILD_CONTRIBUTION_LEFT)
    public void SendContribution(ServerRole role)
    {
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_CharSelf");
        evt.set("ID", role.mObjectID);
        evt.set("GUILD_CONTRIBUTION_LEFT", role.mGuildContribution);
        mServer.mRoleServer.Send(role, evt);
    }

    // the level of the guild shop (ShopWindow's child shop GUILD_SHOP_ID) that the role's guild opens (GuildBase's
    // SHOP_LEVEL); none outside a guild
    public int GetShopLevel(ServerRole role)
    {
        return role.mGuild == null ? 0 : (int)role.mGuild.GetRecord()["SHOP_LEVEL"];
    }

    // the role's quotas of today: PeriodQuotas' QUOTA_VALUE each, again every day
    public NiceTable GetQuotaTable(ServerRole role)
    {
        if (role.mQuotaTable == null || role.mQuotaDay != DateTime.UtcNow.Date)
        {
            role.mQuotaDay = DateTime.UtcNow.Date;
            role.mQuotaTable = NewTable("QUOTA_ID", FIELD_TYPE.FIELD_INT, "QUOTA_VALUE", FIELD_TYPE.FIELD_INT, "EXTRA_CTX", FIELD_TYPE.FIELD_INT);
            foreach (DataRecord config in DataCenter.mPeriodQuotasConfig.GetAllRecord().Values)
            {
                role.mQuotaTable.CreateRecord(config.getIndex()).set("QUOTA_VALUE", (int)config["QUOTA_VALUE"]);
            }
        }
        return role.mQuotaTable;
    }

    // uses one of the role's quota if it has one left, and tells its client (SC_SyncPeriodQuota)
    public bool UseQuota(ServerRole role, PERIOD_QUOTA quota)
    {
        DataRecord record = GetQuotaTable(role).GetRecord((int)quota);
        if (record == null || (int)record["QUOTA_VALUE"] <= 0)
        {
            return false;
        }
        record.set("QUOTA_VALUE", (int)record["QUOTA_VALUE"] - 1);
        SendQuota(role, quota);
        return true;
    }

    // tells the role's client one of its quotas (SC_SyncPeriodQuota: QUOTA_VALUE, EXTRA_CTX)
    public void SendQuota(ServerRole role, PERIOD_QUOTA quota)
    {
        DataRecord record = GetQuotaTable(role).GetRecord((int)quota);
        tEvent sync = mServer.mEventCenter.StartDefaultEvent("SC_SyncPeriodQuota");
        sync.set("QUOTA_ID", (int)quota);
        sync.set("QUOTA", (int)record["QUOTA_VALUE"]);
        sync.set("QUOTA_EXTRA", (int)record["EXTRA_CTX"]);
        mServer.mRoleServer.Send(role, sync);
    }

    // the role's guild data in PLAYER_DATA; its guild's members hear that it came (SC_GuildMemberLogin)
    void PlayerData(ServerRole role, ArrayNiceData playerData)
    {
        bool today = role.mGuildDonateDay == DateTime.UtcNow.Date;
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUILD_SIGNED, role.mGuildSignDay == mServer.Now().Date);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUILD_DONATE, today ? role.mGuildDonate : 0);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUILD_CONTRIBUTION_LEFT, role.mGuildContribution);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.PERIOD_INT_QUOTA, GetQuotaTable(role));
        if (role.mGuild != null)
        {
            SendToMembers(null, role.mGuild, role, "SC_GuildMemberLogin", evt => { evt.set("ID", role.mDBID); evt.set("NAME", role.mName); });
        }
    }

    // GUILD_ID in PUBLIC_DATA, after the role's data (RoleServer)
    void PublicData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceData publicData = resp.getNice("PUBLIC_DATA");
        if (role != null && publicData != null)
        {
            publicData.set("GUILD_ID", role.mGuild == null ? 0 : role.mGuild.mID);
        }
    }

    // TABLE_LIST: the guilds as the list shows them, APPLY where the role asked to join
    NiceTable MakeGuildTable(ServerRole role, Predicate<ServerGuild> match)
    {
        NiceTable table = NewTable("ID", FIELD_TYPE.FIELD_INT, "NAME", FIELD_TYPE.FIELD_STRING, "ICON", FIELD_TYPE.FIELD_INT,
            "POINT", FIELD_TYPE.FIELD_INT, "LEVEL", FIELD_TYPE.FIELD_INT, "EXP", FIELD_TYPE.FIELD_INT, "AUTO_APPLY", FIELD_TYPE.FIELD_BOOL,
            "APPLY_LEVEL", FIELD_TYPE.FIELD_INT, "APPLY", FIELD_TYPE.FIELD_BOOL, "INFO", FIELD_TYPE.FIELD_STRING, "NUM", FIELD_TYPE.FIELD_INT);
        foreach (ServerGuild guild in mGuildList.FindAll(match))
        {
            DataRecord record = table.CreateRecord(guild.mID);
            record.set("NAME", guild.mName);
            record.set("ICON", guild.mIcon);
            record.set("POINT", guild.mPoint);
            record.set("LEVEL", guild.mLevel);
            record.set("EXP", guild.mExp);
            record.set("AUTO_APPLY", guild.mAutoApply);
            record.set("APPLY_LEVEL", guild.mApplyLevel);
            record.set("APPLY", guild.mApplyList.Contains(role));
            record.set("INFO", guild.mNotice);
            record.set("NUM", guild.mMemberList.Count);
        }
        return table;
    }

    void GuildList(GameClientNet client, tEvent request, tEvent resp)
    {
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TABLE_LIST", MakeGuildTable(mServer.mRoleServer.GetPlayingRole(client), guild => true));
    }

    // KEY: the guilds whose name holds it, or whose ID it is; none: ERROR_GUILD_NOT_EXIST
    void SearchGuild(GameClientNet client, tEvent request, tEvent resp)
    {
        string key = (string)request["KEY"];
        NiceTable table = MakeGuildTable(mServer.mRoleServer.GetPlayingRole(client),
            guild => guild.mName.Contains(key) || guild.mID.ToString() == key);
        resp.set("RESULT", (int)(table.GetRecordCount() > 0 ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_GUILD_NOT_EXIST));
        resp.set("TABLE_LIST", table);
    }

    // the role joins the guild as a member: its applications end; the members hear it (SC_AddGuildMember), but the role
    // when the answer tells it
    void Join(GameClientNet client, ServerGuild guild, ServerRole role, int position)
    {
        ServerRole except = mServer.mRoleServer.GetClient(role) == client ? role : null;
        role.mGuild = guild;
        guild.mMemberList.Add(new ServerGuildMember() { mRole = role, mPosition = position });
        foreach (ServerGuild other in mGuildList)
        {
            other.mApplyList.Remove(role);
        }
        mInviteMap.Remove(role);
        SendToMembers(client, guild, except, "SC_AddGuildMember", evt => { evt.set("ID", role.mDBID); evt.set("NAME", role.mName); });
    }

    // NAME: a guild of that name that no guild has, led by the role; it pays GlobalConfig's GUILD_CREAT_COST diamonds
    // and needs the level that opens the guild (Function)
    void CreateGuild(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        string name = ((string)request["NAME"]).Trim();
        int cost = (int)DataCenter.mGlobalConfig.GetData("GUILD_CREAT_COST", "VALUE");
        int level = (int)DataCenter.mFunctionTable.GetData((int)eFunctionIndex.eGuild, "LEVEL");
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (role.mGuild != null)
        {
            result = ERROR_CODE.ERROR_IS_GUILD_MEMBER;
        }
        else if (name.Length == 0)
        {
            result = ERROR_CODE.ERROR_INVALID_GUILD_NAME;
        }
        else if (mGuildList.Exists(guild => guild.mName == name))
        {
            result = ERROR_CODE.ERROR_GUILD_EXIST;
        }
        else if (role.mLevel < level)
        {
            result = ERROR_CODE.ERROR_LOW_LEVEL;
        }
        else
        {
            result = Pay(role, (int)RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost);
        }
        if (result == ERROR_CODE.ERROR_NONE)
        {
            ServerGuild guild = new ServerGuild() { mID = ++mLastGuildID, mName = name };
            mGuildList.Add(guild);
            Join(client, guild, role, (int)GUILD_POSTION.LEADER);
            LOG.log("Guild created > " + name + " by " + role.mName);
        }
        resp.set("RESULT", (int)result);
    }

    // the guild's data for its members (RoleGuildData.InitGuildData), with its chat
    void GuildInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        ServerGuild guild = role.mGuild;
        EndImpeachOnTime(client, guild);
        resp.set("ID", guild.mID);
        resp.set("NAME", guild.mName);
        resp.set("ICON", guild.mIcon);
        resp.set("POINT", guild.mPoint);
        resp.set("LEVEL", guild.mLevel);
        resp.set("EXP", guild.mExp);
        resp.set("AUTO_APPLY", guild.mAutoApply);
        resp.set("APPLY_LEVEL", guild.mApplyLevel);
        resp.set("INFO", guild.mNotice);
        resp.set("WAR", guild.mWar);
        resp.set("WAR_PAY", guild.mWarShutDown ? 1 : 0);
        resp.set("MONEY", guild.mFunds);

        NiceTable memberTable = NewTable("ID", FIELD_TYPE.FIELD_INT, "NAME", FIELD_TYPE.FIELD_STRING, "LEVEL", FIELD_TYPE.FIELD_INT,
            "POSITION", FIELD_TYPE.FIELD_INT, "CONTRIBUTION", FIELD_TYPE.FIELD_INT, "OCCUPATION", FIELD_TYPE.FIELD_INT,
            "ONLINE", FIELD_TYPE.FIELD_BOOL, "LOGIN_TIME", FIELD_TYPE.FIELD_INT, "GMEMBER_LEVEL", FIELD_TYPE.FIELD_INT,
            "GMEMBER_EXP", FIELD_TYPE.FIELD_INT);
        foreach (ServerGuildMember member in guild.mMemberList)
        {
            DataRecord record = memberTable.CreateRecord(member.mRole.mDBID);
            record.set("NAME", member.mRole.mName);
            record.set("LEVEL", member.mRole.mLevel);
            record.set("POSITION", member.mPosition);
            record.set("CONTRIBUTION", member.mContribution);
            record.set("OCCUPATION", member.mRole.mProfession);
            record.set("ONLINE", mServer.mRoleServer.IsPlaying(member.mRole));
            record.set("LOGIN_TIME", (int)LastSeen(member.mRole));
            record.set("GMEMBER_LEVEL", member.mTitleLevel);
            record.set("GMEMBER_EXP", member.mTitleExp);
        }
        resp.set("MEMBER_LIST", memberTable);

        NiceTable applyTable = NewTable("ID", FIELD_TYPE.FIELD_INT, "NAME", FIELD_TYPE.FIELD_STRING, "LEVEL", FIELD_TYPE.FIELD_INT,
            "OCCUPATION", FIELD_TYPE.FIELD_INT);
        foreach (ServerRole applicant in guild.mApplyList)
        {
            DataRecord record = applyTable.CreateRecord(applicant.mDBID);
            record.set("NAME", applicant.mName);
            record.set("LEVEL", applicant.mLevel);
            record.set("OCCUPATION", applicant.mProfession);
        }
        resp.set("APPLY_LIST", applyTable);

        NiceTable impeachTable = NewTable("ID", FIELD_TYPE.FIELD_INT, "IS_AGREE", FIELD_TYPE.FIELD_BOOL);
        foreach (KeyValuePair<ServerRole, bool> vote in guild.mImpeachVoteMap)
        {
            impeachTable.CreateRecord(vote.Key.mDBID).set("IS_AGREE", vote.Value);
        }
        resp.set("IMPEACH_ID", guild.mImpeacher == null ? 0 : guild.mImpeacher.mDBID);
        resp.set("IMPEACH_TIME", (int)guild.mImpeachTime);
        resp.set("IMPEACH_LIST", impeachTable);
        resp.set("MESSAGE", guild.mMessageTable);
    }

    // GUILD_ID: the role asks to join; it joins at once where the guild lets its level in (GUILD_ID in the answer),
    // else the leader and the elders hear of it (SC_ApplyGuild)
    void ApplyGuild(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = GetGuild((int)request["GUILD_ID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (role.mGuild != null)
        {
            result = ERROR_CODE.ERROR_IS_GUILD_MEMBER;
        }
        else if (guild == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_EXIST;
        }
        else if (guild.mMemberList.Count >= (int)guild.GetRecord()["MAX_MEMBER_NUM"])
        {
            result = ERROR_CODE.ERROR_GUILD_FULL;
        }
        else if (guild.mApplyList.Contains(role))
        {
            result = ERROR_CODE.ERROR_IS_GUILD_APPLY;
        }
        else if (guild.mAutoApply && role.mLevel >= guild.mApplyLevel)
        {
            Join(client, guild, role, (int)GUILD_POSTION.NORMAL);
            resp.set("GUILD_ID", guild.mID);
        }
        else
        {
            guild.mApplyList.Add(role);
            foreach (ServerGuildMember member in guild.mMemberList)
            {
                if (member.mPosition != (int)GUILD_POSTION.NORMAL)
                {
                    tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_ApplyGuild");
                    evt.set("ID", role.mDBID);
                    evt.set("NAME", role.mName);
                    mServer.mRoleServer.Send(member.mRole, evt);
                }
            }
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID, IS_REFUSE: the leader or an elder lets an applicant in, or turns it away; one that joined another
    // guild meanwhile is no applicant any more (ERROR_GUILD_NOT_APPLY)
    void AcceptApply(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerRole applicant = role == null || role.mGuild == null ? null : role.mGuild.mApplyList.Find(apply => apply.mDBID == (int)request["PLAYER_ID"]);
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_GUILD_POSITION_APPLY;
        }
        else if (applicant == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_APPLY;
        }
        else if ((int)request["IS_REFUSE"] != 0)
        {
            role.mGuild.mApplyList.Remove(applicant);
        }
        else if (role.mGuild.mMemberList.Count >= (int)role.mGuild.GetRecord()["MAX_MEMBER_NUM"])
        {
            result = ERROR_CODE.ERROR_GUILD_FULL;
        }
        else
        {
            Join(client, role.mGuild, applicant, (int)GUILD_POSTION.NORMAL);
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID: a member invites a role of no guild that plays now (SC_GuildInviteMember)
    void InviteMember(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerRole target = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (target == null || !mServer.mRoleServer.IsPlaying(target))
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (target.mGuild != null)
        {
            result = ERROR_CODE.ERROR_IS_GUILD_MEMBER;
        }
        else
        {
            mInviteMap[target] = role;
            tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_GuildInviteMember");
            evt.set("PLAYER_ID", role.mDBID);
            evt.set("PLAYER_NAME", role.mName);
            evt.set("LEVEL", role.mLevel);
            evt.set("OCCUPATION", role.mProfession);
            mServer.mRoleServer.Send(target, evt);
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID (who invited), IS_REFUSE: the invited role joins that member's guild (GUILD_ID), or turns it down
    void AcceptInvite(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole inviter;
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || !mInviteMap.TryGetValue(role, out inviter) || inviter.mDBID != (int)request["PLAYER_ID"] || inviter.mGuild == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_EXIST;
        }
        else if ((int)request["IS_REFUSE"] != 0)
        {
            mInviteMap.Remove(role);
        }
        else if (role.mGuild != null)
        {
            result = ERROR_CODE.ERROR_IS_GUILD_MEMBER;
        }
        else if (inviter.mGuild.mMemberList.Count >= (int)inviter.mGuild.GetRecord()["MAX_MEMBER_NUM"])
        {
            result = ERROR_CODE.ERROR_GUILD_FULL;
        }
        else
        {
            resp.set("GUILD_ID", inviter.mGuild.mID);
            Join(client, inviter.mGuild, role, (int)GUILD_POSTION.NORMAL);
        }
        resp.set("RESULT", (int)result);
    }

    // INFO (the notice), ICON, AUTO_APPLY and APPLY_LEVEL, those that the request holds: the leader's and the elders'
    void ModifyGuild(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        if (result == ERROR_CODE.ERROR_NONE && self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            ServerGuild guild = role.mGuild;
            if (!request["INFO"].Empty())
            {
                guild.mNotice = (string)request["INFO"];
            }
            if (!request["ICON"].Empty())
            {
                guild.mIcon = (int)request["ICON"];
            }
            if (!request["AUTO_APPLY"].Empty())
            {
                guild.mAutoApply = (bool)request["AUTO_APPLY"];
                guild.mApplyLevel = (int)request["APPLY_LEVEL"];
            }
            SendToMembers(client, guild, role, "SC_ModifyGuild", evt => evt.set("ID", guild.mID));
        }
        resp.set("RESULT", (int)result);
    }

    // the member leaves the guild: its impeachment, votes and fragment ask end
    void RemoveMember(ServerGuild guild, ServerGuildMember member)
    {
        guild.mMemberList.Remove(member);
        guild.mImpeachVoteMap.Remove(member.mRole);
        guild.mFragmentAskTable.GetAllRecord().Remove(member.mRole.mDBID);
        if (guild.mImpeacher == member.mRole)
        {
            guild.mImpeacher = null;
            guild.mImpeachVoteMap.Clear();
        }
        member.mRole.mGuild = null;
    }

    // the role leaves its guild (SC_LeaveGuild to the others); a leader only as the last member, which ends the guild
    void LeaveGuild(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        if (result == ERROR_CODE.ERROR_NONE && self.mPosition == (int)GUILD_POSTION.LEADER && role.mGuild.mMemberList.Count > 1)
        {
            result = ERROR_CODE.ERROR_LEADER_CANNOT_LEAVE;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            ServerGuild guild = role.mGuild;
            RemoveMember(guild, self);
            if (guild.mMemberList.Count == 0)
            {
                mGuildList.Remove(guild);
            }
            SendToMembers(client, guild, null, "SC_LeaveGuild", evt => { evt.set("ID", role.mDBID); evt.set("NAME", role.mName); });
        }
        resp.set("RESULT", (int)result);
    }

    // the member of PLAYER_ID in the role's guild, or the error
    ERROR_CODE GetTarget(ServerRole role, tEvent request, out ServerGuildMember target)
    {
        target = role.mGuild.mMemberList.Find(member => member.mRole.mDBID == (int)request["PLAYER_ID"]);
        return target == null ? ERROR_CODE.ERROR_REQUIRE_SAME_GUILD_MEMBERSHIP : ERROR_CODE.ERROR_NONE;
    }

    // PLAYER_ID: a member of a lower position leaves the guild; all hear it (SC_KickGuildMember), it too
    void KickMember(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ServerGuildMember target = null;
        ERROR_CODE result = GetSelf(client, out role, out self);
        if (result == ERROR_CODE.ERROR_NONE && (result = GetTarget(role, request, out target)) == ERROR_CODE.ERROR_NONE)
        {
            if (target.mPosition >= self.mPosition)
            {
                result = ERROR_CODE.ERROR_NO_KICK_PERMISSION;
            }
            else
            {
                ServerGuild guild = role.mGuild;
                SendToMembers(client, guild, null, "SC_KickGuildMember", evt => { evt.set("ID", target.mRole.mDBID); evt.set("NAME", target.mRole.mName); });
                RemoveMember(guild, target);
            }
        }
        resp.set("RESULT", (int)result);
    }

    // PLAYER_ID, POSITION: the leader makes a member an elder or a member again, or hands it the leadership (and is a
    // member then); all hear it (SC_SetGuildPosition)
    void SetPosition(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ServerGuildMember target = null;
        ERROR_CODE result = GetSelf(client, out role, out self);
        int position = (int)request["POSITION"];
        if (result == ERROR_CODE.ERROR_NONE && self.mPosition != (int)GUILD_POSTION.LEADER)
        {
            result = ERROR_CODE.ERROR_IS_NOT_GUILD_LEADER;
        }
        else if (result == ERROR_CODE.ERROR_NONE && (result = GetTarget(role, request, out target)) == ERROR_CODE.ERROR_NONE)
        {
            if (target == self || position < (int)GUILD_POSTION.NORMAL || position > (int)GUILD_POSTION.LEADER)
            {
                result = ERROR_CODE.ERROR_INVALID_REQUEST;
            }
            else
            {
                if (position == (int)GUILD_POSTION.LEADER)
                {
                    self.mPosition = (int)GUILD_POSTION.NORMAL;
                }
                target.mPosition = position;
                SendToMembers(client, role.mGuild, null, "SC_SetGuildPosition", evt =>
                {
                    evt.set("ID", target.mRole.mDBID);
                    evt.set("POSITION", position);
                    evt.set("NAME", target.mRole.mName);
                });
            }
        }
        resp.set("RESULT", (int)result);
    }

    // an elder starts impeaching a leader that is away (IMPEACH_ABSENT_TIME); all hear it (SC_ImpeachGuild)
    void Impeach(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerGuild guild = role == null ? null : role.mGuild;
        ServerGuildMember leader = guild == null ? null : guild.GetLeader();
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (self.mPosition != (int)GUILD_POSTION.ELDER)
        {
            result = ERROR_CODE.ERROR_IMPEACH_POSITION;
        }
        else if (guild.mImpeacher != null)
        {
            result = ERROR_CODE.ERROR_ALREADY_IMPEACH;
        }
        else if (leader != null && (mServer.mRoleServer.IsPlaying(leader.mRole) || Now() - LastSeen(leader.mRole) < IMPEACH_ABSENT_TIME))
        {
            result = ERROR_CODE.ERROR_NOT_IMPEACH_TIME;
        }
        else
        {
            guild.mImpeacher = role;
            guild.mImpeachTime = Now();
            guild.mImpeachVoteMap[role] = true;
            SendToMembers(client, guild, null, "SC_ImpeachGuild", evt => { evt.set("ID", role.mDBID); evt.set("NAME", role.mName); });
            EndImpeach(client, guild);
        }
        resp.set("RESULT", (int)result);
    }

    // IS_AGREE: a member's vote on the impeachment, once
    void AcceptImpeach(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            EndImpeachOnTime(client, role.mGuild);
        }
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (role.mGuild.mImpeacher == null)
        {
            result = ERROR_CODE.ERROR_NOT_IMPEACH_TIME;
        }
        else if (role.mGuild.mImpeachVoteMap.ContainsKey(role))
        {
            result = ERROR_CODE.ERROR_ALREADY_IMPEACH;
        }
        else
        {
            role.mGuild.mImpeachVoteMap[role] = (bool)request["IS_AGREE"];
            EndImpeach(client, role.mGuild);
        }
        resp.set("RESULT", (int)result);
    }

    // an impeachment that more than half the members agree to, or, once out of time, more of the voters than refuse it,
    // makes the impeacher the leader, and the leader a member; one that half of them refuse fails (SC_ImpeachResult)
    void EndImpeach(GameClientNet client, ServerGuild guild, bool bTimeOver = false)
    {
        int agree = 0;
        foreach (bool vote in guild.mImpeachVoteMap.Values)
        {
            agree += vote ? 1 : 0;
        }
        int count = guild.mMemberList.Count;
        int against = guild.mImpeachVoteMap.Count - agree;
        bool succeed = bTimeOver ? agree > against : agree * 2 > count;
        if (!succeed && !bTimeOver && against * 2 < count)
        {
            return;
        }
        if (succeed)
        {
            ServerGuildMember leader = guild.GetLeader();
            if (leader != null)
            {
                leader.mPosition = (int)GUILD_POSTION.NORMAL;
            }
            guild.GetMember(guild.mImpeacher).mPosition = (int)GUILD_POSTION.LEADER;
        }
        guild.mImpeacher = null;
        guild.mImpeachVoteMap.Clear();
        SendToMembers(client, guild, null, "SC_ImpeachResult", evt => evt.set("RESULT", succeed));
    }

    void EndImpeachOnTime(GameClientNet client, ServerGuild guild)
    {
        if (guild.mImpeacher != null && Now() > guild.mImpeachTime + IMPEACH_TIME)
        {
            EndImpeach(client, guild, true);
        }
    }

    // LEVEL -1: TITLES, LEVEL_i: the title the guild gave each member level (GuildMemberLevel), empty for the default
    void LevelTitles(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            NiceData titles = new NiceData();
            foreach (KeyValuePair<int, string> title in role.mGuild.mLevelTitleMap)
            {
                titles.set("LEVEL_" + title.Key, title.Value);
            }
            resp.set("TITLES", titles);
        }
    }

    // LEVEL, TITLE: the leader or an elder names a member level
    void EditLevelTitle(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        int level = (int)request["LEVEL"];
        if (result == ERROR_CODE.ERROR_NONE && self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        else if (result == ERROR_CODE.ERROR_NONE && (level < 1 || level > DataCenter.mGuildMemberLevelConfig.GetRecordCount()))
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            role.mGuild.mLevelTitleMap[level] = (string)request["TITLE"];
        }
        resp.set("RESULT", (int)result);
    }

    // the leader or an elder raises the guild a level (GuildBase: an OPEN next level, EXP_COST, FUNDS_COST):
    // LEVEL, EXP, MONEY
    void LevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerGuild guild = role == null ? null : role.mGuild;
        DataRecord next = guild == null ? null : GetBaseRecord(guild.mLevel + 1);
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        else if (next == null || !(bool)next["OPEN"])
        {
            result = ERROR_CODE.ERROR_GUILD_LEVEL_LIMITED;
        }
        else if (guild.mExp < (int)guild.GetRecord()["EXP_COST"])
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_RESOURCE;
        }
        else if (guild.mFunds < (int)guild.GetRecord()["FUNDS_COST"])
        {
            result = ERROR_CODE.ERROR_GUILD_NO_ENOUGH_MONDEY;
        }
        else
        {
            guild.mExp -= (int)guild.GetRecord()["EXP_COST"];
            guild.mFunds -= (int)guild.GetRecord()["FUNDS_COST"];
            ++guild.mLevel;
            resp.set("LEVEL", guild.mLevel);
            resp.set("EXP", guild.mExp);
            resp.set("MONEY", guild.mFunds);
        }
        resp.set("RESULT", (int)result);
    }

    // a member's sign of the day: the awards of its guild's level (GuildBase SIGN_RES_TYPE/ID/NUM i), and the guild's
    // activity grows; GUILD_LEVEL
    void Sign(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        if (result == ERROR_CODE.ERROR_NONE && role.mGuildSignDay == mServer.Now().Date)
        {
            result = ERROR_CODE.ERROR_GUILD_SIGN_REPEATED;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            role.mGuildSignDay = mServer.Now().Date;
            ++role.mGuild.mPoint;
            DataRecord record = role.mGuild.GetRecord();
            for (int i = 1; i < 10; i++)
            {
                if ((int)record["SIGN_RES_TYPE" + i] > 0)
                {
                    Give(role, (int)record["SIGN_RES_TYPE" + i], (int)record["SIGN_RES_ID" + i], (int)record["SIGN_RES_NUM" + i]);
                }
            }
            resp.set("GUILD_LEVEL", role.mGuild.mLevel);
        }
        resp.set("RESULT", (int)result);
    }

    // OPEN: the leader or an elder opens the war readiness, paying its level's ARMS_COST from the funds, or closes it
    // (it lasts the day then); SHUTDOWNED, INWAR, FUNDS
    void StartWar(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerGuild guild = role == null ? null : role.mGuild;
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        else if ((bool)request["OPEN"] && guild.mFunds < (int)guild.GetRecord()["ARMS_COST"])
        {
            result = ERROR_CODE.ERROR_GUILD_NO_ENOUGH_MONDEY;
        }
        else if ((bool)request["OPEN"])
        {
            guild.mFunds -= (int)guild.GetRecord()["ARMS_COST"];
            guild.mWar = true;
            guild.mWarShutDown = false;
        }
        else
        {
            guild.mWarShutDown = guild.mWar;
        }
        if (guild != null)
        {
            resp.set("SHUTDOWNED", guild.mWarShutDown);
            resp.set("INWAR", guild.mWar);
            resp.set("FUNDS", guild.mFunds);
        }
        resp.set("RESULT", (int)result);
    }

    // SKILL_TABLE: SKILL_ID and its CONFIG_ID (GuildSkills INDEX) of each skill the guild learnt
    void SkillList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            NiceTable table = NewTable("SKILL_ID", FIELD_TYPE.FIELD_INT, "CONFIG_ID", FIELD_TYPE.FIELD_INT);
            foreach (KeyValuePair<int, int> skill in role.mGuild.mSkillMap)
            {
                table.CreateRecord(skill.Key).set("CONFIG_ID", skill.Value);
            }
            resp.set("SKILL_TABLE", table);
        }
    }

    // SKILL_ID: the leader or an elder raises a guild skill a level (GuildSkills: GUILD_LEVEL, UPGRATE_COST from the
    // funds); NOW_MONEY, CONFIG_ID
    void SkillUpgrade(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        ServerGuild guild = role == null ? null : role.mGuild;
        int skillID = (int)request["SKILL_ID"];
        int configID;
        if (guild == null || !guild.mSkillMap.TryGetValue(skillID, out configID))
        {
            configID = 0;
        }
        int level = configID == 0 ? 0 : (int)DataCenter.mGuildSkillConfig.GetData(configID, "LEVEL");
        DataRecord next = null;
        foreach (DataRecord record in DataCenter.mGuildSkillConfig.GetAllRecord().Values)
        {
            if ((int)record["SKILL_ID"] == skillID && (int)record["LEVEL"] == level + 1)
            {
                next = record;
            }
        }
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (self.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            result = ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        else if (next == null)
        {
            result = ERROR_CODE.ERROR_SKILL_EVOLU_MAX_LEVEL;
        }
        else if (guild.mLevel < (int)next["GUILD_LEVEL"])
        {
            result = ERROR_CODE.ERROR_GUILD_LEVEL_TOO_LOW;
        }
        else if (guild.mFunds < (int)next["UPGRATE_COST"])
        {
            result = ERROR_CODE.ERROR_GUILD_NO_ENOUGH_MONDEY;
        }
        else
        {
            guild.mFunds -= (int)next["UPGRATE_COST"];
            configID = next.getIndex();
            guild.mSkillMap[skillID] = configID;
            resp.set("NOW_MONEY", guild.mFunds);
        }
        resp.set("CONFIG_ID", configID);
        resp.set("RESULT", (int)result);
    }

    // DONATE_INDEX: a member's donation of the day (GuildDonate: its cost, the guild's experience and funds, the
    // member's contribution); DONATE_FLAG, CONTRIBUTION_LEFT, FUNDS, EXP, CONTRIBUTION
    void Donate(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        int index = (int)request["DONATE_INDEX"];
        DataRecord record = DataCenter.mGuildDonateConfig.GetRecord(index);
        if (role != null && role.mGuildDonateDay != DateTime.UtcNow.Date)
        {
            role.mGuildDonateDay = DateTime.UtcNow.Date;
            role.mGuildDonate = 0;
        }
        if (result == ERROR_CODE.ERROR_NONE && record == null)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (result == ERROR_CODE.ERROR_NONE && (role.mGuildDonate & (1 << (index - 1))) != 0)
        {
            result = ERROR_CODE.ERROR_GUILD_DONATE_REPEATED;
        }
        else if (result == ERROR_CODE.ERROR_NONE
            && (result = Pay(role, (int)record["RESOURCE_TYPE"], (int)record["RESOURCE_INDEX"], (int)record["RESOURCE_NUM"])) == ERROR_CODE.ERROR_NONE)
        {
            role.mGuildDonate |= 1 << (index - 1);
            Give(role, (int)RESOURCE_TYPE.RESOURCE_GUILD_EXP, 0, (int)record["GUILD_EXP"]);
            Give(role, (int)RESOURCE_TYPE.RESOURCE_GUILD_FUNDS, 0, (int)record["GUILD_FUNDS"]);
            Give(role, (int)RESOURCE_TYPE.RESOURCE_GUILD_DONATE_PONT, 0, (int)record["GUILD_CONTRIBUTION"]);
            resp.set("DONATE_FLAG", role.mGuildDonate);
            resp.set("CONTRIBUTION_LEFT", role.mGuildContribution);
            resp.set("FUNDS", role.mGuild.mFunds);
            resp.set("EXP", role.mGuild.mExp);
            resp.set("CONTRIBUTION", self.mContribution);
        }
        resp.set("RESULT", (int)result);
    }

    // a member buys the festival cake (GuildFestivalCake 1: COST_DIAMOND): the guild's experience and funds grow and
    // every member gets its awards; GUILD_EXP, GUILD_FUNDS, their growth, REWARD_TYPE/INDEX/NUM_i
    void BuyCake(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        DataRecord cake = DataCenter.mGuildFestivalCakeConfig.GetRecord(1);
        if (result == ERROR_CODE.ERROR_NONE && cake == null)
        {
            result = ERROR_CODE.ERROR_CONFIG_NOT_EXIST;
        }
        else if (result == ERROR_CODE.ERROR_NONE
            && (result = Pay(role, (int)RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)cake["COST_DIAMOND"])) == ERROR_CODE.ERROR_NONE)
        {
            Give(role, (int)RESOURCE_TYPE.RESOURCE_GUILD_EXP, 0, (int)cake["GUILD_EXP"]);
            Give(role, (int)RESOURCE_TYPE.RESOURCE_GUILD_FUNDS, 0, (int)cake["GUILD_FUNDS"]);
            for (int i = 1; i <= 4; ++i)
            {
                if ((int)cake["REWARD_TYPE_" + i] > 0)
                {
                    foreach (ServerGuildMember member in role.mGuild.mMemberList)
                    {
                        Give(member.mRole, (int)cake["REWARD_TYPE_" + i], (int)cake["REWARD_INDEX_" + i], (int)cake["REWARD_NUM_" + i]);
                    }
                    resp.set("REWARD_TYPE_" + i, (int)cake["REWARD_TYPE_" + i]);
                    resp.set("REWARD_INDEX_" + i, (int)cake["REWARD_INDEX_" + i]);
                    resp.set("REWARD_NUM_" + i, (int)cake["REWARD_NUM_" + i]);
                }
            }
            resp.set("GUILD_EXP", role.mGuild.mExp);
            resp.set("GUILD_FUNDS", role.mGuild.mFunds);
            resp.set("GUILD_EXP_INC", (int)cake["GUILD_EXP"]);
            resp.set("GUILD_FUNDS_INC", (int)cake["GUILD_FUNDS"]);
        }
        resp.set("RESULT", (int)result);
    }

    // FRAGMENT_TABLE: the members' fragment asks
    void FragmentAskList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            resp.set("FRAGMENT_TABLE", role.mGuild.mFragmentAskTable);
        }
    }

    // how many of a fragment a member may ask for: GlobalConfig's GUILD_REQUEST_COUNT_PET for a pet's, else by its
    // equipment (EquipComposition, EquipConfig): a weapon's or another's, orange or above
    static int GetAskCount(int fragmentIndex)
    {
        foreach (DataRecord compose in DataCenter.mEquipComposition.GetAllRecord().Values)
        {
            if ((int)compose["ITEM_INDEX"] == fragmentIndex)
            {
                DataRecord equip = DataCenter.mEquipConfig.GetRecord((int)compose["EQUIP_INDEX"]);
                string kind = equip != null && (int)equip["TYPE"] == (int)EQUIP_LOCATION.EQUIP_WEAPON ? "WEAPON" : "DEFENSE";
                string quality = equip != null && (int)equip["QUALITY"] > (int)QUALITY_TYPE.ORANGE ? "2" : "1";
                return (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_" + kind + "_" + quality, "VALUE");
            }
        }
        return (int)DataCenter.mGlobalConfig.GetData("GUILD_REQUEST_COUNT_PET", "VALUE");
    }

    // FRAGMENT_INDEX: a member asks the guild for a fragment, one ask at a time, with its quota of the day
    // (FRAGMENT_ASK_QUOTA); the others hear it (SC_AddNewAsking)
    void AskFragment(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        int fragmentIndex = (int)request["FRAGMENT_INDEX"];
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (DataCenter.mItemConfig.GetRecord(fragmentIndex) == null)
        {
            result = ERROR_CODE.ERROR_GUILD_FRAGMENT_NOT_DONATABLE;
        }
        else if (role.mGuild.mFragmentAskTable.GetRecord(role.mDBID) != null || !UseQuota(role, PERIOD_QUOTA.FRAGMENT_ASK_QUOTA))
        {
            result = ERROR_CODE.ERROR_NO_FRAGMENT_ASK_QUOTA;
        }
        else
        {
            DataRecord ask = role.mGuild.mFragmentAskTable.CreateRecord(role.mDBID);
            ask.set("FRAGMENT_INDEX", fragmentIndex);
            ask.set("ASK_COUNT", GetAskCount(fragmentIndex));
            ask.set("OBTAIN_COUNT", 0);
            SendToMembers(client, role.mGuild, role, "SC_AddNewAsking", evt =>
            {
                evt.set("FRAGMENT_INDEX", fragmentIndex);
                evt.set("ASKER_ID", role.mDBID);
                evt.set("ASK_COUNT", (int)ask["ASK_COUNT"]);
            });
        }
        resp.set("RESULT", (int)result);
    }

    // TARGET_ID, DONATE_COUNT: a member gives another the fragments it asked for; the members hear it
    // (SC_FragmentDonated), and the giver gets PieceDonateReward's award of a pet's or an equipment's fragment (AWARD_TYPE)
    void DonateFragment(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        DataRecord ask = role == null || role.mGuild == null ? null : role.mGuild.mFragmentAskTable.GetRecord((int)request["TARGET_ID"]);
        int count = (int)request["DONATE_COUNT"];
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (ask == null || ask.getIndex() == role.mDBID)
        {
            result = ERROR_CODE.ERROR_INVALID_DONTE_TARGET;
        }
        else if (count <= 0 || (int)ask["OBTAIN_COUNT"] + count > (int)ask["ASK_COUNT"])
        {
            result = ERROR_CODE.ERROR_INVALID_DONTE_COUNT;
        }
        else if ((result = Pay(role, (int)RESOURCE_TYPE.RESOURCE_ITEM, (int)ask["FRAGMENT_INDEX"], count)) == ERROR_CODE.ERROR_NONE)
        {
            ServerRole asker = role.mGuild.mMemberList.Find(member => member.mRole.mDBID == ask.getIndex()).mRole;
            int fragmentIndex = (int)ask["FRAGMENT_INDEX"];
            int nowCount = (int)ask["OBTAIN_COUNT"] + count;
            ask.set("OBTAIN_COUNT", nowCount);
            mServer.mRoleServer.AddItem(asker, fragmentIndex, count);
            if (nowCount >= (int)ask["ASK_COUNT"])
            {
                role.mGuild.mFragmentAskTable.GetAllRecord().Remove(asker.mDBID);
            }
            int awardType = (int)DataCenter.mItemConfig.GetData(fragmentIndex, "TYPE") == (int)ITEM_TYPE.PET_FRAGMENT ? 1 : 2;
            DataRecord award = DataCenter.mFragmentDonateAwardConfig.GetRecord(awardType);
            for (int i = 1; award != null && i <= 10 && (int)award["AWARD_TYPE_" + i] > 0; i++)
            {
                Give(role, (int)award["AWARD_TYPE_" + i], (int)award["AWARD_ID_" + i], (int)award["AWARD_NUM_" + i]);
            }
            resp.set("AWARD_TYPE", awardType);
            SendToMembers(client, role.mGuild, null, "SC_FragmentDonated", evt =>
            {
                evt.set("FRAGMENT_INDEX", fragmentIndex);
                evt.set("OWNER_ID", asker.mDBID);
                evt.set("NOW_COUNT", nowCount);
            });
        }
        resp.set("RESULT", (int)result);
    }

    // beside the guild's daily missions (MISSION_TAG eGuild, DailyMissionServer): the member's title level and points,
    // GMEMBER_LEVEL and GMEMBER_EXP
    void MemberLevel(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        if ((int)request["MISSION_TAG"] == (int)eDailyMissionsTag.eGuild && GetSelf(client, out role, out self) == ERROR_CODE.ERROR_NONE)
        {
            resp.set("GMEMBER_LEVEL", self.mTitleLevel);
            resp.set("GMEMBER_EXP", self.mTitleExp);
        }
    }

    // CONTEXT: a member's message to its guild, which every member's client gets (SC_GuildChat), its own too
    void Chat(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        ServerGuildMember self;
        ERROR_CODE result = GetSelf(client, out role, out self);
        string text = (string)request["CONTEXT"];
        if (result == ERROR_CODE.ERROR_NONE && string.IsNullOrEmpty(text))
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            NiceTable messages = role.mGuild.mMessageTable;
            DataRecord message = messages.CreateRecord(++mLastMessageID);
            message.set("SENDER_ID", role.mDBID);
            message.set("TEXT", text);
            message.set("TIME", (ulong)Now());
            SendToMembers(client, role.mGuild, null, "SC_GuildChat", evt => { evt.set("ID", role.mDBID); evt.set("CONTEXT", text); });
        }
        resp.set("RESULT", (int)result);
    }
}
