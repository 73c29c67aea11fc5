/*
 * Handles the server reply to a sell-item request: on ERROR_NONE it runs the stored callback once
 * and clears it, and any other result code is shown as a top message.
 */
using UnityEngine;
using Logic;

//--------------------------------------
public class CS_SellItem : tNetEvent
{
    public System.Action mCallBack;

    public CS_SellItem() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE retCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (retCode == ERROR_CODE.ERROR_NONE)
        {
            if (mCallBack != null)
            {
                mCallBack();
                mCallBack = null;
            }
        }
        else
        {
            UI.ShowTopMessage(retCode);
        }
    }
}
