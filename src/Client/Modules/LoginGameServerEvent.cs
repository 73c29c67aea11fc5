/*
 * Drives the client side of entering a game server and the networking around it. CS_QuestEnterGame
 * fills its request with client and device fields and waits up to 20 seconds. In _OnResp it
 * branches on the LOGIN_INFO result: on success it rebuilds three shared field tables from the
 * response, then runs a queued event, requests role data or opens the role-creation window;
 * failures show a message and usually restart login through _OnFinish or _OnTimeOver.
 * SC_NotifyChangeServerInfo reconnects to another server, and CS_CheckChangeServer then starts UDP
 * messaging, where PlayerUDPNet, RunUDPNetMessageTool and TM_UDPPacketEvent turn UDP data into
 * dispatched events through the shared mReceivePacketData buffer, while RequestServerList fetches,
 * reassembles and unzips the server list table over UDP.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region CS_QuestEnterGame
/// <summary>
/// Login request whose mbSucceed flag decides whether _OnFinish restarts the login flow;
/// mResponseResult stays -1 until a response arrives, which lets _OnTimeOver tell a server that
/// never answered from one that answered without finishing the event.
/// </summary>
public class CS_QuestEnterGame : Logic.tNetEvent
{
    #region define
    /// <summary>
    /// Static, so the tick event started by one successful entry outlives that instance and can be
    /// finished by the next request.
    /// </summary>
    static public Logic.tEvent mTestTickNetkEvent;
    public string mPassword;
    public string mPasswordMD5;
    public int INFOTYPE;

    bool mbSucceed = false;
    int mResponseResult = -1;
    #endregion

    #region override method
    /// <summary>
    /// Resets per-use state so a reused instance starts with no stale success flag or result code
    /// from a previous login.
    /// </summary>
    public override void InitData()
    {
        base.InitData();
        mPassword = "";
        mPasswordMD5 = "";
        mbSucceed = false;
        mResponseResult = -1;
    }
    /// <summary>
    /// Builds the request fields and arms a 20-second timeout; returning true keeps the event alive
    /// until _OnResp, which is where it gets finished.
    /// </summary>
    public override bool _DoEvent()
    {
        // Cleared here as well as in InitData so an earlier attempt on the same instance cannot
        // count as success.
        mbSucceed = false;
        set("GS", true);
        // Finishes the tick event left by an earlier successful entry before the new request goes
        // out.
        if (mTestTickNetkEvent != null)
        {
            mTestTickNetkEvent.Finish();
            mTestTickNetkEvent = null;
        }
        set("IOS", false);
        set("SDK_TYPE", (int)CommonParam.UseSDKType);
        set("QU_DAO", CommonParam.channelType());
        set("VER", CommonParam.ClientVer);
        // Device description sent as VERSION, e.g. 4096 MB of memory gives "Memory:4096MB / "
        // followed by the operating system string.
        string mem_CpuInfo = "Memory:" + UnityEngine.SystemInfo.systemMemorySize.ToString() + "MB / " + UnityEngine.SystemInfo.operatingSystem;
        set("VERSION", mem_CpuInfo);	//设备信息
        set("PHONE", UnityEngine.SystemInfo.deviceModel);
        set("PLATFORM", "Android");

        // Timeout for the whole exchange; _OnTimeOver logs it as the 20-second limit and restarts
        // login.
        WaitTime(20.0f);

        
        LOG.log("* CS_QuestEnterGame start request send");

        

        return true;
    }
    public override void _OnResp(Logic.tEvent respEvent)
    {
        // Stored before any branching so _OnTimeOver can report that a response arrived even when
        // the chosen branch did not finish the event.
        mResponseResult = (int)respEvent.get("INFOTYPE");
        LOGIN_INFO enResult = (LOGIN_INFO)mResponseResult;

        LOG.log("= CS_QuestEnterGame succeed response >" + mResponseResult.ToString() + " = " + enResult.ToString());

        // Branches that return skip the generic handling after the switch; branches that break
        // fall through to it, which shows the response's ERROR text and re-arms a 6-second wait.
        switch (enResult)
        {
            case LOGIN_INFO.eLogin_Account_NoSet:
				UI.ShowTopMessage(GameCommon.Translate("账号未提供或错误的帐号"));
                break;
            // Saved credentials are deleted; without an SDK the account window opens and mbSucceed
            // is set, so _OnFinish does not also close that window and restart login.
            case LOGIN_INFO.eLogin_Account_NoExist:
            case LOGIN_INFO.eLogin_PassWord_Error:
			UI.ShowTopMessage(GameCommon.Translate("账号不存在, 或密码错误"));
                LoginGameServerEvent.DeleteSaveAccount();
                if (CommonParam.UseSDKType == SDK_TYPE.NONE)
                {
                    UI.OpenWindow("ChangeAccountWindow", true);
                    mbSucceed = true;
                }
                Finish();
                return;
            // Finish then break: _OnFinish restarts login, and the code after the switch still
            // shows the ERROR text and calls WaitTime.
            case LOGIN_INFO.eLogin_ServerMemoryUNENOUGH:
                UI.ShowTopMessage(GameCommon.Translate("服务器系统资源不足，重试"));
                Finish();
                break;
            case LOGIN_INFO.eLogin_PlayerFull:
                UI.ShowTopMessage(GameCommon.Translate("服务器玩家数量已满，重试"));
                Finish();
                break;
            case LOGIN_INFO.eLogin_Account_Ban:
                UI.ShowTopMessage(GameCommon.Translate("你已被封号"));
                Finish();
                return;
            // Shows the server's ERROR string directly instead of a translated message.
            case LOGIN_INFO.eLogin_DBData_NoExist:
                UI.ShowTopMessage((string)respEvent["ERROR"]);
                Finish();
                return;
            // No Finish here, so the ERROR text after the switch is shown and the 6-second wait
            // ends in _OnTimeOver, which restarts login.
            case LOGIN_INFO.eLogin_CheckEnterCodeFail:
                UI.ShowTopMessage(GameCommon.Translate("登陆验证失败"));
                break;
            // Order matters: server time and the three field tables are restored before any
            // follow-up request or the role window uses them; a missing or failing object or drop
            // table returns early without Finish, leaving the 20-second timeout to restart login.
            case LOGIN_INFO.eLogin_Succeed:
                {
                    // Starts a new network tick-test event and keeps it in the static field so the
                    // next entry attempt can finish it.
                    mTestTickNetkEvent = Net.StartEvent("TM_TickTestNet");
                    mTestTickNetkEvent.DoEvent();
                    {
                        // Server clock sent with the success reply becomes the client's shared
                        // server time.
                        UInt64 server_now_time = (UInt64)respEvent.get("SERVER_TIME");
                        Log("Now set server time >" + server_now_time.ToString());
                        CommonParam.SetServerTime(server_now_time);
                    }
                    {
                        // The attribute table's layout arrives as a serialized field description;
                        // the buffer is rewound to 0 so Restore reads it from the start.
                        DataBuffer AttrTableField_Data = respEvent.getObject("ATTR_TABLE_FIELD") as DataBuffer;
                        
                        if (AttrTableField_Data != null)
                        {
                            AttrTableField_Data.seek(0);
                            CharacterGameData.msAttrsTable = new DataTable.NiceTable();
                            if (CharacterGameData.msAttrsTable.GetField().Restore(ref AttrTableField_Data) == false)
                            {
                                LOG.logError("Attr table field restore fail");
                                UI.ShowTopMessage(GameCommon.Translate("代码错误 Attr table field data restore fail"));
                                CharacterGameData.msAttrsTable = null;
                            }
                        }
                        else
                        {
                            LOG.logError("Attr table field data not response");
                            UI.ShowTopMessage(GameCommon.Translate("代码错误 Attr table field data not response"));
                            return;
                        }
                    }
                    {
                        // Object creation table: after its fields are restored,
                        // CheckObjectTableEnum must also pass; either failure, or a missing
                        // buffer, returns without finishing.
                        DataBuffer ObjectField_Data = respEvent.getObject("OBJECT_TABLE_FIELD") as DataBuffer;
                        if (ObjectField_Data != null)
                        {
                            ObjectField_Data.seek(0);
                            SC_CreateActive.msCreateTable = new DataTable.NiceTable();
                            if (SC_CreateActive.msCreateTable.GetField().Restore(ref ObjectField_Data) == false)
                            {
                                LOG.logError("Attr table field restore fail");
                                UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_CreateActive.msCreateTable field data restore fail"));
                                SC_CreateActive.msCreateTable = null;
                                return;
                            }
                            if (SC_CreateActive.CheckObjectTableEnum() == false)
                            {
                                LOG.logError("SC_CreateActive.msCreateTable field field enum check fail");
                                UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_CreateActive.msCreateTable field enum check fail"));
                                return;
                            }
                        }
                        else
                        {
                            LOG.logError("SC_CreateActive.msCreateTable field data not response");
                            UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_CreateActive.msCreateTable field data not response"));
                            return;
                        }
                    }
                    {
                        // Drop table, handled like the object table but validated with
                        // CheckDropTable.
                        DataBuffer DropField_Data = respEvent.getObject("DROP_TABLE_FIELD") as DataBuffer;
                        if (DropField_Data != null)
                        {
                            DropField_Data.seek(0);
                            SC_DropItems.msDropTable = new DataTable.NiceTable();
                            if (SC_DropItems.msDropTable.GetField().Restore(ref DropField_Data) == false)
                            {
                                LOG.logError("Attr table field restore fail");
                                UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_DropItems.msDropTable field data restore fail"));
                                SC_DropItems.msDropTable = null;
                                return;
                            }
                            if (SC_DropItems.CheckDropTable() == false)
                            {
                                LOG.logError("SC_DropItems.msDropTable field field enum check fail");
                                UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_DropItems.msDropTable field enum check fail"));
                                return;
                            }
                        }
                        else
                        {
                            LOG.logError("SC_DropItems.msDropTable field data not response");
                            UI.ShowTopMessage(GameCommon.Translate("代码错误 SC_DropItems.msDropTable field data not response"));
                            return;
                        }
                    }
                    // ACCOUNT is read from fields its caller set on this request and passed on to
                    // the next request or window.
                    string account = (string)get("ACCOUNT");
                    string pswordmd5 = (string)get("PSWORDMD5");
                    // A queued event on the login-server entry takes priority: it runs and no role
                    // request or window follows.
                    if (LoginGameServerEvent.msEnterGSEvent != null && LoginGameServerEvent.msEnterGSEvent.mWaitSendEvent != null)
                    {
                        LoginGameServerEvent.msEnterGSEvent.mWaitSendEvent.DoEvent();
                        mbSucceed = true;
                        Finish();
                        return;
                    }
                    else if (CreatRoleWindow.mcCreateRole == true)
                    {
                        bool bLoadingWindowOpen = UI.GetWindow("LoadingWindow").IsOpen();
                        UI.CloseAllWindow();
                        if (bLoadingWindowOpen)
                        {
                            UI.GetWindow("LoadingWindow").mGameObjUI.SetActive(true);
                        }
                       
                        //是否引导
                        bool isTreasure = false;
                        // The response holds one IS_GUIDED_ flag per role slot keyed by order,
                        // e.g. IS_GUIDED_2 for mOrder 2; a value of 0 or less means not yet
                        // guided, so the first-guide role data request is sent instead of the
                        // normal one.
                        sbyte szz = (sbyte)(int)respEvent["IS_GUIDED_" + CreatRoleWindow.mOrder];
                        isTreasure = szz > 0 ? false : true;
                        if (isTreasure)
                        {
                            Logic.tEvent request = Net.StartEvent("CS_RequestFirstGuideRoleData");
                            request.set("INDEX", CreatRoleWindow.mOrder);
                            request.set("ACCOUNT", account);
                            request.set("PSWORDMD5", mPasswordMD5);
                            request.Start();
                            // Cleared after the request so the next successful entry takes the
                            // role-window path.
                            CreatRoleWindow.mcCreateRole = false;
                        }
                        else
                        {
                            Logic.tEvent request = Net.StartEvent("CS_RequestRoleData");
                            request.set("INDEX", CreatRoleWindow.mOrder);
                            request.set("ACCOUNT", account);
                            request.set("PSWORDMD5", mPasswordMD5);
                            request.Start();
                            CreatRoleWindow.mcCreateRole = false;
                        }


                    }
                    else
                    {
                        // Default path: records which of the loading and real-name windows were
                        // open, closes everything, then reopens those two so CloseAllWindow does
                        // not hide them.
                        bool bLoadingWindowOpen = UI.GetWindow("LoadingWindow").IsOpen();
                        bool isRealNameAuthenticationWindowOpen = false;
                        var window = UI.GetWindow("RealNameAuthenticationWindow");
                        if (window != null)
                        {
							isRealNameAuthenticationWindowOpen = window.IsOpen();
                        }
                        UI.CloseAllWindow();

                        if (bLoadingWindowOpen)
                        {
                            UI.GetWindow("LoadingWindow").mGameObjUI.SetActive(true);
                            // Marks both server and client ready on the reactivated loading
                            // window.
                            UI.RunActive("LoadingWindow", "ServerReady", true);
                            UI.RunActive("LoadingWindow", "ClientReady", true);
                        }
                        if (isRealNameAuthenticationWindowOpen)
                        {
                            UI.OpenWindow("RealNameAuthenticationWindow");            
                        }
                        // The account and password hash are set on the role window before Open,
                        // which receives the whole response.
                        CreatRoleWindow creatrole = UI.GetWindow("CreatRoleWindow") as CreatRoleWindow;
                        if (creatrole != null)
                        {
                            creatrole.set("ACCOUNT", account);
                            creatrole.set("PSWORDMD5", mPasswordMD5);
                            creatrole.Open(respEvent);
                        }

                    }
                    // Both the role-request and role-window branches reach here and mark success,
                    // so _OnFinish leaves the UI as they set it.
                    mbSucceed = true;
                    Finish();
                    return;
                }
            // Stale resources: a usable resource server address replaces the stored game server
            // address and the login flow is reused to connect there with a resource list request;
            // an empty RES_IP or a RES_PORT of 0 counts as no address.
            case LOGIN_INFO.eLogin_Resources_Too_Old:
                {
                    string account = (string)get("ACCOUNT");
                    string pswordmd5 = (string)get("PSWORDMD5");
                    string res_ip = (string)respEvent["RES_IP"];
                    int res_port = (int)respEvent["RES_PORT"];

                    if(res_ip != string.Empty && res_port > 0)
                    {
                        Log("Succeed get Resources Server IP [" + res_ip + ":" + res_port.ToString() + "]");
                        LOG.log("Need update resources, Now download from [" + res_ip + ":" + res_port.ToString() + "]");
                        UI.CloseWindow("LoadingWindow",true);
                        UI.ShowTopMessage(GameCommon.Translate("开始更新资源，请稍后进入游戏"));
                        // The loading window is reopened with its resource update text visible
                        // while the download runs.
                        LoadingWindow loginWindow = UI.OpenWindow("LoadingWindow") as LoadingWindow;
                        loginWindow.VisibleUpdateResourceText(true);
                        CS_RequestResourcesList updateRes = Net.StartEvent("CS_RequestResourcesList") as CS_RequestResourcesList;
                        // The resource list request gets a 10-second wait before being handed to
                        // LoginGameServer.
                        updateRes.WaitTime(10.0f);
                        LoginGameServerEvent.msGameServerIP = res_ip;
                        LoginGameServerEvent.msGameServerPort = res_port;
                        LoginGameServerEvent.LoginGameServer(updateRes);

                        mbSucceed = true;
                        Finish();
                    }
                    else
                    {
						UI.ShowTopMessage(GameCommon.Translate("未提供可用的资源服务器连接地址"));
                        // Without an address the event stays open; after 6 seconds _OnTimeOver
                        // restarts login.
                        WaitTime(6.0f);
                    }
                    return;
                }
            case LOGIN_INFO.eLogin_NoExist_ResourcesServer:
                {
					UI.ShowTopMessage(GameCommon.Translate("没有可用的资源更新服务器"));
                    SetFinished( false);
                    // Keeps the message up for 6 seconds before the timeout handler restarts
                    // login.
                    WaitTime(6.0f);
                    return;
                }
        }

        // Reached by breaking branches and by any result not listed: shows the server's ERROR text
        // and waits 6 seconds before the timeout restarts login.
        string error = (string)respEvent.get("ERROR");
        UI.ShowTopMessage(error);
        WaitTime(6.0f);
    }
    /// <summary>
    /// Whatever the response state, closes all windows, clears login addresses and restarts login;
    /// the log only tells an answered request (mResponseResult &gt;= 0) from one that got no
    /// answer.
    /// </summary>
    public override void _OnTimeOver()
    {
        if (mResponseResult >= 0)
        {
            LOG.log("Already response, result >" + mResponseResult.ToString());
        }
        else
        {
            LOG.logError("Request over time > 20 Sec");
        }

        UI.CloseAllWindow();
        LoginAddress.InitClear();
        LoginGameServerEvent.StartLogin();
    }
    /// <summary>
    /// Restarts login only when no branch marked success.
    /// </summary>
    public override bool _OnFinish()
    {
        if (mbSucceed == false)
        {
            UI.CloseAllWindow();
            LoginAddress.InitClear();
            LoginGameServerEvent.StartLogin();
        }
        return true;
    }
    #endregion
}
#endregion

#region SC_NotifyLoginAgain
/// <summary>
/// Server push that reopens the login window and does nothing else.
/// </summary>
public class SC_NotifyLoginAgain : Logic.DefaultNetEvent
{
    public override bool _DoEvent()
    {
        UI.OpenWindow("LoginWindow");
        return true;
    }
};
#endregion

#region TestServerEvent
/// <summary>
/// Client event that sets one value and finishes at once; SetRespData adds nothing to the response.
/// </summary>
public class TestServerEvent : Logic.tClientEvent
{
    public override bool _DoEvent()
    {
        set("dddd", 8883.3);
        Finish();
        return true;
    }
    public override void SetRespData(ref Logic.tEvent evt)
    {
    }
};

#endregion
#region	CS_RequestChangeServer
/// <summary>
/// Shows a translated notice as soon as the request starts, after the base start has run.
/// </summary>
public class CS_RequestChangeServer : Logic.CEvent
{
    public override void Start () {
        base.Start();
        UI.ShowTopMessage(GameCommon.Translate("请求切换服务器, 当前逻辑锁定中"));
    }
}
#endregion
#region	SC_NotifyChangeServerInfo
public class SC_NotifyChangeServerInfo : Logic.CEvent
{
    /// <summary>
    /// Reads the target server's IP and port plus CHECK_ID and DBID, builds a CS_CheckChangeServer
    /// request carrying the two ids, and connects to the new address with that request; the connect
    /// is given close and failure event names plus 3 and 6.0f, and this event then waits up to 120
    /// seconds.
    /// </summary>
    public override bool _DoEvent () {
        UInt64 checkid = (UInt64)get("CHECK_ID");
        int dbid = (int)get("DBID");
        string ip = (string)get("IP");
        int port = (int)get("PORT");

        UI.ShowTopMessage(GameCommon.Translate("正在跳转游戏服务器"));
        Logic.tEvent request = StartEvent("CS_CheckChangeServer");
        request.set("CHECK_ID", checkid);
        request.set("DBID", (object)dbid);
        
        Net.
            StartConnect(ip, port, false, request, "Net_CloseEvent", "Net_ConnectGSFailEvent", 3, 6.0f);
        WaitTime(120.0f);
        return true;
    }
}
#endregion

#region	CS_CheckChangeServer
public class CS_CheckChangeServer : Logic.tNetEvent
{
    /// <summary>
    /// When the change check answers, UDP messaging is set up with a new PlayerUDPNet and the main
    /// character's UDP connection is started before RESULT is read.
    /// </summary>
    public override void _OnResp (Logic.tEvent respEvent) {
        
        UDPMessageNet.Init(new PlayerUDPNet());
        SC_CreateMainCharacter.StartUDPConnect();
        if ((bool)respEvent["RESULT"])
        {
            
        }
        
    }
}
#endregion
/*
 * Play UDP Net
 */
