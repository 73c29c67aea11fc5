// Stands in for the game server's look at another player (SeePlayerWindow): that role's name, level, occupation, guild,
// arena place, attributes, equipment and pets, from what the server keeps of it
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public OtherPlayerServer mOtherPlayerServer = null;

    partial void RegisterOtherPlayerServer()
    {
        mOtherPlayerServer = new OtherPlayerServer(this);
    }
}

public class OtherPlayerServer
{
    GameServer mServer;

    public OtherPlayerServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_OtherPlayerData", OtherPlayerData);
    }

    // PLAYER_ID: RESULT; ID, NAME, LEVEL, OCCUPATION, VIP_LEVEL, FIGHT_POWER, GUILD_NAME, PVP_RANK, the attributes by name
    // (BaseAttributeData.UpdateAttributeData), EQUIP_DATA and PET_DATA of that role; refused: no such role
    void OtherPlayerData(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.FindRole((int)request["PLAYER_ID"]);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        DataRecord attr = mServer.mBattleServer.RoleAttr(role);
        foreach (KeyValuePair<string, object> attribute in mServer.mBattleServer.AttrData(attr, role.mMaxHp).mDataMap)
        {
            resp.set(attribute.Key, attribute.Value);
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("ID", role.mDBID);
        resp.set("NAME", role.mName);
        resp.set("LEVEL", role.mLevel);
        resp.set("OCCUPATION", role.mProfession);
        resp.set("VIP_LEVEL", mServer.mCashServer.GetVipLevel(role));
        resp.set("FIGHT_POWER", mServer.mEquipServer.GetFightPower(role));
        resp.set("GUILD_NAME", role.mGuild == null ? string.Empty : role.mGuild.mName);
        resp.set("PVP_RANK", mServer.mPVPServer.Rank(role));
        resp.set("EQUIP_DATA", role.mEquipTable);
        resp.set("PET_DATA", role.mPetTable);
    }
}
