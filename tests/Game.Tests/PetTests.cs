using System;
using DataTable;
using Logic;
using UnityEngine;
using Xunit;

// The pets, in the shared game: the pet window (PetWindow) from the main window's pet_button with the pets of
// PetConfig, a pet combined from the fragments that a new role carries, raised a star, named, greeted and taken into
// battle, where it follows its master in the town and in a stage, its learnt skills' buffers on its master; its tips
// (PetTipsWindow); fed, its equipment worn, evolved, its skill raised with skill books; and the server's refusals: too
// few fragments, equipment not all worn, a pet too low for its skill or too high above its master
[Collection("Game")]
public class PetTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// The collection shares one game, so the SDK type read when this class is built is put back in
    /// Dispose.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public PetTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // Closes the pet window so the next test in the shared game starts from the main window.
        Host.Click("close_pet_window_button");
    }

    static string NewName()
    {
        // "P" and 7 hex digits make an 8-character name, new for each call.
        return "P" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role, in the pet window, its first pet combined from the role's fragments: the role
    ServerRole ToCombinedPet()
    {
        string name = NewName();
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        // Creating the role and entering the town can take up to 10 s before the task label shows.
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        Host.Click("pet_button");
        string screen = mGame.WaitFor("pet_window", 2f);
        Assert.Contains("name_label label \"[e6d7eb]小火龙\"", screen);
        // The new role carries 40 fragments of its first pet, and combining it needs 10.
        Assert.Contains("fragment_percent label \"40/10\"", screen);
        Host.Click("pet_compose_button");
        Assert.NotNull(mGame.WaitFor("compose_window", 2f));
        Host.Click("compose_window/pet_close_small_window");
        // The server's record of the role, found by the typed name, lets the tests read item
        // counts and pet rows directly.
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // the request, as the window would send it whatever it shows
    static void Send(string requestName, params object[] fields)
    {
        tEvent request = Net.StartEvent(requestName);
        // The fields alternate name and value, so their count must be even.
        for (int i = 0; i < fields.Length; i += 2)
        {
            request.set((string)fields[i], fields[i + 1]);
        }
        request.Start();
    }

    [Fact]
    public void PetCombinedRaisedAStarNamedAndTakenIntoBattleFollowsItsMaster()
    {
        ServerRole role = ToCombinedPet();
        // Combining took 10 of the 40 fragments, which leaves 30.
        Assert.Equal(30, mGame.mServer.mRoleServer.GetItemCount(role, 12211));
        // Once the pet exists, the same button raises a star and opens rising_star_window.
        Host.Click("pet_compose_button");
        Assert.Contains("before_attr_name_label label \"攻击成长\"", mGame.WaitFor("rising_star_window", 2f));
        Host.Click("rising_star_window/pet_close_small_window");

        Host.Click("change_pet_name_button");
        Host.Type("input_name_window/name_input", "火火");
        Host.Click("pet_input_name_ok_button");
        Host.Click("pet_change_name_ok_button");
        Assert.Contains("name_label label \"[e6d7eb]火火\"", mGame.WaitFor("\"修改名字成功！\"", 2f));
        Host.Click("pet_fight_button");
        Assert.NotNull(mGame.WaitFor("fighting_icon", 2f));

        DataRecord pet = role.mPetTable.GetRecord(CharacterGameData.Self.mRolePetData.mUsingPetData.mID);
        Assert.Equal(2, (int)pet["STAR"]);
        // The star took 20 of the 30 fragments, which leaves 10.
        Assert.Equal(10, mGame.mServer.mRoleServer.GetItemCount(role, 12211));
        Assert.Equal("火火", (string)pet["NAME"]);
        // A USE_SLOT of 1 marks the pet taken into battle.
        Assert.Equal(1, (int)pet["USE_SLOT"]);
        Host.Click("close_pet_window_button");
        Assert.Contains("label \"Lv.1 火火\"", mGame.WaitFor("main_window", 2f));
        Host.Drag("yao_button", new Vector2(100f, 0f), 3f);
        Host.Wait(3f);
        float x = Character.Self.GetPosition().x;
        // After the joystick was held right for 3 s, the pet trails its master by at most 400 on
        // the left.
        Assert.InRange(Character.Self.mPet.GetPosition().x, x - 400f, x);
        Assert.True(Character.Self.GetPosition().x > 300f);

        // a pet's tips (a small tips button of a pet)
        tEvent tips = EventCenter.Start("Button_small_tips_button");
        // The tips event is raised directly, as a pet's small tips button would raise it.
        tips.set("TYPE", (int)RESOURCE_TYPE.RESOURCE_PET);
        tips.set("INDEX", 12202);
        tips.DoEvent();
        string screen = mGame.WaitFor("pet_tips_window", 1f);
        Assert.Contains("pet_name label \"[e6d7eb]小白兔\"", screen);
        Assert.Contains("icon sprite \"cwjn_12233\"", screen);
        Host.Click("pet_tips_window/black_background");
        Assert.NotNull(mGame.WaitForGone("pet_tips_window", 1f));
    }

    [Fact]
    public void PetInBattleFollowsItsMasterIntoTheStage()
    {
        ToCombinedPet();
        Host.Click("pet_fight_button");
        Assert.NotNull(mGame.WaitFor("fighting_icon", 2f));
        Host.Click("close_pet_window_button");
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click("point_10/stage_info/stage_head_background_button");
        Host.Click("enter_stage_button");
        Assert.Contains("label \"Lv.1 小火龙\"", mGame.WaitFor("common_battle_window", 5f));
        // its learnt skill's buffer on its master (GeniusConfig's BUFFER_ID: 烈焰之心, attack +10 at level 1)
        Assert.Equal(10f, Character.Self.mAffectList.Find(buffer => buffer.mGeniusId == 12231).GetConfigFixedAttrValue());

        Host.Drag("yao_button", new Vector2(100f, 0f), 2f);
        Host.Wait(2f);
        Assert.True(Character.Self.GetPosition().x > 300f);
        float x = Character.Self.GetPosition().x;
        // After only 2 s of walking in the stage, the trail is at most 300.
        Assert.InRange(Character.Self.mPet.GetPosition().x, x - 300f, x);
    }

    [Fact]
    public void PetFedEquippedAndEvolvedRaisesItsSkillWithSkillBooks()
    {
        ServerRole role = ToCombinedPet();
        Host.Click("pet_feed_button");
        Host.Click("select_food_button#3");
        // Food #3 raises the pet a level and leaves it at 40% of the next.
        Assert.Contains("exp_percent label \"经验40.0%\"", mGame.WaitFor("\"宠物等级提升\"", 2f));
        Host.Click("pet_feed_back_button");
        // Evolving needs all four slots worn, and each slot gets 0.5 s for the server's answer.
        for (int slot = 1; slot <= 4; ++slot)
        {
            Host.Click("select_pet_equip_button#" + slot);
            Host.Click("pet_equip_window_button");
            Host.Wait(0.5f);
        }
        int gold = role.mGold;
        Host.Click("pet_evolve_button");
        string screen = mGame.WaitFor("evolve_window", 2f);
        Assert.Contains("level_limit label \"[ffcd00]等级上限:[-]  30\"", screen);
        Assert.Contains("skill_name label \"龙威\"", screen);
        // The evolve costs 10000 gold.
        Assert.Equal(gold - 10000, role.mGold);
        Host.Click("evolve_window/pet_close_small_window");

        Host.Click("pet_skill_icon");
        Host.Click("pet_skill_upgrade_button");
        screen = mGame.WaitFor("\"升级成功\"", 2f);
        Assert.Contains("skill_level label \"Lv.2\"", screen);
        DataRecord pet = role.mPetTable.GetRecord(CharacterGameData.Self.mRolePetData.mRolePetList[0].mID);
        Assert.Equal(5, (int)pet["LEVEL"]);
        Assert.Equal(2, (int)pet["EVOLVE"]);
        Assert.Equal(new int[] { 2, 1, 0, 0 },
            new int[] { (int)pet["SKILL_1"], (int)pet["SKILL_2"], (int)pet["SKILL_3"], (int)pet["SKILL_4"] });
        // The evolve clears the worn equipment, so EQUIP_1 is 0 again.
        Assert.Equal(0, (int)pet["EQUIP_1"]);
        // The skill upgrade spent a skill book.
        Assert.Equal(9, mGame.mServer.mRoleServer.GetItemCount(role, PetServer.SKILL_BOOK_INDEX));
    }

    [Fact]
    public void PetRequestsAreRefusedAsItsRulesSay()
    {
        ServerRole role = ToCombinedPet();
        int id = CharacterGameData.Self.mRolePetData.mRolePetList[0].mID;
        // The role has too few fragments of 12202 to combine it.
        Send("CS_PetCombine", "INDEX", 12202);
        Assert.NotNull(mGame.WaitFor("\"碎片不足\"", 2f));
        // The pet wears no equipment yet, so it cannot evolve.
        Send("CS_PetEvolve", "ID", id);
        Assert.NotNull(mGame.WaitFor("\"条件不满足\"", 2f));
        // A level-1 pet is too low to raise its skill.
        Send("CS_PetSkillLevelUp", "ID", id, "SLOT", 1);
        Assert.NotNull(mGame.WaitFor("\"等级不足\"", 2f));
        // The level is set on the server's record, which puts the pet 10 above its level-1 master.
        role.mPetTable.GetRecord(id).set("LEVEL", 11);
        Send("CS_FeedPet", "ID", id, "ITEM_INDEX", PetServer.APPLE_INDEX, "COUNT", 1);
        Assert.NotNull(mGame.WaitFor("\"宠物等级不能超过主人10级以上\"", 2f));
        // The refused feeding spent no apple.
        Assert.Equal(30, mGame.mServer.mRoleServer.GetItemCount(role, PetServer.APPLE_INDEX));
        // The refused combine made no second pet.
        Assert.Null(role.mPetTable.GetRecord(id + 1));
    }
}
