using System;
using Xunit;

// The rankings, in the shared game: the main window's ranking_button opens RankingWindow on the level ranking that
// the server computes from the roles it keeps, the role's own place marked; its pages ask for the others; a guild's
// window (MyGuildBaseInfoWindow) opens the guild rankings (CS_GuildRank: by level, by the guild stages' progress)
[Collection("Game")]
public class RankingTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public RankingTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        Host.Click("ranking_window/close_button");
    }

    [Fact]
    public void LevelRankingPutsTheHighestRoleFirst()
    {
        string name = "K" + Guid.NewGuid().ToString("N").Substring(0, 7);
        ServerRole role = mGame.EnterTown(name);
        // The level is set on the server's role, so this role tops the level ranking.
        role.mLevel = 1000;
        Host.Click("ranking_button");
        string screen = mGame.WaitFor("num label \"Lv.1000\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("self_rank label \"1\"", screen);
        Assert.Contains("title_num label \"等级\"", screen);
        Assert.Contains("self_bg sprite \"\"", screen);
        Assert.Contains("name label \"" + name + "\"", screen);

        // The second ranking type lists by fight power, and the role shows there too.
        Host.Click("type(Clone)/rank_type_button");
        screen = mGame.WaitFor("title_num label \"战斗力\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("name label \"" + name + "\"", screen);
    }

    [Fact]
    public void GuildWindowOpensTheGuildRanking()
    {
        ServerRole role = mGame.EnterTown("K" + Guid.NewGuid().ToString("N").Substring(0, 7));
        // The guild name is "K" and 5 hex digits, shorter than the role names.
        string guildName = "K" + Guid.NewGuid().ToString("N").Substring(0, 5);
        Host.Click("guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_button", 2f));
        Host.Click("creat_guild_button");
        Assert.NotNull(mGame.WaitFor("creat_guild_ok_button", 1f));
        GameFixture.TypeText("creat_guild_window/name_input", guildName);
        Host.Click("creat_guild_ok_button");
        Assert.NotNull(mGame.WaitFor("guild_ranking_button", 3f));
        Host.Click("guild_ranking_button");
        string screen = mGame.WaitFor("name label \"" + guildName + "\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("title_name label \"公会名\"", screen);
        Assert.Contains("self_name label \"" + guildName + "\"", screen);

        // the guild stages' ranking: the guilds by their progress (GuildStageServer)
        role.mGuild.mStageClearMap[16001] = 1000;
        Host.Click("rank_type_button#5");
        // The indentation matches how the window's dump nests one guild row's labels.
        screen = mGame.WaitFor("name label \"" + guildName + "\"\n            occupation label \"1\"\n            num label \"1000\"", 2f);
        Assert.Contains("title_num label \"副本进度\"", screen);
        Assert.Contains("self_rank label \"1\"", screen);
        Assert.Contains("self_num label \"1000\"", screen);
    }
}
