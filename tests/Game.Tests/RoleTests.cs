using System;
using Xunit;

// The roles, in the shared game: a new account of the login server comes to role creation (CreatRoleWindow), a
// created role gets its data from the game server and enters the town, whose main window shows its name and level;
// there the client keeps telling the server that it is there (CS_HeartBeat)
[Collection("Game")]
public class RoleTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;
    /// <summary>
    /// One shared Random, so that names made close together do not repeat a seed.
    /// </summary>
    static readonly Random msRandom = new Random();

    public RoleTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    // a name no account or role of this run has: letters and digits, at most 8 (CreatRoleWindow.CheckNameRule)
    static string NewName()
    {
        // Next(1000000, 9999999) always gives 7 digits, so with "R" the name is 8 characters, the
        // rule's most.
        return "R" + msRandom.Next(1000000, 9999999).ToString();
    }

    // the town's screen, or null
    string CreateRole(string name)
    {
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        // Creating the role and entering the town get up to 10 s.
        return mGame.WaitFor("main_window", 10f);
    }

    [Fact]
    public void CreatedRoleEntersTheTownWithItsNameAndLevel()
    {
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        string name = NewName();
        Host.Click("select_fighter/creat_role_icon_button");
        string screen = CreateRole(name);

        Assert.NotNull(screen);
        Assert.Contains("role_name label \"" + name + "\"", screen);
        Assert.Contains("level_label label \"1\"", screen);
        // The created role is the fighter whose icon the test picked.
        Assert.Contains("head_icon sprite \"zs_tx\"", screen);
        Assert.DoesNotContain("creat_role_window", screen);
        // the town's other windows open, and the server answers what the entry asks (friends, cash data, the tasks:
        // a new role holds the first) without error
        screen = mGame.WaitFor("task_troop_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("town_yaogan_window", screen);
        Assert.DoesNotContain("错误", screen);
    }

    [Fact]
    public void NameAgainstTheRuleIsRefused()
    {
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        // The space and the '!' break the name rule.
        GameFixture.TypeText("name_input", "a b!");
        Host.Click("creat_role_ok_button");

        string screen = mGame.WaitFor("\"你输入的名字不符合规则\"", 1f);
        Assert.NotNull(screen);
        Assert.Contains("creat_role_window", screen);
    }

    [Fact]
    public void NameOfAnotherRoleIsRefused()
    {
        string name = NewName();
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        // The name is taken by a role of one account, then tried from another.
        Assert.NotNull(CreateRole(name));
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");

        string screen = mGame.WaitFor("\"名字已存在,请重新命名\"", 3f);
        Assert.NotNull(screen);
        Assert.Contains("creat_role_window", screen);
        // the window stays for another name (and CreatRoleWindow.mcCreateRole, set by the refused try, is used up)
        Assert.NotNull(CreateRole(NewName()));
    }

    [Fact]
    public void RoleInTheTownKeepsSendingHeartBeats()
    {
        string name = NewName();
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        Assert.NotNull(CreateRole(name));
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        // This is the time of the last beat at entry, and the 4 s wait must cover at least one
        // more.
        DateTime entered = role.mHeartBeatTime;
        Host.Wait(4f);

        Assert.True(role.mHeartBeatTime > entered);
        Assert.Contains("role_name label \"" + name + "\"", Host.Show());
    }
}
