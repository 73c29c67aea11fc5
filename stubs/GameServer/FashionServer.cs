// Stands in for the game server's fashions (RoleFashionWindow): two fashions of a part fused with a combiner into the one
// their FUSION_TO names (CS_FusionFashion), a fashion decomposed into a rune drawn from DecomposeConfig
// (CS_DecomposeFashion), runes (FuWenConfig) inset into a worn fashion and unloaded (CS_FashionInsetFuWen,
// CS_FashionUnloadFuWen), two runes of a quality fused into one of the next quality or of the same
// (CS_FusionFuWen, GlobalConfig's FUWEN_COMBINE_FACTOR_q percent); a fashion's runes come back to the bag when it goes
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public FashionServer mFashionServer = null;

    partial void RegisterFashionServer()
    {
        mFashionServer = new FashionServer(this);
    }
}

public class FashionServer
{
    GameServer mServer;
    Random mRandom = new Random();

    public FashionServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_FusionFashion", FusionFashion);
        server.Register("CS_DecomposeFashion", DecomposeFashion);
        server.Register("CS_FashionInsetFuWen", InsetFuWen);
        server.Register("CS_FashionUnloadFuWen", UnloadFuWen);
        server.Register("CS_FusionFuWen", FusionFuWen);
    }

    // the playing role's fashion DBID, or null
    DataRecord GetFashion(GameClientNet client, int dbid, out ServerRole role)
    {
        role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord fashion = role == null ? null : role.mEquipTable.GetRecord(dbid);
        DataRecord config = fashion == null ? null : EquipServer.GetEquipConfig(fashion);
        return config == null || (int)config["TYPE"] < (int)EQUIP_LOCATION.FASHION_WEAPON ? null : fashion;
    }

    // the fashion leaves the role, its runes back to the bag
    void RemoveFashion(ServerRole role, DataRecord fashion)
    {
        for (int i = 1; i <= 4; i++)
        {
            if ((int)fashion["GEM_" + i] > 0)
            {
                mServer.mRoleServer.AddItem(role, (int)fashion["GEM_" + i], 1);
            }
        }
        mServer.mEquipServer.RemoveEquip(role, (int)fashion["DBID"]);
    }

    // DBID_1 and DBID_2, two fashions of a part not worn that can be fused (FUSION_TO), and a combiner COMBINER_ID from
    // the bag: EQUIP_INDEX, the fashion that comes of them
    void FusionFashion(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord first = GetFashion(client, (int)request["DBID_1"], out role);
        DataRecord second = GetFashion(client, (int)request["DBID_2"], out role);
        int combiner = (int)request["COMBINER_ID"];
        DataRecord firstConfig = first == null ? null : EquipServer.GetEquipConfig(first);
        DataRecord secondConfig = second == null ? null : EquipServer.GetEquipConfig(second);
        if (firstConfig == null || secondConfig == null || first == second || (int)firstConfig["TYPE"] != (int)secondConfig["TYPE"]
            || (int)first["USE_SLOT"] != 0 || (int)second["USE_SLOT"] != 0 || (int)firstConfig["FUSION_TO"] == 0 || (int)secondConfig["FUSION_TO"] == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NOTEXCHANGABLE);
            return;
        }
        if ((int)DataCenter.mItemConfig.GetData(combiner, "TYPE") != (int)ITEM_TYPE.FASHION_COMBINER
            || !mServer.mRoleServer.RemoveItem(role, combiner, 1))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        RemoveFashion(role, first);
        RemoveFashion(role, second);
        int fashionIndex = (int)firstConfig["FUSION_TO"];
        mServer.mEquipServer.AddEquip(role, fashionIndex);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("EQUIP_INDEX", fashionIndex);
    }

    // the fashion DBID, not worn, gives a rune drawn from its DECOMPOSE_ID rows of DecomposeConfig (RATE in ten
    // thousandths): ITEMS (ITEM_ID, RESOURCE_TYPE)
    void DecomposeFashion(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord fashion = GetFashion(client, (int)request["DBID"], out role);
        int decomposeID = fashion == null ? 0 : (int)EquipServer.GetEquipConfig(fashion)["DECOMPOSE_ID"];
        if (decomposeID == 0 || (int)fashion["USE_SLOT"] != 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NOTDECOMPOSABLE);
            return;
        }
        int roll = mRandom.Next(10000);
        int itemID = 0;
        foreach (DataRecord record in DataCenter.mDecomposeConfig.GetAllRecord().Values)
        {
            if ((int)record["DECOMP_ID"] == decomposeID && itemID == 0 && (roll -= (int)record["RATE"]) < 0)
            {
                itemID = (int)record["ITEM_ID"];
            }
        }
        RemoveFashion(role, fashion);
        NiceTable items = new NiceTable();
        items.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        items.SetField("ITEM_ID", FIELD_TYPE.FIELD_INT, 1);
        items.SetField("RESOURCE_TYPE", FIELD_TYPE.FIELD_INT, 2);
        if (itemID > 0)
        {
            mServer.mRoleServer.AddItem(role, itemID, 1);
            DataRecord item = items.CreateRecord(1);
            item.set("ITEM_ID", itemID);
            item.set("RESOURCE_TYPE", (int)RESOURCE_TYPE.RESOURCE_ITEM);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ITEMS", items);
    }

    // the rune FUWEN_ID from the bag into the empty SLOT (up to the fashion's FUWEN_NUM) of the fashion DBID, whose part
    // the rune's USE_PARTS holds (bit TYPE - FASHION_WEAPON)
    void InsetFuWen(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord fashion = GetFashion(client, (int)request["DBID"], out role);
        int slot = (int)request["SLOT"];
        int fuWenID = (int)request["FUWEN_ID"];
        DataRecord fuWen = DataCenter.mFuWen.GetRecord(fuWenID);
        DataRecord config = fashion == null ? null : EquipServer.GetEquipConfig(fashion);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (config == null || slot < 1 || slot > Math.Min(4, (int)config["FUWEN_NUM"]) || (int)fashion["GEM_" + slot] != 0)
        {
            result = ERROR_CODE.ERROR_INVALID_EQUIP_ID;
        }
        else if (fuWen == null || ((int)fuWen["USE_PARTS"] & (1 << ((int)config["TYPE"] - (int)EQUIP_LOCATION.FASHION_WEAPON))) == 0)
        {
            result = ERROR_CODE.ERROR_INVALID_ITEM;
        }
        else if (!mServer.mRoleServer.RemoveItem(role, fuWenID, 1))
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
        }
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            fashion.set("GEM_" + slot, fuWenID);
            if ((int)fashion["USE_SLOT"] != 0)
            {
                client.mAfterAnswerList.Add(mServer.mEquipServer.AttributesEvent(role));
            }
        }
    }

    // the rune in SLOT of the fashion DBID back to the bag
    void UnloadFuWen(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord fashion = GetFashion(client, (int)request["DBID"], out role);
        int slot = (int)request["SLOT"];
        if (fashion == null || slot < 1 || slot > 4 || (int)fashion["GEM_" + slot] == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        mServer.mRoleServer.AddItem(role, (int)fashion["GEM_" + slot], 1);
        fashion.set("GEM_" + slot, 0);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        if ((int)fashion["USE_SLOT"] != 0)
        {
            client.mAfterAnswerList.Add(mServer.mEquipServer.AttributesEvent(role));
        }
    }

    // FUWEN_ID1 and FUWEN_ID2, two runes of one QUALITY from the bag: ITEM_ID, a rune of the next quality at
    // FUWEN_COMBINE_FACTOR_<QUALITY> percent, else of the same
    void FusionFuWen(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int first = (int)request["FUWEN_ID1"];
        int second = (int)request["FUWEN_ID2"];
        DataRecord firstRecord = DataCenter.mFuWen.GetRecord(first);
        DataRecord secondRecord = DataCenter.mFuWen.GetRecord(second);
        if (role == null || firstRecord == null || secondRecord == null || (int)firstRecord["QUALITY"] != (int)secondRecord["QUALITY"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_ITEM);
            return;
        }
        int quality = (int)firstRecord["QUALITY"];
        if (!mServer.mEquipServer.HasResource(role, RESOURCE_TYPE.RESOURCE_ITEM, first, first == second ? 2 : 1)
            || !mServer.mEquipServer.HasResource(role, RESOURCE_TYPE.RESOURCE_ITEM, second, 1))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        List<int> runes = Runes(quality + 1);
        if (runes.Count == 0 || mRandom.Next(100) >= (int)DataCenter.mGlobalConfig.GetData("FUWEN_COMBINE_FACTOR_" + quality, "VALUE"))
        {
            runes = Runes(quality);
        }
        mServer.mRoleServer.RemoveItem(role, first, 1);
        mServer.mRoleServer.RemoveItem(role, second, 1);
        int rune = runes[mRandom.Next(runes.Count)];
        mServer.mRoleServer.AddItem(role, rune, 1);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ITEM_ID", rune);
    }

    // the runes (FuWenConfig) of a quality
    static List<int> Runes(int quality)
    {
        List<int> runes = new List<int>();
        foreach (DataRecord record in DataCenter.mFuWen.GetAllRecord().Values)
        {
            if ((int)record["QUALITY"] == quality)
            {
                runes.Add(record.getIndex());
            }
        }
        return runes;
    }
}
