// Stands in for the game server's cultivation of equipment (RoleCultivateWindow): strengthening with other equipment and
// stones (CS_EquipIntensify), refining for resources at a rate (CS_EquipForge), gems inset, unloaded, upgraded for forge
// points and decomposed into them (CS_EquipmentInsetGem, CS_EquipmentUnloadGem, CS_GemUpgrated, CS_GemDecomposeOnly),
// enchanting for diamonds and its stars for gold and orange equipment or fragments (CS_EquipAttachMagic,
// CS_EquipAttachMagicAlter); each rule reads the tables that the client reads
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public CultivateServer mCultivateServer = null;

    partial void RegisterCultivateServer()
    {
        mCultivateServer = new CultivateServer(this);
    }
}

public partial class ServerRole
{
    // its gem forge points (PLAYER_DATA.FORGE_POINT): gems decomposed give them, gems upgraded take them
    public int mForgePoint;
}

public class CultivateServer
{
    // the equipment quality that enchanting asks for (RoleCultivateWindow.mEnchantmentMinQaulity)
    const int ENCHANTMENT_MIN_QUALITY = (int)QUALITY_TYPE.ORANGE;

    GameServer mServer;
    Random mRandom = new Random();

    public CultivateServer(GameServer server)
    {
        mServer = server;
        server.mRoleServer.mPlayerDataFunction += (role, playerData) =>
            playerData.set((int)CS_RequestRoleData.PLAYER_DATA.FORGE_POINT, role.mForgePoint);
        server.Register("CS_EquipIntensify", Intensify);
        server.Register("CS_EquipForge", Forge);
        server.Register("CS_EquipmentInsetGem", InsetGem);
        server.Register("CS_EquipmentUnloadGem", UnloadGem);
        server.Register("CS_GemUpgrated", UpgradeGem);
        server.Register("CS_GemDecomposeOnly", DecomposeGem);
        server.Register("CS_EquipAttachMagic", AttachMagic);
        server.Register("CS_EquipAttachMagicAlter", AttachMagicAlter);
    }

    // the playing role's piece of equipment DBID, or null
    DataRecord GetEquip(GameClientNet client, int dbid, out ServerRole role)
    {
        role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord equip = role == null ? null : role.mEquipTable.GetRecord(dbid);
        return equip == null || EquipServer.GetEquipConfig(equip) == null ? null : equip;
    }

    // after a worn piece grew, the role's attributes follow it
    void AfterGrowth(GameClientNet client, ServerRole role, DataRecord equip)
    {
        if ((int)equip["USE_SLOT"] != 0)
        {
            client.mAfterAnswerList.Add(mServer.mEquipServer.AttributesEvent(role));
        }
    }

    // the experience to the next strengthening level of an equipment of that quality (EquipExpConfig), 0 at the end
    static int NeedExp(int level, int quality)
    {
        return (int)DataCenter.mEquipExpConfig.GetData(level + 1, "EXP_" + ((QUALITY_TYPE)quality).ToString());
    }

