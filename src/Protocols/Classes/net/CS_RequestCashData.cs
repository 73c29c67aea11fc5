/*
 * Handles the welfare data reply. On ERROR_NONE the local data is refreshed from the reply before
 * base._OnResp runs; otherwise only the error is shown.
 */
using Logic;

//----------------------------------------------------
public class CS_RequestCashData : tNetEvent
{
	public CS_RequestCashData()
	{
	}

	public override void _OnResp(Logic.tEvent respEvent)
	{
		respEvent.Dump();
		ERROR_CODE resCode = (ERROR_CODE)(int)respEvent.get("RESULT");
		if( resCode != ERROR_CODE.ERROR_NONE )
		{
			UI.ShowTopMessage(resCode);
			return;
		}

		CharacterGameData.Self.mWelfareData.UpdateLocalDataByServer(respEvent);
		base._OnResp(respEvent);
	}
}
