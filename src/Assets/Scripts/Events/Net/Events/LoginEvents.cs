/*
 * Picks a login server address and drives the login connections. LoginAddress loads a server list
 * table, from an update-downloaded binary or a bundled table. It expands each row into IP and port
 * entries, resolving DNS names when a row is flagged, and hands them out at random without repeats
 * until the pool empties, then rebuilds the pool. LoginProcess uses one such address to request
 * server info. It then connects to the chosen server's LG_IP address, either with an account and
 * password hash or with SDK uid and token. Static fields hold the tables, the selected server and
 * the SDK credentials.
 */
using UnityEngine;
using DataTable;
using System.Collections.Generic;
using Logic;

public class LoginAddress
{
    public class Address
    {
        public System.Net.IPAddress ipAddress;
        public int port;
    }
    /// <summary>
    /// Loaded server list table. It is null until Init or a load method runs, and is replaced on
    /// each reload.
    /// </summary>
    public static DataTable.NiceTable mLoginAddress = null;
    /// <summary>
    /// Pool of resolved addresses not yet handed out. RandLoginAddress removes one per call and
    /// rebuilds the pool from the table when it is empty.
    /// </summary>
    static List<Address> msAddressList = new List<Address>();
    /// <summary>
    /// Counts how many times RandLoginAddress has found the pool empty.
    /// </summary>
    static int msTryCount = 0;

    static string addressConfigFile = "ServerList";
  
    /// <summary>
    /// for menu reset 
    /// </summary>
    public static void InitClear()
    {
        // All three statics are reset, so the next RandLoginAddress reloads the table and rebuilds
        // the pool.
        mLoginAddress = null;
        msAddressList.Clear();
        msTryCount = 0;
    }

    /// <summary>
    /// load address config file
    /// </summary>
    /// <param name="bFristUpdate">it is first enter update porcess or not</param>
    /// <returns></returns>
    public static bool Init(bool bFristUpdate)
    {
        // The two sources are tried in opposite orders: on first update the update list comes
        // first, otherwise the bundled list does. Init returns false only when both fail.
        if (bFristUpdate)
        {
            if (!LoadUpdateList())
                if (!LoadResLoginList())
                    return false;
        }else
        {
            if (!LoadResLoginList())
                if (!LoadUpdateList())
                    return false;
        }

        return true;
    }

    private static bool LoadUpdateList()
    {
        // The update list is used only when an update resources file for it exists. It counts as
        // loaded only when the table has records, even if LoadBinary reported a failure.
        if (Core.ResourceManager.HasUpdateResourcesFile(
            LoginAddress.addressConfigFile + ".list"))
        {
            string listfile = GameCommon.MakeGamePathFileName(LoginAddress.addressConfigFile + ".list");
            mLoginAddress = new NiceTable();
            bool load_ret = mLoginAddress.LoadBinary(listfile);
            if (!load_ret)
            {
                LOG.logError("Fail Load update server List >" + listfile);
            }
            return mLoginAddress.GetRecordCount() > 0;
        }

        return false;
    }

    private static bool LoadResLoginList()
    {
        LOAD_MODE mode = LOAD_MODE.BYTES_RES;
        string config_file = LoginAddress.addressConfigFile + ".csv";
        // When RunOnWindow is set, the CSV is read from Config/ and a binary copy is written into
        // Resources/ as .bytes. Otherwise the bundled bytes resource is loaded and its mTableIndex
        // becomes the version code.
        if (CommonParam.RunOnWindow)
        {
            mode = LOAD_MODE.ANIS;
            config_file = "Config/" + config_file;
        }

        mLoginAddress = GameCommon.LoadTable(config_file, (LOAD_MODE)mode);
        if (mLoginAddress == null)
        {
            LOG.logError("Big error > Not load server list >" + config_file);
            return false;
        }

        if (CommonParam.RunOnWindow)
        {
            mLoginAddress.SaveBinary(GameCommon.MakeGamePathFileName("Resources/" + LoginAddress.addressConfigFile + ".bytes"));
        }
        else
        {
            CommonParam.VesionCode = mLoginAddress.mTableIndex;
        }

        // An empty table is reported to the player and also makes the method return false.
        if (mLoginAddress == null || mLoginAddress.GetRecordCount() <= 0)
        {
            LOG.logError("读取服务器列表为空");
            UI.ShowTopMessage(GameCommon.Translate("读取服务器列表为空"));
        }

        return mLoginAddress != null && mLoginAddress.GetRecordCount() > 0;
    }

