using System;
using Xunit;

// Another player, in the shared game and a second player: the head of the other player's chat line, or of the other
// player's role touched in the town (WatchPlayerInfoWindow, through the main window's back mask), opens
// ClickHeadPopupListWindow, whose check shows SeePlayerWindow with that player's role from the server
// (CS_OtherPlayerData); from there the player is applied to as a friend and invited to a troop
[Collection("Game")]
public class OtherPlayerTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public OtherPlayerTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // The other player's info window is closed by its background.
        Host.Click("see_player_window/black_background");
    }

    [Fact]
    public void ChatLineOpensThePlayersInfoToAddAsFriendAndInvite()
    {
        // The name is "O" and 6 hex digits, 7 characters in all.
        string otherName = "O" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // The second player is disposed when the using ends, even if an assert fails.
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            // The other player enters the town before this role does.
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown("O" + Guid.NewGuid().ToString("N").Substring(0, 6));
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            // The second player's script opens the chat, sends a line and waits.
            other.Run("click switch_button", "wait 1", "type chat_input look at me", "click chat_send_button", "wait 1");
            Host.Click("switch_button");
            Assert.NotNull(mGame.WaitFor("chat_text_button label \"look at me\"", 2f));
            // The head of the chat line is the sender's, that is, the other player's.
            Host.Click("chat_slot/player_head_icon_button");
            Assert.NotNull(mGame.WaitFor("popup_name label \"" + otherName + "\"", 1f));
            Host.Click("popup_check_info_button");
            string screen = mGame.WaitFor("see_player_window", 2f);
            Assert.NotNull(screen);
            Assert.NotNull(mGame.WaitFor("name label \"" + otherName + "\"", 2f));
            // The DBID is read once the name is there, from the whole screen.
            Assert.Contains("DBID label \"ID: " + otherRole.mDBID + "\"", Host.Show());

            Host.Click("see_add_friend_button");
            Host.Click("see_invite_troop_button");
            // Both requests reach the server: this role is in the other's friend applies and is
            // its inviter.
            Assert.NotNull(mGame.WaitFor("\"你已申请添加" + otherName + "为好友\"", 2f));
            Assert.Contains(role, otherRole.mFriendApplyList);
            Assert.Same(role, otherRole.mInviter);
        }
    }

    [Fact]
    public void RoleTouchedInTheTownOpensItsInfoAndItsHeadThePopup()
    {
        string otherName = "O" + Guid.NewGuid().ToString("N").Substring(0, 6);
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            mGame.EnterTown("O" + Guid.NewGuid().ToString("N").Substring(0, 6));
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            // The other role's name shows over it in the town as "Lv.1 name".
            Assert.NotNull(mGame.WaitFor("Lv.1 " + otherName, 2f));
            // Its name widget is named by the role's object id and DBID.
            Host.Click("name_" + otherRole.mObjectID + "_" + otherRole.mDBID);

            string screen = mGame.WaitFor("watch_player_info_window", 1f);
            Assert.Contains("name label \"" + otherName + "\"\n          level label \"Lv.1\"\n          occupation label \"法师\"", screen);
            Host.Click("watch_player_info_window/grid/item/player_head_icon_button");
            Assert.NotNull(mGame.WaitFor("popup_name label \"" + otherName + "\"", 1f));
            // The info window is closed by its background button.
            Host.Click("watch_player_background_button");
        }
    }
}
