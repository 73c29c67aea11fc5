/*
 * Handles the reply to a gold-mine dig. On success it stores the new mine level, experience and
 * count on the role data and shows the gold won. An open GoldMineWindow then plays its success
 * with the CRIT flag. On any other result code, an open window is told of the failure and the
 * error is shown.
 */
using DataTable;
using UnityEngine;

class CS_GetGoldReward : tNetEvent
{
    public CS_GetGoldReward()
    {

    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if(ERROR_CODE.ERROR_NONE == result)
        {
            CharacterGameData.Self.mRoleBaseData.mGoldMineLevel = (int)respEvent.get("GOLD_LEVEL");
            CharacterGameData.Self.mRoleBaseData.mGoldMineExp = (int)respEvent.get("GOLD_EXP");
            CharacterGameData.Self.mRoleBaseData.mGoldMineCount = (int)respEvent.get("GOLD_COUNT");

            int gold = (int)respEvent.get("GOLD");
            UI.ShowTopMessage(string.Format(GameCommon.Translate("恭喜您挖到{0}金币"), gold));

			GoldMineWindow win = UI.GetWindow("GoldMineWindow") as GoldMineWindow;
			if(null != win && win.IsOpen())
			{
                win.GoldMineSuccess(respEvent.getBool("CRIT"));
			}
        }
        else
        {
			GoldMineWindow win = UI.GetWindow("GoldMineWindow") as GoldMineWindow;
			if(null != win && win.IsOpen())
			{
				win.GoldMineFail();
			}

            UI.ShowTopMessage(result);
        }
    }
}
