// Stands in for the game server's roles: each account's roles kept in memory (name, gender, occupation, level, items),
// their creation, their data, and the town they enter
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public RoleServer mRoleServer = null;

    partial void RegisterRoleServer()
    {
        mRoleServer = new RoleServer(this);
    }
}

// a role as the game server keeps it; each job family's file adds what it keeps of the role (partial ServerRole)
public partial class ServerRole
{
    public int mDBID;
    public string mName;
    public int mGender;
    // occupation * 100 + occupation level (CHAR_PROFESSION): the role's CharBase row
    public int mProfession;
    public int mLevel;
    public int mMaxHp;
    public int mExp;
    public int mGold;
    public int mDiamond;
    // vitality (PhysicalPower), counted as at mPowerTime (unix seconds)
    public int mPower;
    public long mPowerTime;
    public int mSkillPoint;
    public long mRegisterTime;
    // its character in the scene it plays in (SC_CreateMainCharacter ID)
    public int mObjectID;
    // when its client last said it is there (CS_HeartBeat)
    public DateTime mHeartBeatTime;
    // what it carries: ITEM_INDEX, ITEM_NUM, EXPIRE_TIME (RoleItemData.SetItemData)
    public NiceTable mItemTable = new NiceTable();
    // its friends (FriendServer)
    public List<ServerRole> mFriendList = new List<ServerRole>();
    // the diamonds it bought (a payment answers unpaid: none) and its records of the welfare activities it takes
    // part in (CashServer): ID (CashConfig's ACT_ID), START_TIME, END_TIME, SIGN, DATA
    public int mBuyDiamond;
    public NiceTable mCashTable = new NiceTable();

    public ServerRole()
    {
        mItemTable.SetField("ITEM_INDEX", FIELD_TYPE.FIELD_INT, 0);
        mItemTable.SetField("ITEM_NUM", FIELD_TYPE.FIELD_INT, 1);
        mItemTable.SetField("EXPIRE_TIME", FIELD_TYPE.FIELD_INT, 2);
        mCashTable.SetField("ID", FIELD_TYPE.FIELD_INT, 0);
        mCashTable.SetField("START_TIME", FIELD_TYPE.FIELD_INT, 1);
        mCashTable.SetField("END_TIME", FIELD_TYPE.FIELD_INT, 2);
        mCashTable.SetField("SIGN", FIELD_TYPE.FIELD_INT, 3);
        mCashTable.SetField("DATA", FIELD_TYPE.FIELD_NICEDATA, 4);
    }
}

public class RoleServer
{
    // the main town (SceneConfig row) that a role enters, and its line
    public const int TOWN_SCENE_INDEX = 1;
    public const int TOWN_THREAD_CODE = 1;
    // the life of a new role
    public const int NEW_ROLE_MAX_HP = 1000;
    // vitality: at most, and the seconds that one more point takes (PhysicalPower)
    public const int POWER_MAX = 100;
    public const int POWER_INTERVAL = 300;
    // the tables of PLAYER_DATA that a role has no rows of yet: equipment, titles, pets, stages, chapters,
    // activities, lotteries, period quotas
    static readonly CS_RequestRoleData.PLAYER_DATA[] EMPTY_TABLES = {
        CS_RequestRoleData.PLAYER_DATA.EQUIP_DATA, CS_RequestRoleData.PLAYER_DATA.TITLE,
        CS_RequestRoleData.PLAYER_DATA.PET_DATA, CS_RequestRoleData.PLAYER_DATA.STAGE_DATA,
        CS_RequestRoleData.PLAYER_DATA.STAGE_MAP, CS_RequestRoleData.PLAYER_DATA.ACTIVE_DATA,
        CS_RequestRoleData.PLAYER_DATA.LOTTERY_DATA, CS_RequestRoleData.PLAYER_DATA.PERIOD_INT_QUOTA };

    GameServer mServer;
    // account name -> its roles, in the order created (the slots 1..3 of the role list)
    Dictionary<string, List<ServerRole>> mAccountRoleMap = new Dictionary<string, List<ServerRole>>();
    // the role each connection plays, since it asked for its data
    Dictionary<GameClientNet, ServerRole> mPlayingRoleMap = new Dictionary<GameClientNet, ServerRole>();
    int mLastDBID = 0;
    int mLastObjectID = 0;

    // fills a job's part of the PLAYER_DATA that a role's client gets when it enters (its tables: equipment, pets, ...)
    public delegate void PlayerDataFunction(ServerRole role, ArrayNiceData playerData);
    public PlayerDataFunction mPlayerDataFunction = null;

