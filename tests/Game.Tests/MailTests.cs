using System;
using Xunit;

// The mail, in the shared game: the server sends a role in the town a mail with items (an award), the client is told
// (SC_NotifyMailNum) and the main window's mail tip shows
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
    }

    // a new account with a new role in the town: the server's role
    ServerRole ToTown()
    {
        string name = "L" + Guid.NewGuid().ToString("N").Substring(0, 7);
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    [Fact]
    public void AwardMailIsNotified()
    {
        ServerRole role = ToTown();
        Assert.False(CharacterGameData.Self.mMailData.HaveUnReadMail);
        mGame.mServer.mMailServer.SendMail(role, 13001, (int)RESOURCE_TYPE.RESOURCE_ITEM, MiscServer.CHANGE_NAME_CARD_INDEX, 2);

        Assert.NotNull(mGame.WaitFor("\"你有新邮件未读取\"", 2f));
        Assert.True(CharacterGameData.Self.mMailData.HaveUnReadMail);
        Assert.Equal("系统奖励", role.mMailList[0].mTitle);
    }
}
