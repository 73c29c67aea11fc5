// Stands in for the game server's monthly sign-in (MonthlySign) and online awards (OnlineTime, AwardConfig): the days
// of this month a role signed, today's sign-in and a missed day's signed again for diamonds, with their awards; the
// time a role has been online towards its next online award, and the award taken
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public SignServer mSignServer = null;

    partial void RegisterSignServer()
    {
        mSignServer = new SignServer(this);
    }
}

public partial class ServerRole
{
    // the days of the month mSignMonth (year * 100 + month) it signed, a bit each from the 1st (OnlineAward's
    // MONTH_FLAG)
    public int mMonthSignFlag;
    public int mSignMonth;
    // the online awards it took today (mOnlineAwardDay, days since 1970), a bit each from OnlineTime's first
    // (AWARD_FLAG), and when the time towards the next began (unix seconds)
    public int mOnlineAwardFlag;
    public long mOnlineAwardDay = -1;
    public long mOnlineCountStart;
}

public class SignServer
{
    // MonthlySign's rows of a month beside its days: the half-month awards (after 15 days) and the full-month awards
    public const int HALF_MONTH_DAYS = 15;
    static readonly int[] HALF_MONTH_ROWS = { 32, 33 };
    static readonly int[] FULL_MONTH_ROWS = { 34, 35 };

    GameServer mServer;

    public SignServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestCheckSign", CheckSign);
        server.Register("CS_RequestOnlineAwardTimeSync", OnlineAwardTimeSync);
        server.Register("CS_RequestAccetAward", AcceptOnlineAward);
        server.Register("CS_RequestRoleData", OnlineAwardCountStart);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    static DateTime Today()
    {
        return DateTime.UtcNow.Date;
    }

    // the role's sign-ins of this month (none when its last was in another month)
    int GetMonthSignFlag(ServerRole role)
    {
        int month = Today().Year * 100 + Today().Month;
        if (role.mSignMonth != month)
        {
            role.mSignMonth = month;
            role.mMonthSignFlag = 0;
        }
        return role.mMonthSignFlag;
    }

