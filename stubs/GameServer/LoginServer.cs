// Stands in for the game's login server: partition list, accounts in memory (register, login, SDK login), game entry
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using DataTable;
using Logic;

// an account of the login server; a connection that logged in holds it (GameClientNet.mAccount)
public class LoginAccount
{
    public string mName;
    public string mPasswordMD5;
    // the key a login hands out, with which the client enters the game server
    public ulong mCheckKey;
}

public class LoginServer
{
    // the partition that this server is: its id in the partition list, its game server being this one
    public const int SERVER_ID = 1;

    GameServer mServer;
    Dictionary<string, LoginAccount> mAccountMap = new Dictionary<string, LoginAccount>();
    Random mRandom = new Random();

    public LoginServer(GameServer server)
    {
        mServer = server;
        server.Register("CL_RequestServerInfo", RequestServerInfo);
        server.Register("CL_RequestCreateAccount", RequestCreateAccount);
        server.Register("CL_RequestLogin", RequestLogin);
        server.Register("CL_QuickSDKRequestLogin", SDKRequestLogin);
        server.Register("CL_ALYSDKRequestLogin", SDKRequestLogin);
        server.Register("CL_ALYSDKRequestLoginIOS", SDKRequestLogin);
        server.Register("CL_PellarelSDKRequestLogin", SDKRequestLogin);
        server.Register("CS_QuestEnterGame", QuestEnterGame);
    }

    public LoginAccount GetAccount(string name)
    {
        LoginAccount account = null;
        if (name != null)
        {
            mAccountMap.TryGetValue(name, out account);
        }
        return account;
    }

