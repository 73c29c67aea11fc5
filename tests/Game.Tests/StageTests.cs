using System;
using Xunit;

// The stages, in the shared game: the stage map of the main window's stage button (StageInfoWindow), a stage entered from it
// (EnterStageWindow), its fight (the monsters the server makes from their rows, the role's attack weighed by the server's
// damage rule, the monsters' attacks on the role) and settlement (BattleWinWindow, BattleFailWindow), back to the town
[Collection("Game")]
public class StageTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public StageTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        return "S" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role of that name, in the town
    ServerRole ToTown(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // the stage map, the stage of that point (point_<chapter><k>) and its window: the screen
    string ToEnterStage(string point)
    {
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click(point + "/stage_info/stage_head_background_button");
        return mGame.WaitFor("enter_stage_window", 1f);
    }

    [Fact]
    public void StageFromTheMapIsWonWithTheRolesAttackAndItsAwardsGiven()
    {
        ServerRole role = ToTown(NewName());
        string screen = ToEnterStage("point_10");
        Assert.Contains("stage_name label \"1-1  林间小道\"", screen);
        Assert.Contains("cost_vitality label \"6\"", screen);
        Host.Click("enter_stage_button");
        screen = mGame.WaitFor("common_battle_window", 5f);
        Assert.NotNull(screen);
        Assert.Contains("name_100001_-1 label \"[23ff23]山贼\"", screen);
        Assert.Equal(94, role.mPower);

        // the monsters come up to the role and attack it
        Host.Wait(6f);
        Assert.True(role.mScene.mPlayer.mHp < role.mMaxHp);
        Assert.Contains("role_cur_hp_label label \"" + role.mScene.mPlayer.mHp + "\"", mGame.WaitFor("role_cur_hp_label label \"" + role.mScene.mPlayer.mHp + "\"", 2f));

        // the role's attack kills them: the stage is won
        for (int i = 0; i < 60 && !Host.Show().Contains("battle_win_window"); ++i)
        {
            Host.Click("attack_button");
            Host.Wait(0.3f);
        }
        screen = mGame.WaitFor("slider_label label \"60/100\"", 5f);
        Assert.Contains("des label \"[fad70f]通关\"", screen);
        Assert.Contains("slider_label label \"60/100\"", screen);
        Assert.Contains("item_icon sprite \"jinbi\"", screen);
        Assert.Equal(100000 + 100, role.mGold);
        Assert.Equal(60, role.mExp);
        Assert.Equal(3, mGame.mServer.mRoleServer.GetItemCount(role, 10002));

        // back to the town, where the stage map shows the stars won
        Host.Click("fight_again_goto_town_button");
        screen = mGame.WaitFor("main_window", 10f);
        Assert.NotNull(screen);
        Assert.Null(role.mScene);
        screen = ToEnterStage("point_10");
        Assert.Contains("surplus_count label \"9/10\"", screen);
        Assert.Contains("treasure_percent label \"3/6\"", screen);
        Assert.Contains("point_11", screen);
        Host.Click("close_enter_stage_window");
        Host.Click("close_stage_info_window");
    }
}
