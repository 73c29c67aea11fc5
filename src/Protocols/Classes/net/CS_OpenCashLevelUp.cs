/*
 * Handles the growth-fund purchase reply. On success it records the purchase in the welfare data
 * and, if the welfare window is open, updates that window too. Any other result just shows the
 * error.
 */
using Logic;
using UnityEngine;

public class CS_OpenCashLevelUp : tNetEvent
{
    public CS_OpenCashLevelUp()
    {
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        var errorCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errorCode == ERROR_CODE.ERROR_NONE)
        {
            // ID is read from this request, not from the reply.
            var id = (int)get("ID");
            CharacterGameData.Self.mWelfareData.BuyGrowthFundSuccess(id, 0);
            UI.ShowTopMessage(GameCommon.Translate("成功购买成长基金"));
            var welfareWindow = UI.GetWindow("WelfareWindow") as WelfareWindow;
            if (welfareWindow != null && welfareWindow.IsOpen())
            {
                welfareWindow.BuyGrowthFundSuccess(id);
            }
            return;
        }
        UI.ShowTopMessage(errorCode);
    }
}
