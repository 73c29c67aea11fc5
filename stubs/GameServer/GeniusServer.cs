// Stands in for the game server's talents of a role (GeniusConfig's rows of its occupation) and its class steps
// (OccupationtTransfer): a talent is active once its sub-occupation, LEARN_LEVEL and a PRE_ID_1 of PRE_LEVEL_1 are
// reached; it is learnt then, or with the task of its UNLOCK_TASK done (a TaskConfig SIDE_TASK); its levels cost the
// role's talent points (PTP, prestige: its CONSUME) at LEARN_LEVEL + LEARN_LEVEL_UP a level; a class step's task
// (PROFESSION_QUEST) is given once its PRE_TALENT reaches PRE_TALENT_LEVEL, and done, raises the role's occupation level
using DataTable;
using Logic;

public partial class GameServer
{
    public GeniusServer mGeniusServer = null;

    partial void RegisterGeniusServer()
    {
        mGeniusServer = new GeniusServer(this);
    }
}

public partial class ServerRole
{
    // its talent points (prestige), from GameServer.txt's NEW_ROLE_TALENT_POINT at first
    public int mTalentPoint = -1;
    // its talents (RoleTalentData.SetRoleTalent): ID, LEVEL, ACTIVE_STATE (UNLOCKING: its task held, UNLOCKED: learnt)
    public NiceTable mGeniusTable = GeniusServer.NewGeniusTable();
}

public class GeniusServer
{
    public const int UNLOCKING = 2;
    public const int UNLOCKED = 3;

    GameServer mServer;

