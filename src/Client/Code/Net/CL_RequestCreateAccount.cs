/*
 * Sends an account-creation request and handles the reply. _DoEvent adds GS and VER to the request
 * and dumps it. ACCOUNT and PASSWORD are read back from this event's own fields, not from the
 * reply. On eLogin_CreateAccount_Succeed, _OnResp stores the account and the password's MD5 in
 * LoginProcess, saves them to Account.info and opens LoginWindow. Any other code is turned into a
 * message.
 */
using System;
using Logic;

using Core;

public class CL_RequestCreateAccount:tNetEvent
{
    public override bool _DoEvent()
    {
        set("GS",true);
        set("VER", CommonParam.ClientVer);
        Dump();
        return true;
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        int nInfoType = (int)respEvent.get("INFOTYPE");
        if(nInfoType == (int)LOGIN_INFO.eLogin_CreateAccount_Succeed) // 注册成功
        {
            string sAccount = (string)get("ACCOUNT");
            string sPassWord = (string)get("PASSWORD");
            try
            {
                LoginProcess.mAccount = sAccount;
                // The password is kept only as its MD5 hash, both in LoginProcess and in the saved
                // file.
                LoginProcess.mPassMD5 = GameCommon.MakeMD5(sPassWord);
                // Column 0 of mSelectServerInfo serves as the server ID; any exception while
                // saving is logged, and LoginWindow still opens.
                LoginGameServerEvent.SaveAccountPassword(sAccount,GameCommon.MakeMD5(sPassWord),(int)LoginProcess.mSelectServerInfo[0]);
            }
            catch(System.Exception e)
            {
                Log("Login: Failed to save account info to local" + e.Message);
            }
            UI.OpenWindow("LoginWindow");
            // The success path returns before the Finish call at the end, so only failures reach
            // that call.
            return;
        }
        else
        {
            // The server's ERROR text is the fallback; known codes overwrite it with a translated
            // message.
            string sError = (string)respEvent.get("ERROR");
            switch((LOGIN_INFO)nInfoType)
            {
                case LOGIN_INFO.eLogin_Account_Repeat:
                    sError = GameCommon.Translate("帐号已经存在");
                    break;
                case LOGIN_INFO.eLogin_Account_Ban:
                    sError = GameCommon.Translate("帐号被封");
                    UInt32 nBanTime = (byte)respEvent.get("BAN_TIME");
                    UInt32 nRecoverTime = (byte)respEvent.get("RECOVER_TIME");
                    int nBanReason = (int)respEvent.get("BAN_REASON");
                    break;
                case LOGIN_INFO.eLogin_Need_PassWord:
                    sError = GameCommon.Translate("需要正确密码");
                    break;
                case LOGIN_INFO.eLogin_CreateDBData_Fail:
                    sError = GameCommon.Translate("创建帐号DB错误");
                    break;
                case LOGIN_INFO.eLogin_RequestDB_OverTime:
                    // There is no text for a DB timeout, so the server's ERROR string is kept.
                    break;
                case LOGIN_INFO.eLogin_SQL_function_Error:
                    sError = GameCommon.Translate("执行DB存储过程失败");
                    break;
                default:
                    break;
            }
            // An empty message falls back to the enum name, e.g. an empty ERROR with an unlisted
            // code shows the translated prefix plus that code's name.
            if(sError == string.Empty)
            {
                UI.ShowTopMessage(GameCommon.Translate("错误: ") + ((LOGIN_INFO)nInfoType).ToString());
            }
            else
            {
                UI.ShowTopMessage(sError);
            }
        }
        Finish();
    }

    public override bool _OnFinish()
    {
        return true;
    }
}
