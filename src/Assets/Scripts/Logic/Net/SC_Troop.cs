/*
 * Handles troop messages pushed by the server. Each class is a CEvent whose _DoEvent reads the
 * pushed fields with get and usually shows a top message. It then either patches the cached troop
 * data in CharacterGameData.Self.mRoleTroopData or starts a CS_TeamInfo request whose reply
 * refreshes data and windows. Applications and invitations open a popup, and its callback answers
 * the server with CS_AcceptApply or CS_AcceptInvite. Those popups appear only in TownScene;
 * elsewhere the player just sees a message. _DoEvent returns true except in the member login and
 * logout handlers when the player has no troop.
 */
using Logic;
using UnityEngine;

public class SC_AppointTeamLeader : CEvent
{
    public SC_AppointTeamLeader() { }

    public override bool _DoEvent()
    {
        string name = (string)get("NAME");

        // NAME is compared with the player's own name to choose between the personal message and
        // the error-code message carrying the new leader's name.
        if (name == Character.Self.mName)
            UI.ShowTopMessage(GameCommon.Translate("你被任命为队长"));
        else
            UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_APPOINT_TEAM_LEADER, name);

        int leaderID = (int)get("ID");

        // 战斗胜利，等待队长开始选择界面
        if (leaderID == CharacterGameData.Self.mRoleBaseData.mDBID)
        {
            BattleWinWindow win = UI.GetWindow("BattleWinWindow") as BattleWinWindow;
            if (win != null && win.IsOpen())
            {
                win.EnableReturnButton(true);
            }

            WorldBossSettlementWindow win2 = UI.GetWindow("WorldBossSettlementWindow") as WorldBossSettlementWindow;
            if (win2 != null && win2.IsOpen())
            {
                win2.UnavailableReturnButton(true);
            }

            #region 剧情战斗结算
            BattleFailWindow win3 = UI.GetWindow("BattleFailWindow") as BattleFailWindow;
            if (win3 != null && win3.IsOpen())
            {
                win3.EnableReturnButton(true);
            }
            #endregion

            #region 外传战斗结算
            WaiZhuanSettlementNextWindow win4 = UI.GetWindow("WaiZhuanSettlementNextWindow") as WaiZhuanSettlementNextWindow;
            if (win4 != null && win4.IsOpen())
            {
                win4.EnableButton(true);
            }
            #endregion
        }

        // If the new leader's role object exists in the scene, its FollowEnd is called; a missing
        // object is skipped.
        RoleObject newLeader = ObjectManager.Self.FindObjectByDBID(leaderID) as RoleObject;
        if (newLeader != null)
        {
            newLeader.FollowEnd();
        }

        // 更新队伍数据
        tEvent evt = Net.StartEvent("CS_TeamInfo");
        evt.Start();
        return true;
    }
}

public class SC_KickTeamMember : CEvent
{
    public SC_KickTeamMember() { }

    public override bool _DoEvent()
    {
        string name = (string)get("NAME");
        int id = (int)get("ID");
        UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_KICK_MEMBER, name);

        // When the kicked ID is the player's own, no request is made; any other kick re-fetches
        // team data.
        if (CharacterGameData.Self.mRoleBaseData.mDBID == id)
        {
            // 如果时自己被踢走
        }
        else
        {
            // 更新队伍数据
            tEvent evt = Net.StartEvent("CS_TeamInfo");
            evt.Start();
        }

        return true;
    }
}

public class SC_DismissTeam : CEvent
{
    public SC_DismissTeam() { }

    public override bool _DoEvent()
    {
        // Returns true without acting on the push.
        return true;
    }
}

public class SC_AcceptInvite : CEvent
{
    public SC_AcceptInvite() { }

    public override bool _DoEvent()
    {
        string name = (string)get("NAME");
        UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_ACCEPT_INVITE_REFUSE, name);

        return true;
    }
}

public class SC_ApplyTeam : CEvent
{
    public SC_ApplyTeam() { }