#region
public class RunUDPNetMessageTool : Logic.TcpClientNet
{
    /// <summary>
    /// The owner's mReceivePacketData is the only data source for available and tryRead; this tool
    /// never writes to the network.
    /// </summary>
    public PlayerUDPNet mOwnerNet;
    public RunUDPNetMessageTool(PlayerUDPNet net)
    {
        mOwnerNet = net;
        // Dispatches through the global event center rather than one of its own.
        mEventCenter = Logic.EventCenter.Self;
    }

    /// <summary>
    /// Fills mRevBuffer, passing itself as the source, parses a non-empty result with
    /// _ReceivePacket, then clears the buffer so the next packet starts empty; it returns true
    /// whether or not data arrived.
    /// </summary>
    public bool ProcessReceiveData()
    {
        int nRevSize = mRevBuffer.FillOnNet(this);
        if (nRevSize > 0)
        {
            _ReceivePacket();
            mRevBuffer.Clear();
        }
        return true;
    }

    /// <summary>
    /// A restore exception is logged and yields false; a restored event is registered, run and
    /// returned to its factory, and its DoEvent result is returned; if running throws, false is
    /// returned and FreeEvent is not reached.
    /// </summary>
    override public bool OnReceive(ref DataBuffer data, int target)
    {
        Logic.tEvent respEvent = null;
        try
        {
            respEvent = mEventCenter.RestoreMsg(ref data, 0, 0);
        }
        catch (Exception e)
        {
            LOG.logError("Error: restore packet data fail. may be event restore error. >>> \r\n" + e.ToString());
        }

        if (respEvent != null)
        {
            try
            {
                mEventCenter.OnReceiveEvent(respEvent);
                bool result = respEvent.DoEvent();
                respEvent.GetEventFactory().FreeEvent(respEvent);
                return result;
            }
            catch (Exception e)
            {
                LOG.logError("Error: run net event fail. >>> " + respEvent.GetEventName() + ">>>" + e.ToString());
            }
        }
        return false;
    }

