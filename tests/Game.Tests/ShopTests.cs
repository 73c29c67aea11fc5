using System;
using Xunit;

// The shop, in the shared game: the main window's shop button opens the shop (ShopWindow) with its child shops and
// goods (Shop), a goods' buy window (ShopBuyWindow) buys: the server takes the price and puts the item in the bag; it
// refuses what the role can't pay and what is past the goods' count; the mystery shop's goods are drawn anew by hand
[Collection("Game")]
public class ShopTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// xUnit builds the class for each test, so this saves the SDK type per test and Dispose puts
    /// it back.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public ShopTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Both windows are closed so the next test in the shared game starts from the town.
        UI.CloseWindow("ShopBuyWindow", true);
        UI.CloseWindow("ShopWindow", true);
    }

    // a new role in the town, its shop open: the server's role
    ServerRole ToShop()
    {
        // A new account and role each time, so no gold, diamonds or items carry over from another
        // test.
        string name = "S" + Guid.NewGuid().ToString("N").Substring(0, 7);
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        Host.Click("shop_button");
        // Waits for the first goods' label so Buy's clicks find the goods.
        Assert.NotNull(mGame.WaitFor("label_name label \"[73ff0a]经验药水\"", 2f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    void Buy(string goods, string countButton)
    {
        Host.Click(goods + "/right_slot_btn");
        Assert.NotNull(mGame.WaitFor("shop_buy_window", 1f));
        if (countButton != null)
        {
            Host.Click(countButton);
        }
        Host.Click("buy_btn");
    }

    [Fact]
    public void GoodsBoughtArePaidForAndComeToTheBag()
    {
        ServerRole role = ToShop();
        Buy("goods", "add_btn");

        string screen = mGame.WaitFor("\"购买成功\"", 2f);
        Assert.NotNull(screen);
        // The starting 100000 gold less two goods at 1000 each; the add button took the count from
        // 1 to 2.
        Assert.Equal(100000 - 2 * 1000, role.mGold);
        Assert.Equal(2, mGame.mServer.mRoleServer.GetItemCount(role, 14001));
        Assert.Equal(2, CharacterGameData.Self.mRoleItemData.GetItemCountByID(14001));
        // 98000 is shown cut down to whole ten-thousands: "9万".
        Assert.Contains("gold_num label \"9万\"", mGame.WaitFor("gold_num label \"9万\"", 1f));
    }

    [Fact]
    public void GoodsPastTheirCountOrTheRolesGoldAreRefused()
    {
        ServerRole role = ToShop();
        Buy("goods(Clone)", "max_btn");
        Assert.NotNull(mGame.WaitFor("\"购买成功\"", 2f));
        // Max buys the goods' whole count of 5, at 20 diamonds each out of 500.
        Assert.Equal(500 - 5 * 20, role.mDiamond);

        // One more, past the count of 5, is refused, and the bag still holds 5.
        Buy("goods(Clone)", null);
        Assert.NotNull(mGame.WaitFor("\"超出可购买的数量1个\"", 2f));
        Assert.Equal(5, mGame.mServer.mRoleServer.GetItemCount(role, 14002));

        // Set on the server only, below the price of 1000; 14001 was never bought in this test, so
        // the count stays 0.
        role.mGold = 500;
        Buy("goods", null);
        Assert.NotNull(mGame.WaitFor("\"金币不足\"", 2f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 14001));
    }

    [Fact]
    public void MysteryShopsGoodsAreDrawnAnewTheFirstTimeFreeThenForDiamonds()
    {
        ServerRole role = ToShop();
        Host.Click("left_slot(Clone)/left_slot_btn");
        string screen = mGame.WaitFor("label_describe_refresh label \"每两小时刷新一次商品\"", 2f);
        Assert.NotNull(screen);
        // The label shows one free refresh left.
        Assert.Contains("label_count label \"1\"", screen);

        Host.Click("manual_refresh_btn");
        // The first manual refresh is free and its button then shows 20; the second costs those 20
        // diamonds.
        Assert.NotNull(mGame.WaitFor("label_num label \"20\"", 2f));
        Assert.Equal(500, role.mDiamond);
        Host.Click("manual_refresh_btn");
        Assert.NotNull(mGame.WaitFor("\"本次刷新消耗20钻石\"", 2f));
        Assert.Equal(480, role.mDiamond);
        Assert.Equal(2, role.mShopRefreshCount);
    }
}
