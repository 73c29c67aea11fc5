/*
 * Handles the equip-use reply: on success it closes the requesting window, sends the equipment to
 * the fashion or equip window depending on its type, runs the base handler and plays the
 * character's equip effect.
 */
using DataTable;
using Logic;

internal class CS_UseEquip : tNetEvent
{
    public CS_UseEquip()
        : base()
    {

    }
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        var error_code = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (error_code == ERROR_CODE.ERROR_NONE)
        {
            int db_id = (int)get("DBID");
            string windowName = (string)get("WINDOW_NAME");
            UI.CloseWindow(windowName, true); // 前端直接关闭窗口

            // The record is read from the player's cached equipment data using the request's DBID.
            EquipData data = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(db_id);
            if (data.IsThisType(eEquipType.eFashion))
            {
                UI.RunActive("RoleFashionWindow", "WearOrRemoveEquip", data);
            }
            else
            {
                UI.RunActive("RoleEquipWindow", "WearOrRemoveEquip", data);
            }
            base._OnResp(respEvent);


            Character.Self.ShowEquipEffect();
        }
        else
        {
            UI.ShowTopMessage(error_code);
        }
    }
}
