/*
 * Handles the server's replies to the client's troop requests. Each class is a tNetEvent whose
 * _OnResp reads RESULT from the reply. On ERROR_NONE it updates
 * CharacterGameData.Self.mRoleTroopData and the troop windows; otherwise it shows the error code
 * as a top message. Inside _OnResp, get reads a field of the request this object sent, while
 * respEvent.get reads the reply. Several handlers start a fresh CS_TeamInfo request, and the reply
 * to that request is where cached troop data and open windows are refreshed. CS_AcceptInvite can
 * set MainWindow.msbReturnToLeaderSceneImmediately, and the next successful CS_TeamInfo reply
 * consumes it once.
 */
using Logic;

class CS_CreateTeam : tNetEvent
{
    public CS_CreateTeam() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // The team settings come from this request's own fields and are copied onto the reply,
            // with the player's own DBID as LEADER_ID, so the reply carries them beside the
            // server-assigned TEAM_ID.
            int type = (int)get("TEAM_TYPE");
            int levelMin = (int)get("LEVEL_MIN");
            int levelMax = (int)get("LEVEL_MAX");
            int autoApply = (int)get("AUTO_APPLY");
            respEvent.set("TEAM_TYPE", type);
            respEvent.set("LEVEL_MIN", levelMin);
            respEvent.set("LEVEL_MAX", levelMax);
            respEvent.set("LEADER_ID", CharacterGameData.Self.mRoleBaseData.mDBID);
            respEvent.set("AUTO_APPLY", autoApply);

            // 更新队伍ID
            CharacterGameData.Self.mRoleTroopData.mTeamID = (int)respEvent.get("TEAM_ID");

            // On success the create dialog and the main window close and MyTroopWindow opens. Then
            // the sound whose id is read from the CreateTroop row of the global config plays.
            UI.CloseWindow("CreateTroopWindow", true);
            UI.CloseWindow("MainWinodw", true);
            UI.OpenWindow("MyTroopWindow");
            int SoundID = (int)DataCenter.mGlobalConfig.GetData("CreateTroop", "VALUE");
            Sound.PlayAudioInMainCamera(SoundID, "_CreateTroop");
            return;
        }

        // Reached only on failure, because the success branch returns.
        UI.ShowTopMessage(result);
    }
}

class CS_TeamList : tNetEvent
{
    /// <summary>
    /// One-shot callback that runs after the list reply is stored. It is cleared after running and
    /// in InitData, so each assignment fires at most once.
    /// </summary>
    public System.Action mRespAction;

    public CS_TeamList() { }

    public override void InitData()
    {
        mRespAction = null;
        base.InitData();
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        // The list is stored before mRespAction runs, so the callback sees the new data.
        CharacterGameData.Self.mRoleTroopData.SetTroopListData(respEvent);

        if (mRespAction != null)
        {
            mRespAction();
            mRespAction = null;
        }
        return;
    }
}

class CS_TeamInfo : tNetEvent
{
    public CS_TeamInfo() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            CharacterGameData.Self.mRoleTroopData.SetTroopData(respEvent);

            // 当时队长时刷新申请列表
            bool isRefreshApplyList;
            // When the request carried IS_REFRESH_APPLY_LIST as true, only the apply-list window
            // reloads (if open) and the method returns. In that case this reply does not refresh
            // MyTroopWindow or MainWindow.
            if (this.get("IS_REFRESH_APPLY_LIST", out isRefreshApplyList) && isRefreshApplyList)
            {
                TroopApplyListWindow win = UI.GetWindow("TroopApplyListWindow") as TroopApplyListWindow;
                if (win != null && win.IsOpen())
                {
                    win.RequestFirendData();
                }
                return;
            }

            tWindow myTroopWin = UI.GetWindow("MyTroopWindow");

            if (null != myTroopWin && myTroopWin.IsOpen())
            {
                myTroopWin.Refresh(null);
            }

            // MainWindow's member info is refreshed only while the window is open.
            MainWindow win2 = UI.GetWindow("MainWindow") as MainWindow;
            if (win2 != null)
            {
                if (win2.IsOpen())
                {
                    win2.SetMemeberInfo();
                }

                // This flag is set by CS_AcceptInvite after accepting an invite and is reset here,
                // so it acts once. With the flag set, the prompt runs even if MainWindow is
                // closed; without it, the prompt runs only when the window is open.
                if (MainWindow.msbReturnToLeaderSceneImmediately)
                {
                    MainWindow.msbReturnToLeaderSceneImmediately = false;
                    win2.NeedTroopPrompt(2);
                    win2.TroopPrompt();
                }
                else if (win2.IsOpen())
                {
                    win2.TroopPrompt();
                }
            }

            return;
        }

        UI.ShowTopMessage(result);
    }
}

class CS_ApplyTeam : tNetEvent
{
    /// <summary>
    /// When set, the application came from this fragment and success is recorded on it; when null,
    /// the result goes to CreateTroopWindow. InitData resets it.
    /// </summary>
    public MsgFragmentTeam MsgFragmentTeam;

    public CS_ApplyTeam() { }

