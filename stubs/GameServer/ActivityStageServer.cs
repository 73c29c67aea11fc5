// Stands in for the game server's activity stages: a stage of an activity (its SceneConfig's ACTIVITY_ID) entered from the
// activity's window (CS_RequestJoinDailyActive: ACTIVITY_ID, ACTIVITY_TYPE, SCENE_INDEX; refused below the activity's LEVEL_OPEN
// or the stage's OPEN_LEVEL, with today's NUM_FINISH used up or less vitality than its COST_POWER), fought as a stage (BattleServer) after the scene's operate,
// which holds the fight until it is over: the greedy gambling's rock-paper-scissors contest (OP_GamblingRSPCompet), whose odds
// multiply the gold that the monsters drop, and the music world's music (OP_ChopinMusicSelection), whose ChopinMusics EXP_ODDS
// multiply the experience they drop (SC_SceneOperate, CS_RequestStageView, SC_SceneOperateRefresh, SC_SceneOperateClose); its
// settlement (the drops, the stage's GOLD and EXP) and the sweep of a won activity stage (CS_RequestSaoDang). A WaiZhuan
// (BIOGRAGHY_ID, DIFFICULTY: its WaiZhuanActivity row, open on its OPEN_TIME's weekdays from MIN_LEVEL once MIN_STAGE is won)
// is fought part after part, its stages of ACTIVITY_SMALL_ID BIOGRAGHY_ID * 10 + DIFFICULTY in their STAGE_ORDER: a part won
// leads to the next when the role asks again, the last counts for the daily missions' WaiZhuan. The activity boss's stages
// (TEAM_BOSS_STAGE, MONO_BOSS_STAGE: SCENE_INDEX, one of ActivityFightBossWindow's) and the King's Ruins' abyss (TICKET_STAGE: the
// activity's stage, an AbyssStageScene) are fought with no operate
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public ActivityStageServer mActivityStageServer = null;

    partial void RegisterActivityStageServer()
    {
        mActivityStageServer = new ActivityStageServer(this);
    }
}

public partial class ServerRole
{
    // the operate of its activity stage (its name and data as the client's view reads them) and the seconds until it closes
    // once it is over
    public string mSceneOperate;
    public NiceData mOperateData;
    public float mOperateCloseWait;
    // the part of its WaiZhuan that it fights next, 0: it begins one
    public int mWaiZhuanNextStage;
}

public class ActivityStageServer
{
    // the seconds a fight is held while its operate runs, and that an operate shows its end before it closes
    public const float OPERATE_HOLD = 3600f;
    public const float OPERATE_CLOSE_WAIT = 3f;
    // the diamonds that a cheat of the contest costs for each cheat before it
    public const int CHEAT_DIAMOND = 20;
    // the rock-paper-scissors bets (GreedyGamblingWindow's eFingerGuess): stone, scissors, cloth, and the cheat that wins
    public const int BET_CHEAT = 4;

    // the activities fought in a stage of theirs besides those with an operate
    static readonly ACTIVITY_TYPE[] STAGE_ACTIVITIES = { ACTIVITY_TYPE.WAIZHUAN, ACTIVITY_TYPE.TEAM_BOSS_STAGE,
        ACTIVITY_TYPE.MONO_BOSS_STAGE, ACTIVITY_TYPE.YABIAO, ACTIVITY_TYPE.TICKET_STAGE };

    GameServer mServer;
    Random mRandom = new Random();
    List<ServerRole> mOperateList = new List<ServerRole>();

