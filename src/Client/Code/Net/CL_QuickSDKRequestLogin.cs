/*
 * Handles the login server's reply to an SDK-based login request and routes the client by result
 * code. CL_QuickSDKRequestLogin._DoEvent fills the request with the client version, the resource
 * MD5 and IOS=false, then waits up to 20 seconds. _OnResp switches on RESULT. On success it stores
 * CHECK_KEY in LoginProcess, opens LoadingWindow and connects to the game server with a
 * CS_QuestEnterGame event that carries the account and key. When resources are too old it connects
 * to the resource server with CS_RequestResourcesList instead. CL_ALYSDKRequestLogin first flags
 * new accounts for real-name authentication and then defers to the base handler; the other two
 * subclasses add nothing.
 */
using System;

using Core;
using Logic;


/// <summary>
/// Resets CreatRoleWindow.mcOpenRealNameAuthentication on every reply and raises it only for a
/// successful login whose IS_NEW_CREATE is true; all routing is left to the base _OnResp.
/// </summary>
public class CL_ALYSDKRequestLogin : CL_QuickSDKRequestLogin
 {
    public override void _OnResp( tEvent respEvent )
    {
        // Cleared first so that a flag left from an earlier reply cannot carry over to a failed
        // login or to an existing account.
        CreatRoleWindow.mcOpenRealNameAuthentication = false;

        bool bClearLoadProgress = false;
        LOGIN_INFO tResult = (LOGIN_INFO)(int)respEvent.get("RESULT");
        GameMain.Show("* CL_ALYSDKRequestLogin Result >" + tResult.ToString() + ", IS_NEW_CREATE >" + (string)respEvent["IS_NEW_CREATE"]);
        if (tResult == LOGIN_INFO.eLogin_Succeed)
        {
            // IS_NEW_CREATE is read only in the success branch; e.g. RESULT eLogin_Succeed with
            // IS_NEW_CREATE true sets the flag, and any other result leaves it false.
            bool isNewCreate = (bool)respEvent["IS_NEW_CREATE"];
            GameMain.Show("IS_NEW_CREATE is >"+isNewCreate.ToString());
            if (isNewCreate)
            {
                CreatRoleWindow.mcOpenRealNameAuthentication = true;
            }
        }

        // Runs after the flag is settled, so the flag is already in place when the base handler
        // closes windows and starts the game-server connect.
        base._OnResp( respEvent );
        return;
        
    }
}


/// <summary>
/// Adds no behaviour, so its requests and replies go through the base class unchanged, including
/// the IOS field set to false.
/// </summary>
public class CL_ALYSDKRequestLoginIOS : CL_QuickSDKRequestLogin
{
}


public class CL_PellarelSDKRequestLogin : CL_QuickSDKRequestLogin
{
}


/// <summary>
/// Shared SDK login request: _DoEvent sets the request fields and _OnResp dispatches the reply by
/// its LOGIN_INFO code.
/// </summary>
public class CL_QuickSDKRequestLogin:tNetEvent
{
    public override bool _DoEvent()
    {
		LOG.log("Start sdk quest login");
		set("VER", CommonParam.ClientVer);
        set("RES_MD5", ResourceManager.GetResourcesMD5());
        set("IOS", false);
        // Twenty seconds, twice the 10 seconds used by CL_RequestLogin; _OnTimeOver below logs the
        // event name when it lapses and then defers to the base.
        WaitTime(20f);
        return true;
    }

