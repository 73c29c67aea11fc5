/*
 * Handles the equipment sale reply, forwarding it to RoleEquipWindow as SoldSuccess for a single
 * sale or as SoldAllSuccess otherwise; errors become a top message.
 */
using DataTable;
using Logic;

internal class CS_SellEquip : tNetEvent
{
    public CS_SellEquip()
        : base()
    {

    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        var error_code = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (error_code == ERROR_CODE.ERROR_NONE)
        {
            // DBID and INDEX come from the request and are copied onto the reply, so the window
            // handler receives them with it.
            respEvent.set("DBID", (int)get("DBID"));
            respEvent.set("INDEX", (int)get("INDEX"));
            bool single = (bool)get("SINGLE");

            if (single)
            {
                UI.RunActive("RoleEquipWindow", "SoldSuccess", respEvent);
            }
            else
            {
                UI.RunActive("RoleEquipWindow", "SoldAllSuccess", respEvent);
            } 
        }
        else
        {
            UI.ShowTopMessage(error_code);
        }
    }
}
