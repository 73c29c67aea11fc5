/*
 * Handles the reply to a plain account login, sent with SDK set to 0, and routes the client by
 * result code. _DoEvent sends the client version, the resource MD5, IOS=false and SDK=0 with a
 * 10-second wait. On success it stores CHECK_KEY, opens LoadingWindow and connects to the game
 * server with CS_QuestEnterGame. Stale resources trigger a connect to the resource server instead.
 * After the switch, outcomes that set bClearLoadProgress save the account and password hash to
 * Account.info.
 */
using System;
using Core;
using Logic;

public class CL_RequestLogin:tNetEvent
{
	public override bool _DoEvent()
	{
        set("VER", CommonParam.ClientVer);
        set("RES_MD5", ResourceManager.GetResourcesMD5());
        set("IOS", false);
        set("SDK", 0);
        WaitTime(10f);
		return true;
	}

    public override void _OnResp(tEvent respEvent)
    {
        bool bClearLoadProgress = false;
        LOGIN_INFO tResult = (LOGIN_INFO)(int)respEvent.get("RESULT");
        switch(tResult)
        {
            case LOGIN_INFO.eLogin_Succeed:
                // The check key is stored before the connect so that the CS_QuestEnterGame built
                // below carries it.
                LoginProcess.mLoginCheckKey = (UInt64)respEvent["CHECK_KEY"];
                // Marks this reply as one whose credentials are saved after the switch.
                bClearLoadProgress = true;
    			UI.CloseAllWindow();
    			UI.OpenWindow("LoadingWindow");
    			// GS_IP is parsed into a host and a port; a failed parse shows a message and
    			// starts no connection.
    			UInt64 nIp = (UInt64)respEvent["GS_IP"];
    			string sIp;
    			int nPort = 0;
    			if(Net.ParseIp(nIp,out sIp,out nPort))
    			{
                    CS_QuestEnterGame go = Net.StartEvent("CS_QuestEnterGame") as CS_QuestEnterGame;
                    // Uses the locally held account name rather than one taken from the reply.
                    go.set("ACCOUNT", LoginProcess.mAccount);
                    go.set("CHECK_KEY", LoginProcess.mLoginCheckKey);
                    // Allows up to 3 automatic reconnects 6 seconds apart; the close and failure
                    // events are named by string.
                    Net.StartConnect(sIp,nPort,false,go/*connectFinishEvent*/,"Net_CloseEvent",
                        "Net_ConnectGSFailEvent",3/*autoReconnectCount*/,6f/*fReconnectDelayTime*/);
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
                // Sets the save flag even though no connection follows, so credentials are still
                // stored for this code.
                bClearLoadProgress = true;
                UI.ShowTopMessage(GameCommon.Translate("不存在可用的资源更新服务器"));
            break;

            case LOGIN_INFO.eLogin_Version_Too_Old:
                UI.ShowTopMessage(GameCommon.Translate("版本过旧, 请下载升级APP"));
                string key2 = "NEW_CLIENT_VERSION_DOWNLOAD_ADDR";
                string value2 = (string)DataCenter.mGlobalConfig.GetData(key2, "VALUE");
                // An empty config value shows only the message and opens no URL.
                if(value2 != string.Empty)
                {
                    UnityEngine.Application.OpenURL(value2);
                }
            break;

            case LOGIN_INFO.eLogin_Resources_Too_Old:
                bClearLoadProgress = true;
                string sResIp = (string)respEvent["RES_IP"];
                int nResPort = (int)respEvent["RES_PORT"];
                // Both parts are required; e.g. an empty RES_IP or RES_PORT 0 shows the no-address
                // message and still keeps the save flag set.
                if(sResIp != string.Empty && nResPort > 0)
                {
                    Log("Succeed get Resources Server IP [" + sResIp + ":" + nResPort.ToString() + "]");
                    LOG.log("Need update resources, Now download from [" + sResIp + ":" + nResPort.ToString() + "]");
                    UI.CloseWindow("LoadingWindow", true);
                    UI.ShowTopMessage(GameCommon.Translate("开始更新资源，请稍后进入游戏"));
                    LoadingWindow wd = UI.OpenWindow("LoadingWindow") as LoadingWindow;
                    wd.VisibleUpdateResourceText(true);
                    CS_RequestResourcesList e = Net.StartEvent("CS_RequestResourcesList") as CS_RequestResourcesList;
                    e.WaitTime(10f);
                    Net.StartConnect(sResIp,nResPort,false,e,"Net_CloseEvent", "Net_ConnectGSFailEvent",3,6f);
                    // Returns before the save step, so the resource-update connect path never
                    // stores credentials.
                    Finish();
                    return;
                }
                UI.ShowTopMessage(GameCommon.Translate("未提供可用的资源服务器连接地址"));
            break;

            case LOGIN_INFO.eLogin_Account_NoExist:
                UI.ShowTopMessage(GameCommon.Translate("帐号不存在"));
                // Only a build without an SDK sends the player back to ChangeAccountWindow.
                if(CommonParam.UseSDKType == SDK_TYPE.NONE)
                {
                    UI.CloseAllWindow();
                    UI.OpenWindow("ChangeAccountWindow");
                }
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
                UI.ShowTopMessage(GameCommon.Translate("未处理的错误 >") + tResult.ToString());
            break;
        }

        // 将有效的账号, 密码保存到本地
        if (bClearLoadProgress && LoginProcess.mSelectServerInfo != null)
        {
            // Reached for success, for eLogin_NoExist_ResourcesServer, and for
            // eLogin_Resources_Too_Old without a usable address, each only when a server is
            // selected; column 0 of that row is the server ID, and save errors are logged rather
            // than thrown.
            try
            {
                LoginGameServerEvent.SaveAccountPassword(LoginProcess.mAccount,
                    LoginProcess.mPassMD5, (int)LoginProcess.mSelectServerInfo[0]);
            }
            catch (System.Exception e)
            {
                Log("Login: Failed to save account info to local" + e.Message);
            }
        }


    }
}
