// Stands in for the game server's arena, a timed activity on the server's clock (GameServer.txt: each day at ARENA_TIME it begins,
// SC_NotifyStartArenaActivity, and lasts ARENA_MINUTES, SC_NotifyArenaActivityFinish; CLOCK sets the clock near it): the arena
// town (CS_RequestEnterArenaTownScene, CS_RequestReturnMainTown), its arenas (ARENA_COUNT of each level of ARENA_LEVEL_SPAN role
// levels, CD_RequestArenaInfo, CD_RequestArenaRanking); the search for an arena (CS_RequestEnterArena: refused before the start
// and to a role that has won one, CS_NotifyNeedContinueSearchArena; found, GC_NotifyArenaSearchResult), whose holder is fought
// live, both clients seeing the fight (SC_NotifyArenaReadyStart, SC_NotifyArenaStart; BattleServer), or its guard when none holds
// it; the results (SC_NotifyArenaResult, the reports of SC_NotifyNotice): the winner holds the arena and waits to be attacked
// (SC_NotifyArenaStartWaitDefense), lighting a flame each FLAME_SECONDS held (SC_NotifyArenaRestartWaitDefense, its rewards
// SC_NotifyArenaFlameReward) until the fifth wins it (SC_NotityArenaFinish); the holder may give it up (CS_RequestGiveUpDefense)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public ArenaServer mArenaServer = null;

    partial void RegisterArenaServer()
    {
        mArenaServer = new ArenaServer(this);
    }
}

public partial class ServerRole
{
    // the arena it holds or fights for, and whether its client is ready for the fight
    public ServerArena mArena;
    public bool mbArenaReady;
}

// an arena: its holder (null: its guard holds it), the flames the holder lit and the seconds it has waited for the next, the role
// fighting for it and the fight
public class ServerArena
{
    public int mLevel;
    public int mID;
    public ServerRole mHolder;
    public int mFlame;
    public float mWaitTime;
    public ServerRole mAttacker;
    public ServerScene mScene;
}

public class ArenaServer
{
    // the scenes (SceneConfig): the arena town, an arena's fight, the holder's wait
    public const int TOWN_SCENE_INDEX = 17002;
    public const int FIGHT_SCENE_INDEX = 17003;
    public const int DEFENSE_SCENE_INDEX = 17004;
    // an arena's guard (MonsterConfig), the arenas of a level, the role levels of an arena level, the levels
    public const int GUARD_CONFIG = 17001;
    public const int ARENA_COUNT = 10;
    public const int ARENA_LEVEL_SPAN = 10;
    public const int ARENA_LEVELS = 10;
    // the flames that win an arena and the seconds each takes (ArenaDefenseWaitWindow's rope counts them)
    public const int FLAMES = 5;
    public const float FLAME_SECONDS = 60f;
    // the seconds between a search's success and the fight (ArenaMainWindow counts them down), between the result and the move
    // out of the fight (the result windows show it), and after the fifth flame (ArenaSucceedWindow)
    public const float SEARCH_WAIT = 3f;
    public const float RESULT_WAIT = 6f;
    public const float FINISH_WAIT = 6f;
    // where the attacker and the holder stand in the fight (each comes in from further out)
    public const float ATTACKER_X = -60f;
    public const float HOLDER_X = 60f;
    // why a search found nothing (the client's ARENA_REQUEST_RESUTL: ARENA_ERROR, ARENA_NO_START, ARENA_ALREADY_SUCCEED)
    public const int SEARCH_AGAIN = 0;
    public const int SEARCH_NO_START = 6;
    public const int SEARCH_ALREADY_SUCCEED = 7;
    // the arena's report (NoticeConfig: its winner, the loser, the arena)
    public const int REPORT_NOTICE = 17001;
    // the gold won by taking an arena, by defending it, for a lost fight, and for each flame (times the flames)
    public const int ATTACK_GOLD = 2000;
    public const int DEFENSE_GOLD = 1000;
    public const int LOST_GOLD = 500;
    public const int FLAME_GOLD = 1000;

    // something the server does that many seconds later
    class Later
    {
        public float mTime;
        public Action mAction;
    }

