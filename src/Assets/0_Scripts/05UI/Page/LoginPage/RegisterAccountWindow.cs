/*
 * Handles account registration. It collects an account, a password and a confirmation, checks
 * them, and sends a "CL_RequestCreateAccount" network event carrying device information. The three
 * inputs feed private fields through onChange delegates, in the same pattern as
 * ChangeAccountWindow. OnOpen wires the close button, binds the inputs, sets the announcement
 * button's visibility and dimming, and slides "tween_parent" in from x = +1000. Closing hides the
 * background and close button at once, slides back out to +1000, and clears the fields in the
 * finish callback. The window's own close button returns the player to ChangeAccountWindow.
 */
using UnityEngine;
using Logic;
using DataTable;

public class RegisterAccountWindow : tWindow
{
    private string mAccount = string.Empty;
    private string mPassword = string.Empty;
    private string mPassWordAgain = string.Empty;

    /// <summary>
    /// Static entry point that other code can call when announcements change. It does nothing
    /// unless this window exists and is open, and then it only re-evaluates whether the
    /// announcement button is shown.
    /// </summary>
    public static void RefreshAnnouncementButton()
    {
        RegisterAccountWindow registerWin = UI.GetWindow("RegisterAccountWindow") as RegisterAccountWindow;
        if (registerWin != null && registerWin.IsOpen())
        {
            registerWin.RefreshAnnouncementWinBtn();
        }
    }

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_register_account_ok_button", new WindowEventFactory(this, "RegisterAccountOkButton"));
        Logic.EventCenter.StaticRegister("Button_register_window_annuncement_button", new WindowEventFactory(this, "RegisterWindowAnnouncementButton"));
    }

    public override void OnOpen()
    {
        // Dims the announcement button before the content is refreshed. Its alpha is based on
        // whether AnnouncementWindow is open at this moment.
        this.VirtualButton();
        this.CloseWinButton();
        Refresh(null);
        this.RefreshAnnouncementWinBtn();
        GameCommon.SelfAdaptiveScale(GetSub("background"));
        TweenOpen();
        MainStart.Instance.VisibleComomnBackground(false);
    }

    private void CloseWinButton()
    {
        UIButtonClose buttonClose = this.GetComponent<UIButtonClose>("register_window_close_button");
        if (buttonClose != null)
        {
            // Replaces the close handler so that closing returns to ChangeAccountWindow. It passes
            // false so that window does not close every other window, then plays this window's
            // slide-out.
            buttonClose.mCloseHandle = delegate()
            {
                UI.OpenWindow("ChangeAccountWindow", false);
                this.Close();
            };
        }
    }

    public void RefreshAnnouncementWinBtn()
    {
        // The button is shown only while AnnouncementWindow.msValidAnnouncements holds at least
        // one entry. For example, a count of 0 hides it.
        if (AnnouncementWindow.msValidAnnouncements.Count > 0)
        {
            SetVisible("register_window_annuncement_button", true);
        }
        else
        {
            SetVisible("register_window_annuncement_button", false);
        }
    }

	public override bool Refresh(object param)
	{
        SetText("account_text", GameCommon.Translate("输入账号:"));
        SetText("password_text", GameCommon.Translate("输入密码:"));
        SetText("password_again_text", GameCommon.Translate("确认密码:"));

        UIInput accountInput = this.GetComponent<UIInput>("input_account");
        UIInput passwordInput = this.GetComponent<UIInput>("input_password");
        UIInput passwordAgainInput = this.GetComponent<UIInput>("input_password_again");

        accountInput.defaultText = GameCommon.Translate("请输入账号");
        passwordInput.defaultText = GameCommon.Translate("密码不得少于6位");
        passwordAgainInput.defaultText = "*************";

        EventDelegate delegateObjectAccount = new EventDelegate(delegate()
        {
            this.mAccount = accountInput.value;
        });
        EventDelegate delegateObjectPassword = new EventDelegate(delegate()
        { 
            this.mPassword = passwordInput.value; 
        });
        EventDelegate delegateObjectPasswordAgain = new EventDelegate(delegate()
        { 
            this.mPassWordAgain = passwordAgainInput.value; 
        });

        accountInput.onChange.Add(delegateObjectAccount);
        passwordInput.onChange.Add(delegateObjectPassword);
        passwordAgainInput.onChange.Add(delegateObjectPasswordAgain);

		return true;
	}

    public override void Close()
    {
        // Background and close button are hidden before the slide begins, so they disappear
        // immediately while the panel moves out. TweenOpen makes them visible again.
        SetVisible(false, "background", "register_window_close_button");
        TweenPosition tp = this.GetComponent<TweenPosition>("tween_parent");
        if (tp == null)
        {
            tp = GetSub("tween_parent").AddComponent<TweenPosition>();
        }
        tp.duration = 0.5f;
        tp.to = new Vector3(1000, 0, 0);
        tp.from = Vector3.zero;
        tp.onFinished.Clear();
        // All three input mirrors are cleared only once the 0.5 s slide to x = +1000 has finished,
        // just before base.Close.
        tp.AddOnFinished(delegate()
        {
            this.mAccount = string.Empty;
            this.mPassword = string.Empty;
            this.mPassWordAgain = string.Empty;
            base.Close();
        });
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    private void TweenOpen()
    {
        SetVisible(true, "background", "register_window_close_button");
        TweenPosition tp = this.GetComponent<TweenPosition>("tween_parent");
        if (tp == null)
        {
            tp = GetSub("tween_parent").AddComponent<TweenPosition>();
        }
        tp.duration = 0.5f;
        tp.from = new Vector3(1000, 0, 0);
        tp.to = Vector3.zero;
        tp.onFinished.Clear();
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    public void VirtualButton()
    {
        // Alpha is 0.5 while AnnouncementWindow is open, otherwise 1. It is applied to the
        // UIWidget on the button's "scale" child and skipped if that widget is absent.
        float alpha = 1;
        tWindow announcementWin = UI.GetWindow("AnnouncementWindow");
        if (announcementWin != null && announcementWin.IsOpen())
        {
            alpha = 0.5f;
        }
        GameObject buttonObj = GetSub("register_window_annuncement_button");
        UIWidget buttonWidget = GameCommon.FindComponent<UIWidget>(buttonObj, "scale");
        if (buttonWidget != null)
        {
            buttonWidget.alpha = alpha;
        }
    }

    /// <summary>
    /// 创建账号确认按钮
    /// </summary>
    public void RegisterAccountOkButton(NiceData data)
    {
        string tipStr = string.Empty;
        // Empty fields are checked before the match check, so an empty confirmation reports
        // "cannot be empty" rather than a mismatch. For "abc123" and "abc124", tipStr becomes the
        // mismatch text, and no request is sent while tipStr is non-empty.
        if (string.IsNullOrEmpty(this.mAccount) || string.IsNullOrEmpty(this.mPassword) || string.IsNullOrEmpty(this.mPassWordAgain))
        {
            tipStr = GameCommon.Translate("账号或者密码不能为空");
        }
        else if (this.mPassword != this.mPassWordAgain)
        {
            tipStr = GameCommon.Translate("两次密码不一致");
        }
        
        if (tipStr == string.Empty)
        {
            Logic.tEvent regEvt = Net.StartEvent("CL_RequestCreateAccount");
            regEvt.set("ACCOUNT", this.mAccount);
            regEvt.set("PASSWORD", this.mPassword);
            // VERSION is built from device info, for example "Memory:2048MB / " followed by
            // SystemInfo.operatingSystem. Unlike login, PASSWORD carries the typed text as is. No
            // response handler is attached here.
            string ver = "Memory:" + SystemInfo.systemMemorySize + "MB / " + SystemInfo.operatingSystem;
            regEvt.set("VERSION", ver);
            regEvt.set("PHONE",  SystemInfo.deviceModel);
            regEvt.set("PLATFORM", "Android");
            regEvt.Start();
        }
        else
        {
            UI.ShowTopMessage(tipStr);
        }
    }

    /// <summary>
    /// 公告按钮消息
    /// </summary>
    public void RegisterWindowAnnouncementButton(NiceData data)
    {
        UI.OpenWindow("AnnouncementWindow");       
    }
}
