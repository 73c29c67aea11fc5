// Stands in for the game server's fights: the scene a role fights in (ServerScene), its monsters made from their MonsterConfig
// rows wave by wave (SC_CreateActive, SC_WavesStart), their AI (each walks up to the role, SC_ActiveMove, and uses its
// ATTACK_SKILL on it, SC_UseSkill), the hits that the client reports (CS_SkillDamage, CS_ApplySkillDamage) weighed by the
// game's own damage rule (FightDamage.PlainDamage) and told back (SC_DamageHp, SC_NotifyDead), the drops of the dead
// (SC_DropItems), the role's death and relive (SC_NotifyOpenReliveWindow, CS_RequestBattleRelive) and the time limit; the
// scene's owner (a stage, ...) settles it
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public BattleServer mBattleServer = null;

    partial void RegisterBattleServer()
    {
        mBattleServer = new BattleServer(this);
    }
}

public partial class ServerRole
{
    // the fight it is in, null in the town
    public ServerScene mScene;
}

// an object of a fight: the role or a monster, with its attributes (the CHAR_ATTR_INDEX columns) and where it stands
public class ServerObject
{
    public int mID;
    public OBJECT_TYPE mType;
    public int mConfigIndex;
    public DataRecord mConfig;
    public DataRecord mAttr;
    public int mHp;
    public int mMaxHp;
    public float mX;
    public float mY;
    public float mMoveSpeed;
    // the monster AI: the skill it attacks with and from how far, where it walks to, the seconds until it may attack again,
    // the seconds its attack still takes
    public int mAttackSkill;
    public float mAttackRange;
    public float mTargetX;
    public float mAttackWait;
    public float mBusyTime;
    public SimpleRNG.SimpleRNGCore mRandom = new SimpleRNG.SimpleRNGCore();
    // what the client's object takes besides its attributes (SC_CreateActive's DATA: a guide flag's guide)
    public NiceData mData;

    public bool IsDead()
    {
        return mHp <= 0;
    }

    // a role that its client plays (the client's own character, or another player's role), not the server's AI
    public bool IsPlayed()
    {
        return mType == OBJECT_TYPE.eCHARACTER || mType == OBJECT_TYPE.eROLE;
    }
}

// a fight of one role; its owner gives the monsters of each wave and settles it (mSettle: won, time over). An owner may begin
// it itself (mBegin: it makes the objects, no waves) and have its own rule for the dead (mDead: no drops, relive or waves); in a
// fight between players the other's client sees it too, and a troop's members fight it together (mRoleList)
public class ServerScene
{
    public delegate void SettleFunction(ServerScene scene, bool bWin, bool bTimeOver);
    public delegate void BeginFunction(ServerScene scene);
    public delegate void DeadFunction(ServerScene scene, ServerObject dead);
    public delegate void HitFunction(ServerScene scene, ServerObject attacker, ServerObject target, int damage);

    public GameServer mServer;
    public ServerRole mRole;
    public int mSceneIndex;
    public DataRecord mConfig;
    public ServerObject mPlayer;
    public Dictionary<int, ServerObject> mObjectMap = new Dictionary<int, ServerObject>();
    // the objects that come with the first wave and take no part in the fight (the guide's flags)
    public List<ServerObject> mFlagList = new List<ServerObject>();
    // the MonsterConfig rows of each wave, and the wave now fought (1 ..)
    public List<int[]> mWaveList = new List<int[]>();
    public int mWave;
    public float mTime;
    public int mKilled;
    // what the dead dropped, for the settlement: RES_TYPE, ITEM_ID, ITEM_NUM; their DROP_NUM multiplied by the odds (an activity's)
    public List<int[]> mDropList = new List<int[]>();
    public int mDropOdds = 1;
    // the kills that win the fight (SceneConfig's TOTAL_MONSTER, 0: all of all waves), of its TARGET_MONID (0: any monster)
    public int mTotalMonster;
    public int mTargetMonster;
    public bool mbOver;
    // the seconds the role's relive is still offered, 0: none offered
    public float mReliveWait;
    // the role fights by itself (the auto battle)
    public bool mbAutoBattle;
    public SettleFunction mSettle;
    public BeginFunction mBegin;
    public DeadFunction mDead;
    // its owner told of each hit once the target's life is taken (mHit: it may set the life, as a world boss's shared one)
    public HitFunction mHit;
    public List<ServerRole> mRoleList = new List<ServerRole>();
    // the object that the monsters go for (an escort's cart, which fights on the role's side), the role when none
    public ServerObject mMonsterTarget;
    public int mLastObjectID;
    public ulong mLastSkillID;
}