    public static Address RandLoginAddress()
    {
        // check config exist , need load table 
        if (mLoginAddress == null || mLoginAddress.GetRecordCount() <= 0)
        {
            if (!Init(true))
                return null;

            if (mLoginAddress == null || mLoginAddress.GetRecordCount() <= 0)
            {
                return null;
            }

        }

        // check can use config address list is empty , and create a new one 
        if (msAddressList.Count <= 0)
        {
            // try to reload donto same time (not twice)
            if (msTryCount++ == 2)
            {
                if(!LoadResLoginList() &&
                !LoadUpdateList())
                {
                    return null;
                }
                UI.ShowTopMessage(GameCommon.Translate("网络未连接， 请设置正确网络连接后重试"));
            }

            LOG.log("Start --------------------------");
            // 随机连接url 成功率比较高
            foreach (DataRecord d in mLoginAddress.GetAllRecord().Values)
            {
                int port = (int)d["PORT"];
                string strip = (string)d["IP"];
                if (strip != null || port > 0)
                {
                    bool isDns = (bool)d["DNS"];
                    if (isDns)
                    {
                        // A resolution failure is logged and that row is skipped, leaving other
                        // rows to fill the pool.
                        try
                        {
                            System.Net.IPAddress[] addrTest = System.Net.Dns.GetHostAddresses(strip);
                            if (addrTest.Length > 0)
                            {
                                foreach (System.Net.IPAddress address in addrTest)
                                {
                                    Address add = new Address();
                                    add.ipAddress = address;
                                    add.port = port;
                                    msAddressList.Add(add);

                                    LOG.log(address.ToString());
                                }
                            }
                            else
                            {
                                LOG.logError("Error server address >" + strip);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            LOG.logError("DNS 解析失败 >" + strip + ", ERROR: " + ex);
                        }
                        catch
                        {
                            LOG.logError("DNS 解析失败 >" + strip);
                        }
                    }
                    else
                    {
                        Address add = new Address();
                        // A row without the DNS flag must parse as a literal IP; otherwise it is
                        // logged and skipped.
                        if (System.Net.IPAddress.TryParse(strip, out add.ipAddress))
                        {
                            add.port = port;
                            msAddressList.Add(add);
                            LOG.log(strip);
                        }else
                        {
                            LOG.logError("Error server address >" + strip);
                        }
                    }
                }
            }
            LOG.log("End --------------------------");
        }
        

        if(msAddressList.Count <= 0)
        {
            LOG.logError("No config server list");
            return null;
        }

        // A single entry is returned and the pool cleared, so the next call rebuilds the pool from
        // the table.
        if (msAddressList.Count == 1)
        {
            Address t = msAddressList[0];
            msAddressList.Clear();
            return t;
        }

        // rand ip address 
        int nRand = UnityEngine.Random.Range(0, msAddressList.Count);
        if (nRand >= msAddressList.Count)
            nRand = msAddressList.Count - 1;
        Address ret = msAddressList[nRand];
        msAddressList.RemoveAt(nRand);
        LOG.log("*** >>> Now get ip >" + ret.ipAddress.ToString());
        return ret;
    }
}

public class LogicError
{
    public static bool Check(Logic.tEvent evt)
    {
        // ERROR is read as an int and cast to ERROR_CODE. Any value but ERROR_NONE is logged and
        // makes Check return false.
        ERROR_CODE errorCode = (ERROR_CODE)(int)evt["ERROR"];
        if (errorCode != ERROR_CODE.ERROR_NONE)
        {
            LOG.log("Happen error > " + errorCode.ToString());
            return false;
        }

        return true;
    }
}

public class LoginProcess : Logic.CEvent
{
    public static ulong mLoginCheckKey;

    /// <summary>
    /// Registers a factory for each login request name so EventCenter.Start can create the request
    /// by name, then clears the SDK credentials and the selected server.
    /// </summary>
    public static void RegisterNet()
    {
        Logic.EventCenter.StaticRegister("CL_RequestServerInfo", new Logic.DefineFactory<CL_RequestServerInfo>());
        Logic.EventCenter.StaticRegister("CL_RequestLogin", new Logic.DefineFactory<CL_RequestLogin>());
        Logic.EventCenter.StaticRegister("CL_RequestCreateAccount", new Logic.DefineFactory<CL_RequestCreateAccount>());
        Logic.EventCenter.StaticRegister("CL_QuickSDKRequestLogin", new Logic.DefineFactory<CL_QuickSDKRequestLogin>());
        Logic.EventCenter.StaticRegister("CL_ALYSDKRequestLogin", new Logic.DefineFactory<CL_ALYSDKRequestLogin>());
        Logic.EventCenter.StaticRegister("CL_ALYSDKRequestLoginIOS", new Logic.DefineFactory<CL_ALYSDKRequestLoginIOS>());
		Logic.EventCenter.StaticRegister("CL_PellarelSDKRequestLogin", new Logic.DefineFactory<CL_PellarelSDKRequestLogin>());
        mQuickSDKUID = string.Empty;
        mQuickToken = string.Empty;
        mSelectServerInfo = null;
    }

