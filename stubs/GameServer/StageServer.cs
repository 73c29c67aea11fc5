// Stands in for the game server's stages: each role's progress (stars won, counts, chapters' star awards) sent with its data
// (PLAYER_DATA's STAGE_DATA, STAGE_MAP), entering a stage (CS_RequestEnterStage: refused while it is locked, the level too low,
// its counts used up or the vitality too little), its fight (BattleServer) with the monsters of its SceneConfig row and its
// settlement (SC_SceneSettlement: stars, gold, experience and items given to the role), the way back to the town
// (CS_SceneSettlementDone), the sweep of a won stage (CS_RequestSaoDang, its tickets CS_RequestBuySaoDangJuan, extra counts
// CS_RequestBuyExtraClearCount), the stages' and chapters' awards (CS_RequestStateOpenReward, CS_RequestStageChapterStars,
// CS_RequestMapReward) and a new
// role's first battle, the guide (CS_RequestFirstGuideRoleData, CS_NotifyGuideFinish), when GameServer.txt names its scene
// (NEW_ROLE_GUIDE_SCENE)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public StageServer mStageServer = null;

    partial void RegisterStageServer()
    {
        mStageServer = new StageServer(this);
    }
}

public partial class ServerRole
{
    // its stages (RoleStageData.SetStageData): STAGE_INDEX, LAST_ACCESS_COUNT, CLEAR_COUNT, EXTRA_CLEAR_COUNT, BEST_STAR,
    // FIST_PASS_TIME, ACCEPTED_REWARD, STAR1 .. STAR3; and the chapters whose star awards it took (SetChapterData): ID, AWARD_COUNT
    // (a bit each award)
    public NiceTable mStageTable = StageServer.NewTable("STAGE_INDEX:INT LAST_ACCESS_COUNT:INT CLEAR_COUNT:INT EXTRA_CLEAR_COUNT:INT "
        + "BEST_STAR:INT FIST_PASS_TIME:INT64 ACCEPTED_REWARD:INT STAR1:BOOL STAR2:BOOL STAR3:BOOL");
    public NiceTable mChapterTable = StageServer.NewTable("ID:INT AWARD_COUNT:INT");
    // its first battle (the guide, GameServer.txt's NEW_ROLE_GUIDE_SCENE): won, and whether its last try was won
    public bool mFirstGuideDone;
    public bool mFirstGuideWon;
}

public class StageServer
{
    // the counts bought for a stage a day (EnterStageWindow: "5次通关次数")
    public const int EXTRA_CLEAR_COUNT = 5;
    // the sweeps of a five-sweep at most
    public const int SWEEPS = 5;
    // the PropConfig row of the guide's flags (GuideFlagObject)
    public const int GUIDE_FLAG_CONFIG = 10001;

    GameServer mServer;

    public StageServer(GameServer server)
    {
        mServer = server;
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
        server.Register("CS_RequestEnterStage", EnterStage);
        server.Register("CS_SceneSettlementDone", SettlementDone);
        server.Register("CS_SceneSettlementDone", server.mTownSceneServer.EnterTown);
        server.Register("CS_SceneSettlementDone", server.mTaskServer.SendNpcList);
        server.Register("CS_RequestSaoDang", Sweep);
        server.Register("CS_RequestBuySaoDangJuan", BuySweepTicket);
        server.Register("CS_RequestBuyExtraClearCount", BuyExtraClearCount);
        server.Register("CS_RequestStageChapterStars", ChapterStars);
        server.Register("CS_RequestMapReward", MapReward);
        server.Register("CS_RequestStateOpenReward", StageReward);
        server.Register("CS_QuestEnterGame", GuideState);
        server.Register("CS_RequestFirstGuideRoleData", FirstGuide);
        server.Register("CS_NotifyGuideFinish", GuideFinish);
    }

