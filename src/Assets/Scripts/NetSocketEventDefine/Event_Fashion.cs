/*
 * Handles server replies to fashion and rune requests. Each handler dumps the response and reads
 * RESULT; any code other than ERROR_NONE is shown as a top message and nothing else happens. On
 * success, the two fusion replies call the fashion window directly, and only if it exists and is
 * open. The decompose, inset and unload replies copy IDs from the original request onto the
 * response and pass it to that window by name through UI.RunActive.
 */
using Logic;
using UnityEngine;

/// <summary>
/// 请求合成时装
/// </summary>
class CS_FusionFashion : tNetEvent
{
    //@Overwrite
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == result)
        {
            RoleFashionWindow rfw = UI.GetWindow("RoleFashionWindow") as RoleFashionWindow;
            if (rfw != null && rfw.IsOpen())
            {
                // EQUIP_INDEX from the response names the fused piece given to the window.
                int index = (int)respEvent.get("EQUIP_INDEX");
                rfw.ComposeSuccessResult(index);
            }
            return;
        }
        UI.ShowTopMessage(result);
    }
}

/// <summary>
/// 分解时装
/// </summary>
public class CS_DecomposeFashion : tNetEvent
{

    //@Overwrite
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == result)
        {
            // The request's DBID is copied as ID, so the window gets the broken-down piece's ID
            // together with the result.
            respEvent.set("ID", (int)this.get("DBID"));
            UI.RunActive("RoleFashionWindow", "DescomposeSuccessResult", respEvent);
            return;
        }
        UI.ShowTopMessage(result);
    }
}

/// <summary>
/// 合成附文
/// </summary>
class CS_FusionFuWen : tNetEvent
{
    //@Overwrite
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == result)
        {
            RoleFashionWindow rfw = UI.GetWindow("RoleFashionWindow") as RoleFashionWindow;
            if (rfw != null && rfw.IsOpen())
            {
                int index = (int)respEvent.get("ITEM_ID");
                rfw.FuWenComposeResult(index);
            }
            return;
        }
        UI.ShowTopMessage(result);
    }
}

/// <summary>
/// 时装镶嵌符文
/// </summary>
class CS_FashionInsetFuWen : tNetEvent
{
    //@Overwrite
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == result)
        {
            // FUWEN_ID, SLOT and DBID come from this request object, not the response, and are
            // added so the window gets them together with the result.
            respEvent.set("INDEX", (int)this.get("FUWEN_ID"));
            respEvent.set("SLOT", (int)this.get("SLOT"));
            respEvent.set("DBID", (int)this.get("DBID"));

            UI.RunActive("RoleFashionWindow", "FuWenInsertOrUnloadResult", respEvent);
            return;
        }
        UI.ShowTopMessage(result);
    }
}

/// <summary>
/// 时装卸载符文
/// </summary>
class CS_FashionUnloadFuWen : tNetEvent
{
    //@Overwrite
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == result)
        {
            // Unload sends INDEX 0 where an inset sends the rune's ID, so the same
            // FuWenInsertOrUnloadResult call handles both.
            respEvent.set("INDEX", 0);
            respEvent.set("SLOT", (int)this.get("SLOT"));
            respEvent.set("DBID", (int)this.get("DBID"));
            UI.RunActive("RoleFashionWindow", "FuWenInsertOrUnloadResult", respEvent);
            return;
        }
        UI.ShowTopMessage(result);
    }
}