    // INFO: [int table size][int zip size] then the partition table, zlib-zipped: ID, SERVER_NAME, GS_COUNT (game
    // servers up), ONLINE (players in the game), STATE (SERVER_SHOW_STATE), LG_IP (login address -> name)
    void RequestServerInfo(GameClientNet client, tEvent request, tEvent resp)
    {
        NiceTable table = new NiceTable();
        table.SetField("ID", FIELD_TYPE.FIELD_INT, 0);
        table.SetField("SERVER_NAME", FIELD_TYPE.FIELD_STRING, 1);
        table.SetField("GS_COUNT", FIELD_TYPE.FIELD_INT, 2);
        table.SetField("ONLINE", FIELD_TYPE.FIELD_INT, 3);
        table.SetField("STATE", FIELD_TYPE.FIELD_INT, 4);
        table.SetField("LG_IP", FIELD_TYPE.FIELD_NICEDATA, 5);
        DataRecord record = table.CreateRecord(SERVER_ID);
        record.set("SERVER_NAME", "Local " + SERVER_ID.ToString());
        record.set("GS_COUNT", 1);
        record.set("ONLINE", mServer.GetOnlineCount());
        record.set("STATE", (int)SERVER_SHOW_STATE.SHOW_STATE_TUIJIAN);
        NiceData loginAddress = new NiceData();
        loginAddress.set(mServer.GetNetAddress().ToString(), mServer.GetAddressText());
        record.set("LG_IP", loginAddress);

        DataBuffer tableData = new DataBuffer(1024);
        table.serialize(ref tableData);
        MemoryStream zipStream = new MemoryStream();
        using (ZLibStream zip = new ZLibStream(zipStream, CompressionLevel.Optimal))
        {
            zip.Write(tableData.mData, 0, tableData.tell());
        }
        byte[] zipData = zipStream.ToArray();
        DataBuffer info = new DataBuffer(8 + zipData.Length);
        info.write(tableData.tell());
        info.write(zipData.Length);
        info.write(zipData, zipData.Length);
        resp.set("INFO", info);
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // INFOTYPE: eLogin_CreateAccount_Succeed, or eLogin_Account_Repeat for a name taken, eLogin_Account_NoSet (with
    // ERROR) for an empty name or password
    void RequestCreateAccount(GameClientNet client, tEvent request, tEvent resp)
    {
        string name = (string)request["ACCOUNT"];
        string password = (string)request["PASSWORD"];
        resp.set("ERROR", string.Empty);
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
        {
            resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_Account_NoSet);
            resp.set("ERROR", "Account or password is empty");
            return;
        }
        if (mAccountMap.ContainsKey(name))
        {
            resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_Account_Repeat);
            return;
        }
        LoginAccount account = new LoginAccount();
        account.mName = name;
        account.mPasswordMD5 = GameCommon.MakeMD5(password);
        mAccountMap.Add(name, account);
        LOG.log("Account created > " + name);
        resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_CreateAccount_Succeed);
    }

    // RESULT: eLogin_Account_NoExist, eLogin_PassWord_Error, or eLogin_Succeed with CHECK_KEY and GS_IP
    void RequestLogin(GameClientNet client, tEvent request, tEvent resp)
    {
        LoginAccount account = GetAccount((string)request["ACCOUNT"]);
        if (account == null)
        {
            resp.set("RESULT", (int)LOGIN_INFO.eLogin_Account_NoExist);
            return;
        }
        if (account.mPasswordMD5 != (string)request["PASS_MD5"])
        {
            resp.set("RESULT", (int)LOGIN_INFO.eLogin_PassWord_Error);
            return;
        }
        _LoginSucceed(account, resp);
    }

    // a channel SDK's user: UID is the account, signed in with a TOKEN the SDK gave (eSDKUID_CHECK_FAIL without one);
    // its first login creates the account (IS_NEW_CREATE)
    void SDKRequestLogin(GameClientNet client, tEvent request, tEvent resp)
    {
        string uid = (string)request["UID"];
        if (string.IsNullOrEmpty(uid) || string.IsNullOrEmpty((string)request["TOKEN"]))
        {
            resp.set("RESULT", (int)LOGIN_INFO.eSDKUID_CHECK_FAIL);
            return;
        }
        LoginAccount account = GetAccount(uid);
        resp.set("IS_NEW_CREATE", account == null);
        if (account == null)
        {
            account = new LoginAccount();
            account.mName = uid;
            account.mPasswordMD5 = string.Empty;
            mAccountMap.Add(uid, account);
            LOG.log("SDK account created > " + uid);
        }
        _LoginSucceed(account, resp);
    }

    void _LoginSucceed(LoginAccount account, tEvent resp)
    {
        account.mCheckKey = (ulong)mRandom.NextInt64(1, long.MaxValue);
        resp.set("RESULT", (int)LOGIN_INFO.eLogin_Succeed);
        resp.set("ACCOUNT", account.mName);
        resp.set("CHECK_KEY", account.mCheckKey);
        resp.set("GS_IP", mServer.GetNetAddress());
        LOG.log("Account login > " + account.mName);
    }

    // INFOTYPE: eLogin_Account_NoExist, eLogin_CheckEnterCodeFail (a CHECK_KEY not of the account's last login; a
    // connection that entered as the account already enters again without it, as after creating a role), or
    // eLogin_Succeed with SERVER_TIME and the layouts of the tables the game server sends (ATTR_TABLE_FIELD,
    // OBJECT_TABLE_FIELD, DROP_TABLE_FIELD); the connection is the account's from then on. The account's roles
    // (DBID_1 ...) are added by the role answers registered after this one.
    void QuestEnterGame(GameClientNet client, tEvent request, tEvent resp)
    {
        LoginAccount account = GetAccount((string)request["ACCOUNT"]);
        if (account == null)
        {
            resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_Account_NoExist);
            return;
        }
        if (client.mAccount != account && (account.mCheckKey == 0 || account.mCheckKey != (ulong)request["CHECK_KEY"]))
        {
            resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_CheckEnterCodeFail);
            resp.set("ERROR", "Login check key error");
            return;
        }
        client.mAccount = account;
        resp.set("INFOTYPE", (int)LOGIN_INFO.eLogin_Succeed);
        resp.set("SERVER_TIME", (ulong)new DateTimeOffset(mServer.Now()).ToUnixTimeSeconds());
        resp.set("ATTR_TABLE_FIELD", _AttrTableField());
        resp.set("OBJECT_TABLE_FIELD", _FieldData(OBJECT_TABLE_FIELD));
        resp.set("DROP_TABLE_FIELD", _FieldData(DROP_TABLE_FIELD));
        LOG.log("Account enter game > " + account.mName);
    }

    // the layouts of the scene's object table (SC_CreateActive) and drop table (SC_DropItems): names, then types
    public const string OBJECT_TABLE_FIELD = "ID\tTEAM_ID\tIS_LEADER\tTEAM_TYPE\tDBID\tNAME\tGENDER\tTYPE\tCONFIG\tMOVE_SPEED\tMAX_HP\tHP\tLEVEL\tX\tY\tDIR\tW\tZ\tDATA\tENEMY\tCAMP\tFOLLOW_ID\tCARRIER_ID\tAREA_ID\n"
        + "INT\tINT\tBOOL\tINT\tINT\tSTRING\tINT\tINT\tINT\tFLOAT\tINT\tINT\tINT\tFLOAT\tFLOAT\tFLOAT\tINT\tINT\tNICEDATA\tINT\tINT\tINT\tINT\tINT\n";
    public const string DROP_TABLE_FIELD = "ID\tRES_TYPE\tITEM_ID\tITEM_NUM\nINT\tINT\tINT\tINT\n";

    DataBuffer _FieldData(string fieldText)
    {
        NiceTable table = new NiceTable();
        table.LoadTableFromText(fieldText);
        DataBuffer data = new DataBuffer(1024);
        table.GetField().Serialize(ref data);
        return data;
    }

    // the attribute table: column i is CHAR_ATTR_INDEX i (BaseAttributeData), ATTR_JUMP a float
    DataBuffer _AttrTableField()
    {
        FieldIndex field = new FieldIndex();
        for (int col = 0; col < (int)CHAR_ATTR_INDEX.ATTR_MAX_NUMBER; ++col)
        {
            string name = Enum.IsDefined(typeof(CHAR_ATTR_INDEX), col) ? ((CHAR_ATTR_INDEX)col).ToString() : "ATTR_" + col.ToString();
            field.SetField(name, col == (int)CHAR_ATTR_INDEX.ATTR_JUMP ? FIELD_TYPE.FIELD_FLOAT : FIELD_TYPE.FIELD_INT, col);
        }
        DataBuffer data = new DataBuffer(1024);
        field.Serialize(ref data);
        return data;
    }
}
