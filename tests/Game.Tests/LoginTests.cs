using System;
using Xunit;

// The login, in the shared game with its in-process server: the game goes back to its login window as it does on a
// restart (GlobalModule.RestartGame, with the account login so that no SDK session logs in by itself), then the
// player logs in through the SDK or an account of the login server, picks a server, and enters the game server,
// which goes on to role creation.
[Collection("Game")]
public class LoginTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// The SDK type found at construction is put back in Dispose; the SDK test changes it.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public LoginTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    [Fact]
    public void SdkLoginEntersTheGameServerAndGoesOnToRoleCreation()
    {
        mGame.RestartToLoginWindow();
        // It is set only after the restart, which ran with the account login, so the SDK session
        // starts with the login button's click.
        CommonParam.UseSDKType = SDK_TYPE.TW_ANDROID;
        Host.Click("login_button");

        Assert.NotNull(mGame.WaitFor("creat_role_window", 10f));
        // The SDK login made an account of the login server under SDKAccount.Name.
        Assert.NotNull(mGame.mServer.mLoginServer.GetAccount(SDKAccount.Name));
    }

    [Fact]
    public void RegisteredAccountLogsInAndEntersTheGameServer()
    {
        mGame.RestartToLoginWindow();
        mGame.Register("login-test", "secret1");
        // The register window goes only once the login server took the account; the login then
        // uses it.
        Assert.NotNull(mGame.WaitForGone("register_account_window", 3f));
        Host.Click("login_button");

        Assert.NotNull(mGame.WaitFor("creat_role_window", 10f));
    }

    [Fact]
    public void RegisterRefusesAnEmptyName()
    {
        mGame.RestartToLoginWindow();
        // An empty name leaves the register window open with the message.
        mGame.Register(string.Empty, "secret1");

        string screen = mGame.WaitFor("\"账号或者密码不能为空\"", 1f);
        Assert.NotNull(screen);
        Assert.Contains("register_account_window", screen);
    }

    [Fact]
    public void RegisterRefusesATakenName()
    {
        mGame.RestartToLoginWindow();
        mGame.Register("login-taken", "secret1");
        Assert.NotNull(mGame.WaitForGone("register_account_window", 3f));
        // The same name with another password is refused, and the window stays open.
        mGame.Register("login-taken", "other22");

        string screen = mGame.WaitFor("\"帐号已经存在\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("register_account_window", screen);
    }

    [Fact]
    public void ServerListFromTheLoginServerSelectsTheServer()
    {
        mGame.RestartToLoginWindow();
        Host.Click("change_server");

        string screen = mGame.WaitFor("server_select_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("server_nmae label \"Local 1\"", screen);
        Assert.Contains("page_name label \"1~10区\"", screen);
        Host.Click("select_server_button");
        screen = mGame.WaitForGone("server_select_window", 3f);
        Assert.NotNull(screen);
        Assert.Contains("server_info label \"Local 1\"", screen);
    }

    // no server answers the connect: Net_ConnectGSFailEvent restarts the game, back at the login window
    [Fact]
    public void ConnectFailGoesBackToTheLoginWindow()
    {
        mGame.RestartToLoginWindow();
        Host.Click("login_window_close_button");
        Assert.NotNull(mGame.WaitFor("register_login_button", 1f));
        GameFixture.TypeText("input_account", "login-test");
        GameFixture.TypeText("input_password", "secret1");
        // The port is the upper 32 bits of GetNetAddress (7000 << 32 | x gives 7000); it is kept
        // to start the server again on it.
        int port = (int)(mGame.mServer.GetNetAddress() >> 32);
        // The server stops after the typing, so the click's connect finds no server.
        mGame.mServer.Stop();
        try
        {
            Host.Click("register_login_button");
            // There is room for the connect to fail and the restart to run.
            string screen = mGame.WaitForGone("change_account_window", 30f);
            Assert.NotNull(screen);
            Assert.Contains("login_button", screen);
        }
        finally
        {
            // In finally, so the server is back on its port for the other tests even when an
            // assert fails.
            mGame.mServer.Start(port);
        }
        Assert.NotNull(mGame.WaitFor("login_window_close_button", 5f));
    }
}