    public override bool _DoEvent()
    {
        string name = (string)get("NAME");

        // Outside TownScene the application is only announced. No popup opens and the applicant is
        // not added to the apply list.
        if (!(GameScene.Self is TownScene))
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_APPLY_TEAM, name);
            return true;
        }

        int level = (int)get("LEVEL");
        int proFession = (int)get("OCCUPATION");
        int applyID = (int)get("ID");
        int FHead = (int)get("HEAD");

        CHAR_PROFESSION type2 = (CHAR_PROFESSION)proFession;
        string professionName = UICommon.GetProfessionNameByEnum(type2);
        // The level line is the colour prefix from GetStrColorByRGB followed by text such as
        // "Lv.30 " and the profession name.
        string levelShow = GameCommon.GetStrColorByRGB(245, 175, 15) + string.Format("Lv.{0} {1}", level, professionName);
        string message = GameCommon.GetStrColorByRGB(235, 215, 245) + GameCommon.Translate("申请加入队伍");

        {// 飘文字
            UI.OpenAutoTweenMessageWindow(type2, delegate(bool isOk)
            {
                // 如果是接受申请, 先检查是否可以添加队员.
                if (isOk && !CharacterGameData.Self.mRoleTroopData.mTroopData.CanAddMember())
                {
                    UI.ShowTopMessage(GameCommon.Translate("队伍已满员,加入队伍失败"));
                    return;
                }

                tEvent evt = Net.StartEvent("CS_AcceptApply");
                evt.set("PLAYER_ID", applyID);
                evt.set("PLAYER_NAME", name);
                // IS_REFUSE is 0 for accept and 1 for refuse. CS_AcceptApply's reply removes
                // PLAYER_ID from the apply list in both cases.
                evt.set("IS_REFUSE", isOk ? 0 : 1);
                evt.Start();
            }, eAutoTweenType.eApplyTeam, FHead, name, levelShow, message);
        }

        // The applicant enters the local apply list right away, before the popup is answered, and
        // the troop badges on MyTroopWindow and MainWindow are shown.
        TroopMemberData data = new TroopMemberData();
        data.mDBID = applyID;
        data.mName = name;
        data.mLevel = level;
        data.mbIsleader = false;
        data.mProfession = type2;
        CharacterGameData.Self.mRoleTroopData.mTroopData.AddApplyList(data);

        MyTroopWindow win0 = UI.GetWindow("MyTroopWindow") as MyTroopWindow;
        if (win0 != null && win0.IsOpen())
        {
            win0.VisibleHaveOne();
        }
        MainWindow win1 = UI.GetWindow("MainWindow") as MainWindow;
        if (win1 != null && win1.IsOpen())
        {
            win1.VisibleTrueNewIcon("troop_button");
        }

        return true;
    }
}

public class SC_InviteMember : CEvent
{
    public SC_InviteMember() { }

    public override bool _DoEvent()
    {
        string name = (string)get("NAME");

        if (!(GameScene.Self is TownScene))
        {
            // Outside TownScene the invitation is only announced, without a popup.
            UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_INVITE_MEMBER, name);
            return true;
        }

        int teamID = (int)get("TEAM_ID");
        int leaderID = (int)get("PLAYER_ID");
        int level = (int)get("LEVEL");
        int proFession = (int)get("OCCUPATION");
        int troopIndex = (int)get("TYPE");
        int FHead = (int)get("HEAD");

        CHAR_PROFESSION type2 = (CHAR_PROFESSION)proFession;
        string professionName = UICommon.GetProfessionNameByEnum(type2);
        string levelShow = GameCommon.GetStrColorByRGB(245, 175, 15) + string.Format("Lv.{0} {1}", level, professionName);

