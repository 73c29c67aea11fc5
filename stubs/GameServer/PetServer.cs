// Stands in for the game server's pets of a role: a pet combined from its fragments (PetConfig's PATCH and STAR,
// GlobalConfig's PetRisingStarCount<star>) or drawn (AddPet), and raised a star with more; named, greeted, taken into
// battle; fed with food (ItemConfig's VALUE: experience, LevelExp's PET_EXP a level, up to its evolution's LEVEL_MAX
// and its master's level + 10); its equipment worn from the bag (PetEvolve's EQUIP_<slot>, PetEquip's LEVEL) and, all
// worn, evolved for the evolution's cost (COST_TYPE, COST_COUNT), which opens the skills of that evolution; its skills
// raised with skill books (GeniusConfig's LEARN_LEVEL, LEARN_LEVEL_UP and CONSUME)
using DataTable;
using Logic;

public partial class GameServer
{
    public PetServer mPetServer = null;

    partial void RegisterPetServer()
    {
        mPetServer = new PetServer(this);
    }
}

public partial class ServerRole
{
    // its pets (RolePetData.InitPetDataByServerRecord): ID, PET_INDEX, LEVEL, EXP, STAR, EVOLVE, USE_SLOT (1: in
    // battle), NAME, TIP (empty: the config's), EQUIP_1 .. EQUIP_4 (the PetEquip worn, 0: none), SKILL_1 .. SKILL_4 (the
    // level of each skill of its evolutions, 0: not open), EXPIRE_TIME
    public NiceTable mPetTable = PetServer.NewPetTable();
}

public class PetServer
{
    // the slots of equipment and skills that a pet has
    public const int SLOT_COUNT = 4;
    // the skill book that raises a pet's skills and the food it eats (PetData's mSkillBookIndex, mMilkIndex, mAppleIndex)
    public const int SKILL_BOOK_INDEX = 1000;
    public const int MILK_INDEX = 1100;
    public const int APPLE_INDEX = 1099;
    // how many levels a pet may be above its master's
    public const int ABOVE_MASTER_LEVEL = 10;

    GameServer mServer;
    int mLastPetID = 0;

