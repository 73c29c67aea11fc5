/*
 * Runs the login screen: it restores the saved account and last server, or picks a recommended
 * server, shows the choice and passes it to LoginProcess. Init binds button events to this
 * window's handlers. Open closes all other windows, slides the panel in, and stores the chosen
 * server in LoginProcess.mSelectServerInfo. LoginButton then either connects with the stored
 * credentials or hands login to an SDK, depending on CommonParam.UseSDKType. Close slides the
 * panel out and calls the base Close only when the tween ends.
 */
using UnityEngine;

public class LoginWindow : tWindow
{
    public LoginWindow()
    {
        
    }
    
    /// <summary>
    /// Does nothing unless the login window exists and is open.
    /// </summary>
    public static void RefreshAnnouncementButton()
    {
        LoginWindow win = UI.GetWindow("LoginWindow") as LoginWindow;
        if (null != win && win.IsOpen())
        {
            win.RefreshAnnouncementWinBtn();
        }   
    }

    public override void Init()
    {
        // The second argument of each factory names one of the handler methods below, such as
        // LoginButton.
        Logic.EventCenter.StaticRegister("Button_login_button", new WindowEventFactory(this, "LoginButton"));
        Logic.EventCenter.StaticRegister("Button_login_window_announcement_button", new WindowEventFactory(this, "LoginWindowAnnouncementButton"));
        Logic.EventCenter.StaticRegister("Button_user_center_button", new WindowEventFactory(this, "UserCenterButton"));
        Logic.EventCenter.StaticRegister("Button_user_agreement_button", new WindowEventFactory(this, "UserAgreementButton"));
        Logic.EventCenter.StaticRegister("Button_change_server", new WindowEventFactory(this, "ChangeServer"));
    }

    public override void Open(object param)
    {
        // Every other window is closed before this one opens.
        UI.CloseAllWindow();

        base.Open(param);

        CloseWinButton();
        
        SetText("version_text", string.Format("v {0} ({1})",CommonParam.ClientVer, CommonParam.VesionCode));

        GameCommon.SelfAdaptiveScale(GetSub("background"));

        // 播放开场动画
        TweenOpen();

        // 读取本地记忆的账号密码
        string account = string.Empty;
        string passMd5 = string.Empty;
        int lastServerId = 0;
        DataTable.DataRecord record = null;
        // Saved credentials fill LoginProcess.mAccount and mPassMD5, which LoginButton later uses
        // to connect. The saved server ID may find no record, which leads to the fallback below.
        if (LoginGameServerEvent.ReadAccountPassword(out account, out passMd5, out lastServerId))
        {
            // 根据账号密码 之前登录过的ID显示
            record = LoginProcess.GetServerInfo(lastServerId);
            LoginProcess.mAccount = account;
            LoginProcess.mPassMD5 = passMd5;
        }

        // 获取当前游戏服务区ID信息
        if (null == record)
        {
            // 选择一个推荐的服务区
            try
            {
                // The fallback needs a loaded server table; without one, record stays null and the
                // window shows that there is no server.
                if (null != LoginProcess.mServerInfoTable && LoginProcess.mServerInfoTable.GetRecordCount() > 0)
                {
                    System.Collections.Generic.List<DataTable.DataRecord> records = new System.Collections.Generic.List<DataTable.DataRecord>();
                    // lastServerId is reset and reused to track the highest server key, while the
                    // scan collects servers whose STATE is 2.
                    lastServerId = 0;
                    var recordSet = LoginProcess.mServerInfoTable.GetAllRecord();
                    foreach(var iter in recordSet)
                    {
                        if (iter.Key > lastServerId)
                        {
                            lastServerId = iter.Key;
                        }

                        if ((int)iter.Value["STATE"] == 2)
                        {
                            records.Add(iter.Value);
                        }                     
                    }

                    // A random STATE 2 server is picked; with none, the highest key is used. With
                    // keys 1, 2 and 3 and STATE 2 only on 2, server 2 is picked; with no STATE 2
                    // at all, server 3 is picked.
                    if (records.Count > 0)
                    {
                        if (records.Count == 1)
                        {
                            record = records[0];
                        }
                        else
                        {
                            int index = UnityEngine.Random.Range(0, records.Count);
                            record = records[index];
                        }
                    } 
                    else if (lastServerId > 0)
                    {
                        record = LoginProcess.GetServerInfo(lastServerId);
                    }
                }
            }
            catch
            {
                // Any exception during the pick shows this message and leaves record null.
                UI.ShowTopMessage(GameCommon.Translate("未能获取推荐区"));
            }
        }

        if (null != record)
        {
            // Column 0 of the server record is taken as its ID.
            lastServerId = (int)record[0];

            string state_text = string.Empty;
            // A GS_COUNT of zero or less appends the maintenance mark to the server name.
            if ((int)record["GS_COUNT"] <= 0)
            {
                //对服务器维护中的处理
                state_text = GameCommon.Translate("[维护中]");
            }
            SetText("server_info", (string)record["SERVER_NAME"] + state_text);
            GameCommon.SetUISprite(mGameObjUI, "server_state", "LoginUIAtlas", ServerSelectWindow.GetServerStateIcon((int)record["GS_COUNT"], (int)record["ONLINE"]));

            // The chosen server ID is saved with the account and hash, which stay empty strings
            // when nothing was read back.
            LoginGameServerEvent.SaveAccountPassword(account, passMd5, lastServerId);
            LoginProcess.mSelectServerInfo = record;
        }
        else
        { 
            // 找不到历史登录的服务区显示
            SetText("server_info", GameCommon.Translate("无游戏服务区"));
            LoginProcess.mSelectServerInfo = null;
        }
        if (CommonParam.UseSDKType != SDK_TYPE.NONE)
        {
            // With an SDK login, the close button that switches to ChangeAccountWindow is hidden.
            SetVisible("login_window_close_button", false);
        }
		
	    RefreshAnnouncementWinBtn();

        VirtualButton();
		
		MainStart.Instance.VisibleComomnBackground(false);
    }

