// Stands in for the game server's guild battle: a guild's leader or elder signs it up for the next battle with the guild's
// funds (CD_RequestSignUpGuildBattle: GUILD_BATTLE_SIGNUP_COST) and sets its members to defend its towers
// (CD_ChangeGuildDefenceArrangement: GuildBattleTowers' DEFENCE_COUNT each); the battle starts and stops on the server's clock
// (GlobalConfig's GUILD_BATTLE_START_TIME_i, "weekday-hour-minute", for GUILD_BATTLE_TIME minutes; GameServer.txt's CLOCK sets
// the clock near it; SC_NotifyStartGuildBattleActivity, SC_NotifyGuildBattleActivityStop to the members), the signed guilds two
// by two; a member attacks a defender of the enemy's
// towers, played by the server's AI, or the monsters of an empty place (its NO_PVE_SCENE), or a monster of the battle field
// (GuildBattleMonster), GUILD_BATTLE_ATTACK_COUNT times (CS_ReqeustGuildBattleAttack, CS_ReqeustGuildBattleAttackMonster, more
// bought with diamonds: CS_ReqeustBuyGuildButtleAttackCount); a won fight gives its points to the guild's score
// (SC_NotifyGuildPVPResult); both guilds' members see each place's and monster's state (DC_NotifyGuildBattleState); the
// battle's state (CD_RequestGuildDefenceArrangementInfo), scores (CD_RequestGuildBattleInfo) and records of the battles
// (CD_RequestGuildBattleRecord)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public GuildBattleServer mGuildBattleServer = null;

    partial void RegisterGuildBattleServer()
    {
        mGuildBattleServer = new GuildBattleServer(this);
    }
}

// what a guild keeps of the guild battle
public partial class ServerGuild
{
    // signed up for the next battle; its defenders ("tower_slot" -> the member); in a battle its enemy, its score, each place's
    // state ("tower_slot" -> eGuildBattleGarrisonState) and each monster's by eGuildBattleUIMonsterPos as the guild sees them
    // (0 there, -1 fought, else the unix time it comes back)
    public bool mBattleSignUp;
    public Dictionary<string, ServerRole> mDefenceMap = new Dictionary<string, ServerRole>();
    public ServerGuild mBattleEnemy;
    public int mBattleScore;
    public Dictionary<string, int> mDefenceStateMap = new Dictionary<string, int>();
    public long[] mMonsterStates = new long[(int)eGuildBattleUIMonsterPos.eOtherDown + 1];
}

public partial class ServerRole
{
    // its attacks left in the guild battle; the fight of the battle it is in, the place ("tower_slot") or monster (its
    // eGuildBattleUIMonsterPos) it fights
    public int mBattleAttackCount;
    public ServerScene mBattleScene;
    public string mBattleTarget;
    public int mBattleMonsterPos;
}

public class GuildBattleServer
{
    // the guild battle's scenes (SceneConfig): a defender's fight (eGuildPVPScene), a monster's (eGuildBattleMonsterScene)
    public const int PVP_SCENE_INDEX = 16101;
    public const int MONSTER_SCENE_INDEX = 16102;

    GameServer mServer;
    // the signed guilds in the order they signed; the records of the battles: left, right, result (1 the left won, 2 the right,
    // 0 even)
    List<ServerGuild> mSignUpList = new List<ServerGuild>();
    List<object[]> mRecordList = new List<object[]>();
    // the battle's starts (GUILD_BATTLE_START_TIME_i: the day of the week, 1 Monday .. 7 Sunday, and the time), read when first
    // needed; whether it is on, and since when
    public List<KeyValuePair<int, TimeSpan>> mStartList;
    public bool mbFighting;
    DateTime mStartTime;
    bool mbWasOn;

    public GuildBattleServer(GameServer server)
    {
        mServer = server;
        server.Register("CD_RequestGuildDefenceArrangementInfo", BattleInfo);
        server.Register("CD_RequestSignUpGuildBattle", SignUp);
        server.Register("CD_ChangeGuildDefenceArrangement", ChangeArrangement);
        server.Register("CS_ReqeustGuildBattleAttack", Attack);
        server.Register("CS_ReqeustGuildBattleAttackMonster", AttackMonster);
        server.Register("CS_ReqeustBuyGuildButtleAttackCount", BuyAttackCount);
        server.Register("CD_RequestGuildBattleInfo", Score);
        server.Register("CD_RequestGuildBattleRecord", Record);
        server.mProcessFunction += Process;
        server.mClientClosedFunction += ClientClosed;
    }

