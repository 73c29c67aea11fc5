// Stands in for the game server's shops (Shop): the child shops of a shop and the goods that a role finds there, the
// goods of a child shop that refreshes (TIME_FRESH seconds, or by hand for diamonds), and what the role buys
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public ShopServer mShopServer = null;

    partial void RegisterShopServer()
    {
        mShopServer = new ShopServer(this);
    }
}

public partial class ServerRole
{
    // the goods of each child shop that refreshes: CHILD_SHOP_ID -> (Shop INDEX -> count left), and the refresh period
    // (unix seconds / TIME_FRESH) they were drawn in
    public Dictionary<int, Dictionary<int, int>> mShopGoodsMap = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, long> mShopPeriodMap = new Dictionary<int, long>();
    // the goods bought in a child shop that does not refresh: Shop INDEX -> count
    public Dictionary<int, int> mShopBoughtMap = new Dictionary<int, int>();
    // the refreshes by hand on the day mShopRefreshDay (days since 1970)
    public int mShopRefreshCount;
    public long mShopRefreshDay;
}

public class ShopServer
{
    GameServer mServer;
    Random mRandom = new Random();

    public ShopServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestShopList", ShopList);
        server.Register("CS_RefreshShopList", RefreshShopList);
        server.Register("CS_BuyItem", BuyItem);
    }

    // the Shop rows of a child shop at the role's shop level: the highest SHOP_LEVEL of its rows that the role's level
    // reaches (the guild shop's: its guild's shop level)
    List<DataRecord> GetChildShopRows(ServerRole role, int shopID, int childShopID)
    {
        int level = 0;
        int roleLevel = childShopID == GuildServer.GUILD_SHOP_ID ? mServer.mGuildServer.GetShopLevel(role) : role.mLevel;
        foreach (DataRecord record in DataCenter.mShop.GetAllRecord().Values)
        {
            int shopLevel = (int)record["SHOP_LEVEL"];
            if ((int)record["SHOP_ID"] == shopID && (int)record["CHILD_SHOP_ID"] == childShopID && shopLevel <= roleLevel)
            {
                level = Math.Max(level, shopLevel);
            }
        }
        List<DataRecord> rows = new List<DataRecord>();
        foreach (DataRecord record in DataCenter.mShop.GetAllRecord().Values)
        {
            if ((int)record["SHOP_ID"] == shopID && (int)record["CHILD_SHOP_ID"] == childShopID && (int)record["SHOP_LEVEL"] == level)
            {
                rows.Add(record);
            }
        }
        return rows;
    }

    long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    int GetRefreshCount(ServerRole role)
    {
        long today = Now() / 86400;
        if (role.mShopRefreshDay != today)
        {
            role.mShopRefreshDay = today;
            role.mShopRefreshCount = 0;
        }
        return role.mShopRefreshCount;
    }

    // the goods of a refreshing child shop: of each NUM group of its rows, one drawn by PROBABILITY, with its
    // MAX_NUM_BUY_SINGLE to buy
    Dictionary<int, int> DrawGoods(List<DataRecord> rows)
    {
        Dictionary<int, List<DataRecord>> groupMap = new Dictionary<int, List<DataRecord>>();
        foreach (DataRecord record in rows)
        {
            int group = (int)record["NUM"];
            if (!groupMap.ContainsKey(group))
            {
                groupMap[group] = new List<DataRecord>();
            }
            groupMap[group].Add(record);
        }
        Dictionary<int, int> goods = new Dictionary<int, int>();
        foreach (List<DataRecord> group in groupMap.Values)
        {
            int total = 0;
            foreach (DataRecord record in group)
            {
                total += (int)record["PROBABILITY"];
            }
            int roll = mRandom.Next(Math.Max(total, 1));
            foreach (DataRecord record in group)
            {
                roll -= (int)record["PROBABILITY"];
                if (roll < 0 || record == group[group.Count - 1])
                {
                    goods[record.getIndex()] = (int)record["MAX_NUM_BUY_SINGLE"];
                    break;
                }
            }
        }
        return goods;
    }

    // the goods of the role's refreshing child shop in this period, drawn anew when a period began
    Dictionary<int, int> GetGoods(ServerRole role, List<DataRecord> rows, int childShopID)
    {
        long period = Now() / (int)(float)rows[0]["TIME_FRESH"];
        long drawnPeriod;
        if (!role.mShopGoodsMap.ContainsKey(childShopID) || !role.mShopPeriodMap.TryGetValue(childShopID, out drawnPeriod) || drawnPeriod != period)
        {
            role.mShopGoodsMap[childShopID] = DrawGoods(rows);
            role.mShopPeriodMap[childShopID] = period;
        }
        return role.mShopGoodsMap[childShopID];
    }

    // TIME (seconds to the next refresh), REFRESH_COUNT and RESULT_TABLE (COUNT, ID_i, COUNT_i) of a refreshing child shop
    void SetGoods(ServerRole role, List<DataRecord> rows, int childShopID, tEvent resp)
    {
        int refreshTime = (int)(float)rows[0]["TIME_FRESH"];
        NiceData goodsData = new NiceData();
        int count = 0;
        foreach (KeyValuePair<int, int> goods in GetGoods(role, rows, childShopID))
        {
            ++count;
            goodsData.set("ID_" + count, goods.Key);
            goodsData.set("COUNT_" + count, goods.Value);
        }
        goodsData.set("COUNT", count);
        resp.set("TIME", (float)(refreshTime - Now() % refreshTime));
        resp.set("REFRESH_COUNT", GetRefreshCount(role));
        resp.set("RESULT_TABLE", goodsData);
    }

    // SHOP_ID: COUNT, and INDEX_i (a Shop row), SHOP_i (CHILD_SHOP_ID) and LEVEL_i of each child shop; with CHILD_SHOP_ID
    // of a refreshing child shop, its goods (SetGoods)
    void ShopList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int shopID = (int)request["SHOP_ID"];
        int childShopID = (int)request["CHILD_SHOP_ID"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        List<int> childShopList = new List<int>();
        foreach (DataRecord record in DataCenter.mShop.GetAllRecord().Values)
        {
            int id = (int)record["CHILD_SHOP_ID"];
            if ((int)record["SHOP_ID"] == shopID && !childShopList.Contains(id) && GetChildShopRows(role, shopID, id).Count > 0)
            {
                childShopList.Add(id);
                resp.set("INDEX_" + childShopList.Count, record.getIndex());
                resp.set("SHOP_" + childShopList.Count, id);
                resp.set("LEVEL_" + childShopList.Count, (int)GetChildShopRows(role, shopID, id)[0]["SHOP_LEVEL"]);
            }
        }
        if (childShopList.Count == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NOEXIST_SHOP_CONFIG);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("COUNT", childShopList.Count);
        if (childShopList.Contains(childShopID))
        {
            List<DataRecord> rows = GetChildShopRows(role, shopID, childShopID);
            if ((float)rows[0]["TIME_FRESH"] > 0f)
            {
                SetGoods(role, rows, childShopID, resp);
            }
        }
    }

    // SHOP_ID, CHILD_SHOP_ID of a child shop that MANUAL_REFRESH allows: its goods drawn anew; the first refresh of a day
    // is free, each after costs REFRESH_COUNT * DAILY_MANUAL_REFRESH_SHOP_COEFFICIENT1 + ..._COEFFICIENT2 diamonds, up to
    // DAILY_MANUAL_REFRESH_SHOP_COUNT more
    void RefreshShopList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int childShopID = (int)request["CHILD_SHOP_ID"];
        List<DataRecord> rows = role == null ? null : GetChildShopRows(role, (int)request["SHOP_ID"], childShopID);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (rows.Count == 0 || !(bool)rows[0]["MANUAL_REFRESH"] || (float)rows[0]["TIME_FRESH"] <= 0f)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NOEXIST_SHOP_CONFIG);
            return;
        }
        int refreshCount = GetRefreshCount(role);
        int cost = refreshCount <= 0 ? 0 : refreshCount * GetGlobalInt("DAILY_MANUAL_REFRESH_SHOP_COEFFICIENT1") + GetGlobalInt("DAILY_MANUAL_REFRESH_SHOP_COEFFICIENT2");
        if (refreshCount > GetGlobalInt("DAILY_MANUAL_REFRESH_SHOP_COUNT"))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ACTION_DAILY_QUOTA_FINISHED);
            return;
        }
        if (role.mDiamond < cost)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
            return;
        }
        role.mDiamond -= cost;
        role.mShopRefreshCount = refreshCount + 1;
        role.mShopGoodsMap[childShopID] = DrawGoods(rows);
        role.mShopPeriodMap[childShopID] = Now() / (int)(float)rows[0]["TIME_FRESH"];
        mServer.mRoleServer.SendRoleChanged(role);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        SetGoods(role, rows, childShopID, resp);
    }

    public static int GetGlobalInt(string key)
    {
        return DataCenter.mGlobalConfig.GetData(key, "VALUE").Int();
    }

    // INDEX (a Shop row), NUM: the role pays NUM times its PRICE (DISCOUNT tenths of it) in its CURRENCY and gets NUM
    // times its NUM_ITEM; refused past the goods' count (EXCEED: how many too many), without the price, below its VIP
    void BuyItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord goods = DataCenter.mShop.GetRecord((int)request["INDEX"]);
        int num = (int)request["NUM"];
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (goods == null || num <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NOEXIST_BUY_ITEM_LIST);
            return;
        }
        int index = goods.getIndex();
        int childShopID = (int)goods["CHILD_SHOP_ID"];
        int maxCount = (int)goods["MAX_NUM_BUY_SINGLE"];
        int left = maxCount;
        Dictionary<int, int> shopGoods = null;
        if ((float)goods["TIME_FRESH"] > 0f)
        {
            shopGoods = GetGoods(role, GetChildShopRows(role, (int)goods["SHOP_ID"], childShopID), childShopID);
            if (!shopGoods.TryGetValue(index, out left))
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_SHOP_WRONG_ITEMLIST);
                return;
            }
        }
        else if (role.mShopBoughtMap.ContainsKey(index))
        {
            left -= role.mShopBoughtMap[index];
        }
        if (maxCount > 0 && num > left)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_SHOP_OVER_ITEMLIST);
            resp.set("EXCEED", num - left);
            return;
        }
        if (mServer.mCashServer.GetVipLevel(role) < (int)goods["VIP"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_VIP_LEVEL_TOO_LOW);
            return;
        }
        int discount = (int)goods["DISCOUNT"];
        int cost = (int)Math.Floor((int)goods["PRICE"] * (discount > 0 ? discount / 10f : 1f)) * num;
        ERROR_CODE result = Pay(role, (RESOURCE_TYPE)(int)goods["CURRENCY"], (int)goods["COST_ITEM_INDEX"], cost);
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        if (shopGoods != null)
        {
            shopGoods[index] = left - num;
        }
        else
        {
            role.mShopBoughtMap[index] = maxCount - left + num;
        }
        mServer.mMailServer.AddResource(role, new ResourceReward((int)goods["ID_ITEM"], (int)goods["RESOURCE_TYPE"], (int)goods["NUM_ITEM"] * num));
        mServer.mDailyMissionServer.AddProgress(role, "ShopBuy", 1);
        LOG.log("Shop > " + role.mName + " bought " + num + " of " + index);
    }

    // the role pays the cost in gold, diamonds, guild contribution (SC_CharSelf) or items (SC_RemoveItem); ERROR_NONE, or
    // what it lacks
    public ERROR_CODE Pay(ServerRole role, RESOURCE_TYPE type, int itemIndex, int cost)
    {
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                if (role.mGold < cost)
                {
                    return ERROR_CODE.ERROR_SHOP_NOTENOUGH_GOLD;
                }
                role.mGold -= cost;
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                if (role.mDiamond < cost)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
                }
                role.mDiamond -= cost;
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM:
                return mServer.mRoleServer.RemoveItem(role, itemIndex, cost) ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
            case RESOURCE_TYPE.RESOURCE_GUILD_DONATE_PONT:
                if (role.mGuildContribution < cost)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_CONTRIBUTION;
                }
                role.mGuildContribution -= cost;
                mServer.mGuildServer.SendContribution(role);
                return ERROR_CODE.ERROR_NONE;
            case RESOURCE_TYPE.RESOURCE_HORNOR:
                if (role.mPVPHonor < cost)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_RESOURCE;
                }
                role.mPVPHonor -= cost;
                break;
            default:
                return ERROR_CODE.ERROR_NO_ENOUGH_RESOURCE;
        }
        mServer.mRoleServer.SendRoleChanged(role);
        return ERROR_CODE.ERROR_NONE;
    }
}