    GameServer mServer;
    // the activity's hours on the server's clock: its start each day (ARENA_TIME) and its minutes (ARENA_MINUTES); whether it is on
    public TimeSpan mOpenTime;
    public int mOpenMinutes;
    public bool mbStarted;
    List<ServerArena> mArenaList = new List<ServerArena>();
    // the roles in the arena's scenes (its town, the fights, the waits)
    List<ServerRole> mArenaRoleList = new List<ServerRole>();
    // the roles that won an arena in this activity
    public List<ServerRole> mSucceedList = new List<ServerRole>();
    List<Later> mLaterList = new List<Later>();

    public ArenaServer(GameServer server)
    {
        mServer = server;
        for (int level = 1; level <= ARENA_LEVELS; ++level)
        {
            for (int id = 1; id <= ARENA_COUNT; ++id)
            {
                ServerArena arena = new ServerArena();
                arena.mLevel = level;
                arena.mID = id;
                mArenaList.Add(arena);
            }
        }
        server.RegisterEvent("CS_RequestEnterArenaTownScene", EnterArenaTown);
        server.RegisterEvent("CS_RequestReturnMainTown", ReturnMainTown);
        server.Register("CD_RequestArenaInfo", ArenaInfo);
        server.Register("CD_RequestArenaRanking", ArenaRanking);
        server.Register("CS_RequestEnterArena", EnterArena);
        server.RegisterEvent("SC_NotifyBattleSceneReadyOk", ReadyOk);
        server.RegisterEvent("CS_RequestGiveUpDefense", GiveUpDefense);
        server.mProcessFunction += Process;
        server.mClientClosedFunction += ClientClosed;
        TimeSpan.TryParse(server.GetSetting("ARENA_TIME"), out mOpenTime);
        mOpenMinutes = server.GetIntSetting("ARENA_MINUTES");
    }

    // the minutes since the activity's last start
    double MinutesOpen()
    {
        double minutes = (mServer.Now().TimeOfDay - mOpenTime).TotalMinutes;
        return (minutes % (24 * 60) + 24 * 60) % (24 * 60);
    }

    int ArenaLevel(ServerRole role)
    {
        return Math.Min(ARENA_LEVELS, (role.mLevel - 1) / ARENA_LEVEL_SPAN + 1);
    }

    public ServerArena FindArena(int level, int id)
    {
        return mArenaList.Find(a => a.mLevel == level && a.mID == id);
    }

    void DoLater(float seconds, Action action)
    {
        Later later = new Later();
        later.mTime = seconds;
        later.mAction = action;
        mLaterList.Add(later);
    }

    // the role's client loads that scene of the arena (SC_SceneTeleport)
    void Teleport(ServerRole role, int sceneIndex, int arenaID)
    {
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", sceneIndex);
        teleport.set("SCENE_ID", sceneIndex);
        teleport.set("ARENA_ID", arenaID);
        mServer.mRoleServer.Send(role, teleport);
    }

    // the role's client loads the arena town, where the role stands at its entry (SC_CreateActive: the player's character)
    void ToArenaTown(ServerRole role)
    {
        Teleport(role, TOWN_SCENE_INDEX, 0);
        tEvent active = mServer.mEventCenter.StartDefaultEvent("SC_CreateActive");
        active.set("PLAYER_ID", role.mObjectID);
        active.set("PLAYER_MAXHP", role.mMaxHp);
        active.set("X", TownSceneServer.TOWN_ENTRY_X);
        active.set("Y", TownSceneServer.TOWN_ENTRY_Y);
        mServer.mRoleServer.Send(role, active);
    }