    /// <summary>
    /// Reports the write position of the owner's packet buffer as the number of bytes waiting.
    /// </summary>
    override public int available()
    {
        return mOwnerNet.mReceivePacketData.tell();
    }
    /// <summary>
    /// Copies the whole pending packet into data from index 0 and returns its size; it returns 0
    /// when nothing is pending or when count is smaller than the packet, e.g. count 1024 with 1500
    /// bytes pending logs and returns 0.
    /// </summary>
    override public int tryRead(ref byte[] data, int beginPos, int count)
    {
        if (mOwnerNet.mReceivePacketData.tell() > 0)
        {
            if (count < mOwnerNet.mReceivePacketData.tell())
            {
                LOG.logError("UDP net tool read buffer tool small >" + count.ToString() + " now size > " + mOwnerNet.mReceivePacketData.tell().ToString() );
                return 0 ;
            }

            System.Array.Copy(mOwnerNet.mReceivePacketData.mData, data, mOwnerNet.mReceivePacketData.tell());
            return mOwnerNet.mReceivePacketData.tell();
        }
        return 0;
    }
    /// <summary>
    /// Writing through this tool is not supported; it reports 0 bytes.
    /// </summary>
    override public int tryWrite(byte[] data, int beginPos, int count)
    {
        return 0;
    }
};

