/*
 * Confirmation window for quitting: Init binds the confirm and cancel button events to
 * ApplicationExit and CancleApplicationExit, and OnOpen sets both labels through translation;
 * confirming quits the application, cancelling only closes this window.
 */
using UnityEngine;

public class ApplicationExitWindow : tWindow
{
    public ApplicationExitWindow()
    { }

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_exit_application_button", new WindowEventFactory(this, "ApplicationExit"));
        Logic.EventCenter.StaticRegister("Button_cancle_exit_application_button", new WindowEventFactory(this, "CancleApplicationExit"));
    }

    public override void OnOpen()
    {
        SetText("exit_application_label", GameCommon.Translate("确定"));
        SetText("cancle_exit_application_label", GameCommon.Translate("取消"));
    }

    public void ApplicationExit(NiceData data)
    {
        Application.Quit();
    }

    public void CancleApplicationExit(NiceData data)
    {
        Close();
    }
}
