// Stands in for the game server's town NPCs and tasks: the NPCs that stand in the town (NpcConfig: each one's
// TreasureMapRealm row and place; SC_NPCList), and the main task line of TaskConfig: a role holds one task at a time,
// given as soon as its level allows (SC_NotifyAcceptedTask), the next one that its level allows waits on its giver
// (CS_RequestCanAcceptTaskTable); a task is done when the role comes to the task's NPC (CS_ActiveMove,
// CS_SyncPosition), and its award is given (SC_NodifyTaskFinish, then the award's changes); a task apart from the line
// (TaskConfig's SIDE_TASK) is held when a job gives it (AcceptTask), and the job hears when it is done
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public TaskServer mTaskServer = null;

    partial void RegisterTaskServer()
    {
        mTaskServer = new TaskServer(this);
    }
}

public partial class ServerRole
{
    // TaskConfig's tasks that it holds and that it has done
    public List<int> mAcceptedTaskList = new List<int>();
    public List<int> mFinishedTaskList = new List<int>();
}

public class TaskServer
{
    // the client numbers the NPCs of SC_NPCList as it makes them, the first free id from this one down
    // (DailyActivity.CreateActivityNpc)
    public const int FIRST_NPC_OBJECT_ID = -111;
    // the seconds that a town NPC stands (TIME: the client takes it away then)
    public const int NPC_STAND_SECONDS = 7 * 24 * 3600;
    // how near the role comes to the task's NPC to speak with it
    public const float TALK_DISTANCE = 200f;

    GameServer mServer;

    // hears of each task that a role finishes (a talent's or a class step's: GeniusServer)
    public delegate void TaskFinishedFunction(ServerRole role, int taskIndex);
    public TaskFinishedFunction mTaskFinishedFunction = null;