/// <summary>
/// UDP message net that runs received data as events: OnReceiveMsg parses a stream of messages
/// itself, while OnReceivePacket hands one reassembled packet to RunUDPNetMessageTool through
/// mReceivePacketData.
/// </summary>
public class PlayerUDPNet : UDPMessageNet
{
    RunUDPNetMessageTool mRunUDPNetMessageTool;

    /// <summary>
    /// 2 KB buffer holding one reassembled packet; TM_UDPPacketEvent fills it from its parts and
    /// the tool reads it back.
    /// </summary>
    public DataBuffer mReceivePacketData = new DataBuffer(2 * 1024);
    /// <summary>
    /// Events awaiting packet parts, keyed by 64-bit id; entries are dropped through
    /// _RemoveWaitEvent when a packet completes or times out.
    /// </summary>
    public System.Collections.Generic.Dictionary<UInt64, Logic.tEvent> mWaitEventList = new System.Collections.Generic.Dictionary<UInt64, Logic.tEvent>();

    public PlayerUDPNet()
    {
        mRunUDPNetMessageTool = new RunUDPNetMessageTool(this);
        // Registers pooled factories for the packet-part and UDP test events so the event center
        // can restore them by name.
        Logic.EventCenter.StaticRegister("TM_UDPPacketEvent", new Logic.DefineEventPoolFactory<TM_UDPPacketEvent>(0, true));

        Logic.EventCenter.StaticRegister("SC_TestUDP", new Logic.DefineEventPoolFactory<SC_TestUDP>(0, true));
    }

