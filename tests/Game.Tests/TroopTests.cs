/*
 * Plays troops with two players at once. The shared game acts through Host clicks, and a
 * SecondPlayer acts through script commands. Each check reads both the screens and the server's
 * ServerRole and ServerTroop objects. Some steps set server fields directly, such as power or a
 * troop's minimum level, or send protocol events through Net.StartEvent, so the server's own
 * refusals can be tested apart from the windows. WaitUntil polls server state frame by frame where
 * no screen change marks the moment.
 */
using System;
using Logic;
using Xunit;

// The troops, in the shared game and a second player: the main window's troop_button opens CreateTroopWindow, whose
// create page makes a troop (MyTroopWindow); an application by the other player (SeeTroopWindow) waits for the
// leader's approval (TroopApplyListWindow); the troop's chat channel; the leader's place handed on
// (ClickHeadPopupListWindow) and the troop left; an invitation (InviteFriendListWindow) and matching; a stage entered by
// the leader with its troop, settled for each; refused: a level out of the troop's range (its apply button disabled), a
// member who is not the leader sending one away, a stage while a member may not fight it
[Collection("Game")]
public class TroopTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Captured when the test object is built and put back in Dispose, whatever the test changed.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public TroopTests(GameFixture game)
    {
        mGame = game;
    }

    /// <summary>
    /// Also clicks the close buttons of troop windows a test may have left open in the shared game.
    /// </summary>
    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        Host.Click("my_troop_close_button");
        Host.Click("black_background");
    }

    static string NewName()
    {
        // "T" plus 6 hex digits of a Guid, unique on each call.
        return "T" + Guid.NewGuid().ToString("N").Substring(0, 6);
    }

    // runs frames until the condition holds (true) or the seconds are over (false)
    static bool WaitUntil(Func<bool> condition, float seconds)
    {
        // Checks the condition before each frame and steps one frame time per loop. The last call
        // comes after the final wait, so a condition that turns true on the last frame still
        // returns true.
        for (float t = 0f; t < seconds && !condition(); t += Host.FrameTime)
        {
            Host.Wait(Host.FrameTime);
        }
        return condition();
    }

    // the other player creates a troop that accepts at once, of every type and level
    static void CreateTroop(SecondPlayer other)
    {
        // Default settings make a troop for levels 1 to 100 that accepts applications at once, and
        // the final "show" must list the troop window.
        Assert.Contains("my_troop_window", other.Run("click troop_button", "wait 2", "click create_toggle_button", "wait 1",
            "click create_troop_button", "wait 2", "show"));
    }

    [Fact]
    public void TroopIsCreatedAppliedToChattedInHandedOnAndLeft()
    {
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown(NewName());
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            Host.Click("troop_button");
            Assert.NotNull(mGame.WaitFor("create_troop_window", 1f));
            Host.Click("create_toggle_button");
            // The create page starts with a top level of 100.
            Assert.NotNull(mGame.WaitFor("select_label label \"100\"", 1f));
            Host.Click("create_troop_button");
            Assert.NotNull(mGame.WaitFor("troop_text label \"[ffc32d]目标:[-] 自由组队    [ffc32d]等级:[-] 1-100级\"", 2f));
            // Turning automatic acceptance off makes the next application wait in the apply list
            // for the leader.
            Host.Click("my_troop_auto_accept_button");
            Assert.NotNull(mGame.WaitFor("\"队伍设置已修改\"", 2f));
            Assert.False(role.mTroop.mAutoApply);

            string screen = other.Run("click troop_button", "wait 2", "click see_troop_button", "wait 1", "show",
                "click see_apply_jion_troop_button", "wait 1");
            Assert.Contains("see_troop_window", screen);
            // The application is checked in the server's troop before the leader answers it.
            Assert.Contains(otherRole, role.mTroop.mApplyList);
            Host.Click("troop_apply_list_button");
            Assert.NotNull(mGame.WaitFor("name label \"" + otherName + "\"", 2f));
            Host.Click("troop_apply_argee_button");
            // Approval is checked when both roles point to the same troop object, not by any
            // message.
            Assert.True(WaitUntil(() => otherRole.mTroop == role.mTroop, 2f));
            Host.Click("troop_apply_list_window/black_background");

            other.Run("click switch_button", "wait 1", "click page_team/chat_page_button", "type chat_input together", "click chat_send_button", "wait 1");
            Host.Click("switch_button");
            Host.Click("page_team/chat_page_button");
            Assert.NotNull(mGame.WaitFor("chat_text_button label \"together\"", 2f));

            // The first member slot's head icon opens the menu that hands over the leader's place.
            Host.Click("slot(Clone)/info/player_head_icon_button");
            Assert.NotNull(mGame.WaitFor("troop_transfer_captain_button", 1f));
            Host.Click("troop_transfer_captain_button");
            Assert.NotNull(mGame.WaitFor("\"" + otherName + "被任命为队长\"", 2f));
            Assert.Same(otherRole, role.mTroop.mLeader);
            // The kick is sent straight as a network event. The server must refuse it, since this
            // role is no longer the leader.
            tEvent kick = Net.StartEvent("CS_KickTeamMember");
            kick.set("PLAYER_ID", otherRole.mDBID);
            kick.Start();
            Assert.NotNull(mGame.WaitFor("\"你没有这个权限\"", 2f));

            Host.Click("exit_troop_button");
            // Leaving asks for confirmation first.
            Assert.NotNull(mGame.WaitFor("message_ok_button", 1f));
            Host.Click("message_ok_button");
            Assert.NotNull(mGame.WaitFor("\"你退出了队伍\"", 2f));
            Assert.Null(role.mTroop);
            // The troop stays with only the other player, who is now its leader.
            Assert.Single(otherRole.mTroop.mMemberList);
        }
    }

    [Fact]
    public void MatchingFindsATroopAndAnInvitationIsAccepted()
    {
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown(NewName());
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            // The other player's troop accepts at once, so matching puts this role into it with no
            // approval.
            CreateTroop(other);
            Host.Click("troop_button");
            Assert.NotNull(mGame.WaitFor("match_troop_button", 1f));
            Host.Click("match_troop_button");
            Assert.NotNull(mGame.WaitFor("\"匹配成功\"", 2f));
            Assert.NotNull(role.mTroop);
            Assert.Same(otherRole.mTroop, role.mTroop);

            // This role leaves through the protocol event so that the invitation below finds it
            // outside any troop.
            tEvent leave = Net.StartEvent("CS_LeaveTeam");
            leave.Start();
            Assert.NotNull(mGame.WaitFor("\"你退出了队伍\"", 2f));
            string screen = other.Run("click troop_button", "wait 2", "click invite_others_button", "wait 1", "show", "click invite_friend_button", "wait 1");
            // This role's name must be in the list the other player invites from.
            Assert.Contains("name label \"" + role.mName + "\"", screen);
            Assert.NotNull(mGame.WaitFor("tween_meesage_ok_button", 2f));
            Host.Click("tween_meesage_ok_button");
            Assert.NotNull(mGame.WaitFor("\"加入队伍成功\"", 2f));
            Assert.Same(otherRole.mTroop, role.mTroop);
        }
    }

    [Fact]
    public void TroopEntersAStageTogetherWhenEachMemberMayAndIsSettledTogether()
    {
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown(NewName());
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            Host.Click("troop_button");
            Host.Click("create_toggle_button");
            Host.Click("create_troop_button");
            Assert.NotNull(mGame.WaitFor("my_troop_window", 2f));
            Host.Click("my_troop_close_button");
            // The other player matches into this role's troop, and the server side is polled until
            // both share it.
            other.Run("click troop_button", "wait 2", "click match_troop_button", "wait 2");
            Assert.True(WaitUntil(() => otherRole.mTroop == role.mTroop, 2f));

            // With the teammate's power at 0, entering must be refused with a message naming that
            // teammate. Setting 100 lets the same button enter.
            otherRole.mPower = 0;
            Host.Click("stage_button");
            Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
            Host.Click("point_10/stage_info/stage_head_background_button");
            Assert.NotNull(mGame.WaitFor("enter_stage_window", 1f));
            Host.Click("enter_stage_button");
            Assert.NotNull(mGame.WaitFor("\"队友" + otherName + "体力不足\"", 2f));
            otherRole.mPower = 100;
            Host.Click("enter_stage_button");
            Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
            // Both roles must be in the very same server scene object.
            Assert.Same(role.mScene, otherRole.mScene);
            // After ten seconds the other player's screen shows the battle and this role's head
            // label.
            string screen = other.Run("wait 10", "show");
            Assert.Contains("common_battle_window", screen);
            Assert.Contains("Lv.1 " + role.mName, screen);
            Assert.NotNull(mGame.WaitFor("Lv.1 " + otherName, 2f));

            Host.Wait(4f);
            // Attacks every 0.3 seconds, at most 100 times, until the victory window shows.
            for (int i = 0; i < 100 && !Host.Show().Contains("battle_win_window"); ++i)
            {
                Host.Click("attack_button");
                Host.Wait(0.3f);
            }
            Assert.Contains("battle_win_window", other.Run("wait 5", "show"));
            // The stage is settled for the member too: the other role's stage 10001 shows one
            // clear.
            Assert.Equal(1, (int)otherRole.mStageTable.GetRecord(10001)["CLEAR_COUNT"]);
        }
    }

    [Fact]
    public void LevelOutOfTheTroopsRangeIsRefused()
    {
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown(NewName());
            CreateTroop(other);
            ServerTroop troop = mGame.mServer.mRoleServer.FindRole(otherName).mTroop;
            // Raising the troop's minimum level on the server to 5 puts this level-1 role out of
            // range, and the window shows 5-100.
            troop.mMinLevel = 5;
            Host.Click("troop_button");
            Assert.NotNull(mGame.WaitFor("unenough_troop_level label \"5-100\"", 2f));
            Host.Click("see_troop_button");
            Assert.NotNull(mGame.WaitFor("see_apply_jion_troop_button", 1f));
            // The apply button stays visible but its collider is off, so it takes no clicks.
            Assert.False(Host.Find("see_apply_jion_troop_button").GetComponent<UnityEngine.Collider2D>().enabled);

            // The application is sent directly to check the server's own level check. It must not
            // create a membership or an apply-list entry.
            tEvent apply = Net.StartEvent("CS_ApplyTeam");
            apply.set("TEAM_ID", troop.mID);
            apply.Start();
            Assert.NotNull(mGame.WaitFor("\"等级不足\"", 2f));
            Assert.Null(role.mTroop);
            Assert.Empty(troop.mApplyList);
        }
    }
}
