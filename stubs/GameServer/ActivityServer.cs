// Stands in for the game server's daily activities (ActivityConfig): each day (from GlobalConfig's DAILY_RESET_TIME) a
// role's record of each activity (how often it took part, the activity's own context), the activity points that taking
// part gives (ACTIVITY_POINT once ACTIVITY_COUNT times) and the point awards (ActivityPointConfig); the activities' own
// job families count a role's part with AddActivityCount; the vitality gift (DRAW_PHY_POWER) is run here
using System;
using DataTable;
using Logic;

public partial class GameServer
{
    public ActivityServer mActivityServer = null;

    partial void RegisterActivityServer()
    {
        mActivityServer = new ActivityServer(this);
    }
}

public partial class ServerRole
{
    // today's (mActivityDay) records: ID, COUNT, LAST_SETTLE_TIME, ACTIVE_CONTEXT1..4; the activity points of today and
    // the point awards taken (a bit each, by ActivityPointConfig's INDEX - 1)
    public NiceTable mActivityTable = ActivityServer.NewActivityTable();
    public long mActivityDay;
    public int mActivityPoint;
    public int mActivityAwardFlag;
}

public class ActivityServer
{
    static readonly string[] ACTIVITY_FIELDS = { "ID", "COUNT", "LAST_SETTLE_TIME", "ACTIVE_CONTEXT1", "ACTIVE_CONTEXT2",
        "ACTIVE_CONTEXT3", "ACTIVE_CONTEXT4" };
    // the vitality gift's hours (ActivityDataEntry.CanEnterNow): its two waves, their ACTIVE_CONTEXT1 and 2
    static readonly int[][] POWER_GIFT_HOURS = { new int[] { 10, 14 }, new int[] { 16, 20 } };

    GameServer mServer;

    public ActivityServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestActiveData", ActiveData);
        server.Register("CS_RequestActivityPointAward", ActivityPointAward);
        server.Register("CS_RequestDailyActivityRunOnce", RunOnce);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    public static NiceTable NewActivityTable()
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < ACTIVITY_FIELDS.Length; i++)
        {
            table.SetField(ACTIVITY_FIELDS[i], FIELD_TYPE.FIELD_INT, i);
        }
        return table;
    }

    // the role's records of today, a record for each activity of ActivityConfig; a new day begins them again
    public NiceTable GetActivities(ServerRole role)
    {
        long day = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ShopServer.GetGlobalInt("DAILY_RESET_TIME") * 3600) / 86400;
        if (role.mActivityDay != day)
        {
            role.mActivityDay = day;
            role.mActivityTable = NewActivityTable();
            role.mActivityPoint = 0;
            role.mActivityAwardFlag = 0;
        }
        foreach (DataRecord config in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            if (role.mActivityTable.GetRecord(config.getIndex()) == null)
            {
                DataRecord record = role.mActivityTable.CreateRecord(config.getIndex());
                foreach (string field in ACTIVITY_FIELDS)
                {
                    record.set(field, field == "ID" ? config.getIndex() : 0);
                }
            }
        }
        return role.mActivityTable;
    }

    // the role's record of today of the activity (ActivityConfig's ID), for its own job's context
    public DataRecord GetActivity(ServerRole role, int activityID)
    {
        return GetActivities(role).GetRecord(activityID);
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ACTIVE_DATA, GetActivities(role));
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ACTIVITY_POINT, role.mActivityPoint);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ACTIVITY_AWARD_FLAG, role.mActivityAwardFlag);
    }

    // the role took part count times in the activities of that type: once an activity's COUNT reaches its
    // ACTIVITY_COUNT, its ACTIVITY_POINT are the role's
    public void AddActivityCount(ServerRole role, ACTIVITY_TYPE type, int count)
    {
        foreach (DataRecord config in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            if ((int)config["TYPE"] != (int)type)
            {
                continue;
            }
            DataRecord record = GetActivities(role).GetRecord(config.getIndex());
            int before = (int)record["COUNT"];
            int need = Math.Max(1, (int)config["ACTIVITY_COUNT"]);
            record.set("COUNT", before + count);
            record.set("LAST_SETTLE_TIME", (int)new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds());
            if (before < need && before + count >= need)
            {
                role.mActivityPoint += (int)config["ACTIVITY_POINT"];
            }
        }
    }

    // ACTIVITY_ID (none: all): RESULT, ACTIVITY_POINT, ACTIVITY_AWARD_FLAG and ACTIVE_DATA, the role's records
    void ActiveData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ACTIVE_DATA", GetActivities(role));
        resp.set("ACTIVITY_POINT", role.mActivityPoint);
        resp.set("ACTIVITY_AWARD_FLAG", role.mActivityAwardFlag);
    }

    // AWARD_STEP (ActivityPointConfig's INDEX): its award (AWARD_TYPE_i, AWARD_ID_i, AWARD_NUM_i) once the role's points
    // reach its NEED_POINT, once a day
    void ActivityPointAward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int step = (int)request["AWARD_STEP"];
        DataRecord config = DataCenter.mActivityPointConfig.GetRecord(step);
        if (role == null || config == null)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_ACTION_REWARD_NOEXSIT));
            return;
        }
        GetActivities(role);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if ((role.mActivityAwardFlag & 1 << (step - 1)) != 0)
        {
            result = ERROR_CODE.ERROR_ACTION_ALREADY_REWARD;
        }
        else if (role.mActivityPoint < (int)config["NEED_POINT"])
        {
            result = ERROR_CODE.ERROR_ACTION_POINT_UNENOUGH;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        role.mActivityAwardFlag |= 1 << (step - 1);
        for (int i = 1; i < 10; i++)
        {
            int type = (int)config["AWARD_TYPE_" + i];
            if (type > 0)
            {
                mServer.mMailServer.AddResource(role, new ResourceReward((int)config["AWARD_ID_" + i], type, (int)config["AWARD_NUM_" + i]));
            }
        }
    }

    // ACTIVITY_ID of the vitality gift (DRAW_PHY_POWER): PHY_POWER_GIFT vitality (POWER_ADD) once in each of its waves
    void RunOnce(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int activityID = (int)request["ACTIVITY_ID"];
        DataRecord record = role == null ? null : GetActivities(role).GetRecord(activityID);
        if (record == null || (int)DataCenter.mActivetyConfig.GetData(activityID, "TYPE") != (int)ACTIVITY_TYPE.DRAW_PHY_POWER)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_ACTION_NO_ACTION_DATA));
            return;
        }
        int hour = mServer.Now().Hour;
        int wave = Array.FindIndex(POWER_GIFT_HOURS, hours => hour >= hours[0] && hour < hours[1]);
        string context = "ACTIVE_CONTEXT" + (wave + 1);
        if (wave < 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_NOT_IN_TIME_RANGE);
            return;
        }
        if ((int)record[context] > 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_ALREADY_REWARD);
            return;
        }
        int power = ShopServer.GetGlobalInt("PHY_POWER_GIFT");
        record.set(context, 1);
        mServer.mTownServer.UpdatePower(role);
        role.mPower += power;
        mServer.mRoleServer.SendRoleChanged(role);
        AddActivityCount(role, ACTIVITY_TYPE.DRAW_PHY_POWER, 1);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("POWER_ADD", power);
    }
}
