// Stands in for the game server's world boss (WORLD_BOSS: WorldBossWindow): in the hours of each WorldBoss row (HOUR, MINUTE,
// SECOND, for SETTLE_TIME seconds, by the server's clock) the boss of its NPC_INDEX (TreasureMapRealm: its MODEL_ID's
// MonsterConfig row, whose ATTR_MAX_HP is the life that all the fights on it share) stands in the town at its LEVEL (SC_NPCList,
// TYPE 9). A role of the activity's level fights it in the row's SCENE_INDEX (CS_RequestJoinDailyActive: the ActivityConfig
// row's CD_TIME seconds after its last fight, or sooner for their share of MAX_COST diamonds) until the scene's time is over,
// the role dies or the boss dies; each point of damage is a gold (the settlement's DAMAGE_DATA), the damages rank the roles
// (CS_RequestDamageList), and once the boss is killed (SC_WorldBossDie to those still fighting it) or has left, WorldBossAward's
// awards come by mail: by the role's place in hundredths of the ranking (MIN_RANK to MAX_RANK), and to its killer (LAST_ATTACK)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public WorldBossServer mWorldBossServer = null;

    partial void RegisterWorldBossServer()
    {
        mWorldBossServer = new WorldBossServer(this);
    }
}

public partial class ServerRole
{
    // the damage it did to the world boss that came at mWorldBossKey
    public int mWorldBossDamage;
    public long mWorldBossKey;
}

public class WorldBossServer
{
    // where the boss stands in the town, and the MailConfig row of its awards
    public const int BOSS_X = 400;
    public const int BOSS_Y = 0;
    public const int AWARD_MAIL = 18001;

    GameServer mServer;
    // the WorldBoss row of the boss now or last, the time it came (unix seconds: the key of the roles' damage) and left
    DataRecord mConfig;
    long mKey;
    long mEndTime;
    public int mHp;
    public int mMaxHp;
    ServerRole mKiller;
    bool mbAwarded;
    // the roles that fought it, and the fights on it now with the damage of each
    List<ServerRole> mRoleList = new List<ServerRole>();
    Dictionary<ServerScene, int> mFightMap = new Dictionary<ServerScene, int>();

