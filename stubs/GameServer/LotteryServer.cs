// Stands in for the game server's luck draw (LuckDrawWindow): each role's draws of each slot (1 gold, 2 diamond
// equipment, 3 diamond pets), free once per count-down (the gold slot five times a day), else paid at GlobalConfig's
// price (ten at nine tenths); what is drawn is weighed by the LUCK_DRAW of the equipment (EquipConfig) or pets
// (PetConfig) of the slot, every tenth draw from the better ones, and goes to the bag
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public LotteryServer mLotteryServer = null;

    partial void RegisterLotteryServer()
    {
        mLotteryServer = new LotteryServer(this);
    }
}

public partial class ServerRole
{
    // ID (the slot), TOTAL_COUNT, DAILY_COUNT (free draws on the day mLotteryDay, days since 1970), TIME (the last free draw,
    // unix seconds)
    public NiceTable mLotteryTable = LotteryServer.NewLotteryTable();
    public long mLotteryDay;
}

public class LotteryServer
{
    public const int GOLD_SLOT = 1;
    public const int PET_SLOT = 3;
    // the gold slot's free draws a day (RoleLuckDrawData.GetGoldDailyMaxCount)
    public const int GOLD_DAILY_FREE = 5;

    GameServer mServer;
    Random mRandom = new Random();

    public LotteryServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestLotteryData", LotteryData);
        server.Register("CS_RequestLottery", Lottery);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    public static NiceTable NewLotteryTable()
    {
        NiceTable table = new NiceTable();
        string[] fields = { "ID", "TOTAL_COUNT", "DAILY_COUNT", "TIME" };
        for (int i = 0; i < fields.Length; i++)
        {
            table.SetField(fields[i], FIELD_TYPE.FIELD_INT, i);
        }
        return table;
    }

