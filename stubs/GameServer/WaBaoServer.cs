// Stands in for the game server's treasure digging (WABAO): begun from the activity's window (CS_RequestDailyActivityStart:
// refused below its LEVEL_OPEN or with today's NUM_FINISH used up), the role is given the task of digging at a place of the
// town drawn for it (SC_NotifyAcceptedTask: MOVE_TO_TARGET_POS at NPC_POS_X, NPC_POS_Y, which the client walks to and digs
// at: WaBaoAINode, WaBaoWindow); a role that holds it is sent to it again (RUN_TASK_NAME). Dug at that place
// (CS_RequestDailyActivityRunOnce: X, Y), the task is done and counted, and the dig brings up the activity's award (its
// AwardConfig row, the activity's ID: RESULT_TABLE) or, mMonsterPercent times in a hundred, a monster of the digging's
// TreasureMapRealm rows (those the client takes for the activity: DailyActivity.GetActivityIDTypeByTreasureMapConfigIndex),
// which stands at the place in the town (SC_DailyNPC) and leads to the digging again (WaBaoMonsterWindow, WaBaoNpcWindow).
// The team digging (WABAO_TEAM) is begun by a troop's leader with at least the activity's NUM_MIN members, each of them
// within the day's count: the leader digs, the members see it dig (TeamWindow) and each is counted and given what it brings
// up (SC_DailyActivityRunOnce)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public WaBaoServer mWaBaoServer = null;

    partial void RegisterWaBaoServer()
    {
        mWaBaoServer = new WaBaoServer(this);
    }
}

public partial class ServerRole
{
    // the digging's activity whose task it holds (0: none) and the place it digs at
    public int mWaBaoActivity;
    public int mWaBaoX;
    public int mWaBaoY;
}

public class WaBaoServer
{
    // the places drawn to dig at: within DIG_AREA_X of the town's entry, on the rows of the town's walk map (MapPath/main_town)
    // that are open from end to end
    public const int DIG_AREA_X = 1000;
    public static readonly int[] DIG_ROWS_Y = { -200, 150 };
    const string TASK_TABLE_FIELD = "INDEX\tNAME\tLABLE\tCONDI_INFO\tNUM_INFO\tTYPE\tDATA\nINT\tSTRING\tSTRING\tSTRING\tSTRING\tINT\tNICEDATA\n";
    // the chance in a hundred that a dig brings up a monster
    public int mMonsterPercent = 30;

    GameServer mServer;
    Random mRandom = new Random();
    // the digging monsters' object ids (DBID) in the town, one after another
    int mLastMonsterID = 900000;