    // the role leaves the main town for the arena town
    void EnterArenaTown(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mScene != null || mArenaRoleList.Contains(role))
        {
            return;
        }
        mServer.mTownSceneServer.LeaveTown(role);
        mArenaRoleList.Add(role);
        ToArenaTown(role);
    }

    // the role leaves the arena town for the main town
    void ReturnMainTown(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mArena == null && mArenaRoleList.Remove(role))
        {
            mServer.mPVPServer.ReturnToTown(client, role);
        }
    }

    void ClientClosed(GameClientNet client)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && mArenaRoleList.Remove(role) && role.mArena != null && role.mArena.mHolder == role)
        {
            LeaveArena(role.mArena);
        }
    }

    // the holder leaves the arena (to its guard)
    void LeaveArena(ServerArena arena)
    {
        if (arena.mHolder != null)
        {
            arena.mHolder.mArena = null;
        }
        arena.mHolder = null;
        arena.mFlame = 0;
        arena.mWaitTime = 0f;
    }

    // the arena of the role's level: STARTED, ARENA_LEVEL, ARENA_COUNT, LAST_COUNT (those not won yet), MIN_LEVEL, MAX_LEVEL,
    // LAST_TIME (the seconds to the activity's end, or to its start), START_TIME (its start on the server's clock), WAIT_COUNT
    // (the challengers before the role, -1: none wait)
    void ArenaInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            return;
        }
        int level = ArenaLevel(role);
        resp.set("STARTED", mbStarted);
        resp.set("ARENA_LEVEL", level);
        resp.set("ARENA_COUNT", ARENA_COUNT);
        resp.set("LAST_COUNT", mArenaList.FindAll(a => a.mLevel == level && a.mFlame < FLAMES).Count);
        resp.set("MIN_LEVEL", (level - 1) * ARENA_LEVEL_SPAN + 1);
        resp.set("MAX_LEVEL", level * ARENA_LEVEL_SPAN);
        resp.set("LAST_TIME", (int)((mbStarted ? mOpenMinutes - MinutesOpen() : 24 * 60 - MinutesOpen()) * 60));
        resp.set("START_TIME", mOpenTime.ToString(@"hh\:mm"));
        resp.set("WAIT_COUNT", -1);
    }

    // the arenas of SELECT_LEVEL (0: the role's) from the one after ID, REQUEST_COUNT at most: RRENA_MAX_LEVEL, SELECT_LEVEL,
    // FINISH (no more), COUNT, DATA each: id, holder's name, its level, its flames
    void ArenaRanking(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            return;
        }
        int level = (int)request["SELECT_LEVEL"] > 0 ? (int)request["SELECT_LEVEL"] : ArenaLevel(role);
        int first = Math.Max(1, (int)request["ID"]);
        int last = Math.Min(ARENA_COUNT, first + (int)request["REQUEST_COUNT"] - 1);
        DataBuffer data = new DataBuffer(256);
        for (int id = first; id <= last; ++id)
        {
            ServerArena arena = FindArena(level, id);
            data.write(id);
            data.writeString(arena.mHolder == null ? string.Empty : arena.mHolder.mName);
            data.write((short)(arena.mHolder == null ? 0 : arena.mHolder.mLevel));
            data.write((byte)arena.mFlame);
        }
        resp.set("RRENA_MAX_LEVEL", ARENA_LEVELS);
        resp.set("SELECT_LEVEL", level);
        resp.set("FINISH", last >= ARENA_COUNT);
        resp.set("COUNT", Math.Max(0, last - first + 1));
        resp.set("DATA", data);
    }

    // SEARCH: an arena of the role's level to fight for, one whose holder waits (not the role), else one its guard holds; found,
    // the role is told (GC_NotifyArenaSearchResult) and the fight begins after SEARCH_WAIT; else why not
    // (CS_NotifyNeedContinueSearchArena's RESUTL)
    void EnterArena(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || !(bool)request["SEARCH"] || role.mArena != null || !mArenaRoleList.Contains(role))
        {
            return;
        }
        int result = SEARCH_AGAIN;
        ServerArena found = null;
        if (!mbStarted)
        {
            result = SEARCH_NO_START;
        }
        else if (mSucceedList.Contains(role))
        {
            result = SEARCH_ALREADY_SUCCEED;
        }
        else
        {
            int level = ArenaLevel(role);
            found = mArenaList.Find(a => a.mLevel == level && a.mAttacker == null && a.mHolder != null && a.mHolder.mScene == null
                && a.mFlame < FLAMES && mServer.mRoleServer.IsPlaying(a.mHolder));
            found = found ?? mArenaList.Find(a => a.mLevel == level && a.mAttacker == null && a.mHolder == null);
        }
        if (found == null)
        {
            tEvent search = mServer.mEventCenter.StartDefaultEvent("CS_NotifyNeedContinueSearchArena");
            search.set("RESUTL", result);
            client.mAfterAnswerList.Add(search);
            return;
        }
        found.mAttacker = role;
        role.mArena = found;
        client.mAfterAnswerList.Add(mServer.mEventCenter.StartDefaultEvent("GC_NotifyArenaSearchResult"));
        DoLater(SEARCH_WAIT, () => StartFight(found));
    }

    // the attacker's client loads the arena's fight, where the holder's client comes too (SC_NotifyArenaReadyStart), or its guard
    // stands; the fight waits for both to be ready
    void StartFight(ServerArena arena)
    {
        ServerRole attacker = arena.mAttacker;
        if (!mServer.mRoleServer.IsPlaying(attacker))
        {
            arena.mAttacker = null;
            attacker.mArena = null;
            return;
        }
        Teleport(attacker, FIGHT_SCENE_INDEX, arena.mID);
        ServerScene scene = mServer.mBattleServer.StartScene(attacker, FIGHT_SCENE_INDEX, new List<int[]>(), Settle);
        scene.mBegin = BeginFight;
        scene.mDead = Dead;
        scene.mPlayer.mX = ATTACKER_X;
        arena.mScene = scene;
        LOG.log("Arena > " + attacker.mName + " fights for " + arena.mLevel + "-" + arena.mID);
    }

    ServerArena SceneArena(ServerScene scene)
    {
        return mArenaList.Find(a => a.mScene == scene);
    }

    // the clients get each other's roles (or the attacker the guard); the fight's clock waits for them
    void BeginFight(ServerScene scene)
    {
        ServerArena arena = SceneArena(scene);
        ServerRole holder = arena.mHolder;
        scene.mTime = -float.MaxValue;
        NiceTable attackerTable = new NiceTable();
        attackerTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        if (holder == null)
        {
            ServerObject guard = mServer.mBattleServer.NewMonster(scene, GUARD_CONFIG, HOLDER_X);
            DataRecord record = attackerTable.CreateRecord(guard.mID);
            record.set("NAME", (string)guard.mConfig["NAME"]);
            record.set("TYPE", (int)guard.mType);
            record.set("CONFIG", GUARD_CONFIG);
            record.set("MOVE_SPEED", guard.mMoveSpeed);
            record.set("MAX_HP", guard.mMaxHp);
            record.set("HP", guard.mHp);
            record.set("LEVEL", 1);
            record.set("X", guard.mX);
            record.set("DIR", -1f);
            record.set("W", (int)guard.mRandom.W);
            record.set("Z", (int)guard.mRandom.Z);
            record.set("DATA", mServer.mBattleServer.AttrData(guard.mAttr, guard.mHp));
            record.set("CAMP", BattleServer.MONSTER_CAMP);
            mServer.mBattleServer.CreateActive(scene, scene.mRole, attackerTable, true);
            mServer.mPVPServer.EnterArea(scene.mRole);
            return;
        }
        holder.mScene = scene;
        scene.mRoleList.Add(holder);
        ServerObject holderObject = mServer.mPVPServer.RoleObject(scene, holder, holder.mObjectID, OBJECT_TYPE.eROLE, HOLDER_X);
        tEvent ready = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaReadyStart");
        ready.set("SCENE_ID", FIGHT_SCENE_INDEX);
        ready.set("X", HOLDER_X);
        ready.set("Y", 0f);
        ready.set("ARENA_ID", arena.mID);
        mServer.mRoleServer.Send(holder, ready);
        NiceTable holderTable = new NiceTable();
        holderTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        mServer.mPVPServer.RoleRecord(holderTable, scene.mRole, scene.mPlayer, 1f);
        holderTable.GetRecord(scene.mPlayer.mID).set("TYPE", (int)OBJECT_TYPE.eROLE);
        mServer.mBattleServer.CreateActive(scene, holder, holderTable, false);
        mServer.mPVPServer.EnterArea(holder);
        mServer.mPVPServer.RoleRecord(attackerTable, holder, holderObject, -1f);
        mServer.mBattleServer.CreateActive(scene, scene.mRole, attackerTable, true);
        mServer.mPVPServer.EnterArea(scene.mRole);
    }

    // a client of the fight is ready (its role walked in): once all are, the fight starts (SC_NotifyArenaStart: its seconds)
    void ReadyOk(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerScene scene = role == null ? null : role.mScene;
        ServerArena arena = scene == null ? null : SceneArena(scene);
        if (arena == null || scene.mTime > -float.MaxValue)
        {
            return;
        }
        role.mbArenaReady = true;
        if (scene.mRoleList.Exists(r => !r.mbArenaReady))
        {
            return;
        }
        scene.mTime = 0f;
        foreach (ServerRole other in scene.mRoleList)
        {
            other.mbArenaReady = false;
            tEvent start = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaStart");
            start.set("TIME", (int)scene.mConfig["TIME_LIMIT"]);
            mServer.mRoleServer.Send(other, start);
        }
    }

    void Dead(ServerScene scene, ServerObject dead)
    {
        mServer.mBattleServer.Settle(scene, dead != scene.mPlayer, false);
    }

    // the fight's end, as the attacker did (its time over: the holder keeps the arena): each is told (SC_NotifyArenaResult) and
    // rewarded; the winner holds the arena, the loser goes back to the arena town
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerArena arena = SceneArena(scene);
        ServerRole attacker = scene.mRole;
        ServerRole holder = arena.mHolder;
        arena.mScene = null;
        arena.mAttacker = null;
        Result(attacker, bWin ? ARENA_BATTLE_RESULT.eARENA_ATTACK_SUCCEED : ARENA_BATTLE_RESULT.eARENA_ATTACK_FAIL, bTimeOver,
            bWin ? ATTACK_GOLD : LOST_GOLD, arena.mFlame);
        if (holder != null)
        {
            Result(holder, bWin ? ARENA_BATTLE_RESULT.eARENA_RESULT_FAIL : ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED, bTimeOver,
                bWin ? LOST_GOLD : DEFENSE_GOLD, arena.mFlame);
        }
        ServerRole winner = bWin ? attacker : holder;
        ServerRole loser = bWin ? holder : attacker;
        if (bWin)
        {
            string loserName = holder == null ? (string)DataCenter.mMonsterConfigTable.GetData(GUARD_CONFIG, "NAME") : holder.mName;
            LeaveArena(arena);
            arena.mHolder = attacker;
            Report(arena, attacker.mName, loserName);
        }
        else
        {
            attacker.mArena = null;
        }
        arena.mWaitTime = 0f;
        DoLater(RESULT_WAIT, () =>
        {
            foreach (ServerRole role in scene.mRoleList)
            {
                mServer.mBattleServer.EndScene(role);
            }
            if (loser != null && mArenaRoleList.Contains(loser))
            {
                ToArenaTown(loser);
            }
            if (winner != null && arena.mHolder == winner)
            {
                tEvent wait = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaStartWaitDefense");
                wait.set("SCENE_ID", DEFENSE_SCENE_INDEX);
                wait.set("X", 0f);
                wait.set("Y", 0f);
                wait.set("FLAME_COUNT", arena.mFlame);
                mServer.mRoleServer.Send(winner, wait);
            }
        });
        LOG.log("Arena > " + attacker.mName + (bWin ? " took " : " lost ") + arena.mLevel + "-" + arena.mID);
    }

    // RESULT, TIME_OVER, the reward (REWARD_TYPE, REWARD_ID, REWARD_NUM: gold), FLAME_COUNT; a defended arena's reward comes as the
    // flames' do too (RESOURCE_TYPE_1 ..)
    void Result(ServerRole role, ARENA_BATTLE_RESULT result, bool bTimeOver, int gold, int flame)
    {
        mServer.mMailServer.AddResource(role, new ResourceReward(0, (int)RESOURCE_TYPE.RESOURCE_GOLD, gold));
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaResult");
        evt.set("RESULT", (int)result);
        evt.set("TIME_OVER", bTimeOver);
        evt.set("REWARD_TYPE", (int)RESOURCE_TYPE.RESOURCE_GOLD);
        evt.set("REWARD_ID", 0);
        evt.set("REWARD_NUM", gold);
        evt.set("FLAME_COUNT", flame);
        if (result == ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED)
        {
            evt.set("RESOURCE_TYPE_1", (int)RESOURCE_TYPE.RESOURCE_GOLD);
            evt.set("RESOURCE_ID_1", 0);
            evt.set("RESOURCE_NUM_1", gold);
        }
        mServer.mRoleServer.Send(role, evt);
    }

    // the arena's report to all in the arena (SC_NotifyNotice, IS_ARENA)
    void Report(ServerArena arena, string winnerName, string loserName)
    {
        NiceData data = new NiceData();
        data.set("ARENA_ID", arena.mID);
        data.set("PLAYER_NAME", winnerName);
        data.set("OTHER_NAME", loserName);
        foreach (ServerRole role in mArenaRoleList)
        {
            tEvent notice = mServer.mEventCenter.StartDefaultEvent("SC_NotifyNotice");
            notice.set("INDEX", REPORT_NOTICE);
            notice.set("IS_ARENA", true);
            notice.set("DATA", data);
            mServer.mRoleServer.Send(role, notice);
        }
    }

    // the holder gives up its arena, for the arena town
    void GiveUpDefense(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mArena != null && role.mArena.mHolder == role && role.mArena.mScene == null)
        {
            LeaveArena(role.mArena);
            ToArenaTown(role);
        }
    }

    // a holder waiting lights a flame each FLAME_SECONDS and is rewarded for it (FLAME_GOLD times the flames); the fifth wins
    // the arena, and the holder goes back to the arena town
    void LightFlame(ServerArena arena)
    {
        ServerRole holder = arena.mHolder;
        ++arena.mFlame;
        arena.mWaitTime = 0f;
        int gold = FLAME_GOLD * arena.mFlame;
        mServer.mMailServer.AddResource(holder, new ResourceReward(0, (int)RESOURCE_TYPE.RESOURCE_GOLD, gold));
        tEvent reward = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaFlameReward");
        reward.set("RESOURCE_TYPE_1", (int)RESOURCE_TYPE.RESOURCE_GOLD);
        reward.set("RESOURCE_ID_1", 0);
        reward.set("RESOURCE_NUM_1", gold);
        mServer.mRoleServer.Send(holder, reward);
        if (arena.mFlame < FLAMES)
        {
            tEvent restart = mServer.mEventCenter.StartDefaultEvent("SC_NotifyArenaRestartWaitDefense");
            restart.set("FLAME_COUNT", arena.mFlame);
            mServer.mRoleServer.Send(holder, restart);
            return;
        }
        mSucceedList.Add(holder);
        holder.mArena = null;
        tEvent finish = mServer.mEventCenter.StartDefaultEvent("SC_NotityArenaFinish");
        finish.set("RESULT", (int)ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED);
        finish.set("ARENA_LEVEL", arena.mLevel);
        finish.set("ARENA_ID", arena.mID);
        mServer.mRoleServer.Send(holder, finish);
        DoLater(FINISH_WAIT, () =>
        {
            if (mArenaRoleList.Contains(holder) && holder.mArena == null)
            {
                ToArenaTown(holder);
            }
        });
        LOG.log("Arena > " + holder.mName + " won " + arena.mLevel + "-" + arena.mID);
    }

    // the activity's clock, the waits of the holders, what is to be done later
    void Process(float secondTime)
    {
        bool bStarted = MinutesOpen() < mOpenMinutes;
        if (bStarted != mbStarted)
        {
            mbStarted = bStarted;
            StartOrFinish();
        }
        foreach (ServerArena arena in mArenaList)
        {
            if (mbStarted && arena.mHolder != null && arena.mScene == null && arena.mAttacker == null && arena.mFlame < FLAMES
                && arena.mHolder.mArena == arena && (arena.mWaitTime += secondTime) >= FLAME_SECONDS)
            {
                LightFlame(arena);
            }
        }
        foreach (Later later in mLaterList.ToArray())
        {
            later.mTime -= secondTime;
            if (later.mTime <= 0f)
            {
                mLaterList.Remove(later);
                later.mAction();
            }
        }
    }

    // the activity starts (those in the arena town are told, SC_NotifyStartArenaActivity) or is over (those in the arena are
    // told, SC_NotifyArenaActivityFinish; the arenas are left and the holders go back to the arena town)
    void StartOrFinish()
    {
        LOG.log("Arena > the activity " + (mbStarted ? "starts" : "is over"));
        foreach (ServerRole role in mArenaRoleList)
        {
            mServer.mRoleServer.Send(role, mServer.mEventCenter.StartDefaultEvent(mbStarted ? "SC_NotifyStartArenaActivity" : "SC_NotifyArenaActivityFinish"));
        }
        if (mbStarted)
        {
            mSucceedList.Clear();
            return;
        }
        foreach (ServerArena arena in mArenaList)
        {
            ServerRole holder = arena.mHolder;
            if (holder != null && arena.mScene == null && holder.mArena == arena)
            {
                LeaveArena(arena);
                ToArenaTown(holder);
            }
        }
    }
}
