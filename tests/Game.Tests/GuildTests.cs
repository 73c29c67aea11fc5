/*
 * Tests that drive a running client through Host (clicks, typing and the text that Host.Show and
 * mGame.WaitFor return) and then check both that screen text and the server objects that
 * mGame.mServer holds in the same process. Each test begins from a fresh account and role made
 * with random names, since the GameFixture and its server are shared across the "Game" collection.
 * A second client, SecondPlayer, runs scripted command strings to act as another member. To reach
 * a state quickly, many tests set server fields directly (diamonds, funds, heartbeat or impeach
 * time, auto-accept). They then call ReopenGuild or SendContribution so the client is sent the
 * changed data.
 */
using System;
using Xunit;

// The guilds, in the shared game: guild_button opens the guild list (GuildListWindow) for a role of no guild, where it
// creates one (CreatGuildWindow) or asks to join one; a member's guild_button opens its guild (MyGuildWindow) with the
// info, member, function and chat pages. The other members are second players (SecondPlayer) of the same server.
[Collection("Game")]
public class GuildTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Captured at construction so that Dispose can put back whatever SDK type a test switches to.
    /// Without this, a change would carry over into the next test of the shared collection.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;
    /// <summary>
    /// Static because xUnit builds a new GuildTests for each test, so every test draws from this
    /// one sequence instead of a fresh Random.
    /// </summary>
    static readonly Random msRandom = new Random();

    public GuildTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    // a name no role or guild of this run has, short enough for a guild (CreatGuildWindow: 7 at most)
    static string NewName()
    {
        // Next's upper bound is exclusive, so the number always has six digits: "G" plus
        // 100000..999998 gives exactly 7 characters, e.g. "G482913".
        return "G" + msRandom.Next(100000, 999999).ToString();
    }

    // a new account's new role of that name in the town: the server's role
    ServerRole ToTown(string name)
    {
        // LoginNewAccount's argument is a new random account name; the role name passed in is
        // typed afterwards on the role creation screen.
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 10f));
        // The returned object is the server's live role, so tests can read and set its fields
        // (mDiamond, mGold, mGuild) directly.
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // from the town, the creation of a guild of that name asked: the screen once the top message shows
    string CreateGuild(string guildName, string message)
    {
        // Opening the creation window is skipped when its ok button is already on screen, e.g.
        // after a refused attempt. The same window can then be retyped and resent.
        if (!Host.Show().Contains("creat_guild_ok_button"))
        {
            Host.Click("guild_button");
            Assert.NotNull(mGame.WaitFor("creat_guild_button", 2f));
            Host.Click("creat_guild_button");
            Assert.NotNull(mGame.WaitFor("creat_guild_ok_button", 1f));
        }
        GameFixture.TypeText("creat_guild_window/name_input", guildName);
        Host.Click("creat_guild_ok_button");
        // Null when the message does not appear within 3 seconds, so callers can pass either a
        // success window name or a refusal text.
        return mGame.WaitFor(message, 3f);
    }

    // a new role that leads a new guild, on its member page: the guild's name
    string ToOwnGuild()
    {
        ToTown(NewName());
        string guildName = NewName();
        // The screen that CreateGuild waits for is the base info page, so the role is left inside
        // MyGuildWindow.
        Assert.NotNull(CreateGuild(guildName, "my_guild_base_info_window"));
        return guildName;
    }

    // a second player's new role in the town, in the guild list that its guild_button opens, searching the guild
    static void SearchGuild(SecondPlayer second, string guildName)
    {
        Assert.NotNull(second.EnterTown(NewName()));
        // Each string is one scripted command for the second client; the final "show" makes Run
        // return that client's screen text.
        string screen = second.Run("click guild_button", "wait 2", "type input_search_info " + guildName, "click search_guild_button", "wait 2", "show");
        // The search result must list the guild by its exact name before the callers click apply
        // on it.
        Assert.Contains("guild_name label \"" + guildName + "\"", screen);
    }

    [Fact]
    public void CreatedGuildOpensWithItsLeaderAndCostsDiamonds()
    {
        string name = NewName();
        ServerRole role = ToTown(name);
        string guildName = NewName();
        string screen = CreateGuild(guildName, "my_guild_base_info_window");

        Assert.NotNull(screen);
        Assert.Contains("guild_name label \"" + guildName + "\"", screen);
        Assert.Contains("president_name label \"" + name + "\"", screen);
        // A new guild has just its creator, out of the 20 places shown for this guild.
        Assert.Contains("member_count label \"1/20\"", screen);
        Assert.Contains("guild_position label \"会长\"", screen);
        // WaitForGone returns the screen once the named window has gone, so the creation window
        // must not be in that text.
        Assert.DoesNotContain("creat_guild_window", mGame.WaitForGone("creat_guild_window", 2f));
        // A new role is taken to start with 500 diamonds, and creating a guild costs 100.
        Assert.Equal(500 - 100, role.mDiamond);
        Assert.Equal(guildName, role.mGuild.mName);

        // a guild's member opens the troop window with the guild's team types, two of them of the same types (TeamConfig 19004, 19007)
        Host.Click("close_my_guild_window_button");
        // Reached from the town once MyGuildWindow is closed.
        Host.Click("troop_button");
        Assert.Contains("label label \"创建队伍\"", mGame.WaitFor("create_troop_window", 1f));
        UI.CloseWindow("CreateTroopWindow", true);
    }

    [Fact]
    public void TakenNameAndTooFewDiamondsAreRefused()
    {
        string taken = ToOwnGuild();
        ServerRole role = ToTown(NewName());

        // The creation window stays open after the refusal, and the next CreateGuild call reuses
        // it.
        Assert.Contains("creat_guild_window", CreateGuild(taken, "\"公会名字已被使用\""));
        // 50 is below the 100 that creation costs, so the second try must be refused even with a
        // free name.
        role.mDiamond = 50;
        Assert.Contains("creat_guild_window", CreateGuild(NewName(), "\"钻石不足\""));
        // Neither refusal may attach a guild to the role on the server.
        Assert.Null(role.mGuild);
    }

    [Fact]
    public void LeaderAcceptsAnApplication()
    {
        string guildName = ToOwnGuild();
        Host.Click("guild_member_button");
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            SearchGuild(second, guildName);
            // Without auto-accept the application stays pending, so the applicant stays in the
            // guild list.
            Assert.Contains("申请成功,等待会长同意", second.Run("click apply_jion_guild_button", "wait 2", "show"));

            // The leader's member page shows a new-icon sprite once the application reaches it.
            Assert.NotNull(mGame.WaitFor("new_icon sprite", 3f));
            Host.Click("guild_apply_button");
            Assert.NotNull(mGame.WaitFor("guild_apply_agree_button", 2f));
            Host.Click("guild_apply_agree_button");
            // The returned screen is taken once the join message shows, and it must also mark the
            // application as agreed.
            Assert.Contains("already_agree_icon", mGame.WaitFor("成功加入公会\"", 3f));

            // The applicant's client must switch from the guild list to MyGuildWindow on its own
            // after the leader agrees.
            string screen = second.Run("wait 3", "show");
            Assert.Contains("my_guild_window", screen);
            Assert.Contains("guild_name label \"" + guildName + "\"", screen);
            Assert.DoesNotContain("guild_list_window", screen);
        }
    }

    // a second player's new role that joins the guild (which lets it in at once): its role
    ServerRole JoinGuild(SecondPlayer second, string guildName)
    {
        // With mAutoApply set on the server's guild, the second player's application joins at
        // once, with no leader step.
        mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == guildName).mAutoApply = true;
        SearchGuild(second, guildName);
        Assert.Contains("my_guild_window", second.Run("click apply_jion_guild_button", "wait 3", "show"));
        // Index 1 is the joiner, since the guild held only its leader before; the returned role is
        // the server's live object.
        return mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == guildName).mMemberList[1].mRole;
    }

    // MyGuildWindow closed and opened again: the guild's data asked for again
    void ReopenGuild()
    {
        // Closing and reopening makes the client ask the server for the guild's data again, so
        // fields set directly on the server show up.
        Host.Click("close_my_guild_window_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 1f));
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("my_guild_base_info_window", 2f));
    }

    [Fact]
    public void TitleOfAMemberLevelIsRenamed()
    {
        ToOwnGuild();
        Host.Click("guild_member_button");
        // The member page shows each title as "name(Lv.n)", and the Lv.1 title starts as its
        // default name.
        Assert.NotNull(mGame.WaitFor("title_name label \"Lv.1 称号(Lv.1)\"", 2f));
        Host.Click("guild_level_title_button");
        Assert.Contains("name label \"Lv.3 称号\"", mGame.WaitFor("member_title_modify_button", 2f));
        Host.Click("member_title_modify_button");
        Assert.Contains("des label \"您公会Lv.1成员称号将被改为:\"", mGame.WaitFor("member_title_modify_sure_button", 2f));
        Host.Type("guild_member_title_modify_window/input", "精英");
        // The typed text becomes the new name of the Lv.1 member title on the server.
        Host.Click("member_title_modify_sure_button");

        string screen = mGame.WaitFor("\"成员称号修改成功\"", 3f);
        Assert.Contains("name label \"精英\"", screen);
        // The renamed title must also show on the member list, e.g. "精英(Lv.1)".
        Assert.Contains("title_name label \"精英(Lv.1)\"", mGame.WaitFor("\"精英(Lv.1)\"", 2f));
        Host.Click("guild_member_title_window_close_button");
        // The leader's own guide window must show the leader position and 0/100 exp.
        OpenFunction("common_function_3", "guild_member_title_guide_window");
        Assert.Contains("exp_count label \"0/100\"", mGame.WaitFor("position label \"职位: 会长\"", 2f));
    }

    [Fact]
    public void ElderImpeachesAnAbsentLeader()
    {
        string guildName = NewName();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            Assert.NotNull(second.EnterTown(NewName()));
            // The second player creates the guild and so leads it, then opens the governing
            // details to reach the auto-accept switch.
            second.Run("click guild_button", "wait 2", "click creat_guild_button", "wait 1", "type creat_guild_window/name_input " + guildName,
                "click creat_guild_ok_button", "wait 3", "click guild_govern_button", "wait 1", "click guild_govern_detailed_button", "wait 1");
            // Turning auto-accept on lets the test's role join without the absent leader agreeing.
            string autoApply = second.Run("click guild_auto_apply_button", "click guild_auto_apply_ok_button", "wait 2", "show");
            Assert.Contains("\"修改成功\"", autoApply);
        }
        ServerGuild guild = mGame.mServer.mGuildServer.mGuildList.Find(g => g.mName == guildName);
        Assert.True(guild.mAutoApply);
        // After the using block the leader's client is gone. Its heartbeat, set four days back,
        // makes the leader count as absent.
        guild.GetLeader().mRole.mHeartBeatTime = DateTime.UtcNow.AddDays(-4);

        ServerRole role = ToTown(NewName());
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("search_guild_button", 2f));
        Host.Type("input_search_info", guildName);
        Host.Click("search_guild_button");
        Assert.Contains("guild_name label \"" + guildName + "\"", mGame.WaitFor("reset_search_button", 2f));
        Host.Click("apply_jion_guild_button");
        Assert.NotNull(mGame.WaitFor("my_guild_base_info_window", 3f));
        Host.Click("guild_member_button");
        Assert.NotNull(mGame.WaitFor("guild_impeachment_president_button", 2f));
        Host.Click("guild_impeachment_president_button");
        Assert.NotNull(mGame.WaitFor("guild_impeach_start_button", 2f));
        Host.Click("guild_impeach_start_button");
        // The test's role joined as an ordinary member, so starting an impeachment is refused.
        Assert.NotNull(mGame.WaitFor("\"只有副会长才能发起弹劾\"", 2f));

        // Promoted directly on the server; ReopenGuild then brings the new position to the client.
        guild.GetMember(role).mPosition = (int)GUILD_POSTION.ELDER;
        ReopenGuild();
        Host.Click("guild_member_button");
        Assert.NotNull(mGame.WaitFor("guild_impeachment_president_button", 2f));
        Host.Click("guild_impeachment_president_button");
        Host.Click("guild_impeach_start_button");
        string screen = mGame.WaitFor("guild_impeach_agree_button", 3f);
        // Starting the vote counts the starter's agreement, leaving one member (the absent leader)
        // who has not voted.
        Assert.Contains("agree_count label \"1\"", screen);
        Assert.Contains("surplus_des label \"尚有1人未投票\"", screen);

        // Moving the start time back by more than IMPEACH_TIME lets the vote run out. It is
        // settled when the guild data is next asked for.
        guild.mImpeachTime -= GuildServer.IMPEACH_TIME + 1;
        ReopenGuild();
        Assert.NotNull(mGame.WaitFor("弹劾会长成功", 3f));
        // The impeacher takes over as leader on the server, and the page shows that position.
        Assert.Equal((int)GUILD_POSTION.LEADER, guild.GetMember(role).mPosition);
        Assert.Contains("guild_position label \"会长\"", mGame.WaitFor("guild_govern_button", 2f));
    }

    // a member logs in while another is offline: its data comes (SC_GuildMemberLogin to those that play), it reaches the town
    [Fact]
    public void MemberLogsInWhileAnotherIsOffline()
    {
        string guildName = ToOwnGuild();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            // Disposing the second player leaves a guild member offline for the login that
            // follows.
            JoinGuild(second, guildName);
        }
        // Back at the login window the same client logs in again and, after the role screen, must
        // still reach the town.
        mGame.RestartToLoginWindow();
        Host.Click("login_button");
        Assert.NotNull(mGame.WaitFor("creat_role_ok_button", 10f));
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 10f));
    }

    [Fact]
    public void MemberLeavesButNotTheLeaderOfOthers()
    {
        string guildName = ToOwnGuild();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            ServerRole member = JoinGuild(second, guildName);
            ReopenGuild();
            Host.Click("guild_member_button");
            Assert.NotNull(mGame.WaitFor("name label \"" + member.mName + "\"", 2f));
            // The leader tries to leave first. That is refused, and the guild keeps both members.
            Host.Click("guild_leave_button");
            Assert.Contains("des label \"离开公会后, 当天不能再加入公会\"", mGame.WaitFor("guild_leave_ok_button", 2f));
            Host.Click("guild_leave_ok_button");
            Assert.NotNull(mGame.WaitFor("\"会长不能离开公会\"", 2f));

            // The member's own leave goes through: its client drops MyGuildWindow and the server
            // clears its guild.
            string screen = second.Run("click guild_member_button", "wait 2", "click guild_leave_button", "wait 2", "click guild_leave_ok_button", "wait 2", "show");
            Assert.Contains("退出公会成功", screen);
            Assert.Contains("main_window", screen);
            Assert.DoesNotContain("my_guild_window", screen);
            Assert.Null(member.mGuild);
            // The member's name must disappear from the leader's still open member page.
            Assert.NotNull(mGame.WaitForGone("name label \"" + member.mName + "\"", 3f));
        }
    }

    // the member list's head (ClickHeadPopupListWindow): the leader makes a member vice-leader (CS_SetGuildPosition),
    // who may start an impeachment then, and kicks it (CS_KickGuildMember); the member's client shows what it hears
    [Fact]
    public void LeaderAppointsAndKicksAMember()
    {
        string guildName = ToOwnGuild();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            ServerRole member = JoinGuild(second, guildName);
            ReopenGuild();
            Host.Click("guild_member_button");
            Assert.NotNull(mGame.WaitFor("name label \"" + member.mName + "\"", 2f));
            // "#2" picks the second head icon of the member list, the joiner's line after the
            // leader's own.
            Host.Click("member_item(Clone)/member_info/player_head_icon_button#2");
            Assert.Contains("popup_guild_kick_button", mGame.WaitFor("popup_guild_elder_button", 1f));
            Host.Click("popup_guild_elder_button");
            Assert.NotNull(mGame.WaitFor("成功设置 " + member.mName + " 为副会长\"", 3f));
            Assert.Contains("您已成为 " + guildName + " 公会副会长", second.Run("wait 2", "show"));
            // Now vice-leader, the member may open the impeachment, but the leader is present, so
            // it is refused.
            Assert.Contains("\"现在不能弹劾会长\"", second.Run("click guild_member_button", "wait 2", "click guild_impeachment_president_button",
                "wait 2", "click guild_impeach_start_button", "wait 2", "show"));

            Host.Click("member_item(Clone)/member_info/player_head_icon_button#2");
            // For a vice-leader the popup offers the normal-member button where it offered
            // vice-leader before.
            Assert.NotNull(mGame.WaitFor("popup_guild_normal_button", 1f));
            Host.Click("popup_guild_kick_button");
            string screen = second.Run("wait 2", "show");
            Assert.Contains("你被踢出公会", screen);
            Assert.DoesNotContain("my_guild_window", screen);
            Assert.Null(member.mGuild);

            // The kick event is sent directly with the kicked role's id, which no longer belongs
            // to the guild, so the server refuses it.
            Logic.tEvent kick = Net.StartEvent("CS_KickGuildMember");
            kick.set("PLAYER_ID", member.mDBID);
            kick.Start();
            Assert.NotNull(mGame.WaitFor("\"对方不是本公会成员\"", 3f));
        }
    }

    // the guild of the playing role (the test's own)
    ServerGuild OwnGuild(string guildName)
    {
        // Looks the guild up by name in the server's list; the name is the random one from
        // creation.
        return mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == guildName);
    }

    // the function page's function of that grid item opened
    void OpenFunction(string item, string window)
    {
        Host.Click("guild_function_button");
        Assert.NotNull(mGame.WaitFor("my_guild_function_info_window", 2f));
        // Each function of the grid is a child item whose detail button opens its window or page.
        Host.Click(item + "/guild_function_detail_button");
        Assert.NotNull(mGame.WaitFor(window, 2f));
    }

    [Fact]
    public void LeaderChangesTheNoticeAndTheIcon()
    {
        string guildName = ToOwnGuild();
        Host.Click("guild_edit_notice_button");
        Assert.NotNull(mGame.WaitFor("guild_edit_notice_ok_button", 2f));
        Host.Type("notice_input", "欢迎各位英雄");
        Host.Click("guild_edit_notice_ok_button");
        Assert.NotNull(mGame.WaitFor("notice_des label \"欢迎各位英雄\"", 3f));

        Host.Click("guild_change_icon_button");
        // The icon selection opens on the guild's current icon, 3.
        Assert.Contains("guild_icon sprite \"3\"", mGame.WaitFor("guild_select_icon_ok_button", 2f));
        Host.Click("icon_node(Clone)/guild_select_icon_button");
        Host.Click("guild_select_icon_ok_button");
        // Selecting the first icon node sets icon 2, shown after the success message and stored on
        // the server guild.
        Assert.Contains("guild_icon sprite \"2\"", mGame.WaitFor("\"修改成功\"", 3f));
        Assert.Equal("欢迎各位英雄", OwnGuild(guildName).mNotice);
        Assert.Equal(2, OwnGuild(guildName).mIcon);
    }

    [Fact]
    public void DailySignGivesItsAwardOnce()
    {
        ServerRole role = ToTown(NewName());
        // Waiting for the sign button keeps the role on the base info page, where signing happens.
        CreateGuild(NewName(), "guild_sign_button");
        int gold = role.mGold;
        Host.Click("guild_sign_button");

        // Signing pays 1000 gold, seen both in the reward window and on the server role.
        Assert.NotNull(mGame.WaitFor("reward_item_count label \"1000\"", 3f));
        Assert.Equal(gold + 1000, role.mGold);
        // A second sign on the same day is refused, and the gold stays at one award.
        Host.Click("guild_sign_button");
        Assert.NotNull(mGame.WaitFor("\"今天已经签过到,请明天再来\"", 2f));
        Assert.Equal(gold + 1000, role.mGold);
    }

    [Fact]
    public void WarReadinessIsPaidFromTheFunds()
    {
        string guildName = ToOwnGuild();
        Host.Click("guild_fight_state_button");
        Assert.Contains("des_text label \"公会成员攻击+5%\"", mGame.WaitFor("guild_fight_ok_button", 2f));
        Host.Click("guild_fight_ok_button");
        // The funds of a new guild do not cover war readiness.
        Assert.NotNull(mGame.WaitFor("\"公会资金不足\"", 2f));
        Host.Click("guild_fight_cancel_button");

        // 120 funds are enough: the cost is 50, which leaves the 70 checked below.
        OwnGuild(guildName).mFunds = 120;
        ReopenGuild();
        Host.Click("guild_fight_state_button");
        Assert.NotNull(mGame.WaitFor("guild_fight_ok_button", 2f));
        Host.Click("guild_fight_ok_button");
        string screen = mGame.WaitFor("\"战备状态已开启\"", 3f);
        Assert.Contains("fight_state label \"已激活\"", screen);
        Assert.Contains("capital_count label \"70\"", screen);
        Assert.True(OwnGuild(guildName).mWar);
    }

    [Fact]
    public void DonationsOnceADayRaiseTheGuildALevel()
    {
        string guildName = ToOwnGuild();
        OpenFunction("common_function_1", "guild_donate_window");
        // Each of the three donation tiers can be used once a day, in any order.
        foreach (string donate in new string[] { "donate_1", "donate_2", "donate_3" })
        {
            Host.Click(donate + "/guild_donate_button");
            Assert.NotNull(mGame.WaitFor("\"捐赠成功\"", 5f));
        }
        Host.Click("donate_1/guild_donate_button");
        Assert.NotNull(mGame.WaitFor("\"今天已经捐赠过了\"", 10f));
        // After the three donations the guild holds 1400 funds and 140 of the 100 exp that level 1
        // needs.
        Assert.Equal(1400, OwnGuild(guildName).mFunds);

        Host.Click("guild_donate_window_close_button");
        ReopenGuild();
        Assert.Contains("exp_text label \"140/100\"", mGame.WaitFor("guild_upgrate_button", 2f));
        Host.Click("guild_upgrate_button");
        // The upgrade costs 200 funds, so the funds go from 1400 to 1200 and the level from 1 to
        // 2.
        Assert.Contains("need_capital_count label \"[ffd237]200\"", mGame.WaitFor("guild_upgrate_ok_button", 2f));
        Host.Click("guild_upgrate_ok_button");
        string screen = mGame.WaitFor("\"升级成功\"", 3f);
        Assert.Contains("guild_level_small label \"2\"", screen);
        Assert.Equal(2, OwnGuild(guildName).mLevel);
        Assert.Equal(1200, OwnGuild(guildName).mFunds);
    }

    [Fact]
    public void SkillIsRaisedWithTheFundsUpToTheGuildLevel()
    {
        string guildName = ToOwnGuild();
        // 500 funds: one skill level costs 100, which leaves the 400 shown.
        OwnGuild(guildName).mFunds = 500;
        ReopenGuild();
        // The skill's level cap is 2 here, shown as (0/2).
        OpenFunction("common_function_0", "skill_name_des label \"公会攻击 (0/2)\"");
        Host.Click("guild_skill_upgrate_button");

        string screen = mGame.WaitFor("level label \"1/2\"", 3f);
        Assert.Contains("total_count label \"400\"", screen);
        // The warning shows the guild level needed for the next skill level.
        Assert.Contains("warning_des label \"需要公会2级\"", screen);
        // The server's skill map keeps 101 under skill 1 after one raise.
        Assert.Equal(101, OwnGuild(guildName).mSkillMap[1]);
        Host.Click("guild_skill_back_button");
        Assert.NotNull(mGame.WaitFor("my_guild_function_info_window", 2f));
    }

    [Fact]
    public void FestivalCakeAwardsTheMembersUnlessDiamondsLack()
    {
        ServerRole role = ToTown(NewName());
        // With the role still on the base info page, the activity grid item opens the cake page.
        CreateGuild(NewName(), "guild_sign_button");
        OpenFunction("activity_function_0", "guild_cake_buy_button");
        Host.Click("guild_cake_buy_button");
        Assert.NotNull(mGame.WaitFor("message_with_sprite_ok_button", 2f));
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("reward_item_count label \"5000\"", 3f));
        // 500 start diamonds, minus 100 for the guild, minus 50 for the cake.
        Assert.Equal(500 - 100 - 50, role.mDiamond);

        // 10 diamonds are below the 50 the cake costs.
        role.mDiamond = 10;
        Host.Click("guild_cake_buy_button");
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 3f));
    }

    [Fact]
    public void GuildChatReachesEveryMemberButNotOthers()
    {
        string guildName = ToOwnGuild();
        Host.Click("guild_chat_button");
        Assert.NotNull(mGame.WaitFor("guild_chat_send_button", 2f));
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            JoinGuild(second, guildName);
            Host.Type("my_guild_chat_info_window/input", "大家好");
            Host.Click("guild_chat_send_button");
            // A line sent to the guild chat also comes back to the sender.
            Assert.NotNull(mGame.WaitFor("text label \"大家好\"", 3f));

            // The joiner sees the leader's earlier line and its own reply, and the leader's client
            // receives that reply too.
            string screen = second.Run("click guild_chat_button", "wait 2", "type my_guild_chat_info_window/input 你好会长",
                "click guild_chat_send_button", "wait 2", "show");
            Assert.Contains("text label \"大家好\"", screen);
            Assert.Contains("text label \"你好会长\"", screen);
            Assert.NotNull(mGame.WaitFor("text label \"你好会长\"", 3f));
        }
    }

    // the leader's invitation from the head of a player's chat line (ClickHeadPopupListWindow, CS_GuildInviteMember): the
    // invited player's client asks it (SC_GuildInviteMember, AutoTweenMessageWindow) and its yes joins it to the guild
    [Fact]
    public void InvitedPlayerJoinsOnceAndNoMore()
    {
        string guildName = ToOwnGuild();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            string name = NewName();
            Assert.NotNull(second.EnterTown(name));
            ServerRole invited = mGame.mServer.mRoleServer.FindRole(name);
            // Opening the chat window is what switch_button does here, for the second player as
            // for the test's client.
            second.Run("click switch_button", "wait 1", "type chat_input hello", "click chat_send_button", "wait 1");
            Host.Click("close_my_guild_window_button");
            Host.Click("switch_button");
            Assert.NotNull(mGame.WaitFor("chat_text_button label \"hello\"", 2f));
            // The head icon of the chat line opens the popup whose invite button sends the
            // invitation.
            Host.Click("chat_slot/player_head_icon_button");
            Assert.NotNull(mGame.WaitFor("popup_guild_invite_button", 1f));
            Host.Click("popup_guild_invite_button");
            Assert.Contains("邀请你加入公会", second.Run("wait 2", "show"));
            // Agreeing in the message window joins the invited role to the guild on the server.
            Assert.Contains("申请加入公会成功", second.Run("click tween_meesage_ok_button", "wait 2", "show"));
            Assert.Equal(guildName, invited.mGuild.mName);

            // A second invite for a role that is already a member is refused.
            Logic.tEvent invite = Net.StartEvent("CS_GuildInviteMember");
            invite.set("PLAYER_ID", invited.mDBID);
            invite.Start();
            Assert.NotNull(mGame.WaitFor("\"已经是公会成员\"", 3f));
        }
    }

    [Fact]
    public void GuildShopSellsForContribution()
    {
        ServerRole role = ToTown(NewName());
        CreateGuild(NewName(), "guild_sign_button");
        OpenFunction("common_function_1", "guild_donate_window");
        Host.Click("donate_1/guild_donate_button");
        Assert.NotNull(mGame.WaitFor("\"捐赠成功\"", 5f));
        Host.Click("guild_donate_window_close_button");
        // The shop page is recognised by a good priced at 20 contribution.
        OpenFunction("common_function_4", "label_price label \"20\"");
        Host.Click("goods/right_slot_btn");
        Assert.NotNull(mGame.WaitFor("shop_buy_window", 1f));
        Host.Click("buy_btn");
        // One donation gives less than the 20 contribution the good costs.
        Assert.NotNull(mGame.WaitFor("\"公会贡献不足\"", 8f));

        // 25 contribution set on the server and pushed to the client. Buying then leaves 25 - 20 =
        // 5.
        role.mGuildContribution = 25;
        mGame.mServer.mGuildServer.SendContribution(role);
        // The buy window may have closed after the refusal, so it is opened again only when its
        // button is gone.
        if (!Host.Show().Contains("buy_btn"))
        {
            Host.Click("goods/right_slot_btn");
            Assert.NotNull(mGame.WaitFor("buy_btn", 1f));
        }
        Host.Click("buy_btn");
        Assert.NotNull(mGame.WaitFor("\"购买成功\"", 3f));
        Assert.Equal(5, role.mGuildContribution);
        // The bought good is counted in the role's items on the server.
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 14001));
    }

    [Fact]
    public void FragmentAskedForIsGivenByAnotherMember()
    {
        string name = NewName();
        ServerRole role = ToTown(name);
        string guildName = NewName();
        CreateGuild(guildName, "guild_sign_button");
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            ServerRole member = JoinGuild(second, guildName);
            OpenFunction("common_function_2", "guild_request_donate_frangment_button");
            Host.Click("guild_request_donate_frangment_button");
            // The selection shows 40 of the fragment against the 10 needed to ask for it.
            Assert.Contains("count label \"40/10\"", mGame.WaitFor("guild_donate_select_button", 2f));
            Host.Click("guild_donate_select_button");
            Assert.Contains("name label \"[e6d7eb]小火龙\"", mGame.WaitFor("donate_tip_ok_button", 2f));
            Host.Click("donate_tip_ok_button");
            // The open request is marked as the asker's own and starts at 0 of 5 gifts.
            Assert.Contains("progress_des label \"0/5\"", mGame.WaitFor(name + "(自己)", 3f));
            Host.Click("guild_request_donate_frangment_button");
            // A second request is refused while one is still open.
            Assert.NotNull(mGame.WaitFor("\"您有碎片正在请求捐赠中,本次请求结束后再来请求\"", 2f));

            string screen = second.Run("click guild_function_button", "wait 2", "click common_function_2/guild_function_detail_button", "wait 2",
                "click guild_donate_frangment_button", "wait 3", "show");
            // The other member's gift moves the progress to 1/5 and gives that member 10
            // contribution.
            Assert.Contains("progress_des label \"1/5\"", screen);
            Assert.Contains("公会贡献 +10", screen);
            // One fragment moves from the giver (40 to 39) to the asker (40 to 41).
            Assert.Equal(39, mGame.mServer.mRoleServer.GetItemCount(member, 12211));
            Assert.Equal(41, mGame.mServer.mRoleServer.GetItemCount(role, 12211));
            // A pause lets the changed item count reach the client's own data before it is
            // checked.
            Host.Wait(1f);
            Assert.Equal(41, CharacterGameData.Self.mRoleItemData.GetItemCountByID(12211));
        }
    }
}
