/*
 * Checks the UI layer outside the shared game, on a MessageWindow built from a view in this test
 * project. OpenMessage loads the shipped config tables, points the resources root at the Views
 * folder, resets the event centre and network, makes a UIRoot/Camera pair if none exists, and
 * installs a one-row window config before opening the window with a callback. Each test then sends
 * OnClick to a button and checks what the callback got and whether the window stays open. Dispose
 * restores the resources root.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using DataTable;
using UnityEngine;
using Xunit;

// A window opens from its view (WindowConfig row -> Resources/UI/Prefab/<PREFAB>) under UIRoot/Camera,
// and a click on a button reaches the method the window registered for Button_<button name>.
public class WindowTests : IDisposable
{
    readonly string mResourcesRoot = EngineHost.ResourcesRoot;

    public void Dispose()
    {
        EngineHost.ResourcesRoot = mResourcesRoot;
    }

    static string ViewsRoot([CallerFilePath] string file = "")
    {
        // CallerFilePath fills in this source file's path when compiled, so Views is found next to
        // the source and not in the build output.
        return Path.Combine(Path.GetDirectoryName(file), "Views");
    }

    // every window is made (Init) at UI.InitReadyWindow, and their Init read the game's tables
    static void LoadShippedTables()
    {
        ResourcesPack pack = new ResourcesPack();
        // The table pack is read from the Resources folder of the build output.
        pack.load("t_configtable.bytes", new DataBuffer(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "t_configtable.bytes"))));
        TableManager.GetMe().ClearAll();
        TableManager.Self._LoadConfigFromPack(pack, "Config/ConfigTable.bytes", "ConfigTable.pak");
        DataCenter.Self.LoadConfigData();
    }

    static MessageWindow OpenMessage(Action<bool> onAnswer)
    {
        LoadShippedTables();
        EngineHost.ResourcesRoot = ViewsRoot();
        Logic.EventCenter.Self = new Logic.EventCenter();
        Net.Init();
        // An existing UIRoot is reused, since earlier tests can leave one in the scene.
        if (GameObject.Find("UIRoot") == null)
        {
            new GameObject("Camera").transform.SetParent(new GameObject("UIRoot").transform, false);
        }
        NiceTable config = new NiceTable();
        // Tab-separated header, type row and one data row: MessageWindow maps to prefab
        // test_message_window, with empty bundle, root and anchor and zero in every int column.
        config.LoadTableFromText("INDEX\tPREFAB\tBUNDLE\tROOT\tANCHOR\tCACHE\tTYPE\tOPEN_SOUND\tCLOSE_SOUND\n"
            + "STRING\tSTRING\tSTRING\tSTRING\tSTRING\tINT\tINT\tINT\tINT\n"
            + "MessageWindow\ttest_message_window\t\t\t\t0\t0\t0\t0\n");
        DataCenter.mWindowConfig = config;
        UI.InitReadyWindow();
        return UI.OpenMessageWindow("Leave the guild?", onAnswer);
    }

    [Fact]
    public void MessageWindowOpensFromItsViewAndOkReachesItsHandler()
    {
        bool? answer = null;
        MessageWindow win = OpenMessage(ok => answer = ok);

        Assert.True(win.IsOpen());
        Assert.Equal("Camera", win.mGameObjUI.transform.parent.name);
        Assert.Equal("Leave the guild?", win.GetText("text"));

        win.GetSub("message_ok_button").SendMessage("OnClick");
        Assert.True(answer);

        // Up to 100 frames of 0.05 s, 5 seconds in all, for the window to finish closing.
        for (int i = 0; i < 100 && win.IsOpen(); ++i)
        {
            EngineHost.RunFrame(0.05f);
        }
        Assert.False(win.IsOpen());
        Assert.False(win.mGameObjUI.activeSelf);
    }

    [Fact]
    public void CancelButtonAnswersNo()
    {
        bool? answer = null;
        MessageWindow win = OpenMessage(ok => answer = ok);

        win.GetSub("message_cancel_button").SendMessage("OnClick");
        Assert.False(answer);
    }

    [Fact]
    public void DisabledButtonDoesNothing()
    {
        bool? answer = null;
        MessageWindow win = OpenMessage(ok => answer = ok);

        GameObject ok = win.GetSub("message_ok_button");
        // With its UIButtonEvent disabled, the click reaches no handler, so the answer stays null
        // and the window stays open.
        ok.GetComponent<UIButtonEvent>().enabled = false;
        ok.SendMessage("OnClick");
        Assert.Null(answer);
        Assert.True(win.IsOpen());
    }
}
