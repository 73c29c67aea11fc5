// Stands in for the game server's gold mine (GoldMineWindow): each role's mine level, its experience and the digs of the
// day (PLAYER_DATA's GOLD_LEVEL, GOLD_EXP, GOLD_COUNT); a dig (CS_GetGoldReward) costs the diamonds of the day's next dig
// (GoldMineCount's COST) and gives its gold (BASE_COUNT, ADD_PERCENT more at the mine's level, twice on a crit of its
// CRIT_PERCENT: GoldMineLevel), up to the day's digs of the role's VIP level (VIPConfig's COIN_BUY); each dig is a point
// of the mine's experience, its level's EXP of them raise its level
using System;
using DataTable;
using Logic;

public partial class GameServer
{
    public GoldMineServer mGoldMineServer = null;

    partial void RegisterGoldMineServer()
    {
        mGoldMineServer = new GoldMineServer(this);
    }
}

public partial class ServerRole
{
    // the mine's level (from 1) and experience, the digs of the day mGoldMineDay
    public int mGoldMineLevel = 1;
    public int mGoldMineExp;
    public int mGoldMineCount;
    public long mGoldMineDay;
}

public class GoldMineServer
{
    GameServer mServer;
    Random mRandom = new Random();

    public GoldMineServer(GameServer server)
    {
        mServer = server;
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
        server.Register("CS_GetGoldReward", GetGoldReward);
    }

    // the digs of today (a day begins at GlobalConfig's DAILY_RESET_TIME)
    int TodayCount(ServerRole role)
    {
        long day = (new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds() - ShopServer.GetGlobalInt("DAILY_RESET_TIME") * 3600) / 86400;
        if (role.mGoldMineDay != day)
        {
            role.mGoldMineDay = day;
            role.mGoldMineCount = 0;
        }
        return role.mGoldMineCount;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GOLD_LEVEL, role.mGoldMineLevel);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GOLD_EXP, role.mGoldMineExp);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.GOLD_COUNT, TodayCount(role));
    }

    // the digs a day at the role's VIP level, no more than GoldMineCount has rows
    int TotalCount(ServerRole role)
    {
        int vipLevel = mServer.mCashServer.GetVipLevel(role);
        int count = 0;
        foreach (DataRecord vip in DataCenter.mVIPConfig.GetAllRecord().Values)
        {
            if ((int)vip["VIP_LEVEL"] == vipLevel)
            {
                count = (int)vip["COIN_BUY"];
            }
        }
        return Math.Min(count, DataCenter.mGoldMineCountConfig.GetRecordCount());
    }

    // a dig: RESULT (ERROR_ACTION_DAILY_QUOTA_FINISHED past the day's digs, ERROR_NO_ENOUGH_DIAMOND without its cost), GOLD
    // and CRIT, the mine's GOLD_LEVEL, GOLD_EXP and GOLD_COUNT after it
    void GetGoldReward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        int count = TodayCount(role);
        DataRecord dig = DataCenter.mGoldMineCountConfig.GetRecord(count + 1);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (dig == null || count >= TotalCount(role))
        {
            result = ERROR_CODE.ERROR_ACTION_DAILY_QUOTA_FINISHED;
        }
        else if (role.mDiamond < (int)dig["COST"])
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        DataRecord level = DataCenter.mGoldMineLevelConfig.GetRecord(role.mGoldMineLevel);
        bool bCrit = mRandom.Next(100) < (int)level["CRIT_PERCENT"];
        int gold = (int)dig["BASE_COUNT"] * (100 + (int)level["ADD_PERCENT"]) / 100 * (bCrit ? 2 : 1);
        role.mDiamond -= (int)dig["COST"];
        role.mGold += gold;
        role.mGoldMineCount = count + 1;
        role.mGoldMineExp += 1;
        if (role.mGoldMineExp >= (int)level["EXP"] && DataCenter.mGoldMineLevelConfig.GetRecord(role.mGoldMineLevel + 1) != null)
        {
            role.mGoldMineExp -= (int)level["EXP"];
            ++role.mGoldMineLevel;
        }
        mServer.mRoleServer.SendRoleChanged(role);
        mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.GOLD_MINE, 1);
        resp.set("GOLD", gold);
        resp.set("CRIT", bCrit);
        resp.set("GOLD_LEVEL", role.mGoldMineLevel);
        resp.set("GOLD_EXP", role.mGoldMineExp);
        resp.set("GOLD_COUNT", role.mGoldMineCount);
    }
}