    /// <summary>
    /// Sets the buffer position to packetSize so the tool's available and tryRead see exactly that
    /// many bytes.
    /// </summary>
    override public void OnReceivePacket(DataBuffer revPacket, int packetSize)
    {
        mReceivePacketData.seek(packetSize);
        mRunUDPNetMessageTool.ProcessReceiveData();
    }

    /// <summary>
    /// Reads consecutive messages from offset 0: an int type and, for a positive type, an int send
    /// id, a short size and the event body; a failed read, a size of 0 or less, or a body running
    /// past revSize stops parsing, e.g. position 10 with size 300 and revSize 200 stops.
    /// </summary>
    override public void OnReceiveMsg(DataBuffer revData, int revSize)
    {
        revData.seek(0);
        while (true)
        {
            int nEventType = 0;
            int nEventSendID = 0;
            if (revData.read(out nEventType) == false)
            {
                break;
            }

            // A type of 0 or less reads nothing more, so the loop goes on to the next int.
            if (nEventType > 0)
            {
                if(revData.read(out nEventSendID) == false)
                {
                    break;
                } 

                short msg_size = 0;
                if (revData.read(out msg_size) == false)
                {
                    break;
                } 
                if (msg_size <= 0 || revData.tell() + msg_size > revSize)
                {
                    break;
                }
                Logic.tEvent respEvent = null;
                try
                {
                    respEvent = Net.gNetEventCenter.RestoreMsg(ref revData, revData.tell(), 0);
                }
                catch (Exception e)
                {
                    LOG.logError("Error: restore packet data fail. may be event restore error. >>> \r\n" + e.ToString());
                    break;
                }

                if (respEvent != null)
                {
                    try
                    {
                        Net.gNetEventCenter.OnReceiveEvent(respEvent);
                        bool result = respEvent.DoEvent();
                        respEvent.GetEventFactory().FreeEvent(respEvent);
                    }
                    catch (Exception e)
                    {
                        LOG.logError("Error: run net event fail. >>> " + respEvent.GetEventName() + ">>>" + e.ToString());
                    }
                }
                else
                {
                    // A null event ends processing of the whole buffer, while an exception from
                    // running an event is only logged and parsing continues.
                    LOG.logError("UDP restore msg event error");
                    return;
                }
            }
        }
    }

