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

            Assert.NotNull(mGame.WaitFor("申请加入公会\"", 3f));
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
}