    // MONTH_FLAG (the days signed this month) and ONLINE_AWARD (the online awards taken today)
    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.MONTH_FLAG, GetMonthSignFlag(role));
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.ONLINE_AWARD, GetOnlineAwardFlag(role));
    }

    // the award of MonthlySign's row of this month: day 1..31, or a row beside them
    void AddSignAward(ServerRole role, int day)
    {
        DataRecord record = DataCenter.mMonthlySign.GetRecord(Today().Year * 10000 + Today().Month * 100 + day);
        if (record != null)
        {
            mServer.mMailServer.AddResource(role, new ResourceReward((int)record["RESOURCE_ID"], (int)record["RESOURCE_TYPE"], (int)record["RESOURCE_COUNT"]));
        }
    }

    static int CountDays(int flag)
    {
        int count = 0;
        for (; flag != 0; flag >>= 1)
        {
            count += flag & 1;
        }
        return count;
    }

    // SIGN (CHECK_MONTH), DAY of this month: today signed, or a day before signed again for MONTHLY_SIGN_COST diamonds,
    // each once; its award, and the half- or full-month awards that it completes (HALF_MONTH, TOTAL_MONTH); MONTH_FLAG
    void CheckSign(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int day = (int)request["DAY"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        int flag = GetMonthSignFlag(role);
        int cost = day < Today().Day ? ShopServer.GetGlobalInt("MONTHLY_SIGN_COST") : 0;
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if ((int)request["SIGN"] != (int)CHECK_SIGN_TYPE.CHECK_MONTH || day < 1)
        {
            result = ERROR_CODE.ERROR_INVALID_REQUEST;
        }
        else if (day > Today().Day)
        {
            result = ERROR_CODE.ERROR_ACTION_CHECK_DAY_AHEAD;
        }
        else if ((flag >> (day - 1) & 1) != 0)
        {
            result = ERROR_CODE.ERROR_ACTION_ALREADY_CHECKED_IN;
        }
        else if (role.mDiamond < cost)
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        if (cost > 0)
        {
            role.mDiamond -= cost;
            mServer.mRoleServer.SendRoleChanged(role);
        }
        role.mMonthSignFlag = flag | 1 << (day - 1);
        AddSignAward(role, day);
        int signedDays = CountDays(role.mMonthSignFlag);
        bool halfMonth = signedDays == HALF_MONTH_DAYS;
        bool totalMonth = signedDays == DateTime.DaysInMonth(Today().Year, Today().Month);
        foreach (int row in halfMonth ? HALF_MONTH_ROWS : totalMonth ? FULL_MONTH_ROWS : new int[0])
        {
            AddSignAward(role, row);
        }
        resp.set("MONTH_FLAG", role.mMonthSignFlag);
        resp.set("HALF_MONTH", halfMonth);
        resp.set("TOTAL_MONTH", totalMonth);
        mServer.mDailyMissionServer.AddProgress(role, "Sign", 1);
        LOG.log("Signed > " + role.mName + " day " + day);
    }

    // the online awards taken today; a new day begins them again, counting from then
    int GetOnlineAwardFlag(ServerRole role)
    {
        long today = new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds() / 86400;
        if (role.mOnlineAwardDay != today)
        {
            role.mOnlineAwardDay = today;
            role.mOnlineAwardFlag = 0;
            role.mOnlineCountStart = new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds();
        }
        return role.mOnlineAwardFlag;
    }

    // ALAWARD_COUNT_START: when the time of the role entering the game towards its next online award began
    void OnlineAwardCountStart(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && (int)resp["RESULT"] == (int)ERROR_CODE.ERROR_NONE)
        {
            GetOnlineAwardFlag(role);
            resp.set("ALAWARD_COUNT_START", role.mOnlineCountStart);
        }
    }

    // RESULT, AWARD_FLAG and AWARD_START_TINE: the online awards taken today and when the time towards the next began
    void OnlineAwardTimeSync(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("AWARD_FLAG", GetOnlineAwardFlag(role));
        resp.set("AWARD_START_TINE", role.mOnlineCountStart);
    }

    // STEP: the next online award (OnlineTime INDEX), once its TIME_SECONDS passed since COUNT_START: its AwardConfig
    // row given (AWARDS: ITEM_TYPE, ITEM_INDEX, ITEM_COUNT), FLAG and COUNT_START for the one after; before its time
    // FREECOUNT_NOT_ENOUGH with TIME_REAL
    void AcceptOnlineAward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int step = (int)request["STEP"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        int flag = GetOnlineAwardFlag(role);
        int nextStep = 1;
        for (int taken = flag; taken > 0; taken >>= 1)
        {
            ++nextStep;
        }
        DataRecord timeStep = DataCenter.mOnlineTimeStep.GetRecord(step);
        long now = new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds();
        if (step != nextStep || timeStep == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_CONDITION_NOTMATCH);
            return;
        }
        if (now < role.mOnlineCountStart + (int)timeStep["TIME_SECONDS"])
        {
            resp.set("RESULT", (int)ERROR_CODE.FREECOUNT_NOT_ENOUGH);
            resp.set("TIME_REAL", role.mOnlineCountStart);
            return;
        }
        NiceTable awards = new NiceTable();
        awards.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        awards.SetField("ITEM_TYPE", FIELD_TYPE.FIELD_INT, 1);
        awards.SetField("ITEM_INDEX", FIELD_TYPE.FIELD_INT, 2);
        awards.SetField("ITEM_COUNT", FIELD_TYPE.FIELD_INT, 3);
        foreach (ResourceReward reward in GetAwards((int)timeStep["AWARD_ID"]))
        {
            DataRecord record = awards.CreateRecord(awards.GetRecordCount() + 1);
            record.set("ITEM_TYPE", reward.mRewardType);
            record.set("ITEM_INDEX", reward.mRewardID);
            record.set("ITEM_COUNT", reward.mRewardCount);
            mServer.mMailServer.AddResource(role, reward);
        }
        role.mOnlineAwardFlag = flag | 1 << (step - 1);
        role.mOnlineCountStart = now;
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("FLAG", role.mOnlineAwardFlag);
        resp.set("COUNT_START", role.mOnlineCountStart);
        resp.set("AWARDS", awards);
    }

    // the awards of an AwardConfig row: AWARD_TYPE_i, AWARD_ID_i, AWARD_NUM_i
    public static List<ResourceReward> GetAwards(int awardIndex)
    {
        List<ResourceReward> awards = new List<ResourceReward>();
        DataRecord record = DataCenter.mAwardConfig.GetRecord(awardIndex);
        for (int i = 1; record != null && i < 12; i++)
        {
            int type = (int)record["AWARD_TYPE_" + i];
            if (type > 0)
            {
                awards.Add(new ResourceReward((int)record["AWARD_ID_" + i], type, (int)record["AWARD_NUM_" + i]));
            }
        }
        return awards;
    }
}
