// Stands in for the game server's guild treasure: a member buries a treasure map (GuildTreasure: its token, LIFE_TIME hours) and
// leads the team that hunts it (CS_RequestStartGuildTreasure), others of its guild join (CS_RequestJoinGuildTreasure); the team
// gains the treasure's resource, SPEED a minute, and every DROP_TIME minutes drops DROP_NUM of it that the guild's other
// members pick, PICK_NUM a pick, half for the picker and half for the team (CS_RequestPickDropsGuildTreasure), and meets the
// next of GuildTreasureEvents (its CHANGE_PERCENT of the gain); its leader robs another guild's team (CS_RequestRobGuildTreasure:
// GUILD_TREASURE_ROB_COUNT times, won by the stronger team, GUILD_TREASURE_ROB_PERCENT of its gain); when the time is over each
// member settles the gain (CS_RequestSettleGuildTreasure). The lists (CS_RequestGuildTreasureList) and answers hold the teams as
// GuildTreasureData reads them
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public GuildTreasureServer mGuildTreasureServer = null;

    partial void RegisterGuildTreasureServer()
    {
        mGuildTreasureServer = new GuildTreasureServer(this);
    }
}

public partial class ServerRole
{
    // the treasure team it is in until it settles, null: none
    public ServerTreasure mTreasure;
}

// a treasure team: its GuildTreasure row, guild, leader and members, its times (unix seconds), the gain that is not of its SPEED
// (picks, events, robs), its drop now and who picked it, its robs, its events (GuildTreasureEventData), who settled
public class ServerTreasure
{
    public int mID;
    public DataRecord mConfig;
    public ServerGuild mGuild;
    public ServerRole mOwner;
    public List<ServerRole> mMemberList = new List<ServerRole>();
    public long mStartTime;
    public long mEndTime;
    public float mBonus;
    public int mDrop;
    public long mNextDropTime;
    public int mNextEvent;
    public List<ServerRole> mPickList = new List<ServerRole>();
    public int mRobCount;
    public List<object[]> mEventList = new List<object[]>();
    public List<ServerRole> mSettleList = new List<ServerRole>();
}

public class GuildTreasureServer
{
    // the least time a team has left that a member may join (GuildTreasureNotJoinWindow: an hour)
    public const long JOIN_LEFT_TIME = 3600;

    GameServer mServer;
    public List<ServerTreasure> mTreasureList = new List<ServerTreasure>();
    int mLastTreasureID = 0;

