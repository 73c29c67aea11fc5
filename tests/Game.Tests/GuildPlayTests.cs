using System;
using Xunit;

// The guild's play, in the shared game: the guild stages of its function page (GuildStageWindow, GuildEnterStageWindow), fought
// as a stage and awarded by the guild's progress, their counts bought; the guild treasure (GuildTreasureNotJoinWindow,
// GuildTreasureAlreadyJoinWindow), buried, joined, robbed, picked and settled; the guild battle (GuildBattleWindow), its
// sign-up, array, start and stop on the server's clock, the attacks on the enemy's towers and monsters
[Collection("Game")]
public class GuildPlayTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;
    static readonly Random msRandom = new Random();

    public GuildPlayTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    // a name no role or guild of this run has, short enough for a guild
    static string NewName()
    {
        return "Q" + msRandom.Next(100000, 999999).ToString();
    }

    // a new role that leads a new guild, on its function page: the role
    ServerRole ToGuildFunctions()
    {
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        string name = NewName();
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 10f));
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_button", 2f));
        Host.Click("creat_guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_ok_button", 1f));
        GameFixture.TypeText("creat_guild_window/name_input", NewName());
        Host.Click("creat_guild_ok_button");
        Assert.NotNull(mGame.WaitFor("my_guild_base_info_window", 3f));
        Host.Click("guild_function_button");
        Assert.NotNull(mGame.WaitFor("my_guild_function_info_window", 2f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // a function of the page opened: the screen once it shows the window
    string OpenFunction(string item, string window)
    {
        Host.Click(item + "/guild_function_detail_button");
        string screen = mGame.WaitFor(window, 3f);
        Assert.NotNull(screen);
        return screen;
    }

    [Fact]
    public void GuildStageIsFoughtAndAwardedByTheGuildsProgress()
    {
        ServerRole role = ToGuildFunctions();
        Assert.Contains("surplus_count label \"3/3\"", OpenFunction("common_function_5", "guild_stage_button"));
        Host.Click("point_10/stage_info/guild_stage_button");
        Assert.Contains("progress_bar_text label \"0/2\"", mGame.WaitFor("guild_enter_stage_window", 2f));
        Host.Click("guild_add_property_button#2");
        Assert.Contains("property_des label \"寒冰攻击+50\"", mGame.WaitFor("guild_reduce_property_button", 1f));
        Host.Click("guild_enter_stage_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        Assert.Equal(500 - 100 - 10, role.mDiamond);
        Assert.Equal(50, (int)role.mScene.mPlayer.mAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT_COLD]);
        Host.Click("auto_battle");

        Assert.Contains("今日已参加公会副本1/3次", mGame.WaitFor("win_goto_town_button", 120f));
        Host.Click("win_goto_town_button");
        string screen = mGame.WaitFor("percent label \"50%\"", 15f);
        Assert.NotNull(screen);
        Assert.Contains("surplus_count label \"2/3\"", screen);

        role.mGuild.mStageClearMap[16001] = 2;
        Host.Click("guild_stage_back_button");
        screen = OpenFunction("common_function_5", "award_icon");
        Assert.Contains("percent label \"100%\"", screen);
        int gold = role.mGold;
        Host.Click("point_10/stage_info/guild_stage_button");
        Assert.Contains("reward_item_count label", mGame.WaitFor("gain_reward_window", 3f));
        Assert.Equal(gold + 2000, role.mGold);
        Host.Click("btn_close_win");
        Host.Click("point_10/stage_info/guild_stage_button");
        Assert.NotNull(mGame.WaitFor("guild_enter_stage_window", 2f));
        Assert.Equal(gold + 2000, role.mGold);
    }

    [Fact]
    public void GuildStageIsRefusedWithoutCountsAndCountsAreBought()
    {
        ServerRole role = ToGuildFunctions();
        for (int i = 0; i < 3; ++i)
        {
            mGame.mServer.mGuildServer.UseQuota(role, PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        }
        Assert.Contains("surplus_count label \"0/3\"", OpenFunction("common_function_5", "guild_stage_button"));
        Host.Click("point_11/stage_info/guild_stage_button");
        Assert.NotNull(mGame.WaitFor("guild_enter_stage_window", 2f));
        Host.Click("guild_enter_stage_button");
        Assert.NotNull(mGame.WaitFor("\"今日公会副本次数已用完\"", 3f));
        Assert.Null(role.mScene);
        Host.Click("guild_enter_stage_window_close_button");

        Host.Click("guild_stage_add_button");
        Assert.Contains("cost_num label", mGame.WaitFor("message_with_sprite_ok_button", 2f));
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("surplus_count label \"1/3\"", 3f));
        Assert.Equal(500 - 100 - 20, role.mDiamond);
    }
}
