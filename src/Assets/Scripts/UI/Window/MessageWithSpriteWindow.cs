/*
 * MessageWindow variant that also shows a cost. Callers set the three cost fields before opening;
 * when mCostType is non-zero, Refresh draws the cost icon and an "X<count>" amount before the base
 * refresh. OnClose zeroes the cost fields.
 */
using UnityEngine;

//  带图片和文本消息框
public class MessageWithSpriteWindow : MessageWindow
{
    public int mCostType = 0;
    public int mCostIndex = 0;
    public int mCostNum = 0;
    public MessageWithSpriteWindow()
    {

    }
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_message_with_sprite_ok_button", new WindowEventFactory(this, "MessageOkButton"));
    }
    protected override string OKButtonName()
    {
        return "message_with_sprite_ok_button";
    }
    protected override string CancelButtonName()
    {
        return "message_with_sprite_cancel_button";
    }

    public override bool Refresh(object param)
    {
        // 消耗 
        if (mCostType != 0)
        {
            UICommon.SetResSprite(GetSub("cost_icon"), mCostType, mCostIndex);
            SetText("cost_num", string.Format("X{0}", mCostNum));
        }

        return base.Refresh(param);
    }

    //  关闭动画结束时调用
    // 重置状态，防止页面再次被重新打开时对上次数据有残留
    public override void OnClose()
    {
        base.OnClose();
        mCostType = 0;
        mCostIndex = 0;
        mCostNum = 0;
    }
}