    // the piece DBID takes the experience of what DATABUFFER names (a count and the DBIDs of other pieces, not worn; a
    // count and an item index per strengthening stone): each piece its EXP and all it took, each stone its VALUE; LEVEL
    // and EXP grow up to its INTENSIFY_LEVEL
    void Intensify(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["DBID"], out role);
        DataBuffer data = request.getObject("DATABUFFER") as DataBuffer;
        int count;
        if (equip == null || data == null || !data.seek(0) || !data.read(out count))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        List<DataRecord> consumeEquips = new List<DataRecord>();
        for (int i = 0, dbid; i < count && data.read(out dbid); i++)
        {
            DataRecord consume = role.mEquipTable.GetRecord(dbid);
            if (consume == null || consume == equip || (int)consume["USE_SLOT"] != 0 || consumeEquips.Contains(consume))
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_CANNOT_USE_INTEQUIP);
                return;
            }
            consumeEquips.Add(consume);
        }
        Dictionary<int, int> consumeItems = new Dictionary<int, int>();
        List<int> stones = UICommon.GetStrengthenStoneIndexList();
        data.read(out count);
        for (int i = 0, index; i < count && data.read(out index); i++)
        {
            int num;
            consumeItems.TryGetValue(index, out num);
            consumeItems[index] = num + 1;
            if (!stones.Contains(index))
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_CANNOT_USE_INTSTONE);
                return;
            }
        }
        if (consumeEquips.Count + consumeItems.Count == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NEED_SELECT_EQUIP);
            return;
        }
        foreach (KeyValuePair<int, int> item in consumeItems)
        {
            if (mServer.mRoleServer.GetItemCount(role, item.Key) < item.Value)
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
                return;
            }
        }
        int exp = (int)equip["STRENGTHEN_EXP"];
        foreach (DataRecord consume in consumeEquips)
        {
            DataRecord config = EquipServer.GetEquipConfig(consume);
            exp += (int)config["EXP"] + (int)consume["STRENGTHEN_EXP"];
            for (int level = 0; level < (int)consume["STRENGTHEN_LEVEL"]; level++)
            {
                exp += NeedExp(level, (int)config["QUALITY"]);
            }
            mServer.mEquipServer.RemoveEquip(role, (int)consume["DBID"]);
        }
        foreach (KeyValuePair<int, int> item in consumeItems)
        {
            exp += item.Value * (int)DataCenter.mItemConfig.GetData(item.Key, "VALUE");
            mServer.mRoleServer.RemoveItem(role, item.Key, item.Value);
        }
        DataRecord equipConfig = EquipServer.GetEquipConfig(equip);
        int strengthenLevel = (int)equip["STRENGTHEN_LEVEL"];
        int needExp;
        while (strengthenLevel < (int)equipConfig["INTENSIFY_LEVEL"]
            && (needExp = NeedExp(strengthenLevel, (int)equipConfig["QUALITY"])) > 0 && exp >= needExp)
        {
            exp -= needExp;
            ++strengthenLevel;
        }
        if (strengthenLevel >= (int)equipConfig["INTENSIFY_LEVEL"])
        {
            exp = 0;
        }
        equip.set("STRENGTHEN_LEVEL", strengthenLevel);
        equip.set("STRENGTHEN_EXP", exp);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("LEVEL", strengthenLevel);
        resp.set("EXP", exp);
        AfterGrowth(client, role, equip);
    }

    // the piece DBID's next refining level (EquipForgeLevel): its resources (RES_TYPE_i, RES_ID_i, RES_NUM_i) are spent
    // and it succeeds at its RATE percent: SUCCESS
    void Forge(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["DBID"], out role);
        if (equip == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        DataRecord forgeLevel = DataCenter.mEquipRefineLevel.GetRecord((int)equip["REFINE_LEVEL"] + 1);
        if (forgeLevel == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MAX_FORGE_LEVEL);
            return;
        }
        for (int i = 1; i < 10; i++)
        {
            RESOURCE_TYPE type = (RESOURCE_TYPE)(int)forgeLevel["RES_TYPE_" + i];
            if (type != RESOURCE_TYPE.RESOURCE_NONE && !mServer.mEquipServer.HasResource(role, type, (int)forgeLevel["RES_ID_" + i], (int)forgeLevel["RES_NUM_" + i]))
            {
                resp.set("RESULT", (int)(type == RESOURCE_TYPE.RESOURCE_GOLD ? ERROR_CODE.ERROR_NO_ENOUGH_GOLD
                    : type == RESOURCE_TYPE.RESOURCE_DIAMOND ? ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND : ERROR_CODE.ERROR_NO_ENOUGH_ITEM));
                return;
            }
        }
        for (int i = 1; i < 10; i++)
        {
            RESOURCE_TYPE type = (RESOURCE_TYPE)(int)forgeLevel["RES_TYPE_" + i];
            if (type != RESOURCE_TYPE.RESOURCE_NONE)
            {
                mServer.mEquipServer.TakeResource(role, type, (int)forgeLevel["RES_ID_" + i], (int)forgeLevel["RES_NUM_" + i]);
            }
        }
        bool success = mRandom.Next(100) < (int)forgeLevel["RATE"];
        if (success)
        {
            equip.set("REFINE_LEVEL", (int)equip["REFINE_LEVEL"] + 1);
            AfterGrowth(client, role, equip);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("SUCCESS", success);
    }

    // the gem GEM_ID (GemConfig) from the bag into the empty SLOT (1..4) of the equipment EQUIP_DBID, which holds no gem
    // of its COLOR yet
    void InsetGem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["EQUIP_DBID"], out role);
        int gemID = (int)request["GEM_ID"];
        int slot = (int)request["SLOT"];
        DataRecord gem = DataCenter.mGemConfig.GetRecord(gemID);
        if (equip == null || (int)EquipServer.GetEquipConfig(equip)["TYPE"] > (int)EQUIP_LOCATION.EQUIP_FOOT || slot < 1 || slot > 4
            || (int)equip["GEM_" + slot] != 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        if (gem == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NEED_SELECT_GEM);
            return;
        }
        for (int i = 1; i <= 4; i++)
        {
            if ((int)DataCenter.mGemConfig.GetData((int)equip["GEM_" + i], "COLOR") == (int)gem["COLOR"])
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NOT_INSET_SMAE_GEM_ID);
                return;
            }
        }
        if (!mServer.mRoleServer.RemoveItem(role, gemID, 1))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_GEM);
            return;
        }
        equip.set("GEM_" + slot, gemID);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        AfterGrowth(client, role, equip);
    }

    // the gem in SLOT of the equipment EQUIP_DBID (a SLOT below 0: all its gems) back to the bag
    void UnloadGem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["EQUIP_DBID"], out role);
        int slot = (int)request["SLOT"];
        if (equip == null || slot == 0 || slot > 4)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        bool unloaded = false;
        for (int i = 1; i <= 4; i++)
        {
            int gemID = (int)equip["GEM_" + i];
            if ((slot < 0 || slot == i) && gemID > 0)
            {
                mServer.mRoleServer.AddItem(role, gemID, 1);
                equip.set("GEM_" + i, 0);
                unloaded = true;
            }
        }
        resp.set("RESULT", (int)(unloaded ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_EQUIP_NEED_SELECT_GEM));
        if (unloaded)
        {
            AfterGrowth(client, role, equip);
        }
    }

    // the gem GEM_ID to the gem of its COLOR a LEVEL up, for its UPGRATE forge points: the one in SLOT of the equipment
    // EQUIP_DBID, or (no equipment) one in the bag
    void UpgradeGem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int gemID = (int)request["GEM_ID"];
        DataRecord gem = DataCenter.mGemConfig.GetRecord(gemID);
        DataRecord next = null;
        foreach (DataRecord record in DataCenter.mGemConfig.GetAllRecord().Values)
        {
            if (gem != null && (int)record["COLOR"] == (int)gem["COLOR"] && (int)record["LEVEL"] == (int)gem["LEVEL"] + 1)
            {
                next = record;
            }
        }
        int slot = (int)request["SLOT"];
        DataRecord equip = role == null ? null : role.mEquipTable.GetRecord((int)request["EQUIP_DBID"]);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || gem == null || (equip == null ? mServer.mRoleServer.GetItemCount(role, gemID) == 0
            : slot < 1 || slot > 4 || (int)equip["GEM_" + slot] != gemID))
        {
            result = ERROR_CODE.ERROR_EQUIP_NEED_SELECT_GEM;
        }
        else if (next == null)
        {
            result = ERROR_CODE.ERROR_EQUIP_GEM_MAX_LEVEL;
        }
        else if (role.mForgePoint < (int)gem["UPGRATE"])
        {
            result = ERROR_CODE.ERROR_EQUIP_NO_ENOUGH_FORGE_POINT;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            return;
        }
        role.mForgePoint -= (int)gem["UPGRATE"];
        if (equip != null)
        {
            equip.set("GEM_" + slot, next.getIndex());
            AfterGrowth(client, role, equip);
        }
        else
        {
            mServer.mRoleServer.RemoveItem(role, gemID, 1);
            mServer.mRoleServer.AddItem(role, next.getIndex(), 1);
        }
        mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.GEM_UPGRADE, 1);
    }

    // the gems of GEM_LIST (a count, then a gem index and a number each) leave the bag for their DECOMPOSE forge points
    void DecomposeGem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataBuffer data = request.getObject("GEM_LIST") as DataBuffer;
        Dictionary<int, int> gems = new Dictionary<int, int>();
        int count;
        if (role != null && data != null && data.seek(0) && data.read(out count))
        {
            for (int i = 0, index, num; i < count && data.read(out index) && data.read(out num); i++)
            {
                if (DataCenter.mGemConfig.GetRecord(index) == null || num <= 0 || mServer.mRoleServer.GetItemCount(role, index) < num)
                {
                    resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_GEM);
                    return;
                }
                gems[index] = num;
            }
        }
        if (gems.Count == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NEED_SELECT_GEM_FOR_DECOMPOSE);
            return;
        }
        foreach (KeyValuePair<int, int> gem in gems)
        {
            mServer.mRoleServer.RemoveItem(role, gem.Key, gem.Value);
            role.mForgePoint += gem.Value * (int)DataCenter.mGemConfig.GetData(gem.Key, "DECOMPOSE");
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // the enchantments that an equipment of that TYPE can take (AttachMagicSlots' ATTM_1..6)
    static bool CanAttach(DataRecord config, int attmID)
    {
        DataRecord slots = DataCenter.mAttachMagicSlots.GetRecord((int)config["TYPE"]);
        for (int i = 1; slots != null && i < 7; i++)
        {
            if (attmID != 0 && (int)slots["ATTM_" + i] == attmID)
            {
                return true;
            }
        }
        return false;
    }

    // the experience from STAR to the next star of the enchantment (AttachMagics' ATTM_EXP of that star), 0 at its last
    static int StarExp(int attmID, int star)
    {
        int exp = 0;
        bool last = true;
        foreach (DataRecord record in DataCenter.mAttachMagics.GetAllRecord().Values)
        {
            if ((int)record["ATTM_ID"] == attmID && (int)record["ATTM_STAR"] == star)
            {
                exp = (int)record["ATTM_EXP"];
            }
            last = last && ((int)record["ATTM_ID"] != attmID || (int)record["ATTM_STAR"] <= star);
        }
        return last ? 0 : exp;
    }

    // EQUIP_ID, an orange equipment: with ATTM_ID, its first enchantment for ENCHANTMENT_ORIGINAL_COST diamonds; else
    // DATABUFFER (a count and the DBIDs of orange equipment not worn; a count, then an index and a number of each
    // orange fragment) gives its enchantment stars experience (GlobalConfig's ENCHANTMENT_EXP_1..4) for gold
    // (ENCHANTMENT_COST_1..4): ATTM_STAR, ATTM_EXP
    void AttachMagic(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["EQUIP_ID"], out role);
        DataRecord config = equip == null ? null : EquipServer.GetEquipConfig(equip);
        if (config == null || (int)config["QUALITY"] < ENCHANTMENT_MIN_QUALITY)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_ATTM_NOT_ALLOWED);
            return;
        }
        int attmID = (int)request["ATTM_ID"];
        if (attmID != 0)
        {
            ERROR_CODE result = (int)equip["ATTM_ID"] != 0 ? ERROR_CODE.ERROR_EQUIP_ATTM_ALREADY_EXISTS
                : !CanAttach(config, attmID) ? ERROR_CODE.ERROR_EQUIP_INVALID_ATTM_INDEX
                : mServer.mEquipServer.TakeResource(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_ORIGINAL_COST", "VALUE"));
            if (result == ERROR_CODE.ERROR_NONE)
            {
                equip.set("ATTM_ID", attmID);
                AfterGrowth(client, role, equip);
            }
            resp.set("RESULT", (int)result);
            return;
        }
        if ((int)equip["ATTM_ID"] == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NO_ATTM);
            return;
        }
        // what each consumed thing gives and costs: 1 orange fragment, 2 orange equipment, 3 and 4 the same above orange
        int exp = 0;
        int gold = 0;
        List<DataRecord> consumeEquips = new List<DataRecord>();
        Dictionary<int, int> consumeItems = new Dictionary<int, int>();
        DataBuffer data = request.getObject("DATABUFFER") as DataBuffer;
        int count;
        if (data != null && data.seek(0) && data.read(out count))
        {
            for (int i = 0, dbid; i < count && data.read(out dbid); i++)
            {
                DataRecord consume = role.mEquipTable.GetRecord(dbid);
                DataRecord consumeConfig = consume == null ? null : EquipServer.GetEquipConfig(consume);
                if (consumeConfig == null || consume == equip || (int)consume["USE_SLOT"] != 0 || (int)consumeConfig["QUALITY"] < ENCHANTMENT_MIN_QUALITY)
                {
                    resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NEED_SELECT_EQUIP);
                    return;
                }
                string kind = (int)consumeConfig["QUALITY"] == ENCHANTMENT_MIN_QUALITY ? "2" : "4";
                exp += (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_" + kind, "VALUE");
                gold += (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_" + kind, "VALUE");
                consumeEquips.Add(consume);
            }
            data.read(out count);
            for (int i = 0, index, num; i < count && data.read(out index) && data.read(out num); i++)
            {
                int quality = 0;
                foreach (DataRecord composition in DataCenter.mEquipComposition.GetAllRecord().Values)
                {
                    if ((int)composition["ITEM_INDEX"] == index)
                    {
                        quality = (int)DataCenter.mEquipConfig.GetData((int)composition["EQUIP_INDEX"], "QUALITY");
                    }
                }
                if (quality < ENCHANTMENT_MIN_QUALITY || num <= 0 || mServer.mRoleServer.GetItemCount(role, index) < num)
                {
                    resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
                    return;
                }
                string kind = quality == ENCHANTMENT_MIN_QUALITY ? "1" : "3";
                exp += num * (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_" + kind, "VALUE");
                gold += num * (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_" + kind, "VALUE");
                consumeItems[index] = num;
            }
        }
        if (exp == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NEED_SELECT_EQUIP);
            return;
        }
        if (StarExp((int)equip["ATTM_ID"], (int)equip["ATTM_STAR"]) == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_ATTM_MAX);
            return;
        }
        ERROR_CODE paid = mServer.mEquipServer.TakeResource(role, RESOURCE_TYPE.RESOURCE_GOLD, 0, gold);
        if (paid != ERROR_CODE.ERROR_NONE)
        {
            resp.set("RESULT", (int)paid);
            return;
        }
        foreach (DataRecord consume in consumeEquips)
        {
            mServer.mEquipServer.RemoveEquip(role, (int)consume["DBID"]);
        }
        foreach (KeyValuePair<int, int> item in consumeItems)
        {
            mServer.mRoleServer.RemoveItem(role, item.Key, item.Value);
        }
        int star = (int)equip["ATTM_STAR"];
        exp += (int)equip["ATTM_EXP"];
        int needExp;
        while ((needExp = StarExp((int)equip["ATTM_ID"], star)) > 0 && exp >= needExp)
        {
            exp -= needExp;
            ++star;
        }
        equip.set("ATTM_STAR", star);
        equip.set("ATTM_EXP", needExp > 0 ? exp : 0);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ATTM_STAR", star);
        resp.set("ATTM_EXP", (int)equip["ATTM_EXP"]);
        AfterGrowth(client, role, equip);
    }

    // the enchantment of EQUIP_ID changed to ATTM_ID, its stars kept, for ENCHANTMENT_CHANGE_COST diamonds
    void AttachMagicAlter(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord equip = GetEquip(client, (int)request["EQUIP_ID"], out role);
        int attmID = (int)request["ATTM_ID"];
        ERROR_CODE result = equip == null || (int)equip["ATTM_ID"] == 0 ? ERROR_CODE.ERROR_EQUIP_NO_ATTM
            : attmID == (int)equip["ATTM_ID"] || !CanAttach(EquipServer.GetEquipConfig(equip), attmID) ? ERROR_CODE.ERROR_EQUIP_INVALID_ATTM_INDEX
            : mServer.mEquipServer.TakeResource(role, RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_CHANGE_COST", "VALUE"));
        if (result == ERROR_CODE.ERROR_NONE)
        {
            equip.set("ATTM_ID", attmID);
            AfterGrowth(client, role, equip);
        }
        resp.set("RESULT", (int)result);
    }
}
