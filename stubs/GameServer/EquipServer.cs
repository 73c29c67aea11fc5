// Stands in for the game server's bag and equipment: each role's equipment (EquipConfig rows it owns, worn or not), the
// bag (CS_RequestBagData), wearing and taking off (CS_UseEquip), selling equipment and items (CS_SellEquip,
// CS_SellItem), using an item (CS_UseItem) and composing equipment from fragments (CS_EquipComposition); the role's
// attributes and fight power from what it wears. Other jobs give a role equipment with AddEquip.
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public EquipServer mEquipServer = null;

    partial void RegisterEquipServer()
    {
        mEquipServer = new EquipServer(this);
    }
}

public partial class ServerRole
{
    // its equipment, a record per piece under its DBID (RoleEquipData.InitEquipDataByServerRecord): EQUIP_INDEX,
    // USE_SLOT (1: worn), STRENGTHEN_LEVEL, STRENGTHEN_EXP, REFINE_LEVEL, EXPIRE_TIME, ATTM_ID, ATTM_EXP, ATTM_STAR,
    // GEM_1..4 (gems, or runes of a fashion), ATTR_1..3 (RandomProperty)
    public NiceTable mEquipTable = EquipServer.NewEquipTable();
}

public class EquipServer
{
    static readonly string[] EQUIP_FIELDS = { "DBID", "EQUIP_INDEX", "USE_SLOT", "STRENGTHEN_LEVEL", "STRENGTHEN_EXP",
        "REFINE_LEVEL", "EXPIRE_TIME", "ATTM_ID", "ATTM_EXP", "ATTM_STAR", "GEM_1", "GEM_2", "GEM_3", "GEM_4",
        "ATTR_1", "ATTR_2", "ATTR_3" };
    // what a worn piece hands on to the piece that takes its place (RoleEquipWindow.InheritSuccess)
    static readonly string[] INHERIT_FIELDS = { "STRENGTHEN_LEVEL", "STRENGTHEN_EXP", "REFINE_LEVEL", "ATTM_ID",
        "ATTM_EXP", "ATTM_STAR", "GEM_1", "GEM_2", "GEM_3", "GEM_4" };

    GameServer mServer;
    int mLastEquipDBID = 0;

    public EquipServer(GameServer server)
    {
        mServer = server;
        server.mRoleServer.mPlayerDataFunction += (role, playerData) =>
            playerData.set((int)CS_RequestRoleData.PLAYER_DATA.EQUIP_DATA, role.mEquipTable);
        server.Register("CS_RequestBagData", BagData);
        server.Register("CS_UseEquip", UseEquip);
        server.Register("CS_SellEquip", SellEquip);
        server.Register("CS_SellItem", SellItem);
        server.Register("CS_UseItem", UseItem);
        server.Register("CS_EquipComposition", Composition);
    }

    public static NiceTable NewEquipTable()
    {
        NiceTable table = new NiceTable();
        for (int i = 0; i < EQUIP_FIELDS.Length; i++)
        {
            table.SetField(EQUIP_FIELDS[i], FIELD_TYPE.FIELD_INT, i);
        }
        return table;
    }

    // the role gets a piece of equipment (EquipConfig's INDEX), and its client is told (SC_AddEquip); its DBID
    public int AddEquip(ServerRole role, int equipIndex)
    {
        DataRecord record = role.mEquipTable.CreateRecord(++mLastEquipDBID);
        foreach (string field in EQUIP_FIELDS)
        {
            record.set(field, 0);
        }
        record.set("DBID", mLastEquipDBID);
        record.set("EQUIP_INDEX", equipIndex);
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_AddEquip");
        evt.set("DBID", mLastEquipDBID);
        evt.set("EQUIP_INDEX", equipIndex);
        mServer.mRoleServer.Send(role, evt);
        return mLastEquipDBID;
    }

    // the role gives up a piece, and its client is told (SC_RemoveEquip)
    public void RemoveEquip(ServerRole role, int dbid)
    {
        role.mEquipTable.GetAllRecord().Remove(dbid);
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_RemoveEquip");
        evt.set("DBID", dbid);
        mServer.mRoleServer.Send(role, evt);
    }

    public static DataRecord GetEquipConfig(DataRecord equip)
    {
        return DataCenter.mEquipConfig.GetRecord((int)equip["EQUIP_INDEX"]);
    }