    public void _RemoveWaitEvent(UInt64 evtID)
    {
        mWaitEventList.Remove(evtID);
    }
};
#endregion
/// <summary>
/// Collects the parts of one UDP packet under mID, up to 255 slots in mData, of which the first
/// mCount must all be present before they are joined.
/// </summary>
public class TM_UDPPacketEvent : Logic.CEvent
{
    public UInt64 mID;
    public int mCount;

    public DataBuffer[] mData = new DataBuffer[255];

    public UInt64 GetEventID()
    {
        return mID;
    }
    /// <summary>
    /// Clears only the first mCount slots, the ones the previous use could have filled, before
    /// zeroing the count.
    /// </summary>
    public override void InitData()
    {
        base.InitData();
        mID = 0;
        for (int i = 0; i < mCount; ++i)
        {
            mData[i] = null;
        }
        mCount = 0;
    }
    /// <summary>
    /// Returns while any of the first mCount parts is missing; once all are there they are appended
    /// in index order into the shared buffer, delivered as one packet, and the wait entry is
    /// removed. With mCount 0 nothing happens; parts of 1000 and 400 bytes give a 1400-byte packet.
    /// </summary>
    public void CheckFinish()
    {
        if (mCount > 0)
        {
            for (int i = 0; i < mCount; ++i)
            {
                if (mData[i] == null)
                {
                    return;
                }
            }

            PlayerUDPNet net = UDPMessageNet.msUDPMsgNet as PlayerUDPNet;
            // Rewinds the shared buffer so the new packet overwrites the previous one.
            net.mReceivePacketData.seek(0);

            for (int i = 0; i < mCount; ++i)
            {
                int size = mData[i].tell();
                net.mReceivePacketData.write(mData[i].mData, size);
            }

            net.OnReceivePacket(net.mReceivePacketData, net.mReceivePacketData.tell());

            net._RemoveWaitEvent(mID);
            Finish();
        }
    }