        string troopName = string.Empty;
        // The troop's display name comes from the team config row for TYPE: TYPE_DES_3 first, then
        // TYPE_DES_2 if that is empty. A non-empty name is wrapped between [-] resets with the
        // yellow colour prefix.
        DataTable.DataRecord config = DataCenter.mTeamConfig.GetRecord(troopIndex);
        troopName = (string)config["TYPE_DES_3"];
        if (string.IsNullOrEmpty(troopName))
        {
            troopName = (string)config["TYPE_DES_2"];
        }
        if (!string.IsNullOrEmpty(troopName))
        {
            string colorStr = GameCommon.GetStrColorByRGB(255, 255, 50);
            troopName = string.Format("[-]{0}[{1}][-]", colorStr, troopName);
        }

        // The body colour is appended after the troop name so the text after it returns to that
        // colour. The format string then receives the colour prefix as {0} and the tagged troop
        // name as {1}.
        string message = GameCommon.GetStrColorByRGB(235, 215, 245);
        troopName += message;
        message = string.Format(GameCommon.Translate("{0}邀请您加入{1}队伍"), message, troopName);
        {// 飘文字
            UI.OpenAutoTweenMessageWindow(type2, delegate(bool isOk)
            {
                // The popup's answer is inverted, so isOk false sends a refusal.
                RefuseJionTroop(!isOk, teamID, leaderID, name);
            }, eAutoTweenType.eInviteTeam, FHead, name, levelShow, message);
        }
        return true;
    }

    void RefuseJionTroop(bool isRefuse, int teamID, int leaderID, string name)
    {
        tEvent evt = Net.StartEvent("CS_AcceptInvite");
        evt.set("IS_REFUSE", isRefuse ? 1 : 0);
        // TEAM_ID is added only when nonzero, and PLAYER_ID carries the inviter's ID from the
        // push.
        if (teamID != 0)
        {
            evt.set("TEAM_ID", teamID);
        }
        evt.set("PLAYER_ID", leaderID);
        evt.set("PLAYER_NAME", name);
        evt.Start();
    }
}

public class SC_AddTeamMember : CEvent
{
    public SC_AddTeamMember() { }

    public override bool _DoEvent()
    {
        int SoundID = (int)DataCenter.mGlobalConfig.GetData("JoinTroop", "VALUE");
        Sound.PlayAudioInMainCamera(SoundID, "_JoinTroop");

        // Team data is requested first, and the matching state then decides which message shows.
        tEvent evt = Net.StartEvent("CS_TeamInfo");
        evt.Start();

        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();
        // While matching, a joining member ends the match: the prompt is queued, the create dialog
        // closes and matching stops through StopMatch(true).
        if(bIsMatching)
        {
            UI.RunActive("MainWindow", "NeedTroopPrompt", 2);
            UI.ShowTopMessage(GameCommon.Translate("匹配成功"));

            tWindow win = UI.GetWindow("CreateTroopWindow");
            if (win.IsOpen())
            {
                win.Close();
            }
            CharacterGameData.Self.mRoleTroopData.StopMatch(true);
        }
        else
        {
            int id = (int)get("ID");
            string name = (string)get("NAME");

            // Outside matching, the ID tells whether the player joined (own message) or someone
            // else did (message with NAME).
            if (CharacterGameData.Self.mRoleBaseData.mDBID == id)
            {
                UI.ShowTopMessage(GameCommon.Translate("加入队伍成功"));
            }
            else
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_ADD_MEMBER, name);
            }
        }

        return true;
    }
}

public class SC_LeaveTeam : CEvent
{
    public SC_LeaveTeam() { }
    public override bool _DoEvent()
    {
        int id = (int)get("ID");
        string name = (string)get("NAME");
        // Only other members' departures show a message and re-fetch data; the player's own leave
        // is handled by CS_LeaveTeam's reply. The leave sound plays in both cases.
        if (id != CharacterGameData.Self.mRoleBaseData.mDBID)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_LEVEL_TEAM, name);

            // 更新队伍数据
            tEvent evt = Net.StartEvent("CS_TeamInfo");
            evt.Start();
        }
        int SoundID = (int)DataCenter.mGlobalConfig.GetData("LeaveTroop", "VALUE");
        Sound.PlayAudioInMainCamera(SoundID, "_LeaveTroop");
        return true;
    }
}

