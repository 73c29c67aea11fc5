// Stands in for the game server's recharges and welfare activities: what the role a client plays bought, and its
// records of the activities (CS_RequestCashData)
using DataTable;
using Logic;

public partial class GameServer
{
    public CashServer mCashServer = null;

    partial void RegisterCashServer()
    {
        mCashServer = new CashServer(this);
    }
}

public class CashServer
{
    GameServer mServer;

    public CashServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestCashData", CashData);
    }

    // RESULT, BUY_DIAMOND and CASH_DATA of the playing role (WelfareData.UpdateLocalDataByServer)
    void CashData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("BUY_DIAMOND", role.mBuyDiamond);
        resp.set("CASH_DATA", role.mCashTable);
    }

    // the role's VIP level: the highest VIP_LEVEL of VIPConfig whose VIP_EXP (LevelExp, by that level) the diamonds it
    // bought reach
    public int GetVipLevel(ServerRole role)
    {
        int vipLevel = 0;
        foreach (DataRecord record in DataCenter.mVIPConfig.GetAllRecord().Values)
        {
            int level = (int)record["VIP_LEVEL"];
            DataRecord levelExp = DataCenter.mLevelExp.GetRecord(level);
            if (level > vipLevel && levelExp != null && (int)levelExp["VIP_EXP"] <= role.mBuyDiamond)
            {
                vipLevel = level;
            }
        }
        return vipLevel;
    }
}
