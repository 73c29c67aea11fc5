/*
 * Handles the refresh reply: a failure is shown as a top message, and only success is passed to
 * the base handler.
 */
using UnityEngine;

using Logic;

public class CS_RefreshShopList : tNetEvent
{
	public CS_RefreshShopList ()
	{}
    
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            base._OnResp(respEvent);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}
