// Stands in for the game server's guild stages (SceneConfig's TYPE 116): each guild's progress, the clears of its stages by
// its members and their fights of the day (CS_GuildStageProgress); a member's fight in one (CS_RequestEnterGuildStage: a
// guild stage quota, the chosen buffs paid in diamonds, its troop's members of the same guild) fought and settled as a
// stage's (StageServer.StartStage, Settle); a stage's progress award once its clears reach GUILD_MAX_PROGRESS
// (CS_RequestGuildProgressAward) and the day's counts bought (CS_RequestBuyQuota: PeriodQuotas' MAX_BUY_COUNT, DIAMOND_COST)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public GuildStageServer mGuildStageServer = null;

    partial void RegisterGuildStageServer()
    {
        mGuildStageServer = new GuildStageServer(this);
    }
}

// what a guild keeps of its stages
public partial class ServerGuild
{
    // a guild stage's SceneConfig INDEX -> the times its members won it
    public Dictionary<int, int> mStageClearMap = new Dictionary<int, int>();
    // the guild stage fights of its members on the day they count for
    public int mStageAttendCount;
    public DateTime mStageAttendDay;
}

public class GuildStageServer
{
    // SceneConfig's TYPE of a guild stage (eSceneType.eGuildStageScene)
    public const int GUILD_STAGE_TYPE = 116;
    // the buffs a fight may take: BUFF1 .. BUFF5, GlobalConfig's GUILD_DUNGEON_BUFF_i each
    public const int BUFF_COUNT = 5;

    GameServer mServer;