public class BattleServer
{
    // the camps: the role's (as the client's Character sets it) and the monsters'
    public const int ROLE_CAMP = 1000;
    public const int MONSTER_CAMP = 2000;
    // the seconds a fight waits after the scene is loaded before its monsters act, between a monster's attacks, that an
    // attack holds the monster, and that the role's relive is offered
    public const float START_WAIT = 2f;
    public const float ATTACK_INTERVAL = 2.5f;
    public const float ATTACK_TIME = 1f;
    // how near the role comes to a monster to attack it in an auto battle
    public const float ROLE_ATTACK_RANGE = 150f;
    public const int RELIVE_WAIT = 10;
    // where the role and the monsters stand at the start, and the monsters' spacing
    public const float ROLE_START_X = 0f;
    public const float MONSTER_START_X = 600f;
    public const float MONSTER_SPACE = 150f;
    // the height of a fight's areas, above and below the walk path
    public const int AREA_HEIGHT = 1000;
    // the ids the objects of a fight take, above the roles' own
    public const int FIRST_OBJECT_ID = 100000;

    GameServer mServer;
    List<ServerScene> mSceneList = new List<ServerScene>();
    NiceTable mAttrTable = new NiceTable();

    public BattleServer(GameServer server)
    {
        mServer = server;
        for (int col = 0; col < (int)CHAR_ATTR_INDEX.ATTR_MAX_NUMBER; ++col)
        {
            string name = Enum.IsDefined(typeof(CHAR_ATTR_INDEX), col) ? ((CHAR_ATTR_INDEX)col).ToString() : "ATTR_" + col.ToString();
            mAttrTable.SetField(name, col == (int)CHAR_ATTR_INDEX.ATTR_JUMP ? FIELD_TYPE.FIELD_FLOAT : FIELD_TYPE.FIELD_INT, col);
        }
        // the events of the fight that the client reads (and sends) by number
        foreach (string name in new string[] { "CS_SkillDamage", "CS_ApplySkillDamage", "CS_RequestUseKill", "CS_ActiveMove",
            "CS_SyncPosition", "SC_DamageHp", "SC_ActiveMove", "SC_UseSkill", "SC_DropItems" })
        {
            server.mEventCenter.RegisterEvent(name, new DefineFactory<tArrayDataNetEvent>());
        }
        server.RegisterEvent("CS_SkillDamage", SkillDamage);
        server.RegisterEvent("CS_ApplySkillDamage", ApplySkillDamage);
        server.RegisterEvent("CS_ActiveMove", ActiveMove);
        server.RegisterEvent("CS_SyncPosition", SyncPosition);
        server.RegisterEvent("CS_RequestUseKill", UseSkill);
        server.RegisterEvent("CS_RequestBattleRelive", BattleRelive);
        server.RegisterEvent("CS_NotifyAutoButtle", AutoBattle);
        server.RegisterEvent("CS_UseStageProp", UseProp);
        server.mProcessFunction += Process;
        server.mClientClosedFunction += ClientClosed;
    }