    private void CloseWinButton()
    {
        UIButtonClose winCloseBtn = GetComponent<UIButtonClose>("login_window_close_button");
        if (winCloseBtn != null)
        {
            // Closing through this button opens ChangeAccountWindow and then runs this window's
            // Close, which plays the slide-out.
            winCloseBtn.mCloseHandle = delegate()
            {
                UI.OpenWindow("ChangeAccountWindow", false);
                this.Close();
            };
        }
    }

    public void RefreshAnnouncementWinBtn()
    {
        // The button is shown only while at least one valid announcement is held.
        if (AnnouncementWindow.msValidAnnouncements.Count > 0)
        {
            SetVisible("login_window_announcement_button", true);
        }
        else
        {
            SetVisible("login_window_announcement_button", false);
        }
    }

	// 关闭时候的动画
	public override void Close()
	{
		// The background and close button hide at once, while the rest slides right by 1000 over
		// 0.5 s. base.Close runs only when the tween finishes, and clearing onFinished first
		// leaves that as the only finish handler.
		SetVisible(false, new string[]{"background", "login_window_close_button"});

		TweenPosition tween = GetComponent<TweenPosition>("tween_parent");
		if (tween == null)
		{
			tween = GetSub("tween_parent").AddComponent<TweenPosition>();
		}
        tween.duration = 0.5f;
        tween.to = new Vector3(1000.0f, 0.0f, 0.0f);
        tween.from = Vector3.zero;
        tween.onFinished.Clear();
        tween.AddOnFinished(delegate()
        {
			base.Close();
		});
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	// 打开时候的动画
	private void TweenOpen()
	{
		// Mirrors Close by sliding from x = 1000 back to 0. Clearing onFinished drops a pending
		// base.Close from an earlier Close, so the window is not closed when this tween ends.
		SetVisible(true, new string[]{"background", "login_window_close_button"});

		TweenPosition tween = GetComponent<TweenPosition>("tween_parent");
		if (tween == null)
		{
			GameObject obj = GetSub("tween_parent");
			if (obj != null)
			{
				tween = obj.AddComponent<TweenPosition>();
			}
			if (tween == null)
			{
                // Without a tween_parent object, the window opens with no slide.
                return;
			}
		}
		tween.duration = 0.5f;
        tween.from = new Vector3(1000.0f, 0.0f, 0.0f);
		tween.to = Vector3.zero;
        tween.onFinished.Clear();
		tween.ResetToBeginning();
		tween.PlayForward();
	}
    /// <summary>
    /// 按钮的显示集中处理
    /// </summary>
    public void VirtualButton()
    {
        //公告开启时变灰
        float alpha = 1.0f;
        // While AnnouncementWindow is open, the scale widgets of the three buttons are dimmed to
        // half alpha; otherwise full alpha is restored.
        tWindow win = (tWindow)UI.GetWindow("AnnouncementWindow");
        if (win != null && win.IsOpen())
        {
            alpha = 0.5f;
        }
        GameObject user_center_btn = GetSub("user_center_button");
        UIWidget user_center_widget = GameCommon.FindComponent<UIWidget>(user_center_btn, "scale");
        if (null != user_center_widget)
        {
            user_center_widget.alpha = alpha;
        }
        user_center_btn = GetSub("user_agreement_button");
        user_center_widget = GameCommon.FindComponent<UIWidget>(user_center_btn, "scale");
        if (null != user_center_widget)
        {
            user_center_widget.alpha = alpha;
        }
        user_center_btn = GetSub("login_window_announcement_button");
        user_center_widget = GameCommon.FindComponent<UIWidget>(user_center_btn, "scale");
        if (null != user_center_widget)
        {
            user_center_widget.alpha = alpha;
        }
    }
    public void LoginButton(NiceData data)
    {
        // 判定是否选择了服务区
        if (null != LoginProcess.mSelectServerInfo)
        {
            if (CommonParam.UseSDKType == SDK_TYPE.NONE)
            {
                // With no SDK, a direct connect is tried with the stored account and hash. If
                // either is empty, or LoginConnect returns false, ChangeAccountWindow opens
                // instead.
                if (LoginProcess.mAccount != string.Empty && LoginProcess.mPassMD5 != string.Empty)
                {
                    if (LoginProcess.LoginConnect(LoginProcess.mSelectServerInfo, LoginProcess.mAccount, LoginProcess.mPassMD5))
                    {
                        return ;
                    }
                }
                
                UI.OpenWindow("ChangeAccountWindow");
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
            {
                // Each SDK type hands login to its own SDK entry point instead of connecting here.
                quicksdk.QuickSDK.getInstance().login();
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK)
            {
                callAnd.Self.login();
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS)
            {
                callAndIOS.Self.login();
            }
			else if(CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID || CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
			{
				callPellarel.Self.login();
			}
            else
            {
                // An SDK type with no branch above only shows a message and logs an error.
                UI.ShowTopMessage(GameCommon.Translate("SDK 需要获取SID"));
                LOG.logError("account or password is null");
            }
        }
        else
        {
            // With no selected server, the login flow is restarted through StartLogin.
            UI.ShowTopMessage(GameCommon.Translate("未能正确获取游戏分区信息"));
            LoginGameServerEvent.StartLogin();
        }
    }
    public void LoginWindowAnnouncementButton(NiceData data)
    {
        UI.OpenWindow("AnnouncementWindow");
    }
    public void UserCenterButton(NiceData n)
    {
    }
    public void UserAgreementButton(NiceData n)
    {
    }
    /// <summary>
    /// Opens server selection only once the server table has records; otherwise StartLogin is run
    /// again.
    /// </summary>
    public void ChangeServer(NiceData n)
    {
        // 需要服务区信息已经被获取到
        if (null != LoginProcess.mServerInfoTable && LoginProcess.mServerInfoTable.GetRecordCount() > 0)
        {
            UI.OpenWindow("ServerSelectWindow");
        }
        else
        {
            LoginGameServerEvent.StartLogin();
        }
    }
}
