/*
 * Message window that looks up countdown-specific buttons and label, starts a countdown after
 * every base refresh, and sets its countdown flag back to true on close.
 */
using UnityEngine;

// 倒计时弹出框
public class CountDownMessageWindow : MessageWindow
{
    public bool mCountDownYes = true;

    public CountDownMessageWindow()
    {

    }

    protected override string OKButtonName()
    {
        return "count_down_message_ok_button";
    }

    protected override string CancelButtonName()
    {
        return "count_down_message_cancel_button";
    }

    protected override string CountDownYesLabelName()
    {
        return "count_down_label";
    }

    /// <summary>
    /// Both label lookups return the same name, so one label shows the countdown whichever flag
    /// value is set.
    /// </summary>
    protected override string CountDownNoLabelName()
    {
        return "count_down_label";
    }

    public override bool Refresh(object param)
    {
        base.Refresh(param);

        StartCountDown();

        return true;
    }
    public override void OnClose()
    {
        base.OnClose();
        // Runs after the base close.
        Reset();
    }

    //  重置状态，防止页面再次被重新打开时对上次数据有残留
    public virtual void Reset()
    {
        mCountDownYes = true;
    }
}