    // a table of those fields ("NAME:TYPE ..."), the first its key
    public static NiceTable NewTable(string fields)
    {
        NiceTable table = new NiceTable();
        string[] fieldList = fields.Split(' ');
        for (int i = 0; i < fieldList.Length; ++i)
        {
            string[] nameType = fieldList[i].Split(':');
            table.SetField(nameType[0], (FIELD_TYPE)Enum.Parse(typeof(FIELD_TYPE), "FIELD_" + nameType[1]), i);
        }
        return table;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.STAGE_DATA, role.mStageTable);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.STAGE_MAP, role.mChapterTable);
    }

    // the role's record of the stage, made when it first needs one
    DataRecord StageRecord(ServerRole role, int stageIndex)
    {
        DataRecord record = role.mStageTable.GetRecord(stageIndex);
        return record ?? role.mStageTable.CreateRecord(stageIndex);
    }

    int BestStar(ServerRole role, int stageIndex)
    {
        DataRecord record = role.mStageTable.GetRecord(stageIndex);
        return record == null ? 0 : (int)record["BEST_STAR"];
    }

    // the times the stage may still be fought today (StageData.GetSurplusCount)
    int SurplusCount(ServerRole role, DataRecord stage)
    {
        DataRecord record = role.mStageTable.GetRecord(stage.getIndex());
        int extra = record == null ? 0 : (int)record["EXTRA_CLEAR_COUNT"];
        if ((int)stage["NUM_ACCESS"] > 0)
        {
            return Math.Max(0, (int)stage["NUM_ACCESS"] + extra - (record == null ? 0 : (int)record["LAST_ACCESS_COUNT"]));
        }
        return Math.Max(0, (int)stage["NUM_CLEAR"] + extra - (record == null ? 0 : (int)record["CLEAR_COUNT"]));
    }

    // the vitality now (TownServer.UpdatePower)
    int NowPower(ServerRole role)
    {
        mServer.mTownServer.UpdatePower(role);
        return role.mPower;
    }

    // why the role may not fight the stage: not a stage, locked (PRE_SCENE won with fewer than STAR_PRE_SCENE stars), the level
    // below OPEN_LEVEL, today's counts used up, less vitality than COST_POWER (times the fights); ERROR_NONE: it may
    ERROR_CODE CanFight(ServerRole role, DataRecord stage, int times)
    {
        if (stage == null || (int)stage["ACT"] <= 0)
        {
            return ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        int preStage = (int)stage["PRE_SCENE"];
        if (preStage != 0 && BestStar(role, preStage) < Math.Max(1, (int)stage["STAR_PRE_SCENE"]))
        {
            return ERROR_CODE.ERROR_SCENE_NOT_UNLOCK;
        }
        if (role.mLevel < (int)stage["OPEN_LEVEL"])
        {
            return ERROR_CODE.ERROR_LOW_LEVEL;
        }
        if (SurplusCount(role, stage) < times)
        {
            return ERROR_CODE.ERROR_CLEAR_COUNT_EXCESS;
        }
        if (NowPower(role) < (int)stage["COST_POWER"] * times)
        {
            return ERROR_CODE.ERROR_POWER_EXHAUSTED;
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // the vitality that fights take, told to the client (SC_CharSelf)
    void SpendPower(ServerRole role, int power)
    {
        NowPower(role);
        role.mPower -= power;
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // SCENE_INDEX: the stage the role fights, if it may (else the code of why not, CanFight), for its vitality (StartStage); a
    // troop's leader takes its members along (TroopCanFight)
    void EnterStage(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int stageIndex = (int)request["SCENE_INDEX"];
        DataRecord stage = DataCenter.mSceneConfig.GetRecord(stageIndex);
        ERROR_CODE result = role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : CanFight(role, stage, 1);
        List<ServerRole> memberList = result != ERROR_CODE.ERROR_NONE || role.mTroop == null ? new List<ServerRole>()
            : role.mTroop.mMemberList.FindAll(member => member != role);
        if (memberList.Count > 0)
        {
            result = TroopCanFight(role, stage, memberList, resp);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        SpendPower(role, (int)stage["COST_POWER"]);
        ServerScene scene = StartStage(client, role, stage, Settle);
        if (memberList.Count > 0)
        {
            client.mAfterAnswerList.Find(evt => evt.GetEventName() == "SC_SceneTeleport").set("TEAM_MODE", true);
        }
        foreach (ServerRole member in memberList)
        {
            SpendPower(member, (int)stage["COST_POWER"]);
            JoinStage(scene, member);
        }
    }

    // why the troop may not fight the stage together: the role not its leader, its members more than TEAM_NUM_MAX (a stage of one:
    // not a troop's) or fewer than TEAM_NUM_MIN, a member not in the town or unable to fight it (PALYER_NAME: who)
    ERROR_CODE TroopCanFight(ServerRole role, DataRecord stage, List<ServerRole> memberList, tEvent resp)
    {
        int count = memberList.Count + 1;
        if (role.mTroop.mLeader != role)
        {
            return ERROR_CODE.ERROR_SCENE_LEADER_ONLY;
        }
        if (count > (int)stage["TEAM_NUM_MAX"])
        {
            return (int)stage["TEAM_NUM_MAX"] <= 1 ? ERROR_CODE.ERROR_NOT_TEAM_STAGE : ERROR_CODE.ERROR_PEPOLE_COUNT_TOO_BIG;
        }
        if (count < (int)stage["TEAM_NUM_MIN"])
        {
            return ERROR_CODE.ERROR_PEPOLE_COUNT_TOO_SMALL;
        }
        foreach (ServerRole member in memberList)
        {
            ERROR_CODE result = member.mScene != null || mServer.mRoleServer.GetClient(member) == null
                ? ERROR_CODE.ERROR_TEAMMATE_NOT_IN_SAME_SCENE : TeammateCode(CanFight(member, stage, 1));
            if (result != ERROR_CODE.ERROR_NONE)
            {
                resp.set("PALYER_NAME", member.mName);
                return result;
            }
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // a member's reason not to fight, as the leader is told it
    static ERROR_CODE TeammateCode(ERROR_CODE result)
    {
        switch (result)
        {
            case ERROR_CODE.ERROR_LOW_LEVEL:
                return ERROR_CODE.ERROR_TEAMATE_LEVEL_TOO_SMALL;
            case ERROR_CODE.ERROR_SCENE_NOT_UNLOCK:
                return ERROR_CODE.ERROR_TEAMATE_SCENE_NOT_UNLOCK;
            case ERROR_CODE.ERROR_CLEAR_COUNT_EXCESS:
                return ERROR_CODE.ERROR_TEAMATE_CLEAR_COUNT_EXCESS;
            case ERROR_CODE.ERROR_POWER_EXHAUSTED:
                return ERROR_CODE.ERROR_TEAMATE_POWER_EXHAUSTED;
        }
        return result;
    }

    // a member of the leader's troop leaves the town for the leader's fight (SC_SceneTeleport, TEAM_MODE), where it stands by the
    // leader, one of the fight's players
    void JoinStage(ServerScene scene, ServerRole member)
    {
        mServer.mTownSceneServer.LeaveTown(member);
        DataRecord record = StageRecord(member, scene.mSceneIndex);
        record.set("LAST_ACCESS_COUNT", (int)record["LAST_ACCESS_COUNT"] + 1);
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", scene.mSceneIndex);
        teleport.set("SCENE_ID", scene.mSceneIndex);
        teleport.set("TEAM_MODE", true);
        mServer.mRoleServer.Send(member, teleport);
        mServer.mPVPServer.RoleObject(scene, member, member.mObjectID, OBJECT_TYPE.eROLE, scene.mPlayer.mX);
        scene.mRoleList.Add(member);
        member.mScene = scene;
    }

    // the role leaves the town for the stage (SC_SceneTeleport after the answer) and fights it: its MONSTER MONSTER_NUM times,
    // then its boss (BOSS_CONFIG); its owner settles it (a stage, the guild's stages, ...)
    public ServerScene StartStage(GameClientNet client, ServerRole role, DataRecord stage, ServerScene.SettleFunction settle)
    {
        int stageIndex = stage.getIndex();
        mServer.mTownSceneServer.LeaveTown(role);
        DataRecord record = StageRecord(role, stageIndex);
        record.set("LAST_ACCESS_COUNT", (int)record["LAST_ACCESS_COUNT"] + 1);

        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", stageIndex);
        teleport.set("SCENE_ID", stageIndex);
        client.mAfterAnswerList.Add(teleport);

        List<int[]> waveList = new List<int[]>();
        int[] monsters = new int[(int)stage["MONSTER_NUM"]];
        for (int i = 0; i < monsters.Length; ++i)
        {
            monsters[i] = (int)stage["MONSTER"];
        }
        waveList.Add(monsters);
        if ((int)stage["BOSS_CONFIG"] > 0)
        {
            waveList.Add(new int[] { (int)stage["BOSS_CONFIG"] });
        }
        return mServer.mBattleServer.StartScene(role, stageIndex, waveList, settle);
    }

    // the fight's stars (StageStar): the first for the win, the second for as much life left as HP_PERCENT_2, the third for a
    // win within TIME_3 seconds
    bool[] Stars(ServerScene scene, bool bWin)
    {
        DataRecord starConfig = DataCenter.mStageStar.GetRecord(scene.mSceneIndex);
        bool[] stars = new bool[3];
        if (bWin && starConfig != null)
        {
            stars[0] = true;
            stars[1] = scene.mPlayer.mHp * 100 >= (int)starConfig["HP_PERCENT_2"] * scene.mPlayer.mMaxHp;
            stars[2] = scene.mTime <= (int)starConfig["TIME_3"];
        }
        return stars;
    }

    // a stage won gives its GOLD and EXP, what its monsters dropped and, the first time, its first-win award (FIRSTAW_*_F_1 for
    // a warrior, _W_1 for a wizard); the role's record keeps the count and the best stars; the client is told all
    // (SC_SceneSettlement: AW_TYPE_i, AW_INDEX_i, AW_NUM_i the awards, FW_TYPE1 .. the first-win award)
    public void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        foreach (ServerRole role in scene.mRoleList)
        {
            Settle(scene, role, bWin, bTimeOver);
        }
    }

    // the settlement of one of the fight's players (a troop's each)
    void Settle(ServerScene scene, ServerRole role, bool bWin, bool bTimeOver)
    {
        DataRecord stage = scene.mConfig;
        tEvent settlement = mServer.mEventCenter.StartDefaultEvent("SC_SceneSettlement");
        settlement.set("IS_WIN", bWin);
        settlement.set("IS_TIMEOVER", bTimeOver);
        settlement.set("HAVE_AWARD", bWin);
        settlement.set("SCENE_ID", scene.mSceneIndex);
        if (bWin)
        {
            DataRecord record = StageRecord(role, scene.mSceneIndex);
            bool[] stars = Stars(scene, bWin);
            int starCount = 0;
            for (int i = 0; i < stars.Length; ++i)
            {
                settlement.set("STAR_" + (i + 1), stars[i]);
                starCount += stars[i] ? 1 : 0;
            }
            bool bFirstWin = (int)record["BEST_STAR"] == 0;
            settlement.set("STAR", starCount);
            settlement.set("IS_FIRSTWIN", bFirstWin);
            settlement.set("IS_FIRSTPERFECT", starCount == stars.Length && (int)record["BEST_STAR"] < stars.Length);
            record.set("CLEAR_COUNT", (int)record["CLEAR_COUNT"] + 1);
            if (starCount > (int)record["BEST_STAR"])
            {
                record.set("BEST_STAR", starCount);
                for (int i = 0; i < stars.Length; ++i)
                {
                    record.set("STAR" + (i + 1), stars[i]);
                }
            }

            List<int[]> awardList = new List<int[]>();
            awardList.Add(new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, (int)stage["GOLD"] });
            awardList.AddRange(scene.mDropList);
            for (int i = 0; i < awardList.Count; ++i)
            {
                settlement.set("AW_TYPE_" + (i + 1), awardList[i][0]);
                settlement.set("AW_INDEX_" + (i + 1), awardList[i][1]);
                settlement.set("AW_NUM_" + (i + 1), awardList[i][2]);
            }
            if (bFirstWin)
            {
                record.set("FIST_PASS_TIME", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                string occupation = role.mProfession / 100 == 2 ? "W" : "F";
                int[] firstAward = { (int)stage["FIRSTAW_TYPE_" + occupation + "_1"], (int)stage["FIRSTAW_INDEX_" + occupation + "_1"],
                    (int)stage["FIRSTAW_NUM_" + occupation + "_1"] };
                if (firstAward[0] > 0)
                {
                    settlement.set("FW_TYPE1", firstAward[0]);
                    settlement.set("FW_INDEX1", firstAward[1]);
                    settlement.set("FW_NUM1", firstAward[2]);
                    awardList.Add(firstAward);
                }
            }
            awardList.Add(new int[] { (int)RESOURCE_TYPE.RESOURCE_EXP, 0, (int)stage["EXP"] });
            settlement.set("EXP", (int)stage["EXP"]);
            foreach (int[] award in awardList)
            {
                mServer.mMailServer.AddResource(role, new ResourceReward(award[1], award[0], award[2]));
            }
            mServer.mDailyMissionServer.AddProgress(role, "Stage", 1);
        }
        settlement.set("POWER", NowPower(role));
        settlement.set("POWER_FRSUH_TIME", role.mPowerTime);
        mServer.mRoleServer.Send(role, settlement);
        LOG.log("Stage settled > " + role.mName + " " + scene.mSceneIndex + (bWin ? " won" : " lost"));
    }

    // the role leaves the settled fight for the town (IS_RETURN), where it stands where it stood (TownSceneServer.EnterTown)
    void SettlementDone(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        bool bInScene = role != null && role.mScene != null;
        resp.set("RESULT", (int)(bInScene ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_INVALID_REQUEST));
        if (bInScene)
        {
            mServer.mBattleServer.EndScene(role);
            mServer.mRoleServer.EnterTown(client, role);
        }
    }

    // the stars a sweep needs (VIPConfig's SWEEP_STAR at the role's VIP level, none: 1)
    int SweepStar()
    {
        foreach (DataRecord vip in DataCenter.mVIPConfig.GetAllRecord().Values)
        {
            if ((int)vip["VIP_LEVEL"] == 0)
            {
                return (int)vip["SWEEP_STAR"];
            }
        }
        return 1;
    }

    // SCENE_ID swept once, or as often as the counts and vitality allow up to five (IS_FIVE): a stage that may be swept
    // (SWEEP_ABLE), won with the stars a sweep needs, a sweep ticket (GlobalConfig's SAODANG_JUAN_INDEX) a time (NEED: the
    // tickets missing); each round (AWARD_i: RESOURCE_TYPE, RESOURCE_ID, RESOURCE_COUNT) gives the stage's GOLD, EXP and its
    // drop (ITEM_TYPE_2, ITEM_2); COUNT the rounds, POWER the vitality left
    void Sweep(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int stageIndex = (int)request["SCENE_ID"];
        DataRecord stage = DataCenter.mSceneConfig.GetRecord(stageIndex);
        int times = 1;
        if (role != null && stage != null && (int)request["IS_FIVE"] == 1 && (int)stage["COST_POWER"] > 0)
        {
            times = Math.Max(1, Math.Min(SWEEPS, Math.Min(SurplusCount(role, stage), NowPower(role) / (int)stage["COST_POWER"])));
        }
        int ticket = (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_INDEX", "VALUE");
        ERROR_CODE result = role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : CanFight(role, stage, times);
        if (result == ERROR_CODE.ERROR_NONE && !(bool)stage["SWEEP_ABLE"])
        {
            result = ERROR_CODE.ERROR_SAODANG_NOT_PRESENT;
        }
        else if (result == ERROR_CODE.ERROR_NONE && BestStar(role, stageIndex) < SweepStar())
        {
            result = ERROR_CODE.ERROR_SAODANG_STAR_NOT_REACH;
        }
        else if (result == ERROR_CODE.ERROR_NONE && mServer.mRoleServer.GetItemCount(role, ticket) < times)
        {
            result = ERROR_CODE.ERROR_SAODANG_RESOURCE_INSUFFICIEN;
            resp.set("NEED", times - mServer.mRoleServer.GetItemCount(role, ticket));
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        mServer.mRoleServer.RemoveItem(role, ticket, times);
        SpendPower(role, (int)stage["COST_POWER"] * times);
        DataRecord record = StageRecord(role, stageIndex);
        record.set("CLEAR_COUNT", (int)record["CLEAR_COUNT"] + times);
        record.set("LAST_ACCESS_COUNT", (int)record["LAST_ACCESS_COUNT"] + times);
        int[][] awards = { new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, (int)stage["GOLD"] },
            new int[] { (int)RESOURCE_TYPE.RESOURCE_EXP, 0, (int)stage["EXP"] },
            new int[] { (int)stage["ITEM_TYPE_2"], (int)stage["ITEM_2"], 1 } };
        for (int i = 0; i < times; ++i)
        {
            NiceTable awardTable = NewTable("INDEX:INT RESOURCE_TYPE:INT RESOURCE_ID:INT RESOURCE_COUNT:INT");
            foreach (int[] award in awards)
            {
                if (award[0] > 0)
                {
                    DataRecord awardRecord = awardTable.CreateRecord(awardTable.GetRecordCount() + 1);
                    awardRecord.set("RESOURCE_TYPE", award[0]);
                    awardRecord.set("RESOURCE_ID", award[1]);
                    awardRecord.set("RESOURCE_COUNT", award[2]);
                    mServer.mMailServer.AddResource(role, new ResourceReward(award[1], award[0], award[2]));
                }
            }
            resp.set("AWARD_" + i, awardTable);
        }
        resp.set("COUNT", times);
        resp.set("POWER", role.mPower);
        resp.set("POWER_FRSUH_TIME", role.mPowerTime);
    }

    // NUM sweep tickets, for GlobalConfig's SAODANG_JUAN_BUY diamonds each
    void BuySweepTicket(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int num = (int)request["NUM"];
        int cost = num * (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_BUY", "VALUE");
        if (role == null || num <= 0 || role.mDiamond < cost)
        {
            resp.set("RESULT", (int)(role == null || num <= 0 ? ERROR_CODE.ERROR_INVALID_REQUEST : ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND));
            return;
        }
        role.mDiamond -= cost;
        mServer.mRoleServer.SendRoleChanged(role);
        mServer.mRoleServer.AddItem(role, (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_INDEX", "VALUE"), num);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // SCENE_INDEX's counts of today raised by EXTRA_CLEAR_COUNT, once a day, for GlobalConfig's STAGE_PURPLUS_COUNT_PRICE
    // diamonds, where the stage allows (CAN_BUY_ACCESS_QUOTA)
    void BuyExtraClearCount(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int stageIndex = (int)request["SCENE_INDEX"];
        DataRecord stage = DataCenter.mSceneConfig.GetRecord(stageIndex);
        int cost = (int)DataCenter.mGlobalConfig.GetData("STAGE_PURPLUS_COUNT_PRICE", "VALUE");
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || stage == null || !(bool)stage["CAN_BUY_ACCESS_QUOTA"])
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (role.mStageTable.GetRecord(stageIndex) != null && (int)role.mStageTable.GetRecord(stageIndex)["EXTRA_CLEAR_COUNT"] > 0)
        {
            result = ERROR_CODE.ERROR_EXTRA_COUNT_NOMORE;
        }
        else if (role.mDiamond < cost)
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        role.mDiamond -= cost;
        mServer.mRoleServer.SendRoleChanged(role);
        StageRecord(role, stageIndex).set("EXTRA_CLEAR_COUNT", EXTRA_CLEAR_COUNT);
        resp.set("EXTRA_CLEAR_COUNT", EXTRA_CLEAR_COUNT);
    }

    // the stars won in the stages of a chapter (ACT)
    int ChapterStarCount(ServerRole role, int chapter)
    {
        int stars = 0;
        foreach (DataRecord record in role.mStageTable.GetAllRecord().Values)
        {
            if ((int)DataCenter.mSceneConfig.GetData(record.getIndex(), "ACT") == chapter)
            {
                stars += (int)record["BEST_STAR"];
            }
        }
        return stars;
    }

    // CHAPTER_ID: STARS won in it
    void ChapterStars(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_NONE));
        if (role != null)
        {
            resp.set("STARS", ChapterStarCount(role, (int)request["CHAPTER_ID"]));
        }
    }

    // the award of chapter MAP_ID's stage AWARD_COUNT (StageMaps' ORDER_ID): its AwardConfig row, once, when the chapter's stars
    // reach its STAR (else STAR_COUNT tells the stars won)
    void MapReward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int chapter = (int)request["MAP_ID"];
        int order = (int)request["AWARD_COUNT"];
        DataRecord map = null;
        foreach (DataRecord record in DataCenter.mStageMaps.GetAllRecord().Values)
        {
            if ((int)record["MAP_ID"] == chapter && (int)record["ORDER_ID"] == order)
            {
                map = record;
            }
        }
        DataRecord taken = role == null ? null : role.mChapterTable.GetRecord(chapter);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || map == null || order < 1)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (taken != null && ((int)taken["AWARD_COUNT"] & (1 << (order - 1))) != 0)
        {
            result = ERROR_CODE.ERROR_ACTION_REWARD_ALREADY_GET;
        }
        else if (ChapterStarCount(role, chapter) < (int)map["STAR"])
        {
            result = ERROR_CODE.ERROR_CONDITION_NOTMATCH;
            resp.set("STAR_COUNT", ChapterStarCount(role, chapter));
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        taken = taken ?? role.mChapterTable.CreateRecord(chapter);
        taken.set("AWARD_COUNT", (int)taken["AWARD_COUNT"] | (1 << (order - 1)));
        GiveAward(role, DataCenter.mAwardConfig.GetRecord((int)map["AWARD_INDEX"]));
    }

    // the award of a won stage STAGE_ID (its SceneConfig's STAGE_AWARD_INDEX), once
    void StageReward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int stageIndex = (int)request["STAGE_ID"];
        DataRecord record = role == null ? null : role.mStageTable.GetRecord(stageIndex);
        DataRecord award = DataCenter.mAwardConfig.GetRecord((int)DataCenter.mSceneConfig.GetData(stageIndex, "STAGE_AWARD_INDEX"));
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (award == null)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (record == null || (int)record["BEST_STAR"] == 0)
        {
            result = ERROR_CODE.ERROR_CONDITION_NOTMATCH;
        }
        else if ((int)record["ACCEPTED_REWARD"] != 0)
        {
            result = ERROR_CODE.ERROR_ACTION_REWARD_ALREADY_GET;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        record.set("ACCEPTED_REWARD", 1);
        GiveAward(role, award);
    }

    // what an AwardConfig row gives: AWARD_TYPE_i, AWARD_ID_i, AWARD_NUM_i
    void GiveAward(ServerRole role, DataRecord award)
    {
        for (int i = 1; award != null && (int)award["AWARD_TYPE_" + i] > 0; ++i)
        {
            mServer.mMailServer.AddResource(role, new ResourceReward((int)award["AWARD_ID_" + i], (int)award["AWARD_TYPE_" + i], (int)award["AWARD_NUM_" + i]));
        }
    }

    // whether the role is past its first battle: won, or none is set (NEW_ROLE_GUIDE_SCENE)
    bool IsGuided(ServerRole role)
    {
        return role.mFirstGuideDone || mServer.GetIntSetting("NEW_ROLE_GUIDE_SCENE") <= 0;
    }

    // the account's roles beside a successful enter (RoleServer): IS_GUIDED_i 0 for one that still has its first battle
    void GuideState(GameClientNet client, tEvent request, tEvent resp)
    {
        if ((int)resp["INFOTYPE"] != (int)LOGIN_INFO.eLogin_Succeed)
        {
            return;
        }
        List<ServerRole> roleList = mServer.mRoleServer.GetRoleList(client.mAccount.mName);
        for (int i = 0; i < roleList.Count; ++i)
        {
            resp.set("IS_GUIDED_" + (i + 1), IsGuided(roleList[i]) ? 1 : 0);
        }
    }

    // the role's data (RoleServer.RoleData), its client taken to the guide's scene instead of the town: its monsters (MONSTER
    // MONSTER_NUM times) and a flag for each ActionGuide row of the scene (the guide's steps: PropConfig's first guide flag)
    void FirstGuide(GameClientNet client, tEvent request, tEvent resp)
    {
        mServer.mRoleServer.RoleData(client, request, resp);
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int guideScene = mServer.GetIntSetting("NEW_ROLE_GUIDE_SCENE");
        DataRecord stage = DataCenter.mSceneConfig.GetRecord(guideScene);
        if ((int)resp["RESULT"] != (int)ERROR_CODE.ERROR_NONE || stage == null)
        {
            return;
        }
        foreach (tEvent evt in client.mAfterAnswerList.ToArray())
        {
            if (evt.GetEventName() == "SC_SceneTeleport")
            {
                evt.set("SCENE_INDEX", guideScene);
            }
            else if (evt.GetEventName() == "SC_CreateActive")
            {
                client.mAfterAnswerList.Remove(evt);
                evt.Free();
            }
        }
        int[] monsters = new int[(int)stage["MONSTER_NUM"]];
        for (int i = 0; i < monsters.Length; ++i)
        {
            monsters[i] = (int)stage["MONSTER"];
        }
        ServerScene scene = mServer.mBattleServer.StartScene(role, guideScene, new List<int[]> { monsters }, SettleGuide);
        foreach (DataRecord guide in DataCenter.mActionGuideConfig.GetAllRecord().Values)
        {
            if ((int)guide["SCENE"] == guideScene)
            {
                ServerObject flag = new ServerObject();
                flag.mType = OBJECT_TYPE.eGuideFlag;
                flag.mConfigIndex = GUIDE_FLAG_CONFIG;
                flag.mData = new NiceData();
                flag.mData.set("CHECK_GUIDE", guide.getIndex());
                flag.mData.set("AWAKE_ONSTART", (bool)guide["AWAKE_ONSTART"]);
                flag.mData.set("AWAKE_NEXT", (int)guide["AWAKE_NEXT"]);
                scene.mFlagList.Add(flag);
            }
        }
    }

    // the guide's fight is over: a lost one is fought again (GUIDE_AGAIN)
    void SettleGuide(ServerScene scene, bool bWin, bool bTimeOver)
    {
        scene.mRole.mFirstGuideWon = bWin;
        tEvent settlement = mServer.mEventCenter.StartDefaultEvent("SC_SceneSettlement");
        settlement.set("IS_WIN", bWin);
        settlement.set("IS_TIMEOVER", bTimeOver);
        settlement.set("SCENE_ID", scene.mSceneIndex);
        settlement.set("GUIDE_AGAIN", bWin ? 0 : 1);
        settlement.set("POWER", NowPower(scene.mRole));
        settlement.set("POWER_FRSUH_TIME", scene.mRole.mPowerTime);
        mServer.mRoleServer.Send(scene.mRole, settlement);
    }

    // the role leaves the guide's fight: RESULT 1 when it was won (the client asks for its data, CS_RequestRoleData, and
    // goes to the town), else 2 (the first battle again); INDEX its slot
    void GuideFinish(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", 0);
            return;
        }
        role.mFirstGuideDone = role.mFirstGuideDone || role.mFirstGuideWon;
        mServer.mBattleServer.EndScene(role);
        resp.set("RESULT", role.mFirstGuideDone ? 1 : 2);
        resp.set("INDEX", mServer.mRoleServer.GetRoleList(client.mAccount.mName).IndexOf(role) + 1);
    }
}
