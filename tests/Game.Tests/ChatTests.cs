using System;
using Xunit;

// The chat, in the shared game and a second player: a message on the world channel of the main window's chat window
// (ChatWindow) reaches the other player's chat window, its sensitive words hidden (SensitiveCharacter), and its sender's
// head leads to a whisper (ClickHeadPopupListWindow, FriendChatWindow's recent contacts); the world
// channel's free messages of a day, then its cost (WorldChatCost) confirmed (ChatMessageWithSpriteWindow) and paid;
// refused: an empty message, the cost unpaid
[Collection("Game")]
public class ChatTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public ChatTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        // The name is "C" and 6 hex digits of a new Guid, 7 characters.
        return "C" + Guid.NewGuid().ToString("N").Substring(0, 6);
    }

    static void Say(string text)
    {
        GameFixture.TypeText("chat_input", text);
        Host.Click("chat_send_button");
    }

    [Fact]
    public void WorldMessageReachesTheOtherPlayer()
    {
        string otherName = NewName();
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            // the other's vitality below its top a minute, as after a stage: its client counts it and asks the server
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            otherRole.mPower -= 6;
            otherRole.mPowerTime -= 60;
            mGame.mServer.mRoleServer.SendRoleChanged(otherRole);
            string name = NewName();
            mGame.EnterTown(name);
            Host.Click("switch_button");
            Assert.NotNull(mGame.WaitFor("chat_input", 1f));
            Say("hello 坏蛋");
            // The sender's own line is already masked: "hello 坏蛋" shows as "hello ***", three
            // stars for the two-character word.
            Assert.NotNull(mGame.WaitFor("chat_text_button label \"hello ***\"", 2f));

            string screen = other.Run("click switch_button", "wait 1", "show");
            Assert.Contains("name label \"" + name + "\"", screen);
            Assert.Contains("chat_text_button label \"hello ***\"", screen);

            // the message's head: a whisper to its sender, a stranger, among the recent contacts
            screen = other.Run("click chat_slot/player_head_icon_button", "wait 1", "click popup_whisper_button", "wait 1", "show");
            Assert.Contains("recent_left_notnull", screen);
            Assert.Contains("label_click label \"" + name + "\"", screen);
            screen = other.Run("type common_down_input hi", "click common_down_send", "wait 1", "show");
            Assert.Contains("self_text label \"hi\"", screen);
            Host.Click("friend_button");
            Assert.NotNull(mGame.WaitFor("friend_chat_window_toggle_recently_contact", 1f));
            Host.Click("friend_chat_window_toggle_recently_contact");
            Assert.NotNull(mGame.WaitFor("other_text label \"hi\"", 2f));
        }
    }

    [Fact]
    public void WorldChannelCostsAfterTheFreeMessages()
    {
        ServerRole role = mGame.EnterTown(NewName());
        Host.Click("switch_button");
        Assert.NotNull(mGame.WaitFor("chat_input", 1f));
        // An empty message is refused with its text and not counted: the three free ones after it
        // bring the count to exactly 3.
        Say(string.Empty);
        Assert.NotNull(mGame.WaitFor("\"无效的输入\"", 1f));
        for (int i = 1; i <= 3; i++)
        {
            Say("free " + i);
            Assert.NotNull(mGame.WaitFor("chat_text_button label \"free " + i + "\"", 2f));
        }
        Assert.Equal(3, role.mWorldChatCount);

        Say("paid");
        Assert.NotNull(mGame.WaitFor("cost_text label \"今日世界频道第4次发言,本次消耗\"", 1f));
        Host.Click("chat_message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("chat_text_button label \"paid\"", 2f));
        // The fourth message's cost is paid: 500 diamonds less 10 leaves 490.
        Assert.Equal(490, role.mDiamond);

        // The diamonds are emptied on the server and sent to the client, with half a second for
        // the client to take them.
        role.mDiamond = 0;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Wait(0.5f);
        Say("unpaid");
        // The fifth message's cost is asked, so the refused one can't have counted; the count
        // stays at 4.
        Assert.NotNull(mGame.WaitFor("cost_text label \"今日世界频道第5次发言,本次消耗\"", 1f));
        Host.Click("chat_message_with_sprite_ok_button");
        Host.Wait(1f);
        Assert.DoesNotContain("chat_text_button label \"unpaid\"", Host.Show());
        Assert.Equal(4, role.mWorldChatCount);
    }
}