    // what the role's worn equipment adds, by ItemAttribute slot (FightPower: an odd slot is a value of the attribute
    // (slot + 1) / 2, the even slot after it a percent of it)
    float[] EquipSlots(ServerRole role)
    {
        float[] slots = new float[(int)CHAR_ATTR_INDEX.ATTR_MAX_NUMBER * 2];
        foreach (DataRecord equip in role.mEquipTable.GetAllRecord().Values)
        {
            DataRecord config = GetEquipConfig(equip);
            if ((int)equip["USE_SLOT"] != 0 && config != null)
            {
                AddEquipSlots(slots, equip, config);
            }
        }
        return slots;
    }

    // adds what the role wears to its attributes (BattleServer.RoleAttr: column i is CHAR_ATTR_INDEX i)
    public void AddEquipAttr(ServerRole role, DataRecord attr)
    {
        float[] slots = EquipSlots(role);
        for (int col = 1; col < (int)CHAR_ATTR_INDEX.ATTR_BASE_END; col++)
        {
            float value = ((float)attr[col] + slots[col * 2 - 1]) * (1f + slots[col * 2] / 100f);
            attr.set(col, col == (int)CHAR_ATTR_INDEX.ATTR_JUMP ? (object)value : (int)value);
        }
    }

    // the role's fight power: what it wears, each ItemAttribute slot above its BASE_VALUE weighing its POWER
    public int GetFightPower(ServerRole role)
    {
        float[] slots = EquipSlots(role);
        float fightPower = 0f;
        for (int slot = 1; slot < slots.Length; slot++)
        {
            DataRecord attribute = DataCenter.mItemAttribute.GetRecord(slot);
            if (attribute != null && slots[slot] != 0f)
            {
                fightPower += Math.Max(0f, slots[slot] - (float)attribute["BASE_VALUE"]) * (float)attribute["POWER"];
            }
        }
        return (int)fightPower;
    }

    static void AddSlot(float[] slots, int slot, float value)
    {
        if (slot > 0 && slot < slots.Length)
        {
            slots[slot] += value;
        }
    }

    // a worn piece's attributes: its base grown by strengthening, its extra, weapon and fashion attributes, refining
    // (EquipForge), gems (GemConfig) or a fashion's runes (FuWenConfig), and a lit enchantment (AttachMagics)
    static void AddEquipSlots(float[] slots, DataRecord equip, DataRecord config)
    {
        int index = (int)equip["EQUIP_INDEX"];
        AddSlot(slots, (int)config["ATTR_TYPE"], UICommon.TotalStrengthenAttrFloatInfoByLevel(index, (int)equip["STRENGTHEN_LEVEL"]));
        for (int i = 1; i <= 5; i++)
        {
            AddSlot(slots, (int)config["EXTRA_ATTR_" + i], (float)config["EXTRA_ATTR_NUM_" + i]);
            AddSlot(slots, (int)config["WEAPON_ATTR_" + i], (float)config["WEAPON_ATTR_NUM_" + i]);
            AddSlot(slots, (int)config["FASHION_ATTR_" + i], (float)config["FASHION_ATTR_NUM_" + i]);
        }
        DataRecord forge = DataCenter.mEquipRefine.GetRecord((int)config["FORGE_ID"]);
        if (forge != null && (int)equip["REFINE_LEVEL"] > 0)
        {
            AddSlot(slots, (int)forge["ATTR_TYPE"], UICommon.TotalRefineAttrFloatInfoByLevel(index, (int)equip["REFINE_LEVEL"]));
        }
        bool fashion = (int)config["TYPE"] >= (int)EQUIP_LOCATION.FASHION_WEAPON;
        for (int i = 1; i <= 4; i++)
        {
            DataRecord gem = (fashion ? DataCenter.mFuWen : DataCenter.mGemConfig).GetRecord((int)equip["GEM_" + i]);
            if (gem != null)
            {
                AddSlot(slots, (int)gem["ATTR_TYPE"], (float)gem["ATTR_NUM"]);
            }
        }
        if ((int)config["QUALITY"] >= (int)QUALITY_TYPE.ORANGE && (int)equip["ATTM_ID"] > 0)
        {
            foreach (DataRecord magic in DataCenter.mAttachMagics.GetAllRecord().Values)
            {
                if ((int)magic["ATTM_ID"] == (int)equip["ATTM_ID"] && (int)magic["ATTM_STAR"] == (int)equip["ATTM_STAR"])
                {
                    AddSlot(slots, (int)magic["ATTR"], (float)magic["ATTR_NUM"]);
                }
            }
        }
    }

