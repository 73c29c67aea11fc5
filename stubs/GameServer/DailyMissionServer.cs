// Stands in for the game server's daily missions (DailyMissions): each day a role's progress in each mission, counted
// from what the role does (the other job families call AddProgress with a MISSION_TYPE: "Sign", "ShopBuy", "LuckDraw",
// "Stage", ...), a mission completed told to its client, and its award taken once
using System;
using DataTable;
using Logic;

public partial class GameServer
{
    public DailyMissionServer mDailyMissionServer = null;

    partial void RegisterDailyMissionServer()
    {
        mDailyMissionServer = new DailyMissionServer(this);
    }
}

public partial class ServerRole
{
    // today's (mDailyMissionDay, days since 1970) missions: INDEX (DailyMissions), PROGRESS, STATE_FLAG (2: award taken)
    public NiceTable mDailyMissionTable = DailyMissionServer.NewMissionTable();
    public long mDailyMissionDay;
}

public class DailyMissionServer
{
    // DailyMissionDataItem's STATE_FLAG bit of a mission whose award was taken
    public const int AWARD_TAKEN = 2;

    GameServer mServer;

    public DailyMissionServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestDailyMissionInfo", DailyMissionInfo);
        server.Register("CS_RequestAcceptMissionAward", AcceptMissionAward);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    public static NiceTable NewMissionTable()
    {
        NiceTable table = new NiceTable();
        table.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        table.SetField("PROGRESS", FIELD_TYPE.FIELD_INT, 1);
        table.SetField("STATE_FLAG", FIELD_TYPE.FIELD_INT, 2);
        return table;
    }

    // the role's missions of today (a new day begins them again)
    NiceTable GetMissions(ServerRole role)
    {
        long today = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
        if (role.mDailyMissionDay != today)
        {
            role.mDailyMissionDay = today;
            role.mDailyMissionTable = NewMissionTable();
        }
        return role.mDailyMissionTable;
    }

    DataRecord GetMission(ServerRole role, int index)
    {
        DataRecord mission = GetMissions(role).GetRecord(index);
        if (mission == null)
        {
            mission = role.mDailyMissionTable.CreateRecord(index);
            mission.set("PROGRESS", 0);
            mission.set("STATE_FLAG", 0);
        }
        return mission;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.DAILY_MISSIONS, GetMissions(role));
    }

    // the role did count times what the missions of that MISSION_TYPE (and its level, MIN_LEVEL) count; a mission that
    // reaches its REPEAT_COUNT is told to its client (SC_DailyMissionCompleted); the welfare's limited tasks count it too
    public void AddProgress(ServerRole role, string missionType, int count)
    {
        mServer.mCashServer.AddLimitTaskProgress(role, missionType, count);
        foreach (DataRecord config in DataCenter.mDailyMissions.GetAllRecord().Values)
        {
            if ((string)config["MISSION_TYPE"] != missionType || (int)config["MIN_LEVEL"] > role.mLevel)
            {
                continue;
            }
            DataRecord mission = GetMission(role, config.getIndex());
            int need = (int)config["REPEAT_COUNT"];
            int progress = (int)mission["PROGRESS"];
            if (progress >= need)
            {
                continue;
            }
            mission.set("PROGRESS", Math.Min(need, progress + count));
            if (progress + count >= need)
            {
                tEvent completed = mServer.mEventCenter.StartDefaultEvent("SC_DailyMissionCompleted");
                completed.set("CONFIG_INDEX", config.getIndex());
                mServer.mRoleServer.Send(role, completed);
            }
        }
    }

    // MISSION_TAG: RESULT and MISSIONS, the role's missions of today
    void DailyMissionInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("MISSIONS", GetMissions(role));
    }

    // MISSION_INDEX: a mission completed today, its award (AWARD_TYPE_i, AWARD_INDEX_i, AWARD_NUM_i) taken once
    void AcceptMissionAward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mDailyMissions.GetRecord((int)request["MISSION_INDEX"]);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (config == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TASK_INVALID);
            return;
        }
        DataRecord mission = GetMission(role, config.getIndex());
        if (((int)mission["STATE_FLAG"] & AWARD_TAKEN) != 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERRIO_ACTION_ALREADY_RECEIVE);
            return;
        }
        if ((int)mission["PROGRESS"] < (int)config["REPEAT_COUNT"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MISSION_NOT_COMPLETE);
            return;
        }
        mission.set("STATE_FLAG", (int)mission["STATE_FLAG"] | AWARD_TAKEN);
        for (int i = 1; i < 4; i++)
        {
            int type = (int)config["AWARD_TYPE_" + i];
            if (type > 0)
            {
                mServer.mMailServer.AddResource(role, new ResourceReward((int)config["AWARD_INDEX_" + i], type, (int)config["AWARD_NUM_" + i]));
            }
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }
}
