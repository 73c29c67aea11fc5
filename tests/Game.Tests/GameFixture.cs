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

        int port = mServer.Start(0);
        NiceTable serverList = new NiceTable();
        serverList.LoadTableFromText("INDEX\tIP\tPORT\tDNS\nINT\tSTRING\tINT\tBOOL\n1\t127.0.0.1\t" + port + "\tfalse\n");
        string listFile = GameCommon.MakeGamePathFileName("ServerList.list");
        serverList.SaveBinary(listFile);
        Core.ResourceManager.Self.SaveUpdateFile("ServerList.list", File.ReadAllBytes(listFile));

        Host.LoadStartScene();
        new GameObject("GameServer").AddComponent<ServerFrame>().mServer = mServer;

        mLoginBegunScreen = WaitFor("开始连接登陆服务器>", 2f);
        mLoginWindowScreen = WaitFor("login_window", 5f);
    }

    // runs frames until the screen shows the text (then returns the screen) or the seconds are over (null)
    public string WaitFor(string text, float seconds)
    {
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

    public void Dispose()
    {
        Net.Stop();
        mServer.Stop();
        Host.UnloadScene();
        Directory.SetCurrentDirectory(mWorkDir);
        Directory.Delete(mDataDir, true);
    }
}