    /// <summary>
    /// Drops the wait entry so an incomplete packet is abandoned without delivering its collected
    /// parts.
    /// </summary>
    public override void _OnTimeOver()
    {
        PlayerUDPNet net = UDPMessageNet.msUDPMsgNet as PlayerUDPNet;
        net._RemoveWaitEvent(mID);
        LOG.logError("UDP msg time over >" + mID.ToString());
    }
}

/// <summary>
/// Shows a translated notice with the event name, choosing the text by whether a CONFIG table
/// arrived.
/// </summary>
public class SC_TestUDP : Logic.CEvent
{
    public override bool _DoEvent()
    {
        DataTable.NiceTable table = getTable("CONFIG");

        if (table != null)
        {
            UI.ShowTopMessage(GameCommon.Translate("成功接收到UDP测试包>") + GetEventName());
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("测试包数据错误>") + GetEventName());
        }
        return true;
    }
};
#region RequestServerList
/// <summary>
/// Asks a randomly chosen login address for the server list over UDP, polls for replies in Update,
/// reassembles numbered parts and installs the unzipped table as LoginProcess.mServerInfoTable.
/// </summary>
public class RequestServerList : Logic.CEvent
{
    public UDPNet mUDPNet = new UDPNet();
    /// <summary>
    /// Total part count announced by part 0; stays 0 until that part arrives, so completion is
    /// never checked before then.
    /// </summary>
    int mPartCount = 0;
    /// <summary>
    /// One slot for each possible one-byte part id.
    /// </summary>
    DataBuffer [] mReceiveBuffer = new DataBuffer[256];
    /// <summary>
    /// Sized for one maximum UDP message plus 16 bytes; each stored part keeps this buffer and a
    /// fresh one is allocated for the next datagram.
    /// </summary>
    DataBuffer mRevBuffer = new DataBuffer(UDPMessageNet.MAX_UDP_MSG_SIZE + 16);
    public RequestServerList()
    {
    }
    /// <summary>
    /// Payload layout is a 4-byte int holding the uncompressed size, then zip data filling the
    /// rest; e.g. size 1004 with a source size of 4000 unzips 1000 bytes into a 4000-byte buffer,
    /// which is restored as the table. Any failure logs and leaves the previous server table in
    /// place.
    /// </summary>
    public void OnReceiveData(DataBuffer revData, int size)
    {
        DataTable.NiceTable SVRLTable = new DataTable.NiceTable();
        revData.seek(0);
        int nScrSize = 0;
        if (revData.read(out nScrSize) == false)
        {
            LOG.logError("Read scr size fail");
            return ;
        }

        DataBuffer uncompress = new DataBuffer(nScrSize);
        int zip_data_size = size - 4; //scr size->int 
        if (MyTest.ZipTool.RestoreZipData(revData.mData, 4, zip_data_size, ref uncompress.mData, (int)nScrSize) == false)
        {
            LOG.logError("XXX >>> un compress zip data fail.");
            return ;
        }


        LOG.log("*** Succeed to un zip data Zip size[" + (size - 4).ToString() + "], scr size[" + nScrSize.ToString() + "]");


        uncompress.seek(0);
        if (SVRLTable.restore(ref uncompress))
        {
            LoginProcess.mServerInfoTable = SVRLTable;
            LOG.log("Succeed load server list table");
        }
        else
        {
            LOG.logError("Restore server list table fail");
        }
    }
    /// <summary>
    /// Clears all 256 part slots, picks an address, sends the safe code and client version, then
    /// waits up to 10 seconds while Update polls; returns false when no address is configured.
    /// </summary>
    public override bool _DoEvent()
    {
        mPartCount = 0;
        for (int i = 0; i < 256; ++i)
        {
            mReceiveBuffer[i] = null;
        }

        LoginAddress.Address address = LoginAddress.RandLoginAddress();

        if (address == null)
        {
            LOG.logError("Server list net address no set, check ServerList.csv");
            return false;
        }

        mUDPNet.InitNet(address.ipAddress, address.port);

        DataBuffer sendData = new DataBuffer(32);
        sendData.write(CommonParam.safeCode);
        sendData.writeString(CommonParam.ClientVer);

        mUDPNet.SendData(sendData.mData, 0, sendData.tell());

        WaitTime(10.0f);

        StartUpdate();
        return true;
    }

