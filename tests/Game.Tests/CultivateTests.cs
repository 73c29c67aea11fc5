using System;
using DataTable;
using Xunit;

// Cultivation, in the shared game: the main window's role_cultivate_button opens RoleCultivateWindow on the worn
// equipment: strengthening eats other equipment (CS_EquipIntensify), refining spends gold and stones (CS_EquipForge,
// refused without them), gems are inset and unloaded (CS_EquipmentInsetGem, CS_EquipmentUnloadGem, GemTipsWindow; a
// second of a colour refused), decomposed into forge points that upgrade them (GemDescomposeWindow, GemUpgratedWindow),
// an orange equipment is enchanted for diamonds (ChangeEnchantmentWindow) and its enchantment rises a star for orange
// fragments and gold
[Collection("Game")]
public class CultivateTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public CultivateTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Windows close children first, leaving the shared game at the main window for the next
        // test.
        foreach (string window in new string[] { "GemUpgratedWindow", "GemDescomposeWindow", "GemTipsWindow", "ChangeEnchantmentWindow", "RoleCultivateWindow" })
        {
            UI.CloseWindow(window, true);
        }
    }

    // a new role in the town wearing a piece of equipment that the server gives it (and others in its bag), the
    // cultivation open at that page: the server's record of the piece
    DataRecord Cultivate(string page, int equipIndex, out ServerRole role, params int[] bagEquipIndexes)
    {
        role = mGame.EnterTown("C" + Guid.NewGuid().ToString("N").Substring(0, 7));
        // The tests read this record after each step and expect the server's later changes in it.
        int dbid = mGame.mServer.mEquipServer.AddEquip(role, equipIndex);
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 2f));
        Host.Wait(0.5f);
        Host.Click("bag_icon_button");
        Assert.NotNull(mGame.WaitFor("wear_equip_button", 1f));
        Host.Click("wear_equip_button");
        Assert.NotNull(mGame.WaitFor("using_icon_button", 2f));
        // The bag's other equipment is added only after the piece is worn, so the single
        // bag_icon_button clicked before was that piece.
        foreach (int index in bagEquipIndexes)
        {
            mGame.mServer.mEquipServer.AddEquip(role, index);
        }
        Host.Click("close_role_equip_window_button");
        Assert.NotNull(mGame.WaitFor("main_window", 2f));
        Host.Click("role_cultivate_button");
        Assert.NotNull(mGame.WaitFor("role_cultivate_window", 2f));
        // page is the cultivation tab's button, such as "gem_button".
        Host.Click(page);
        Host.Wait(0.5f);
        return role.mEquipTable.GetRecord(dbid);
    }

    [Fact]
    public void StrengtheningEatsOtherEquipmentForExperience()
    {
        ServerRole role;
        DataRecord sword = Cultivate("strengthen_button", 11001, out role, 11003);
        Host.Click("strengthen_auto_button");
        Host.Click("strengthen_ok_button");

        // the armor's 50 experience: level 1 of a green equipment takes 40 (EquipExpConfig)
        Assert.NotNull(mGame.WaitFor("strengthen_level label \"[aaaaaa]一阶 1 级\"", 2f));
        Assert.Equal(1, (int)sword["STRENGTHEN_LEVEL"]);
        // 50 experience less the 40 of level 1 leaves 10 toward level 2.
        Assert.Equal(10, (int)sword["STRENGTHEN_EXP"]);
        // The eaten armor is gone; only the worn piece is left.
        Assert.Equal(1, role.mEquipTable.GetRecordCount());
        Assert.Contains("attribute_label label \"[c8afdc]攻击[-][5acd55]+60\"", Host.Show());
    }

    [Fact]
    public void RefiningSpendsGoldAndStonesAndIsRefusedWithoutThem()
    {
        ServerRole role;
        DataRecord sword = Cultivate("refine_button", 11001, out role);
        Host.Click("refine_ok_button");
        Assert.NotNull(mGame.WaitFor("\"资源不足\"", 1f));
        Assert.Equal(0, (int)sword["REFINE_LEVEL"]);

        mGame.mServer.mRoleServer.AddItem(role, 10002, 1);
        Host.Wait(0.5f);
        // Switching tabs away and back shows the refine page again, now with the stone given.
        Host.Click("strengthen_button");
        Host.Click("refine_button");
        Host.Wait(0.5f);
        Host.Click("refine_ok_button");

        // the first level (EquipForgeLevel): 1000 gold and a stone, at a rate of 100
        Assert.NotNull(mGame.WaitFor("name label \"[73ff0a]新手长剑 +1\"", 2f));
        Assert.Equal(1, (int)sword["REFINE_LEVEL"]);
        // 100000 gold less the level's 1000; the one stone is spent.
        Assert.Equal(100000 - 1000, role.mGold);
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 10002));
    }

    [Fact]
    public void GemsAreInsetAndUnloaded()
    {
        ServerRole role;
        DataRecord sword = Cultivate("gem_button", 11001, out role);
        Host.Click("add_gem_flag_button");
        Assert.NotNull(mGame.WaitFor("cultivate_bag_icon sprite \"bs_h1\"", 1f));
        Host.Click("cultivate_bag_icon_button");

        Assert.NotNull(mGame.WaitFor("attr_text label \"[c8afdc]攻击[-][5acd55]+20\"", 2f));
        Assert.Equal(11401, (int)sword["GEM_1"]);
        // One of the role's two gems is left in the bag; unloading brings it back to 2.
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 11401));
        // 50 attack and a gem's 20, POWER 2 each
        Assert.NotNull(mGame.WaitFor("fighting_num_change_window", 1f));
        // (50 attack + 20) × 2 = 140.
        Assert.Equal(140, Character.Self.mAttributeData.mFightPower);

        Host.Click("gem_icon_button");
        Assert.NotNull(mGame.WaitFor("gem_tips_window", 1f));
        Host.Click("unload_gem_button");
        Assert.NotNull(mGame.WaitForGone("gem_tips_window", 2f));
        Assert.Equal(0, (int)sword["GEM_1"]);
        Assert.Equal(2, mGame.mServer.mRoleServer.GetItemCount(role, 11401));
    }

    [Fact]
    public void DecomposedGemsGiveForgePointsThatUpgradeAGem()
    {
        ServerRole role;
        DataRecord sword = Cultivate("gem_button", 11001, out role);
        Host.Click("add_gem_flag_button");
        Assert.NotNull(mGame.WaitFor("cultivate_bag_icon sprite \"bs_h1\"", 1f));
        Host.Click("cultivate_bag_icon_button");
        Assert.NotNull(mGame.WaitFor("gem_icon_button", 2f));
        Host.Click("add_forge_num_button");
        Assert.NotNull(mGame.WaitFor("gem_descompose_window", 1f));
        Host.Click("gem_select_all_button");
        Host.Click("decompose_ok_button");

        // the red gem left in the bag and the blue one: 5 each (DECOMPOSE)
        Assert.NotNull(mGame.WaitFor("\"获得 10 锻造点\"", 2f));
        // 5 + 5 = 10 forge points, and no gem of that index is left in the bag.
        Assert.Equal(10, role.mForgePoint);
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 11401));
        Host.Click("gem_descompose_window_close_button");
        Host.Wait(0.5f);
        Host.Click("gem_can_upgrade_button");
        Assert.NotNull(mGame.WaitFor("gem_upgrated_window", 1f));
        Host.Click("upgrated_ok_button");

        Assert.NotNull(mGame.WaitFor("\"宝石已达到最大等级\"", 2f));
        // All 10 points are spent: the inset gem goes from 11401 to 11402, and the next upgrade is
        // refused at the top level.
        Assert.Equal(11402, (int)sword["GEM_1"]);
        Assert.Equal(0, role.mForgePoint);
    }

    [Fact]
    public void SecondGemOfAColourAndADecomposeOfNothingAreRefusedWithTheirTexts()
    {
        ServerRole role;
        DataRecord sword = Cultivate("gem_button", 11001, out role);
        Host.Click("add_gem_flag_button");
        Assert.NotNull(mGame.WaitFor("cultivate_bag_icon sprite \"bs_h1\"", 1f));
        Host.Click("cultivate_bag_icon_button");
        Assert.NotNull(mGame.WaitFor("gem_icon_button", 2f));
        // A second gem of the same colour is tried on the same piece.
        Host.Click("add_gem_flag_button");
        Host.Click("cultivate_bag_icon_button");

        // StringList's texts of the codes (104, 107) that the server and GemDescomposeWindow answer
        Assert.NotNull(mGame.WaitFor("\"同一件装备不能镶嵌两颗同色的宝石\"", 2f));
        Assert.Equal(0, (int)sword["GEM_2"]);
        Host.Click("add_forge_num_button");
        Assert.NotNull(mGame.WaitFor("gem_descompose_window", 1f));
        // Nothing is selected, unlike the select-all decompose.
        Host.Click("decompose_ok_button");
        Assert.NotNull(mGame.WaitFor("\"请先选择要分解的宝石\"", 1f));
        Assert.Equal(0, role.mForgePoint);
    }

    [Fact]
    public void OrangeEquipmentIsEnchantedAndItsStarRisesForFragments()
    {
        ServerRole role;
        DataRecord sword = Cultivate("enchantment_button", 11006, out role);
        Host.Click("select_enchantment_attr_button");
        Assert.NotNull(mGame.WaitFor("change_enchantment_window", 1f));
        Host.Click("enchantment_single_attr_button");
        Host.Click("enchantment_ok_button");

        Assert.NotNull(mGame.WaitFor("\"附魔属性选择成功\"", 2f));
        Assert.Equal(1, (int)sword["ATTM_ID"]);
        // 500 diamonds less the enchantment's 50.
        Assert.Equal(500 - 50, role.mDiamond);
        Host.Click("enchantment_item_icon_button");
        Host.Click("enchantment_item_icon_button");
        Host.Click("enchantment_rising_star_button");

        // two orange fragments: 50 experience each (ENCHANTMENT_EXP_1), 1000 gold each; the first star takes 100
        Assert.NotNull(mGame.WaitFor("attr_des label \"[ff8c1e]攻击[-][5acd50]+20\"", 2f));
        Assert.Equal(1, (int)sword["ATTM_STAR"]);
        // 2 × 1000 gold; 2 × 50 experience makes the first star's 100; 20 fragments less 2 leaves
        // 18.
        Assert.Equal(100000 - 2000, role.mGold);
        Assert.Equal(18, mGame.mServer.mRoleServer.GetItemCount(role, 11202));
    }

    [Fact]
    public void EnchantingWithoutDiamondsIsRefused()
    {
        ServerRole role;
        DataRecord sword = Cultivate("enchantment_button", 11006, out role);
        // 10 diamonds are fewer than the 50 it costs; the window stays open and nothing is spent.
        role.mDiamond = 10;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Wait(0.5f);
        Host.Click("select_enchantment_attr_button");
        Assert.NotNull(mGame.WaitFor("change_enchantment_window", 1f));
        Host.Click("enchantment_single_attr_button");
        Host.Click("enchantment_ok_button");

        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 1f));
        Assert.Contains("change_enchantment_window", Host.Show());
        Assert.Equal(0, (int)sword["ATTM_ID"]);
        Assert.Equal(10, role.mDiamond);
    }
}
