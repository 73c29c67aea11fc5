// Stands in for the game server's rankings: the roles by level, fight power or arena place, the guilds by level or stage
// progress, each computed when asked from the roles, guilds and arena places the server keeps; the server keeps no
// tower or world battle records, so those rankings hold nobody
using System;
using System.Collections.Generic;
using Logic;

public partial class GameServer
{
    public RankingServer mRankingServer = null;

    partial void RegisterRankingServer()
    {
        mRankingServer = new RankingServer(this);
    }
}

public class RankingServer
{
    // the places a ranking shows
    public const int MAX_RANKING = 50;

    GameServer mServer;

    public RankingServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestRanking", Ranking);
        server.Register("CS_ProvingTowerRank", ProvingTowerRank);
        server.Register("CS_RequestWorldBattleRanking", WorldBattleRanking);
        server.Register("CS_GuildRank", GuildRank);
    }

    // every role the server keeps (their DBIDs count from 1)
    List<ServerRole> GetAllRoles()
    {
        List<ServerRole> roleList = new List<ServerRole>();
        for (ServerRole role; (role = mServer.mRoleServer.FindRole(roleList.Count + 1)) != null; )
        {
            roleList.Add(role);
        }
        return roleList;
    }

    // RANKING_FIELD (LEVEL, FIGHT_POWER, PVP_RANK): RESULT, SELF (the playing role's place, 0 off the ranking) and
    // RANKING_LIST: the count, then ID, NAME, LEVEL, OCCUPATION, FIGHT_POWER and PVP_RANK of each place
    void Ranking(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole self = mServer.mRoleServer.GetPlayingRole(client);
        List<ServerRole> roleList = new List<ServerRole>();
        string field = (string)request["RANKING_FIELD"];
        if (field == "LEVEL")
        {
            roleList = GetAllRoles();
            roleList.Sort((a, b) => a.mLevel != b.mLevel ? b.mLevel.CompareTo(a.mLevel) : b.mExp != a.mExp ? b.mExp.CompareTo(a.mExp) : a.mDBID.CompareTo(b.mDBID));
        }
        else if (field == "FIGHT_POWER")
        {
            roleList = GetAllRoles();
            Dictionary<ServerRole, int> powerMap = new Dictionary<ServerRole, int>();
            roleList.ForEach(x => powerMap[x] = mServer.mEquipServer.GetFightPower(x));
            roleList.Sort((a, b) => powerMap[a] != powerMap[b] ? powerMap[b].CompareTo(powerMap[a]) : a.mDBID.CompareTo(b.mDBID));
        }
        else if (field == "PVP_RANK")
        {
            roleList = GetAllRoles();
            roleList.Sort((a, b) => mServer.mPVPServer.Rank(a).CompareTo(mServer.mPVPServer.Rank(b)));
        }
        SendRoleRanking(roleList, self, resp);
    }

    // RANKING_FIELD PROVED_LEVEL: the roles that passed a floor of the tower by the highest (ClimbTowerServer), as PVP_RANK of
    // each place; SELF_VALUE the role's own
    void ProvingTowerRank(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole self = mServer.mRoleServer.GetPlayingRole(client);
        List<ServerRole> roleList = GetAllRoles().FindAll(x => x.mProvedLevel > 0);
        roleList.Sort((a, b) => a.mProvedLevel != b.mProvedLevel ? b.mProvedLevel.CompareTo(a.mProvedLevel) : a.mDBID.CompareTo(b.mDBID));
        SendRoleRanking(roleList, self, resp, x => x.mProvedLevel);
        resp.set("SELF_VALUE", self == null ? "0" : self.mProvedLevel.ToString());
    }

    // the places' last value is the role's PVP rank, or what rankValue gives
    void SendRoleRanking(List<ServerRole> roleList, ServerRole self, tEvent resp, Func<ServerRole, int> rankValue = null)
    {
        int count = Math.Min(roleList.Count, MAX_RANKING);
        DataBuffer data = new DataBuffer();
        data.write(count);
        for (int i = 0; i < count; ++i)
        {
            ServerRole role = roleList[i];
            data.write(role.mDBID);
            data.writeString(role.mName);
            data.write(role.mLevel);
            data.write(role.mProfession);
            data.write(mServer.mEquipServer.GetFightPower(role));
            data.write(rankValue == null ? mServer.mPVPServer.Rank(role) : rankValue(role));
        }
        int place = roleList.IndexOf(self) + 1;
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("SELF", place <= count ? place : 0);
        resp.set("RANKING_LIST", data);
    }

    // RESULT (a bool), SELF, SELF_VALUE and RANKING_LIST of the world battle: the count, then NAME, OCCUPATION, LEVEL
    // and a short of each place
    void WorldBattleRanking(GameClientNet client, tEvent request, tEvent resp)
    {
        DataBuffer data = new DataBuffer();
        data.write(0);
        resp.set("RESULT", true);
        resp.set("SELF", 0);
        resp.set("SELF_VALUE", 0);
        resp.set("RANKING_LIST", data);
    }

    // RANKING_FIELD (RANK_LEVEL, RANK_STAGE_PROGRESS): RESULT, SELF (the playing role's guild's place), STAGE_PROGRESS
    // and RANKING_LIST: the count, then ID, NAME, icon, LEVEL, EXP and stage progress (GuildStageServer) of each guild;
    // the stage ranking by progress first, both then by level and experience
    void GuildRank(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole self = mServer.mRoleServer.GetPlayingRole(client);
        List<ServerGuild> guildList = new List<ServerGuild>(mServer.mGuildServer.mGuildList);
        bool bStage = (string)request["RANKING_FIELD"] == "RANK_STAGE_PROGRESS";
        guildList.Sort((a, b) => bStage && GuildStageServer.Progress(a) != GuildStageServer.Progress(b)
            ? GuildStageServer.Progress(b).CompareTo(GuildStageServer.Progress(a))
            : a.mLevel != b.mLevel ? b.mLevel.CompareTo(a.mLevel) : b.mExp != a.mExp ? b.mExp.CompareTo(a.mExp) : a.mID.CompareTo(b.mID));
        int count = Math.Min(guildList.Count, MAX_RANKING);
        DataBuffer data = new DataBuffer();
        data.write(count);
        for (int i = 0; i < count; ++i)
        {
            data.write(guildList[i].mID);
            data.writeString(guildList[i].mName);
            data.write(guildList[i].mIcon);
            data.write(guildList[i].mLevel);
            data.write(guildList[i].mExp);
            data.write(GuildStageServer.Progress(guildList[i]));
        }
        int place = self == null || self.mGuild == null ? 0 : guildList.IndexOf(self.mGuild) + 1;
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("SELF", place <= count ? place : 0);
        resp.set("STAGE_PROGRESS", (self == null || self.mGuild == null ? 0 : GuildStageServer.Progress(self.mGuild)).ToString());
        resp.set("RANKING_LIST", data);
    }
}