    // RESULT, EQUIP_DATA and ITEM_DATA of the playing role
    void BagData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("EQUIP_DATA", role.mEquipTable);
        resp.set("ITEM_DATA", role.mItemTable);
    }

    // EQUIP (true: wear, false: take off) the piece DBID: its gender, occupation (Button_wear_equip_button) and a level
    // of at least its QUALITY_LEVEL; the piece it replaces is taken off and hands on its growth (INHERIT_FIELDS)
    void UseEquip(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord equip = role == null ? null : role.mEquipTable.GetRecord((int)request["DBID"]);
        DataRecord config = equip == null ? null : GetEquipConfig(equip);
        bool wear = (bool)request["EQUIP"];
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (config == null)
        {
            result = ERROR_CODE.ERROR_INVALID_EQUIP_ID;
        }
        else if (wear && (int)config["GENDER"] != 3 && (int)config["GENDER"] != role.mGender)
        {
            result = ERROR_CODE.ERROR_INVALID_GENDER;
        }
        else if (wear && (int)config["OCCUPATION"] != 4 && (int)config["OCCUPATION"] != role.mProfession / 100)
        {
            result = ERROR_CODE.ERROR_INVALID_OCCUPATION;
        }
        else if (wear && (int)config["QUALITY_LEVEL"] > role.mLevel)
        {
            result = ERROR_CODE.ERROR_LOW_LEVEL;
        }
        resp.set("RESULT", (int)result);
        if (result != ERROR_CODE.ERROR_NONE || wear == ((int)equip["USE_SLOT"] != 0))
        {
            return;
        }
        if (wear)
        {
            foreach (DataRecord worn in role.mEquipTable.GetAllRecord().Values)
            {
                DataRecord wornConfig = GetEquipConfig(worn);
                if ((int)worn["USE_SLOT"] != 0 && wornConfig != null && (int)wornConfig["TYPE"] == (int)config["TYPE"])
                {
                    worn.set("USE_SLOT", 0);
                    Inherit(worn, equip, (int)config["TYPE"] >= (int)EQUIP_LOCATION.FASHION_WEAPON);
                }
            }
        }
        equip.set("USE_SLOT", wear ? 1 : 0);
        client.mAfterAnswerList.Add(AttributesEvent(role));
    }

    // as the client does when a worn piece is replaced: what it grew goes to the new one, if it grew at all (a fashion:
    // its runes, if the new one has none)
    static void Inherit(DataRecord from, DataRecord to, bool fashion)
    {
        bool grown = false;
        foreach (string field in INHERIT_FIELDS)
        {
            grown = grown || (int)from[field] != 0 && (!fashion || field.StartsWith("GEM_"));
        }
        for (int i = 1; fashion && i <= 4; i++)
        {
            grown = grown && (int)to["GEM_" + i] == 0;
        }
        if (!grown)
        {
            return;
        }
        foreach (string field in INHERIT_FIELDS)
        {
            if (!field.StartsWith("GEM_") || (int)from[field] > 0)
            {
                to.set(field, (int)from[field]);
                from.set(field, 0);
            }
        }
    }

    // the role's attributes and fight power for its client (SC_CharSelf), after what it wears changed
    public tEvent AttributesEvent(ServerRole role)
    {
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_CharSelf");
        DataRecord attr = mServer.mBattleServer.RoleAttr(role);
        foreach (KeyValuePair<string, object> attribute in mServer.mBattleServer.AttrData(attr, (int)attr[(int)CHAR_ATTR_INDEX.ATTR_MAX_HP]).mDataMap)
        {
            evt.set(attribute.Key, attribute.Value);
        }
        evt.set("ID", role.mObjectID);
        evt.set("FIGHT_POWER", GetFightPower(role));
        return evt;
    }

    // the piece DBID, not worn and SALABLE, for its PRICE in gold
    void SellEquip(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord equip = role == null ? null : role.mEquipTable.GetRecord((int)request["DBID"]);
        DataRecord config = equip == null ? null : GetEquipConfig(equip);
        if (config == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_EQUIP_ID);
            return;
        }
        if ((int)equip["USE_SLOT"] != 0 || (int)config["SALABLE"] != 1)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_EQUIP_NOTSALABLE);
            return;
        }
        RemoveEquip(role, (int)request["DBID"]);
        role.mGold += (int)config["PRICE"];
        mServer.mRoleServer.SendRoleChanged(role);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // NUM of the item ITEM_INDEX that the role carries and ItemConfig lets sell (SALE), for PRICE gold each
    void SellItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int itemIndex = (int)request["ITEM_INDEX"];
        int num = (int)request["NUM"];
        DataRecord item = DataCenter.mItemConfig.GetRecord(itemIndex);
        if (role == null || item == null || !(bool)item["SALE"] || num <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_ITEM);
            return;
        }
        if (!mServer.mRoleServer.RemoveItem(role, itemIndex, num))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        role.mGold += num * (int)item["PRICE"];
        mServer.mRoleServer.SendRoleChanged(role);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // the role gets COUNT of a resource: gold, diamonds, an item (ItemConfig) or pieces of equipment (EquipConfig), and
    // its client is told
    public void AddResource(ServerRole role, RESOURCE_TYPE type, int id, int count)
    {
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                role.mGold += count;
                mServer.mRoleServer.SendRoleChanged(role);
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                role.mDiamond += count;
                mServer.mRoleServer.SendRoleChanged(role);
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM:
                mServer.mRoleServer.AddItem(role, id, count);
                break;
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                for (int i = 0; i < count; i++)
                {
                    AddEquip(role, id);
                }
                break;
            case RESOURCE_TYPE.RESOURCE_PET:
                mServer.mPetServer.AddPet(role, id, count);
                break;
        }
    }

    // whether the role holds COUNT of the resource (gold, diamonds, an item), and if so it gives them up (its client is
    // told); else the error that the client shows
    public ERROR_CODE TakeResource(ServerRole role, RESOURCE_TYPE type, int id, int count)
    {
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                if (role.mGold < count)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_GOLD;
                }
                role.mGold -= count;
                mServer.mRoleServer.SendRoleChanged(role);
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                if (role.mDiamond < count)
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND;
                }
                role.mDiamond -= count;
                mServer.mRoleServer.SendRoleChanged(role);
                break;
            default:
                if (!mServer.mRoleServer.RemoveItem(role, id, count))
                {
                    return ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
                }
                break;
        }
        return ERROR_CODE.ERROR_NONE;
    }

    public bool HasResource(ServerRole role, RESOURCE_TYPE type, int id, int count)
    {
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                return role.mGold >= count;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                return role.mDiamond >= count;
            default:
                return mServer.mRoleServer.GetItemCount(role, id) >= count;
        }
    }

    // opens NUM chests ITEM_INDEX (ITEM_CHEST_FIXED) that the role carries, from its LEVEL on: each gives what its
    // PackageItem row holds (RES_TYPE_i, RES_ID_i, RES_NUM_i); RESULT_TABLE (RESOURCE_TYPE, RESOURCE_ID,
    // RESOURCE_COUNT) says what came out
    void UseItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int itemIndex = (int)request["ITEM_INDEX"];
        int num = (int)request["NUM"];
        DataRecord item = DataCenter.mItemConfig.GetRecord(itemIndex);
        DataRecord package = DataCenter.mPackageItem.GetRecord(itemIndex);
        if (role == null || item == null || package == null || (int)item["TYPE"] != (int)ITEM_TYPE.ITEM_CHEST_FIXED || num <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NOT_IS_ITEM_BOX);
            return;
        }
        if ((int)item["LEVEL"] > role.mLevel)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_LOW_LEVEL);
            return;
        }
        if (!mServer.mRoleServer.RemoveItem(role, itemIndex, num))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        NiceTable resultTable = new NiceTable();
        string[] fields = { "INDEX", "RESOURCE_TYPE", "RESOURCE_ID", "RESOURCE_COUNT" };
        for (int i = 0; i < fields.Length; i++)
        {
            resultTable.SetField(fields[i], FIELD_TYPE.FIELD_INT, i);
        }
        for (int i = 1; (int)package["RES_TYPE_" + i] > 0; i++)
        {
            DataRecord record = resultTable.CreateRecord(i);
            record.set("RESOURCE_TYPE", (int)package["RES_TYPE_" + i]);
            record.set("RESOURCE_ID", (int)package["RES_ID_" + i]);
            record.set("RESOURCE_COUNT", (int)package["RES_NUM_" + i] * num);
            AddResource(role, (RESOURCE_TYPE)(int)record["RESOURCE_TYPE"], (int)record["RESOURCE_ID"], (int)record["RESOURCE_COUNT"]);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("RESULT_TABLE", resultTable);
    }

    // the equipment EQID from its fragments: EquipComposition's row of it, ITEM_NUM of ITEM_INDEX
    void Composition(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int equipIndex = (int)request["EQID"];
        DataRecord composition = null;
        foreach (DataRecord record in DataCenter.mEquipComposition.GetAllRecord().Values)
        {
            if ((int)record["EQUIP_INDEX"] == equipIndex)
            {
                composition = record;
            }
        }
        if (role == null || composition == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_FRAGMENT);
            return;
        }
        if (!mServer.mRoleServer.RemoveItem(role, (int)composition["ITEM_INDEX"], (int)composition["ITEM_NUM"]))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        AddEquip(role, equipIndex);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }
}