    public override void InitData()
    {
        base.InitData();
        MsgFragmentTeam = null;
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            int applyTeamID = (int)respEvent.get("TEAM_ID");
            // A nonzero TEAM_ID in the reply is handled as an immediate join: the prompt is
            // queued, team data is re-fetched and the create dialog closes. Zero means the
            // application waits for the leader.
            if (applyTeamID != 0)
            {
                UI.RunActive("MainWindow", "NeedTroopPrompt", 2);

                tEvent evt = Net.StartEvent("CS_TeamInfo");
                evt.Start();

                tWindow win = UI.GetWindow("CreateTroopWindow");
                if (win != null && win.IsOpen())
                {
                    win.Close();
                }
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("申请成功,等待队长同意"));
                if (MsgFragmentTeam == null)
                {
                    // APPLY_TEAM_ID is read from the request, so the caller has to set it whenever
                    // MsgFragmentTeam is null.
                    int SelectTeamID = (int)get("APPLY_TEAM_ID");
                    UI.RunActive("CreateTroopWindow", "ApplyJionTroopResult", SelectTeamID);
                }
                else
                {
                    MsgFragmentTeam.bHaveApply = true;    
                }
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }

        // 关闭详细面板
        tWindow seeTroopInfoWin = UI.GetWindow("SeeTroopWindow");
        // This runs after both success and failure, so the detail panel closes after any reply.
        if (seeTroopInfoWin != null && seeTroopInfoWin.IsOpen())
        {
            seeTroopInfoWin.Close();
        }
    }
}

class CS_AcceptApply : tNetEvent
{
    public CS_AcceptApply() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // PLAYER_ID is read from the request. The entry leaves the local apply list whether
            // the request's IS_REFUSE was 0 or 1, since the same request carries both answers.
            int id = (int)get("PLAYER_ID");
            CharacterGameData.Self.mRoleTroopData.mTroopData.RemoveApplyListByID(id);
            TroopApplyListWindow win = UI.GetWindow("TroopApplyListWindow") as TroopApplyListWindow;
            if (win != null && win.IsOpen())
            {
                win.AcceptApplyResult();
            }

            // MyTroopWindow and MainWindow update their indicators only if open.
            MyTroopWindow win1 = UI.GetWindow("MyTroopWindow") as MyTroopWindow;
            if (win1 != null && win1.IsOpen())
            {
                win1.VisibleHaveOne();
            }
            MainWindow windowUI = UI.GetWindow("MainWindow") as MainWindow;
            if (windowUI != null && windowUI.IsOpen())
            {
                windowUI.TroopNewIcon();
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_LeaveTeam : tNetEvent
{
    public CS_LeaveTeam() { }
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            UI.ShowTopMessage(GameCommon.Translate("你退出了队伍"));
            // Local troop data is cleared through LevelTroop before the windows switch back to
            // MainWindow.
            CharacterGameData.Self.mRoleTroopData.LevelTroop();
            UI.CloseWindow("MyTroopWindow", true);
            UI.OpenWindow("MainWindow");
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_InviteMember : tNetEvent
{
    public CS_InviteMember() { }


    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // The invitee's id comes from the request, and the invite window marks that entry as
            // invited.
            int id = (int)get("PLAYER_ID");
            InviteFriendListWindow win = UI.GetWindow("InviteFriendListWindow") as InviteFriendListWindow;
            if (win != null && win.IsOpen())
            {
                win.InviteFriendResult(id);
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_AcceptInvite : tNetEvent
{
    public CS_AcceptInvite() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // IS_REFUSE comes from the request, and any value above zero counts as a refusal.
            // Accepting only raises the static flag; the joined team is loaded later through a
            // CS_TeamInfo request, whose reply reads the flag.
            bool isRefuse = (int)get("IS_REFUSE") > 0;
            if (!isRefuse)
            {
                MainWindow.msbReturnToLeaderSceneImmediately = true;
            }
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_KickTeamMember : tNetEvent
{
    public CS_KickTeamMember() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // After a kick the whole team is re-fetched rather than removing the member locally.
            tEvent evt = Net.StartEvent("CS_TeamInfo");
            evt.Start();
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_DismissTeam : tNetEvent
{
    public CS_DismissTeam() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        // Success needs no local change here; only failures show a message.
        if (result == ERROR_CODE.ERROR_NONE)
        {
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_AppointTeamLeader : tNetEvent
{
    public CS_AppointTeamLeader() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_ModifyTeam : tNetEvent
{
    public CS_ModifyTeam() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // A successful edit only closes the dialog; the team info is re-fetched when
            // SC_ModifyTeam runs.
            UI.CloseWindow("CreateTroopWindow", true);
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_StartTeamMatch : tNetEvent
{
    public CS_StartTeamMatch() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        // Matching state is not changed on success here; SC_AddTeamMember checks IsMatching and
        // calls StopMatch when a member joins during matching.
        if (result == ERROR_CODE.ERROR_NONE)
        {
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}

class CS_StopTeamMatch : tNetEvent
{
    public CS_StopTeamMatch() { }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
        }
        else
        {
            UI.ShowTopMessage(result);
        }
    }
}
