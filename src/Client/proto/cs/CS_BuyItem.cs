/*
 * Handles the buy reply by showing a translated success message, or on failure the error with any
 * positive EXCEED amount, and then passes it on.
 */
using Logic;


public class CS_BuyItem : tNetEvent
{
	public CS_BuyItem ()
	{}
	
	public override void  _OnResp(tEvent respEvent)
	{
        respEvent.Dump();
		ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
		
		if (result == ERROR_CODE.ERROR_NONE)
		{
			UI.ShowTopMessage(GameCommon.Translate("购买成功"));
		}
		else
		{
			// EXCEED is read only on failure and is shown only when it is above zero.
			int exceedNum = (int)respEvent.get("EXCEED");
			if (exceedNum > 0)
			{
				UI.ShowTopMessage(result, exceedNum.ToString());
			}
			else
			{
				UI.ShowTopMessage(result, string.Empty);
			}
		}

		base._OnResp (respEvent);
	}
}
