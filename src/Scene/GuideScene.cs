/*
 * Handles leaving the guide stage. The exit notification and ReturnToMainGame each pick a
 * role-data request, from GUIDE_AGAIN or from the server's RESULT. They fill it with INDEX and the
 * stored account credentials, reset game data, show the loading window and send it, or restart the
 * game when the credentials cannot be read. The scene also enables all battle skills at UI init
 * and flags the fail window when the guide is to be repeated.
 */
using Logic;
using GameDefine;

class SC_GuideExitNotify : CEvent
{
    public override bool DoEvent()
    {
        bool bRet = base.DoEvent();

        // A positive GUIDE_AGAIN picks the normal role-data request; zero or less picks the
        // first-guide request.
        int reset = (int)get("GUIDE_AGAIN");
        CS_RequestRoleData evt;
        if (reset > 0)
        {
            evt = Net.StartEvent("CS_RequestRoleData") as CS_RequestRoleData;
        }
        else
        {
            evt = Net.StartEvent("CS_RequestFirstGuideRoleData") as CS_RequestRoleData;
        }
        int order = (int)get("INDEX");
        // An INDEX of zero or less falls back to CreatRoleWindow.mOrder.
        if(order <=0)
        {
            order = CreatRoleWindow.mOrder;
        }
        string name, md5; int order2;
        // The reset and send happen only when stored credentials are read; otherwise the game
        // restarts.
        if (LoginGameServerEvent.ReadAccountPassword(out name, out md5, out order2))
        {
            evt.set("INDEX", order);
            evt.set("ACCOUNT", name);
            evt.set("PSWORDMD5", md5);
            GlobalModule.ResetGameData();
            UI.OpenWindow("LoadingWindow");
            evt.Start();
        }
        else
        {
            GlobalModule.RestartGame();
        }

        return bRet;
    }
}

class GuideScene : StageScene
{
    public GuideScene()
        : base()
    {
    }

    public override void InitUI()
    {
        CommonBattleWindow.mbOpenAllSkill = true;
        base.InitUI();
        BattleGuide.NeedGuideNotify = true;
    }

    public void ReturnToMainGame()
    {
        NetRequest evt = Net.StartEvent("CS_NotifyGuideFinish") as NetRequest;
        // RESULT 1 requests normal role data, any larger value requests first-guide data (RESULT 2
        // sends CS_RequestFirstGuideRoleData), and zero or less restarts the game.
        evt.Start(delegate (Logic.tEvent resp)
        {
            int result = (int)resp["RESULT"];
            if (result > 0)
            {
                CS_RequestRoleData evt2;
                if (result == 1)
                {
                    evt2 = Net.StartEvent("CS_RequestRoleData") as CS_RequestRoleData;
                }
                else
                {
                    evt2 = Net.StartEvent("CS_RequestFirstGuideRoleData") as CS_RequestRoleData;
                }
                int order = (int)resp["INDEX"];
                if (order <= 0)
                {
                    order = CreatRoleWindow.mOrder;
                }
                string name, md5; int order2;
                if (LoginGameServerEvent.ReadAccountPassword(out name, out md5, out order2))
                {
                    evt2.set("INDEX", order);
                    evt2.set("ACCOUNT", name);
                    evt2.set("PSWORDMD5", md5);
                    GlobalModule.ResetGameData();
                    UI.OpenWindow("LoadingWindow");
                    evt2.Start();
                    // Returning here skips the restart below, which runs on a non-positive RESULT
                    // or unreadable credentials.
                    return;
                }
            }
            GlobalModule.RestartGame();
        },
        null,
        null);
    }

    void _OnWaitTimeOut()
    {
        ReturnToMainGame();
    }

    public override void WaitOpenSettlementWindow(object obj)
    {
        Logic.tEvent evt = obj as Logic.tEvent;
        int reset = (int)evt["GUIDE_AGAIN"];
        // The flag is set before base.WaitOpenSettlementWindow runs; if the fail window cannot be
        // found, no flag is set.
        if (reset > 0)
        {
            BattleFailWindow window = UI.GetWindow("BattleFailWindow") as BattleFailWindow;
            if(window != null)
            {
                window.mGuideAgain = true;
            }
        }
        base.WaitOpenSettlementWindow(obj);
    }
}