    public PetServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestPetList", PetList);
        server.Register("CS_PetCombine", Combine);
        server.Register("CS_PetStarLevelUp", StarLevelUp);
        server.Register("CS_SetPetName", SetName);
        server.Register("CS_SetPetTip", SetTip);
        server.Register("CS_UsePet", UsePet);
        server.Register("CS_FeedPet", Feed);
        server.Register("CS_UsePetEquip", UseEquip);
        server.Register("CS_PetEvolve", Evolve);
        server.Register("CS_PetSkillLevelUp", SkillLevelUp);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    public static NiceTable NewPetTable()
    {
        NiceTable table = new NiceTable();
        string[] fields = { "ID", "PET_INDEX", "LEVEL", "EXP", "STAR", "EVOLVE", "USE_SLOT", "NAME", "TIP", "EXPIRE_TIME" };
        for (int i = 0; i < fields.Length; i++)
        {
            FIELD_TYPE type = fields[i] == "USE_SLOT" ? FIELD_TYPE.FIELD_BYTE : fields[i] == "NAME" || fields[i] == "TIP" ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT;
            table.SetField(fields[i], type, i);
        }
        for (int i = 0; i < 2 * SLOT_COUNT; i++)
        {
            table.SetField((i < SLOT_COUNT ? "EQUIP_" : "SKILL_") + (i % SLOT_COUNT + 1), FIELD_TYPE.FIELD_INT, fields.Length + i);
        }
        return table;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.PET_DATA, role.mPetTable);
    }

    // the pet in battle: its PetConfig index, evolution, level, name and greeting (SC_CreateActive's PET_*), none: 0
    public DataRecord GetUsingPet(ServerRole role)
    {
        foreach (DataRecord pet in role.mPetTable.GetAllRecord().Values)
        {
            if ((int)pet["USE_SLOT"] != 0)
            {
                return pet;
            }
        }
        return null;
    }

    // the playing role and its pet ID; else null, with RESULT ERROR_ROLE_NOTEXIST or ERROR_INVALID_PET
    DataRecord GetPet(GameClientNet client, tEvent request, tEvent resp, out ServerRole role)
    {
        role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord pet = role == null ? null : role.mPetTable.GetRecord((int)request["ID"]);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : pet == null ? ERROR_CODE.ERROR_INVALID_PET : ERROR_CODE.ERROR_NONE));
        return pet;
    }

    // the fragments that the star takes (GlobalConfig's PetRisingStarCount<star>)
    static int StarFragments(int star)
    {
        return (int)DataCenter.mGlobalConfig.GetData("PetRisingStarCount" + star, "VALUE");
    }

    // the role gives up the items if it has them; else RESULT is the error
    bool Pay(ServerRole role, int itemIndex, int count, ERROR_CODE error, tEvent resp)
    {
        if (!mServer.mRoleServer.RemoveItem(role, itemIndex, count))
        {
            resp.set("RESULT", (int)error);
            return false;
        }
        return true;
    }

    // PET_DATA: the role's pets
    void PetList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_NONE));
        if (role != null)
        {
            resp.set("PET_DATA", role.mPetTable);
        }
    }

    // INDEX: a pet that the role has not, made of the fragments that its stars take; answers its new ID, its first
    // skill open
    void Combine(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DataCenter.mPetConfig.GetRecord((int)request["INDEX"]);
        if (role == null || config == null)
        {
            resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST : ERROR_CODE.ERROR_INVALID_PET));
            return;
        }
        if (Owns(role, config.getIndex()))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_PET);
            return;
        }
        int fragments = 0;
        for (int star = 1; star <= (int)config["STAR"]; star++)
        {
            fragments += StarFragments(star);
        }
        if (!Pay(role, (int)config["PATCH"], fragments, ERROR_CODE.ERROR_NO_ENOUGH_FRAGMENT, resp))
        {
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ID", NewPet(role, config));
    }

    static bool Owns(ServerRole role, int petIndex)
    {
        foreach (DataRecord owned in role.mPetTable.GetAllRecord().Values)
        {
            if ((int)owned["PET_INDEX"] == petIndex)
            {
                return true;
            }
        }
        return false;
    }

    // a new pet of the PetConfig row: its ID
    int NewPet(ServerRole role, DataRecord config)
    {
        DataRecord pet = role.mPetTable.CreateRecord(++mLastPetID);
        pet.set("PET_INDEX", config.getIndex());
        pet.set("LEVEL", 1);
        pet.set("EXP", 0);
        pet.set("STAR", (int)config["STAR"]);
        pet.set("EVOLVE", 1);
        pet.set("USE_SLOT", 0);
        pet.set("NAME", string.Empty);
        pet.set("TIP", string.Empty);
        pet.set("EXPIRE_TIME", 0);
        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            pet.set("EQUIP_" + slot, 0);
            pet.set("SKILL_" + slot, slot == 1 ? 1 : 0);
        }
        return mLastPetID;
    }

    // a pet drawn (RESOURCE_PET): a new one, or, owned already, GlobalConfig's PET_STAR_<count> of its fragments
    // (LuckDrawSingleResultWindow)
    public void AddPet(ServerRole role, int petIndex, int count)
    {
        if (Owns(role, petIndex))
        {
            mServer.mRoleServer.AddItem(role, (int)DataCenter.mPetConfig.GetData(petIndex, "PATCH"),
                (int)DataCenter.mGlobalConfig.GetData("PET_STAR_" + count, "VALUE"));
        }
        else
        {
            NewPet(role, DataCenter.mPetConfig.GetRecord(petIndex));
        }
    }

    // ID one star up, to PetRisingStarMaxCount, for the fragments of the next star
    void StarLevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        int star = (int)pet["STAR"];
        if (star >= (int)DataCenter.mGlobalConfig.GetData("PetRisingStarMaxCount", "VALUE"))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        if (Pay(role, (int)DataCenter.mPetConfig.GetData((int)pet["PET_INDEX"], "PATCH"), StarFragments(star + 1), ERROR_CODE.ERROR_NO_ENOUGH_FRAGMENT, resp))
        {
            pet.set("STAR", star + 1);
        }
    }

    // ID takes the NAME
    void SetName(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet != null)
        {
            pet.set("NAME", (string)request["NAME"]);
        }
    }

    // ID takes the greeting TIP
    void SetTip(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet != null)
        {
            pet.set("TIP", (string)request["TIP"]);
        }
    }

    // ID goes into battle (FIGHT), the role's other pets out of it, or out of it; the others in the town see it (SC_PetInfo)
    void UsePet(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        foreach (DataRecord other in role.mPetTable.GetAllRecord().Values)
        {
            other.set("USE_SLOT", 0);
        }
        pet.set("USE_SLOT", (bool)request["FIGHT"] ? 1 : 0);
        mServer.mTownSceneServer.SendToOthers(role, "SC_PetInfo", evt =>
        {
            evt.set("USER_ID", role.mObjectID);
            mServer.mTownSceneServer.SetPet(role, evt.getData());
        });
    }

    // ID eats COUNT of the food ITEM_INDEX: LEVEL and EXP after it, and CRITICAL (1: no critical meal)
    void Feed(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        int food = (int)request["ITEM_INDEX"];
        int count = (int)request["COUNT"];
        int level = (int)pet["LEVEL"];
        int maxLevel = (int)DataCenter.mPetEvolve.GetData((int)pet["PET_INDEX"] * 100 + (int)pet["EVOLVE"], "LEVEL_MAX");
        if (food != MILK_INDEX && food != APPLE_INDEX || count <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_ITEM);
            return;
        }
        if (level >= maxLevel)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_PET_MAX_LEVEL);
            return;
        }
        if (level >= role.mLevel + ABOVE_MASTER_LEVEL)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_PET_PLAYER_LEVEL_LOW);
            return;
        }
        if (!Pay(role, food, count, ERROR_CODE.ERROR_NO_ENOUGH_FOOD, resp))
        {
            return;
        }
        int exp = (int)pet["EXP"] + count * (int)DataCenter.mItemConfig.GetData(food, "VALUE");
        int levelExp;
        while (level < maxLevel && level < role.mLevel + ABOVE_MASTER_LEVEL
            && exp >= (levelExp = (int)DataCenter.mLevelExp.GetData(level, "PET_EXP")) && levelExp > 0)
        {
            exp -= levelExp;
            ++level;
        }
        pet.set("LEVEL", level);
        pet.set("EXP", exp);
        resp.set("LEVEL", level);
        resp.set("EXP", exp);
        resp.set("CRITICAL", 1);
    }

    // ID wears ITEM_INDEX from the bag in SLOT: the equipment of that slot of its evolution, its LEVEL reached
    void UseEquip(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        int slot = (int)request["SLOT"];
        int equip = (int)request["ITEM_INDEX"];
        DataRecord evolve = DataCenter.mPetEvolve.GetRecord((int)pet["PET_INDEX"] * 100 + (int)pet["EVOLVE"]);
        if (slot < 1 || slot > SLOT_COUNT || evolve == null || (int)evolve["EQUIP_" + slot] != equip || (int)pet["EQUIP_" + slot] != 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_ITEM);
            return;
        }
        if ((int)pet["LEVEL"] < (int)DataCenter.mPetEquip.GetData(equip, "LEVEL"))
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_LOW_LEVEL);
            return;
        }
        if (Pay(role, equip, 1, ERROR_CODE.ERROR_NO_ENOUGH_ITEM, resp))
        {
            pet.set("EQUIP_" + slot, equip);
        }
    }

    // ID, all its equipment worn, to its next open evolution for the cost of its evolution; the equipment goes, the
    // skills of the new evolution open
    void Evolve(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        int petIndex = (int)pet["PET_INDEX"];
        DataRecord evolve = DataCenter.mPetEvolve.GetRecord(petIndex * 100 + (int)pet["EVOLVE"]);
        DataRecord next = DataCenter.mPetEvolve.GetRecord(petIndex * 100 + (int)pet["EVOLVE"] + 1);
        bool allWorn = true;
        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            allWorn = allWorn && (int)pet["EQUIP_" + slot] > 0;
        }
        if (next == null || !(bool)next["OPEN"] || !allWorn)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_CONDITION_NOTMATCH);
            return;
        }
        int cost = (int)evolve["COST_COUNT"];
        if ((int)evolve["COST_TYPE"] == (int)RESOURCE_TYPE.RESOURCE_GOLD ? role.mGold < cost : role.mDiamond < cost)
        {
            resp.set("RESULT", (int)((int)evolve["COST_TYPE"] == (int)RESOURCE_TYPE.RESOURCE_GOLD ? ERROR_CODE.ERROR_NO_ENOUGH_GOLD : ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND));
            return;
        }
        if ((int)evolve["COST_TYPE"] == (int)RESOURCE_TYPE.RESOURCE_GOLD)
        {
            role.mGold -= cost;
        }
        else
        {
            role.mDiamond -= cost;
        }
        mServer.mRoleServer.SendRoleChanged(role);
        int evolveLevel = (int)pet["EVOLVE"] + 1;
        pet.set("EVOLVE", evolveLevel);
        int skillSlot = 0;
        foreach (DataRecord skill in DataCenter.mPetEvolve.GetAllRecord().Values)
        {
            if (skill.getIndex() / 100 == petIndex && (int)skill["SKILL"] != 0 && ++skillSlot <= SLOT_COUNT
                && (int)pet["SKILL_" + skillSlot] == 0 && (int)skill["EVOLVE_LEVEL"] <= evolveLevel)
            {
                pet.set("SKILL_" + skillSlot, 1);
            }
        }
        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            pet.set("EQUIP_" + slot, 0);
        }
    }

    // ID's skill in SLOT one level up: open, below its MAX_LEVEL, its pet of LEARN_LEVEL + LEARN_LEVEL_UP a level, for
    // the skill books of its CONSUME
    void SkillLevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord pet = GetPet(client, request, resp, out role);
        if (pet == null)
        {
            return;
        }
        int slot = (int)request["SLOT"];
        DataRecord skill = null;
        int skillSlot = 0;
        foreach (DataRecord evolve in DataCenter.mPetEvolve.GetAllRecord().Values)
        {
            if (evolve.getIndex() / 100 == (int)pet["PET_INDEX"] && (int)evolve["SKILL"] != 0 && ++skillSlot == slot)
            {
                skill = DataCenter.mGeniusConfig.GetRecord((int)evolve["SKILL"]);
            }
        }
        int level = slot >= 1 && slot <= SLOT_COUNT ? (int)pet["SKILL_" + slot] : 0;
        if (skill == null || level <= 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_PET_SKILL);
            return;
        }
        if (level >= (int)skill["MAX_LEVEL"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MAX_PET_SKILL);
            return;
        }
        if ((int)pet["LEVEL"] < (int)skill["LEARN_LEVEL"] + level * (int)skill["LEARN_LEVEL_UP"])
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_LOW_LEVEL);
            return;
        }
        int books = (int)UICommon.GetFloatNumByFormula((string)skill["CONSUME"], level);
        if (Pay(role, SKILL_BOOK_INDEX, books, ERROR_CODE.ERROR_NO_ENOUGH_ITEM, resp))
        {
            pet.set("SKILL_" + slot, level + 1);
        }
    }
}
