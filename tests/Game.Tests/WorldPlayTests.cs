using System;
using Xunit;

// World play, in the shared game: the gold mine of the main window's add-gold button (GoldMineWindow: gold dug for the
// diamonds of the day's dig, refused without them or past the day's digs)
[Collection("Game")]
public class WorldPlayTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public WorldPlayTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        UI.CloseWindow("GoldMineWindow", true);
    }

    static string NewName()
    {
        return "W" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    [Fact]
    public void GoldMineDigsGoldForDiamonds()
    {
        ServerRole role = mGame.EnterTown(NewName());
        Host.Click("add_gold_button");
        Assert.NotNull(mGame.WaitFor("count label \"3/3\"", 2f));
        Host.Click("gold_mine_button");

        string screen = mGame.WaitFor("恭喜您挖到", 2f);
        Assert.NotNull(screen);
        Assert.Contains("count label \"2/3\"", screen);
        Assert.Contains("cost_count label \"20\"", screen);
        Assert.Equal(500 - 10, role.mDiamond);
        Assert.True(role.mGold >= 100000 + 10000);
        Assert.Equal(1, CharacterGameData.Self.mRoleBaseData.mGoldMineCount);
    }

    [Fact]
    public void GoldMineRefusesADigWithoutDiamondsOrPastTheDaysDigs()
    {
        ServerRole role = mGame.EnterTown(NewName());
        Host.Click("add_gold_button");
        Assert.NotNull(mGame.WaitFor("count label \"3/3\"", 2f));
        Host.Click("gold_mine_button");
        Assert.NotNull(mGame.WaitFor("count label \"2/3\"", 2f));

        // the client still counts the diamonds it was told of
        role.mDiamond = 5;
        Host.Wait(1f);
        Host.Click("gold_mine_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        Assert.Equal(1, role.mGoldMineCount);

        role.mDiamond = 500;
        role.mGoldMineCount = 3;
        Host.Click("gold_mine_button");
        Assert.NotNull(mGame.WaitFor("\"今日次数已用完\"", 2f));
        Assert.Equal(500, role.mDiamond);
    }
}
