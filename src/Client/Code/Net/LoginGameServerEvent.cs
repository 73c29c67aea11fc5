/*
 * Manages saved login credentials and the game-server connection. Account.info is a NiceTable:
 * mTableIndex holds the selected server ID, and record 0 holds the account and password hash.
 * SaveAccountPassword, SaveSelectServerID and ReadAccountPassword share that layout. _DoEvent
 * opens LoginWindow when saved data exists, and otherwise opens the register window or starts the
 * SDK login flow. Static fields keep the game-server address and the event that finishes the
 * connect. LoginGameServer connects with them, ReconnectGameServer attaches a pending event and
 * reconnects, and the failure handlers either fail that pending event or restart the game.
 */
using System;
using UnityEngine;
using System.IO;//for files
using Logic;
using Core;
using DataTable;

public class LoginGameServerEvent:Logic.CEvent
{
    // 需要记录的GameServer配置信息

    public static int	msServerState;  
    public static int 	msGameServerPort;
    /// <summary>
    /// Connect-finish event from the last LoginGameServer call; reconnects reuse it, and it holds
    /// the pending event.
    /// </summary>
    public static LoginGameServerEvent msEnterGSEvent = null;
    public static tEvent msUDPConnectEvent = null;
    /// <summary>
    /// Event waiting on a reconnect; IsReconnecting treats a reconnect as active until this event
    /// reports finished.
    /// </summary>
    public tEvent mWaitSendEvent = null;
    public static string msServerName = string.Empty;
    public static string msGameServerIP = string.Empty;

	public override bool _DoEvent()
	{
        // These defaults are always overwritten, because ReadAccountPassword assigns all of its
        // out parameters.
        string account = "Test";
        string password = "Test";
        int nTryRestroreServerID = 0;
        // True only when the file loads, its index parses as an int, record 0 exists and the
        // server ID is positive.
        if (ReadAccountPassword(out account, out password, out nTryRestroreServerID))
        {
            UI.OpenWindow("LoginWindow");
        }
        else
        {
            UI.CloseAllWindow();

            // Without an SDK a new player registers; with one, login goes straight to the
            // server-info request.
            if (CommonParam.UseSDKType == SDK_TYPE.NONE)
            {
                UI.OpenWindow("RegisterAccountWindow");
            }
            else
            {
                StartLogin();
            }
        }
        return true;
	}

    /**
     * 以下是 静态方法区
     */

    public static void SaveAccountPassword(string account, string password, int serverID)
    {
        string url = GameCommon.MakeGamePathFileName("Account.info");
        NiceTable table = new NiceTable();
        // When LoadBinary fails, a fresh table is given the three-column layout.
        if (!table.LoadBinary(url))
        {
            table.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
            table.SetField("VALUE_1", FIELD_TYPE.FIELD_STRING, 1);
            table.SetField("VALUE_2", FIELD_TYPE.FIELD_STRING, 2);
        }
       
        // The server ID is kept in the table index, not in a column; e.g. server 12 is stored as
        // the string "12".
        table.mTableIndex = serverID.ToString();//分区ID
        // Record 0 holds the account and the hash; ReadAccountPassword reads only that record.
        DataRecord r0 = table.CreateRecord(0);
        r0.set("VALUE_1", account);
        r0.set("VALUE_2", password);
        table.SaveBinary(url);
    }

    public static bool ReadAccountPassword(out string account, out string password, out int serverID)
    {
        string url = GameCommon.MakeGamePathFileName("Account.info");
        NiceTable table = new NiceTable();
        if (table.LoadBinary(url))
        {
            // 1.读入分区ID, 有则
            if (Int32.TryParse(table.mTableIndex, out serverID))
            {
                DataRecord rcd0 = table.GetRecord(0);
                if (rcd0 != null)
                {
                    account = (string)rcd0["VALUE_1"];
                    password = (string)rcd0["VALUE_2"];
                    // A server ID of 0 returns false even though the account and password were
                    // already read.
                    return (serverID > 0);
                }
            }
        }
        account = string.Empty;
        password = string.Empty;
        serverID = 0;
        return false;
    }

    public static void SaveSelectServerID(int serverID)
    {
        string url = GameCommon.MakeGamePathFileName("Account.info");
        NiceTable table = new NiceTable();
        if (!table.LoadBinary(url))
        {
            table.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
            table.SetField("VALUE_1", FIELD_TYPE.FIELD_STRING, 1);
            table.SetField("VALUE_2", FIELD_TYPE.FIELD_STRING, 2);
        }
        // Only the index changes; when the file loaded, its existing record 0 is written back with
        // the new index.
        table.mTableIndex = serverID.ToString();//分区ID
        if( !table.SaveBinary(url) )
            LOG.logError("保存选择的分区失败");
    }

    public static void DeleteSaveAccount()
    {
        string url = GameCommon.MakeGamePathFileName("Account.info");
        // Deletes the whole file, so the credentials and the saved server ID are both lost.
        System.IO.File.Delete(url);
    }

    static public void RequestGameServerInfo(tEvent succeedEvent,string failEvent)
    {
    }

