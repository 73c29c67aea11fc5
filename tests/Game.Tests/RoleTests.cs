using System;
using Xunit;

// The roles, in the shared game: a new account of the login server comes to role creation (CreatRoleWindow), a
// created role gets its data from the game server and enters the town, whose main window shows its name and level
[Collection("Game")]
public class RoleTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;
    static readonly Random msRandom = new Random();

    public RoleTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    // a name no role of this run has: letters and digits, at most 8 (CreatRoleWindow.CheckNameRule)
    static string NewName()
    {
        return "R" + msRandom.Next(1000000, 9999999).ToString();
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

    // back at the login window, a new account registered and logged in: the role creation window
    void ToRoleCreation()
    {
        CommonParam.UseSDKType = SDK_TYPE.NONE;
        GlobalModule.RestartGame();
        Assert.NotNull(mGame.WaitFor("login_window_close_button", 5f));
        Host.Wait(1f);
        Host.Click("login_window_close_button");
        Assert.NotNull(mGame.WaitFor("register_account_button", 1f));
        Host.Click("register_account_button");
        Assert.NotNull(WaitForGone("change_account_window", 2f));
        TypeText("input_account", NewName());
        TypeText("input_password", "secret1");
        TypeText("input_password_again", "secret1");
        Host.Click("register_account_ok_button");
        Assert.NotNull(WaitForGone("register_account_window", 3f));
        Host.Click("login_button");
        Assert.NotNull(mGame.WaitFor("creat_role_ok_button", 10f));
    }

    string CreateRole(string name)
    {
        TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        return mGame.WaitFor("main_window", 10f);
    }

    [Fact]
    public void CreatedRoleEntersTheTownWithItsNameAndLevel()
    {
        ToRoleCreation();
        string name = NewName();
        Host.Click("select_fighter/creat_role_icon_button");
        string screen = CreateRole(name);

        Assert.NotNull(screen);
        Assert.Contains("role_name label \"" + name + "\"", screen);
        Assert.Contains("level_label label \"1\"", screen);
        Assert.Contains("head_icon sprite \"zs_tx\"", screen);
        Assert.DoesNotContain("creat_role_window", screen);
    }

    [Fact]
    public void NameAgainstTheRuleIsRefused()
    {
        ToRoleCreation();
        TypeText("name_input", "a b!");
        Host.Click("creat_role_ok_button");

        string screen = mGame.WaitFor("\"你输入的名字不符合规则\"", 1f);
        Assert.NotNull(screen);
        Assert.Contains("creat_role_window", screen);
    }

    [Fact]
    public void NameOfAnotherRoleIsRefused()
    {
        string name = NewName();
        ToRoleCreation();
        Assert.NotNull(CreateRole(name));
        ToRoleCreation();
        TypeText("name_input", name);
        Host.Click("creat_role_ok_button");

        string screen = mGame.WaitFor("\"名字已存在,请重新命名\"", 3f);
        Assert.NotNull(screen);
        Assert.Contains("creat_role_window", screen);
        // the window stays for another name (and CreatRoleWindow.mcCreateRole, set by the refused try, is used up)
        Assert.NotNull(CreateRole(NewName()));
    }
}