    public GuildStageServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_GuildStageProgress", Progress);
        server.Register("CS_RequestEnterGuildStage", EnterStage);
        server.Register("CS_RequestGuildProgressAward", ProgressAward);
        server.Register("CS_RequestBuyQuota", BuyQuota);
    }

    // the guild's stage fights of today
    int AttendCount(ServerGuild guild)
    {
        if (guild.mStageAttendDay != DateTime.UtcNow.Date)
        {
            guild.mStageAttendDay = DateTime.UtcNow.Date;
            guild.mStageAttendCount = 0;
        }
        return guild.mStageAttendCount;
    }

    // the guild's stage progress: the clears of all its stages
    public static int Progress(ServerGuild guild)
    {
        int progress = 0;
        foreach (int clear in guild.mStageClearMap.Values)
        {
            progress += clear;
        }
        return progress;
    }

    int ClearCount(ServerGuild guild, int stageIndex)
    {
        int count;
        return guild.mStageClearMap.TryGetValue(stageIndex, out count) ? count : 0;
    }

    // a guild stage's SceneConfig row, null for another scene
    static DataRecord GuildStage(int stageIndex)
    {
        DataRecord stage = DataCenter.mSceneConfig.GetRecord(stageIndex);
        return stage != null && (int)stage["TYPE"] == GUILD_STAGE_TYPE ? stage : null;
    }

    // STAGE_PROGRESS: the clears of all its stages, DAILY_ATTEND_COUNT: the fights of today, STAGE_DATA: each stage's
    // CLEAR_COUNT
    void Progress(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = role == null ? null : role.mGuild;
        resp.set("RESULT", (int)(guild == null ? ERROR_CODE.ERROR_GUILD_STAGE_REQUIRE_MEMBERSHIP : ERROR_CODE.ERROR_NONE));
        if (guild == null)
        {
            return;
        }
        NiceTable stageTable = StageServer.NewTable("STAGE_INDEX:INT CLEAR_COUNT:INT");
        foreach (KeyValuePair<int, int> clear in guild.mStageClearMap)
        {
            stageTable.CreateRecord(clear.Key).set("CLEAR_COUNT", clear.Value);
        }
        resp.set("STAGE_PROGRESS", Progress(guild));
        resp.set("DAILY_ATTEND_COUNT", AttendCount(guild));
        resp.set("STAGE_DATA", stageTable);
    }

    // SCENE_INDEX: a member fights a stage of its guild (its level at least OPEN_LEVEL), for a guild stage quota; BUFFi the
    // buffs it chose (StageBuff rows of GlobalConfig's GUILD_DUNGEON_BUFF_i: its ATTR_VALUE added to its ATTR_TYPE attribute),
    // GUILD_DUNGEON_COST diamonds each. A troop's leader fights only when all its members are of the guild (PALYER_NAME: who
    // is not); the fight is the leader's own (a fight has one role)
    void EnterStage(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord stage = GuildStage((int)request["SCENE_INDEX"]);
        List<DataRecord> buffList = new List<DataRecord>();
        for (int i = 1; i <= BUFF_COUNT; ++i)
        {
            if (!request["BUFF" + i].Empty() && (int)request["BUFF" + i] > 0)
            {
                buffList.Add(DataCenter.mStageBuffConfig.GetRecord((int)DataCenter.mGlobalConfig.GetData("GUILD_DUNGEON_BUFF_" + i, "VALUE")));
            }
        }
        int cost = buffList.Count * (int)DataCenter.mGlobalConfig.GetData("GUILD_DUNGEON_COST", "VALUE");
        ServerRole stranger = role == null || role.mTroop == null || role.mTroop.mLeader != role ? null
            : role.mTroop.mMemberList.Find(member => member.mGuild != role.mGuild);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (role.mGuild == null)
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_REQUIRE_MEMBERSHIP;
        }
        else if (stage == null || buffList.Contains(null))
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (stranger != null)
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_REQUIRE_SAME_MEMBERSHIP;
            resp.set("PALYER_NAME", stranger.mName);
        }
        else if (role.mLevel < (int)stage["OPEN_LEVEL"])
        {
            result = ERROR_CODE.ERROR_LOW_LEVEL;
        }
        else if ((int)mServer.mGuildServer.GetQuotaTable(role).GetRecord((int)PERIOD_QUOTA.GUILD_STAGE_QUOTA)["QUOTA_VALUE"] <= 0)
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_ACCESS_NO_QUOTA;
        }
        else
        {
            result = mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        mServer.mGuildServer.UseQuota(role, PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        AttendCount(role.mGuild);
        ++role.mGuild.mStageAttendCount;
        ServerScene scene = mServer.mStageServer.StartStage(client, role, stage, Settle);
        foreach (DataRecord buff in buffList)
        {
            int attr = (int)buff["ATTR_TYPE"];
            scene.mPlayer.mAttr.set(attr, (int)scene.mPlayer.mAttr[attr] + (int)buff["ATTR_VALUE"]);
        }
        LOG.log("Guild stage > " + role.mName + " fights " + stage.getIndex() + " with " + buffList.Count + " buffs");
    }

    // a won guild stage is a clear of the role's guild; the fight is settled as a stage's
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerGuild guild = scene.mRole.mGuild;
        if (bWin && guild != null)
        {
            guild.mStageClearMap[scene.mSceneIndex] = ClearCount(guild, scene.mSceneIndex) + 1;
        }
        mServer.mStageServer.Settle(scene, bWin, bTimeOver);
    }

    // STAGE_INDEX: the award of a guild stage (its SceneConfig's STAGE_AWARD_INDEX) to each member once, when the guild's
    // clears of it reach GUILD_MAX_PROGRESS; COUNT, RES_TYPEi, RES_INDEXi, RES_COUNTi what it gave
    void ProgressAward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int stageIndex = (int)request["STAGE_INDEX"];
        DataRecord stage = GuildStage(stageIndex);
        DataRecord award = stage == null ? null : DataCenter.mAwardConfig.GetRecord((int)stage["STAGE_AWARD_INDEX"]);
        DataRecord record = role == null ? null : role.mStageTable.GetRecord(stageIndex);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || role.mGuild == null)
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_REQUIRE_MEMBERSHIP;
        }
        else if (award == null)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (ClearCount(role.mGuild, stageIndex) < (int)stage["GUILD_MAX_PROGRESS"])
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_PROGRESS_NOT_REACH;
        }
        else if (record != null && (int)record["ACCEPTED_REWARD"] != 0)
        {
            result = ERROR_CODE.ERROR_GUILD_STAGE_AWARD_REPEATED;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        (record ?? role.mStageTable.CreateRecord(stageIndex)).set("ACCEPTED_REWARD", 1);
        int count = 0;
        for (int i = 1; (int)award["AWARD_TYPE_" + i] > 0; ++i)
        {
            ResourceReward reward = new ResourceReward((int)award["AWARD_ID_" + i], (int)award["AWARD_TYPE_" + i], (int)award["AWARD_NUM_" + i]);
            mServer.mMailServer.AddResource(role, reward);
            resp.set("RES_TYPE" + i, reward.mRewardType);
            resp.set("RES_INDEX" + i, reward.mRewardID);
            resp.set("RES_COUNT" + i, reward.mRewardCount);
            count = i;
        }
        resp.set("COUNT", count);
    }

    // QUOTA_ID: one more count of a quota that is used up, MAX_BUY_COUNT times a day, the n-th for n times its DIAMOND_COST
    void BuyQuota(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int quotaID = (int)request["QUOTA_ID"];
        DataRecord config = DataCenter.mPeriodQuotasConfig.GetRecord(quotaID);
        DataRecord quota = role == null ? null : mServer.mGuildServer.GetQuotaTable(role).GetRecord(quotaID);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (quota == null || config == null || (int)config["MAX_BUY_COUNT"] <= 0)
        {
            result = ERROR_CODE.ERROR_INVALID_QUOTA_ID;
        }
        else if ((int)quota["QUOTA_VALUE"] > 0 || (int)quota["EXTRA_CTX"] >= (int)config["MAX_BUY_COUNT"])
        {
            result = ERROR_CODE.ERROR_QUOTA_EXTRA_FULL_OR_REJECT;
        }
        else
        {
            result = mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)config["DIAMOND_COST"] * ((int)quota["EXTRA_CTX"] + 1));
        }
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            quota.set("EXTRA_CTX", (int)quota["EXTRA_CTX"] + 1);
            quota.set("QUOTA_VALUE", (int)quota["QUOTA_VALUE"] + 1);
            mServer.mGuildServer.SendQuota(role, (PERIOD_QUOTA)quotaID);
        }
    }
}