    public RoleServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_QuestEnterGame", RoleList);
        server.Register("CS_RequestCreateMainRole", CreateMainRole);
        server.Register("CS_RequestRoleData", RoleData);
        server.RegisterEvent("CS_HeartBeat", HeartBeat);
        // the client reads this one's data by name and by number (SC_CreateActive : tArrayDataNetEvent)
        server.mEventCenter.RegisterEvent("SC_CreateActive", new DefineFactory<tArrayDataNetEvent>());
    }

    public List<ServerRole> GetRoleList(string account)
    {
        List<ServerRole> roleList;
        if (!mAccountRoleMap.TryGetValue(account, out roleList))
        {
            roleList = new List<ServerRole>();
            mAccountRoleMap.Add(account, roleList);
        }
        return roleList;
    }

    public ServerRole GetPlayingRole(GameClientNet client)
    {
        ServerRole role;
        mPlayingRoleMap.TryGetValue(client, out role);
        return role;
    }

    // whether a connected client plays the role
    public bool IsPlaying(ServerRole role)
    {
        return GetClient(role) != null;
    }

    // the connection that plays the role, or null
    public GameClientNet GetClient(ServerRole role)
    {
        foreach (KeyValuePair<GameClientNet, ServerRole> playing in mPlayingRoleMap)
        {
            if (playing.Value == role && playing.Key.IsConnected())
            {
                return playing.Key;
            }
        }
        return null;
    }

    // the roles that connected clients play, each once
    public List<ServerRole> GetPlayingRoleList()
    {
        List<ServerRole> roleList = new List<ServerRole>();
        foreach (KeyValuePair<GameClientNet, ServerRole> playing in mPlayingRoleMap)
        {
            if (playing.Key.IsConnected() && !roleList.Contains(playing.Value))
            {
                roleList.Add(playing.Value);
            }
        }
        return roleList;
    }

    // sends the event to the client that plays the role (none: nothing is sent); frees it
    public void Send(ServerRole role, tEvent evt)
    {
        GameClientNet client = GetClient(role);
        if (client != null)
        {
            client.SendEvent(evt);
        }
        evt.Free();
    }

    // tells the role's client its gold, diamonds, level, experience, vitality, skill points and honour (SC_CharSelf), after
    // a rule changed them
    public void SendRoleChanged(ServerRole role)
    {
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_CharSelf");
        evt.set("ID", role.mObjectID);
        evt.set("GOLD", role.mGold);
        evt.set("DIAMOND", role.mDiamond);
        evt.set("LEVEL", role.mLevel);
        evt.set("EXP", role.mExp);
        evt.set("SP", role.mSkillPoint);
        evt.set("POWER", role.mPower);
        evt.set("POWER_FRUSH_TIME", role.mPowerTime);
        evt.set("HORNOR_POINT", role.mPVPHonor);
        Send(role, evt);

        // its character's level (SC_CharPublic: a higher LEVEL raises it, with its life), to its client and the others in
        // the town
        Action<tEvent> charPublic = publicEvt =>
        {
            publicEvt.set("ID", role.mObjectID);
            publicEvt.set("LEVEL", role.mLevel);
            publicEvt.set("HP", role.mMaxHp);
        };
        tEvent selfPublic = mServer.mEventCenter.StartDefaultEvent("SC_CharPublic");
        charPublic(selfPublic);
        Send(role, selfPublic);
        mServer.mTownSceneServer.SendToOthers(role, "SC_CharPublic", charPublic);
    }

    // the role's experience grows; each level's LEVEL_EXP (LevelExp) reached raises its level, up to the table's last
    public void AddExp(ServerRole role, int exp)
    {
        role.mExp += exp;
        DataRecord levelExp;
        while ((levelExp = DataCenter.mLevelExp.GetRecord(role.mLevel)) != null
            && DataCenter.mLevelExp.GetRecord(role.mLevel + 1) != null && role.mExp >= (int)levelExp["LEVEL_EXP"])
        {
            role.mExp -= (int)levelExp["LEVEL_EXP"];
            ++role.mLevel;
        }
    }

    // the items (ItemConfig) that the role carries: ITEM_NUM of its record, 0 without one
    public int GetItemCount(ServerRole role, int itemIndex)
    {
        DataRecord record = role.mItemTable.GetRecord(itemIndex);
        return record == null ? 0 : (int)record["ITEM_NUM"];
    }

    // the role gets the items, and its client is told (SC_AddItem)
    public void AddItem(ServerRole role, int itemIndex, int num)
    {
        DataRecord record = role.mItemTable.GetRecord(itemIndex);
        if (record == null)
        {
            record = role.mItemTable.CreateRecord(itemIndex);
            record.set("EXPIRE_TIME", 0);
        }
        record.set("ITEM_NUM", GetItemCount(role, itemIndex) + num);
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_AddItem");
        evt.set("ITEM_INDEX", itemIndex);
        evt.set("NUM", num);
        Send(role, evt);
    }

    // the role gives up the items if it carries that many (else false, nothing changes), and its client is told
    // (SC_RemoveItem)
    public bool RemoveItem(ServerRole role, int itemIndex, int num)
    {
        if (GetItemCount(role, itemIndex) < num)
        {
            return false;
        }
        role.mItemTable.GetRecord(itemIndex).set("ITEM_NUM", GetItemCount(role, itemIndex) - num);
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_RemoveItem");
        evt.set("ITEM_INDEX", itemIndex);
        evt.set("NUM", num);
        Send(role, evt);
        return true;
    }

    public ServerRole FindRole(string name)
    {
        foreach (List<ServerRole> roleList in mAccountRoleMap.Values)
        {
            foreach (ServerRole role in roleList)
            {
                if (role.mName == name)
                {
                    return role;
                }
            }
        }
        return null;
    }

    public ServerRole FindRole(int dbid)
    {
        foreach (List<ServerRole> roleList in mAccountRoleMap.Values)
        {
            ServerRole role = roleList.Find(r => r.mDBID == dbid);
            if (role != null)
            {
                return role;
            }
        }
        return null;
    }

    // the account's roles beside a successful enter: DBID_i, NAME_i, LEVEL_i, OCCUPATION_i, IS_GUIDED_i (i = slot);
    // the stand-in has no first-guide stage, so every role counts as guided and asks for its data (CS_RequestRoleData)
    void RoleList(GameClientNet client, tEvent request, tEvent resp)
    {
        if ((int)resp["INFOTYPE"] != (int)LOGIN_INFO.eLogin_Succeed)
        {
            return;
        }
        List<ServerRole> roleList = GetRoleList(client.mAccount.mName);
        for (int i = 0; i < roleList.Count; ++i)
        {
            string slot = (i + 1).ToString();
            resp.set("DBID_" + slot, roleList[i].mDBID);
            resp.set("NAME_" + slot, roleList[i].mName);
            resp.set("LEVEL_" + slot, roleList[i].mLevel);
            resp.set("OCCUPATION_" + slot, roleList[i].mProfession);
            resp.set("IS_GUIDED_" + slot, 1);
        }
    }

    // the client in the game says every few seconds that it is there (TM_TickTestNet); it reads no answer
    void HeartBeat(GameClientNet client, tEvent evt)
    {
        ServerRole role = GetPlayingRole(client);
        if (role != null)
        {
            role.mHeartBeatTime = DateTime.UtcNow;
        }
    }

    // INFOTYPE: INFO_NAME_EXIST when a role has the name, else INFO_SUCCESSED with DBID and REGISTER_TIME
    void CreateMainRole(GameClientNet client, tEvent request, tEvent resp)
    {
        string name = (string)request["NAME"];
        if (FindRole(name) != null)
        {
            resp.set("INFOTYPE", (int)INFO_TYPE.INFO_NAME_EXIST);
            return;
        }
        ServerRole role = new ServerRole();
        role.mDBID = ++mLastDBID;
        role.mName = name;
        role.mGender = (int)request["GENDER"];
        role.mProfession = (int)request["OCCUPATION"] * 100 + 1;
        role.mLevel = (int)request["LEVEL"];
        role.mMaxHp = NEW_ROLE_MAX_HP;
        role.mGold = mServer.GetIntSetting("NEW_ROLE_GOLD");
        role.mDiamond = mServer.GetIntSetting("NEW_ROLE_DIAMOND");
        role.mPower = POWER_MAX;
        role.mRegisterTime = new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds();
        role.mPowerTime = role.mRegisterTime;
        // NEW_ROLE_ITEMS: ITEM_INDEX:ITEM_NUM, ...
        foreach (string item in mServer.GetSetting("NEW_ROLE_ITEMS").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] indexNum = item.Split(':');
            DataRecord record = role.mItemTable.CreateRecord(int.Parse(indexNum[0]));
            record.set("ITEM_NUM", int.Parse(indexNum[1]));
            record.set("EXPIRE_TIME", 0);
        }
        GetRoleList(client.mAccount.mName).Add(role);
        LOG.log("Role created > " + name + " of " + client.mAccount.mName);

        resp.set("INFOTYPE", (int)INFO_TYPE.INFO_SUCCESSED);
        resp.set("DBID", role.mDBID);
        resp.set("REGISTER_TIME", role.mRegisterTime);
    }

    // RESULT, PUBLIC_DATA and PLAYER_DATA (CS_RequestRoleData.PLAYER_DATA) of the role in slot INDEX; then the role
    // goes to the town: SC_SceneTeleport, SC_CreateMainCharacter, SC_CreateActive
    public void RoleData(GameClientNet client, tEvent request, tEvent resp)
    {
        List<ServerRole> roleList = GetRoleList(client.mAccount.mName);
        int index = (int)request["INDEX"];
        if (index < 1 || index > roleList.Count)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        ServerRole role = roleList[index - 1];
        mPlayingRoleMap[client] = role;
        ArrayNiceData playerData = new ArrayNiceData();
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ID, role.mDBID);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.NAME, role.mName);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GENDER, role.mGender);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.OCCUPATION, role.mProfession);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.LEVEL, role.mLevel);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.EXP, role.mExp);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GOLD, role.mGold);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.DIAMOND, role.mDiamond);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.POWER, role.mPower);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.POWER_FRUSH_TIME, role.mPowerTime);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.SP, role.mSkillPoint);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.REGISTER_TIME, role.mRegisterTime);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ITEM_DATA, role.mItemTable);
        foreach (CS_RequestRoleData.PLAYER_DATA table in EMPTY_TABLES)
        {
            playerData.set((int)table, new NiceTable());
        }
        if (mPlayerDataFunction != null)
        {
            mPlayerDataFunction(role, playerData);
        }
        DataBuffer data = new DataBuffer(1024);
        playerData.serialize(ref data);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        // no team, guild, mail or friend invitation yet: all of PUBLIC_DATA reads 0
        resp.set("PUBLIC_DATA", new NiceData());
        resp.set("PLAYER_DATA", data);
        resp.set("POWER_MAX", POWER_MAX);
        resp.set("POWER_INTERVAL", POWER_INTERVAL);

        int objectID = ++mLastObjectID;
        role.mObjectID = objectID;
        client.mAfterAnswerList.Add(TownTeleport());

        // its attributes (what it wears adds to them: EquipServer) and fight power
        NiceData attribute = mServer.mBattleServer.RoleFightData(role);
        int maxHp = (int)attribute[CHAR_ATTR_INDEX.ATTR_MAX_HP.ToString()];
        tEvent character = mServer.mEventCenter.StartDefaultEvent("SC_CreateMainCharacter");
        character.set("ID", objectID);
        character.set("DBID", role.mDBID);
        character.set("NAME", role.mName);
        character.set("GENDER", role.mGender);
        character.set("CONFIG", role.mProfession);
        character.set("LEVEL", role.mLevel);
        character.set("MAX_HP", maxHp);
        character.set("HP", maxHp);
        character.set("CAMP", BattleServer.ROLE_CAMP);
        attribute.set("FIGHT_POWER", mServer.mEquipServer.GetFightPower(role));
        attribute.set("OCCUPATION", role.mProfession);
        character.set("DATA", attribute);
        client.mAfterAnswerList.Add(character);

        client.mAfterAnswerList.Add(TownActive(role));
    }

    // the role's client goes back to the town (from a fight): the scene, then the role in it
    public void EnterTown(GameClientNet client, ServerRole role)
    {
        client.mAfterAnswerList.Add(TownTeleport());
        client.mAfterAnswerList.Add(TownActive(role));
    }

    tEvent TownTeleport()
    {
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", TOWN_SCENE_INDEX);
        teleport.set("THREAD_CODE", TOWN_THREAD_CODE);
        return teleport;
    }

    tEvent TownActive(ServerRole role)
    {
        tEvent active = mServer.mEventCenter.StartDefaultEvent("SC_CreateActive");
        active.set("PLAYER_ID", role.mObjectID);
        active.set("PLAYER_MAXHP", (int)mServer.mBattleServer.RoleAttr(role)[(int)CHAR_ATTR_INDEX.ATTR_MAX_HP]);
        return active;
    }
}
