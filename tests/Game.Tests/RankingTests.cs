using System;
using Xunit;

// The rankings, in the shared game: the main window's ranking_button opens RankingWindow on the level ranking that
// the server computes from the roles it keeps, the role's own place marked; its pages ask for the others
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
        role.mLevel = 1000;
        Host.Click("ranking_button");
        string screen = mGame.WaitFor("num label \"Lv.1000\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("self_rank label \"1\"", screen);
        Assert.Contains("title_num label \"等级\"", screen);
        Assert.Contains("self_bg sprite \"\"", screen);
        Assert.Contains("name label \"" + name + "\"", screen);

        Host.Click("type(Clone)/rank_type_button");
        screen = mGame.WaitFor("title_num label \"战斗力\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("name label \"" + name + "\"", screen);
    }
}
