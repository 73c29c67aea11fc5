// Stands in for the game server's world battle (WORLD_BATTLE: WorldBattleWindow), a timed activity in the hours of its
// ActivityConfig row by the server's clock (its start and end told to the roles playing, WG_NotifyWorldStart and
// WG_NotifyWorldStop): the role's season (CS_RequestEnterWorldBattle: its stars, the best, the fights of the day, the
// servers of its world, when it opens next); the search for an opponent (CS_RequestSearchWorldPlayer, refused out of its
// hours; CS_NotifyStopSearchWorldBattleTarget ends it): after SEARCH_WAIT seconds the role of the world battle nearest in stars
// is found, whose copy the server's AI plays in the fight (WorldBattleScene, as the PVP ladder's opponent; this server is its
// world's, so the client stays on it); the fight's end (SC_NotifyWorldBattleResult: a win's stars and gold, the day's first
// WORLD_BATTLE_TIMES_REWARD_COUNT fights' doubled) and the way back to the town (CS_RequestReturnMainTown). In the fight each side
// has FOOD food (WorldBattleItemWindow, opened by SC_OpenUseItemWindow): the role eats (CS_RequestUseItem), the opponent's AI
// eats below half its life (SC_NotifyPlayerUseItem); the role's rage fills with the life it loses (SC_NotifyNuQiVaule) and, full,
// is used (CS_RequestUseNuQi) to double its next RAGE_HITS hits.
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public WorldBattleServer mWorldBattleServer = null;

    partial void RegisterWorldBattleServer()
    {
        mWorldBattleServer = new WorldBattleServer(this);
    }
}

public partial class ServerRole
{
    // the world battle's season: its stars, the most it had, its fights and wins, and its fights of the day
    public int mWorldBattleStar;
    public int mWorldBattleMaxStar;
    public int mWorldBattleFights;
    public int mWorldBattleWins;
    public int mWorldBattleTodayFights;
    // in its fight: the food it and its opponent have left, its rage (0 to 100) and the hits its used rage still doubles
    public int mWorldBattleFood;
    public int mWorldBattleOpponentFood;
    public int mWorldBattleRage;
    public int mWorldBattleRageHits;
}

public class WorldBattleServer
{
    // the world of this server and its servers (WorldServerListWindow), this server's number and name
    public const string WORLD_NAME = "天下第一";
    public const int SERVER_ID = 1;
    public const string SERVER_NAME = "本服";
    // the fight's scene (SceneConfig), the seconds a search takes, the stars and gold of a win and of a lost fight
    public const int SCENE_INDEX = 18301;
    public const float SEARCH_WAIT = 3f;
    public const int WIN_STAR = 1;
    public const int WIN_GOLD = 2000;
    public const int LOST_GOLD = 500;
    // the food of each side in a fight and the part of the life one gives, the part of its life the role loses to fill its rage,
    // the hits a used rage doubles
    public const int FOOD = 3;
    public const int FOOD_LIFE_PERCENT = 30;
    public const int RAGE_LIFE_PERCENT = 50;
    public const int RAGE_HITS = 3;

    GameServer mServer;
    // whether the battle is on, and the roles searching an opponent
    public bool mbStarted;
    List<ServerRole> mSearchList = new List<ServerRole>();
    float mSearchWait;
    // the roles that entered the world battle (its opponents), and the opponent of each fight
    List<ServerRole> mRoleList = new List<ServerRole>();
    Dictionary<ServerScene, ServerRole> mOpponentMap = new Dictionary<ServerScene, ServerRole>();

