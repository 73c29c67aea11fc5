/*
 * Network event that starts a PVP match: _DoEvent sets a ten-second WaitTime, and _OnResp shows
 * the ERROR text when RESULT is false.
 */
using UnityEngine;

using Logic;
using DataTable;

public class CS_RequestStartPVP : tNetEvent
{
    public CS_RequestStartPVP()
	{
	}
	
	public override bool _DoEvent()
	{
        WaitTime(10.0f);
		return true;
	}


	public override void _OnResp( tEvent respEvent )
	{		
		bool result = (bool)respEvent["RESULT"];
		if (!result){
            UI.ShowTopMessage((string)respEvent["ERROR"]);
		}
	}
}
