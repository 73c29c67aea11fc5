using System;
using Xunit;

// The mail, in the shared game: the server sends a role in the town a mail with items (an award), the client is told
// (SC_NotifyMailNum); the main window's mail tip opens the mailbox (FriendChatWindow), whose mail gives its items to
// the bag (MailAccessoryListWindow shows them) and is deleted then, not before
[Collection("Game")]
public class MailTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public MailTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // The mailbox a test left open is closed.
        Host.Click("close_friend_chat_window_btn");
    }

    [Fact]
    public void AwardMailGivesItsItemsToTheBag()
    {
        ServerRole role = mGame.EnterTown("L" + Guid.NewGuid().ToString("N").Substring(0, 7));
        Assert.False(CharacterGameData.Self.mMailData.HaveUnReadMail);
        // Taken before the mail, since a new role already carries a rename card; the checks below
        // add 2 to it.
        int cards = mGame.mServer.mRoleServer.GetItemCount(role, MiscServer.CHANGE_NAME_CARD_INDEX);
        mGame.mServer.mMailServer.SendMail(role, MailServer.AWARD_MAIL, (int)RESOURCE_TYPE.RESOURCE_ITEM, MiscServer.CHANGE_NAME_CARD_INDEX, 2);
        Assert.NotNull(mGame.WaitFor("\"你有新邮件未读取\"", 2f));
        Assert.True(CharacterGameData.Self.mMailData.HaveUnReadMail);

        Host.Click("mail_tip_btn");
        string screen = mGame.WaitFor("mail_right_title_label label \"系统奖励\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("mail_right_info_area label \"恭喜你获得奖励, 请收取附件\\n\"", screen);
        // Delete is refused while the mail still holds its items.
        Host.Click("mail_right_delete_btn");
        Assert.NotNull(mGame.WaitFor("\"邮件内包含附件，请领取后删除\"", 1f));

        Host.Click("mail_right_recieve_btn");
        screen = mGame.WaitFor("mail_accessory_list_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("count label \"X2\"", screen);
        Assert.NotNull(mGame.WaitFor("\"收取附件成功\"", 1f));
        // The server and the client's bag both count the 2 new cards.
        Assert.Equal(cards + 2, mGame.mServer.mRoleServer.GetItemCount(role, MiscServer.CHANGE_NAME_CARD_INDEX));
        Assert.Equal(cards + 2, CharacterGameData.Self.mRoleItemData.GetItemCountByID(MiscServer.CHANGE_NAME_CARD_INDEX));

        // With its items taken, the mail can be deleted, which leaves the mailbox empty.
        Host.Click("mail_right_delete_btn");
        Assert.NotNull(mGame.WaitFor("mail_left_null", 2f));
        Assert.Empty(role.mMailList);
    }
}
