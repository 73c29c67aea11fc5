using System;
using System.Text.RegularExpressions;
using Xunit;

// The handbooks, in the shared game: the equipment handbook (EquipHandbookWindow) from the bag's button, every
// handbook equipment of EquipConfig by its quality, weapons by their kind and the rest by EquipGroupConfig, those the
// role holds marked, each one's tips; the fashion handbook (HandBooksWindow) from the fashion window, every fashion by
// its quality, the suits together
[Collection("Game")]
public class HandbookTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// The SDK type found at construction is put back in Dispose, so the next test of the shared
    /// game starts with it.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public HandbookTests(GameFixture game)
    {
        mGame = game;
    }

    /// <summary>
    /// Each window a test may have left open is closed by its own close button.
    /// </summary>
    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        Host.Click("close_hand_books_button");
        Host.Click("close_handbook_button");
        Host.Click("close_role_equip_window_button");
    }

    // a new account with a new warrior, in the town: the role
    ServerRole ToTown()
    {
        // The name is "H" and the first 7 hex digits of a new Guid, 8 characters in all, so no
        // earlier role of the shared server has it.
        string name = "H" + Guid.NewGuid().ToString("N").Substring(0, 7);
        Assert.NotNull(mGame.LoginNewAccount(name));
        Host.Click("select_fighter/creat_role_icon_button");
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    [Fact]
    public void EquipHandbookShowsEveryHandbookEquipmentWithThoseTheRoleHoldsMarked()
    {
        ServerRole role = ToTown();
        // This is the one equipment the role holds, and so the one have_info the screen may show.
        mGame.mServer.mEquipServer.AddEquip(role, 11004);
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("equip_handbook_button", 1f));
        Host.Click("equip_handbook_button");

        string screen = mGame.WaitFor("equip_handbook_window", 1f);
        Assert.Contains("label label \"20品武器\"", screen);
        Assert.Contains("label label \"22品武器\"", screen);
        Assert.Contains("type_name label \"巨剑\"", screen);
        Assert.Contains("icon sprite \"wq_3\"", screen);
        Assert.Contains("icon sprite \"wq_20\"", screen);
        // Exactly one mark: only the equipment added above is held.
        Assert.Single(Regex.Matches(screen, "have_info"));

        // The second kind holds nothing the role has, so no have_info is shown there.
        Host.Click("handbook_type_button#2");
        screen = mGame.WaitFor("type_name label \"勇者铠甲\"", 1f);
        Assert.Contains("icon sprite \"zb_12711\"", screen);
        Assert.DoesNotContain("have_info", screen);
        Host.Click("handbook_single_button");
        Assert.Contains("equip_name label \"[eb3cfa]勇者铠甲\"", mGame.WaitFor("tips_window", 1f));
        Host.Click("tips_window_close_button");
    }

    [Fact]
    public void FashionHandbookFromTheFashionWindowShowsEveryFashionWithItsSuit()
    {
        ToTown();
        (UI.GetWindow("RoleFashionWindow") as RoleFashionWindow).OpenHandBookButton(null);
        string screen = mGame.WaitFor("hand_books_window", 1f);
        Assert.Contains("handbook_name label \"时装图鉴\"", screen);
        Assert.Contains("label label \"稀有时装\"", screen);

        Host.Click("group_select_button#2");
        screen = mGame.WaitFor("suit_name label \"华丽时装\"", 1f);
        Assert.Contains("name label \"[eb3cfa]华丽上衣\"", screen);
        Assert.Contains("name label \"[eb3cfa]华丽长裤\"", screen);
        Host.Click("group_select_button#4");
        screen = mGame.WaitFor("logo_icon sprite \"sz_12721\"", 1f);
        Assert.Contains("name label \"[73ff0a]新手时装\"", screen);
        Assert.DoesNotContain("suit_name", screen);
    }
}
