/*
 * Generic confirm dialog configured through MsgWinOptions. A bit mask picks which buttons are
 * active, optional texts replace the default labels, and an optional countdown clicks OK or cancel
 * automatically. OnOpen applies the options and hooks the cancel button; Refresh then lays out the
 * buttons, sets the text and starts the countdown, which Update ticks once per second. OK and
 * cancel each run their callback once, play the closing scale tween and then close. OnClose runs
 * mOnClosed and resets callbacks and options, so the next opening starts from defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// Bit flags combined with |; ApplyOptionSetting tests each bit separately.
/// </summary>
public enum MsgWinButtonType
{
    eOK_BUTTON = 1,                     // 存在确认按钮
    eCANCEL_BUTTON = 2,                 // 存在取消按钮
    eCLOSE_BUTTON = 4,                  // 存在右上角关闭按钮
    eBACK_GROUND_CLOSE_BUTTON = 8,      // 存在按黑色碗覆盖按钮
    /// <summary>
    /// Value 12, enabling both the corner close button and closing by clicking the background.
    /// </summary>
    eCLOSE_FRIENDLY = eCLOSE_BUTTON | eBACK_GROUND_CLOSE_BUTTON,
};
//! 消息弹出框配置
public class MsgWinOptions
{
    // 按钮类型 MsgWinButtonType
    public MsgWinButtonType mBtnType;

    public string mOKText;
    public string mCancelText;

    // 点击yes或者取消之前倒计时显示的值
    // 如果设置此值，那么点击Ok或者close的时候都会关闭页面
    // < 0 不随时间关闭
    // = 0 不随时间关闭
    // > 0 随时间关闭
    public int mCountDownSecondsToCLose;

    // 如果设置了mCountDownSecondsToCLose 此选项true倒计时 yes false倒计时 no
    // true = 自动点击Ok  false = 自动点击取消 
    public bool mCountDownOnYes;

    // 是否显示黑色背景
    public bool mShowBackGround;

    // 构造函数
    public MsgWinOptions()
    {
        ResetToDefault();
    }

    // 重置初始值
    public void ResetToDefault()
    {
        // Default mask is 1|4|8 = 13: OK, close and background close, with no cancel bit.
        mBtnType = MsgWinButtonType.eOK_BUTTON | MsgWinButtonType.eCLOSE_BUTTON | MsgWinButtonType.eBACK_GROUND_CLOSE_BUTTON;
        mOKText = string.Empty;
        mCancelText = string.Empty;
        // 0 means no countdown; Refresh starts one only for values above 0.
        mCountDownSecondsToCLose = 0;
        mCountDownOnYes = true;
        mShowBackGround = true;
    }
}
public class MessageWindow : tWindow
{
    /// <summary>
    /// Besides being the OK action, a non-null value makes VisibleButton show the cancel button
    /// next to OK.
    /// </summary>
    public Action mCallBack;
    public Action mCancelCallBack;
    public Action mOnClosed;
    /// <summary>
    /// Seconds left in the auto-close countdown, decremented by Update.
    /// </summary>
    protected int mCountDowmTime;
    protected MsgWinOptions mOptions;

    private float mLastTime;
    private GameObject mOkBtnGObj;
    private GameObject mCancelBtnGObj;

    public MessageWindow()
    {

    }
    /// <summary>
    /// Created on first access, so callers can set options before the window ever opens.
    /// </summary>
    public MsgWinOptions Options
    {
        get
        {
            if (mOptions == null)
            {
                mOptions = new MsgWinOptions();
            }
            return mOptions;
        }
    }
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_" + OKButtonName(), new WindowEventFactory(this, "MessageOkButton"));
    }
    protected virtual string OKButtonName()
    {
        return "message_ok_button";
    }
    protected virtual string CancelButtonName()
    {
        return "message_cancel_button";
    }
    protected virtual string CloseButtonName()
    {
        return "message_close_button";
    }
    protected virtual string CoverBackGroundButtonName()
    {
        return "black_background";
    }

    protected virtual string BackGroundButtonName()
    {
        return "center_background";
    }

    protected virtual string CountDownYesLabelName()
    {
        return "count_down_yes_label";
    }

    protected virtual string CountDownNoLabelName()
    {
        return "count_down_no_label";
    }
    //  打开动画开始时调用
    public override void OnOpen()
    {
        // ApplyOptionSetting must run before Refresh: it caches the button objects
        // SetCountDownLabel checks and copies the countdown length.
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
        ApplyOptionSetting();
        CloseWinButton();
        Refresh(null);
    }
    public virtual void CloseWinButton()
    {
        UIButtonClose mbutton = GetComponent<UIButtonClose>(CancelButtonName());
        if (mbutton != null)
        {
            // Routes cancel-button closing through MessageCancelButton so mCancelCallBack still
            // runs.
            mbutton.mCloseHandle = () => { MessageCancelButton(null); };
        }
    }
    //  关闭动画结束时调用
    public override void OnClose()
    {

        // One-shot close callback, cleared after use so it cannot run again on a later close.
        if (mOnClosed != null)
        {
            mOnClosed();
            mOnClosed = null;
        }

        mCallBack = null;
        mCancelCallBack = null;
        mCountDowmTime = 0;
        mLastTime = 0;
        // Options return to defaults, so each opening must set them again.
        Options.ResetToDefault();
    }
    // 如果已经打开，会调用此函数
    public override bool Refresh(object param)
    {
        SetLabel();
        VisibleButton();
        SetText();
        // Every Refresh restarts the countdown from the full option value.
        if (Options.mCountDownSecondsToCLose > 0)
        {
            StartCountDown();
        }
        return true;
    }
    // 打开时要调用
    private void ApplyOptionSetting()
    {
        mOkBtnGObj = GetSub(OKButtonName());
        if (mOkBtnGObj != null)
        {
            // Example: with the default mask 13, 13 & 2 = 0, so the cancel button is hidden here.
            mOkBtnGObj.SetActiveBetter((Options.mBtnType & MsgWinButtonType.eOK_BUTTON) == MsgWinButtonType.eOK_BUTTON);
        }

        mCancelBtnGObj = GetSub(CancelButtonName());
        if (mCancelBtnGObj != null)
        {
            mCancelBtnGObj.SetActiveBetter((Options.mBtnType & MsgWinButtonType.eCANCEL_BUTTON) == MsgWinButtonType.eCANCEL_BUTTON);
        }

        GameObject closeBtnGObj = GetSub(CloseButtonName());
        if (closeBtnGObj != null)
        {
            closeBtnGObj.SetActiveBetter((Options.mBtnType & MsgWinButtonType.eCLOSE_BUTTON) == MsgWinButtonType.eCLOSE_BUTTON);
        }

        GameObject backCoverButton = GetSub(CoverBackGroundButtonName());
        if (backCoverButton != null)
        {
            // The background's click-to-close handler stays enabled only when bit 8 is set.
            backCoverButton.SetActiveBetter(Options.mShowBackGround);
            if (Options.mShowBackGround)
            {
                UIButtonClose bkClose = backCoverButton.GetComponentTryChild<UIButtonClose>();
                if (bkClose != null)
                {
                    bkClose.enabled = (Options.mBtnType & MsgWinButtonType.eBACK_GROUND_CLOSE_BUTTON) == MsgWinButtonType.eBACK_GROUND_CLOSE_BUTTON;
                }
            }
        }

        GameObject backGroundButton = GetSub(BackGroundButtonName());
        if (backGroundButton != null)
        {
            UIButtonClose bckClose = backGroundButton.GetComponentTryChild<UIButtonClose>();
            if (bckClose != null)
            {
                bckClose.enabled = (Options.mBtnType & MsgWinButtonType.eBACK_GROUND_CLOSE_BUTTON) == MsgWinButtonType.eBACK_GROUND_CLOSE_BUTTON;
            }
        }

        mCountDowmTime = Options.mCountDownSecondsToCLose;
    }
    // 设置按钮标题
    public virtual void SetLabel()
    {
        // An empty or null text falls back to the translated default label.
        if (!string.IsNullOrEmpty(Options.mOKText))
        {
            SetAllLabels(OKButtonName() + "_label", Options.mOKText);
        }
        else
        {
            SetAllLabels(OKButtonName() + "_label", GameCommon.Translate("确定"));
        }

        if (!string.IsNullOrEmpty(Options.mCancelText)) 
        {
            SetAllLabels(CancelButtonName() + "_label", Options.mCancelText);
        }
        else
        {
            SetAllLabels(CancelButtonName() + "_label", GameCommon.Translate("取消"));
        }
    }
    public void SetText()
    {
        // Reads the text value stored on the window under "TEXT".
        string text = (string)get("TEXT");
        SetText("text", text);
    }
    public void VisibleButton()
    {
        GameObject ok = GetSub(OKButtonName());
        GameObject cancel = GetSub(CancelButtonName());

        // Layout needs both buttons; if either is missing, it logs and leaves the buttons as they
        // are.
        if (ok == null)
        {
            LOG.logError("message window not exist button 'message_ok_button'");
            return;
        }
        if (cancel == null)
        {
            LOG.logError("message window not exist button 'message_cancel_button'");
            return;
        }

        Vector3 cancelPos = cancel.transform.localPosition;

        //  确定按钮居中展示
        ok.transform.localPosition = new Vector3(0, cancelPos.y, cancelPos.z);
        cancel.SetActiveBetter(false);

        // 确定取消按钮都显示，确定按钮在左侧，取消按钮在右侧
        if (mCallBack != null)
        {
            // With a callback both buttons show, OK mirroring cancel; cancel at x=120 puts OK at
            // x=-120.
            ok.transform.localPosition = new Vector3(-cancelPos.x, cancelPos.y, cancelPos.z);
            cancel.SetActiveBetter(true);
        }
    }
    public void MessageOkButton(NiceData data)
    {
        // Close之后回调 回调里面有修改数据 需要提前置空
        if (mCallBack != null)
        {
            mCallBack();
            mCallBack = null;
        }

        // Close runs only after the scale-down tween finishes.
        PlayTweenScaleAnim(mWinPrefabName, false, null, () => { Close(); });
    }
    public void MessageCancelButton(NiceData data)
    {
        // Close之后回调 回调里面有修改数据 需要提前置空
        if (mCancelCallBack != null)
        {
            mCancelCallBack();
            mCancelCallBack = null;
        }

        PlayTweenScaleAnim(mWinPrefabName, false, null, () => { Close(); });
    }

    protected void StartCountDown()
    {
        // Uses scaled Time.time, so the countdown follows Time.timeScale.
        mLastTime = Time.time;
        mCountDowmTime = Options.mCountDownSecondsToCLose;
        if (mCountDowmTime > 0)
        {
            StartUpdate();
        }
    }
    public virtual void SetCountDownLabel()
    {
        if (mCountDowmTime < 0)
        {
            return;
        }

        // The label is written only when the button the countdown will click is active.
        if (Options.mCountDownOnYes)
        {
            if (mOkBtnGObj == null || !mOkBtnGObj.activeSelf)
            {
                return;
            }
        }
        if (!Options.mCountDownOnYes)
        {
            if (mCancelBtnGObj == null || !mCancelBtnGObj.activeSelf)
            {
                return;
            }
        }
        string labelName = Options.mCountDownOnYes ? CountDownYesLabelName() : CountDownNoLabelName();
        SetAllLabels(labelName, string.Format("({0})", mCountDowmTime));
        
    }
    public override bool Update(float secondTime)
    {
        if (!IsOpen())
        {
            return false;
        }

        // Counts whole seconds. With 3, the label shows (3), (2), (1), then at 0 the chosen button
        // is clicked and updates stop.
        if (Time.time > mLastTime + 1)
        {
            mLastTime = Time.time;
            --mCountDowmTime;
        }

        if (mCountDowmTime > 0)
        {
            SetCountDownLabel();
            return true;
        }

        // mCountDownOnYes decides which button the countdown presses.
        if (Options.mCountDownOnYes)
        {
            MessageOkButton(null);
        }else{
            MessageCancelButton(null);
        }
        return false;
    }
}
