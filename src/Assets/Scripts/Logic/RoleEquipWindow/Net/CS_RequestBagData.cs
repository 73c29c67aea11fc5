/*
 * Handles the bag data reply: on success it loads the equipment and item tables into the player's
 * game data, then refreshes the window named in the request; on failure it shows the error.
 */
using DataTable;
using Logic;

internal class CS_RequestBagData : tNetEvent
{
    public CS_RequestBagData()
        : base()
    {

    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        var error_code = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (error_code == ERROR_CODE.ERROR_NONE)
        {
            var equipData = respEvent.getTable("EQUIP_DATA");
            // The containers are created on the first load, and later replies refill the same
            // objects.
            if (CharacterGameData.Self.mRoleEquipData == null)
                CharacterGameData.Self.mRoleEquipData = new RoleEquipData();
            CharacterGameData.Self.mRoleEquipData.SetEquipData(equipData);

            var itemData = respEvent.getTable("ITEM_DATA");
            if (CharacterGameData.Self.mRoleItemData == null)
                CharacterGameData.Self.mRoleItemData = new RoleItemData();
            CharacterGameData.Self.mRoleItemData.SetItemData(itemData);

            // The requester chooses which window refreshes by setting WINDOW_NAME before sending.
            string windowName = (string)get("WINDOW_NAME");
            UI.RunActive(windowName, "Refresh", true);
        }
        else
        {
            UI.ShowTopMessage(error_code);
        }
    }
}