    public GuildTreasureServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestGuildTreasureList", TreasureList);
        server.Register("CS_RequestStartGuildTreasure", StartTreasure);
        server.Register("CS_RequestJoinGuildTreasure", JoinTreasure);
        server.Register("CS_RequestPickDropsGuildTreasure", PickDrops);
        server.Register("CS_RequestRobGuildTreasure", RobTreasure);
        server.Register("CS_RequestSettleGuildTreasure", SettleTreasure);
    }

    long Now()
    {
        return new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds();
    }

    // the team's drops and events up to now: each drop replaces the last (no one has picked it yet) and brings the next event
    void Update(ServerTreasure treasure)
    {
        long now = Math.Min(Now(), treasure.mEndTime);
        while (treasure.mNextDropTime <= now)
        {
            treasure.mDrop = (int)treasure.mConfig["DROP_NUM"];
            treasure.mPickList.Clear();
            List<DataRecord> eventList = new List<DataRecord>(DataCenter.mGuildTreasureEventConfig.GetAllRecord().Values);
            if (eventList.Count > 0)
            {
                DataRecord config = eventList[treasure.mNextEvent++ % eventList.Count];
                float change = Gain(treasure, treasure.mNextDropTime) * (int)config["CHANGE_PERCENT"] / 100f;
                treasure.mBonus += change;
                AddEvent(treasure, GuildTreasureEventData.eType.OccurEvent, config.getIndex(), treasure.mNextDropTime, (int)config["CHANGE_PERCENT"], "", "");
            }
            treasure.mNextDropTime += (int)treasure.mConfig["DROP_TIME"] * 60;
        }
    }

    // the team's gain at that time: SPEED a minute since it began, and its bonus
    static float Gain(ServerTreasure treasure, long time)
    {
        long end = Math.Min(time, treasure.mEndTime);
        return Math.Max(0f, (float)treasure.mConfig["SPEED"] * (end - treasure.mStartTime) / 60f + treasure.mBonus);
    }

    int RobbableNum(ServerTreasure treasure)
    {
        return (int)(Gain(treasure, Now()) * (int)DataCenter.mGlobalConfig.GetData("GUILD_TREASURE_ROB_PERCENT", "VALUE") / 100);
    }

    float FightPower(ServerTreasure treasure)
    {
        float power = 0f;
        foreach (ServerRole member in treasure.mMemberList)
        {
            power += mServer.mEquipServer.GetFightPower(member);
        }
        return power;
    }

    static void AddEvent(ServerTreasure treasure, GuildTreasureEventData.eType type, int index, long time, int percent, string treasureName, string opName)
    {
        treasure.mEventList.Add(new object[] { (int)type, index, (int)time, (float)percent, treasureName, opName });
    }

    // a team as GuildTreasureData reads it, for the role: the times from now, its events with its gain and its next find (its
    // own team's) or none
    void WriteTreasure(DataBuffer data, ServerTreasure treasure, ServerRole role, bool bWithEvents)
    {
        Update(treasure);
        long now = Now();
        data.write(treasure.mID);
        data.write(treasure.mConfig.getIndex());
        data.write((ulong)now);
        data.write((int)(treasure.mEndTime - now));
        data.write(treasure.mOwner.mDBID);
        data.write(treasure.mRobCount);
        data.write(treasure.mPickList.Contains(role));
        data.write(RobbableNum(treasure));
        data.writeString(treasure.mOwner.mName);
        data.writeString(treasure.mGuild.mName);
        data.write(treasure.mMemberList.Count);
        data.write(FightPower(treasure));
        data.write(treasure.mDrop);
        data.write((int)(treasure.mNextDropTime - now));
        data.write(bWithEvents);
        if (bWithEvents)
        {
            foreach (object[] evt in treasure.mEventList)
            {
                data.write((int)evt[0]);
                data.write((int)evt[1]);
                data.write((int)evt[2]);
                data.write((float)evt[3]);
                data.write(0);
                data.writeString((string)evt[4]);
                data.writeString((string)evt[5]);
            }
            data.write(Gain(treasure, now));
            data.write(0f);
            data.write((int)(Math.Min(treasure.mNextDropTime, treasure.mEndTime) - now));
        }
    }

    // the teams in a list: their count, a length, each team
    DataBuffer TreasureListData(List<ServerTreasure> treasureList, ServerRole role)
    {
        DataBuffer data = new DataBuffer(256);
        data.write(treasureList.Count);
        data.write(0);
        foreach (ServerTreasure treasure in treasureList)
        {
            WriteTreasure(data, treasure, role, false);
        }
        return data;
    }

    // WITCH_LIST (GuildTreasureData.TreasuerRequestType): the role's own team with its events (none: it is in no team), the
    // full teams of its guild that it may pick the drops of, the other guilds' teams it may rob (PAGE, COUNT of them a page,
    // HAVE_NEXT), the teams of its guild it may join; TREASURES
    void TreasureList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = role == null ? null : role.mGuild;
        GuildTreasureData.TreasuerRequestType type = (GuildTreasureData.TreasuerRequestType)(int)request["WITCH_LIST"];
        if (guild == null || (type == GuildTreasureData.TreasuerRequestType.eMyTreasure && role.mTreasure == null))
        {
            resp.set("RESULT", (int)(guild == null ? ERROR_CODE.ERROR_REQUIRE_GUILD_MEMBERSHIP : ERROR_CODE.ERROR_GUILD_NOT_IN_TREAUSER_TEAM));
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        long now = Now();
        if (type == GuildTreasureData.TreasuerRequestType.eMyTreasure)
        {
            DataBuffer data = new DataBuffer(256);
            Update(role.mTreasure);
            data.write(1);
            data.write(role.mTreasure.mEventList.Count);
            WriteTreasure(data, role.mTreasure, role, true);
            resp.set("TREASURES", data);
        }
        else if (type == GuildTreasureData.TreasuerRequestType.ePickUpableTreasures)
        {
            resp.set("TREASURES", TreasureListData(mTreasureList.FindAll(t => t.mGuild == guild && t != role.mTreasure && t.mEndTime > now
                && t.mMemberList.Count >= (int)t.mConfig["MAX_MEMBERS"]), role));
        }
        else if (type == GuildTreasureData.TreasuerRequestType.eJoinableTreasures)
        {
            resp.set("TREASURES", TreasureListData(mTreasureList.FindAll(t => t.mGuild == guild && t.mEndTime > now
                && t.mMemberList.Count < (int)t.mConfig["MAX_MEMBERS"]), role));
        }
        else
        {
            List<ServerTreasure> robList = mTreasureList.FindAll(t => t.mGuild != guild && t.mEndTime > now);
            int count = Math.Max(1, (int)request["COUNT"]);
            int first = (int)request["PAGE"] * count;
            resp.set("TREASURES", TreasureListData(robList.GetRange(Math.Min(first, robList.Count), Math.Max(0, Math.Min(count, robList.Count - first))), role));
            resp.set("HAVE_NEXT", first + count < robList.Count);
        }
    }

    // why the role may not join a team: no guild, in a team already, no treasure quota left; ERROR_NONE: it may
    ERROR_CODE CanJoin(ServerRole role)
    {
        if (role == null || role.mGuild == null)
        {
            return ERROR_CODE.ERROR_REQUIRE_GUILD_MEMBERSHIP;
        }
        if (role.mTreasure != null)
        {
            return ERROR_CODE.ERROR_GUILD_ALREADY_IN_TREAUSER_TEAM;
        }
        if ((int)mServer.mGuildServer.GetQuotaTable(role).GetRecord((int)PERIOD_QUOTA.GUILD_TREASURE)["QUOTA_VALUE"] <= 0)
        {
            return ERROR_CODE.ERROR_GUILD_TREASURE_NO_QUOTA;
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // the role is a member of the team, for a treasure quota; TREASURES: the team
    void Join(ServerTreasure treasure, ServerRole role, tEvent resp)
    {
        mServer.mGuildServer.UseQuota(role, PERIOD_QUOTA.GUILD_TREASURE);
        treasure.mMemberList.Add(role);
        role.mTreasure = treasure;
        resp.set("TREASURES", TreasureListData(new List<ServerTreasure> { treasure }, role));
    }

    // TREASUER_INDEX: the role buries that treasure's map (its TREASURE_TOKEN) and leads its team
    void StartTreasure(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mGuildTreasureConfig.GetRecord((int)request["TREASUER_INDEX"]);
        ERROR_CODE result = CanJoin(role);
        if (result == ERROR_CODE.ERROR_NONE && config == null)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            result = mServer.mShopServer.Pay(role, (RESOURCE_TYPE)(int)config["TREASURE_TOKEN_TYPE"], (int)config["TREASURE_TOKEN_ID"], 1);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        ServerTreasure treasure = new ServerTreasure();
        treasure.mID = ++mLastTreasureID;
        treasure.mConfig = config;
        treasure.mGuild = role.mGuild;
        treasure.mOwner = role;
        treasure.mStartTime = Now();
        treasure.mEndTime = treasure.mStartTime + (int)config["LIFE_TIME"] * 3600;
        treasure.mNextDropTime = treasure.mStartTime + (int)config["DROP_TIME"] * 60;
        mTreasureList.Add(treasure);
        Join(treasure, role, resp);
        LOG.log("Guild treasure > " + role.mName + " buries " + config.getIndex());
    }

    // TREASURE_ID: the role joins a team of its guild that is not full and has an hour left
    void JoinTreasure(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerTreasure treasure = mTreasureList.Find(t => t.mID == (int)request["TREASURE_ID"]);
        ERROR_CODE result = CanJoin(role);
        if (result != ERROR_CODE.ERROR_NONE)
        {
        }
        else if (treasure == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_TREASER_TEAM_ID;
        }
        else if (treasure.mGuild != role.mGuild)
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_MUSTI_IN_SAME_GUILD;
        }
        else if (treasure.mMemberList.Count >= (int)treasure.mConfig["MAX_MEMBERS"])
        {
            result = ERROR_CODE.ERROR_TEAM_FULL;
        }
        else if (treasure.mEndTime - Now() < JOIN_LEFT_TIME)
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_NOT_ENOUGH_LEFT_TIME;
        }
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            Join(treasure, role, resp);
        }
    }

    // TREASURE_ID: a member picks the drop of another's team of its guild, once a drop: PICKED for it, AWARD for the team (its
    // OtherPickupMe event)
    void PickDrops(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerTreasure treasure = mTreasureList.Find(t => t.mID == (int)request["TREASURE_ID"]);
        if (treasure != null)
        {
            Update(treasure);
        }
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || role.mGuild == null)
        {
            result = ERROR_CODE.ERROR_REQUIRE_GUILD_MEMBERSHIP;
        }
        else if (treasure == null || treasure == role.mTreasure)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_TREASER_TEAM_ID;
        }
        else if (treasure.mGuild != role.mGuild)
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_MUSTI_IN_SAME_GUILD;
        }
        else if (treasure.mPickList.Contains(role))
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_ALREADY_PICKED;
        }
        else if (treasure.mDrop <= 0)
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_NO_PICKABLE_RES;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        int pick = Math.Min(treasure.mDrop, (int)treasure.mConfig["PICK_NUM"]);
        int picked = pick - pick / 2;
        treasure.mDrop -= pick;
        treasure.mPickList.Add(role);
        treasure.mBonus += pick / 2;
        mServer.mMailServer.AddResource(role, new ResourceReward((int)treasure.mConfig["TREASURE_INDEX"], (int)treasure.mConfig["TREASURE_TYPE"], picked));
        AddEvent(treasure, GuildTreasureEventData.eType.OtherPickupMe, 0, Now(), pick / 2, "", role.mName);
        resp.set("PICKED", picked);
        resp.set("AWARD", pick / 2);
    }

    // TREASURE_ID: a team's leader robs another guild's team, GUILD_TREASURE_ROB_COUNT times: the stronger team (fight power)
    // wins, the robbers taking its robbable gain (GUILD_TREASURE_ROB_PERCENT); both teams keep the event; a lost rob is
    // ERROR_GUILD_TREASURE_ROB_FAILED
    void RobTreasure(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerTreasure own = role == null ? null : role.mTreasure;
        ServerTreasure target = mTreasureList.Find(t => t.mID == (int)request["TREASURE_ID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (own == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_IN_TREAUSER_TEAM;
        }
        else if (own.mOwner != role)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_TREASURE_SUONER;
        }
        else if (own.mRobCount >= (int)DataCenter.mGlobalConfig.GetData("GUILD_TREASURE_ROB_COUNT", "VALUE"))
        {
            result = ERROR_CODE.ERROR_GUILD_NO_ROBS_COUNT;
        }
        else if (target == null || target.mEndTime <= Now())
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_TREASER_TEAM_ID;
        }
        else if (target.mGuild == own.mGuild)
        {
            result = ERROR_CODE.ERROR_GUILD_CAN_NOT_ROB_IN_SAME_GUILD;
        }
        if (result == ERROR_CODE.ERROR_NONE)
        {
            Update(own);
            Update(target);
            ++own.mRobCount;
            bool bWin = FightPower(own) >= FightPower(target);
            int robbed = bWin ? RobbableNum(target) : 0;
            int percent = (int)(robbed * 100 / Math.Max(1f, Gain(target, Now())));
            target.mBonus -= robbed;
            own.mBonus += robbed;
            long now = Now();
            AddEvent(own, bWin ? GuildTreasureEventData.eType.RobSuccessed : GuildTreasureEventData.eType.RobFailed, 0, now, 0, target.mOwner.mName, role.mName);
            AddEvent(target, bWin ? GuildTreasureEventData.eType.DagovernorSuccessed : GuildTreasureEventData.eType.DagovernorFailed, 0, now,
                -percent, target.mOwner.mName, role.mName);
            result = bWin ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_GUILD_TREASURE_ROB_FAILED;
            LOG.log("Guild treasure > " + role.mName + " robs " + target.mOwner.mName + (bWin ? ": " + robbed : ": failed"));
        }
        resp.set("RESULT", (int)result);
    }

    // a member of a team whose time is over takes its gain (RES_TYPE, RES_ID, RES_NUM: the treasure's resource) and leaves it;
    // the team ends when all have
    void SettleTreasure(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerTreasure treasure = role == null ? null : role.mTreasure;
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (treasure == null)
        {
            result = ERROR_CODE.ERROR_GUILD_NOT_IN_TREAUSER_TEAM;
        }
        else if (treasure.mEndTime > Now())
        {
            result = ERROR_CODE.ERROR_GUILD_TREASURE_NOT_COMPLETE;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        Update(treasure);
        int num = (int)Gain(treasure, treasure.mEndTime);
        ResourceReward reward = new ResourceReward((int)treasure.mConfig["TREASURE_INDEX"], (int)treasure.mConfig["TREASURE_TYPE"], num);
        mServer.mMailServer.AddResource(role, reward);
        treasure.mSettleList.Add(role);
        role.mTreasure = null;
        if (treasure.mSettleList.Count >= treasure.mMemberList.Count)
        {
            mTreasureList.Remove(treasure);
        }
        resp.set("RES_TYPE", reward.mRewardType);
        resp.set("RES_ID", reward.mRewardID);
        resp.set("RES_NUM", reward.mRewardCount);
    }
}
