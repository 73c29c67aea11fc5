/*
 * Drives the shared game's client through a warrior's skill screens and checks each result twice:
 * in the screen text and in the server's record of the role. ToSkillWindow makes a fresh account
 * and warrior, applies the GM level and skill-point command, and opens the skills window on the
 * first skill. Every test starts from there, and ToStageBattle carries a test on into stage 1-1.
 * Some tests send CS_RequestSkillLevelUp straight to the server to show that it keeps the same
 * rules as the client. Dispose restores the SDK type and clicks the skills window's close button.
 */
using System;
using Logic;
using Xunit;

// The skills, in the shared game: a warrior's skills window (RoleSkillWindow) from the main window's role_skill_button,
// a skill's level bought with skill points and gold, and refused for too low a level or too few points; a skill
// dragged into a battle slot, which the battle's button then shows, and a new skill shown in the stage that opens its
// slot (GetNewSkillWindow, SceneConfig's SKILL_SLOT), a mounted skill cast from that button; a skill's evolution (SkillEvolveSuccessWindow); the reset
[Collection("Game")]
public class SkillTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Read when the test class is built, so Dispose can put back whatever SDK type a test leaves
    /// set in the shared game.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public SkillTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        Host.Click("close_skill_window_button");
    }

    static string NewName()
    {
        // A letter and seven hex characters of a new GUID, so names practically never repeat
        // across tests in the shared server.
        return "K" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new warrior of that name, at the level and with the skill points that the GM command
    // gives, in the skills window: the role as the server keeps it
    ServerRole ToSkillWindow(string level, string skillPoint)
    {
        string name = NewName();
        Assert.NotNull(mGame.LoginNewAccount(name));
        Host.Click("select_fighter/creat_role_icon_button");
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        // The GM command takes the typed level and skill points, and the one-second wait gives it
        // time before the skills window is opened.
        GameFixture.TypeText("level_input", level);
        GameFixture.TypeText("sp_input", skillPoint);
        Host.Click("gm_commod_btn_bg");
        Host.Wait(1f);
        Host.Click("role_skill_button");
        Assert.NotNull(mGame.WaitFor("skill_window", 2f));
        // Selecting the first skill item shows its details, checked here by the skill's name.
        Host.Click("skill_item/select_skill_button");
        Assert.NotNull(mGame.WaitFor("name label \"旋风斩\"", 1f));
        // The server's own record of the role, which the tests read and also change directly.
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    [Fact]
    public void SkillLevelIsBoughtWithSkillPointsAndGoldAndTheResetGivesThePointsBack()
    {
        ServerRole role = ToSkillWindow("10", "5");
        // The starting gold is not asserted, so the costs below are checked as differences from
        // it.
        int gold = role.mGold;
        Host.Click("skill_upgrade_button");

        string screen = mGame.WaitFor("\"升级成功\"", 2f);
        Assert.Contains("level label \"Lv.2\"", screen);
        // Going from level 1 to 2 costs one skill point and 1000 gold, so with 5 points the role
        // keeps 4.
        Assert.Equal(2, (int)role.mSkillTable.GetRecord(12001)["LEVEL"]);
        Assert.Equal(4, role.mSkillPoint);
        Assert.Equal(gold - 1000, role.mGold);

        // The reset shows its price of 2000 and returns the skill to Lv.1 with its point: 4 back
        // to 5, and gold down 1000 + 2000 = 3000 from the start.
        Host.Click("reset_skill_button");
        Assert.Contains("cost_num label \"2000\"", mGame.WaitFor("reset_skill_window", 1f));
        Host.Click("reset_skill_sure_button");
        Assert.Contains("level label \"Lv.1\"", mGame.WaitFor("\"技能重置成功\"", 2f));
        Assert.Equal(1, (int)role.mSkillTable.GetRecord(12001)["LEVEL"]);
        Assert.Equal(5, role.mSkillPoint);
        Assert.Equal(gold - 3000, role.mGold);
    }

    [Fact]
    public void SkillLevelIsRefusedBelowItsRoleLevelAndWithoutSkillPoints()
    {
        ServerRole role = ToSkillWindow("1", "0");
        // At role level 1 the client shows the level-2 requirement and refuses the upgrade itself,
        // so the request below is sent by hand to reach the server.
        Assert.Contains("label label \"需要2级\"", Host.Show());
        Host.Click("skill_upgrade_button");
        Assert.NotNull(mGame.WaitFor("\"角色到达2级才可升级\"", 1f));
        // the server keeps the same rule, whatever the client asks
        tEvent request = Net.StartEvent("CS_RequestSkillLevelUp");
        request.set("SKILL_ID", 12001);
        request.Start();
        Assert.NotNull(mGame.WaitFor("\"角色等级不足\"", 2f));

        // The window is closed and reopened after the level becomes 10, and the client then
        // refuses for skill points instead.
        Host.Click("close_skill_window_button");
        GameFixture.TypeText("level_input", "10");
        Host.Click("gm_commod_btn_bg");
        Host.Wait(1f);
        Host.Click("role_skill_button");
        Host.Click("skill_item/select_skill_button");
        Host.Click("skill_upgrade_button");
        Assert.NotNull(mGame.WaitFor("\"技能点不足\"", 1f));
        // Points are given on the server only, and gold is set below the 1000 an upgrade costs;
        // the direct request is refused for gold and the level stays 1.
        role.mGold = 500;
        role.mSkillPoint = 5;
        request = Net.StartEvent("CS_RequestSkillLevelUp");
        request.set("SKILL_ID", 12001);
        request.Start();
        Assert.NotNull(mGame.WaitFor("\"金币不足\"", 2f));
        Assert.Equal(1, (int)role.mSkillTable.GetRecord(12001)["LEVEL"]);
    }

    [Fact]
    public void SkillDraggedIntoABattleSlotIsMountedThere()
    {
        // The setup screen first shows skill 12011 on slot 2's button.
        ServerRole role = ToSkillWindow("10", "");
        Host.Click("setup_button");
        Assert.Contains("skill_button2 sprite \"\"\n            skill_icon sprite \"12011\"", mGame.WaitFor("setup_button_sure", 1f));
        // The second skill item is dropped onto slot 3; after confirming, the server records slot
        // 3 for 12011, 12001 keeps slot 1, and the client's skill data agrees.
        Host.Drag("skill_item(Clone)/select_skill_button", "skill_button3");
        Host.Click("setup_button_sure");

        Assert.NotNull(mGame.WaitFor("\"技能配置成功\"", 2f));
        Assert.Equal(3, (int)role.mSkillTable.GetRecord(12011)["SLOT"]);
        Assert.Equal(1, (int)role.mSkillTable.GetRecord(12001)["SLOT"]);
        Assert.Equal(3, CharacterGameData.mPerOpenWinData[12011].mSlot);

        // the battle's skill buttons are the mounted skills
        Host.Click("close_skill_window_button");
        // With 12011 already mounted, the stage shows no new-skill window, and buttons 1 and 3
        // hold the mounted skills' icons.
        string screen = ToStageBattle();
        Assert.Contains("skill_button1 sprite \"\"\n        skill_icon sprite \"12001\"", screen);
        Assert.Contains("skill_button3 sprite \"\"\n        skill_icon sprite \"12011\"", screen);
        Assert.DoesNotContain("get_new_skill_window", screen);
    }

    [Fact]
    public void MountedSkillIsCastFromItsBattleButtonOnTheMonsters()
    {
        ServerRole role = ToSkillWindow("10", "");
        Host.Click("close_skill_window_button");
        Assert.NotNull(ToStageBattle());
        // The wait gives the monsters time to come near before the skill in slot 1 is cast.
        Host.Wait(4f);
        Host.Click("skill_button1");

        // A five-second cooldown comes up on the button, and a second later at least one monster
        // in the server's scene has lost hit points.
        Assert.NotNull(mGame.WaitFor("skill_cd_icon sprite \"\"\n          cd_Label label \"5\"", 1f));
        Host.Wait(1f);
        Assert.Contains(role.mScene.mObjectMap.Values, monster => monster.mType == OBJECT_TYPE.eMONSTER && monster.mHp < monster.mMaxHp);
    }

    // the first stage of the map entered: the battle's screen
    string ToStageBattle()
    {
        // point_10 is stage 1-1, the first stage of chapter 1.
        Assert.NotNull(mGame.WaitFor("stage_button", 2f));
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click("point_10/stage_info/stage_head_background_button");
        Assert.NotNull(mGame.WaitFor("enter_stage_window", 1f));
        Host.Click("enter_stage_button");
        // Null if the battle window doesn't come up within five seconds; callers assert on it.
        return mGame.WaitFor("common_battle_window", 5f);
    }

    [Fact]
    public void NewSkillComesUpInTheStageThatOpensItsBattleSlot()
    {
        ToSkillWindow("10", "");
        Host.Click("close_skill_window_button");
        string screen = ToStageBattle();
        // Stage 1-1 announces the new skill while slot 2's button is still empty; once the
        // announcement closes without a click, slot 2 holds 12011.
        Assert.Contains("name label \"冲锋\"", screen);
        Assert.Contains("skill_button2 sprite \"\"\n      skill_button3", screen);

        screen = mGame.WaitForGone("get_new_skill_window", 8f);
        Assert.Contains("skill_button2 sprite \"\"\n        skill_icon sprite \"12011\"", screen);
    }

    [Fact]
    public void SkillEvolvesIntoItsNextSkillForGold()
    {
        ServerRole role = ToSkillWindow("10", "");
        int gold = role.mGold;
        // The second skill item can't evolve and the client says so; the first, 12001, then offers
        // its evolution for 5000 gold.
        Host.Click("skill_item(Clone)/select_skill_button");
        Host.Click("skill_evolve_toggle_button");
        Assert.NotNull(mGame.WaitFor("\"此技能不能解封\"", 1f));
        Host.Click("skill_item/select_skill_button");
        Host.Click("skill_evolve_toggle_button");
        Assert.Contains("num label \"[ffd23c]x5000\"", mGame.WaitFor("skill_evolve_button", 1f));
        Host.Click("skill_evolve_button");

        string screen = mGame.WaitFor("skill_evolve_success_window", 2f);
        Assert.Contains("des label \"解封: 旋风斩附带火焰, 伤害提升\"", screen);
        Assert.Contains("evolve_complete label \"已解封\"", screen);
        // Evolving removes record 12001 and gives its slot 1 to 12002, for 5000 gold.
        Assert.Null(role.mSkillTable.GetRecord(12001));
        Assert.Equal(1, (int)role.mSkillTable.GetRecord(12002)["SLOT"]);
        Assert.Equal(gold - 5000, role.mGold);
        // Closes the success window before Dispose's close click.
        Host.Click("skill_evolve_success_window/black_background");
    }
}
