// Stands in for the game server's climb tower (the proving tower, ClimbTowerWindow): its floors are the SceneConfig rows of the
// PROVING_TOWER activity (ACTIVITY_ID), numbered by ACTIVITY_SMALL_ID; each role keeps the floors it passed today and the
// highest it ever passed (CS_RequestProvingStage). The next floor is fought as a stage (CS_RequestJoinDailyActive: its
// COST_POWER vitality, StageServer.StartStage and Settle), the first pass of a floor gives its first award (FIRSTAW_*_F1 for a
// warrior, _W1 for a wizard); the floors passed before and not yet today are swept for GlobalConfig's
// CLIMB_TOWER_SWEEP_COST_NUM a floor (CS_RequestMopupProvingStages: each floor's GOLD and EXP)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public ClimbTowerServer mClimbTowerServer = null;

    partial void RegisterClimbTowerServer()
    {
        mClimbTowerServer = new ClimbTowerServer(this);
    }
}

public partial class ServerRole
{
    // the highest floor passed, the floors passed on the day mTodayProvedDay
    public int mProvedLevel;
    public int mTodayProvedLevel;
    public long mTodayProvedDay;
}

public class ClimbTowerServer
{
    GameServer mServer;

    public ClimbTowerServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestProvingStage", ProvingStage);
        server.Register("CS_RequestJoinDailyActive", JoinTower);
        server.Register("CS_RequestMopupProvingStages", Mopup);
    }

    // the floors passed today (a day begins at GlobalConfig's DAILY_RESET_TIME)
    public int TodayLevel(ServerRole role)
    {
        long day = (new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds() - ShopServer.GetGlobalInt("DAILY_RESET_TIME") * 3600) / 86400;
        if (role.mTodayProvedDay != day)
        {
            role.mTodayProvedDay = day;
            role.mTodayProvedLevel = 0;
        }
        return role.mTodayProvedLevel;
    }

    // the SceneConfig row of the tower's floor, null past its last
    DataRecord Floor(int level)
    {
        int towerID = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.PROVING_TOWER);
        foreach (DataRecord scene in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            if ((int)scene["ACTIVITY_ID"] == towerID && (int)scene["ACTIVITY_SMALL_ID"] == level)
            {
                return scene;
            }
        }
        return null;
    }

    // TODAY_PROVED_LEVEL, PROVED_LEVEL
    void ProvingStage(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_NONE));
        if (role != null)
        {
            resp.set("TODAY_PROVED_LEVEL", TodayLevel(role));
            resp.set("PROVED_LEVEL", role.mProvedLevel);
        }
    }

    // ACTIVITY_ID of the tower: the floor after today's fought, if the role has its vitality (ERROR_POWER_EXHAUSTED); refused
    // past the last floor (ERROR_ACTION_DAILY_QUOTA_FINISHED)
    void JoinTower(GameClientNet client, tEvent request, tEvent resp)
    {
        if (DailyActivity.GetActivityTypeFromId((int)request["ACTIVITY_ID"]) != ACTIVITY_TYPE.PROVING_TOWER)
        {
            return;
        }
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord floor = role == null ? null : Floor(TodayLevel(role) + 1);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (floor == null)
        {
            result = ERROR_CODE.ERROR_ACTION_DAILY_QUOTA_FINISHED;
        }
        else
        {
            mServer.mTownServer.UpdatePower(role);
            if (role.mPower < (int)floor["COST_POWER"])
            {
                result = ERROR_CODE.ERROR_POWER_EXHAUSTED;
            }
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        role.mPower -= (int)floor["COST_POWER"];
        mServer.mRoleServer.SendRoleChanged(role);
        mServer.mStageServer.StartStage(client, role, floor, SettleFloor);
    }

    // a floor won is today's; the first time it is passed, its first award; settled as a stage
    void SettleFloor(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        int level = (int)scene.mConfig["ACTIVITY_SMALL_ID"];
        if (bWin && level == TodayLevel(role) + 1)
        {
            role.mTodayProvedLevel = level;
            if (level > role.mProvedLevel)
            {
                role.mProvedLevel = level;
                string occupation = role.mProfession / 100 == 2 ? "W" : "F";
                int type = (int)scene.mConfig["FIRSTAW_TYPE_" + occupation + "1"];
                if (type > 0)
                {
                    mServer.mMailServer.AddResource(role, new ResourceReward((int)scene.mConfig["FIRSTAW_INDEX_" + occupation + "1"], type,
                        (int)scene.mConfig["FIRSTAW_NUM_" + occupation + "1"]));
                }
            }
            mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.PROVING_TOWER, 1);
        }
        mServer.mStageServer.Settle(scene, bWin, bTimeOver);
    }

    // the floors after today's up to the highest passed, swept for their cost: LEVEL_START, LEVEL_END and AWAWRDS (a count of
    // awards, then RESOURCE_TYPE, RESOURCE_ID and the count of each, a floor after another); refused with none to sweep
    // (ERROR_CONDITION_NOTMATCH) or without the cost (ShopServer.Pay)
    void Mopup(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        int from = TodayLevel(role) + 1;
        int costType = ShopServer.GetGlobalInt("CLIMB_TOWER_SWEEP_COST_TYPE");
        int costIndex = ShopServer.GetGlobalInt("CLIMB_TOWER_SWEEP_COST_INDEX");
        int cost = (role.mProvedLevel - from + 1) * ShopServer.GetGlobalInt("CLIMB_TOWER_SWEEP_COST_NUM");
        ERROR_CODE result = from > role.mProvedLevel ? ERROR_CODE.ERROR_CONDITION_NOTMATCH
            : mServer.mShopServer.Pay(role, (RESOURCE_TYPE)costType, costIndex, cost);
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        DataBuffer awards = new DataBuffer(256);
        for (int level = from; level <= role.mProvedLevel; ++level)
        {
            DataRecord floor = Floor(level);
            List<int[]> awardList = new List<int[]> { new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, (int)floor["GOLD"] },
                new int[] { (int)RESOURCE_TYPE.RESOURCE_EXP, 0, (int)floor["EXP"] } };
            awards.write(awardList.Count);
            foreach (int[] award in awardList)
            {
                awards.write(award[0]);
                awards.write(award[1]);
                awards.write(award[2]);
                mServer.mMailServer.AddResource(role, new ResourceReward(award[1], award[0], award[2]));
            }
        }
        role.mTodayProvedLevel = role.mProvedLevel;
        resp.set("LEVEL_START", from);
        resp.set("LEVEL_END", role.mProvedLevel);
        resp.set("AWAWRDS", awards);
    }
}
