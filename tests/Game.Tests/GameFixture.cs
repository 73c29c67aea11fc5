using System;
using System.IO;
using DataTable;
using UnityEngine;
using Xunit;

// The game, started once per test run the way the Player starts it (Host: the start scene, then frames). The game's
// statics (DataCenter, EventCenter, UI, the scene) can't be started twice, so every test that plays the game is in
// the "Game" collection and goes on from where the game is; the start itself runs here, up to the first login window,
// and keeps the screens it showed on the way. The persistent data folder is a fresh one; the login server is the game
// server stand-in, in-process on a free port, named by a server list left in that folder as the game's update does.
// When the collection is done, the scene is unloaded, so that the tests after it find no game running.
[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

public class GameFixture : IDisposable
{
    public GameServer mServer = new GameServer();
    /// <summary>
    /// restored in Dispose before the data folder is deleted, since the constructor makes that
    /// folder current
    /// </summary>
    string mWorkDir = Directory.GetCurrentDirectory();
    string mDataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public string mLoginBegunScreen;
    public string mLoginWindowScreen;

    // the in-process server runs its frames with the game's
    public class ServerFrame : MonoBehaviour
    {
        public GameServer mServer;

        void Update()
        {
            mServer.Process(Time.deltaTime);
        }
    }

    public GameFixture()
    {
        Directory.CreateDirectory(mDataDir);
        Directory.SetCurrentDirectory(mDataDir);

        // with port 0 the server takes a free port and returns it
        int port = mServer.Start(0);
        NiceTable serverList = new NiceTable();
        // tab-separated: the column names, the column types, then one row with index 1, the
        // loopback address and the server's port
        serverList.LoadTableFromText("INDEX\tIP\tPORT\tDNS\nINT\tSTRING\tINT\tBOOL\n1\t127.0.0.1\t" + port + "\tfalse\n");
        string listFile = GameCommon.MakeGamePathFileName("ServerList.list");
        serverList.SaveBinary(listFile);
        Core.ResourceManager.Self.SaveUpdateFile("ServerList.list", File.ReadAllBytes(listFile));

        Host.LoadStartScene();
        new GameObject("GameServer").AddComponent<ServerFrame>().mServer = mServer;

        // kept for tests of the start, which can't run the start again
        mLoginBegunScreen = WaitFor("开始连接登陆服务器>", 2f);
        mLoginWindowScreen = WaitFor("login_window", 5f);
    }

    // runs frames until the screen shows the text (then returns the screen) or the seconds are over (null)
    public string WaitFor(string text, float seconds)
    {
        // the seconds are game time counted in FrameTime steps, not wall time; the screen is
        // checked after each frame
        for (float t = 0f; t < seconds; t += Host.FrameTime)
        {
            Host.Wait(Host.FrameTime);
            string screen = Host.Show();
            if (screen.Contains(text))
            {
                return screen;
            }
        }
        return null;
    }

    // runs frames until the screen no longer shows the text (then returns the screen) or the seconds are over (null)
    public string WaitForGone(string text, float seconds)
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
    public static void TypeText(string name, string text)
    {
        Host.Type(name, string.Empty);
        Host.Type(name, text);
    }

    // back at the login window as on a restart, with the account login so that no SDK session logs in by itself
    // (the test class puts CommonParam.UseSDKType back when it is done)
    public void RestartToLoginWindow()
    {
        CommonParam.UseSDKType = SDK_TYPE.NONE;
        GlobalModule.RestartGame();
        Assert.NotNull(WaitFor("login_window_close_button", 5f));
        Host.Wait(1f);
    }

    // from the login window: the account window, its register window, filled in and sent
    public void Register(string account, string password)
    {
        Host.Click("login_window_close_button");
        Assert.NotNull(WaitFor("register_account_button", 1f));
        Host.Click("register_account_button");
        // the register window is waited on by waiting for the change account window to go
        Assert.NotNull(WaitForGone("change_account_window", 2f));
        TypeText("input_account", account);
        TypeText("input_password", password);
        TypeText("input_password_again", password);
        Host.Click("register_account_ok_button");
    }

    // a new account registered and logged in: the game server's role creation (CreatRoleWindow)
    public string LoginNewAccount(string account)
    {
        RestartToLoginWindow();
        // the account name comes from the caller and is unique per test; the password is the same
        // for all
        Register(account, "secret1");
        Assert.NotNull(WaitForGone("register_account_window", 3f));
        Host.Click("login_button");
        return WaitFor("creat_role_ok_button", 10f);
    }

    // a new account with a new role of that name (an account's name too) in the town: the server's role
    public ServerRole EnterTown(string name)
    {
        Assert.NotNull(LoginNewAccount(name));
        TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(WaitFor("main_window", 10f));
        // null when the server made no role of that name
        return mServer.mRoleServer.FindRole(name);
    }

    // the role past its town guide (Guide), as one that went through it before: while the guide is up, it holds the tasks'
    // and the digging's walks (TaskData.GoToDoTask, WaBaoAINode); the server keeps the next guide's id for a new login
    public void PassGuide(ServerRole role)
    {
        role.mGuideID = 1001;
        LoginAgain();
    }

    // a new login of the account's role, back in the town
    public void LoginAgain()
    {
        RestartToLoginWindow();
        Host.Click("login_button");
        Assert.NotNull(WaitFor("creat_role_ok_button", 10f));
        Host.Click("creat_role_ok_button");
        Assert.NotNull(WaitFor("task_troop_window", 10f));
    }

    public void Dispose()
    {
        // the client's connection stops before the server does, and the working folder is restored
        // before its data folder is deleted
        Net.Stop();
        mServer.Stop();
        Host.UnloadScene();
        Directory.SetCurrentDirectory(mWorkDir);
        Directory.Delete(mDataDir, true);
    }
}
