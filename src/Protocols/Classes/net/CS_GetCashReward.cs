/*
 * Handles the reward-claim reply: any RESULT other than ERROR_NONE shows a failure message with
 * the code and returns before base._OnResp runs.
 */
using Logic;

//----------------------------------------------------
public class CS_GetCashReward : tNetEvent
{
	public CS_GetCashReward()
	{
	}

	public override void _OnResp(Logic.tEvent respEvent)
	{
		respEvent.Dump();
		int resCode = (int)respEvent.get("RESULT");
		ERROR_CODE errCode = (ERROR_CODE)resCode;
		if( errCode != ERROR_CODE.ERROR_NONE )
		{
			UI.ShowTopMessage(GameCommon.Translate("领取奖励失败: "), errCode);
			return;
		}

		base._OnResp(respEvent);
	}
}
