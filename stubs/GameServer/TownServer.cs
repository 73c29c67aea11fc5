// Stands in for the game server's answers to the main window: the GM command (a role's level, skill points,
// experience and items), the functions that a role's level opens (Function; the client tells each change with
// CS_NotifyOpenFunction), and the notices to every player (SC_NotifyNotice: a level reached that NoticeConfig names,
// the operator's GM notice)
using System.Collections.Generic;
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
        server.RegisterEvent("CS_NotifyOpenFunction", NotifyOpenFunction);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    // GUIDE_ID2: the open functions; a role that enters the first time has those that its level opens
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
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GUIDE_ID2, role.mOpenFunctionMask);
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

    // every player hears of the levels above oldLevel up to the role's that NoticeConfig has a level notice of
    void NotifyLevelReached(ServerRole role, int oldLevel)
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