    public override void _OnResp(tEvent respEvent)
    {
        bool bClearLoadProgress = false;
        LOGIN_INFO tResult = (LOGIN_INFO)(int)respEvent.get("RESULT");
        switch(tResult)
        {
            case LOGIN_INFO.eLogin_Succeed:
                // Stored before the connect so that the CS_QuestEnterGame event built below sends
                // the same key the server issued.
                LoginProcess.mLoginCheckKey = (UInt64)respEvent["CHECK_KEY"];
                bClearLoadProgress = true;
    			UI.CloseAllWindow();
                
    			UI.OpenWindow("LoadingWindow");
    			// GS_IP arrives as a packed 64-bit value; Net.ParseIp splits it into a host string
    			// and a port, and a false return means no connect is attempted.
    			UInt64 nIp = (UInt64)respEvent["GS_IP"];
    			string sIp;
    			int nPort = 0;
    			if(Net.ParseIp(nIp,out sIp,out nPort))
    			{
                    CS_QuestEnterGame go = Net.StartEvent("CS_QuestEnterGame") as CS_QuestEnterGame;
                    // The account comes from the reply here, whereas CL_RequestLogin uses the
                    // locally held LoginProcess.mAccount.
                    go.set("ACCOUNT", (string)respEvent["ACCOUNT"]);
                    go.set("CHECK_KEY", LoginProcess.mLoginCheckKey);
                    bool bUseSSL = false;
                    // The enter-game event is passed as the connect-finish event; close and
                    // failure go to Net_CloseEvent and Net_ConnectGSFailEvent, with up to 3
                    // reconnects 6 seconds apart.
                    Net.StartConnect(sIp,nPort,bUseSSL,go/*connectFinishEvent*/,"Net_CloseEvent",
                        "Net_ConnectGSFailEvent",3/*autoReconnectCount*/,6f/*fReconnectDelayTime*/);

                    // Needs LoginProcess.mSelectServerInfo to be set with an int ID; the same ID
                    // goes to Game_Login as a string and to setserverindex as an int.
                    int serverID = (int)LoginProcess.mSelectServerInfo["ID"];
                    ReYunGame.Instance.Game_Login((string)respEvent["ACCOUNT"], ReYunGame.Gender.reyun_m, "0", serverID.ToString(), 0, "");

                    //Set the server id
                    callPellarel.Self.setserverindex(serverID);
    			}
    			else
    			{
    				UI.ShowTopMessage(GameCommon.Translate("游戏服务器地址解析失败"));
    			}
            break;

            case LOGIN_INFO.eLogin_NoExist_GameServer:
                UI.ShowTopMessage(GameCommon.Translate("游戏服务器维护中"));
            break;

            case LOGIN_INFO.eLogin_NoExist_ResourcesServer:
                bClearLoadProgress = true;
                UI.ShowTopMessage(GameCommon.Translate("不存在可用的资源更新服务器"));
            break;

            case LOGIN_INFO.eLogin_Version_Too_Old:
                UI.ShowTopMessage(GameCommon.Translate("版本过旧, 请下载升级APP"));
                string key2 = "NEW_CLIENT_VERSION_DOWNLOAD_ADDR";
                string value2 = (string)DataCenter.mGlobalConfig.GetData(key2, "VALUE");
                // The download address comes from the global config entry; an empty value means
                // only the message is shown and no URL is opened.
                if(value2 != string.Empty)
                {
                    UnityEngine.Application.OpenURL(value2);
                }
            break;

            case LOGIN_INFO.eLogin_Resources_Too_Old:
                bClearLoadProgress = true;
                string sResIp = (string)respEvent["RES_IP"];
                int nResPort = (int)respEvent["RES_PORT"];
                // Both an address and a positive port are needed; e.g. RES_PORT 0 falls through to
                // the no-address message.
                if(sResIp != string.Empty && nResPort > 0)
                {
                    Log("Succeed get Resources Server IP [" + sResIp + ":" + nResPort.ToString() + "]");
                    LOG.log("Need update resources, Now download from [" + sResIp + ":" + nResPort.ToString() + "]");
                    // LoadingWindow is closed and opened again, and the returned window is
                    // switched to show the resource-update text.
                    UI.CloseWindow("LoadingWindow", true);
                    UI.ShowTopMessage(GameCommon.Translate("开始更新资源，请稍后进入游戏"));
                    LoadingWindow wd = UI.OpenWindow("LoadingWindow") as LoadingWindow;
                    wd.VisibleUpdateResourceText(true);
                    CS_RequestResourcesList e = Net.StartEvent("CS_RequestResourcesList") as CS_RequestResourcesList;
                    e.WaitTime(10f);
                    bool bUseSSL = false;
                    Net.StartConnect(sResIp,nResPort,bUseSSL,e,"Net_CloseEvent", "Net_ConnectGSFailEvent",3,6f);
                    // Finishes this event and returns early; among the cases here, only this one
                    // calls Finish.
                    Finish();
                    return;
                }
                UI.ShowTopMessage(GameCommon.Translate("未提供可用的资源服务器连接地址"));
            break;

            case LOGIN_INFO.eLogin_Account_NoExist:
                UI.ShowTopMessage(GameCommon.Translate("帐号不存在"));
                // Only a build without an SDK drops to ChangeAccountWindow; SDK builds just show
                // the message.
                if(CommonParam.UseSDKType == SDK_TYPE.NONE)
                {
                    UI.CloseAllWindow();
                    UI.OpenWindow("ChangeAccountWindow");
                }
            break;

            case LOGIN_INFO.eSDKUID_CHECK_FAIL:
                UI.ShowTopMessage(GameCommon.Translate("SDK 登陆失败, 请重新尝试登陆"));
            break;

            case LOGIN_INFO.eSDK_REQUST_DNS_FAIL:
                UI.ShowTopMessage(GameCommon.Translate("SDK 请求验证时DNS解析地址失败"));
            break;

            case LOGIN_INFO.eLogin_PassWord_Error:
                UI.ShowTopMessage(GameCommon.Translate("密码错误"));
                if(CommonParam.UseSDKType == SDK_TYPE.NONE)
                {
                    UI.CloseAllWindow();
                    UI.OpenWindow("ChangeAccountWindow");
                }
            break;

            default:
                // Codes with no case show the translated prefix followed by the LOGIN_INFO name.
                UI.ShowTopMessage(GameCommon.Translate("未处理的错误 >") + tResult.ToString());
            break;
        }
    }

    public override void _OnTimeOver()
    {
        LOG.log(GetEventName() + " over time");
        base._OnTimeOver();
    }
}
