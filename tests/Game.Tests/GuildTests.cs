using System;
using Xunit;

// The guilds, in the shared game: guild_button opens the guild list (GuildListWindow) for a role of no guild, where it
// creates one (CreatGuildWindow) or asks to join one; a member's guild_button opens its guild (MyGuildWindow) with the
// info, member, function and chat pages. The other members are second players (SecondPlayer) of the same server.
[Collection("Game")]
public class GuildTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;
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
        return "G" + msRandom.Next(100000, 999999).ToString();
    }

    // a new account's new role of that name in the town: the server's role
    ServerRole ToTown(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(NewName()));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_button", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // from the town, the creation of a guild of that name asked: the screen once the top message shows
    string CreateGuild(string guildName, string message)
    {
        if (!Host.Show().Contains("creat_guild_ok_button"))
        {
            Host.Click("guild_button");
            Assert.NotNull(mGame.WaitFor("creat_guild_button", 2f));
            Host.Click("creat_guild_button");
            Assert.NotNull(mGame.WaitFor("creat_guild_ok_button", 1f));
        }
        GameFixture.TypeText("creat_guild_window/name_input", guildName);
        Host.Click("creat_guild_ok_button");
        return mGame.WaitFor(message, 3f);
    }

    // a new role that leads a new guild, on its member page: the guild's name
    string ToOwnGuild()
    {
        ToTown(NewName());
        string guildName = NewName();
        Assert.NotNull(CreateGuild(guildName, "my_guild_base_info_window"));
        return guildName;
    }

    // a second player's new role in the town, in the guild list that its guild_button opens, searching the guild
    static void SearchGuild(SecondPlayer second, string guildName)
    {
        Assert.NotNull(second.EnterTown(NewName()));
        string screen = second.Run("click guild_button", "wait 2", "type input_search_info " + guildName, "click search_guild_button", "wait 2", "show");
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
        Assert.Contains("member_count label \"1/20\"", screen);
        Assert.Contains("guild_position label \"会长\"", screen);
        Assert.DoesNotContain("creat_guild_window", mGame.WaitForGone("creat_guild_window", 2f));
        Assert.Equal(500 - 100, role.mDiamond);
        Assert.Equal(guildName, role.mGuild.mName);
    }

    [Fact]
    public void TakenNameAndTooFewDiamondsAreRefused()
    {
        string taken = ToOwnGuild();
        ServerRole role = ToTown(NewName());

        Assert.Contains("creat_guild_window", CreateGuild(taken, "\"公会名字已被使用\""));
        role.mDiamond = 50;
        Assert.Contains("creat_guild_window", CreateGuild(NewName(), "\"钻石不足\""));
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
            Assert.Contains("申请成功,等待会长同意", second.Run("click apply_jion_guild_button", "wait 2", "show"));

            Assert.NotNull(mGame.WaitFor("new_icon sprite", 3f));
            Host.Click("guild_apply_button");
            Assert.NotNull(mGame.WaitFor("guild_apply_agree_button", 2f));
            Host.Click("guild_apply_agree_button");
            Assert.Contains("already_agree_icon", mGame.WaitFor("成功加入公会\"", 3f));

            string screen = second.Run("wait 3", "show");
            Assert.Contains("my_guild_window", screen);
            Assert.Contains("guild_name label \"" + guildName + "\"", screen);
            Assert.DoesNotContain("guild_list_window", screen);
        }
    }

    // a second player's new role that joins the guild (which lets it in at once): its role
    ServerRole JoinGuild(SecondPlayer second, string guildName)
    {
        mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == guildName).mAutoApply = true;
        SearchGuild(second, guildName);
        Assert.Contains("my_guild_window", second.Run("click apply_jion_guild_button", "wait 3", "show"));
        return mGame.mServer.mGuildServer.mGuildList.Find(guild => guild.mName == guildName).mMemberList[1].mRole;
    }

    // MyGuildWindow closed and opened again: the guild's data asked for again
    void ReopenGuild()
    {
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
        Assert.NotNull(mGame.WaitFor("title_name label \"Lv.1 称号(Lv.1)\"", 2f));
        Host.Click("guild_level_title_button");
        Assert.Contains("name label \"Lv.3 称号\"", mGame.WaitFor("member_title_modify_button", 2f));
        Host.Click("member_title_modify_button");
        Assert.Contains("des label \"您公会Lv.1成员称号将被改为:\"", mGame.WaitFor("member_title_modify_sure_button", 2f));
        Host.Type("guild_member_title_modify_window/input", "精英");
        Host.Click("member_title_modify_sure_button");

        string screen = mGame.WaitFor("\"成员称号修改成功\"", 3f);
        Assert.Contains("name label \"精英\"", screen);
        Assert.Contains("title_name label \"精英(Lv.1)\"", mGame.WaitFor("\"精英(Lv.1)\"", 2f));
    }

    [Fact]
    public void ElderImpeachesAnAbsentLeader()
    {
        string guildName = NewName();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            Assert.NotNull(second.EnterTown(NewName()));
            second.Run("click guild_button", "wait 2", "click creat_guild_button", "wait 1", "type creat_guild_window/name_input " + guildName,
                "click creat_guild_ok_button", "wait 3", "click guild_govern_button", "wait 1", "click guild_govern_detailed_button", "wait 1");
            string autoApply = second.Run("click guild_auto_apply_button", "click guild_auto_apply_ok_button", "wait 2", "show");
            Assert.Contains("\"修改成功\"", autoApply);
        }
        ServerGuild guild = mGame.mServer.mGuildServer.mGuildList.Find(g => g.mName == guildName);
        Assert.True(guild.mAutoApply);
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
        Assert.NotNull(mGame.WaitFor("\"只有副会长才能发起弹劾\"", 2f));

        guild.GetMember(role).mPosition = (int)GUILD_POSTION.ELDER;
        ReopenGuild();
        Host.Click("guild_member_button");
        Assert.NotNull(mGame.WaitFor("guild_impeachment_president_button", 2f));
        Host.Click("guild_impeachment_president_button");
        Host.Click("guild_impeach_start_button");
        string screen = mGame.WaitFor("guild_impeach_agree_button", 3f);
        Assert.Contains("agree_count label \"1\"", screen);
        Assert.Contains("surplus_des label \"尚有1人未投票\"", screen);

        guild.mImpeachTime -= GuildServer.IMPEACH_TIME + 1;
        ReopenGuild();
        Assert.NotNull(mGame.WaitFor("弹劾会长成功", 3f));
        Assert.Equal((int)GUILD_POSTION.LEADER, guild.GetMember(role).mPosition);
        Assert.Contains("guild_position label \"会长\"", mGame.WaitFor("guild_govern_button", 2f));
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
            Host.Click("guild_leave_button");
            Assert.Contains("des label \"离开公会后, 当天不能再加入公会\"", mGame.WaitFor("guild_leave_ok_button", 2f));
            Host.Click("guild_leave_ok_button");
            Assert.NotNull(mGame.WaitFor("\"会长不能离开公会\"", 2f));

            string screen = second.Run("click guild_member_button", "wait 2", "click guild_leave_button", "wait 2", "click guild_leave_ok_button", "wait 2", "show");
            Assert.Contains("退出公会成功", screen);
            Assert.Contains("main_window", screen);
            Assert.DoesNotContain("my_guild_window", screen);
            Assert.Null(member.mGuild);
            Assert.NotNull(mGame.WaitForGone("name label \"" + member.mName + "\"", 3f));
        }
    }

    // the requests that no window of the game sends, sent as it would: the leader's CS_SetGuildPosition and
    // CS_KickGuildMember; the member's client shows what it hears
    [Fact]
    public void LeaderAppointsAndKicksAMember()
    {
        string guildName = ToOwnGuild();
        using (SecondPlayer second = new SecondPlayer(NewName()))
        {
            ServerRole member = JoinGuild(second, guildName);
            Logic.tEvent appoint = Net.StartEvent("CS_SetGuildPosition");
            appoint.set("PLAYER_ID", member.mDBID);
            appoint.set("POSITION", (int)GUILD_POSTION.ELDER);
            appoint.Start();
            Assert.NotNull(mGame.WaitFor(member.mName + " 成为公会副会长\"", 3f));
            Assert.Contains("您已成为 " + guildName + " 公会副会长", second.Run("wait 2", "show"));

            Logic.tEvent kick = Net.StartEvent("CS_KickGuildMember");
            kick.set("PLAYER_ID", member.mDBID);
            kick.Start();
            string screen = second.Run("wait 2", "show");
            Assert.Contains("你被踢出公会", screen);
            Assert.DoesNotContain("my_guild_window", screen);
            Assert.Null(member.mGuild);

            kick = Net.StartEvent("CS_KickGuildMember");
            kick.set("PLAYER_ID", member.mDBID);
            kick.Start();
            Assert.NotNull(mGame.WaitFor("\"对方不是本公会成员\"", 3f));
        }
    }
}