    static public string mAccount = string.Empty;
    static public string mPassMD5 = string.Empty;
    
    // 进入login erver 
    public override bool _DoEvent()
    {
        // TryLoginBySaveInfo always returns false, so this event always starts the server info
        // request.
        if (!TryLoginBySaveInfo())
        {
            LoginRequestServerInfo();
        }
        return true;
    }

    private bool TryLoginBySaveInfo()
    {
        return false;  // 必须点确认按钮走流程才可以
    }

    public static void LoginRequestServerInfo()
    {
        // Each call takes a new address from the pool, so calling again connects to a different
        // pooled address.
        LoginAddress.Address address = LoginAddress.RandLoginAddress();
        if (address == null)
        {
            LOG.logError("Login net address no set, check ServerList.csv");
            UI.ShowTopMessage(GameCommon.Translate("未配置服务器登陆地址"));
            return;
        }

        string ip = address.ipAddress.ToString();
        int port = address.port;

        EditorLOG.log(string.Format("连接登陆服务器 [{0}:{1}]", ip, port));
        UI.ShowTopMessage(GameCommon.Translate("开始连接登陆服务器>"));
        // The CL_RequestServerInfo event is handed to the connection with no close event name and
        // Net_ConnectGSFailEvent as the failure event.
        tEvent evt = EventCenter.Start("CL_RequestServerInfo");
        Net.StartConnect(ip, port, false, evt,
            string.Empty, "Net_ConnectGSFailEvent", 1);
    }

    static public NiceTable mServerInfoTable = null;
    /// <summary>
    /// Returns null while no server info table is set.
    /// </summary>
    static public DataRecord GetServerInfo(int serverID)
    {
        if (mServerInfoTable != null)
            return mServerInfoTable.GetRecord(serverID);
        return null;
    }

    #region ==== login ===
    /// <summary>
    /// Server row chosen by the player. QuickSDKLoginConnect requires it, and RegisterNet clears
    /// it.
    /// </summary>
    static public DataRecord mSelectServerInfo = null;

    /// <summary>
    /// Returns false when LG_IP yields no address. Otherwise the CL_RequestLogin event, carrying
    /// the account and password hash, is passed to the new connection.
    /// </summary>
    static public bool LoginConnect(DataRecord serverInfo, string account, string passMd5)
    {
        string strIp;
        int port;
        if (ParseIpPort(serverInfo, out strIp, out port))
        {
            EditorLOG.log(string.Format("连接分区服务器 [{0}:{1}]", strIp, port));
            UI.ShowTopMessage(GameCommon.Translate("开始连接分区服务器>"));
            // login real server 
            tEvent evt = EventCenter.Start("CL_RequestLogin");
            evt.set("ACCOUNT", account);
            evt.set("PASS_MD5", passMd5);
            Net.StartConnect(strIp, port, false, evt,
                "Net_CloseEvent", "Net_ConnectGSFailEvent", 3);
            return true;
        }else
        {
            UI.ShowTopMessage(GameCommon.Translate("解析登陆地址错误"));
        }

        return false;
    }

