/*
 * Confirms a world-chat message that costs a resource. It shows the number of the message about to
 * be sent, plus the cost's icon, frame, name and count taken from a DataRecord param. A toggle
 * flips Chatter.Instance.mbNeedPrompt, and its check mark follows that flag. Opening and the OK
 * click come from MessageWindow, while Refresh here only resets the button labels.
 */
using UnityEngine;

//  带图片和文本消息框
public class ChatMessageWithSpriteWindow : MessageWindow
{
    public ChatMessageWithSpriteWindow()
    {

    }
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_chat_message_with_sprite_ok_button", new WindowEventFactory(this, "MessageOkButton"));
        Logic.EventCenter.StaticRegister("Button_chat_message_player_set_button", new WindowEventFactory(this, "MessagePlayerSetButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);
        InitLabelAndText();
        InitItemInfo(param);
        VisibleSelectSprite();
    }

    public override bool Refresh(object param)
    {
        SetLabel();
        return true;
    }
    private void InitLabelAndText()
    {
        // mWorldChatCount + 1 refers to the message about to be sent; after 2 messages today the
        // text shows 3.
        SetText("cost_text", string.Format(GameCommon.Translate("今日世界频道第{0}次发言,本次消耗"), Chatter.Instance.mWorldChatCount + 1));
        SetText("message_player_set_button_label", GameCommon.Translate("本次登录不再提示"));
    }
    private void InitItemInfo(object param)
    {
        // A param that is not a DataRecord leaves the cost widgets untouched.
        DataTable.DataRecord record = param as DataTable.DataRecord;
        if (record == null)
        {
            return;
        }
        int type = (int)record["RESOURCE_TYPE"];
        int index = (int)record["RESOURCE_ID"];
        int num = (int)record["RESOURCE_COUNT"];

        UICommon.SetResSprite(mGameObjUI, "icon", type, index);
        UICommon.SetResFrameSprite(mGameObjUI, "frame", type, index);
        SetText("coset_item_name", UICommon.GetResourceName(type, index) + string.Format("x{0}", num));
    }
    private void VisibleSelectSprite()
    {
        // The check mark is visible while prompting is switched off.
        SetVisible(!Chatter.Instance.mbNeedPrompt, "select_sprite");
    }

    public void MessagePlayerSetButton(NiceData data)
    {
        Chatter.Instance.mbNeedPrompt = !Chatter.Instance.mbNeedPrompt;
        VisibleSelectSprite();
	}
}
