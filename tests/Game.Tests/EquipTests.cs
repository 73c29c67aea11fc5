/*
 * Drives the bag through the shared game's UI, with a new role for each test, and checks the
 * result on both sides: the server's records (equipment table, item counts, gold) and the client's
 * (Character.Self, CharacterGameData.Self). OpenBag enters the town, has the server add equipment,
 * opens role_equip_window and switches to a page. ServerEquip then finds a server record by its
 * EQUIP_INDEX. Each test clicks, waits for a text to appear on the screen and asserts on the state
 * that follows. Dispose restores CommonParam.UseSDKType and closes the bag's windows after every
 * test.
 */
using System;
using DataTable;
using Xunit;

// The bag and equipment, in the shared game: the main window's role_equip_button opens the bag (RoleEquipWindow), an
// equipment's tips (TipsWindow) wear it (CS_UseEquip): the role's attributes and fight power grow
// (FightingNumChangeWindow), or sell it (CS_SellEquip); a gem's tips are its own (GemTipsWindow); an item's tips
// (ItemTipsWindow) open a chest (CS_UseItem), compose equipment from fragments (CS_EquipComposition,
// ComposeSuccessWindow) or sell items (SoldItemWindow, CS_SellItem)
[Collection("Game")]
public class EquipTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Captured when xUnit builds the instance for a test and put back in Dispose, so each test
    /// leaves the value as it found it.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public EquipTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Tips and popups come before RoleEquipWindow in this list, so each window the tests can
        // open is closed, and the bag is closed last.
        foreach (string window in new string[] { "ComposeSuccessWindow", "GemTipsWindow", "SoldItemWindow", "FrangmentFashionTipsWindow", "ItemTipsWindow", "TipsComparWindow", "TipsWindow", "RoleEquipWindow" })
        {
            UI.CloseWindow(window, true);
        }
    }

    // a new role in the town with the equipment (EquipConfig indexes) given by the server, its bag open at that page (its
    // fragments: the orange ones first, then the 10 of 11201)
    ServerRole OpenBag(string page, params int[] equipIndexes)
    {
        // Guid "N" gives 32 hex digits and 7 of them are kept, so each test gets a new role and no
        // server record carries over between tests.
        ServerRole role = mGame.EnterTown("E" + Guid.NewGuid().ToString("N").Substring(0, 7));
        foreach (int index in equipIndexes)
        {
            mGame.mServer.mEquipServer.AddEquip(role, index);
        }
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 2f));
        Host.Click(page);
        // Gives the chosen page time to fill its icons before the caller clicks on one.
        Host.Wait(0.5f);
        return role;
    }

    /// <summary>
    /// Returns the first record whose EQUIP_INDEX matches, or null when none does; the tests use
    /// null to show a piece was sold or never composed.
    /// </summary>
    static DataRecord ServerEquip(ServerRole role, int equipIndex)
    {
        foreach (DataRecord equip in role.mEquipTable.GetAllRecord().Values)
        {
            if ((int)equip["EQUIP_INDEX"] == equipIndex)
            {
                return equip;
            }
        }
        return null;
    }

    [Fact]
    public void WornEquipmentRaisesTheRoleAttackAndFightPower()
    {
        // 11001 is the piece that gets worn; 11002 stays in the bag so its tips can be compared
        // with the worn one at the end.
        ServerRole role = OpenBag("equip_button", 11001, 11002);
        // Attack is read before wearing so the assertion checks the difference of 50 and not an
        // absolute value.
        int attack = Character.Self.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_ATT);
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("equip_name label \"[73ff0a]新手长剑\"", 1f));
        Host.Click("wear_equip_button");

        Assert.NotNull(mGame.WaitFor("fighting_num_change_window", 2f));
        Assert.NotNull(mGame.WaitFor("using_icon_button sprite \"wq_1\"", 1f));
        // USE_SLOT 1 on the server means worn; the refused test expects 0.
        Assert.Equal(1, (int)ServerEquip(role, 11001)["USE_SLOT"]);
        // 50 attack (ItemAttribute 1, POWER 2)
        Assert.Equal(attack + 50, Character.Self.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_ATT));
        // 100 is 50 × 2, which means a new role's fight power starts at 0, as the refused test
        // also asserts.
        Assert.Equal(100, Character.Self.mAttributeData.mFightPower);
        // another sword's tips beside the worn one's (TipsComparWindow)
        Host.Click("bag_icon_button");
        // WaitFor gives back the screen text once the name appears, and null if it does not, so
        // the same text is then searched for both names.
        string screen = mGame.WaitFor("tips_compar_window", 1f);
        Assert.NotNull(screen);
        Assert.Contains("equip_name label \"[23aaff]精钢长剑\"", screen);
        Assert.Contains("equip_name label \"[73ff0a]新手长剑\"", screen);
    }

    [Fact]
    public void EquipmentAboveTheRoleLevelIsNotWorn()
    {
        ServerRole role = OpenBag("equip_button", 11004);
        Host.Click("bag_icon_button");
        Assert.NotNull(mGame.WaitFor("tips_window", 1f));
        Host.Click("wear_equip_button");

        Assert.NotNull(mGame.WaitFor("\"等级不足\"", 2f));
        // The refusal changes nothing: the server slot stays 0 and fight power keeps a new role's
        // 0.
        Assert.Equal(0, (int)ServerEquip(role, 11004)["USE_SLOT"]);
        Assert.Equal(0, Character.Self.mAttributeData.mFightPower);
    }

    [Fact]
    public void SoldEquipmentLeavesTheBagForItsPrice()
    {
        ServerRole role = OpenBag("equip_button", 11003);
        Host.Click("bag_icon_button");
        Assert.NotNull(mGame.WaitFor("tips_window", 1f));
        Host.Click("sold_equip_button");

        // The shown price of 100 matches the gold check, which starts from the 100000 a new role
        // has.
        Assert.NotNull(mGame.WaitFor("text_num label \"100\"", 2f));
        Assert.Null(ServerEquip(role, 11003));
        Assert.Equal(100000 + 100, role.mGold);
        // The client's list is empty too, since the new role had only this piece.
        Assert.Empty(CharacterGameData.Self.mRoleEquipData.mEquipDataList);
    }

    [Fact]
    public void OpenedChestGivesItsEquipment()
    {
        // No equipment is added: the item page holds what a new role starts with, including the
        // chest 11101 that this test opens.
        ServerRole role = OpenBag("item_button");
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("item_name label \"[23aaff]新手装备箱\"", 1f));
        Host.Click("item_common_button");

        Assert.NotNull(mGame.WaitForGone("item_tips_window", 2f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11101));
        // 4 pieces of equipment and 3 fashions (PackageItem)
        Assert.Equal(7, role.mEquipTable.GetRecordCount());
        // The client's list has the same 7 entries as the server's table, so it was refreshed from
        // the server's answer.
        Assert.Equal(7, CharacterGameData.Self.mRoleEquipData.mEquipDataList.Count);
    }

    [Fact]
    public void FragmentsComposeTheirEquipment()
    {
        ServerRole role = OpenBag("equip_frangment_button");
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("frangment_equip_tips_window", 1f));
        Host.Click("item_common_button");

        string screen = mGame.WaitFor("compose_success_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("equip_name label \"[23aaff]精钢长剑\"", screen);
        // All 10 fragments of 11201 are consumed and the server now holds an 11002.
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11201));
        Assert.NotNull(ServerEquip(role, 11002));
        // the bag refreshed after the compose (ITEM_TYPE 10, as RoleEquipWindow reads it): an emptied slot without its count
        screen = mGame.WaitForGone("bag_icon_button sprite \"sp_1\"", 1f);
        Assert.NotNull(screen);
        // Only the lines before role_property_window, the bag's listing, are kept; there must be
        // one num label for each bag icon, so 5 icons with 4 labels would fail.
        string[] lines = screen.Substring(0, screen.IndexOf("role_property_window")).Split('\n');
        Assert.Equal(Array.FindAll(lines, line => line.Contains("bag_icon_button")).Length, Array.FindAll(lines, line => line.Contains(" num label")).Length);
    }

    [Fact]
    public void GemInTheBagOpensItsTipsWithItsUpgrade()
    {
        OpenBag("item_button");
        // FindIndex counts from zero, so 1 is added for the "#n" selector; for example, the gem as
        // the third icon line is clicked as bag_icon_button#3.
        string[] icons = Array.FindAll(Host.Show().Split('\n'), line => line.Contains("bag_icon_button sprite"));
        Host.Click("bag_icon_button#" + (Array.FindIndex(icons, line => line.Contains("\"bs_h1\"")) + 1));

        // ITEM_TYPE 4, as RoleEquipWindow reads it: the gem's own tips
        string screen = mGame.WaitFor("gem_tips_window", 1f);
        Assert.NotNull(screen);
        Assert.Contains("item_name label \"[73ff0a]1级红宝石\"", screen);
        Assert.Contains("upgrated_gem_button", screen);
        // The gem opens its own tips window and not the item tips that the chest uses.
        Assert.DoesNotContain("item_tips_window", screen);
    }

    [Fact]
    public void FashionFragmentsShowTheirFashionAndComposeIt()
    {
        // OpenBag only adds equipment, and the five 11203 are items, so the role and bag are set
        // up here with AddItem before the bag opens.
        ServerRole role = mGame.EnterTown("E" + Guid.NewGuid().ToString("N").Substring(0, 7));
        mGame.mServer.mRoleServer.AddItem(role, 11203, 5);
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 2f));
        Host.Click("equip_frangment_button");
        Host.Wait(0.5f);
        Host.Click("bag_icon_button");
        Assert.Contains("name label \"[23aaff]樱花发饰\"", mGame.WaitFor("frangment_fashion_tips_window", 1f));
        Host.Click("item_common_button");

        Assert.NotNull(mGame.WaitFor("compose_success_window", 2f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11203));
        // After the compose, the client's equipment data holds a fashion of 11501 made from the
        // fragments.
        Assert.NotNull(CharacterGameData.Self.mRoleEquipData.GetHighestQualtiyLevelEquip(11501));
    }

    [Fact]
    public void TooFewFragmentsComposeNothing()
    {
        ServerRole role = OpenBag("equip_frangment_button");
        // Removing one of the 10 leaves 9, one short; the wait lets the client receive the new
        // count before the tips show 9/10.
        mGame.mServer.mRoleServer.RemoveItem(role, 11201, 1);
        Host.Wait(0.5f);
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("\"[c8afdc]碎片数量:[-] [6ed264]9/10\"", 1f));
        Host.Click("item_common_button");

        Assert.NotNull(mGame.WaitFor("\"数量不足\"", 1f));
        // The refusal consumes nothing: no 11002 and still 9 fragments.
        Assert.Null(ServerEquip(role, 11002));
        Assert.Equal(9, mGame.mServer.mRoleServer.GetItemCount(role, 11201));
    }

    [Fact]
    public void SoldItemsPayTheirPriceInGold()
    {
        ServerRole role = OpenBag("equip_frangment_button");
        Host.Click("bag_item(Clone)/bag_icon_button");
        Assert.NotNull(mGame.WaitFor("sold_item_button", 1f));
        Host.Click("sold_item_button");
        Assert.NotNull(mGame.WaitFor("sold_item_window", 1f));
        Host.Click("sold_item_max");
        Host.Click("sold_item_ok_button");

        Assert.NotNull(mGame.WaitFor("text_num label \"100\"", 2f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11201));
        // Ten fragments of 11201 at 10 gold each give the 100 shown; sold_item_max picked all of
        // them.
        Assert.Equal(100000 + 10 * 10, role.mGold);
    }
}
