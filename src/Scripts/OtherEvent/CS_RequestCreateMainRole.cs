/*
 * Handles the server's reply to a role-creation request. On success it reports the new role to
 * listeners and SDKs, closes the creation window and starts the enter-game request. On a name
 * clash or an illegal name it shows a message and closes the loading window. Finish runs for every
 * result.
 */
using Logic;
using LuaInterface;

public class CS_RequestCreateMainRole : tNetEvent
{
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        // The reply's INFOTYPE picks the branch; any other result goes straight to Finish.
        INFO_TYPE i_type = (INFO_TYPE)(int)respEvent.get("INFOTYPE");
        if (i_type == INFO_TYPE.INFO_SUCCESSED)
        {
            long createTime = respEvent["REGISTER_TIME"];
            if (LoginProcess.mSelectServerInfo != null)
            {
                QuickListener.onCreatRole((int)LoginProcess.mSelectServerInfo["ID"], (string)LoginProcess.mSelectServerInfo["SERVER_NAME"], (int)respEvent["DBID"], (string)get("NAME"), (CHAR_GENDER)(int)get("GENDER"), (CHAR_PROFESSION)(int)get("OCCUPATION"), createTime);
            }

            if (CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID || CommonParam.UseSDKType == SDK_TYPE.TW_IOS)
            {
                callPellarel.Self.createrole((string)get("NAME"), respEvent["DBID"].ToString());
            }

            UI.CloseWindow("CreatRoleWindow", true);

            // Account and password hash come from this request's own fields, so the enter-game
            // event reuses the credentials sent with the creation request.
            CS_QuestEnterGame e1 = Net.StartEvent("CS_QuestEnterGame") as CS_QuestEnterGame;
            string ACCOUNT1 = get("ACCOUNT");
            e1.mPasswordMD5 = get("PSWORDMD5");
            e1.set("ACCOUNT", ACCOUNT1);
            e1.set("PSWORDMD5", e1.mPasswordMD5);
            e1.Start();

            var serverId = (int)LoginProcess.mSelectServerInfo["ID"];
            ReYunGame.Instance.Game_Register(ACCOUNT1,ReYunGame.Gender.reyun_m,"0",serverId.ToString(),"1", (string)get("NAME"));
        }
        else if (i_type == INFO_TYPE.INFO_NAME_EXIST)
        {
            UI.ShowTopMessage(GameCommon.Translate("名字已存在,请重新命名"));
            UI.CloseWindow("LoadingWindow", true);
        }
        else if (i_type == INFO_TYPE.INFO_NAME_ILLEGAL)
        {
            UI.ShowTopMessage(GameCommon.Translate("名字非法，请重新命名"));
            UI.CloseWindow("LoadingWindow", true);
        }

        Finish();
    }
};
