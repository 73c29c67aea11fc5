// Stands in for the game server's skills of a role: those that its occupation teaches it by level
// (OccupationtTransfer's SKILL_i, Skill's LEARN_LEVEL and PROFESSION), their levels bought with gold, skill points and
// items (SkillAdvance), their evolution (Skill's NEXT_INDEX), the battle slots they are mounted in, and their reset
using DataTable;
using Logic;

public partial class GameServer
{
    public SkillServer mSkillServer = null;

    partial void RegisterSkillServer()
    {
        mSkillServer = new SkillServer(this);
    }
}

public partial class ServerRole
{
    // its skills (RoleSkillData.Init): SKILL_ID, LEVEL, SLOT (the battle slot it is mounted in, -1: none); made when
    // first asked for (SkillServer.GetSkillTable)
    public NiceTable mSkillTable = null;
}

public class SkillServer
{
    // the battle slots that a skill can be mounted in (RoleSkillWindow's setup slots)
    public const int SLOT_COUNT = 4;
    // the gold that a reset costs (ResetSkillWindow)
    public const int RESET_GOLD = 2000;

    GameServer mServer;

    public SkillServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestSkillList", SkillList);
        server.Register("CS_RequestSkillLevelUp", LevelUp);
        server.Register("CS_RequestSkillIntensify", Intensify);
        server.Register("CS_RequestMountSkill", MountSkill);
        server.Register("CS_RequestSkillReset", ResetSkill);
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
    }

    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.SKILL_DATA, GetSkillTable(role));
    }

    // the role's skills, with those that its occupation and level taught it since it last asked: each at level 1, an
    // active skill (SKILL_TYPE eBISHA_SKILL) in the first free battle slot
    public NiceTable GetSkillTable(ServerRole role)
    {
        if (role.mSkillTable == null)
        {
            role.mSkillTable = new NiceTable();
            role.mSkillTable.SetField("SKILL_ID", FIELD_TYPE.FIELD_INT, 0);
            role.mSkillTable.SetField("LEVEL", FIELD_TYPE.FIELD_INT, 1);
            role.mSkillTable.SetField("SLOT", FIELD_TYPE.FIELD_INT, 2);
        }
        foreach (DataRecord transfer in DataCenter.mOccupationTransfer.GetAllRecord().Values)
        {
            if ((int)transfer["PROFESSION"] != role.mProfession / 100)
            {
                continue;
            }
            for (int i = 1; i < 10; i++)
            {
                DataRecord skill = DataCenter.mSkillConfigTable.GetRecord((int)transfer["SKILL_" + i]);
                if (skill == null || (int)skill["LEARN_LEVEL"] > role.mLevel || (int)skill["PROFESSION"] > role.mProfession
                    || FindGroup(role, (int)skill["SKILL_GROUP"]) != null)
                {
                    continue;
                }
                DataRecord learned = role.mSkillTable.CreateRecord(skill.getIndex());
                learned.set("LEVEL", 1);
                learned.set("SLOT", (int)skill["SKILL_TYPE"] == (int)SKILL_TYPE.eBISHA_SKILL ? FreeSlot(role) : -1);
            }
        }
        return role.mSkillTable;
    }

    // the role's skill of the group (Skill's SKILL_GROUP: a skill and its evolutions), or null
    DataRecord FindGroup(ServerRole role, int group)
    {
        foreach (DataRecord learned in role.mSkillTable.GetAllRecord().Values)
        {
            if ((int)DataCenter.mSkillConfigTable.GetData(learned.getIndex(), "SKILL_GROUP") == group)
            {
                return learned;
            }
        }
        return null;
    }

    // the first battle slot that no skill of the role is mounted in, -1 when all are taken
    int FreeSlot(ServerRole role)
    {
        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            bool taken = false;
            foreach (DataRecord learned in role.mSkillTable.GetAllRecord().Values)
            {
                taken = taken || (int)learned["SLOT"] == slot;
            }
            if (!taken)
            {
                return slot;
            }
        }
        return -1;
    }

    // the playing role's skill SKILL_ID; else null, with RESULT ERROR_ROLE_NOTEXIST or ERROR_SKILL_NOT_UNLOCK
    DataRecord GetSkill(GameClientNet client, tEvent request, tEvent resp, out ServerRole role)
    {
        role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord learned = role == null ? null : GetSkillTable(role).GetRecord((int)request["SKILL_ID"]);
        resp.set("RESULT", (int)(role == null ? ERROR_CODE.ERROR_ROLE_NOTEXIST
            : learned == null ? ERROR_CODE.ERROR_SKILL_NOT_UNLOCK : ERROR_CODE.ERROR_NONE));
        return learned;
    }

    // whether the role has the gold, skill points and items; else RESULT says which it lacks
    bool HasCost(ServerRole role, int gold, int skillPoint, DataRecord items, tEvent resp)
    {
        ERROR_CODE result = role.mGold < gold ? ERROR_CODE.ERROR_NO_ENOUGH_GOLD
            : role.mSkillPoint < skillPoint ? ERROR_CODE.ERROR_NO_ENOUGH_RESOURCE : ERROR_CODE.ERROR_NONE;
        for (int i = 1; items != null && i < 5; i++)
        {
            if (mServer.mRoleServer.GetItemCount(role, (int)items["ITEM_" + i]) < (int)items["NUM_ITEM_" + i])
            {
                result = ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
            }
        }
        resp.set("RESULT", (int)result);
        return result == ERROR_CODE.ERROR_NONE;
    }

    // the role pays the gold, skill points and items, and its client is told
    void Pay(ServerRole role, int gold, int skillPoint, DataRecord items)
    {
        role.mGold -= gold;
        role.mSkillPoint -= skillPoint;
        for (int i = 1; items != null && i < 5; i++)
        {
            if ((int)items["NUM_ITEM_" + i] > 0)
            {
                mServer.mRoleServer.RemoveItem(role, (int)items["ITEM_" + i], (int)items["NUM_ITEM_" + i]);
            }
        }
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // SKILL_DATA: the role's skills
    void SkillList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("SKILL_DATA", GetSkillTable(role));
    }

    // SKILL_ID one level up, to its MAX_LEVEL, for a role of LEARN_LEVEL + LEARN_LEVEL_UP a level it has, at the price
    // of SkillAdvance's row of the new level
    void LevelUp(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord learned = GetSkill(client, request, resp, out role);
        if (learned == null)
        {
            return;
        }
        DataRecord skill = DataCenter.mSkillConfigTable.GetRecord(learned.getIndex());
        int level = (int)learned["LEVEL"];
        DataRecord advance = DataCenter.mSkillAdvance.GetRecord(level + 1);
        if (level >= (int)skill["MAX_LEVEL"] || advance == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_SKILL_EVOLU_MAX_LEVEL);
            return;
        }
        if (role.mLevel < (int)skill["LEARN_LEVEL"] + (int)skill["LEARN_LEVEL_UP"] * level)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_SKILL_PLEVEL_TOO_LOW);
            return;
        }
        if (HasCost(role, (int)advance["MONEY"], (int)advance["SKILL_POINT"], advance, resp))
        {
            Pay(role, (int)advance["MONEY"], (int)advance["SKILL_POINT"], advance);
            learned.set("LEVEL", level + 1);
        }
    }

    // SKILL_ID evolves into its NEXT_INDEX, at the gold and item (ITEM_EVOLVE, NUM_ITEM) of the next; answers the new
    // SKILL_ID, which keeps the level and slot
    void Intensify(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role;
        DataRecord learned = GetSkill(client, request, resp, out role);
        if (learned == null)
        {
            return;
        }
        DataRecord next = DataCenter.mSkillConfigTable.GetRecord((int)DataCenter.mSkillConfigTable.GetData(learned.getIndex(), "NEXT_INDEX"));
        if (next == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_SKILL_EVOLU_MAX_LEVEL);
            return;
        }
        int item = (int)next["ITEM_EVOLVE"];
        int itemNum = (int)next["NUM_ITEM"];
        if (!HasCost(role, (int)next["MONEY_EVOLVE"], 0, null, resp))
        {
            return;
        }
        if (mServer.mRoleServer.GetItemCount(role, item) < itemNum)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_NO_ENOUGH_ITEM);
            return;
        }
        if (itemNum > 0)
        {
            mServer.mRoleServer.RemoveItem(role, item, itemNum);
        }
        Pay(role, (int)next["MONEY_EVOLVE"], 0, null);
        role.mSkillTable.GetAllRecord().Remove(learned.getIndex());
        DataRecord evolved = role.mSkillTable.CreateRecord(next.getIndex());
        evolved.set("LEVEL", (int)learned["LEVEL"]);
        evolved.set("SLOT", (int)learned["SLOT"]);
        resp.set("SKILL_ID", next.getIndex());
    }

    // SLOT_1 .. SLOT_4: the active skills of the role mounted in the battle slots; the others in none
    void MountSkill(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        NiceTable skillTable = GetSkillTable(role);
        int[] slotSkills = new int[SLOT_COUNT + 1];
        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            request.get("SLOT_" + slot, out slotSkills[slot]);
            if (slotSkills[slot] > 0 && (skillTable.GetRecord(slotSkills[slot]) == null
                || (int)DataCenter.mSkillConfigTable.GetData(slotSkills[slot], "SKILL_TYPE") != (int)SKILL_TYPE.eBISHA_SKILL))
            {
                resp.set("RESULT", (int)ERROR_CODE.ERROR_SKILL_NOT_UNLOCK);
                return;
            }
        }
        foreach (DataRecord learned in skillTable.GetAllRecord().Values)
        {
            learned.set("SLOT", System.Array.IndexOf(slotSkills, learned.getIndex(), 1));
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // for RESET_GOLD, every skill of the role back to level 1, and the skill points that its levels cost given back
    void ResetSkill(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        if (!HasCost(role, RESET_GOLD, 0, null, resp))
        {
            return;
        }
        int skillPoint = 0;
        foreach (DataRecord learned in GetSkillTable(role).GetAllRecord().Values)
        {
            for (int level = (int)learned["LEVEL"]; level > 1; level--)
            {
                skillPoint += (int)DataCenter.mSkillAdvance.GetData(level, "SKILL_POINT");
            }
            learned.set("LEVEL", 1);
        }
        Pay(role, RESET_GOLD, -skillPoint, null);
    }
}