    public TaskServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestRoleData", SendNpcList);
        server.Register("CS_RequestTaskTable", TaskTable);
        server.Register("CS_RequestCanAcceptTaskTable", CanAcceptTaskTable);
        server.mTownSceneServer.mRoleMovedFunction += CheckTalk;
    }

    // the town's NPCs, in NpcConfig's order, as the role's client numbers them
    int GetNpcObjectID(int npcIndex)
    {
        int objectID = FIRST_NPC_OBJECT_ID;
        foreach (int index in DataCenter.mNpcConfig.GetAllRecord().Keys)
        {
            if (index == npcIndex)
            {
                return objectID;
            }
            --objectID;
        }
        return 0;
    }

    // the town's NPCs after the role enters (its data, back from a fight): RESULT_TABLE of NPC_INDEX (TreasureMapRealm),
    // NPC_ID, X, Y, TIME, TYPE
    public void SendNpcList(GameClientNet client, tEvent request, tEvent resp)
    {
        if ((int)resp["RESULT"] != (int)ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        NiceTable npcTable = new NiceTable();
        npcTable.LoadTableFromText("NPC_ID\tNPC_INDEX\tX\tY\tTIME\tTYPE\nINT\tINT\tINT\tINT\tINT\tINT\n");
        foreach (DataRecord npc in DataCenter.mNpcConfig.GetAllRecord().Values)
        {
            DataRecord record = npcTable.CreateRecord(npc.getIndex());
            record.set("NPC_INDEX", (int)npc["REALM"]);
            record.set("X", (int)npc["X"]);
            record.set("Y", (int)npc["Y"]);
            record.set("TIME", NPC_STAND_SECONDS);
            record.set("TYPE", 0);
        }
        tEvent npcList = mServer.mEventCenter.StartDefaultEvent("SC_NPCList");
        npcList.set("RESULT_TABLE", npcTable);
        client.mAfterAnswerList.Add(npcList);
    }

    // TASK_TABLE: the tasks the role holds, with the task its level allows now if it holds none
    void TaskTable(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        GiveNextTask(role, false);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TASK_TABLE", MakeTaskTable(role.mAcceptedTaskList, 0));
    }

    // TASK_TABLE: the task that the role's level allows and that it takes once it holds none
    void CanAcceptTaskTable(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        List<int> canAcceptList = new List<int>();
        DataRecord next = GetNextTask(role);
        if (next != null && role.mAcceptedTaskList.Count > 0)
        {
            canAcceptList.Add(next.getIndex());
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("TASK_TABLE", MakeTaskTable(canAcceptList, 0));
    }

    // the first task of TaskConfig's line that the role has not done nor holds, if its level allows it
    DataRecord GetNextTask(ServerRole role)
    {
        foreach (DataRecord task in DataCenter.mTaskConfig.GetAllRecord().Values)
        {
            if (!role.mFinishedTaskList.Contains(task.getIndex()) && !role.mAcceptedTaskList.Contains(task.getIndex())
                && !(bool)task["SIDE_TASK"])
            {
                return role.mLevel >= (int)task["LEVEL"] ? task : null;
            }
        }
        return null;
    }

    // a role that holds no task takes the next one its level allows; its client is told (SC_NotifyAcceptedTask)
    // when bNotify
    public void GiveNextTask(ServerRole role, bool bNotify)
    {
        DataRecord task = GetNextTask(role);
        if (task == null || role.mAcceptedTaskList.Count > 0)
        {
            return;
        }
        AcceptTask(role, task.getIndex(), bNotify);
    }

    // the role holds the task (one of the line, or a SIDE_TASK that its job gives); its client is told
    // (SC_NotifyAcceptedTask) when bNotify
    public void AcceptTask(ServerRole role, int taskIndex, bool bNotify)
    {
        role.mAcceptedTaskList.Add(taskIndex);
        LOG.log("Task accepted > " + role.mName + " " + taskIndex.ToString());
        if (bNotify)
        {
            tEvent accepted = mServer.mEventCenter.StartDefaultEvent("SC_NotifyAcceptedTask");
            accepted.set("TASK_TABLE", MakeTaskTable(new List<int> { taskIndex }, 1));
            mServer.mRoleServer.Send(role, accepted);
        }
    }

    // the tasks as the client reads them (ClientTaskData): NAME task_<TaskConfig index>, LABLE, CONDI_INFO, NUM_INFO,
    // TYPE, DATA (its giver NPCID_GETTASK and the NPC to speak with, DIALOGUE_DOTASK at NPC_POS_X, NPC_POS_Y);
    // recordIndex > 0: the one task under that index
    NiceTable MakeTaskTable(List<int> taskList, int recordIndex)
    {
        NiceTable taskTable = new NiceTable();
        taskTable.LoadTableFromText("INDEX\tNAME\tLABLE\tCONDI_INFO\tNUM_INFO\tTYPE\tDATA\nINT\tSTRING\tSTRING\tSTRING\tSTRING\tINT\tNICEDATA\n");
        foreach (int taskIndex in taskList)
        {
            DataRecord task = DataCenter.mTaskConfig.GetRecord(taskIndex);
            DataRecord npc = DataCenter.mNpcConfig.GetRecord((int)task["NPC"]);
            NiceData data = new NiceData();
            data.set("NPCID_GETTASK", GetNpcObjectID((int)task["GIVER"]));
            data.set("DIALOGUE_DOTASK", GetNpcObjectID((int)task["NPC"]).ToString());
            data.set("NPC_POS_X", (int)npc["X"]);
            data.set("NPC_POS_Y", (int)npc["Y"]);
            data.set("Task_DESCRIBE", (string)task["DESCRIBE"]);
            DataRecord record = taskTable.CreateRecord(recordIndex > 0 ? recordIndex : taskIndex);
            record.set("NAME", "task_" + taskIndex.ToString());
            record.set("LABLE", (string)task["NAME"]);
            record.set("CONDI_INFO", string.Empty);
            record.set("NUM_INFO", string.Empty);
            record.set("TYPE", (int)ClientTask.TaskType.MainTask);
            record.set("DATA", data);
        }
        return taskTable;
    }

    // the role stands at its town position now: the task whose NPC it came to is done
    void CheckTalk(ServerRole role)
    {
        foreach (int taskIndex in role.mAcceptedTaskList.ToArray())
        {
            DataRecord npc = DataCenter.mNpcConfig.GetRecord((int)DataCenter.mTaskConfig.GetData(taskIndex, "NPC"));
            double distance = Math.Sqrt(Math.Pow(role.mTownX - (int)npc["X"], 2) + Math.Pow(role.mTownY - (int)npc["Y"], 2));
            if (distance <= TALK_DISTANCE)
            {
                FinishTask(role, taskIndex);
            }
        }
    }

    // the role has done the task: its client is told, it gets the award (REWARD_TYPE_i, REWARD_ID_i, REWARD_COUNT_i:
    // RESOURCE_TYPE's gold, diamonds, experience or items) and the next task
    void FinishTask(ServerRole role, int taskIndex)
    {
        role.mAcceptedTaskList.Remove(taskIndex);
        role.mFinishedTaskList.Add(taskIndex);
        LOG.log("Task finished > " + role.mName + " " + taskIndex.ToString());
        tEvent finish = mServer.mEventCenter.StartDefaultEvent("SC_NodifyTaskFinish");
        finish.set("TASK_NAME", "task_" + taskIndex.ToString());
        finish.set("RESULT", true);
        mServer.mRoleServer.Send(role, finish);

        DataRecord task = DataCenter.mTaskConfig.GetRecord(taskIndex);
        int oldLevel = role.mLevel;
        for (int i = 1; i <= 3; ++i)
        {
            int count = (int)task["REWARD_COUNT_" + i.ToString()];
            switch ((RESOURCE_TYPE)(int)task["REWARD_TYPE_" + i.ToString()])
            {
                case RESOURCE_TYPE.RESOURCE_GOLD:
                    role.mGold += count;
                    break;
                case RESOURCE_TYPE.RESOURCE_DIAMOND:
                    role.mDiamond += count;
                    break;
                case RESOURCE_TYPE.RESOURCE_EXP:
                    mServer.mRoleServer.AddExp(role, count);
                    break;
                case RESOURCE_TYPE.RESOURCE_ITEM:
                    mServer.mRoleServer.AddItem(role, (int)task["REWARD_ID_" + i.ToString()], count);
                    break;
            }
        }
        mServer.mRoleServer.SendRoleChanged(role);
        mServer.mTownServer.NotifyLevelReached(role, oldLevel);
        if (mTaskFinishedFunction != null)
        {
            mTaskFinishedFunction(role, taskIndex);
        }
        GiveNextTask(role, true);
    }
}
