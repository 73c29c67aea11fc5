/*
 * Drives the login-page account window, where a player types an account and password and either
 * logs in or switches to the registration window. The two input fields push their text into
 * private fields through onChange delegates attached in Refresh. The login button reads only those
 * fields, so nothing is read from the widgets when it is clicked. Opening and closing slide a
 * shared "tween_parent" child in from and out to x = -1000. The fields are cleared and the base
 * close runs only when the closing tween finishes.
 */
using UnityEngine;
using Logic;
using DataTable;

public class ChangeAccountWindow : tWindow
{
    /// <summary>
    /// Mirrors of the two input widgets, written on every onChange and reset to empty when the
    /// close tween finishes, so a reopened window starts with no stored credentials.
    /// </summary>
    private string mAccount = string.Empty;
    private string mPassword = string.Empty;

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_register_account_button", new WindowEventFactory(this, "RegisterAccountButton"));
        Logic.EventCenter.StaticRegister("Button_register_login_button", new WindowEventFactory(this, "RegisterLoginButton"));
    }

    public override void Open(object param)
    {
        // Only a boxed true closes every other window first. RegisterAccountWindow's close button
        // reopens this window with false, so the windows already open are left as they are.
        if (param is bool && ((bool)param) == true)
        {
            UI.CloseAllWindow();
        }
        base.Open(param);
        Refresh(null);
        GameCommon.SelfAdaptiveScale(GetSub("background"));
        TweenOpen();
    }

	/// <summary>
	/// Labels are translated here, and the onChange delegates are bound here rather than in Init,
	/// so they are attached each time Open calls Refresh.
	/// </summary>
	public override bool Refresh(object param)
	{
        SetText("input_account_label", GameCommon.Translate(" 点击输入账号"));
        SetText("input_password_label", GameCommon.Translate("点击输入密码"));
        SetText("account_text", GameCommon.Translate("账号"));
        SetText("password_text", GameCommon.Translate("密码"));

        UIInput accountInput = this.GetComponent<UIInput>("input_account");
        UIInput passwordInput = this.GetComponent<UIInput>("input_password");

        EventDelegate delegateObjectAccount = new EventDelegate(delegate()
        { 
            this.mAccount = accountInput.value; 
        });
        EventDelegate delegateObjectPassword = new EventDelegate(delegate()
        { 
            this.mPassword = passwordInput.value; 
        });

        accountInput.onChange.Add(delegateObjectAccount);
        passwordInput.onChange.Add(delegateObjectPassword);

		return true;
	}

    public override void Close()
    {
        TweenPosition tp = this.GetComponent<TweenPosition>("tween_parent");
        if (tp == null)
        {
            tp = GetSub("tween_parent").AddComponent<TweenPosition>();
        }
        // Slides from the origin to x = -1000 over 0.5 s. The fields are cleared and base.Close
        // runs in the finish callback, so the window stays open until the slide ends.
        tp.duration = 0.5f;
        tp.to = new Vector3(-1000, 0, 0);
        tp.from = Vector3.zero;
        tp.onFinished.Clear();
        tp.AddOnFinished(delegate()
        {
            this.mAccount = string.Empty;
            this.mPassword = string.Empty;
            base.Close();
        });
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    private void TweenOpen()
    {
        TweenPosition tp = this.GetComponent<TweenPosition>("tween_parent");
        if (tp == null)
        {
            tp = GetSub("tween_parent").AddComponent<TweenPosition>();
        }
        tp.duration = 0.5f;
        tp.from = new Vector3(-1000, 0, 0);
        tp.to = Vector3.zero;
        // The TweenPosition is reused by Close, which adds a finish callback that calls
        // base.Close. Clearing the list here stops an opening tween from running that leftover
        // callback and shutting the window again.
        tp.onFinished.Clear();
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    /// <summary>
    /// 创建帐号
    /// </summary>
    public void RegisterAccountButton(NiceData data)
    {
        UI.OpenWindow("RegisterAccountWindow");
        this.Close();
    }

    /// <summary>
    /// 登陆账号
    /// </summary>
    public void RegisterLoginButton(NiceData data)
    {
        // Both fields must be non-empty. The account and the GameCommon.MakeMD5 result of the
        // password are stored on LoginProcess before connecting to the selected server. A true
        // return leaves the next step to LoginProcess, and a false return only shows the
        // translated connection-error message.
        if (string.IsNullOrEmpty(mAccount) == false && string.IsNullOrEmpty(mPassword) == false)
        {
            LoginProcess.mAccount = mAccount;
            LoginProcess.mPassMD5 = GameCommon.MakeMD5(mPassword);
            bool bConn = LoginProcess.LoginConnect(LoginProcess.mSelectServerInfo, LoginProcess.mAccount, LoginProcess.mPassMD5);
            if (bConn == true)
            {
                return;
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("登陆连接错误"));
            }
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("账号或者密码不能为空"));
        }
    }
}
