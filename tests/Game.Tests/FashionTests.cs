/*
 * Drives RoleFashionWindow through the shared game, with a new role for each test. OpenFashions
 * has the server give each role two 11501 and one 11503, then opens the fashion window at one of
 * its functions. WearDress and RuneTipsButton chain the clicks that several tests share. Results
 * are read on the server: CountFashions counts records by EQUIP_INDEX, WearDress returns the worn
 * record, and item counts track the runes 11601 and 11602 and the combiner 11701. Dispose restores
 * the SDK type and closes every window these tests open, the message window included.
 */
using System;
using DataTable;
using Xunit;

// Fashions, in the shared game: the main window's role_fashion_button opens RoleFashionWindow: a fashion's tips
// (FashionTipsWindow) wear it (CS_UseEquip); two fashions of a part fuse with a combiner (CS_FusionFashion), refused
// without one; a fashion decomposes into a rune (CS_DecomposeFashion, FahionDescomposeResultWindow); runes are inset into
// the worn fashion (FuWenTipsWindow, CS_FashionInsetFuWen), unloaded (CS_FashionUnloadFuWen) and fused (CS_FusionFuWen)
[Collection("Game")]
public class FashionTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public FashionTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        foreach (string window in new string[] { "MessageWindow", "FuWenTipsWindow", "FahionDescomposeResultWindow", "FashionTipsWindow", "RoleFashionWindow" })
        {
            UI.CloseWindow(window, true);
        }
    }

    // a new role in the town with two head fashions and a dress from the server, its fashions open at that function
    ServerRole OpenFashions(string function)
    {
        ServerRole role = mGame.EnterTown("F" + Guid.NewGuid().ToString("N").Substring(0, 7));
        // 11501 twice gives the two head fashions that fuse; 11503 is the dress.
        foreach (int index in new int[] { 11501, 11501, 11503 })
        {
            mGame.mServer.mEquipServer.AddEquip(role, index);
        }
        // Lets the client receive the three pieces before the fashion window opens.
        Host.Wait(0.5f);
        Host.Click("role_fashion_button");
        Assert.NotNull(mGame.WaitFor("role_fashion_window", 2f));
        Host.Click(function);
        Host.Wait(0.5f);
        return role;
    }

    static int CountFashions(ServerRole role, int index)
    {
        int count = 0;
        foreach (DataRecord equip in role.mEquipTable.GetAllRecord().Values)
        {
            // Adds 1 for each matching record, so the result is 0 when none match.
            count += (int)equip["EQUIP_INDEX"] == index ? 1 : 0;
        }
        return count;
    }

    // the dress worn from its tips
    DataRecord WearDress(ServerRole role)
    {
        Host.Click("fashion_clothes_button");
        Host.Wait(0.5f);
        Host.Click("fashion_bag_icon_button");
        Assert.NotNull(mGame.WaitFor("fashion_tips_window", 1f));
        Host.Click("wear_equip_button");
        Assert.NotNull(mGame.WaitFor("fashion_icon sprite \"sz_y1\"", 2f));
        // Returns the first record with a nonzero USE_SLOT, and null if nothing is worn.
        foreach (DataRecord equip in role.mEquipTable.GetAllRecord().Values)
        {
            if ((int)equip["USE_SLOT"] != 0)
            {
                return equip;
            }
        }
        return null;
    }

    // a rune of the bag through its tips, the tips' button pressed (its window scales away before it acts)
    void RuneTipsButton()
    {
        Host.Click("fuwen_bag_icon_button");
        Assert.NotNull(mGame.WaitFor("fu_wen_tips_window", 1f));
        Host.Click("fuwen_tips_common_button");
        // Waits up to 3 s because the tips window scales away before its button acts.
        Assert.NotNull(mGame.WaitForGone("fu_wen_tips_window", 3f));
    }

    [Fact]
    public void WornFashionAddsItsAttributes()
    {
        ServerRole role = OpenFashions("fashion_show_button");
        DataRecord dress = WearDress(role);

        Assert.Equal(11503, (int)dress["EQUIP_INDEX"]);
        // 300 life (ItemAttribute 5, POWER 0.2)
        Assert.NotNull(mGame.WaitFor("fighting_num_change_window", 1f));
        // 300 life × 0.2 gives the 60.
        Assert.Equal(60, Character.Self.mAttributeData.mFightPower);
    }

    [Fact]
    public void TwoFashionsFuseWithACombinerIntoTheNext()
    {
        ServerRole role = OpenFashions("fashion_compose_button");
        Host.Click("fashion_bag_icon_button");
        // The first head fashion and the one under the fashion_item clone are both picked, then
        // the combiner slot, and the fuse is confirmed in the message window.
        Host.Click("fashion_item(Clone)/fashion_bag_icon_button");
        Host.Click("fashion_compose_tool_icon_button");
        Host.Click("fashion_compose_ok_button");
        Assert.NotNull(mGame.WaitFor("message_window", 1f));
        Host.Click("message_ok_button");

        Assert.NotNull(mGame.WaitFor("name label \"[eb3cfa]星辰发饰\"", 2f));
        Assert.Equal(0, CountFashions(role, 11501));
        Assert.Equal(1, CountFashions(role, 11502));
        // The one combiner is consumed along with both 11501, leaving a single 11502.
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11701));
    }

    [Fact]
    public void FashionsDoNotFuseWithoutACombiner()
    {
        ServerRole role = OpenFashions("fashion_compose_button");
        mGame.mServer.mRoleServer.RemoveItem(role, 11701, 1);
        Host.Wait(0.5f);
        Host.Click("fashion_bag_icon_button");
        Host.Click("fashion_item(Clone)/fashion_bag_icon_button");
        Host.Click("fashion_compose_tool_icon_button");

        Assert.NotNull(mGame.WaitFor("\"数量不足,请去商城购买合成器\"", 1f));
        Host.Click("fashion_compose_ok_button");
        Host.Wait(0.5f);
        Assert.DoesNotContain("\n    message_window", Host.Show());
        // Without the combiner the ok button opens no confirmation, and both 11501 stay.
        Assert.Equal(2, CountFashions(role, 11501));
    }

    [Fact]
    public void DecomposedFashionGivesARune()
    {
        ServerRole role = OpenFashions("fashion_descompose_button");
        // Summed over 11601 and 11602, so the check holds whichever of the two the decomposition
        // gives.
        int runes = mGame.mServer.mRoleServer.GetItemCount(role, 11601) + mGame.mServer.mRoleServer.GetItemCount(role, 11602);
        Host.Click("fashion_bag_icon_button");
        Host.Click("fashion_descompose_ok_button");
        Assert.NotNull(mGame.WaitFor("message_window", 1f));
        Host.Click("message_ok_button");

        Assert.NotNull(mGame.WaitFor("fahion_descompose_result_window", 3f));
        // One of the two 11501 is gone, so the first bag icon decomposed was a head fashion.
        Assert.Equal(1, CountFashions(role, 11501));
        Assert.Equal(runes + 1, mGame.mServer.mRoleServer.GetItemCount(role, 11601) + mGame.mServer.mRoleServer.GetItemCount(role, 11602));
    }

    [Fact]
    public void RunesAreInsetIntoTheWornFashionAndUnloaded()
    {
        ServerRole role = OpenFashions("fashion_show_button");
        DataRecord dress = WearDress(role);
        Host.Click("fashion_fuwen_button");
        Host.Wait(1f);
        RuneTipsButton();

        Assert.NotNull(mGame.WaitFor("fashion_fuwen_slot_button", 2f));
        Assert.Equal(11601, (int)dress["GEM_1"]);
        // The role starts with two 11601: one is inset, leaving 1, and unloading brings it back to
        // 2.
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 11601));
        Host.Click("fashion_fuwen_slot_button");
        Assert.NotNull(mGame.WaitFor("fu_wen_tips_window", 1f));
        Host.Click("fuwen_tips_common_button");
        // Waiting until the slot button disappears shows the unload has reached the client.
        Assert.NotNull(mGame.WaitForGone("fashion_fuwen_slot_button", 3f));
        Assert.Equal(0, (int)dress["GEM_1"]);
        Assert.Equal(2, mGame.mServer.mRoleServer.GetItemCount(role, 11601));
    }

    [Fact]
    public void TwoRunesFuseIntoOneOfTheNextQuality()
    {
        ServerRole role = OpenFashions("fashion_fuwen_button");
        Host.Wait(1f);
        Host.Click("fuwen_insert_compose_button");
        RuneTipsButton();
        // Each call picks one 11601 through its tips; both are consumed by the fuse into one
        // 11602.
        RuneTipsButton();
        Host.Click("fuwen_compose_button");

        // two quality 2 runes: FUWEN_COMBINE_FACTOR_2 is 100
        Assert.NotNull(mGame.WaitFor("name label \"[23aaff]中级攻击符文\"", 4f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11601));
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 11602));
    }
}