    public WaBaoServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestDailyActivityStart", Start);
        server.Register("CS_RequestDailyActivityRunOnce", RunOnce);
        server.Register("CS_RequestTaskTable", TaskTable);
    }

    static string TaskName(int activityID)
    {
        return "wabao_" + activityID.ToString();
    }

    // the roles that dig: the troop's members for the team digging, else the role alone
    static List<ServerRole> Diggers(ServerRole role, int activityType)
    {
        return activityType == (int)ACTIVITY_TYPE.WABAO_TEAM && role.mTroop != null ? role.mTroop.mMemberList : new List<ServerRole> { role };
    }

    // ACTIVITY_ID, ACTIVITY_TYPE WABAO or WABAO_TEAM: START_TASK, the task given after the answer, or RUN_TASK_NAME, the
    // one it holds
    void Start(GameClientNet client, tEvent request, tEvent resp)
    {
        int type = (int)request["ACTIVITY_TYPE"];
        if (type != (int)ACTIVITY_TYPE.WABAO && type != (int)ACTIVITY_TYPE.WABAO_TEAM)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_NO_ACTION_DATA);
            return;
        }
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int activityID = (int)request["ACTIVITY_ID"];
        DataRecord activity = DataCenter.mActivetyConfig.GetRecord(activityID);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || activity == null)
        {
            result = role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_ACTION_NO_ACTION_DATA;
        }
        else if (role.mWaBaoActivity == activityID)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
            resp.set("RUN_TASK_NAME", TaskName(activityID));
            return;
        }
        else if (role.mLevel < (int)activity["LEVEL_OPEN"])
        {
            result = ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL;
        }
        else if (type == (int)ACTIVITY_TYPE.WABAO_TEAM && (role.mTroop == null || role.mTroop.mMemberList.Count < (int)activity["NUM_MIN"]))
        {
            result = ERROR_CODE.ERROR_PEPOLE_COUNT_TOO_SMALL;
        }
        else if (type == (int)ACTIVITY_TYPE.WABAO_TEAM && role.mTroop.mLeader != role)
        {
            result = ERROR_CODE.ERROR_SCENE_LEADER_ONLY;
        }
        else if (Diggers(role, type).Exists(digger => (int)mServer.mActivityServer.GetActivity(digger, activityID)["COUNT"] >= (int)activity["NUM_FINISH"]))
        {
            result = ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        role.mWaBaoActivity = activityID;
        role.mWaBaoX = mRandom.Next(-DIG_AREA_X / 50, DIG_AREA_X / 50 + 1) * 50;
        role.mWaBaoY = DIG_ROWS_Y[mRandom.Next(DIG_ROWS_Y.Length)];
        resp.set("START_TASK", TaskName(activityID));
        NiceTable taskTable = new NiceTable();
        taskTable.LoadTableFromText(TASK_TABLE_FIELD);
        AddTask(taskTable, 1, role);
        tEvent accepted = mServer.mEventCenter.StartDefaultEvent("SC_NotifyAcceptedTask");
        accepted.set("TASK_TABLE", taskTable);
        client.mAfterAnswerList.Add(accepted);
    }

    // the digging's task that the role holds, as the client reads it (ClientTaskData), under the record index
    static void AddTask(NiceTable taskTable, int recordIndex, ServerRole role)
    {
        NiceData data = new NiceData();
        data.set("ACTIVITY_ID", role.mWaBaoActivity);
        data.set("MOVE_TO_TARGET_POS", role.mWaBaoX.ToString() + "," + role.mWaBaoY.ToString());
        data.set("NPC_POS_X", role.mWaBaoX);
        data.set("NPC_POS_Y", role.mWaBaoY);
        data.set("Task_DESCRIBE", "去(" + role.mWaBaoX.ToString() + "," + role.mWaBaoY.ToString() + ")挖宝");
        DataRecord record = taskTable.CreateRecord(recordIndex);
        record.set("NAME", TaskName(role.mWaBaoActivity));
        record.set("LABLE", (string)DataCenter.mActivetyConfig.GetData(role.mWaBaoActivity, "NAME"));
        record.set("CONDI_INFO", string.Empty);
        record.set("NUM_INFO", string.Empty);
        record.set("TYPE", (int)ClientTask.TaskType.Activity);
        record.set("DATA", data);
    }

    // the role's tasks (TaskServer's) with its digging's
    void TaskTable(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceTable taskTable = resp.getTable("TASK_TABLE");
        if (role != null && taskTable != null && role.mWaBaoActivity > 0)
        {
            AddTask(taskTable, role.mWaBaoActivity, role);
        }
    }

    // ACTIVITY_ID of the digging, X, Y of its place: IS_MONSTER with the monster's NPC_INDEX and ID, or RESULT_TABLE
    // (RESOURCE_TYPE, RESOURCE_ID, RESOURCE_COUNT) of the award, to the digger and the troop's other members; refused to a
    // role that holds no task to dig there
    void RunOnce(GameClientNet client, tEvent request, tEvent resp)
    {
        int activityID = (int)request["ACTIVITY_ID"];
        DataRecord activity = DataCenter.mActivetyConfig.GetRecord(activityID);
        int type = activity == null ? 0 : (int)activity["TYPE"];
        if (type != (int)ACTIVITY_TYPE.WABAO && type != (int)ACTIVITY_TYPE.WABAO_TEAM)
        {
            return;
        }
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null || role.mWaBaoActivity != activityID || request.getInt("X") != role.mWaBaoX || request.getInt("Y") != role.mWaBaoY)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_ACTION_NOT_IN_RUN));
            return;
        }
        role.mWaBaoActivity = 0;
        tEvent finish = mServer.mEventCenter.StartDefaultEvent("SC_NodifyTaskFinish");
        finish.set("TASK_NAME", TaskName(activityID));
        finish.set("RESULT", true);
        client.mAfterAnswerList.Add(finish);

        List<int> monsterList = new List<int>();
        foreach (int index in DataCenter.mTreasureMapRealm.GetAllRecord().Keys)
        {
            if (DailyActivity.GetActivityIDTypeByTreasureMapConfigIndex(index)[1] == type)
            {
                monsterList.Add(index);
            }
        }
        int monsterIndex = monsterList.Count > 0 && mRandom.Next(100) < mMonsterPercent ? monsterList[mRandom.Next(monsterList.Count)] : 0;
        mLastMonsterID += monsterIndex > 0 ? 1 : 0;
        foreach (ServerRole digger in Diggers(role, type))
        {
            tEvent dug = digger == role ? resp : mServer.mEventCenter.StartDefaultEvent("SC_DailyActivityRunOnce");
            tEvent npc = Dig(digger, dug, activityID, (ACTIVITY_TYPE)type, monsterIndex);
            if (digger != role)
            {
                mServer.mRoleServer.Send(digger, dug);
            }
            if (npc != null)
            {
                npc.set("X", role.mWaBaoX);
                npc.set("Y", role.mWaBaoY);
                if (digger == role)
                {
                    client.mAfterAnswerList.Add(npc);
                }
                else
                {
                    mServer.mRoleServer.Send(digger, npc);
                }
            }
        }
    }

    // the digger's part of a dig, counted: the monster (the event that brings it to the town) or the award
    tEvent Dig(ServerRole digger, tEvent dug, int activityID, ACTIVITY_TYPE type, int monsterIndex)
    {
        mServer.mActivityServer.AddActivityCount(digger, type, 1);
        dug.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        dug.set("ACTIVITY_ID", activityID);
        if (monsterIndex > 0)
        {
            dug.set("IS_MONSTER", true);
            dug.set("NPC_INDEX", monsterIndex);
            dug.set("ID", mLastMonsterID);
            tEvent npc = mServer.mEventCenter.StartDefaultEvent("SC_DailyNPC");
            npc.set("NPC_INDEX", monsterIndex);
            npc.set("ID", mLastMonsterID);
            npc.set("TYPE", 0);
            return npc;
        }
        NiceTable resultTable = new NiceTable();
        resultTable.SetField("RESOURCE_TYPE", FIELD_TYPE.FIELD_INT, 0);
        resultTable.SetField("RESOURCE_ID", FIELD_TYPE.FIELD_INT, 1);
        resultTable.SetField("RESOURCE_COUNT", FIELD_TYPE.FIELD_INT, 2);
        DataRecord award = DataCenter.mAwardConfig.GetRecord(activityID);
        for (int i = 1; award != null && i <= 2 && (int)award["AWARD_TYPE_" + i] > 0; ++i)
        {
            ResourceReward reward = new ResourceReward((int)award["AWARD_ID_" + i], (int)award["AWARD_TYPE_" + i], (int)award["AWARD_NUM_" + i]);
            mServer.mMailServer.AddResource(digger, reward);
            DataRecord record = resultTable.CreateRecord(i);
            record.set("RESOURCE_TYPE", reward.mRewardType);
            record.set("RESOURCE_ID", reward.mRewardID);
            record.set("RESOURCE_COUNT", reward.mRewardCount);
        }
        dug.set("RESULT_TABLE", resultTable);
        return null;
    }
}