    public WorldBossServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestDamageList", DamageList);
        server.Register("CS_RequestJoinDailyActive", JoinBoss);
        server.Register("CS_RequestRoleData", SendBossNpc);
        server.Register("CS_SceneSettlementDone", SendBossNpc);
        server.mProcessFunction += Process;
    }

    static long Seconds(DateTime time)
    {
        return new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    // the boss's MonsterConfig row
    DataRecord Monster()
    {
        return DataCenter.mMonsterConfigTable.GetRecord((int)DataCenter.mTreasureMapRealm.GetData((int)mConfig["NPC_INDEX"], "MODEL_ID"));
    }

    // whether the boss is in the town now, alive
    public bool IsThere()
    {
        return mConfig != null && Seconds(mServer.Now()) <= mEndTime && mHp > 0;
    }

    // a boss comes when a WorldBoss row's hours begin (the roles in the town see it), and its awards are given once it has left
    void Process(float secondTime)
    {
        if (DataCenter.mWorldBoss == null || mServer.mRoleServer.GetPlayingRoleList().Count == 0)
        {
            return;
        }
        long now = Seconds(mServer.Now());
        foreach (DataRecord config in DataCenter.mWorldBoss.GetAllRecord().Values)
        {
            long start = Seconds(mServer.Now().Date.AddSeconds((int)config["HOUR"] * 3600 + (int)config["MINUTE"] * 60 + (int)config["SECOND"]));
            if (now >= start && now <= start + (int)config["SETTLE_TIME"] && start != mKey)
            {
                Begin(config, start);
            }
        }
        if (mConfig != null && now > mEndTime)
        {
            GiveAwards();
        }
    }

    void Begin(DataRecord config, long start)
    {
        GiveAwards();
        mConfig = config;
        mKey = start;
        mEndTime = start + (int)config["SETTLE_TIME"];
        mMaxHp = (int)Monster()["ATTR_MAX_HP"];
        mHp = mMaxHp;
        mKiller = null;
        mbAwarded = false;
        mRoleList.Clear();
        foreach (ServerRole role in mServer.mRoleServer.GetPlayingRoleList())
        {
            if (role.mScene == null)
            {
                mServer.mRoleServer.Send(role, NpcList());
            }
        }
        LOG.log("World boss > came, " + mMaxHp + " life");
    }

    // the boss's NPC in the town: NPC_INDEX (TreasureMapRealm), NPC_ID, X, Y, TIME (the seconds it stays), TYPE
    tEvent NpcList()
    {
        NiceTable npcTable = StageServer.NewTable("NPC_ID:INT NPC_INDEX:INT X:INT Y:INT TIME:INT TYPE:INT");
        DataRecord record = npcTable.CreateRecord(mConfig.getIndex());
        record.set("NPC_INDEX", (int)mConfig["NPC_INDEX"]);
        record.set("X", BOSS_X);
        record.set("Y", BOSS_Y);
        record.set("TIME", (int)(mEndTime - Seconds(mServer.Now())));
        record.set("TYPE", (int)ACTIVITY_TYPE.WORLD_BOSS);
        tEvent npcList = mServer.mEventCenter.StartDefaultEvent("SC_NPCList");
        npcList.set("RESULT_TABLE", npcTable);
        return npcList;
    }

    // a role that enters the town (its data, back from a fight) sees the boss that is there
    void SendBossNpc(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mScene == null && (int)resp["RESULT"] == (int)ERROR_CODE.ERROR_NONE && IsThere())
        {
            client.mAfterAnswerList.Add(NpcList());
        }
    }

    int Damage(ServerRole role)
    {
        return role.mWorldBossKey == mKey ? role.mWorldBossDamage : 0;
    }

    // the roles that did the boss damage, the most first
    List<ServerRole> Ranking()
    {
        List<ServerRole> ranking = mRoleList.FindAll(x => Damage(x) > 0);
        ranking.Sort((a, b) => Damage(a) != Damage(b) ? Damage(b).CompareTo(Damage(a)) : a.mDBID.CompareTo(b.mDBID));
        return ranking;
    }

    // MAX_NUM: the boss's HP, MAX_HP and LEVEL, the role's SELF_RANK and SELF_HP (its damage), DAMAGE_LIST: ID, LEVEL, NAME,
    // OCCUPATION and HP (the damage) of the first places
    void DamageList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || mConfig == null)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_ACTION_ACTIVITY_NOT_START));
            return;
        }
        List<ServerRole> ranking = Ranking();
        int maxNum = (int)request["MAX_NUM"];
        NiceTable damageTable = StageServer.NewTable("ID:INT LEVEL:INT NAME:STRING OCCUPATION:INT HP:INT");
        for (int i = 0; i < ranking.Count && (maxNum <= 0 || i < maxNum); ++i)
        {
            DataRecord record = damageTable.CreateRecord(ranking[i].mDBID);
            record.set("LEVEL", ranking[i].mLevel);
            record.set("NAME", ranking[i].mName);
            record.set("OCCUPATION", ranking[i].mProfession);
            record.set("HP", Damage(ranking[i]));
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("HP", mHp);
        resp.set("MAX_HP", mMaxHp);
        resp.set("LEVEL", (int)mConfig["LEVEL"]);
        resp.set("SELF_RANK", ranking.IndexOf(role) + 1);
        resp.set("SELF_HP", Damage(role));
        resp.set("DAMAGE_LIST", damageTable);
    }

    // ACTIVITY_ID of the world boss (NPC_INDEX): a fight on the boss, refused out of its hours (ERROR_ACTION_NOT_IN_TIME_RANGE),
    // once it is killed (ERROR_WORDL_BOSS_COMPLETED), below the activity's level (ERROR_ACTION_LVEL_TOO_SMALL), past its
    // NUM_FINISH fights (ERROR_ACTION_ACCESS_COUNT_EXCESS) or within the time after the last fight without its diamonds
    void JoinBoss(GameClientNet client, tEvent request, tEvent resp)
    {
        int activityID = (int)request["ACTIVITY_ID"];
        if (DailyActivity.GetActivityTypeFromId(activityID) != ACTIVITY_TYPE.WORLD_BOSS)
        {
            return;
        }
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord activity = DataCenter.mActivetyConfig.GetRecord(activityID);
        DataRecord record = role == null ? null : mServer.mActivityServer.GetActivity(role, activityID);
        int cd = record == null ? 0 : (int)((int)record["LAST_SETTLE_TIME"] + (int)activity["CD_TIME"] - Seconds(mServer.Now()));
        int cost = cd <= 0 ? 0 : Math.Max(1, (int)((float)cd / (int)activity["CD_TIME"] * (int)activity["MAX_COST"]));
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (mConfig == null || Seconds(mServer.Now()) > mEndTime)
        {
            result = ERROR_CODE.ERROR_ACTION_NOT_IN_TIME_RANGE;
        }
        else if (mHp <= 0)
        {
            result = ERROR_CODE.ERROR_WORDL_BOSS_COMPLETED;
        }
        else if (role.mLevel < (int)activity["LEVEL_OPEN"])
        {
            result = ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL;
        }
        else if ((int)activity["NUM_FINISH"] > 0 && (int)record["COUNT"] >= (int)activity["NUM_FINISH"])
        {
            result = ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS;
        }
        else if (cost > 0)
        {
            result = mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost);
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        int sceneIndex = (int)mConfig["SCENE_INDEX"];
        mServer.mTownSceneServer.LeaveTown(role);
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", sceneIndex);
        teleport.set("SCENE_ID", sceneIndex);
        client.mAfterAnswerList.Add(teleport);
        ServerScene scene = mServer.mBattleServer.StartScene(role, sceneIndex, new List<int[]>(), Settle);
        scene.mBegin = BeginFight;
        scene.mHit = Hit;
        mFightMap[scene] = 0;
        if (role.mWorldBossKey != mKey)
        {
            role.mWorldBossKey = mKey;
            role.mWorldBossDamage = 0;
        }
        if (!mRoleList.Contains(role))
        {
            mRoleList.Add(role);
        }
    }

    // the boss comes before the role with the life it has left (a world boss, eWORLDBOSS); the scene's time runs
    void BeginFight(ServerScene scene)
    {
        ServerObject boss = mServer.mBattleServer.NewMonster(scene, Monster().getIndex(), scene.mPlayer.mX + BattleServer.MONSTER_START_X);
        boss.mType = OBJECT_TYPE.eWORLDBOSS;
        boss.mMaxHp = mMaxHp;
        boss.mHp = mHp;
        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        mServer.mBattleServer.MonsterRecord(objectTable, scene, boss).set("LEVEL", (int)mConfig["LEVEL"]);
        mServer.mBattleServer.CreateActive(scene, scene.mRole, objectTable, true);
        mServer.mBattleServer.SendState(scene);
    }

    // a hit on the boss takes the life that the fights share; the one that kills it ends the other fights on it
    void Hit(ServerScene scene, ServerObject attacker, ServerObject target, int damage)
    {
        if (target.mType != OBJECT_TYPE.eWORLDBOSS)
        {
            return;
        }
        int done = Math.Min(damage, mHp);
        mHp -= done;
        target.mHp = mHp;
        scene.mRole.mWorldBossDamage += done;
        mFightMap[scene] += done;
        if (mHp > 0 || mKiller != null)
        {
            return;
        }
        mKiller = scene.mRole;
        LOG.log("World boss > killed by " + mKiller.mName);
        foreach (ServerScene other in new List<ServerScene>(mFightMap.Keys))
        {
            if (other != scene && !other.mbOver)
            {
                foreach (ServerObject obj in other.mObjectMap.Values)
                {
                    if (obj.mType == OBJECT_TYPE.eWORLDBOSS)
                    {
                        obj.mHp = 0;
                    }
                }
                mServer.mRoleServer.Send(other.mRole, mServer.mEventCenter.StartDefaultEvent("SC_WorldBossDie"));
                mServer.mBattleServer.Settle(other, true, false);
            }
        }
        GiveAwards();
    }

    // the fight's end: its damage in gold, the time of the role's last fight (the activity's record); the client is told
    // (SC_SceneSettlement: BOSS_DIE, IS_KILLER, DAMAGE_DATA: a count, then DBID, NAME, LEVEL, profession, damage and gold)
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        int damage;
        mFightMap.TryGetValue(scene, out damage);
        mFightMap.Remove(scene);
        mServer.mMailServer.AddResource(role, new ResourceReward(0, (int)RESOURCE_TYPE.RESOURCE_GOLD, damage));
        mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.WORLD_BOSS, 1);
        DataBuffer damageData = new DataBuffer(256);
        damageData.write(1);
        damageData.write(role.mDBID);
        damageData.writeString(role.mName);
        damageData.write(role.mLevel);
        damageData.write(role.mProfession);
        damageData.write(damage);
        damageData.write(damage);
        tEvent settlement = mServer.mEventCenter.StartDefaultEvent("SC_SceneSettlement");
        settlement.set("IS_WIN", bWin);
        settlement.set("IS_TIMEOVER", bTimeOver);
        settlement.set("SCENE_ID", scene.mSceneIndex);
        settlement.set("BOSS_DIE", mHp <= 0);
        settlement.set("IS_KILLER", mKiller == role);
        settlement.set("DAMAGE_DATA", damageData);
        mServer.mRoleServer.Send(role, settlement);
        LOG.log("World boss > " + role.mName + " did " + damage + " damage");
    }

    // the awards of the boss that was killed or left, once: by mail (AWARD_MAIL) to the roles that did it damage by their
    // place, in hundredths of the ranking, and to its killer
    void GiveAwards()
    {
        if (mConfig == null || mbAwarded)
        {
            return;
        }
        mbAwarded = true;
        List<ServerRole> ranking = Ranking();
        foreach (DataRecord award in DataCenter.mWorldBossAward.GetAllRecord().Values)
        {
            for (int i = 0; i < ranking.Count; ++i)
            {
                int place = ((i + 1) * 100 + ranking.Count - 1) / ranking.Count;
                if ((bool)award["LAST_ATTACK"] ? ranking[i] == mKiller
                    : place >= (int)award["MIN_RANK"] && place <= (int)award["MAX_RANK"])
                {
                    List<int> items = new List<int>();
                    for (int k = 1; k <= 4 && (int)award["AWARD_TYPE_" + k] > 0; ++k)
                    {
                        items.AddRange(new int[] { (int)award["AWARD_TYPE_" + k], (int)award["AWARD_ID_" + k], (int)award["AWARD_NUM_" + k] });
                    }
                    mServer.mMailServer.SendMail(ranking[i], AWARD_MAIL, items.ToArray());
                }
            }
        }
    }
}
