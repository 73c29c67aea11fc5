/*
 * Plays the guild features against the in-process server. UI clicks on the shared game are mixed
 * with direct writes to server state (guild funds, stage clears, treasure times, the battle start
 * list), so waits and costs that would take hours, or depend on the clock, happen at once.
 * ToGuildFunctions gives each test its own leading role and guild, and OpenFunction opens one
 * entry of the function page. The treasure and battle tests add SecondPlayer games driven through
 * RunUntil. Expected diamond counts are written as sums: 500 - 100 is the count once
 * ToGuildFunctions is done, and the last term is the test's own cost.
 */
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
    /// <summary>
    /// Static, so every test's NewName draws from one generator.
    /// </summary>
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
        // Next's upper bound is exclusive, so names run from "Q100000" to "Q999998": seven
        // characters each.
        return "Q" + msRandom.Next(100000, 999999).ToString();
    }

    // a new role that leads a new guild, on its function page: the role
    ServerRole ToGuildFunctions()
    {
        // The account, the role and the guild each get their own NewName. Only the role's name is
        // kept, for the FindRole lookup at the end.
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        string name = NewName();
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 10f));
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_button", 2f));
        Host.Click("creat_guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_ok_button", 1f));
        // The field is qualified by its window because role creation's field is also named
        // name_input.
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
        // Each entry of the page has its own detail button, so the entry's name picks which one is
        // clicked.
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
        // This clicks the second property's add button. The server check below finds the same 50
        // in the player's cold attack attribute once the battle scene exists.
        Host.Click("guild_add_property_button#2");
        Assert.Contains("property_des label \"寒冰攻击+50\"", mGame.WaitFor("guild_reduce_property_button", 1f));
        Host.Click("guild_enter_stage_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // Ten diamonds fewer than after ToGuildFunctions, spent between the property add and the
        // stage entry.
        Assert.Equal(500 - 100 - 10, role.mDiamond);
        Assert.Equal(50, (int)role.mScene.mPlayer.mAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT_COLD]);
        Host.Click("auto_battle");

        // Auto battle is given up to 120 seconds to reach the win screen, whose text reports one
        // of three entries used.
        Assert.Contains("今日已参加公会副本1/3次", mGame.WaitFor("win_goto_town_button", 120f));
        Host.Click("win_goto_town_button");
        // One clear of the two the progress bar needs (0/2 above) shows as 50%. One of the three
        // daily counts is used.
        string screen = mGame.WaitFor("percent label \"50%\"", 15f);
        Assert.NotNull(screen);
        Assert.Contains("surplus_count label \"2/3\"", screen);

        // Sets the guild's clear count for stage 16001 to 2, the bar's target, without a fight, so
        // the reopened page shows 100% and its award.
        role.mGuild.mStageClearMap[16001] = 2;
        Host.Click("guild_stage_back_button");
        screen = OpenFunction("common_function_5", "award_icon");
        Assert.Contains("percent label \"100%\"", screen);
        int gold = role.mGold;
        Host.Click("point_10/stage_info/guild_stage_button");
        Assert.Contains("reward_item_count label", mGame.WaitFor("gain_reward_window", 3f));
        // The first click on a finished stage pays 2000 gold through the reward window.
        Assert.Equal(gold + 2000, role.mGold);
        Host.Click("btn_close_win");
        Host.Click("point_10/stage_info/guild_stage_button");
        Assert.NotNull(mGame.WaitFor("guild_enter_stage_window", 2f));
        // A second click opens the stage window instead, and the gold stays the same: the award is
        // paid only once.
        Assert.Equal(gold + 2000, role.mGold);
    }

    [Fact]
    public void GuildStageIsRefusedWithoutCountsAndCountsAreBought()
    {
        ServerRole role = ToGuildFunctions();
        for (int i = 0; i < 3; ++i)
        {
            // Uses the three daily counts on the server directly, without fighting.
            mGame.mServer.mGuildServer.UseQuota(role, PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        }
        Assert.Contains("surplus_count label \"0/3\"", OpenFunction("common_function_5", "guild_stage_button"));
        Host.Click("point_11/stage_info/guild_stage_button");
        Assert.NotNull(mGame.WaitFor("guild_enter_stage_window", 2f));
        Host.Click("guild_enter_stage_button");
        Assert.NotNull(mGame.WaitFor("\"今日公会副本次数已用完\"", 3f));
        // No scene is made when the entry is refused.
        Assert.Null(role.mScene);
        Host.Click("guild_enter_stage_window_close_button");

        Host.Click("guild_stage_add_button");
        Assert.Contains("cost_num label", mGame.WaitFor("message_with_sprite_ok_button", 2f));
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("surplus_count label \"1/3\"", 3f));
        // Buying one count costs 20 diamonds and shows 1/3.
        Assert.Equal(500 - 100 - 20, role.mDiamond);
    }

    // the role buries a small treasure map (GuildTreasure 16001, given to it) from the guild treasure of its function page:
    // the screen of its team
    string BuryTreasure(ServerRole role)
    {
        // The server gives the map item straight to the role, so no GM command is needed on the
        // shared game.
        mGame.mServer.mRoleServer.AddItem(role, 16001, 1);
        OpenFunction("activity_function_1", "guild_treasure_start_button");
        Host.Click("guild_treasure_start_button");
        Assert.Contains("num label \"1\"", mGame.WaitFor("guild_create_treasure_button", 2f));
        Host.Click("guild_create_treasure_button");
        Assert.Contains("total_time label \"2小时\"", mGame.WaitFor("guild_create_treasure_confirm_button", 2f));
        Host.Click("guild_create_treasure_confirm_button");
        // A team of one out of two: the owner alone.
        string screen = mGame.WaitFor("member_count label \"1/2\"", 3f);
        Assert.NotNull(screen);
        // Burying uses up the one map.
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 16001));
        return screen;
    }

    // the second player runs the commands, then shows its screen every few seconds until it shows the text: that screen
    // (its game time runs ahead of the shared game's, whose server answers it)
    static string RunUntil(SecondPlayer second, string text, params string[] commands)
    {
        // Polls at most ten more times, two seconds apart, and stops early on a null screen. The
        // last screen is returned even if the text never came, so callers assert on it.
        string screen = second.Run(commands);
        for (int i = 0; i < 10 && screen != null && !screen.Contains(text); ++i)
        {
            screen = second.Run("wait 2", "show");
        }
        return screen;
    }

    // a second player in the town gets a small treasure map by the GM command
    static void GiveTreasureMap(SecondPlayer second)
    {
        // "wait 4" gives the GM command time to reach the server before the next script.
        second.Run("type item_id_input 16001", "type item_num_input 1", "click gm_commod_btn_bg", "wait 4");
    }

    // a second player's new role in the guild (which lets it in at once), on its function page
    static void JoinGuild(SecondPlayer second, string guildName)
    {
        Assert.NotNull(second.EnterTown(NewName()));
        GiveTreasureMap(second);
        RunUntil(second, "search_guild_button", "click guild_button", "show");
        RunUntil(second, "reset_search_button", "type input_search_info " + guildName, "click search_guild_button", "show");
        // The click alone is enough to join only because the test sets the owner's guild to
        // mAutoApply.
        RunUntil(second, "my_guild_window", "click apply_jion_guild_button", "show");
        Assert.Contains("activity_function_1", RunUntil(second, "activity_function_1", "click guild_function_button", "show"));
    }

    [Fact]
    public void GuildTreasureIsJoinedItsDropsPickedAndSettled()
    {
        ServerRole role = ToGuildFunctions();
        role.mGuild.mAutoApply = true;
        BuryTreasure(role);
        // Kept in a local because role.mTreasure is cleared at settlement.
        ServerTreasure treasure = role.mTreasure;
        using (SecondPlayer joiner = new SecondPlayer(NewName()))
        using (SecondPlayer picker = new SecondPlayer(NewName()))
        {
            JoinGuild(joiner, role.mGuild.mName);
            string ownerName = "name label \"[afff72]" + role.mName + "[-]的寻宝团\"";
            Assert.Contains(ownerName, RunUntil(joiner, ownerName, "click activity_function_1/guild_function_detail_button", "show"));
            // The joiner fills the owner's team to 2/2, which the server's member list confirms.
            Assert.Contains("member_count label \"2/2\"", RunUntil(joiner, "2/2", "click guild_treasure_join_button", "show"));
            Assert.Equal(2, treasure.mMemberList.Count);

            JoinGuild(picker, role.mGuild.mName);
            // Index 2 is the third member in join order: owner, joiner, then picker.
            ServerRole pickerRole = role.mGuild.mMemberList[2].mRole;
            RunUntil(picker, "guild_treasure_start_button", "click activity_function_1/guild_function_detail_button", "show");
            RunUntil(picker, "guild_create_treasure_button", "click guild_treasure_start_button", "show");
            RunUntil(picker, "guild_create_treasure_confirm_button", "click guild_create_treasure_button", "show");
            Assert.Contains("1/2", RunUntil(picker, "1/2", "click guild_create_treasure_confirm_button", "show"));
            // Sets the owner's treasure to drop now instead of at its scheduled time.
            treasure.mNextDropTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.Contains("discard_num label \"200\"", RunUntil(picker, "discard_num label \"200\"", "click guild_treasure_show_type_button#2", "show"));
            int gold = pickerRole.mGold;
            // The pick gives the picker 50 gold and the owner's side another 50.
            Assert.Contains("拾取成功,获得金币x50。 对方获得金币x50", RunUntil(picker, "拾取成功", "click guild_treasure_pickup_button", "show"));
            Assert.Equal(gold + 50, pickerRole.mGold);
            // A second pick by the same player is refused.
            Assert.Contains("你已经拾取过了,给别人留点吧", picker.Run("click guild_treasure_pickup_button", "wait 1", "show"));
        }

        // 31 seconds of game frames pass before the owner's event window is opened and checked.
        Host.Wait(31f);
        Host.Click("guild_treasure_event_button");
        Assert.NotNull(mGame.WaitFor("帮您拾取了遗落的资源", 2f));
        Host.Click("guild_treasure_event_window_close_button");
        // An end time one second in the past lets the receive button settle the treasure.
        treasure.mEndTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
        int roleGold = role.mGold;
        Host.Click("guild_treasure_already_join_back_button");
        OpenFunction("activity_function_1", "guild_treasure_receive_button");
        Host.Click("guild_treasure_receive_button");
        Assert.NotNull(mGame.WaitFor("本次寻宝结束,共获得金币x", 3f));
        Assert.NotNull(mGame.WaitFor("guild_treasure_not_join_window", 2f));
        Assert.True(role.mGold > roleGold);
        // Settlement pays gold and removes the role's treasure.
        Assert.Null(role.mTreasure);
    }

    [Fact]
    public void GuildTreasureOfAnotherGuildIsRobbed()
    {
        ServerRole role = ToGuildFunctions();
        BuryTreasure(role);
        ServerTreasure target;
        using (SecondPlayer other = new SecondPlayer(NewName()))
        {
            Assert.NotNull(other.EnterTown(NewName()));
            string otherGuild = NewName();
            GiveTreasureMap(other);
            RunUntil(other, "creat_guild_ok_button", "click guild_button", "wait 4", "click creat_guild_button", "show");
            RunUntil(other, "my_guild_base_info_window", "type creat_guild_window/name_input " + otherGuild, "click creat_guild_ok_button", "show");
            RunUntil(other, "activity_function_1", "click guild_function_button", "show");
            // The new guild is found by name, and member 0 is the role that created it.
            ServerRole otherRole = mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == otherGuild).mMemberList[0].mRole;
            RunUntil(other, "guild_treasure_start_button", "click activity_function_1/guild_function_detail_button", "show");
            RunUntil(other, "guild_create_treasure_button", "click guild_treasure_start_button", "show");
            RunUntil(other, "guild_create_treasure_confirm_button", "click guild_create_treasure_button", "show");
            Assert.Contains("member_count label \"1/2\"", RunUntil(other, "1/2", "click guild_create_treasure_confirm_button", "show"));
            target = otherRole.mTreasure;
            // Moves the target's start 600 seconds back, as if it had been running for ten minutes
            // when the rob is tried.
            target.mStartTime -= 600;

            Host.Click("guild_treasure_rob_button");
            // The rob window names the other guild and estimates an income of 200.
            Assert.Contains("guild_name label \"公会: " + otherGuild + "\"", mGame.WaitFor("estimate_income label \"200\"", 3f));
            Host.Click("guild_treasure_rob_start_button");
            Assert.NotNull(mGame.WaitFor("win_icon", 3f));
            Assert.Equal(1, role.mTreasure.mRobCount);
            // A won rob counts once on the robber's treasure and leaves a negative bonus on the
            // target.
            Assert.True(target.mBonus < 0f);
            Host.Click("guild_treasure_rob_result_window_close_button");
            // Once the result window is gone, the rob button shows 2/3.
            Assert.Contains("打劫(2/3)", mGame.WaitForGone("guild_treasure_rob_result_window", 2f));
            Host.Wait(31f);
            Host.Click("guild_treasure_event_button");
            Assert.NotNull(mGame.WaitFor("带领大家打劫了" + otherRole.mName + "的寻宝团, 大家平分了资源", 2f));

            // The second player's own game also has to pass 31 seconds before its event list has
            // the rob.
            other.Run("wait 31");
            Assert.Contains("带领成员打劫了您的寻宝团", RunUntil(other, "带领成员打劫了您的寻宝团", "click guild_treasure_event_button", "show"));
        }
    }

    // from the function page, the guild battle window (GuildBattleWindow) of a guild that has not signed up: the screen
    string OpenBattle()
    {
        return OpenFunction("activity_function_2", "guild_battle_join_button");
    }

    [Fact]
    public void GuildBattleIsSignedUpArrangedFoughtAndStopped()
    {
        GuildBattleServer battle = mGame.mServer.mGuildBattleServer;
        // Replaces the server's start list with an empty one. The test starts and stops the battle
        // itself, through StartBattle and StopBattle.
        battle.mStartList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, TimeSpan>>();
        ServerRole role = ToGuildFunctions();
        // 150 funds covers the sign-up cost of 100, which the confirm window shows.
        role.mGuild.mFunds = 150;
        Host.Click("close_my_guild_window_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 2f));
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("guild_function_button", 3f));
        Host.Click("guild_function_button");
        Assert.Contains("time label \"", OpenBattle());
        Host.Click("guild_battle_join_button");
        Assert.Contains("cost_num label \"[ffd23c]100\"", mGame.WaitFor("guild_battle_join_sure_button", 2f));
        role.mGuild.mFunds = 50;
        Host.Click("guild_battle_join_sure_button");
        // Funds are cut to 50 while the confirm window is open, so the server refuses. Back at 150
        // it succeeds and leaves 150 - 100 = 50.
        Assert.NotNull(mGame.WaitFor("\"公会资金不足\"", 3f));
        role.mGuild.mFunds = 150;
        Host.Click("guild_battle_join_sure_button");
        Assert.NotNull(mGame.WaitFor("\"成功报名公会战\"", 3f));
        Assert.Equal(50, role.mGuild.mFunds);

        Host.Click("guild_battle_adjust_button");
        Host.Click("self_info/guild_battle_outside_up_tower_button");
        Assert.Contains("title_text label \"外围上寨(0/2)\"", mGame.WaitFor("guild_battle_dispatch_button", 2f));
        Host.Click("guild_battle_dispatch_button");
        Assert.Contains("name label \"" + role.mName + "\"", mGame.WaitFor("guild_battle_withdraw_button", 3f));
        // The dispatch puts this role in the guild's defence map under the key "5_0".
        Assert.Equal(role, role.mGuild.mDefenceMap["5_0"]);
        Host.Click("guild_battle_array_window_close_button");
        Host.Click("guild_battle_adjust_sure_button");

        using (SecondPlayer enemy = new SecondPlayer(NewName()))
        {
            Assert.NotNull(enemy.EnterTown(NewName()));
            string enemyGuild = NewName();
            RunUntil(enemy, "creat_guild_ok_button", "click guild_button", "wait 4", "click creat_guild_button", "show");
            RunUntil(enemy, "my_guild_base_info_window", "type creat_guild_window/name_input " + enemyGuild, "click creat_guild_ok_button", "show");
            // The enemy guild gets exactly the 100 that the sign-up costs.
            mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == enemyGuild).mFunds = 100;
            RunUntil(enemy, "guild_button", "click close_my_guild_window_button", "show");
            RunUntil(enemy, "guild_function_button", "click guild_button", "show");
            RunUntil(enemy, "activity_function_2", "click guild_function_button", "show");
            RunUntil(enemy, "guild_battle_join_button", "click activity_function_2/guild_function_detail_button", "show");
            RunUntil(enemy, "guild_battle_join_sure_button", "click guild_battle_join_button", "show");
            Assert.Contains("成功报名公会战", RunUntil(enemy, "成功报名公会战", "click guild_battle_join_sure_button", "show"));

            battle.StartBattle();
            Assert.NotNull(mGame.WaitFor("\"公会战开始\"", 3f));
            Assert.NotNull(mGame.WaitFor("name label \"" + enemyGuild + "\"", 3f));
            // Both games get the start message, and the shared game's battle window shows the
            // enemy guild's name.
            Assert.Contains("公会战开始", RunUntil(enemy, "公会战开始", "show"));
        }
        Host.Click("enemy_info/guild_battle_outside_up_tower_button");
        Assert.Contains("title_text label \"外围上寨(2/2)\"", mGame.WaitFor("guild_battle_attack_button", 2f));
        Host.Click("guild_battle_attack_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // Read once the attack's battle window is up.
        Assert.Equal(4, role.mBattleAttackCount);
        Host.Click("auto_battle");
        Assert.Contains("获得10公会战积分", mGame.WaitFor("guild_bagttle_win_goto_town_button", 120f));
        Host.Click("guild_bagttle_win_goto_town_button");
        // The ?? puts the current screen into the failure message if the wait runs out, instead of
        // a null.
        Assert.Contains("self_score label \"10\"", mGame.WaitFor("self_score label \"10\"", 15f) ?? Host.Show());
        // The monster's node name is only known at run time, so the click path is built from the
        // second child of the point.
        Host.Click(Host.Find("monster_point_middle_up").transform.GetChild(1).name + "/npc_model");
        Assert.Contains("win_score label \"5\"", mGame.WaitFor("guild_battle_monster_enter_button", 2f));
        Host.Click("guild_battle_monster_enter_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        Host.Click("auto_battle");
        Assert.Contains("获得5公会战积分", mGame.WaitFor("guild_bagttle_win_goto_town_button", 120f));
        Host.Click("guild_bagttle_win_goto_town_button");
        // 10 points for the tower and 5 for the monster make 15.
        Assert.Contains("monster_count_down label", mGame.WaitFor("self_score label \"15\"", 15f) ?? Host.Show());

        Host.Click("add_guild_battle_count_button");
        Host.Click("message_with_sprite_ok_button");
        Assert.Contains("num label \"4\"", mGame.WaitFor("num label \"4\"", 3f) ?? Host.Show());
        // The bought count costs 20 diamonds more than ToGuildFunctions left.
        Assert.Equal(500 - 100 - 20, role.mDiamond);

        battle.StopBattle();
        Assert.NotNull(mGame.WaitFor("\"本次公会战结束!\"", 3f));
        Assert.Contains("self_win_result", mGame.WaitFor("guild_battle_settlement_sure_button", 3f));
        Host.Click("guild_battle_settlement_sure_button");
        Host.Click("guild_battle_all_result_button");
        // After StopBattle, the settlement and then the overall result list name this role's guild
        // as the winner.
        Assert.Contains("name label \"" + role.mGuild.mName + "\"", mGame.WaitFor("win_icon", 3f));
    }
}
