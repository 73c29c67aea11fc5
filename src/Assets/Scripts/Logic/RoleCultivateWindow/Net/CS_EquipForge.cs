/*
 * Handles the equipment forge reply: on success it passes the reply to RoleCultivateWindow's
 * RefineOKResult, and otherwise it shows the error code as a top message.
 */
using DataTable;
using Logic;

internal class CS_EquipForge : tNetEvent
{
    public CS_EquipForge()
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
            // The request's DBID is copied into the reply for that handler.
            respEvent.set("DBID", db_id);
            UI.RunActive("RoleCultivateWindow", "RefineOKResult", respEvent);
        }
        else
        {
            UI.ShowTopMessage(error_code);
        }
    }
}
