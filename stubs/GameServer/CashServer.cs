// Stands in for the game server's recharges and welfare activities: what the role a client plays bought (a recharge
// order waits for a payment that the payment stand-in never makes), its VIP level and gifts, and its records of the
// activities of CashConfig (CS_RequestCashData): the awards taken, the growth fund bought, the limited tasks' score, the
// festival's check-ins, exchanges and stages
using System;
using System.Collections.Generic;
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
    // an activity's record DATA: the day it last checked in (CASH_CHECK_IN), the limited tasks' score and progress
    // (CASH_TIME_LIMIT_MISSIONS)
    const string LAST_CHECK_IN = "LAST_CHECK_IN";
    const string CHECK_IN_DAY = "CHECK_IN_DAY";
    const string POINTS = "POINTS";

    GameServer mServer;
    long mLastOrderID = 0;
    // the recharge orders made: ORDER_ID -> RechargeConfig INDEX; none is ever paid
    Dictionary<long, int> mOrderMap = new Dictionary<long, int>();

    public CashServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestCashData", CashData);
        server.Register("CS_GetCashReward", GetCashReward);
        server.Register("CS_OpenCashLevelUp", OpenCashLevelUp);
        server.Register("CD_RequestBuyGoods", BuyGoods);
        server.Register("CS_RequestEnterSubjectDungeons", EnterSubjectDungeons);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.BUY_DIAMOND, role.mBuyDiamond);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.VIP_EXP, role.mBuyDiamond);
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.VIP_LEVEL, GetVipLevel(role));
    }

    // whether now is within the CashConfig row's OPEN_TIME and END_TIME (none: always)
    static bool WithinTime(DataRecord config)
    {
        string start = (string)config["OPEN_TIME"];
        string end = (string)config["END_TIME"];
        return string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end)
            || (DateTime.Parse(start.Replace('/', '-')) <= DateTime.UtcNow && DateTime.UtcNow <= DateTime.Parse(end.Replace('/', '-')));
    }

    // the role's record of the activity ACT_ID: from its first time in the game, with no end
    DataRecord GetRecord(ServerRole role, int actID)
    {
        DataRecord record = role.mCashTable.GetRecord(actID);
        if (record == null)
        {
            record = role.mCashTable.CreateRecord(actID);
            record.set("START_TIME", (int)role.mRegisterTime);
            record.set("END_TIME", 0);
            record.set("SIGN", 0);
            record.set("DATA", new NiceData());
        }
        return record;
    }

    // RESULT, BUY_DIAMOND and CASH_DATA of the playing role (WelfareData.UpdateLocalDataByServer): a record of each
    // activity in its time
    void CashData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        foreach (DataRecord config in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if (WithinTime(config))
            {
                DataRecord record = GetRecord(role, (int)config["ACT_ID"]);
                NiceData data = record.getNice("DATA");
                if ((int)config["TYPE"] == (int)CASH_TYPE.CASH_CHECK_IN)
                {
                    data.set("IS_CHECKED", (long)data[CHECK_IN_DAY] == Now() / 86400);
                }
            }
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

    // the limited tasks (TimeLimitCashMissions, IS_OPEN) of that MISSION_TYPE that the role did count times more, up to
    // their REPEAT_COUNT: each time adds its MISSION_POINTS to the score of the limited tasks' activities in their time
    public void AddLimitTaskProgress(ServerRole role, string missionType, int count)
    {
        HashSet<int> activitySet = new HashSet<int>();
        foreach (DataRecord config in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)config["TYPE"] == (int)CASH_TYPE.CASH_TIME_LIMIT_MISSIONS && WithinTime(config))
            {
                activitySet.Add((int)config["ACT_ID"]);
            }
        }
        foreach (int actID in activitySet)
        {
            NiceData data = GetRecord(role, actID).getNice("DATA");
            foreach (DataRecord mission in DataCenter.mTimeLimitCashMissions.GetAllRecord().Values)
            {
                string key = "PROGRESS_" + mission.getIndex();
                int done = Math.Min(count, (int)mission["REPEAT_COUNT"] - (int)data[key]);
                if ((string)mission["MISSION_TYPE"] == missionType && (bool)mission["IS_OPEN"] && done > 0)
                {
                    data.set(key, (int)data[key] + done);
                    data.set(POINTS, (int)data[POINTS] + done * (int)mission["MISSION_POINTS"]);
                }
            }
        }
    }

    // ACT_ID, TYPE (CASH_TYPE; 0: a VIP gift), INDEX (the row's PARAM1; a VIP gift's VIPConfig INDEX), COUNT: the award
    // of an activity's row, taken as its rule allows (the first recharge's once paid, a level gift at its level, the
    // growth fund's once bought and at its level, a limited task's exchange for score, the festival's check-in once a
    // day, its exchange paid in COST_RESOURCE, its stage's tickets); each once, or as many times as PARAM4 allows
    void GetCashReward(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int type = (int)request["TYPE"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (type == (int)CashRewardRequestType.eBuyVIPGift)
        {
            resp.set("RESULT", (int)BuyVipGift(role, (int)request["INDEX"]));
            return;
        }
        int actID = (int)request["ACT_ID"];
        DataRecord config = null;
        foreach (DataRecord row in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)row["ACT_ID"] == actID && (type == (int)CASH_TYPE.CASH_EX_DUNGEONS || (int)row["PARAM1"] == (int)request["INDEX"]))
            {
                config = row;
                break;
            }
        }
        if (config == null || (int)config["TYPE"] != type)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_REWARD_NOEXSIT);
            return;
        }
        if (!WithinTime(config))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_NOT_IN_TIME_RANGE);
            return;
        }
        int count = Math.Max(1, (int)request["COUNT"]);
        DataRecord record = GetRecord(role, actID);
        ERROR_CODE result = TakeReward(role, config, record, record.getNice("DATA"), count);
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        for (int i = 1; i < 5; i++)
        {
            int rewardType = (int)config["RESOURCE_TYPE_" + i];
            int rewardCount = (int)config["RESOURCE_COUNT_" + i];
            if (rewardType > 0 && rewardCount > 0)
            {
                mServer.mMailServer.AddResource(role, new ResourceReward((int)config["RESOURCE_ID_" + i], rewardType, rewardCount * count));
            }
        }
        LOG.log("Cash reward > " + role.mName + " " + actID + ":" + (int)config["PARAM1"]);
    }

    // the rule of the row's CASH_TYPE: ERROR_NONE with the role's record updated, or why it is refused
    ERROR_CODE TakeReward(ServerRole role, DataRecord config, DataRecord record, NiceData data, int count)
    {
        string key = ((int)config["PARAM1"]).ToString();
        int taken = (int)data[key];
        int limit = (int)config["PARAM4"];
        switch ((CASH_TYPE)(int)config["TYPE"])
        {
            case CASH_TYPE.CASH_FIRST:
                // the first recharge's sign (PARAM1 + 100) comes with a paid order, which the payment stand-in never makes
                if ((int)data[((int)config["PARAM1"] + 100).ToString()] <= 0)
                {
                    return ERROR_CODE.ERROR_PAY_NOT_FIRSTPAY;
                }
                break;
            case CASH_TYPE.CASH_TOTAL:
                if (record.getInt("SIGN") < (int)config["PARAM1"])
                {
                    return ERROR_CODE.ERROR_CONDITION_NOTMATCH;
                }
                break;
            case CASH_TYPE.CASH_LEVEL_WELFARE:
                if (role.mLevel < limit)
                {
                    return ERROR_CODE.ERROR_LOW_LEVEL;
                }
                if (taken == 0 && role.mDiamond < (int)config["PARAM3"])
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
                }
                break;
            case CASH_TYPE.CASH_LEVEL_UP:
                if (record.getInt("SIGN") <= 0)
                {
                    return ERROR_CODE.ERROR_CONDITION_NOTMATCH;
                }
                if (role.mLevel < (int)config["PARAM1"])
                {
                    return ERROR_CODE.ERROR_LOW_LEVEL;
                }
                break;
            case CASH_TYPE.CASH_TIME_LIMIT_MISSIONS:
                if ((int)data[POINTS] < (int)config["PARAM3"] * count)
                {
                    return ERROR_CODE.ERROR_ACTION_POINT_UNENOUGH;
                }
                break;
            case CASH_TYPE.CASH_CHECK_IN:
                if ((long)data[CHECK_IN_DAY] == Now() / 86400)
                {
                    return ERROR_CODE.ERROR_ACTION_ALREADY_CHECKED_IN;
                }
                if ((int)config["PARAM1"] != (int)data[LAST_CHECK_IN] + 1)
                {
                    return ERROR_CODE.ERROR_ACTION_CHECK_IN_MUST_BE_CONTINUOUS;
                }
                break;
            case CASH_TYPE.CASH_EX_DUNGEONS:
                if (record.getInt("SIGN") >= limit)
                {
                    return ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS;
                }
                record.set("SIGN", record.getInt("SIGN") + 1);
                return ERROR_CODE.ERROR_NONE;
            case CASH_TYPE.CASH_EXCHANGE_SHOP:
            case CASH_TYPE.CASH_TIME_LIMIT_EXCHANGE:
                break;
            default:
                return ERROR_CODE.ERROR_ACTION_REWARD_CONFIG_ERROR;
        }
        // once, or up to PARAM4 times where the type counts them
        bool counted = (int)config["TYPE"] == (int)CASH_TYPE.CASH_TIME_LIMIT_MISSIONS || (int)config["TYPE"] == (int)CASH_TYPE.CASH_EXCHANGE_SHOP
            || (int)config["TYPE"] == (int)CASH_TYPE.CASH_TIME_LIMIT_EXCHANGE;
        if (counted ? limit > 0 && taken + count > limit : taken > 0)
        {
            return counted ? ERROR_CODE.ERROR_ACTION_EXCHANGE_FINISHED : ERROR_CODE.ERROR_ACTION_REWARD_ALREADY_GET;
        }
        int costType = (int)config["COST_RESOURCE_TYPE"];
        if (counted && costType > 0)
        {
            ERROR_CODE paid = mServer.mShopServer.Pay(role, (RESOURCE_TYPE)costType, (int)config["COST_RESOURCE_ID"], (int)config["PARAM3"] * count);
            if (paid != ERROR_CODE.ERROR_NONE)
            {
                return paid;
            }
        }
        switch ((CASH_TYPE)(int)config["TYPE"])
        {
            case CASH_TYPE.CASH_LEVEL_WELFARE:
                if ((int)config["PARAM3"] > 0)
                {
                    mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)config["PARAM3"]);
                }
                break;
            case CASH_TYPE.CASH_TIME_LIMIT_MISSIONS:
                data.set(POINTS, (int)data[POINTS] - (int)config["PARAM3"] * count);
                break;
            case CASH_TYPE.CASH_CHECK_IN:
                data.set(LAST_CHECK_IN, (int)config["PARAM1"]);
                data.set(CHECK_IN_DAY, Now() / 86400);
                break;
        }
        data.set(key, taken + count);
        return ERROR_CODE.ERROR_NONE;
    }

    // a VIP gift (VIPConfig INDEX) bought once for its GIFT_COST_NUM diamonds at its VIP_LEVEL: its AwardConfig GIFT_INDEX
    // given; kept in the record of the CASH_VIP activity
    ERROR_CODE BuyVipGift(ServerRole role, int vipIndex)
    {
        DataRecord vip = DataCenter.mVIPConfig.GetRecord(vipIndex);
        DataRecord vipActivity = null;
        foreach (DataRecord config in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)config["TYPE"] == (int)CASH_TYPE.CASH_VIP)
            {
                vipActivity = config;
            }
        }
        if (vip == null || vipActivity == null)
        {
            return ERROR_CODE.ERROR_PAY_VIP_REWARD_NO_EXIST;
        }
        NiceData data = GetRecord(role, (int)vipActivity["ACT_ID"]).getNice("DATA");
        if ((int)data[vipIndex.ToString()] > 0)
        {
            return ERROR_CODE.ERROR_PAY_VIP_REWARD_GOT;
        }
        if (GetVipLevel(role) < (int)vip["VIP_LEVEL"])
        {
            return ERROR_CODE.ERROR_VIP_LEVEL_TOO_LOW;
        }
        ERROR_CODE paid = mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)vip["GIFT_COST_NUM"]);
        if (paid == ERROR_CODE.ERROR_NONE)
        {
            data.set(vipIndex.ToString(), 1);
            foreach (ResourceReward reward in SignServer.GetAwards((int)vip["GIFT_INDEX"]))
            {
                mServer.mMailServer.AddResource(role, reward);
            }
        }
        return paid;
    }

    // ID: the growth fund (CASH_LEVEL_UP) bought for CASH_LOGIN_DIAMOND diamonds at VIP level CASH_LOGIN_VIP_LEVEL, once
    void OpenCashLevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int actID = (int)request["ID"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (mServer.mCashServer.GetVipLevel(role) < ShopServer.GetGlobalInt("CASH_LOGIN_VIP_LEVEL"))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_VIP_LEVEL_TOO_LOW);
            return;
        }
        DataRecord record = GetRecord(role, actID);
        if (record.getInt("SIGN") > 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_ALREADY_REWARD);
            return;
        }
        ERROR_CODE paid = mServer.mShopServer.Pay(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, ShopServer.GetGlobalInt("CASH_LOGIN_DIAMOND"));
        if (paid == ERROR_CODE.ERROR_NONE)
        {
            record.set("SIGN", 1);
        }
        resp.set("RESULT", (int)paid);
    }

    // GOODS_INDEX (RechargeConfig), GOODS_AMOUNT: an order for the channel's payment (ORDER_ID, AMOUNT, GOODS); the diamonds
    // come when the channel reports the order paid, which the payment stand-in never does
    void BuyGoods(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int goods = (int)request["GOODS_INDEX"];
        DataRecord recharge = DataCenter.mRechargeConfig.GetRecord(goods);
        if (role == null || recharge == null)
        {
            resp.set("ORDER_ID", 0L);
            resp.set("ERROR", role == null ? "no role" : "no goods " + goods);
            return;
        }
        long orderID = ++mLastOrderID;
        mOrderMap[orderID] = goods;
        resp.set("ORDER_ID", orderID);
        resp.set("AMOUNT", (float)recharge["PRICE"] * Math.Max(1, (int)recharge["COUNT"]));
        resp.set("GOODS", goods);
        LOG.log("Recharge order > " + role.mName + " order " + orderID + " of " + goods + ", waiting for payment");
    }

    // ACT_ID: the festival's stage (CASH_EX_DUNGEONS, whose ticket CS_GetCashReward took): the role enters the stage of
    // the row's PARAM1 as the stages' own request does
    void EnterSubjectDungeons(GameClientNet client, tEvent request, tEvent resp)
    {
        DataRecord config = null;
        foreach (DataRecord row in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)row["ACT_ID"] == (int)request["ACT_ID"] && (int)row["TYPE"] == (int)CASH_TYPE.CASH_EX_DUNGEONS)
            {
                config = row;
            }
        }
        if (config == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_NO_ACTION_DATA);
            return;
        }
        tEvent enter = mServer.mEventCenter.StartDefaultEvent("CS_RequestEnterStage");
        enter.set("SCENE_INDEX", (int)config["PARAM1"]);
        tEvent answer = mServer.Answer(client, enter);
        resp.set("RESULT", (int)answer["RESULT"]);
        answer.Free();
        enter.Free();
    }
}