    static public void StartLogin()
    {
		MainStart.Instance.VisibleComomnBackground(true);
        LoginProcess.LoginRequestServerInfo();
    }

    static public void LoginGameServer(tEvent connectFinishEvent)
    {
        // An empty IP or a non-positive port restarts the game instead of connecting.
        if(msGameServerIP == string.Empty || msGameServerPort <= 0)
        {
            LOG.logWarn("LoginGameServer server ip is null or port is zero > restart game");
            GlobalModule.RestartGame();
            return;
        }
        // The cast yields null for any other event type, and IsReconnecting then reports false.
        msEnterGSEvent =  connectFinishEvent as LoginGameServerEvent;
        Net.StartConnect( msGameServerIP, msGameServerPort, false, connectFinishEvent,
            "Net_CloseEvent", "Net_ConnectGSFailEvent", 3, 6.0f );
    }

    static public void OnConnectLoginFail()
    {
        EventCenter.Log(LOG_LEVEL.ERROR,"Net reconnect login fail> " + msGameServerIP + ":" + msGameServerPort.ToString());
        // Clearing the address makes any later LoginGameServer call restart the game instead of
        // connecting.
        msGameServerIP = string.Empty;
        msGameServerPort = 0;
        LOG.logError("Net connect fail, then restart game");
        GlobalModule.RestartGame(); // 全部重启
    }

    static public void ReconnectGameServer(tEvent waitSendEvent)
    {
        waitSendEvent.Log("WARN: NET try connect game server > " + msGameServerIP + ":" + msGameServerPort.ToString());
        // Without an earlier connect-finish event there is nothing to reuse, so the game restarts.
        if (msEnterGSEvent == null)
        {
            GlobalModule.RestartGame();
            return;
        }
        msEnterGSEvent.mWaitSendEvent = waitSendEvent;
        // Reset with SetFinished(false) before reuse, the same step TM_TickTestNet takes before
        // running itself again.
        msEnterGSEvent.SetFinished(false);
        LoginGameServer(msEnterGSEvent);
    }

    static public void ChangeGameServer(string ip, int port, tEvent waitSendEvent)
    {
        msGameServerIP = ip;
        msGameServerPort = port;
        // Swaps in the new address, then reconnects through the normal path, which attaches the
        // pending event as in any reconnect.
        ReconnectGameServer(waitSendEvent);
    }

    static public void OnConnectFail()
    {
        // During a reconnect only the pending event is failed; otherwise the whole game restarts.
        if (IsReconnecting())
        {
            OnReconnectFail();
        }
        else
        {
            EventCenter.Log(LOG_LEVEL.ERROR, "Net connect game server fail > " + msGameServerIP + ":" + msGameServerPort.ToString());
            GlobalModule.RestartGame(); // 全部重启
        }
    }

    static public void OnReconnectFail()
    {
        EventCenter.Log(LOG_LEVEL.ERROR, "Net reconnect game server fail> " + msGameServerIP + ":" + msGameServerPort.ToString());
        UI.OpenWindow("TopMessageWindow", "ERROR: NET Try reconnect fail > " + msGameServerIP + ":" + msGameServerPort.ToString());
        // When reached from OnConnectFail, IsReconnecting has already confirmed that
        // mWaitSendEvent is set and unfinished.
        msEnterGSEvent.mWaitSendEvent.DoOverTime();
    }

    static public bool IsReconnecting()
    {
        return ( msEnterGSEvent != null && msEnterGSEvent.mWaitSendEvent != null && !msEnterGSEvent.mWaitSendEvent.GetFinished() );
    }

    static public bool IsWaitSendEvent(tEvent checkEvent)
    {
        return (msEnterGSEvent != null && msEnterGSEvent.mWaitSendEvent == checkEvent);
    }

    static public void WriteServerID(int nServerID)
    {
        string sPath = GameCommon.MakeGamePathFileName("server_id.red");
        // FileMode.Create overwrites any existing file; the ID is written as exactly 4 bytes.
        FileStream newFileStream = new FileStream(sPath, FileMode.Create);
        DataBuffer writebuf = new DataBuffer(4);
        writebuf.write(nServerID);
        newFileStream.Write(writebuf.mData, 0, 4);
        newFileStream.Close();
    }

    static public void SetServerStateText(GameObject stateTextObj)
    {
        SetServerStateText(stateTextObj, LoginGameServerEvent.msServerState);
    }

    static public void SetServerStateText(GameObject stateTextObj, int serverState)
    {
        if (stateTextObj == null)
        {
            LOG.logError("server state gameobject is null");
            return;
        }
        UILabel label = stateTextObj.GetComponent<UILabel>();
        if (label != null)
        {
            switch (serverState)
            {
                case 1: // 繁忙
                    label.text = GameCommon.Translate("繁忙");
                    label.color = Color.red;
                    break;
                case 2:// 维护
                    label.text = GameCommon.Translate("维护");
                    // Grey at 141/255, about 0.553, on each channel.
                    label.color = new Color(141f/255.0f, 141 / 255.0f, 141 / 255.0f);
                    break;
                default://NORMAL
                    label.text = GameCommon.Translate("流畅");
                    label.color = Color.green;
                    break;
            }
        }
    }

}
