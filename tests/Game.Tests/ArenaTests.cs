using System;
using Xunit;

// The arena, in the shared game: the arena town of the main window's arena button, the activity started by the server's clock,
// an arena searched for and taken from its guard, its holder's wait with the flames it lights and its giving up, the ranking and
// the reports; a holder attacked by a live player, both clients seeing the fight; a search refused to a role that won an arena
[Collection("Game")]
public class ArenaTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// The SDK type is taken when the test is built so Dispose can put it back, keeping a change
    /// from reaching the next test in the shared game.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public ArenaTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        // The name is "A" and 7 hex digits of a new Guid, 8 characters such as "A3f9c21b", so each
        // test makes a role the shared server hasn't seen.
        return "A" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role of that name, in the arena town
    ServerRole ToArenaTown(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        Host.Click("arena_button");
        Assert.NotNull(mGame.WaitFor("arena_main_window", 5f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // the activity's hours set to start that many minutes ago (later, when negative)
    void SetActivityStart(float minutesAgo)
    {
        // The hours come from the server's clock, not the machine's, as a time of day; minutesAgo
        // -10 puts the start ten minutes ahead.
        mGame.mServer.mArenaServer.mOpenTime = mGame.mServer.Now().AddMinutes(-minutesAgo).TimeOfDay;
        // This gives the server and clients half a second to take the new hours before the next
        // step.
        Host.Wait(0.5f);
    }

    // attacks until the screen shows the text: the screen, or null
    string AttackUntil(string text)
    {
        // There are at most 100 attacks 0.3 s apart, about 30 s; the screen is checked before
        // each, so a screen already showing the text costs no attack.
        for (int i = 0; i < 100; ++i)
        {
            if (Host.Show().Contains(text))
            {
                return Host.Show();
            }
            Host.Click("attack_button");
            Host.Wait(0.3f);
        }
        return null;
    }

    [Fact]
    public void ArenaIsTakenFromItsGuardAndHeldWithFlamesUntilGivenUp()
    {
        SetActivityStart(-10f);
        ServerRole role = ToArenaTown(NewName());
        string screen = mGame.WaitFor("arena_start_time_text", 2f);
        Assert.NotNull(screen);
        Assert.DoesNotContain("arena_search_button", screen);

        // Started a minute ago, the activity is open: the search button and its start icon show.
        SetActivityStart(1f);
        screen = mGame.WaitFor("arena_search_button", 3f);
        Assert.Contains("activity_start_icon", screen);
        Host.Click("arena_search_button");
        Assert.NotNull(mGame.WaitFor("count_down_text", 5f));
        screen = mGame.WaitFor("battle_time_count_down", 15f);
        Assert.NotNull(screen);
        Assert.Contains("other_cur_hp_label label \"600\"", screen);

        // the guard comes up and attacks; the role's attack kills it: the arena is the role's, told in the reports
        Assert.NotNull(AttackUntil("arena_attack_result_window"));
        screen = mGame.WaitFor("award_count label \"+2000\"", 3f);
        Assert.Contains("name label \"擂台守卫\"", screen);
        Assert.Equal(role, mGame.mServer.mArenaServer.FindArena(1, 1).mHolder);
        screen = mGame.WaitFor("count_des label \"0/5\"", 10f);
        Assert.Contains("arena_code label \"1\"", screen);
        Assert.Contains("level label \"1阶\"", mGame.WaitFor("level label \"1阶\"", 2f));

        // held a minute, the first flame is lit and rewarded
        Host.Wait(ArenaServer.FLAME_SECONDS - 5f);
        screen = mGame.WaitFor("reward_item_count label \"1000\"", 10f);
        Assert.Contains("count_des label \"1/5\"", screen);
        // A new role's 100000, the guard's 2000, the flame's 1000.
        Assert.Equal(100000 + 2000 + 1000, role.mGold);
        Host.Click("btn_close_win");

        // given up, the arena is its guard's again; the ranking and the reports show who took it
        Host.Click("give_up_defense_button");
        Assert.NotNull(mGame.WaitFor("arena_success_ok_button", 2f));
        Host.Click("arena_success_ok_button");
        Assert.NotNull(mGame.WaitFor("arena_main_window", 5f));
        Assert.Null(mGame.mServer.mArenaServer.FindArena(1, 1).mHolder);
        Host.Click("arena_report_button");
        screen = mGame.WaitFor("arena_report_window", 2f);
        Assert.Contains("des label \"" + role.mName + "击败了擂台守卫, 占领了1号擂台!\"", screen);
        Host.Click("arena_report_window_close_button");

        // a role that won an arena in this activity searches in vain; the activity's end is told
        mGame.mServer.mArenaServer.mSucceedList.Add(role);
        Host.Click("arena_search_button");
        Assert.NotNull(mGame.WaitFor("您本次已经占领过一个擂台，请给其他玩家留个机会吧", 6f));
        // Started mOpenMinutes + 1 minutes ago, the activity ended a minute ago.
        SetActivityStart(mGame.mServer.mArenaServer.mOpenMinutes + 1);
        Assert.NotNull(mGame.WaitFor("arena_activity_finish_window", 3f));
        Host.Click("arena_activity_finish_window_close_button");
        Assert.DoesNotContain("arena_search_button", mGame.WaitFor("arena_start_time_text", 12f));

        // back to the main town
        Host.Click("return_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 5f));
    }

    [Fact]
    public void HolderIsAttackedByALivePlayerBothSeeingTheFight()
    {
        // The hours are set before either player logs in, so the holder's search falls inside
        // them.
        SetActivityStart(1f);
        string holderName = NewName();
        // The using ends the second player even when an assert fails.
        using (SecondPlayer holder = new SecondPlayer(holderName))
        {
            // the second player takes an arena from its guard and waits in it
            Assert.NotNull(holder.EnterTown(holderName));
            ServerRole holderRole = mGame.mServer.mRoleServer.FindRole(holderName);
            holder.Run("click arena_button", "wait 5", "click arena_search_button", "wait 30");
            // This runs until the holder's role holds its arena, at most 100 attacks; mArena is
            // checked for null before its holder is read.
            for (int i = 0; i < 100 && (holderRole.mArena == null || holderRole.mArena.mHolder != holderRole); ++i)
            {
                holder.Run("click attack_button", "wait 0.5");
            }
            ServerArena arena = holderRole.mArena;
            Assert.Equal(holderRole, arena.mHolder);
            Assert.Contains("count_des label \"0/5\"", holder.Run("wait 12", "show"));

            // the ranking shows it; a player searches and fights it, both clients seeing the other
            ServerRole role = ToArenaTown(NewName());
            Host.Click("arena_ranking_button");
            Assert.Contains("name label \"" + holderName + "\"", mGame.WaitFor("rank_num label", 2f));
            Host.Click("arena_ranking_window_close_button");
            Assert.NotNull(mGame.WaitFor("arena_search_button", 3f));
            Host.Click("arena_search_button");
            string holderScreen = holder.Run("wait 12", "show");
            Assert.Contains("arena_battle_window", holderScreen);
            Assert.Contains("Lv.1 " + role.mName, holderScreen);
            // When the count down doesn't show in 3 s, the current screen is checked instead of
            // null.
            Assert.Contains("Lv.1 " + holderName, mGame.WaitFor("battle_time_count_down", 3f) ?? Host.Show());
            for (int i = 0; i < 100 && !Host.Show().Contains("arena_attack_result_window"); ++i)
            {
                Host.Click("attack_button");
                // The holder's client waits with each attack, keeping both clients in step.
                holder.Run("wait 0.3");
            }
            Assert.Contains("arena_defense_result_window", holder.Run("wait 2", "show"));
            // The same arena object now has the attacker as holder, and the loser's role no longer
            // points to it.
            Assert.Equal(role, arena.mHolder);
            Assert.Null(holderRole.mArena);

            // the winner holds the arena, the loser is back in the arena town
            Assert.Contains("arena_main_window", holder.Run("wait 10", "show"));
            Assert.NotNull(mGame.WaitFor("count_des label \"0/5\"", 10f));
        }
    }
}