    // the role's draws of the three slots; a new day counts the gold slot's free draws anew
    NiceTable GetLottery(ServerRole role)
    {
        long today = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
        for (int slot = GOLD_SLOT; slot <= PET_SLOT; slot++)
        {
            DataRecord record = role.mLotteryTable.GetRecord(slot);
            if (record == null)
            {
                record = role.mLotteryTable.CreateRecord(slot);
                record.set("TOTAL_COUNT", 0);
                record.set("TIME", 0);
            }
            if (role.mLotteryDay != today)
            {
                record.set("DAILY_COUNT", 0);
            }
        }
        role.mLotteryDay = today;
        return role.mLotteryTable;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.LOTTERY_DATA, GetLottery(role));
    }

    void LotteryData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_NONE));
        if (role != null)
        {
            resp.set("LOTTERY_DATA", GetLottery(role));
        }
    }

    // the slot's free draw is due: its count-down (LuckDrawData) passed, and for the gold slot a free draw left today
    static bool IsFree(DataRecord record)
    {
        LuckDrawData data = new LuckDrawData();
        data.mSlot = record.getIndex();
        data.mTime = (int)record["TIME"];
        data.SetOverTime();
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() > data.GetOverTime()
            && (data.mSlot != GOLD_SLOT || (int)record["DAILY_COUNT"] < GOLD_DAILY_FREE);
    }

    // what a slot may give: (RESOURCE_TYPE, index, LUCK_DRAW weight); the better ones of every tenth draw only: blue
    // equipment of the gold slot, orange of the diamond slot
    static List<int[]> GetPool(int slot, bool better)
    {
        List<int[]> pool = new List<int[]>();
        NiceTable table = slot == PET_SLOT ? DataCenter.mPetConfig : DataCenter.mEquipConfig;
        int[] levels = slot == GOLD_SLOT ? new int[] { 15, 17 } : new int[] { 20, 22 };
        int quality = slot == GOLD_SLOT ? (int)QUALITY_TYPE.BLUE : (int)QUALITY_TYPE.ORANGE;
        foreach (DataRecord record in table.GetAllRecord().Values)
        {
            int weight = (int)record["LUCK_DRAW"];
            if (weight <= 0 || (slot != PET_SLOT && (Array.IndexOf(levels, (int)record["QUALITY_LEVEL"]) < 0
                || (better && (int)record["QUALITY"] < quality))))
            {
                continue;
            }
            pool.Add(new int[] { (int)(slot == PET_SLOT ? RESOURCE_TYPE.RESOURCE_PET : RESOURCE_TYPE.RESOURCE_EQUIP), record.getIndex(), weight });
        }
        return pool;
    }

    int[] Draw(List<int[]> pool)
    {
        int total = 0;
        foreach (int[] one in pool)
        {
            total += one[2];
        }
        int roll = mRandom.Next(total);
        foreach (int[] one in pool)
        {
            roll -= one[2];
            if (roll < 0)
            {
                return one;
            }
        }
        return pool[pool.Count - 1];
    }

    // INDEX (the slot), FREE, 10_ROUND: one draw, free when due, or ten; paid in gold (the gold slot) or diamonds;
    // RESULT_TABLE (RESOURCE_TYPE, RESOURCE_ID, RESOURCE_COUNT) what was drawn, LOTTERY_DATA the role's draws
    void Lottery(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int slot = (int)request["INDEX"];
        bool ten = (bool)request["10_ROUND"];
        bool free = (bool)request["FREE"] && !ten;
        DataRecord record = role == null ? null : GetLottery(role).GetRecord(slot);
        if (role == null || record == null)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_INVALID_REQUEST));
            return;
        }
        if (GetPool(slot, false).Count == 0 || (free && !IsFree(record)))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_CONDITION_NOTMATCH);
            return;
        }
        string priceKey = slot == GOLD_SLOT ? "LOTTERY_GOLD_PRICE" : slot == PET_SLOT ? "LOTTERY_PET_PRICE" : "LOTTERY_EQUIP_PRICE";
        int price = ShopServer.GetGlobalInt(priceKey);
        int cost = free ? 0 : ten ? (int)(price * 10 * 0.9f) : price;
        ERROR_CODE paid = cost <= 0 ? ERROR_CODE.ERROR_NONE
            : mServer.mShopServer.Pay(role, slot == GOLD_SLOT ? RESOURCE_TYPE.RESOURCE_GOLD : RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost);
        resp.set("RESULT", (int)paid);
        if (paid != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        if (free)
        {
            record.set("TIME", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            record.set("DAILY_COUNT", (int)record["DAILY_COUNT"] + 1);
        }
        NiceTable result = new NiceTable();
        string[] fields = { "INDEX", "RESOURCE_TYPE", "RESOURCE_ID", "RESOURCE_COUNT" };
        for (int i = 0; i < fields.Length; i++)
        {
            result.SetField(fields[i], FIELD_TYPE.FIELD_INT, i);
        }
        for (int i = 0; i < (ten ? 10 : 1); i++)
        {
            List<int[]> better = GetPool(slot, true);
            bool guaranteed = (int)record["TOTAL_COUNT"] % 10 == 9 && better.Count > 0;
            int[] drawn = Draw(guaranteed ? better : GetPool(slot, false));
            record.set("TOTAL_COUNT", (int)record["TOTAL_COUNT"] + 1);
            DataRecord one = result.CreateRecord(i + 1);
            one.set("RESOURCE_TYPE", drawn[0]);
            one.set("RESOURCE_ID", drawn[1]);
            one.set("RESOURCE_COUNT", 1);
            mServer.mEquipServer.AddResource(role, (RESOURCE_TYPE)drawn[0], drawn[1], 1);
        }
        resp.set("RESULT_TABLE", result);
        resp.set("LOTTERY_DATA", role.mLotteryTable);
        mServer.mDailyMissionServer.AddProgress(role, "LuckDraw", ten ? 10 : 1);
        LOG.log("Lottery > " + role.mName + " slot " + slot + (ten ? " ten" : free ? " free" : " one"));
    }
}