    public WorldBattleServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestEnterWorldBattle", EnterWorldBattle);
        server.Register("CS_RequestSearchWorldPlayer", SearchWorldPlayer);
        server.RegisterEvent("CS_NotifyStopSearchWorldBattleTarget", StopSearch);
        server.RegisterEvent("CS_RequestReturnMainTown", ReturnMainTown);
        server.Register("CS_RequestUseItem", UseItem);
        server.Register("CS_RequestUseNuQi", UseNuQi);
        server.mProcessFunction += Process;
    }

    // the activity's row (TYPE WORLD_BATTLE) and its hours today
    DataRecord Config()
    {
        foreach (DataRecord config in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            if ((int)config["TYPE"] == (int)ACTIVITY_TYPE.WORLD_BATTLE)
            {
                return config;
            }
        }
        return null;
    }

    void Hours(DataRecord config, out DateTime begin, out DateTime end)
    {
        DateTime today = mServer.Now().Date;
        begin = today.AddMinutes((int)config["BEGIN_HOUR"] * 60 + (int)config["BEGIN_MINUTE"]);
        end = today.AddMinutes((int)config["END_HOUR"] * 60 + (int)config["END_MINUTE"]);
    }

    bool IsStarted()
    {
        DataRecord config = Config();
        if (config == null)
        {
            return false;
        }
        DateTime begin, end;
        Hours(config, out begin, out end);
        DateTime now = mServer.Now();
        return now >= begin && now < end;
    }

    // the battle starts or ends: the roles playing are told; the searches find their opponents
    void Process(float secondTime)
    {
        if (mSearchList.Count > 0 && (mSearchWait -= secondTime) <= 0f)
        {
            mSearchWait = SEARCH_WAIT;
            foreach (ServerRole role in mSearchList.ToArray())
            {
                Match(role);
            }
        }
        if (mServer.mRoleServer.GetPlayingRoleList().Count == 0)
        {
            return;
        }
        bool bStarted = IsStarted();
        if (bStarted == mbStarted)
        {
            return;
        }
        mbStarted = bStarted;
        if (!bStarted)
        {
            mSearchList.Clear();
        }
        foreach (ServerRole role in mServer.mRoleServer.GetPlayingRoleList())
        {
            mServer.mRoleServer.Send(role, mServer.mEventCenter.StartDefaultEvent(bStarted ? "WG_NotifyWorldStart" : "WG_NotifyWorldStop"));
        }
    }

    // FAIL and ERROR (below WORLD_BATTLE_LEVEL_LIMIT), SERVER_LIST (the count, then each server's name), WORLD_NAME, IS_START,
    // LAST_TIME (the seconds to its end, or to its start), NEXT_START_TIME, SERVER_ID, SERVER_NAME, BATTLE_STAR, MAX_STAR,
    // RANKING and MAX_RANKING (the places among the roles by stars), WIN_RATE, LAST_REFRESH_LAST_SECONDS (the season's seconds
    // left: to the week's end) and BATTLE_COUNT (the day's fights)
    void EnterWorldBattle(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = Config();
        int levelLimit = (int)DataCenter.mGlobalConfig.GetData("WORLD_BATTLE_LEVEL_LIMIT", "VALUE");
        if (role == null || config == null || role.mLevel < levelLimit)
        {
            resp.set("FAIL", true);
            resp.set("ERROR", string.Format(GameCommon.Translate("你等级不够跨服战要求{0}级"), levelLimit));
            return;
        }
        DateTime begin, end;
        Hours(config, out begin, out end);
        DateTime now = mServer.Now();
        bool bStarted = now >= begin && now < end;
        if (now >= end)
        {
            begin = begin.AddDays(1);
        }
        if (!mRoleList.Contains(role))
        {
            mRoleList.Add(role);
        }
        DataBuffer serverList = new DataBuffer(64);
        serverList.write(1);
        serverList.writeString(SERVER_NAME);
        List<ServerRole> ranking = Ranking();
        DateTime seasonEnd = now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7);
        resp.set("FAIL", false);
        resp.set("SERVER_LIST", serverList);
        resp.set("WORLD_NAME", WORLD_NAME);
        resp.set("IS_START", bStarted);
        resp.set("LAST_TIME", (int)((bStarted ? end : begin) - now).TotalSeconds);
        resp.set("NEXT_START_TIME", begin.ToString("HH:mm"));
        resp.set("SERVER_ID", SERVER_ID);
        resp.set("SERVER_NAME", SERVER_NAME);
        resp.set("BATTLE_STAR", role.mWorldBattleStar);
        resp.set("MAX_STAR", role.mWorldBattleMaxStar);
        resp.set("RANKING", (ranking.IndexOf(role) + 1).ToString());
        resp.set("MAX_RANKING", (ranking.IndexOf(role) + 1).ToString());
        resp.set("WIN_RATE", role.mWorldBattleFights == 0 ? "0%" : (role.mWorldBattleWins * 100 / role.mWorldBattleFights) + "%");
        resp.set("LAST_REFRESH_LAST_SECONDS", (int)(seasonEnd - now).TotalSeconds);
        resp.set("BATTLE_COUNT", role.mWorldBattleTodayFights);
    }

    // the roles of the world battle, the most stars first
    public List<ServerRole> Ranking()
    {
        List<ServerRole> ranking = new List<ServerRole>(mRoleList);
        ranking.Sort((a, b) => a.mWorldBattleStar != b.mWorldBattleStar ? b.mWorldBattleStar.CompareTo(a.mWorldBattleStar) : a.mDBID.CompareTo(b.mDBID));
        return ranking;
    }

    // RESULT false and ERROR out of the battle's hours; else the role waits for an opponent
    void SearchWorldPlayer(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || !mbStarted)
        {
            resp.set("RESULT", false);
            resp.set("ERROR", GameCommon.Translate("天下第一尚未开启"));
            return;
        }
        resp.set("RESULT", true);
        if (!mSearchList.Contains(role))
        {
            mSearchList.Add(role);
            mSearchWait = SEARCH_WAIT;
        }
    }

    void StopSearch(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            mSearchList.Remove(role);
        }
    }

    // the role of the world battle nearest in stars to the searching one, not fighting: the fight begins
    void Match(ServerRole role)
    {
        ServerRole other = null;
        foreach (ServerRole candidate in mRoleList)
        {
            if (candidate != role && candidate.mScene == null && (other == null
                || Math.Abs(candidate.mWorldBattleStar - role.mWorldBattleStar) < Math.Abs(other.mWorldBattleStar - role.mWorldBattleStar)))
            {
                other = candidate;
            }
        }
        GameClientNet client = mServer.mRoleServer.GetClient(role);
        if (other == null || client == null || role.mScene != null)
        {
            return;
        }
        mSearchList.Remove(role);
        mServer.mTownSceneServer.LeaveTown(role);
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", SCENE_INDEX);
        teleport.set("SCENE_ID", SCENE_INDEX);
        teleport.set("IS_ATTACKER", true);
        mServer.mRoleServer.Send(role, teleport);
        ServerScene scene = mServer.mBattleServer.StartScene(role, SCENE_INDEX, new List<int[]>(), Settle);
        scene.mBegin = BeginFight;
        scene.mDead = Dead;
        scene.mHit = Hit;
        mOpponentMap[scene] = other;
        LOG.log("World battle > " + role.mName + " fights " + other.mName);
    }

    // the opponent comes, the server's AI playing it once the fight starts (SC_NotifyWorldBattleSceneStart)
    void BeginFight(ServerScene scene)
    {
        ServerRole other = mOpponentMap[scene];
        mServer.mPVPServer.BringOpponent(scene, other);
        mServer.mRoleServer.Send(scene.mRole, mServer.mEventCenter.StartDefaultEvent("SC_NotifyWorldBattleSceneStart"));
        ServerRole role = scene.mRole;
        role.mWorldBattleFood = FOOD;
        role.mWorldBattleOpponentFood = FOOD;
        role.mWorldBattleRage = 0;
        role.mWorldBattleRageHits = 0;
        tEvent open = mServer.mEventCenter.StartDefaultEvent("SC_OpenUseItemWindow");
        open.set("NUM", role.mWorldBattleFood);
        mServer.mRoleServer.Send(role, open);
    }

    // a hit, its life taken: the role's rage fills with the life it loses (full at RAGE_LIFE_PERCENT of its life); a hit of its
    // used rage counts twice, and the opponent's AI eats once its life is below half
    void Hit(ServerScene scene, ServerObject attacker, ServerObject target, int damage)
    {
        ServerRole role = scene.mRole;
        if (target == scene.mPlayer)
        {
            role.mWorldBattleRage = Math.Min(100, role.mWorldBattleRage + damage * 100 * 100 / (target.mMaxHp * RAGE_LIFE_PERCENT));
            tEvent rage = mServer.mEventCenter.StartDefaultEvent("SC_NotifyNuQiVaule");
            rage.set("RATE", role.mWorldBattleRage);
            mServer.mRoleServer.Send(role, rage);
            return;
        }
        if (role.mWorldBattleRageHits > 0)
        {
            --role.mWorldBattleRageHits;
            target.mHp = Math.Max(0, target.mHp - damage);
        }
        if (!target.IsDead() && target.mHp < target.mMaxHp / 2 && role.mWorldBattleOpponentFood > 0)
        {
            --role.mWorldBattleOpponentFood;
            tEvent eat = mServer.mEventCenter.StartDefaultEvent("SC_NotifyPlayerUseItem");
            eat.set("ADD_HP", Eat(target).ToString());
            eat.set("ID", target.mID);
            eat.set("NOW_HP", target.mHp);
            mServer.mRoleServer.Send(role, eat);
        }
    }

    // one of the fight's side eats: the life it gets back
    static int Eat(ServerObject obj)
    {
        int add = Math.Min(obj.mMaxHp * FOOD_LIFE_PERCENT / 100, obj.mMaxHp - obj.mHp);
        obj.mHp += add;
        return add;
    }

    // the role eats in its fight, while it lives, has lost life and has food: NOW_NUM (the food left), NOW_HP and ADD_HP_INFO (the life it got
    // back, none when it could not eat)
    void UseItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerScene scene = role == null ? null : role.mScene;
        if (scene == null)
        {
            return;
        }
        int add = 0;
        if (mOpponentMap.ContainsKey(scene) && !scene.mPlayer.IsDead() && scene.mPlayer.mHp < scene.mPlayer.mMaxHp && role.mWorldBattleFood > 0)
        {
            --role.mWorldBattleFood;
            add = Eat(scene.mPlayer);
        }
        resp.set("NOW_NUM", role.mWorldBattleFood);
        resp.set("NOW_HP", scene.mPlayer.mHp);
        resp.set("ADD_HP_INFO", add > 0 ? string.Format(GameCommon.Translate("吃下食物恢复了{0}点生命"), add) : string.Empty);
    }

    // the role's full rage is used in its fight (RESULT): its next RAGE_HITS hits count twice
    void UseNuQi(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        bool bFull = role != null && role.mScene != null && mOpponentMap.ContainsKey(role.mScene) && role.mWorldBattleRage >= 100;
        resp.set("RESULT", bFull);
        if (bFull)
        {
            role.mWorldBattleRage = 0;
            role.mWorldBattleRageHits = RAGE_HITS;
        }
    }

    void Dead(ServerScene scene, ServerObject dead)
    {
        mServer.mBattleServer.Settle(scene, dead != scene.mPlayer, false);
    }

    // WIN, NOW_STAR, the gold (RESOURCE_TYPE_1, RESOURCE_ID_1, RESOURCE_NUM_1) and IS_REWARD_TIMES (the day's first fights count
    // twice); a win adds WIN_STAR stars, a lost fight takes them
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        ServerRole other = mOpponentMap[scene];
        mOpponentMap.Remove(scene);
        bool bRewardTimes = role.mWorldBattleTodayFights < (int)DataCenter.mGlobalConfig.GetData("WORLD_BATTLE_TIMES_REWARD_COUNT", "VALUE");
        int gold = (bWin ? WIN_GOLD : LOST_GOLD) * (bRewardTimes ? 2 : 1);
        ++role.mWorldBattleTodayFights;
        ++role.mWorldBattleFights;
        if (bWin)
        {
            ++role.mWorldBattleWins;
        }
        role.mWorldBattleStar = Math.Max(0, role.mWorldBattleStar + (bWin ? WIN_STAR : -WIN_STAR));
        role.mWorldBattleMaxStar = Math.Max(role.mWorldBattleMaxStar, role.mWorldBattleStar);
        mServer.mMailServer.AddResource(role, new ResourceReward(0, (int)RESOURCE_TYPE.RESOURCE_GOLD, gold));
        tEvent result = mServer.mEventCenter.StartDefaultEvent("SC_NotifyWorldBattleResult");
        result.set("WIN", bWin);
        result.set("NOW_STAR", role.mWorldBattleStar);
        result.set("RESOURCE_TYPE_1", (int)RESOURCE_TYPE.RESOURCE_GOLD);
        result.set("RESOURCE_ID_1", 0);
        result.set("RESOURCE_NUM_1", gold);
        result.set("IS_REWARD_TIMES", bRewardTimes);
        mServer.mRoleServer.Send(role, result);
        LOG.log("World battle > " + role.mName + (bWin ? " won over " : " lost to ") + other.mName);
    }

    // the role's fight is over: back to the main town
    void ReturnMainTown(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mScene != null && role.mScene.mbOver && role.mScene.mSceneIndex == SCENE_INDEX)
        {
            mServer.mPVPServer.ReturnToTown(client, role);
        }
    }
}