    long Now()
    {
        return UnixTime(mServer.Now());
    }

    static long UnixTime(DateTime time)
    {
        return new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeSeconds();
    }

    static int GlobalInt(string key)
    {
        return (int)DataCenter.mGlobalConfig.GetData(key, "VALUE");
    }

    static string ErrorText(ERROR_CODE error)
    {
        return (string)DataCenter.mStringList.GetData((int)error, "DESCRIBE");
    }

    // every place of the towers: "tower_slot"
    static List<string> Places()
    {
        List<string> placeList = new List<string>();
        foreach (DataRecord tower in DataCenter.mGuildBattleTowersConfig.GetAllRecord().Values)
        {
            for (int slot = 0; slot < (int)tower["DEFENCE_COUNT"]; ++slot)
            {
                placeList.Add(tower.getIndex() + "_" + slot);
            }
        }
        return placeList;
    }

    // the starts of the battle from yesterday on, a week's
    List<DateTime> Starts()
    {
        if (mStartList == null)
        {
            mStartList = new List<KeyValuePair<int, TimeSpan>>();
            for (int i = 1; i <= 7; ++i)
            {
                int[] start;
                GameCommon.SplitToInt((string)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_START_TIME_" + i, "VALUE"), '-', out start);
                if (start != null && start.Length == 3)
                {
                    mStartList.Add(new KeyValuePair<int, TimeSpan>(start[0], new TimeSpan(start[1], start[2], 0)));
                }
            }
        }
        List<DateTime> startList = new List<DateTime>();
        DateTime today = mServer.Now().Date;
        for (int day = -1; day <= 7; ++day)
        {
            DateTime date = today.AddDays(day);
            int weekDay = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
            foreach (KeyValuePair<int, TimeSpan> start in mStartList)
            {
                if (start.Key == weekDay)
                {
                    startList.Add(date + start.Value);
                }
            }
        }
        return startList;
    }

    // the seconds to the next start (none: a week), and left of the battle on
    long WaitSeconds()
    {
        DateTime now = mServer.Now();
        DateTime next = now.AddDays(7);
        foreach (DateTime start in Starts())
        {
            if (start > now && start < next)
            {
                next = start;
            }
        }
        return UnixTime(next) - Now();
    }

    long LeftSeconds()
    {
        return Math.Max(0L, UnixTime(mStartTime.AddMinutes(GlobalInt("GUILD_BATTLE_TIME"))) - Now());
    }

    // the battle starts when the server's clock comes to a start and stops its minutes later (seen while roles play)
    void Process(float secondTime)
    {
        if (mServer.mRoleServer.GetPlayingRoleList().Count == 0)
        {
            return;
        }
        DateTime now = mServer.Now();
        bool bOn = Starts().Exists(start => start <= now && now < start.AddMinutes(GlobalInt("GUILD_BATTLE_TIME")));
        if (bOn != mbWasOn)
        {
            mbWasOn = bOn;
            if (bOn)
            {
                StartBattle();
            }
            else
            {
                StopBattle();
            }
        }
    }

    // sends each playing member of the guild the event that fill fills
    void SendToMembers(ServerGuild guild, string eventName, Action<tEvent, ServerRole> fill)
    {
        foreach (ServerGuildMember member in guild.mMemberList)
        {
            if (mServer.mRoleServer.IsPlaying(member.mRole))
            {
                tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
                fill(evt, member.mRole);
                mServer.mRoleServer.Send(member.mRole, evt);
            }
        }
    }

    // the battle starts: the signed guilds fight two by two (one left over has no battle), each member with its attacks, each
    // place and monster there
    public void StartBattle()
    {
        mbFighting = true;
        mStartTime = mServer.Now();
        for (int i = 0; i + 1 < mSignUpList.Count; i += 2)
        {
            mSignUpList[i].mBattleEnemy = mSignUpList[i + 1];
            mSignUpList[i + 1].mBattleEnemy = mSignUpList[i];
        }
        foreach (ServerGuild guild in mSignUpList)
        {
            guild.mBattleSignUp = false;
            if (guild.mBattleEnemy == null)
            {
                continue;
            }
            guild.mBattleScore = 0;
            guild.mDefenceStateMap.Clear();
            foreach (string place in Places())
            {
                guild.mDefenceStateMap[place] = (int)eGuildBattleGarrisonState.eCommon;
            }
            Array.Clear(guild.mMonsterStates, 0, guild.mMonsterStates.Length);
            foreach (ServerGuildMember member in guild.mMemberList)
            {
                member.mRole.mBattleAttackCount = GlobalInt("GUILD_BATTLE_ATTACK_COUNT");
            }
            SendToMembers(guild, "SC_NotifyStartGuildBattleActivity", (evt, role) => { });
        }
        mSignUpList.Clear();
        LOG.log("Guild battle started");
    }

    // the battle stops: each pair's record by their scores; their members are told
    public void StopBattle()
    {
        mbFighting = false;
        foreach (ServerGuild guild in mServer.mGuildServer.mGuildList)
        {
            ServerGuild enemy = guild.mBattleEnemy;
            if (enemy == null)
            {
                continue;
            }
            int result = guild.mBattleScore > enemy.mBattleScore ? 1 : guild.mBattleScore < enemy.mBattleScore ? 2 : 0;
            mRecordList.Add(new object[] { guild, enemy, result });
            guild.mBattleEnemy = null;
            enemy.mBattleEnemy = null;
            SendToMembers(guild, "SC_NotifyGuildBattleActivityStop", (evt, role) => Result(evt, guild, enemy, result));
            SendToMembers(enemy, "SC_NotifyGuildBattleActivityStop", (evt, role) => Result(evt, enemy, guild, result == 0 ? 0 : 3 - result));
        }
        LOG.log("Guild battle stopped");
    }

    // a guild's battle for GuildBattleSettlementWindow: RESULT (1 it won, 2 it lost, 0 even), SELF_* and ENEMY_* ICON, NAME, LEVEL
    static void Result(tEvent evt, ServerGuild guild, ServerGuild enemy, int result)
    {
        evt.set("RESULT", result);
        foreach (ServerGuild side in new ServerGuild[] { guild, enemy })
        {
            string prefix = side == guild ? "SELF_" : "ENEMY_";
            evt.set(prefix + "ICON", side.mIcon);
            evt.set(prefix + "NAME", side.mName);
            evt.set(prefix + "LEVEL", side.mLevel);
        }
    }

    // the guild's defenders as GuildBattleTowerData reads them: "tower_slot" -> the member's DBID, 0 none
    static NiceData Arrangement(ServerGuild guild)
    {
        NiceData info = new NiceData();
        foreach (string place in Places())
        {
            ServerRole defender;
            info.set(place, guild.mDefenceMap.TryGetValue(place, out defender) ? defender.mDBID : 0);
        }
        return info;
    }

    static NiceData States(ServerGuild guild)
    {
        NiceData states = new NiceData();
        foreach (KeyValuePair<string, int> state in guild.mDefenceStateMap)
        {
            states.set(state.Key, state.Value);
        }
        return states;
    }

    // the monsters' states as the guild's client reads them: 0 there, -1 fought, else the seconds until it comes back
    int[] MonsterData(ServerGuild guild)
    {
        int[] data = new int[guild.mMonsterStates.Length];
        long now = Now();
        for (int pos = 0; pos < data.Length; ++pos)
        {
            long state = guild.mMonsterStates[pos];
            data[pos] = state < 0 ? -1 : (int)Math.Max(0L, state - now);
        }
        return data;
    }

    // the enemy's defenders (ENEMY_INFO: a record each "tower_slot": DBID, HEAD, LEVEL, NAME, OCCUPATION, FIGHT_POWER, STATE)
    NiceTable EnemyInfo(ServerGuild enemy)
    {
        NiceTable table = StageServer.NewTable("INDEX:STRING DBID:INT HEAD:INT LEVEL:INT NAME:STRING OCCUPATION:INT FIGHT_POWER:INT STATE:INT");
        foreach (KeyValuePair<string, ServerRole> defender in enemy.mDefenceMap)
        {
            DataRecord record = table.CreateRecord(defender.Key);
            record.set("DBID", defender.Value.mDBID);
            record.set("HEAD", 0);
            record.set("LEVEL", defender.Value.mLevel);
            record.set("NAME", defender.Value.mName);
            record.set("OCCUPATION", defender.Value.mProfession);
            record.set("FIGHT_POWER", mServer.mEquipServer.GetFightPower(defender.Value));
            record.set("STATE", enemy.mDefenceStateMap[defender.Key]);
        }
        return table;
    }

    // the guild's battle for a member: RESULT (ERROR_GUILD_ONT_IN_BATTLE: its guild is neither signed nor fighting), INFO its
    // defenders, TODAY_BATTLE, IS_BATTLE_START, ATTACK_COUNT, LAST_TIME (the battle's seconds left), WAIT_START_TIME (when the
    // next starts); in a battle its places' states (SELF_STATE), its monsters (MONSTER_DATA) and its enemy (ENEMY_INFO,
    // ENEMY_STATE, ENEMY_NAME, ENEMY_LEVEL, ENEMY_ICON)
    void BattleInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = role == null ? null : role.mGuild;
        bool bFighting = guild != null && guild.mBattleEnemy != null;
        bool bJoined = guild != null && (guild.mBattleSignUp || bFighting);
        resp.set("RESULT", (int)(bJoined ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_GUILD_ONT_IN_BATTLE));
        resp.set("TODAY_BATTLE", bJoined);
        resp.set("IS_BATTLE_START", bFighting);
        resp.set("ATTACK_COUNT", role == null ? 0 : role.mBattleAttackCount);
        resp.set("LAST_TIME", LeftSeconds());
        resp.set("WAIT_START_TIME", Now() + WaitSeconds());
        if (!bJoined)
        {
            return;
        }
        resp.set("INFO", Arrangement(guild));
        if (bFighting)
        {
            resp.set("SELF_STATE", States(guild));
            resp.getData().set("MONSTER_DATA", MonsterData(guild));
            resp.set("ENEMY_INFO", EnemyInfo(guild.mBattleEnemy));
            resp.set("ENEMY_STATE", States(guild.mBattleEnemy));
            resp.set("ENEMY_NAME", guild.mBattleEnemy.mName);
            resp.set("ENEMY_LEVEL", guild.mBattleEnemy.mLevel);
            resp.set("ENEMY_ICON", guild.mBattleEnemy.mIcon);
        }
    }