    /// <summary>
    /// Each datagram ends with a one-byte part id, and part 0 also carries a part-count byte just
    /// before it. E.g. a 500-byte part 0 with count 3 keeps 498 payload bytes and sets mPartCount
    /// to 3; a count of 0 or 1 means this datagram is the whole payload and it is decoded at once.
    /// Returning false ends polling, true keeps it going.
    /// </summary>
    public override bool Update(float secondTime)
    {
        int nSize = mUDPNet._AsynReceiveData(ref mRevBuffer.mData, 0, mRevBuffer.size(), 0);
        if (nSize > 0)
        {
            // Position nSize - 1 is the trailing part-id byte.
            mRevBuffer.seek(nSize - 1);
            byte pack_id = 0;
            mRevBuffer.read(out pack_id);
            if (pack_id > 255)
            {
                LOG.logError("too more msg count");
                return false;
            }
            nSize = nSize - 1;
            byte nPartCount = 1;
            if (pack_id == 0)
            {
                nSize = nSize - 1;
                mRevBuffer.seek(nSize);
                mRevBuffer.read(out nPartCount);
                if (nPartCount <= 1)
                {
                    OnReceiveData(mRevBuffer, nSize);
                    return false;
                }
                mPartCount = nPartCount;
            }

            // The position marks the part's payload length, which CheckReceiveFinish reads back
            // through tell().
            mRevBuffer.seek(nSize);
            mReceiveBuffer[pack_id] = mRevBuffer;
            mRevBuffer = new DataBuffer(UDPMessageNet.MAX_UDP_MSG_SIZE + 16);

            // Parts arriving before part 0 are stored but cannot complete the set until mPartCount
            // is known.
            if (mPartCount > 0 && CheckReceiveFinish())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True only when parts 0 to mPartCount - 1 are all present; they are then joined in index
    /// order into one buffer and decoded, e.g. three parts of 498, 499 and 200 bytes give a
    /// 1197-byte payload.
    /// </summary>
    public bool CheckReceiveFinish()
    {
        if (mPartCount <= 0)
        {
            return false;
        }
        for (int i = 0; i < mPartCount; ++i)
        {
            if (mReceiveBuffer[i] == null)
            {
                return false;
            }
        }
        DataBuffer real = new DataBuffer(1 * 1024);
        for (int i = 0; i < mPartCount; ++i)
        {
            real.write(mReceiveBuffer[i].mData, mReceiveBuffer[i].tell());
        }
        OnReceiveData(real, real.tell());
        return true;
    }
    /// <summary>
    /// When the request ends, closes the shared UDP message net and resets it with Init(null).
    /// </summary>
    public override bool _OnFinish()
    {
        UDPMessageNet.Close();
        UDPMessageNet.Init(null);
        return true;
    }

    /// <summary>
    /// Only logs; the finish handler closes the UDP net.
    /// </summary>
    public override void _OnTimeOver()
    {
        LOG.logError("Request server list over time");
    }
};
#endregion