    public ActivityStageServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestJoinDailyActive", JoinActivity);
        server.Register("CS_RequestStageView", StageView);
        server.Register("CS_RequestSaoDang", Sweep);
        server.mProcessFunction += Process;
    }

    // the operate that each activity's stage opens
    static string OperateName(ACTIVITY_TYPE type)
    {
        switch (type)
        {
            case ACTIVITY_TYPE.GREEDY_GAMBLING: return "OP_GamblingRSPCompet";
            case ACTIVITY_TYPE.CHOPIN_MUSIC: return "OP_ChopinMusicSelection";
        }
        return null;
    }

    // why the role may not enter the activity's stage (going on with a WaiZhuan it began, today's count aside); ERROR_NONE: it may
    ERROR_CODE CanJoin(ServerRole role, DataRecord activity, DataRecord stage, bool bContinued)
    {
        if (role == null)
        {
            return ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        if (activity == null || stage == null || (int)stage["ACTIVITY_ID"] != activity.getIndex())
        {
            return ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        if (role.mLevel < (int)activity["LEVEL_OPEN"])
        {
            return ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL;
        }
        if (role.mLevel < (int)stage["OPEN_LEVEL"])
        {
            return ERROR_CODE.ERROR_LOW_LEVEL;
        }
        int count = (int)mServer.mActivityServer.GetActivities(role).GetRecord(activity.getIndex())["COUNT"];
        if (!bContinued && (int)activity["NUM_FINISH"] > 0 && count >= (int)activity["NUM_FINISH"])
        {
            return ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS;
        }
        mServer.mTownServer.UpdatePower(role);
        if (role.mPower < (int)stage["COST_POWER"])
        {
            return ERROR_CODE.ERROR_POWER_EXHAUSTED;
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // an activity's stage: the one the role chose, or the part of its WaiZhuan; the activity's operate opens and holds the fight
    void JoinActivity(GameClientNet client, tEvent request, tEvent resp)
    {
        ACTIVITY_TYPE type = (ACTIVITY_TYPE)(int)request["ACTIVITY_TYPE"];
        string operate = OperateName(type);
        if (operate == null && Array.IndexOf(STAGE_ACTIVITIES, type) < 0)
        {
            return;
        }
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord activity = DataCenter.mActivetyConfig.GetRecord((int)request["ACTIVITY_ID"]);
        DataRecord stage = DataCenter.mSceneConfig.GetRecord((int)request["SCENE_INDEX"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (type == ACTIVITY_TYPE.WAIZHUAN)
        {
            result = WaiZhuanStage(role, activity, (int)request["BIOGRAGHY_ID"], (int)request["DIFFICULTY"], out stage);
        }
        else if (stage == null && activity != null)
        {
            stage = ActivityStage(activity);
        }
        bool bContinued = stage != null && role != null && stage.getIndex() == role.mWaiZhuanNextStage;
        if (result == ERROR_CODE.ERROR_NONE)
        {
            result = CanJoin(role, activity, stage, bContinued);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        if (!bContinued)
        {
            mServer.mActivityServer.AddActivityCount(role, type, 1);
        }
        role.mPower -= (int)stage["COST_POWER"];
        mServer.mRoleServer.SendRoleChanged(role);
        ServerScene scene = mServer.mStageServer.StartStage(client, role, stage, Settle);
        if (type == ACTIVITY_TYPE.YABIAO)
        {
            mServer.mEscortServer.Escort(scene);
        }
        if (operate == null)
        {
            return;
        }
        scene.mTime = -OPERATE_HOLD;

        role.mSceneOperate = operate;
        role.mOperateData = new NiceData();
        role.mOperateCloseWait = 0f;
        if (type == ACTIVITY_TYPE.GREEDY_GAMBLING)
        {
            int[] competitors;
            GameCommon.SplitToInt((string)DataCenter.mGlobalConfig.GetData("GAMBLING_COMPETITOR", "VALUE"), ' ', out competitors);
            role.mOperateData.set("COMPETITOR_COUNT", competitors.Length);
            for (int i = 0; i < competitors.Length; ++i)
            {
                role.mOperateData.set("CPT_" + (i + 1), competitors[i]);
            }
            role.mOperateData.set("BET_COUNT", 0);
            role.mOperateData.set("ODDS", 1);
            role.mOperateData.set("CHEAT_COUNT", 0);
            role.mOperateData.set("WIN_STREAK", 0);
        }
        client.mAfterAnswerList.Add(OperateEvent("SC_SceneOperate", role));
    }

    // the stage of an activity that has one (the escort's), its first of SceneConfig
    static DataRecord ActivityStage(DataRecord activity)
    {
        foreach (DataRecord record in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            if ((int)record["ACTIVITY_ID"] == activity.getIndex())
            {
                return record;
            }
        }
        return null;
    }

    // the WaiZhuan's part the role fights now (the next of the one it won, else the first), if the WaiZhuan is open to it
    ERROR_CODE WaiZhuanStage(ServerRole role, DataRecord activity, int biographyID, int difficulty, out DataRecord stage)
    {
        stage = null;
        DataRecord waiZhuan = null;
        foreach (DataRecord record in DataCenter.mWaiZhuanConfig.GetAllRecord().Values)
        {
            if ((int)record["BIOGRAPHY_ID"] == biographyID && (int)record["DIFFICULTY"] == difficulty)
            {
                waiZhuan = record;
            }
        }
        List<DataRecord> parts = WaiZhuanParts(activity, biographyID * 10 + difficulty);
        if (role == null || waiZhuan == null || parts.Count == 0)
        {
            return role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        int weekDay = (int)DateTime.UtcNow.DayOfWeek;
        if (Array.IndexOf(((string)waiZhuan["OPEN_TIME"]).Split('_'), (weekDay == 0 ? 7 : weekDay).ToString()) < 0)
        {
            return ERROR_CODE.ERROR_ACTION_NOT_IN_TIME_RANGE;
        }
        DataRecord minStage = role.mStageTable.GetRecord((int)waiZhuan["MIN_STAGE"]);
        if ((int)waiZhuan["MIN_STAGE"] != 0 && (minStage == null || (int)minStage["BEST_STAR"] == 0))
        {
            return ERROR_CODE.ERROR_SCENE_NOT_UNLOCK;
        }
        if (role.mLevel < (int)waiZhuan["MIN_LEVEL"])
        {
            return ERROR_CODE.ERROR_LOW_LEVEL;
        }
        stage = parts.Find(part => part.getIndex() == role.mWaiZhuanNextStage) ?? parts[0];
        return ERROR_CODE.ERROR_NONE;
    }

    // the stages of a WaiZhuan's difficulty (its ACTIVITY_SMALL_ID) in their STAGE_ORDER
    static List<DataRecord> WaiZhuanParts(DataRecord activity, int smallID)
    {
        List<DataRecord> parts = new List<DataRecord>();
        foreach (DataRecord record in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            if (activity != null && (int)record["ACTIVITY_ID"] == activity.getIndex() && (int)record["ACTIVITY_SMALL_ID"] == smallID)
            {
                parts.Add(record);
            }
        }
        parts.Sort((a, b) => ((int)a["STAGE_ORDER"]).CompareTo((int)b["STAGE_ORDER"]));
        return parts;
    }

    // the role's operate as its client's view takes it: SCENE_OPNAME, OP_DATA
    tEvent OperateEvent(string eventName, ServerRole role)
    {
        tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
        evt.set("SCENE_OPNAME", role.mSceneOperate);
        evt.set("OP_DATA", role.mOperateData);
        return evt;
    }

    // VIEW_DATA of the role's operate: a bet of the contest (BET, BUY for a cheat) or the music drawn; RESULT 1, then the
    // operate's new state (SC_SceneOperateRefresh)
    void StageView(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ERROR_CODE result = ERROR_CODE.ERROR_INVALID_REQUEST;
        if (role != null && role.mScene != null && role.mOperateData != null && role.mOperateCloseWait <= 0f)
        {
            NiceData view = request.getObject("VIEW_DATA") as NiceData ?? new NiceData();
            result = role.mSceneOperate == "OP_GamblingRSPCompet" ? Bet(role, (int)view.get("BET")) : DrawMusic(role);
        }
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            client.mAfterAnswerList.Add(OperateEvent("SC_SceneOperateRefresh", role));
        }
    }

    // a round against the contest's next competitor: a win (COMPET 1) doubles the ODDS of the gold the monsters drop, a loss
    // (-1) makes the monsters standing there frenzied (their attack doubled), a draw (0) is played again; a cheat costs
    // CHEAT_DIAMOND diamonds for each cheat before it and wins
    ERROR_CODE Bet(ServerRole role, int bet)
    {
        NiceData data = role.mOperateData;
        int compet = mRandom.Next(3) - 1;
        if (bet == BET_CHEAT)
        {
            int cost = (int)data.get("CHEAT_COUNT") * CHEAT_DIAMOND;
            if (role.mDiamond < cost)
            {
                return ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
            }
            role.mDiamond -= cost;
            mServer.mRoleServer.SendRoleChanged(role);
            data.set("CHEAT_COUNT", (int)data.get("CHEAT_COUNT") + 1);
            compet = 1;
        }
        else if (bet < 1 || bet > 3)
        {
            return ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        data.set("BET", bet);
        data.set("COMPET", compet);
        if (compet != 0)
        {
            data.set("BET_COUNT", (int)data.get("BET_COUNT") + 1);
        }
        if (compet > 0)
        {
            data.set("ODDS", (int)data.get("ODDS") * 2);
            data.set("WIN_STREAK", (int)data.get("WIN_STREAK") + 1);
            role.mScene.mDropOdds = (int)data.get("ODDS");
        }
        else if (compet < 0)
        {
            data.set("WIN_STREAK", 0);
            foreach (ServerObject monster in role.mScene.mObjectMap.Values)
            {
                if (!monster.IsPlayed() && !monster.IsDead())
                {
                    monster.mAttr.set((int)CHAR_ATTR_INDEX.ATTR_ATT, (int)monster.mAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT] * 2);
                }
            }
        }
        bool bHaveNext = (int)data.get("BET_COUNT") < (int)data.get("COMPETITOR_COUNT");
        data.set("HAVE_NEXT", bHaveNext);
        if (!bHaveNext)
        {
            EndOperate(role);
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // one of ChopinMusics drawn, played while the role fights: its EXP_ODDS multiply the experience the monsters drop
    // (MUSIC_ID, and WAIT the seconds the client's draw takes)
    ERROR_CODE DrawMusic(ServerRole role)
    {
        List<DataRecord> musicList = new List<DataRecord>(DataCenter.mChopinMusicsConfig.GetAllRecord().Values);
        DataRecord music = musicList[mRandom.Next(musicList.Count)];
        role.mOperateData.set("MUSIC_ID", music.getIndex());
        role.mOperateData.set("WAIT", (int)OPERATE_CLOSE_WAIT);
        role.mScene.mDropOdds = (int)music["EXP_ODDS"];
        EndOperate(role);
        return ERROR_CODE.ERROR_NONE;
    }

    // the operate is over: it closes a while later and the fight goes on
    void EndOperate(ServerRole role)
    {
        role.mOperateCloseWait = OPERATE_CLOSE_WAIT;
        mOperateList.Add(role);
    }

    void Process(float secondTime)
    {
        foreach (ServerRole role in mOperateList.ToArray())
        {
            role.mOperateCloseWait -= secondTime;
            if (role.mOperateCloseWait > 0f)
            {
                continue;
            }
            mOperateList.Remove(role);
            if (role.mScene != null && role.mOperateData != null)
            {
                mServer.mRoleServer.Send(role, OperateEvent("SC_SceneOperateClose", role));
                role.mScene.mTime = 0f;
            }
            role.mOperateData = null;
        }
    }

    // the awards of a won activity stage: what its monsters dropped (the gold and experience in one sum each) and its GOLD and
    // EXP; AW_TYPE_i, AW_INDEX_i, AW_NUM_i
    List<int[]> Awards(DataRecord stage, List<int[]> dropList)
    {
        List<int[]> awardList = new List<int[]>();
        awardList.Add(new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, (int)stage["GOLD"] });
        awardList.Add(new int[] { (int)RESOURCE_TYPE.RESOURCE_EXP, 0, (int)stage["EXP"] });
        foreach (int[] drop in dropList)
        {
            int[] same = awardList.Find(award => award[0] == drop[0] && award[1] == drop[1]);
            if (same != null)
            {
                same[2] += drop[2];
            }
            else
            {
                awardList.Add((int[])drop.Clone());
            }
        }
        awardList.RemoveAll(award => award[2] <= 0);
        return awardList;
    }

    // the activity stage is over: a win gives its awards and keeps the stage as won (the role's stage record, which its sweep
    // needs); the client is told (SC_SceneSettlement, HAVE_AWARD and the GOLDS of a win, ACT_COUNT the times the activity was
    // joined today)
    public void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        role.mOperateData = null;
        mOperateList.Remove(role);
        int activityID = (int)scene.mConfig["ACTIVITY_ID"];
        tEvent settlement = mServer.mEventCenter.StartDefaultEvent("SC_SceneSettlement");
        settlement.set("IS_WIN", bWin);
        settlement.set("IS_TIMEOVER", bTimeOver);
        settlement.set("SCENE_ID", scene.mSceneIndex);
        settlement.set("ACT_COUNT", (int)mServer.mActivityServer.GetActivities(role).GetRecord(activityID)["COUNT"]);
        settlement.set("HAVE_AWARD", bWin);
        if (bWin)
        {
            DataRecord record = role.mStageTable.GetRecord(scene.mSceneIndex);
            record.set("CLEAR_COUNT", (int)record["CLEAR_COUNT"] + 1);
            record.set("BEST_STAR", Math.Max(1, (int)record["BEST_STAR"]));
            List<int[]> awardList = Awards(scene.mConfig, scene.mDropList);
            for (int i = 0; i < awardList.Count; ++i)
            {
                settlement.set("AW_TYPE_" + (i + 1), awardList[i][0]);
                settlement.set("AW_INDEX_" + (i + 1), awardList[i][1]);
                settlement.set("AW_NUM_" + (i + 1), awardList[i][2]);
                mServer.mMailServer.AddResource(role, new ResourceReward(awardList[i][1], awardList[i][0], awardList[i][2]));
            }
            settlement.set("EXP", (int)scene.mConfig["EXP"]);
            settlement.set("GOLDS", awardList.Find(award => award[0] == (int)RESOURCE_TYPE.RESOURCE_GOLD)?[2] ?? 0);
        }
        role.mWaiZhuanNextStage = 0;
        if ((int)DataCenter.mActivetyConfig.GetData(activityID, "TYPE") == (int)ACTIVITY_TYPE.WAIZHUAN && bWin)
        {
            List<DataRecord> parts = WaiZhuanParts(DataCenter.mActivetyConfig.GetRecord(activityID), (int)scene.mConfig["ACTIVITY_SMALL_ID"]);
            int part = parts.FindIndex(record => record.getIndex() == scene.mSceneIndex);
            if (part + 1 < parts.Count)
            {
                role.mWaiZhuanNextStage = parts[part + 1].getIndex();
            }
            else
            {
                mServer.mDailyMissionServer.AddProgress(role, "WaiZhuan", 1);
            }
        }
        mServer.mRoleServer.Send(role, settlement);
        LOG.log("Activity stage settled > " + role.mName + " " + scene.mSceneIndex + (bWin ? " won" : " lost"));
    }

    // SCENE_ID, an activity stage won before, swept once for a sweep ticket (GlobalConfig's SAODANG_JUAN_INDEX; NEED: the
    // tickets missing) as a join of its activity: its GOLD and EXP (AWARD_0: RESOURCE_TYPE, RESOURCE_ID, RESOURCE_COUNT), COUNT 1.
    // The stages' own sweep (StageServer) answers first and refuses a stage of no chapter
    void Sweep(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord stage = DataCenter.mSceneConfig.GetRecord((int)request["SCENE_ID"]);
        DataRecord activity = stage == null ? null : DataCenter.mActivetyConfig.GetRecord((int)stage["ACTIVITY_ID"]);
        if (activity == null)
        {
            return;
        }
        int ticket = (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_INDEX", "VALUE");
        ERROR_CODE result = CanJoin(role, activity, stage, false);
        if (result == ERROR_CODE.ERROR_NONE && !(bool)stage["SWEEP_ABLE"])
        {
            result = ERROR_CODE.ERROR_SAODANG_NOT_PRESENT;
        }
        else if (result == ERROR_CODE.ERROR_NONE && (role.mStageTable.GetRecord(stage.getIndex()) == null
            || (int)role.mStageTable.GetRecord(stage.getIndex())["BEST_STAR"] == 0))
        {
            result = ERROR_CODE.ERROR_SAODANG_STAR_NOT_REACH;
        }
        else if (result == ERROR_CODE.ERROR_NONE && mServer.mRoleServer.GetItemCount(role, ticket) < 1)
        {
            result = ERROR_CODE.ERROR_SAODANG_RESOURCE_INSUFFICIEN;
            resp.set("NEED", 1);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        mServer.mRoleServer.RemoveItem(role, ticket, 1);
        mServer.mActivityServer.AddActivityCount(role, (ACTIVITY_TYPE)(int)activity["TYPE"], 1);
        NiceTable awardTable = StageServer.NewTable("INDEX:INT RESOURCE_TYPE:INT RESOURCE_ID:INT RESOURCE_COUNT:INT");
        foreach (int[] award in Awards(stage, new List<int[]>()))
        {
            DataRecord record = awardTable.CreateRecord(awardTable.GetRecordCount() + 1);
            record.set("RESOURCE_TYPE", award[0]);
            record.set("RESOURCE_ID", award[1]);
            record.set("RESOURCE_COUNT", award[2]);
            mServer.mMailServer.AddResource(role, new ResourceReward(award[1], award[0], award[2]));
        }
        resp.set("AWARD_0", awardTable);
        resp.set("COUNT", 1);
        resp.set("POWER", role.mPower);
        resp.set("POWER_FRSUH_TIME", role.mPowerTime);
    }
}