    // why the role's guild may not change its battle (sign up, set defenders): no leader or elder, the battle on or within
    // its limit (GlobalConfig's minutes) of the start; ERROR_NONE: it may
    ERROR_CODE CanPrepare(ServerRole role, string limitKey)
    {
        ServerGuildMember member = role == null || role.mGuild == null ? null : role.mGuild.GetMember(role);
        if (member == null)
        {
            return ERROR_CODE.ERROR_REQUIRE_GUILD_MEMBERSHIP;
        }
        if (member.mPosition == (int)GUILD_POSTION.NORMAL)
        {
            return ERROR_CODE.ERROR_REQUIRE_HIGH_GUILD_AUTHORITY;
        }
        if (mbFighting)
        {
            return ERROR_CODE.ERROR_GUILD_BATTLE_STARTING;
        }
        if (WaitSeconds() <= GlobalInt(limitKey) * 60)
        {
            return ERROR_CODE.ERROR_GUILD_BATTLE_ARRANGEMEMT_OUT_OF_TIME;
        }
        return ERROR_CODE.ERROR_NONE;
    }

    // the leader or an elder signs its guild up for the next battle, for GUILD_BATTLE_SIGNUP_COST of its funds, with
    // GUILD_BATTLE_MIN_MEMBER members at least: RESULT, ERROR (why not), INFO its defenders
    void SignUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ERROR_CODE result = CanPrepare(role, "GUILD_BATTLE_SIGNUP_LIMIT_TIME");
        ServerGuild guild = role == null ? null : role.mGuild;
        if (result == ERROR_CODE.ERROR_NONE && guild.mBattleSignUp)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (result == ERROR_CODE.ERROR_NONE && guild.mMemberList.Count < GlobalInt("GUILD_BATTLE_MIN_MEMBER"))
        {
            result = ERROR_CODE.ERROR_CONDITION_NOTMATCH;
        }
        else if (result == ERROR_CODE.ERROR_NONE && guild.mFunds < GlobalInt("GUILD_BATTLE_SIGNUP_COST"))
        {
            result = ERROR_CODE.ERROR_GUILD_NO_ENOUGH_MONDEY;
        }
        resp.set("RESULT", result == ERROR_CODE.ERROR_NONE);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            resp.set("ERROR", ErrorText(result));
            return;
        }
        guild.mFunds -= GlobalInt("GUILD_BATTLE_SIGNUP_COST");
        guild.mBattleSignUp = true;
        mSignUpList.Add(guild);
        resp.set("INFO", Arrangement(guild));
        LOG.log("Guild battle > " + guild.mName + " signed up");
    }

    // MEMBER_DBID, TOWER_INDEX, SEND_OUT: the leader or an elder of a signed guild sends a member to the first free place of a
    // tower (from any other) or takes it away: RESULT, INFO its defenders
    void ChangeArrangement(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ERROR_CODE result = CanPrepare(role, "GUILD_BATTLE_ARRAY_LIMIT_TIME");
        ServerGuild guild = role == null ? null : role.mGuild;
        ServerGuildMember member = guild == null ? null : guild.mMemberList.Find(m => m.mRole.mDBID == (int)request["MEMBER_DBID"]);
        int tower = (int)request["TOWER_INDEX"];
        string place = null;
        if (result == ERROR_CODE.ERROR_NONE && !guild.mBattleSignUp)
        {
            result = ERROR_CODE.ERROR_GUILD_ONT_IN_BATTLE;
        }
        else if (result == ERROR_CODE.ERROR_NONE && member == null)
        {
            result = ERROR_CODE.ERROR_REQUIRE_SAME_GUILD_MEMBERSHIP;
        }
        else if (result == ERROR_CODE.ERROR_NONE && (bool)request["SEND_OUT"])
        {
            place = Places().Find(p => p.StartsWith(tower + "_") && !guild.mDefenceMap.ContainsKey(p));
            result = place == null ? ERROR_CODE.ERROR_GUILD_BATTLE_DEFENCER_OUT_OF_RANGE : ERROR_CODE.ERROR_NONE;
        }
        else if (result == ERROR_CODE.ERROR_NONE)
        {
            place = Places().Find(p => p.StartsWith(tower + "_") && guild.mDefenceMap.ContainsKey(p) && guild.mDefenceMap[p] == member.mRole);
            result = place == null ? ERROR_CODE.ERROR_GUILD_BATTLE_NOT_IN_DEFENCER : ERROR_CODE.ERROR_NONE;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        foreach (string other in new List<string>(guild.mDefenceMap.Keys))
        {
            if (guild.mDefenceMap[other] == member.mRole)
            {
                guild.mDefenceMap.Remove(other);
            }
        }
        if ((bool)request["SEND_OUT"])
        {
            guild.mDefenceMap[place] = member.mRole;
        }
        resp.set("INFO", Arrangement(guild));
    }

    // a place's new state, told to both guilds' members (GUILD_ID: whose place it is)
    void SetPlaceState(ServerGuild guild, string place, eGuildBattleGarrisonState state)
    {
        guild.mDefenceStateMap[place] = (int)state;
        foreach (ServerGuild side in new ServerGuild[] { guild, guild.mBattleEnemy })
        {
            SendToMembers(side, "DC_NotifyGuildBattleState", (evt, role) =>
            {
                evt.set("STATE", (int)state);
                evt.set("IS_MONSTER", false);
                evt.set("GUILD_ID", guild.mID);
                evt.set("TOWER_INDEX", place);
            });
        }
    }

    // the same monster as the enemy sees it: the middle ones are both guilds', one's own (eSelf*) are the other's eOther*
    static int EnemyPos(int pos)
    {
        if (pos >= (int)eGuildBattleUIMonsterPos.eOtherUp)
        {
            return pos - 2;
        }
        return pos >= (int)eGuildBattleUIMonsterPos.eSelfUp ? pos + 2 : pos;
    }

    // a monster's new state (0, -1 or the unix time it comes back), on both sides, told to their members
    void SetMonsterState(ServerGuild guild, int pos, long state)
    {
        guild.mMonsterStates[pos] = state;
        guild.mBattleEnemy.mMonsterStates[EnemyPos(pos)] = state;
        foreach (ServerGuild side in new ServerGuild[] { guild, guild.mBattleEnemy })
        {
            int sidePos = side == guild ? pos : EnemyPos(pos);
            SendToMembers(side, "DC_NotifyGuildBattleState", (evt, role) =>
            {
                evt.set("STATE", MonsterData(side)[sidePos]);
                evt.set("IS_MONSTER", true);
                evt.set("TOWER_INDEX", sidePos);
            });
        }
    }

    // the role's client leaves the town for a fight of the battle (SC_SceneTeleport after the answer)
    ServerScene StartFight(GameClientNet client, ServerRole role, int sceneIndex, List<int[]> waveList)
    {
        mServer.mTownSceneServer.LeaveTown(role);
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", sceneIndex);
        teleport.set("SCENE_ID", sceneIndex);
        client.mAfterAnswerList.Add(teleport);
        role.mBattleScene = mServer.mBattleServer.StartScene(role, sceneIndex, waveList, Settle);
        return role.mBattleScene;
    }

    // a role whose client closed in a fight of the battle has lost it: its place or monster is there again
    void ClientClosed(GameClientNet client)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mBattleScene != null && !role.mBattleScene.mbOver)
        {
            mServer.mBattleServer.Settle(role.mBattleScene, false, false);
        }
    }

    // TOWER_INDEX ("tower_slot" of the enemy): a member with an attack left fights the defender there, played by the server's
    // AI, or the monsters of its tower's NO_PVE_SCENE where none defends; RESULT, NOW_STATE the place's state when it may not
    void Attack(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild enemy = role == null || role.mGuild == null ? null : role.mGuild.mBattleEnemy;
        string place = (string)request["TOWER_INDEX"];
        int state;
        if (enemy == null || role.mBattleAttackCount <= 0 || !enemy.mDefenceStateMap.TryGetValue(place, out state))
        {
            state = (int)eGuildBattleGarrisonState.eNone;
        }
        resp.set("RESULT", state == (int)eGuildBattleGarrisonState.eCommon);
        resp.set("NOW_STATE", state);
        if (state != (int)eGuildBattleGarrisonState.eCommon)
        {
            return;
        }
        --role.mBattleAttackCount;
        role.mBattleTarget = place;
        SetPlaceState(enemy, place, eGuildBattleGarrisonState.eFighting);
        ServerRole defender;
        if (enemy.mDefenceMap.TryGetValue(place, out defender))
        {
            ServerScene scene = StartFight(client, role, PVP_SCENE_INDEX, new List<int[]>());
            scene.mBegin = s => BeginDefender(s, defender);
            scene.mDead = (s, dead) => mServer.mBattleServer.Settle(s, dead != s.mPlayer, false);
        }
        else
        {
            DataRecord stage = DataCenter.mSceneConfig.GetRecord((int)DataCenter.mGuildBattleTowersConfig.GetData(int.Parse(place.Split('_')[0]), "NO_PVE_SCENE"));
            int[] monsters = new int[(int)stage["MONSTER_NUM"]];
            for (int i = 0; i < monsters.Length; ++i)
            {
                monsters[i] = (int)stage["MONSTER"];
            }
            StartFight(client, role, stage.getIndex(), new List<int[]> { monsters });
        }
        LOG.log("Guild battle > " + role.mName + " attacks " + enemy.mName + " " + place);
    }

    // the defender's role comes, played by the server's AI once the client's count down is over (as a PVP fight's)
    void BeginDefender(ServerScene scene, ServerRole defender)
    {
        mServer.mPVPServer.BringOpponent(scene, defender);
    }

    // MONSTER_POS: a member with an attack left fights a monster of the battle field that is there (GuildBattleMonster's
    // MONSTER_ID); RESULT, ERROR why not
    void AttackMonster(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = role == null ? null : role.mGuild;
        int pos = (int)request["MONSTER_POS"];
        DataRecord config = DataCenter.mGuildBattleMonsterConfig.GetRecord(pos);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (guild == null || guild.mBattleEnemy == null || config == null)
        {
            result = ERROR_CODE.ERROR_GUILD_ONT_IN_BATTLE;
        }
        else if (role.mBattleAttackCount <= 0)
        {
            result = ERROR_CODE.ERROR_ACTION_DAILY_QUOTA_FINISHED;
        }
        else if (MonsterData(guild)[pos] != 0)
        {
            result = ERROR_CODE.ERROR_GUILD_BATTLE_NOT_IN_DEFENCER;
        }
        resp.set("RESULT", result == ERROR_CODE.ERROR_NONE);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            resp.set("ERROR", ErrorText(result));
            return;
        }
        --role.mBattleAttackCount;
        role.mBattleTarget = null;
        role.mBattleMonsterPos = pos;
        SetMonsterState(guild, pos, -1);
        StartFight(client, role, MONSTER_SCENE_INDEX, new List<int[]> { new int[] { (int)config["MONSTER_ID"] } });
    }

    // a fight of the battle is over: a place won is dead, its tower's POINTS the guild's; a monster won comes back after its
    // REFRESH_TIME, its WIN_POINTS the guild's (else its FAIL_POINTS); the role gets GUILD_BATTLE_WIN_GOLD for a win
    // (SC_NotifyGuildPVPResult: WIN, SCORE, RESOURCE_TYPE_i, RESOURCE_ID_i, RESOURCE_NUM_i)
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        ServerGuild guild = role.mGuild;
        role.mBattleScene = null;
        int score = 0;
        if (guild != null && guild.mBattleEnemy != null && role.mBattleTarget != null)
        {
            DataRecord tower = DataCenter.mGuildBattleTowersConfig.GetRecord(int.Parse(role.mBattleTarget.Split('_')[0]));
            score = bWin ? (int)tower["POINTS"] : 0;
            SetPlaceState(guild.mBattleEnemy, role.mBattleTarget, bWin ? eGuildBattleGarrisonState.eDead : eGuildBattleGarrisonState.eCommon);
        }
        else if (guild != null && guild.mBattleEnemy != null)
        {
            DataRecord monster = DataCenter.mGuildBattleMonsterConfig.GetRecord(role.mBattleMonsterPos);
            score = (int)monster[bWin ? "WIN_POINTS" : "FAIL_POINTS"];
            SetMonsterState(guild, role.mBattleMonsterPos, bWin ? Now() + (int)monster["REFRESH_TIME"] : 0);
        }
        if (guild != null)
        {
            guild.mBattleScore += score;
        }
        tEvent result = mServer.mEventCenter.StartDefaultEvent("SC_NotifyGuildPVPResult");
        result.set("WIN", bWin);
        result.set("SCORE", score);
        if (bWin)
        {
            ResourceReward reward = new ResourceReward(0, (int)RESOURCE_TYPE.RESOURCE_GOLD, GlobalInt("GUILD_BATTLE_WIN_GOLD"));
            mServer.mMailServer.AddResource(role, reward);
            result.set("RESOURCE_TYPE_1", reward.mRewardType);
            result.set("RESOURCE_ID_1", reward.mRewardID);
            result.set("RESOURCE_NUM_1", reward.mRewardCount);
        }
        mServer.mRoleServer.Send(role, result);
        LOG.log("Guild battle > " + role.mName + (bWin ? " won " : " lost ") + score);
    }

    // one more attack in the battle, for GUILD_BATTLE_BUY_ATTACK_COST diamonds: RESULT, COUNT the attacks left, ERROR why not
    void BuyAttackCount(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ERROR_CODE result = role == null || role.mGuild == null || role.mGuild.mBattleEnemy == null ? ERROR_CODE.ERROR_GUILD_ONT_IN_BATTLE
            : mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, GlobalInt("GUILD_BATTLE_BUY_ATTACK_COST"));
        resp.set("RESULT", result == ERROR_CODE.ERROR_NONE);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            resp.set("ERROR", ErrorText(result));
            return;
        }
        resp.set("COUNT", ++role.mBattleAttackCount);
    }

    // SCORE, ENEMY_SCORE of the role's guild's battle
    void Score(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerGuild guild = role == null ? null : role.mGuild;
        resp.set("SCORE", guild == null ? 0 : guild.mBattleScore);
        resp.set("ENEMY_SCORE", guild == null || guild.mBattleEnemy == null ? 0 : guild.mBattleEnemy.mBattleScore);
    }

    // RECORD_DATA: the count, then each battle's left and right guild (ID, NAME, LEVEL, ICON) and its result
    void Record(GameClientNet client, tEvent request, tEvent resp)
    {
        DataBuffer data = new DataBuffer(256);
        data.write(mRecordList.Count);
        foreach (object[] record in mRecordList)
        {
            foreach (ServerGuild guild in new ServerGuild[] { (ServerGuild)record[0], (ServerGuild)record[1] })
            {
                data.write(guild.mID);
                data.writeString(guild.mName);
                data.write(guild.mLevel);
                data.write(guild.mIcon);
            }
            data.write((int)record[2]);
        }
        resp.set("RECORD_DATA", data);
    }
}