    // a role whose client closed leaves its fight
    void ClientClosed(GameClientNet client)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            EndScene(role);
        }
    }

    // a role's attributes: its CharBase row's CHAR_ATTR_INDEX fields, its life the server's, and what it wears (EquipServer)
    public DataRecord RoleAttr(ServerRole role)
    {
        DataRecord attr = ConfigAttr(DataCenter.mCharBase.GetRecord(role.mProfession));
        attr.set((int)CHAR_ATTR_INDEX.ATTR_MAX_HP, role.mMaxHp);
        mServer.mEquipServer.AddEquipAttr(role, attr);
        return attr;
    }

    // what the role's character takes when it is made (SC_CreateMainCharacter's DATA): its attributes and life, its attack and
    // jump attack skills (CharBase's ATTACK_SKILL, JUMP_SKILL)
    public NiceData RoleFightData(ServerRole role)
    {
        DataRecord attr = RoleAttr(role);
        NiceData data = AttrData(attr, (int)attr[(int)CHAR_ATTR_INDEX.ATTR_MAX_HP]);
        DataRecord config = DataCenter.mCharBase.GetRecord(role.mProfession);
        data.set("ATTACK_SKILL", config == null ? 0 : (int)config["ATTACK_SKILL"]);
        data.set("ATTACK_JUM_SKILL", config == null ? 0 : (int)config["JUMP_SKILL"]);
        return data;
    }

    // the CHAR_ATTR_INDEX fields of a config row (MonsterConfig, CharBase) as the attribute record
    public DataRecord ConfigAttr(DataRecord config)
    {
        DataRecord attr = new DataRecord(mAttrTable);
        for (int col = 0; col < mAttrTable.GetField().Count(); ++col)
        {
            object value = config == null ? null : config.getObject(mAttrTable.GetField().GetField(col).mName);
            attr.set(col, value ?? 0);
        }
        return attr;
    }

    // the attributes as the client's objects take them (BaseAttributeData.UpdateAttributeData), by name
    public NiceData AttrData(DataRecord attr, int hp)
    {
        NiceData data = new NiceData();
        for (int col = 0; col < mAttrTable.GetField().Count(); ++col)
        {
            data.set(mAttrTable.GetField().GetField(col).mName, attr.getObject(col));
        }
        data.set("HP", hp);
        return data;
    }

    // the role starts a fight in that scene (SceneConfig row), its monsters in waves, once its client has been told to load the
    // scene (SC_SceneTeleport, after the answer that starts the fight)
    public ServerScene StartScene(ServerRole role, int sceneIndex, List<int[]> waveList, ServerScene.SettleFunction settle)
    {
        EndScene(role);
        ServerScene scene = new ServerScene();
        scene.mServer = mServer;
        scene.mRole = role;
        scene.mSceneIndex = sceneIndex;
        scene.mConfig = DataCenter.mSceneConfig.GetRecord(sceneIndex);
        scene.mWaveList = waveList;
        scene.mTotalMonster = (int)scene.mConfig["TOTAL_MONSTER"];
        scene.mTargetMonster = (int)scene.mConfig["TARGET_MONID"];
        scene.mSettle = settle;
        scene.mTime = -START_WAIT;

        ServerObject player = new ServerObject();
        player.mID = role.mObjectID;
        player.mType = OBJECT_TYPE.eCHARACTER;
        player.mConfigIndex = role.mProfession;
        player.mConfig = DataCenter.mCharBase.GetRecord(role.mProfession);
        player.mAttr = RoleAttr(role);
        player.mMaxHp = (int)player.mAttr[(int)CHAR_ATTR_INDEX.ATTR_MAX_HP];
        player.mHp = player.mMaxHp;
        player.mX = ROLE_START_X;
        player.mMoveSpeed = mServer.mTownSceneServer.GetMoveSpeed(role);
        player.mAttackSkill = (int)player.mConfig["ATTACK_SKILL"];
        player.mAttackRange = ROLE_ATTACK_RANGE;
        scene.mPlayer = player;
        scene.mObjectMap[player.mID] = player;
        scene.mRoleList.Add(role);
        role.mScene = scene;
        mSceneList.Add(scene);
        return scene;
    }

    // once the client loads the scene: the waves (SC_TotaWaves), the first, the fight's state (SC_StageState: the waves begun,
    // the seconds left of TIME_LIMIT)
    void BeginScene(ServerScene scene)
    {
        if (scene.mBegin != null)
        {
            ++scene.mWave;
            scene.mBegin(scene);
            return;
        }
        tEvent waves = mServer.mEventCenter.StartDefaultEvent("SC_TotaWaves");
        waves.set("WAVES", scene.mWaveList.Count);
        Send(scene, waves);
        NextWave(scene);
        SendState(scene);
    }

    public void SendState(ServerScene scene)
    {
        tEvent state = mServer.mEventCenter.StartDefaultEvent("SC_StageState");
        state.set("STARTED_WAVES", scene.mWave);
        state.set("REMAIN_TIME", (int)scene.mConfig["TIME_LIMIT"]);
        Send(scene, state);
    }

    // the role leaves its fight (back to the town, or into another)
    public void EndScene(ServerRole role)
    {
        if (role.mScene != null)
        {
            mSceneList.Remove(role.mScene);
            role.mScene = null;
        }
    }

    // the next wave's monsters, in a row before the role; the client gets them, the player with the first (SC_CreateActive).
    // A wave after the first stands in the next area, which the client points the way to (SC_StartEnterArea); a boss's entry
    // is shown (SC_FindBoss) and the stage's BOSS_TALK begins (SC_StartStageTalk)
    void NextWave(ServerScene scene)
    {
        int[] monsters = scene.mWaveList[scene.mWave];
        ++scene.mWave;
        float startX = scene.mPlayer.mX + MONSTER_START_X;
        if (scene.mWave > 1)
        {
            tEvent area = mServer.mEventCenter.StartDefaultEvent("SC_StartEnterArea");
            area.set("AREA_ID", scene.mWave - 1);
            area.set("MIN_X", (int)scene.mPlayer.mX);
            area.set("MIN_Y", -AREA_HEIGHT);
            area.set("MAX_X", (int)(startX + MONSTER_START_X + MONSTER_SPACE * monsters.Length));
            area.set("MAX_Y", AREA_HEIGHT);
            area.set("GO_DIR", (int)eGoDirection.eGoRight);
            Send(scene, area);
        }
        List<ServerObject> bossList = new List<ServerObject>();
        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        for (int i = 0; i < monsters.Length; ++i)
        {
            ServerObject monster = NewMonster(scene, monsters[i], startX + MONSTER_SPACE * i);
            if (monster.mType == OBJECT_TYPE.eMONSTER_BOSS)
            {
                bossList.Add(monster);
            }
            MonsterRecord(objectTable, scene, monster).set("AREA_ID", scene.mWave - 1);
        }
        foreach (ServerObject flag in scene.mWave == 1 ? scene.mFlagList : new List<ServerObject>())
        {
            flag.mID = FIRST_OBJECT_ID + ++scene.mLastObjectID;
            DataRecord record = objectTable.CreateRecord(flag.mID);
            record.set("TYPE", (int)flag.mType);
            record.set("CONFIG", flag.mConfigIndex);
            record.set("MAX_HP", 1);
            record.set("HP", 1);
            record.set("X", scene.mPlayer.mX);
            record.set("DIR", 1f);
            record.set("DATA", flag.mData);
        }
        foreach (ServerRole role in scene.mRoleList)
        {
            CreateActive(scene, role, objectTable, scene.mWave == 1);
            if (scene.mWave == 1 && scene.mRoleList.Count > 1)
            {
                CreateActive(scene, role, FellowTable(scene, role), false);
            }
        }

        tEvent wave = mServer.mEventCenter.StartDefaultEvent("SC_WavesStart");
        wave.set("WAVE", scene.mWave);
        Send(scene, wave);
        foreach (ServerObject boss in bossList)
        {
            tEvent findBoss = mServer.mEventCenter.StartDefaultEvent("SC_FindBoss");
            findBoss.set("BOSS_ID", boss.mID);
            findBoss.set("MIN_X", (int)scene.mPlayer.mX);
            findBoss.set("MIN_Y", -AREA_HEIGHT);
            findBoss.set("MAX_X", (int)(boss.mX + MONSTER_START_X));
            findBoss.set("MAX_Y", AREA_HEIGHT);
            Send(scene, findBoss);
            if ((int)scene.mConfig["BOSS_TALK"] > 0)
            {
                tEvent talk = mServer.mEventCenter.StartDefaultEvent("SC_StartStageTalk");
                talk.set("TALK_INDEX", (int)scene.mConfig["BOSS_TALK"]);
                Send(scene, talk);
            }
        }
    }

    // the fight's other players as the role's client makes them, in its camp (a troop fighting together)
    NiceTable FellowTable(ServerScene scene, ServerRole role)
    {
        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        foreach (ServerRole other in scene.mRoleList)
        {
            if (other != role)
            {
                ServerObject obj = scene.mObjectMap[other.mObjectID];
                mServer.mPVPServer.RoleRecord(objectTable, other, obj, 1f);
                objectTable.GetRecord(obj.mID).set("CAMP", ROLE_CAMP);
            }
        }
        return objectTable;
    }

    // the objects of the table (records of LoginServer's OBJECT_TABLE_FIELD) come into the fight of the role's client, with the
    // role's own character the first time (SC_CreateActive)
    public void CreateActive(ServerScene scene, ServerRole role, NiceTable objectTable, bool bWithPlayer)
    {
        ServerObject player = bWithPlayer ? scene.mObjectMap[role.mObjectID] : scene.mPlayer;
        DataBuffer objects = new DataBuffer(1024);
        objectTable.serialize(ref objects);

        tEvent active = mServer.mEventCenter.StartDefaultEvent("SC_CreateActive");
        active.set("OBJECT_LIST", objects);
        active.set("OBJECT_COUNT", objectTable.GetRecordCount());
        active.set("IS_TREASURE", false);
        if (bWithPlayer)
        {
            active.set("PLAYER_ID", player.mID);
            active.set("PLAYER_MAXHP", player.mMaxHp);
            active.set("QUALIFIED", true);
            active.set("X", player.mX);
            active.set("Y", player.mY);
            active.set("W", (int)player.mRandom.W);
            active.set("Z", (int)player.mRandom.Z);
        }
        active.set("RAND_SEED", ((ulong)player.mRandom.W << 32) | player.mRandom.Z);
        mServer.mRoleServer.Send(role, active);
    }

    // a monster of that MonsterConfig row in the fight, standing there
    // the monster's record of the objects that come into the fight (LoginServer's OBJECT_TABLE_FIELD), in the monsters' camp
    public DataRecord MonsterRecord(NiceTable objectTable, ServerScene scene, ServerObject monster)
    {
        DataRecord record = objectTable.CreateRecord(monster.mID);
        record.set("NAME", (string)monster.mConfig["NAME"]);
        record.set("TYPE", (int)monster.mType);
        record.set("CONFIG", monster.mConfigIndex);
        record.set("MOVE_SPEED", monster.mMoveSpeed);
        record.set("MAX_HP", monster.mMaxHp);
        record.set("HP", monster.mHp);
        record.set("LEVEL", 1);
        record.set("X", monster.mX);
        record.set("Y", monster.mY);
        record.set("DIR", monster.mX > scene.mPlayer.mX ? -1f : 1f);
        record.set("W", (int)monster.mRandom.W);
        record.set("Z", (int)monster.mRandom.Z);
        record.set("DATA", AttrData(monster.mAttr, monster.mHp));
        record.set("CAMP", MONSTER_CAMP);
        return record;
    }

    public ServerObject NewMonster(ServerScene scene, int configIndex, float x)
    {
        ServerObject monster = new ServerObject();
        monster.mID = FIRST_OBJECT_ID + ++scene.mLastObjectID;
        monster.mConfigIndex = configIndex;
        monster.mConfig = DataCenter.mMonsterConfigTable.GetRecord(configIndex);
        monster.mType = configIndex == (int)scene.mConfig["BOSS_CONFIG"] ? OBJECT_TYPE.eMONSTER_BOSS : OBJECT_TYPE.eMONSTER;
        monster.mAttr = ConfigAttr(monster.mConfig);
        monster.mMaxHp = (int)monster.mConfig["ATTR_MAX_HP"];
        monster.mHp = monster.mMaxHp;
        monster.mMoveSpeed = (int)monster.mConfig["ATTR_MOVE_SPEED"];
        monster.mAttackSkill = (int)monster.mConfig["ATTACK_SKILL"];
        monster.mAttackRange = (int)monster.mConfig["ATTACK_RANGE"];
        monster.mX = x;
        monster.mTargetX = x;
        monster.mRandom.SetSeed((uint)monster.mID, (uint)configIndex);
        scene.mObjectMap[monster.mID] = monster;
        return monster;
    }

    // the fights go on: the time limit, the offered relive, the monsters' AI
    void Process(float secondTime)
    {
        foreach (ServerScene scene in mSceneList.ToArray())
        {
            if (scene.mbOver)
            {
                continue;
            }
            if (scene.mWave == 0)
            {
                BeginScene(scene);
                continue;
            }
            if (scene.mReliveWait > 0f)
            {
                scene.mReliveWait -= secondTime;
                if (scene.mReliveWait <= 0f)
                {
                    // nobody relived in the offer's time: the relive window closes (OPEN false) over the lost fight
                    tEvent close = mServer.mEventCenter.StartDefaultEvent("SC_NotifyOpenReliveWindow");
                    close.set("OPEN", false);
                    mServer.mRoleServer.Send(scene.mRole, close);
                    Settle(scene, false, false);
                }
                continue;
            }
            scene.mTime += secondTime;
            int timeLimit = (int)scene.mConfig["TIME_LIMIT"];
            if (timeLimit > 0 && scene.mTime >= timeLimit)
            {
                Settle(scene, false, true);
                continue;
            }
            if (scene.mTime < 0f || scene.mPlayer.IsDead())
            {
                continue;
            }
            ServerObject nearest = null;
            ServerObject target = scene.mMonsterTarget ?? scene.mPlayer;
            foreach (ServerObject monster in scene.mObjectMap.Values)
            {
                if (!monster.IsPlayed() && !monster.IsDead() && monster != target)
                {
                    Think(scene, monster, target, secondTime);
                    if (nearest == null || Math.Abs(monster.mX - scene.mPlayer.mX) < Math.Abs(nearest.mX - scene.mPlayer.mX))
                    {
                        nearest = monster;
                    }
                }
            }
            if (scene.mbAutoBattle && nearest != null)
            {
                Think(scene, scene.mPlayer, nearest, secondTime);
            }
        }
    }

    // the role uses one of the fight's props (PROP_ID: a guide's flag, done): it is used up (SC_SucceedUseProp)
    void UseProp(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerObject prop = role == null || role.mScene == null ? null : role.mScene.mFlagList.Find(x => x.mID == (int)evt.get("PROP_ID"));
        if (prop != null)
        {
            role.mScene.mFlagList.Remove(prop);
            tEvent used = mServer.mEventCenter.StartDefaultEvent("SC_SucceedUseProp");
            used.set("ID", prop.mID);
            mServer.mRoleServer.Send(role, used);
        }
    }

    // the role fights by itself (AUTO) or not: the client's auto battle button (CommonBattleWindow)
    void AutoBattle(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mScene != null)
        {
            role.mScene.mbAutoBattle = (bool)evt.get("AUTO");
        }
    }

    // an object within its attack range of its target attacks it when it may, else walks up to it: a monster the role, the
    // role in an auto battle the nearest monster
    void Think(ServerScene scene, ServerObject actor, ServerObject target, float secondTime)
    {
        actor.mAttackWait -= secondTime;
        if (actor.mBusyTime > 0f)
        {
            actor.mBusyTime -= secondTime;
            return;
        }
        float range = actor.mAttackRange;
        float distance = target.mX - actor.mX;
        if (Math.Abs(distance) <= range)
        {
            if (actor.mAttackWait <= 0f)
            {
                Attack(scene, actor, target);
            }
            return;
        }
        float targetX = target.mX - Math.Sign(distance) * range * 0.8f;
        if (Math.Abs(targetX - actor.mTargetX) > range * 0.5f)
        {
            actor.mTargetX = targetX;
            tEvent move = mServer.mEventCenter.StartDefaultEvent("SC_ActiveMove");
            move.set("ID", actor.mID);
            move.set("X", actor.mX);
            move.set("Y", actor.mY);
            move.set("PATH", 0);
            move.set("DEST_X", targetX);
            move.set("DEST_Y", actor.mY);
            move.set("DEST_SPEED", actor.mMoveSpeed);
            move.set("DEST_DIR", targetX > actor.mX ? 1 : -1);
            move.set("ANIM", string.Empty);
            move.set("STOP", false);
            Send(scene, move);
        }
        float step = actor.mMoveSpeed * secondTime;
        actor.mX = Math.Abs(actor.mTargetX - actor.mX) <= step ? actor.mTargetX : actor.mX + Math.Sign(actor.mTargetX - actor.mX) * step;
    }

    // the object uses its attack skill on the target; the client of the attacker or the attacked reports the hits, the owner's client
    // those on an object that no client plays (SC_UseSkill: 0 ID, 1 SKILL, 2 facing right,
    // 4 TARGET, 6 7 where, 9 the skill's id, 10 the damage reported, 13 its level)
    void Attack(ServerScene scene, ServerObject actor, ServerObject target)
    {
        actor.mAttackWait = ATTACK_INTERVAL;
        actor.mBusyTime = ATTACK_TIME;
        ++scene.mLastSkillID;
        foreach (ServerRole role in scene.mRoleList)
        {
            tEvent use = mServer.mEventCenter.StartDefaultEvent("SC_UseSkill");
            use.set(0, actor.mID);
            use.set(1, actor.mAttackSkill);
            use.set(2, target.mX > actor.mX);
            use.set(4, target.mID);
            use.set(6, actor.mX);
            use.set(7, actor.mY);
            use.set(9, scene.mLastSkillID);
            use.set(10, actor.mID == role.mObjectID || target.mID == role.mObjectID || !target.IsPlayed() && role == scene.mRole);
            use.set(13, 1);
            mServer.mRoleServer.Send(role, use);
        }
    }

    // the role moves (CS_ActiveMove: 0 ID, 1 2 where it stands, 3 its path, 4 5 where it goes), stops or turns (CS_SyncPosition:
    // 0 ID, 1 2, 3 its path, 4 the action, 5 facing right), uses a skill (CS_RequestUseKill: 0 ID, 1 the skill, 2 facing right,
    // 3 the skill's id, 6 7, 14 its random seed); the other players in the fight see it (SC_ActiveMove, SC_SyncPosition,
    // SC_UseSkill: their clients don't report its hits)
    void ActiveMove(GameClientNet client, tEvent evt)
    {
        ServerRole role = MoveTo(client, evt, 4, 5);
        if (role == null)
        {
            return;
        }
        foreach (ServerRole other in role.mScene.mRoleList)
        {
            if (other != role)
            {
                mServer.mRoleServer.Send(other, mServer.mTownSceneServer.MoveEvent(role, evt, 0f));
            }
        }
    }

    void SyncPosition(GameClientNet client, tEvent evt)
    {
        ServerRole role = MoveTo(client, evt, 1, 2);
        if (role == null)
        {
            return;
        }
        foreach (ServerRole other in role.mScene.mRoleList)
        {
            if (other != role)
            {
                tEvent sync = mServer.mEventCenter.StartDefaultEvent("SC_SyncPosition");
                sync.set(0, role.mObjectID);
                sync.set(1, (float)evt.get(1));
                sync.set(2, (float)evt.get(2));
                sync.set(3, 0);
                sync.set(4, (int)evt.get(4));
                sync.set(5, (bool)evt.get(5));
                sync.set(7, true);
                mServer.mRoleServer.Send(other, sync);
            }
        }
    }

    void UseSkill(GameClientNet client, tEvent evt)
    {
        ServerRole role = MoveTo(client, evt, 6, 7);
        if (role == null)
        {
            return;
        }
        foreach (ServerRole other in role.mScene.mRoleList)
        {
            if (other != role)
            {
                tEvent use = mServer.mEventCenter.StartDefaultEvent("SC_UseSkill");
                use.set(0, role.mObjectID);
                use.set(1, (int)evt.get(1));
                use.set(2, (bool)evt.get(2));
                use.set(4, -1);
                use.set(6, (float)evt.get(6));
                use.set(7, (float)evt.get(7));
                use.set(9, (ulong)evt.get(3));
                use.set(10, false);
                use.set(13, 1);
                use.set(14, (int)evt.get(14));
                mServer.mRoleServer.Send(other, use);
            }
        }
    }

    // the role of the client stands there in its fight; null: it is in none, or the object is not its character
    ServerRole MoveTo(GameClientNet client, tEvent evt, int xIndex, int yIndex)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerObject player;
        if (role == null || role.mScene == null || (int)evt.get(0) != role.mObjectID
            || !role.mScene.mObjectMap.TryGetValue(role.mObjectID, out player))
        {
            return null;
        }
        player.mX = (float)evt.get(xIndex);
        player.mY = (float)evt.get(yIndex);
        return role;
    }

    // sends the event to the clients of the fight's roles; frees it
    public void Send(ServerScene scene, tEvent evt)
    {
        foreach (ServerRole role in scene.mRoleList)
        {
            GameClientNet client = mServer.mRoleServer.GetClient(role);
            if (client != null)
            {
                client.SendEvent(evt);
            }
        }
        evt.Free();
    }

    // one hit (CS_SkillDamage), or the hits of one stroke (CS_ApplySkillDamage: a hit each)
    void SkillDamage(GameClientNet client, tEvent evt)
    {
        Hit(client, evt.getData());
    }

    void ApplySkillDamage(GameClientNet client, tEvent evt)
    {
        for (int i = 0; i < evt.getData().Count(); ++i)
        {
            tNiceData hit = evt.getData().getObject(i) as tNiceData;
            if (hit != null)
            {
                Hit(client, hit);
            }
        }
    }

    // the hit of an object's skill part (SKILL_ID's SKILL_PARTS, SKILL_MODE the part's place) on another, weighed by the damage
    // rule from the attacker's random seeds of the hit (RAND_1, RAND_2); the hit one's life is told to the client (SC_DamageHp)
    void Hit(GameClientNet client, tNiceData hit)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerScene scene = role == null ? null : role.mScene;
        if (scene == null || scene.mbOver)
        {
            return;
        }
        ServerObject attacker;
        ServerObject target;
        scene.mObjectMap.TryGetValue((int)hit.get((int)EQUIP_DAMAGE_FIELD.SKILL_OBJECT_ID), out attacker);
        scene.mObjectMap.TryGetValue((int)hit.get((int)EQUIP_DAMAGE_FIELD.HIT_OBJECT_ID), out target);
        DataRecord part = SkillPartConfig((int)hit.get((int)EQUIP_DAMAGE_FIELD.SKILL_ID), (int)hit.get((int)EQUIP_DAMAGE_FIELD.SKILL_MODE));
        if (attacker == null || target == null || part == null || attacker.IsDead() || target.IsDead())
        {
            return;
        }
        SimpleRNG.SimpleRNGCore random = new SimpleRNG.SimpleRNGCore();
        random.SetSeed((uint)(int)hit.get((int)EQUIP_DAMAGE_FIELD.RAND_1), (uint)(int)hit.get((int)EQUIP_DAMAGE_FIELD.RAND_2));
        int damage = FightDamage.PlainDamage(attacker.mAttr, target.mAttr, part, 1, random);
        target.mHp = Math.Max(0, target.mHp - damage);
        if (scene.mHit != null)
        {
            scene.mHit(scene, attacker, target, damage);
        }

        tEvent damageHp = mServer.mEventCenter.StartDefaultEvent("SC_DamageHp");
        damageHp.set("ID", target.mID);
        damageHp.set("DAMAGE_HP", 0);
        damageHp.set("NOW_HP", target.mHp);
        damageHp.set("MAX_HP", target.mMaxHp);
        damageHp.set("ATTACKER_ID", attacker.mID);
        damageHp.set("HIT_NUM", (int)hit.get((int)EQUIP_DAMAGE_FIELD.HIT_COUNT));
        damageHp.set("SELF_ALTER", 0);
        damageHp.set("SELF_DAMAGE", 0);
        damageHp.set("IS_STAGE_END", false);
        Send(scene, damageHp);
        if (target.IsDead())
        {
            Dead(scene, target);
        }
    }

    // the part of a skill (Skill's SKILL_PARTS) at that place
    DataRecord SkillPartConfig(int skillIndex, int partPlace)
    {
        DataRecord skill = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
        if (skill == null)
        {
            return null;
        }
        int[] parts;
        GameCommon.SplitToInt((string)skill["SKILL_PARTS"], ' ', out parts);
        return partPlace >= 0 && partPlace < parts.Length ? DataCenter.mSkillPartTable.GetRecord(parts[partPlace]) : null;
    }

    // the dead: the role is offered its relive; a monster drops its DROP_ID, and the fight is won with as many kills as the
    // scene's TOTAL_MONSTER of its TARGET_MONID (0: any monster), or with the last of the last wave; the next wave comes with
    // the last of a wave
    void Dead(ServerScene scene, ServerObject dead)
    {
        tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyDead");
        notify.set("ID", dead.mID);
        Send(scene, notify);
        if (scene.mDead != null)
        {
            scene.mDead(scene, dead);
            return;
        }
        if (dead == scene.mPlayer)
        {
            scene.mReliveWait = RELIVE_WAIT;
            tEvent relive = mServer.mEventCenter.StartDefaultEvent("SC_NotifyOpenReliveWindow");
            relive.set("OPEN", true);
            relive.set("WAIT", RELIVE_WAIT);
            mServer.mRoleServer.Send(scene.mRole, relive);
            return;
        }
        Drop(scene, dead);
        if (scene.mTargetMonster == 0 || dead.mConfigIndex == scene.mTargetMonster)
        {
            ++scene.mKilled;
        }
        if (scene.mTotalMonster > 0 && scene.mKilled >= scene.mTotalMonster)
        {
            Settle(scene, true, false);
            return;
        }
        foreach (ServerObject obj in scene.mObjectMap.Values)
        {
            if (obj != scene.mPlayer && !obj.IsDead())
            {
                return;
            }
        }
        if (scene.mWave < scene.mWaveList.Count)
        {
            NextWave(scene);
        }
        else
        {
            Settle(scene, true, false);
        }
    }

    // the monster's DROP_TYPE, DROP_ID, DROP_NUM (times the scene's odds) fall where it died (SC_DropItems: X, Y, OBJID, ITEMS) and are kept for the
    // settlement
    void Drop(ServerScene scene, ServerObject dead)
    {
        int dropType = (int)dead.mConfig["DROP_TYPE"];
        if (dropType <= 0)
        {
            return;
        }
        int[] drop = { dropType, (int)dead.mConfig["DROP_ID"], (int)dead.mConfig["DROP_NUM"] * scene.mDropOdds };
        scene.mDropList.Add(drop);
        NiceTable dropTable = new NiceTable();
        dropTable.LoadTableFromText(LoginServer.DROP_TABLE_FIELD);
        DataRecord record = dropTable.CreateRecord(1);
        record.set("RES_TYPE", drop[0]);
        record.set("ITEM_ID", drop[1]);
        record.set("ITEM_NUM", drop[2]);
        DataBuffer items = new DataBuffer(256);
        dropTable.serialize(ref items);
        tEvent dropEvent = mServer.mEventCenter.StartDefaultEvent("SC_DropItems");
        dropEvent.set("X", dead.mX);
        dropEvent.set("Y", dead.mY);
        dropEvent.set("OBJID", dead.mID);
        dropEvent.set("ITEMS", items);
        Send(scene, dropEvent);
    }

    // the dead role takes the offered relive (RELIVE) for GlobalConfig's RELIVE_DIAMOND diamonds and fights on with full life
    // (SC_NotifyBattlePlayerRelive), or gives up or can't pay (the battle's alert says why) and has lost
    void BattleRelive(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerScene scene = role == null ? null : role.mScene;
        if (scene == null || scene.mbOver || scene.mReliveWait <= 0f)
        {
            return;
        }
        int cost = (int)DataCenter.mGlobalConfig.GetData("RELIVE_DIAMOND", "VALUE");
        if (!(bool)evt.get("RELIVE") || role.mDiamond < cost)
        {
            if ((bool)evt.get("RELIVE"))
            {
                tEvent alert = mServer.mEventCenter.StartDefaultEvent("SC_ScriptAlert");
                alert.set("TEXT", (int)ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
                mServer.mRoleServer.Send(role, alert);
            }
            Settle(scene, false, false);
            return;
        }
        role.mDiamond -= cost;
        mServer.mRoleServer.SendRoleChanged(role);
        scene.mReliveWait = 0f;
        scene.mPlayer.mHp = scene.mPlayer.mMaxHp;
        tEvent relive = mServer.mEventCenter.StartDefaultEvent("SC_NotifyBattlePlayerRelive");
        relive.set("ID", scene.mPlayer.mID);
        relive.set("DBID", role.mDBID);
        relive.set("HP", scene.mPlayer.mHp);
        relive.set("X", scene.mPlayer.mX);
        relive.set("Y", scene.mPlayer.mY);
        mServer.mRoleServer.Send(role, relive);
    }

    // the fight is over: its owner settles it
    public void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        scene.mbOver = true;
        scene.mReliveWait = 0f;
        scene.mSettle(scene, bWin, bTimeOver);
    }
}
