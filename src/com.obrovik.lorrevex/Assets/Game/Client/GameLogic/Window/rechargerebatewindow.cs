/*
 * Delays showing the window until fresh cash data arrives. Open only sends CS_RequestCashData, and
 * the response handler calls base.Open. OnOpen then plays the intro tweens and shows the
 * bought-diamond count. The recharge button opens VIPRechargeWindow and, only if that opened,
 * scales this window out and closes it.
 */
using Logic;
using DataTable;
using UnityEngine;

public class RechargeRebateWindow : tWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_goto_recharge_window_button", new WindowEventFactory(this, "GotoRechargeWindow"));
    }
    public override void Open(object param)
    {
        tNetEvent e = Net.Start("CS_RequestCashData") as tNetEvent;
        e.mOnResponseCallBack = RequestDataSuccess;
        e.Start();
    }


    public void RequestDataSuccess(tEvent respEvent, tEvent requestEvent)
    {
        base.Open(true);
    }
    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);
        SetAllLabels(GetSub("goto_recharge_window_button"), GameCommon.Translate("去充值"));
        SetText("count", CharacterGameData.Self.mRoleBaseData.mBuyDiamond.ToString());
    }
    public void GotoRechargeWindow(NiceData data)
    {
        if (UICommon.OpenWindowByName("VIPRechargeWindow") != null)
            PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
    }
}