    public static bool ParseIpPort(DataRecord serverInfo,out string strIp, out int port)
    {
        // LG_IP maps numeric string keys to values. The chosen key, parsed as a ulong, is what
        // Net.ParseIp turns into the address and port.
        NiceData niceIp = serverInfo.getNice("LG_IP");
        if (niceIp != null && niceIp.Count() > 0)
        {
            ulong ip = 0;
            string strv = string.Empty;
            if (niceIp.Count() == 1) // 一般只有一个
            {
                foreach (KeyValuePair<string, object> kv in niceIp.mDataMap)
                {
                    ulong.TryParse(kv.Key, out ip);
                    strv = kv.Value.ToString();
                    break;
                }
            }
            else
            {
                // With several entries, one is picked at random by enumeration position. For
                // example, with three keys an nRand of 1 selects the second key enumerated.
                int nRand = UnityEngine.Random.Range(0, niceIp.Count());
                int nCheck = 0;
                foreach (KeyValuePair<string, object> kv in niceIp.mDataMap)
                {
                    if (nCheck++ == nRand)
                    {
                        ulong.TryParse(kv.Key, out ip);
                        strv = kv.Value.ToString();
                        break;
                    }
                }
            }

            // A key that fails to parse leaves ip at 0, so the method returns false with an empty
            // address and port 0.
            if (ip > 0)
            {
                return Net.ParseIp(ip, out strIp, out port);

            }
        }

        strIp = string.Empty;
        port = 0;
        return false;
    }
    /// <summary>
    /// 独角兽 或快速版 发起连接逻辑服务器
    /// </summary>
    /// <returns></returns>
    public static bool QuickSDKLoginConnect()
    {
        // Without a selected server there is nothing to connect to.
        if (mSelectServerInfo == null)
        {
            return false;
        }

        string strIp;
        int port;
        if (ParseIpPort(mSelectServerInfo, out strIp, out port))
        {
            EditorLOG.log(string.Format("连接分区服务器 [{0}:{1}]", strIp, port));
            UI.ShowTopMessage(GameCommon.Translate("开始连接分区服务器>"));
            // login real server 
            tEvent evt = null;
            // The request name depends on the SDK type. The two TW types and QUICK share
            // CL_QuickSDKRequestLogin.
            if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK)
            {
                evt = EventCenter.Start("CL_ALYSDKRequestLogin");
            }
            else if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS)
            {
                evt = EventCenter.Start("CL_ALYSDKRequestLoginIOS");
            }
			else if (CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID || CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
			{
                evt = EventCenter.Start("CL_QuickSDKRequestLogin");
			}
            else if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
            {
                evt = EventCenter.Start("CL_QuickSDKRequestLogin");
            }
            //  收集设备 参数
            evt.set("UID", mQuickSDKUID);
            evt.set("TOKEN", mQuickToken);
            evt.set("QU_DAO", CommonParam.channelType());
            string strMemory = "Memory:" + SystemInfo.systemMemorySize + "MB / " + SystemInfo.operatingSystem;
            evt.set("VERSION", strMemory);
            evt.set("PHONE", SystemInfo.deviceModel);
            evt.set("PLATFORM", "Android");

            bool needManualDecrypt = false;// 是否手动解密
            Net.StartConnect(strIp, port, needManualDecrypt, evt,
                "Net_CloseEvent", "Net_ConnectGSFailEvent",3,6);
            return true;
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("解析登陆地址错误"));
        }
        return false;
    }
    /// <summary>
    /// 快速版 点击确定后  台湾quick 点击确定没有UID及token 会先去获取 token
    /// </summary>
    /// <returns></returns>
    public static bool CheckLoginSelectLG()
    {
        GameMain.Show(GameCommon.Translate("处理检查连接登陆"));
        // Both SDK branches need a non-empty UID, a non-empty token and a finished SDK init before
        // connecting. Otherwise the current values and the init state are shown instead.
        if (CommonParam.UseSDKType == SDK_TYPE.QUICK)
        {
            if (mQuickSDKUID != string.Empty && 
                mQuickToken != string.Empty && 
                MainStart.mbSDKInitOk)
            {
                // 连接分区服务器
                if (QuickSDKLoginConnect())
                {
                    return true;
                }
                else
                {
                    LOG.logError("逻辑上,必须选择分区确认后,才会连接SDK获取到UID及token");
                    UI.ShowTopMessage(GameCommon.Translate("请选择服务分区,然后确认登陆"));
                }
            }
            else
            {
                GameMain.Show(string.Format(GameCommon.Translate("登陆游戏服务器 需要 {0} {1}, SDK初始{2}"),
                    mQuickSDKUID, mQuickToken,
                    MainStart.mbSDKInitOk ? GameCommon.Translate("成功") : GameCommon.Translate("失败")));
            }
        }
        else  if (CommonParam.UseSDKType == SDK_TYPE.ALYSDK
            ||CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS
            || CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID
            || CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
        {
            if (mQuickSDKUID != string.Empty && mQuickToken != string.Empty && MainStart.mbSDKInitOk)
            {
                // 连接分区服务器
                if (QuickSDKLoginConnect())
                {
                    return true;
                }
                else
                {
                    LOG.logError("逻辑上,必须选择分区确认后,才会连接SDK获取到UID及token");
                    UI.ShowTopMessage(GameCommon.Translate("请选择服务分区,然后确认登陆"));
                }
            }
            else
            {
                GameMain.Show(string.Format(GameCommon.Translate("登陆游戏服务器 需要 {0} {1}, SDK初始{2}"), 
                    mQuickSDKUID, mQuickToken, MainStart.mbSDKInitOk?GameCommon.Translate("成功"):GameCommon.Translate("失败")));
            }
        }
        else
        {
            // Any other SDK type is logged and returns false without connecting.
            LOG.logError("只有QUICK SDK 或 ALY 才会执行 CheckLoginSelectLG");
            return false;
        }
        // True is returned only when QuickSDKLoginConnect started a connection.
        return false;
    }

    #endregion
    #region ==== sdk login ===
    /// <summary>
    /// 通过独角兽登陆
    /// </summary>
    static public string mQuickSDKUID = string.Empty;
    static public string mQuickToken = string.Empty;
    #endregion
}
