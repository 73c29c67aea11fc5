/*
 * Variant of MessageWindow that points the base window's OK and cancel lookups at differently
 * named buttons. It binds that OK button's click to MessageOkButton.
 */
using UnityEngine;

/**
 *  透明的消息Box
 *  
 * 1. 特征： 无黑色背景、黑色碗可点击 且 点击后关闭消息Box
 * 2. 应用场景：比如合成成功，点击合成的道具，合成详情弹出框，提供选择自动合成的控件，但点击后此控件消失
 */
public class MessageTransparentWindow : MessageWindow
{
    public MessageTransparentWindow()
    {

    }

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_message_transparent_ok_button", new WindowEventFactory(this, "MessageOkButton"));
    }

    protected override string OKButtonName()
    {
        return "message_transparent_ok_button";
    }

    protected override string CancelButtonName()
    {
        return "message_transparent_cancel_button";
    }
}
