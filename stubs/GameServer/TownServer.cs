// Stands in for the game server's answers to the main window: the GM command (a role's level, skill points,
// experience, items and equipment), the functions that a role's level opens (Function; the client tells each change
// with CS_NotifyOpenFunction), the role's guide (the client tells the next one with CS_ChangedGuideID), the notices to
// every player (SC_NotifyNotice: a level reached that NoticeConfig names, the operator's GM notice), and vitality: its
// recovery, and the vitality bought with diamonds (PhyPowerBuy)
using System;
using DataTable;
using Logic;

public partial class GameServer
{
    public TownServer mTownServer = null;

    partial void RegisterTownServer()
    {
        mTownServer = new TownServer(this);
    }
}

public partial class ServerRole
{
    // the functions open to it, a bit each by Function's INDEX (OpenFunction), as its client last told; -1: not yet
    public long mOpenFunctionMask = -1;
    // its guide (Guide: INDEX = guide id x 100 + step), as its client last told; 0: the first
    public int mGuideID;
    // the times it bought vitality on the day mPowerBuyDay (days since 1970)
    public int mPowerBuyCount;
    public long mPowerBuyDay;
}

public class TownServer
{
    GameServer mServer;

    public TownServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_GM_SetRoleLevel", SetRoleLevel);
        server.Register("CS_GM_SetSkillPoint", SetSkillPoint);
        server.Register("CS_GM_AddExp", AddExp);
        server.Register("CS_GM_AddItem", AddItem);
        server.Register("CS_GM_AddEquip", AddEquip);
        server.RegisterEvent("CS_NotifyOpenFunction", NotifyOpenFunction);
        server.RegisterEvent("CS_ChangedGuideID", ChangedGuideID);
        server.Register("CS_RequestBuyPhyPower", BuyPhyPower);
        server.RegisterEvent("CS_RequestPhyPower", RequestPhyPower);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    // GUIDE_ID: the role's guide; GUIDE_ID2: the open functions; a role that enters the first time has those that its level opens
    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        if (role.mOpenFunctionMask < 0)
        {
            role.mOpenFunctionMask = 0;
            foreach (DataRecord record in DataCenter.mFunctionTable.GetAllRecord().Values)
            {
                if ((int)record["LEVEL"] <= role.mLevel && (int)record["SCENE"] <= 0)
                {
                    role.mOpenFunctionMask |= 1L << record.getIndex();
                }
            }
        }
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUIDE_ID, role.mGuideID);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUIDE_ID2, role.mOpenFunctionMask);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.POWER_BUY_COUNT, GetPowerBuyCount(role));
    }

    // the times the role bought vitality today
    int GetPowerBuyCount(ServerRole role)
    {
        long today = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
        if (role.mPowerBuyDay != today)
        {
            role.mPowerBuyDay = today;
            role.mPowerBuyCount = 0;
        }
        return role.mPowerBuyCount;
    }

    // the vitality recovered since mPowerTime, a point each POWER_INTERVAL up to POWER_MAX, as PhysicalPower counts;
    // at POWER_MAX or above it counts from now
    public void UpdatePower(ServerRole role)
    {
        long now = new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds();
        if (role.mPower < RoleServer.POWER_MAX)
        {
            long points = (now - role.mPowerTime) / RoleServer.POWER_INTERVAL;
            role.mPower = (int)Math.Min(RoleServer.POWER_MAX, role.mPower + points);
            role.mPowerTime += points * RoleServer.POWER_INTERVAL;
        }
        if (role.mPower >= RoleServer.POWER_MAX)
        {
            role.mPowerTime = now;
        }
    }

    // the client asks for its vitality now (POWER: what it counts): it is told the server's where the two differ (told
    // the same, it would ask again at once)
    void RequestPhyPower(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            UpdatePower(role);
            if (role.mPower != (int)evt["POWER"])
            {
                mServer.mRoleServer.SendRoleChanged(role);
            }
        }
    }

    // the role's next purchase of today: its PhyPowerBuy price in diamonds for its vitality, as many a day as its VIP
    // level's ENERGY_BUY (VIPConfig, by VIP level + 1; the stand-in's roles are VIP 0)
    void BuyPhyPower(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        if (role == null)
        {
            return;
        }
        int buyCount = GetPowerBuyCount(role) + 1;
        int cost = GameCommon.GetPhyPowerBuyCostInBuyCount(buyCount);
        DataRecord vip = DataCenter.mVIPConfig.GetRecord(1);
        if (vip == null || buyCount > (int)vip["ENERGY_BUY"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MAX_POWER_BUY_COUNT);
            return;
        }
        if (role.mDiamond < cost)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
            return;
        }
        UpdatePower(role);
        role.mDiamond -= cost;
        role.mPower += GameCommon.GetPhyPowerBuyInBuyCount(buyCount);
        role.mPowerBuyCount = buyCount;
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // FUN_INDEX opened or closed (IS_OPEN)
    void NotifyOpenFunction(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int index = (int)evt["FUN_INDEX"];
        if (role == null || index < 0 || index > 63)
        {
            return;
        }
        if ((bool)evt["IS_OPEN"])
        {
            role.mOpenFunctionMask |= 1L << index;
        }
        else
        {
            role.mOpenFunctionMask &= ~(1L << index);
        }
    }

    // the role's guide is over: GUIDE_ID, the next one, is where it goes on at its next login
    void ChangedGuideID(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            role.mGuideID = (int)evt["GUIDE_ID"];
        }
    }

    // the playing role, or null with RESULT ERROR_ROLE_NOTEXIST
    ServerRole GetRole(GameClientNet client, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_NONE));
        return role;
    }

    // LEVEL: a level of LevelExp, from its start
    void SetRoleLevel(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        int level = (int)request["LEVEL"];
        if (role == null)
        {
            return;
        }
        if (DataCenter.mLevelExp.GetRecord(level) == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        int oldLevel = role.mLevel;
        role.mLevel = level;
        role.mExp = 0;
        mServer.mRoleServer.SendRoleChanged(role);
        NotifyLevelReached(role, oldLevel);
        mServer.mTaskServer.GiveNextTask(role, true);
    }

    void SetSkillPoint(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        int skillPoint = (int)request["SKILL_POINT"];
        if (role == null)
        {
            return;
        }
        if (skillPoint < 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        role.mSkillPoint = skillPoint;
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // EXP more experience, with the levels that it reaches
    void AddExp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        int exp = (int)request["EXP"];
        if (role == null)
        {
            return;
        }
        if (exp <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        int oldLevel = role.mLevel;
        mServer.mRoleServer.AddExp(role, exp);
        mServer.mRoleServer.SendRoleChanged(role);
        NotifyLevelReached(role, oldLevel);
        mServer.mTaskServer.GiveNextTask(role, true);
    }

    // COUNT of the item ID (ItemConfig)
    void AddItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        int itemIndex = (int)request["ID"];
        int count = (int)request["COUNT"];
        if (role == null)
        {
            return;
        }
        if (DataCenter.mItemConfig.GetRecord(itemIndex) == null || count <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_ITEM);
            return;
        }
        mServer.mRoleServer.AddItem(role, itemIndex, count);
    }

    // COUNT pieces (one without it) of the equipment ID (EquipConfig)
    void AddEquip(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = GetRole(client, resp);
        int equipIndex = (int)request["ID"];
        if (role == null)
        {
            return;
        }
        if (DataCenter.mEquipConfig.GetRecord(equipIndex) == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP);
            return;
        }
        for (int i = Math.Max(1, (int)request["COUNT"]); i > 0; --i)
        {
            mServer.mEquipServer.AddEquip(role, equipIndex);
        }
    }

    // every player hears of the levels above oldLevel up to the role's that NoticeConfig has a level notice of
    public void NotifyLevelReached(ServerRole role, int oldLevel)
    {
        foreach (DataRecord record in DataCenter.mNotifyConfig.GetAllRecord().Values)
        {
            int level = (int)record["PARAM1"];
            if ((int)record["TYPE"] == (int)NOTICE_TYPE.NOTICE_LEVEL_UP && level > oldLevel && level <= role.mLevel)
            {
                NiceData data = new NiceData();
                data.set("GM", false);
                data.set("PLAYER_ID", role.mDBID);
                data.set("PLAYER_NAME", role.mName);
                data.set("RESULT", level);
                SendNotice(record.getIndex(), data);
            }
        }
    }

    // the operator's notice to every player (NotifyGMWindow)
    public void SendGMNotice(string text)
    {
        NiceData data = new NiceData();
        data.set("GM", true);
        data.set("TEXT", text);
        SendNotice(0, data);
    }

    void SendNotice(int index, NiceData data)
    {
        foreach (ServerRole role in mServer.mRoleServer.GetPlayingRoleList())
        {
            tEvent notice = mServer.mEventCenter.StartDefaultEvent("SC_NotifyNotice");
            notice.set("INDEX", index);
            notice.set("DATA", data);
            mServer.mRoleServer.Send(role, notice);
        }
    }
}