    public GeniusServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestGeniusLevelUp", LevelUp);
        server.Register("CS_RequestGeniusUnlock", Unlock);
        server.Register("CS_RequestUpgradeClassStep", UpgradeClassStep);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
        server.mTaskServer.mTaskFinishedFunction += TaskFinished;
    }

    public static NiceTable NewGeniusTable()
    {
        NiceTable table = new NiceTable();
        table.SetField("ID", FIELD_TYPE.FIELD_INT, 0);
        table.SetField("LEVEL", FIELD_TYPE.FIELD_INT, 1);
        table.SetField("ACTIVE_STATE", FIELD_TYPE.FIELD_INT, 2);
        return table;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GENIUS, role.mGeniusTable);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.PTP, GetTalentPoint(role));
    }

    public int GetTalentPoint(ServerRole role)
    {
        if (role.mTalentPoint < 0)
        {
            role.mTalentPoint = mServer.GetIntSetting("NEW_ROLE_TALENT_POINT");
        }
        return role.mTalentPoint;
    }

    // its client is told the role's talent points (SC_CharSelf's PTP)
    void SendTalentPoint(ServerRole role)
    {
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_CharSelf");
        evt.set("ID", role.mObjectID);
        evt.set("PTP", GetTalentPoint(role));
        mServer.mRoleServer.Send(role, evt);
    }

    // the role's record of the talent, made at level 0 when it has none
    DataRecord GetGenius(ServerRole role, int id)
    {
        DataRecord genius = role.mGeniusTable.GetRecord(id);
        if (genius == null)
        {
            genius = role.mGeniusTable.CreateRecord(id);
            genius.set("LEVEL", 0);
            genius.set("ACTIVE_STATE", 0);
        }
        return genius;
    }

    int GetLevel(ServerRole role, int id)
    {
        DataRecord genius = role.mGeniusTable.GetRecord(id);
        return genius == null ? 0 : (int)genius["LEVEL"];
    }

    // a talent of the role's occupation whose sub-occupation, level and first pre talent the role has reached
    bool IsActive(ServerRole role, DataRecord config)
    {
        int preID = (int)config["PRE_ID_1"];
        return (int)config["OCCUPATION"] == role.mProfession / 100 && (int)config["SUB_OCCUPATION"] <= role.mProfession % 100
            && role.mLevel >= (int)config["LEARN_LEVEL"]
            && (preID == 0 || IsLearnt(role, DataCenter.mGeniusConfig.GetRecord(preID)) && GetLevel(role, preID) >= (int)config["PRE_LEVEL_1"]);
    }

    // active, and without a task or with its task done
    bool IsLearnt(ServerRole role, DataRecord config)
    {
        DataRecord genius = config == null ? null : role.mGeniusTable.GetRecord(config.getIndex());
        return config != null && IsActive(role, config)
            && ((int)config["UNLOCK_TASK"] == 0 || genius != null && (int)genius["ACTIVE_STATE"] == UNLOCKED);
    }

    // ID one level up: learnt, below its MAX_LEVEL, the role of LEARN_LEVEL + LEARN_LEVEL_UP a level, for the talent
    // points of its CONSUME
    void LevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mGeniusConfig.GetRecord((int)request["ID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (config == null || !IsActive(role, config))
        {
            result = ERROR_CODE.ERROR_GENIUS_NOT_ACTIVE;
        }
        else if (!IsLearnt(role, config))
        {
            result = ERROR_CODE.ERROR_GENIUS_NOT_LEARN;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        int level = GetLevel(role, config.getIndex());
        int cost = (int)UICommon.GetFloatNumByFormula((string)config["CONSUME"], level);
        if (level >= (int)config["MAX_LEVEL"])
        {
            result = ERROR_CODE.ERROR_GENIUS_LEVEL_EXCCED;
        }
        else if (role.mLevel < (int)config["LEARN_LEVEL"] + level * (int)config["LEARN_LEVEL_UP"])
        {
            result = ERROR_CODE.ERROR_LOW_LEVEL;
        }
        else if (GetTalentPoint(role) < cost)
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_RESOURCE;
        }
        else
        {
            role.mTalentPoint -= cost;
            DataRecord genius = GetGenius(role, config.getIndex());
            genius.set("LEVEL", level + 1);
            genius.set("ACTIVE_STATE", UNLOCKED);
            SendTalentPoint(role);
        }
        resp.set("RESULT", (int)result);
    }

    // GENIUS_ID, active and not learnt, its UNLOCK_TASK given: TASK_ID, and its client told (SC_GeniusTaskRunning)
    void Unlock(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mGeniusConfig.GetRecord((int)request["GENIUS_ID"]);
        if (role == null || config == null || !IsActive(role, config))
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_GENIUS_NOT_ACTIVE));
            return;
        }
        DataRecord genius = GetGenius(role, config.getIndex());
        int task = (int)config["UNLOCK_TASK"];
        if (task == 0 || (int)genius["ACTIVE_STATE"] == UNLOCKED || role.mFinishedTaskList.Contains(task))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        if (role.mAcceptedTaskList.Contains(task))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TASK_INPROGRESS);
            return;
        }
        genius.set("ACTIVE_STATE", UNLOCKING);
        mServer.mTaskServer.AcceptTask(role, task, true);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TASK_ID", task);
        tEvent running = mServer.mEventCenter.StartDefaultEvent("SC_GeniusTaskRunning");
        running.set("GENIUS_ID", config.getIndex());
        client.mAfterAnswerList.Add(running);
    }

    // the class step after the role's whose task is ID: its PRE_TALENT of PRE_TALENT_LEVEL, the task given (TASK_ID),
    // or held already
    void UpgradeClassStep(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord step = role == null ? null : DataCenter.mOccupationTransfer.GetRecord(role.mProfession + 1);
        int task = (int)request["ID"];
        if (step == null || (int)step["PROFESSION_QUEST"] != task)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_INVALID_REQUEST));
            return;
        }
        if (role.mAcceptedTaskList.Contains(task))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_TASK_INPROGRESS);
            return;
        }
        if (GetLevel(role, (int)step["PRE_TALENT"]) < (int)step["PRE_TALENT_LEVEL"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_CONDITION_NOTMATCH);
            return;
        }
        mServer.mTaskServer.AcceptTask(role, task, true);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TASK_ID", task);
    }

    // a talent's task done: the talent is learnt (SC_GeniusTaskComplete); a class step's: the role's occupation level
    // is that step's (SC_OccupationTaskComplete)
    void TaskFinished(ServerRole role, int taskIndex)
    {
        foreach (DataRecord config in DataCenter.mGeniusConfig.GetAllRecord().Values)
        {
            DataRecord genius = role.mGeniusTable.GetRecord(config.getIndex());
            if ((int)config["UNLOCK_TASK"] == taskIndex && genius != null && (int)genius["ACTIVE_STATE"] == UNLOCKING)
            {
                genius.set("ACTIVE_STATE", UNLOCKED);
                genius.set("LEVEL", 0);
                tEvent complete = mServer.mEventCenter.StartDefaultEvent("SC_GeniusTaskComplete");
                complete.set("GENIUS_ID", config.getIndex());
                complete.set("TASK_ID", taskIndex);
                complete.set("STATE", 1);
                mServer.mRoleServer.Send(role, complete);
            }
        }
        DataRecord step = DataCenter.mOccupationTransfer.GetRecord(role.mProfession + 1);
        if (step != null && (int)step["PROFESSION_QUEST"] == taskIndex)
        {
            role.mProfession = step.getIndex();
            tEvent complete = mServer.mEventCenter.StartDefaultEvent("SC_OccupationTaskComplete");
            complete.set("OCCUPATION", role.mProfession);
            complete.set("STATE", 1);
            mServer.mRoleServer.Send(role, complete);
        }
    }
}
