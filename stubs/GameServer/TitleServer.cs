// Stands in for the game server's titles (PlayerTitleWindow): each role holds the titles of PlayerTitle whose LEVEL it
// reached, worn in the free slots (RoleTitleData.MAX_SLOT_COUNT) as they come; its client gets them with its data
// (PLAYER_DATA.TITLE: INDEX, USE_SLOT)
using DataTable;

public partial class GameServer
{
    public TitleServer mTitleServer = null;

    partial void RegisterTitleServer()
    {
        mTitleServer = new TitleServer(this);
    }
}

public partial class ServerRole
{
    // its titles: INDEX (PlayerTitle), USE_SLOT (0: not worn)
    public NiceTable mTitleTable = TitleServer.NewTitleTable();
}

public class TitleServer
{
    public TitleServer(GameServer server)
    {
        server.mRoleServer.mPlayerDataFunction += (role, playerData) =>
        {
            GainTitles(role);
            playerData.set((int)CS_RequestRoleData.PLAYER_DATA.TITLE, role.mTitleTable);
        };
    }

    public static NiceTable NewTitleTable()
    {
        NiceTable table = new NiceTable();
        table.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        table.SetField("USE_SLOT", FIELD_TYPE.FIELD_INT, 1);
        return table;
    }

    // the titles that the role's level reached and it does not hold yet, each in the next free slot
    public void GainTitles(ServerRole role)
    {
        foreach (DataRecord title in DataCenter.mPlayerTitle.GetAllRecord().Values)
        {
            if ((int)title["LEVEL"] <= role.mLevel && role.mTitleTable.GetRecord(title.getIndex()) == null)
            {
                int slot = role.mTitleTable.GetRecordCount() + 1;
                role.mTitleTable.CreateRecord(title.getIndex()).set("USE_SLOT", slot <= RoleTitleData.MAX_SLOT_COUNT ? slot : 0);
            }
        }
    }
}
