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
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public LoginTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    void RestartToLoginWindow()
    {
        CommonParam.UseSDKType = SDK_TYPE.NONE;
        GlobalModule.RestartGame();
        Assert.NotNull(mGame.WaitFor("login_window_close_button", 5f));
        Host.Wait(1f);
    }

    string WaitForGone(string text, float seconds)
    {
        for (float t = 0f; t < seconds; t += Host.FrameTime)
        {
            Host.Wait(Host.FrameTime);
            string screen = Host.Show();
            if (!screen.Contains(text))
            {
                return screen;
            }
        }
        return null;
    }

    // as a player clears the field first: a field that keeps its text from before reports no change
    static void TypeText(string name, string text)
    {
        Host.Type(name, string.Empty);
        Host.Type(name, text);
    }

    void Register(string account, string password)
    {
        Host.Click("login_window_close_button");
        Assert.NotNull(mGame.WaitFor("register_account_button", 1f));
        Host.Click("register_account_button");
        Assert.NotNull(WaitForGone("change_account_window", 2f));
        TypeText("input_account", account);
        TypeText("input_password", password);
        TypeText("input_password_again", password);
        Host.Click("register_account_ok_button");
    }

    [Fact]
    public void SdkLoginEntersTheGameServerAndGoesOnToRoleCreation()
    {
        RestartToLoginWindow();
        CommonParam.UseSDKType = SDK_TYPE.TW_ANDROID;
        Host.Click("login_button");

        Assert.NotNull(mGame.WaitFor("creat_role_window", 10f));
        Assert.NotNull(mGame.mServer.mLoginServer.GetAccount(SDKAccount.Name));
    }

    [Fact]
    public void RegisteredAccountLogsInAndEntersTheGameServer()
    {
        RestartToLoginWindow();
        Register("login-test", "secret1");
        Assert.NotNull(WaitForGone("register_account_window", 3f));
        Host.Click("login_button");

        Assert.NotNull(mGame.WaitFor("creat_role_window", 10f));
    }

    [Fact]
    public void RegisterRefusesAnEmptyName()
    {
        RestartToLoginWindow();
        Register(string.Empty, "secret1");

        string screen = mGame.WaitFor("\"账号或者密码不能为空\"", 1f);
        Assert.NotNull(screen);
        Assert.Contains("register_account_window", screen);
    }

    [Fact]
    public void RegisterRefusesATakenName()
    {
        RestartToLoginWindow();
        Register("login-taken", "secret1");
        Assert.NotNull(WaitForGone("register_account_window", 3f));
        Register("login-taken", "other22");

        string screen = mGame.WaitFor("\"帐号已经存在\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("register_account_window", screen);
    }

    [Fact]
    public void ServerListFromTheLoginServerSelectsTheServer()
    {
        RestartToLoginWindow();
        Host.Click("change_server");

        string screen = mGame.WaitFor("server_select_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("server_nmae label \"Local 1\"", screen);
        Assert.Contains("page_name label \"1~10区\"", screen);
        Host.Click("select_server_button");
        screen = WaitForGone("server_select_window", 3f);
        Assert.NotNull(screen);
        Assert.Contains("server_info label \"Local 1\"", screen);
    }

    // no server answers the connect: Net_ConnectGSFailEvent restarts the game, back at the login window
    [Fact]
    public void ConnectFailGoesBackToTheLoginWindow()
    {
        RestartToLoginWindow();
        Host.Click("login_window_close_button");
        Assert.NotNull(mGame.WaitFor("register_login_button", 1f));
        TypeText("input_account", "login-test");
        TypeText("input_password", "secret1");
        int port = (int)(mGame.mServer.GetNetAddress() >> 32);
        mGame.mServer.Stop();
        try
        {
            Host.Click("register_login_button");
            string screen = WaitForGone("change_account_window", 30f);
            Assert.NotNull(screen);
            Assert.Contains("login_button", screen);
        }
        finally
        {
            mGame.mServer.Start(port);
        }
        Assert.NotNull(mGame.WaitFor("login_window_close_button", 5f));
    }
}
