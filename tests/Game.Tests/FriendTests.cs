/*
 * Drives the shared game with Host clicks and typed text, then checks both the screen, through
 * GameFixture.WaitFor, and the ServerRole lists that the in-process server changes. A SecondPlayer
 * plays the other side of the friendship: its Run scripts return a screen that the test searches,
 * and disposing it takes that player offline. Every role gets a fresh name from NewName, so it
 * can't meet a role made earlier in the same game.
 */
using System;
using Xunit;

// The friends, in the shared game and a second player: the friend window (FriendChatWindow) of the main window's
// friend_button, a friend found by name (AddFriendWindow) and applied to, the other player's application list
// (FriendApplyListWindow) that accepts it, a private chat, flowers sent (a mail to the friend), a friend who leaves the
// game, and the friend deleted (ClickHeadPopupListWindow); refused: an unknown name, oneself, a friend already
[Collection("Game")]
public class FriendTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Read when the test class is built, before any RestartToLoginWindow sets the SDK type to
    /// NONE, so Dispose can write the earlier value back.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public FriendTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Closes both friend windows in case a failed assertion stopped the test while they were
        // open.
        Host.Click("add_friend_window_close_win_btn");
        Host.Click("close_friend_chat_window_btn");
    }

    static string NewName()
    {
        // Gives seven characters, "F" and six hex digits of a new GUID, e.g. "F3a9c01". EnterTown
        // uses the same string as both the account name and the role name.
        return "F" + Guid.NewGuid().ToString("N").Substring(0, 6);
    }

    // the friend window, its add friend window, a search for the name: the screen
    string SearchFriend(string name)
    {
        Host.Click("friend_button");
        Assert.NotNull(mGame.WaitFor("friend_chat_window", 1f));
        Host.Click("common_down_add_friend");
        Assert.NotNull(mGame.WaitFor("add_friend_window", 1f));
        GameFixture.TypeText("add_friend_window_search_input", name);
        Host.Click("add_friend_window_search_btn");
        // Returns null instead of failing, so the caller decides. The quotes around the name keep
        // a name that is a prefix of a longer one from matching.
        return mGame.WaitFor("add_friend_window_item_name_label label \"" + name + "\"", 2f);
    }

    [Fact]
    public void FriendIsAppliedToAcceptedChattedWithSentFlowersAndDeleted()
    {
        string name = NewName();
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            // The other player enters first, so its role already exists on the shared server when
            // FindRole looks it up.
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = mGame.EnterTown(name);
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            Assert.NotNull(SearchFriend(otherName));
            Host.Click("add_friend_window_item_add_button");
            Assert.NotNull(mGame.WaitFor("\"你已申请添加" + otherName + "为好友\"", 2f));

            // The only "show" comes before the agree click, so the returned screen is the one that
            // still lists this role's application.
            string screen = other.Run("click friend_button", "wait 1", "click common_down_apply_list", "wait 2", "show",
                "click friend_apply_list_window_item_agree_button", "wait 2", "click friend_apply_list_window_buttons_close_window", "wait 1",
                "click close_friend_chat_window_btn", "wait 1");
            Assert.Contains("friend_apply_list_window_item_name_label label \"" + name + "\"", screen);
            // After acceptance, the server's friend list of the applicant holds the other role.
            Assert.Contains(otherRole, role.mFriendList);

            // a friend already: the application is refused
            GameFixture.TypeText("add_friend_window_search_input", otherName);
            Host.Click("add_friend_window_search_btn");
            Assert.NotNull(mGame.WaitFor("add_friend_window_item_add_button", 2f));
            Host.Click("add_friend_window_item_add_button");
            Assert.NotNull(mGame.WaitFor("\"申请添加好友失败\"", 2f));
            // The first application was used up by the agree click, so an empty list proves the
            // second one was never stored.
            Assert.Empty(otherRole.mFriendApplyList);
            Host.Click("add_friend_window_close_win_btn");
            Host.Click("friend_chat_window_toggle_friend");
            // The friend's slot shows the online label while the second player is still in its
            // game.
            Assert.NotNull(mGame.WaitFor("online_offline_click label \"在线\"", 2f));
            Host.Click("friend_left_slot_bg");
            GameFixture.TypeText("common_down_input", "hello friend");
            Host.Click("common_down_send");
            Assert.NotNull(mGame.WaitFor("self_text label \"hello friend\"", 2f));
            // the private chat reached the other's closed window: its recent contacts
            screen = other.Run("wait 1", "click friend_button", "wait 1", "click friend_chat_window_toggle_recently_contact", "wait 1", "show");
            Assert.Contains("other_text label \"hello friend\"", screen);
            Assert.Contains("recent_left_notnull", screen);

            Host.Click("friend_left_slot_icon_btn");
            Assert.NotNull(mGame.WaitFor("popup_send_flower_button", 1f));
            Host.Click("popup_send_flower_button");
            Assert.NotNull(mGame.WaitFor("你成功送花给[ff0012]" + otherName, 2f));
            // Index 0 relies on the new role having no mail before this flower.
            Assert.Equal("好友赠送", otherRole.mMailList[0].mTitle);
            Assert.Equal(name + "送给你一朵花", otherRole.mMailList[0].mInfo);
            // the flower in the friend's mail: ResourceConfig's RESOURCE_FLOWER row
            Assert.Contains("icon sprite \"xianhua\"", other.Run("click mail_tip_btn", "wait 2", "show"));

            // Ends the second player's game early, inside the using block; the slot must switch to
            // the offline label within three seconds.
            other.Dispose();
            Assert.NotNull(mGame.WaitFor("online_offline_click label \"离线\"", 3f));
            Host.Click("friend_left_slot_icon_btn");
            Assert.NotNull(mGame.WaitFor("popup_delete_friend_button", 1f));
            Host.Click("popup_delete_friend_button");
            Assert.NotNull(mGame.WaitFor("friend_left_null", 2f));
            Assert.Empty(role.mFriendList);
            // Deleting the friend clears the friend lists on both sides, even though the other
            // role is offline.
            Assert.Empty(otherRole.mFriendList);
        }
    }

    [Fact]
    public void UnknownNameAndOneselfAreRefused()
    {
        string name = NewName();
        ServerRole role = mGame.EnterTown(name);
        Host.Click("friend_button");
        Assert.NotNull(mGame.WaitFor("friend_chat_window", 1f));
        Host.Click("common_down_add_friend");
        Assert.NotNull(mGame.WaitFor("add_friend_window", 1f));
        // "Nobody" can't come from NewName, which always starts with "F" and has exactly seven
        // characters.
        GameFixture.TypeText("add_friend_window_search_input", "Nobody");
        Host.Click("add_friend_window_search_btn");
        Assert.NotNull(mGame.WaitFor("\"不存在该角色\"", 1f));

        GameFixture.TypeText("add_friend_window_search_input", name);
        Host.Click("add_friend_window_search_btn");
        // Searching one's own name still finds the row. Only the add at the next step is refused,
        // and nothing reaches this role's apply list.
        Assert.NotNull(mGame.WaitFor("add_friend_window_item_name_label label \"" + name + "\"", 2f));
        Host.Click("add_friend_window_item_add_button");
        Assert.NotNull(mGame.WaitFor("\"申请添加好友失败\"", 2f));
        Assert.Empty(role.mFriendApplyList);
    }
}
