using System;
using Xunit;

// The role's details, titles and strength, in the shared game: the bag's details button shows the role's attributes
// (RoleDetailsWindow), a resource's small tips (SmallTipsWindow); title_button, opened at level 3 (GM command), shows
// the titles the role's level reached and their slots (PlayerTitleWindow); strong_button shows where the role can grow
// against its level's norm (StrongWindow, StrongConfig, NormalFightPowerConfig), each entry opening its window; an
// item's tips show where it comes from (GainWayWindow, AccessConfig), each way opening its stage or window
[Collection("Game")]
public class RoleInfoTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public RoleInfoTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Every window a test here may leave open is closed by name, so the next test starts from
        // the town.
        foreach (string window in new string[] { "SmallTipsWindow", "RoleDetailsWindow", "PlayerTitleWindow", "StrongWindow", "GainWayWindow", "ItemTipsWindow", "ShopWindow", "StageInfoWindow", "EnterStageWindow", "RoleEquipWindow" })
        {
            UI.CloseWindow(window, true);
        }
    }

    static string NewName()
    {
        // "I" and 7 hex digits make an 8-character name.
        return "I" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    [Fact]
    public void DetailsShowTheRoleAttributesAndSmallTipsAResource()
    {
        mGame.EnterTown(NewName());
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 2f));
        Host.Click("details_button");

        // the mage's attack and defence (CharBase), its life the server's
        string screen = mGame.WaitFor("role_details_window", 1f);
        Assert.NotNull(screen);
        // The label and its number sit on consecutive dump lines, so both are matched together.
        Assert.Contains("att_attr label \"攻击\"\n          num label \"120\"", screen);
        Assert.Contains("def_attr label \"生命\"\n          num label \"1000\"", screen);
        Host.Click("role_details_window_close_button");
        Host.Click("small_tips_button");
        Assert.NotNull(mGame.WaitFor("des_text label \"培养和升级装备的货币\"", 1f));
    }

    [Fact]
    public void TitlesOpenAtTheirLevelAndShowTheRoleTitles()
    {
        mGame.EnterTown(NewName());
        // At level 1 the title button is not shown.
        Assert.DoesNotContain("title_button", Host.Show());
        // The GM command sets level 5, above the level 3 that opens titles.
        GameFixture.TypeText("level_input", "5");
        Host.Click("gm_commod_btn_bg");
        // The level change goes to the server and back, so the wait is up to 6 s.
        Assert.NotNull(mGame.WaitFor("title_button", 6f));
        Host.Click("title_button");

        string screen = mGame.WaitFor("player_title_window", 1f);
        Assert.NotNull(screen);
        Assert.Contains("describe label \"创建角色获得\"", screen);
        Assert.Contains("slot label \"佩戴于第1位\"", screen);
        // A new role wears one title in its five slots.
        Assert.Contains("slot_count label \"佩戴 1/5\"", screen);
    }

    [Fact]
    public void StrongShowsWhereToGrowAndOpensItsWindow()
    {
        mGame.EnterTown(NewName());
        Host.Click("strong_button");

        string screen = mGame.WaitFor("strong_window", 1f);
        Assert.NotNull(screen);
        // The recommended fight power is the norm for the role's level.
        Assert.Contains("recommend_fight_num label \"500\"", screen);
        Assert.Contains("name label \"强化\"", screen);
        Host.Click("strong_goto_button");

        Assert.NotNull(mGame.WaitForGone("strong_window", 2f));
        // Going on closes the strong window and opens the equipment window on its equip tab.
        Assert.Contains("equip_button sprite \"\" toggle on", mGame.WaitFor("role_equip_window", 1f));
    }

    [Fact]
    public void GainWayShowsWhereAnItemComesFromAndOpensItsWindow()
    {
        mGame.EnterTown(NewName());
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 2f));
        Host.Click("equip_frangment_button");
        // Gives the fragment tab time to fill its bag items before one is clicked.
        Host.Wait(0.5f);
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("item_name label \"[23aaff]精钢长剑碎片\"", 1f));
        Host.Click("gain_way_button");

        string screen = mGame.WaitFor("gain_way_window", 1f);
        Assert.NotNull(screen);
        Assert.Contains("stage_name label \"1-1  林间小道\"", screen);
        Assert.Contains("des label \"在商店购买\"", screen);
        Host.Click("gain_way_stage_button");
        Assert.NotNull(mGame.WaitFor("enter_stage_window", 2f));
        // Opening the way's window closes the gain way window.
        Assert.DoesNotContain("gain_way_window", Host.Show());
    }
}