public class SC_AcceptApply : CEvent
{
    public SC_AcceptApply() { }
    public override bool _DoEvent()
    {
        string name = (string)get("NAME");
        // Same steps as a direct join in CS_ApplyTeam: queue the prompt, re-fetch team info, close
        // CreateTroopWindow.
        UI.RunActive("MainWindow", "NeedTroopPrompt", 2);

        // 更新队伍数据
        tEvent evt = Net.StartEvent("CS_TeamInfo");
        evt.Start();

        UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_AGREE_APPLY, name);

        // 如果加入队伍成功，关闭队伍界面
        tWindow win = UI.GetWindow("CreateTroopWindow");
        if (null != win && win.IsOpen())
        {
            win.Close();
        }
        return true;
    }
}

public class SC_ModifyTeam : CEvent
{
    public SC_ModifyTeam() { }

    public override bool _DoEvent()
    {
        UI.ShowTopMessage(ERROR_CODE.ERROR_TEAM_MODIFY_TEAM);
        tEvent evt = Net.StartEvent("CS_TeamInfo");
        evt.Start();
        return true;
    }
}

public class SC_TeamMemberLogin : CEvent
{
    public SC_TeamMemberLogin() { }
    public override bool _DoEvent()
    {
        // With no troop the push is ignored and false is returned.
        if (!CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            return false;
        }

        int id = (int)get("ID");
        string name = string.Empty;

        // 更新队伍数据
        TroopMemberData member = CharacterGameData.Self.mRoleTroopData.mTroopData.GetMemberData(id);
        if (member != null)
        {
            name = member.mName;
            member.mbOnLine = true;
        }

        UI.ShowTopMessage(string.Format(GameCommon.Translate("队员'{0}'上线"), name));

        tWindow win = UI.GetWindow("MyTroopWindow");
        if (null != win && win.IsOpen())
        {
            win.Refresh(null);
        }

        MainWindow win1 = UI.GetWindow("MainWindow") as MainWindow;
        if (win1 != null && win1.IsOpen())
        {
            win1.SetMemeberInfo();
            win1.TroopPrompt();
        }

        return true;
    }
}

public class SC_TeamMemberLogout : CEvent
{
    public SC_TeamMemberLogout() { }
    public override bool _DoEvent()
    {
        if (!CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            return false;
        }

        int id = (int)get("ID");
        string name = string.Empty;

        // 更新队伍数据
        TroopMemberData member = CharacterGameData.Self.mRoleTroopData.mTroopData.GetMemberData(id);
        if (member != null)
        {
            name = member.mName;
            member.mbOnLine = false;
        }

        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            // The leader is told apart by comparing ID with the cached mLeaderID.
            if (CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderID == id)
            {
                UI.ShowTopMessage(string.Format(GameCommon.Translate("队长'{0}'下线"), name));
            }
            else
            {
                UI.ShowTopMessage(string.Format(GameCommon.Translate("队员'{0}'下线"), name));
            }
        }

        tWindow win = UI.GetWindow("MyTroopWindow");
        if (null != win && win.IsOpen())
        {
            win.Refresh(null);
        }

        MainWindow win1 = UI.GetWindow("MainWindow") as MainWindow;
        if (win1 != null && win1.IsOpen())
        {
            win1.SetMemeberInfo();
            win1.TroopPrompt();
        }

        // Outside TownScene, if the camera was tracking the member who logged out, it moves to
        // another player's view through AttachToRandomPlayerView.
        if (!(GameScene.Self is TownScene))
        {
            CameraTrack cameraTrack = Camera.main.GetComponent<CameraTrack>();
            if (cameraTrack != null &&
                cameraTrack.mTraceActObj.mDBID == id)
            {
                cameraTrack.AttachToRandomPlayerView(3);
            }
        }

        return true;
    }
}
