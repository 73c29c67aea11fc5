/*
 * Plays stages of the shared game through its client and checks both the screens and the server's
 * role, scene and stage records, with a fresh role from ToTown in every test. ToEnterStage opens
 * the stage map and a point's entry window, EnterStage goes on into the battle, and AttackUntil
 * presses attack until a given window comes up. WinFirstStage chains them to clear stage 1-1 and
 * return to town; later stages, sweeps and awards need that win first. Several tests change server
 * values directly, or send requests and events by hand, to reach rules the client would otherwise
 * stop before the server. Dispose restores the SDK type.
 */
using System;
using UnityEngine;
using Xunit;

// The stages, in the shared game: the stage map of the main window's stage button (StageInfoWindow, its elite and hero
// stages and vitality bought), a stage entered from it (EnterStageWindow) or refused, its fight (the monsters the
// server makes from their rows, in waves, the role's attack weighed by the server's damage rule, the monsters' attacks
// on the role, a boss's entry, the auto battle) and settlement (BattleWinWindow, BattleFailWindow, BattleReliveWindow),
// back to the town or the stage again; the sweep of a won stage, the stages' and chapters' awards, and a new role's
// first battle with the guide
[Collection("Game")]
public class StageTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Read when the test class is built, so Dispose can put back whatever SDK type a test leaves
    /// set in the shared game.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public StageTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        // A letter and seven hex characters of a new GUID, so names practically never repeat in
        // the shared server.
        return "S" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role of that name, in the town
    ServerRole ToTown(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        // The town is taken as reached once the task label shows, and the role is then looked up
        // on the server by the same name.
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // the stage map, the stage of that point (point_<chapter><k>) and its window: the screen
    string ToEnterStage(string point)
    {
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click(point + "/stage_info/stage_head_background_button");
        // Null if the entry window doesn't come up within a second, as happens for a point that
        // refuses entry.
        return mGame.WaitFor("enter_stage_window", 1f);
    }

    // the stage of that point entered: the battle's screen
    string EnterStage(string point)
    {
        ToEnterStage(point);
        Host.Click("enter_stage_button");
        string screen = mGame.WaitFor("common_battle_window", 5f);
        Assert.NotNull(screen);
        return screen;
    }

    // the role attacks the monsters that come up until the screen shows the text: that screen
    string AttackUntil(string text)
    {
        // The first wait gives the battle time to begin and the monsters time to come up before
        // any press.
        Host.Wait(4f);
        // At most 100 presses, 0.3 seconds apart, so about 30 seconds of attacking. The screen is
        // checked before each press, so the loop stops as soon as the text shows. Returns null if
        // it never does, which the callers' NotNull asserts turn into a failure.
        for (int i = 0; i < 100; ++i)
        {
            string screen = Host.Show();
            if (screen.Contains(text))
            {
                return screen;
            }
            Host.Click("attack_button");
            Host.Wait(0.3f);
        }
        return null;
    }

    // stage 1-1 won, back in the town
    void WinFirstStage()
    {
        EnterStage("point_10");
        Assert.NotNull(AttackUntil("battle_win_window"));
        Host.Click("fight_again_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        // Also waiting for the loading window to go keeps the next click from landing on the
        // loading screen.
        Assert.NotNull(mGame.WaitForGone("loading_window", 5f));
    }

    [Fact]
    public void StageFromTheMapIsWonWithTheRolesAttackAndItsAwardsGiven()
    {
        ServerRole role = ToTown(NewName());
        mGame.PassGuide(role);
        string screen = ToEnterStage("point_10");
        Assert.Contains("stage_name label \"1-1  林间小道\"", screen);
        Assert.Contains("cost_vitality label \"6\"", screen);
        Host.Click("enter_stage_button");
        screen = mGame.WaitFor("common_battle_window", 5f);
        Assert.NotNull(screen);
        Assert.Contains("name_100001_-1 label \"[23ff23]山贼\"", screen);
        // the stage's element (SceneConfig's UI_PROPERTY: ice)
        Assert.Contains("property_ice sprite", screen);
        // Entering stage 1-1 costs 6 vitality: 100 − 6 = 94.
        Assert.Equal(94, role.mPower);

        // the monsters come up to the role and attack it
        Host.Wait(6f);
        // After six seconds the server's player has taken damage, and the client's HP label shows
        // that same value.
        Assert.True(role.mScene.mPlayer.mHp < role.mMaxHp);
        Assert.NotNull(mGame.WaitFor("role_cur_hp_label label \"" + role.mScene.mPlayer.mHp + "\"", 2f));

        // the role's attack kills them: the stage is won
        Assert.NotNull(AttackUntil("battle_win_window"));
        // The win gives 100 gold, 60 experience (shown as 60/100) and three of item 10002.
        screen = mGame.WaitFor("slider_label label \"60/100\"", 5f);
        Assert.Contains("des label \"[fad70f]通关\"", screen);
        Assert.Contains("item_icon sprite \"jinbi\"", screen);
        Assert.Equal(100000 + 100, role.mGold);
        Assert.Equal(60, role.mExp);
        Assert.Equal(3, mGame.mServer.mRoleServer.GetItemCount(role, 10002));

        // back to the town, where the stage map shows the stars won
        Host.Click("fight_again_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        // Leaving the battle clears the role's scene on the server.
        Assert.Null(role.mScene);
        screen = ToEnterStage("point_10");
        // One clear uses one of the ten entries (9/10), and the stage's 3 stars count toward the
        // chapter's 6. The next point, point_11, now appears.
        Assert.Contains("surplus_count label \"9/10\"", screen);
        Assert.Contains("treasure_percent label \"3/6\"", screen);
        Assert.Contains("point_11", screen);
        Host.Click("close_enter_stage_window");
        Host.Click("close_stage_info_window");

        // and the town's NPCs stand there again: the task's walk to 村长 finishes it
        Assert.Contains("npc_name label \"村长\"", mGame.WaitFor("name_label label \"拜见村长\"", 2f));
        // The next task's name shows within six seconds of the press.
        Host.Click("btn");
        Assert.NotNull(mGame.WaitFor("name_label label \"寻找铁匠\"", 6f));
    }

    [Fact]
    public void BossStageShowsTheWayOnAndTheBossEntryAfterItsFirstWave()
    {
        ServerRole role = ToTown(NewName());
        WinFirstStage();
        // point_11 opens at level 2, so the level is raised on the server and SendRoleChanged is
        // called to send the change on.
        role.mLevel = 2;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        EnterStage("point_11");
        // Clearing the first wave brings up the way-on window with wave 2 and the entry of boss
        // 100003.
        string screen = AttackUntil("go_dir_window");
        Assert.NotNull(screen);
        Assert.Contains("wave_count_text label \"#2$\"", screen);
        Assert.Contains("boss_appear_window", screen);
        Assert.Contains("name_100003_-1 label \"[eb3cfa]领主-山贼头目\"", screen);
        // the stage's state: the boss comes in with its START_BUFFER, invincible a while
        Assert.Contains("battle_buffer_des label \"山贼头目登场时短暂无敌\"", screen);
        // The client's copy of the boss is invincible at this moment too.
        Assert.True(ObjectManager.Self.GetObject(100003).NowWuDi());
        Assert.NotNull(AttackUntil("battle_win_window"));
        // point_11 is stage 10002, now cleared once.
        Assert.Equal(1, (int)role.mStageTable.GetRecord(10002)["CLEAR_COUNT"]);
    }

    [Fact]
    public void LockedStageLowLevelAndTooLittleVitalityAreRefused()
    {
        ServerRole role = ToTown(NewName());
        Host.Click("stage_button");
        // Before 1-1 is won the map has no point_11, so the entry request for 10002 goes straight
        // to the server, which refuses it as locked.
        Assert.DoesNotContain("point_11", mGame.WaitFor("point_10", 2f));
        Logic.tEvent request = Net.StartEvent("CS_RequestEnterStage");
        request.set("SCENE_INDEX", 10002);
        request.Start();
        Assert.NotNull(mGame.WaitFor("\"关卡尚未解锁\"", 3f));
        Host.Click("close_stage_info_window");

        WinFirstStage();
        ToEnterStage("point_11");
        // After the win point_11 shows, but at level 1 it gives only the level notice and no entry
        // window.
        Assert.NotNull(mGame.WaitFor("\"2级开放\"", 1f));
        Assert.DoesNotContain("enter_stage_window", Host.Show());

        // the client still counts its vitality, the server has none left
        role.mPower = 0;
        Host.Click("point_10/stage_info/stage_head_background_button");
        Assert.NotNull(mGame.WaitFor("enter_stage_window", 1f));
        Host.Click("enter_stage_button");
        // The server refuses and makes no scene, and LAST_ACCESS_COUNT of 10001 stays at the 1
        // from the won entry.
        Assert.NotNull(mGame.WaitFor("\"体力不足\"", 3f));
        Assert.Null(role.mScene);
        Assert.Equal(1, (int)role.mStageTable.GetRecord(10001)["LAST_ACCESS_COUNT"]);
    }

    [Fact]
    public void DeadRoleIsRelivedForDiamondsAndLosesWithoutThem()
    {
        ServerRole role = ToTown(NewName());
        EnterStage("point_10");
        // Hit points are set to 1 on the server, and the relive offer comes up within ten seconds.
        role.mScene.mPlayer.mHp = 1;
        Assert.Contains("battle_relive_button", mGame.WaitFor("battle_relive_window", 10f));
        Host.Click("battle_relive_button");
        Assert.NotNull(mGame.WaitFor("\"你成功复活一次\"", 2f));
        // A relive costs 20 diamonds (500 − 20 = 480) and restores full hit points.
        Assert.Equal(500 - 20, role.mDiamond);
        Assert.Equal(role.mMaxHp, role.mScene.mPlayer.mHp);

        // With no diamonds, the second relive is refused and the stage is lost; the failure screen
        // names the shortage.
        role.mDiamond = 0;
        role.mScene.mPlayer.mHp = 1;
        Assert.NotNull(mGame.WaitFor("battle_relive_window", 10f));
        Host.Click("battle_relive_button");
        string screen = mGame.WaitFor("battle_fail_window", 5f);
        Assert.Contains("alert_text label \"钻石不足\"", screen);
        Assert.Contains("text label \"胜败乃兵家常事，快去提升实力吧!\"", screen);
        Host.Click("fight_again_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        Assert.Null(role.mScene);
    }

    [Fact]
    public void DeadRoleNotRelivedInTheOffersTimeLosesAndTheOfferCloses()
    {
        ServerRole role = ToTown(NewName());
        EnterStage("point_10");
        role.mScene.mPlayer.mHp = 1;
        Assert.NotNull(mGame.WaitFor("battle_relive_window", 10f));
        // Left alone, the offer closes after BattleServer.RELIVE_WAIT, plus two seconds of margin
        // here, and the failure window follows.
        Assert.NotNull(mGame.WaitForGone("battle_relive_window", BattleServer.RELIVE_WAIT + 2f));
        Assert.NotNull(mGame.WaitFor("battle_fail_window", 5f));
        Host.Click("fight_again_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
    }

    [Fact]
    public void StageOverTimeIsLostAndWonStageIsFoughtAgain()
    {
        ServerRole role = ToTown(NewName());
        EnterStage("point_10");
        // Moving the server scene's clock forward makes the stage run out of time within seconds.
        role.mScene.mTime = 179f;
        Assert.NotNull(mGame.WaitFor("text label \"关卡时间已到, 挑战失败\"", 5f));
        Assert.NotNull(mGame.WaitFor("battle_fail_window", 10f));
        Host.Click("fight_again");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // fight_again on the failure window enters the same stage again: two entries of 6
        // vitality, 100 − 12 = 88.
        Assert.Equal(100 - 12, role.mPower);

        Assert.NotNull(AttackUntil("battle_win_window"));
        Host.Click("win_fight_again");
        Assert.NotNull(mGame.WaitForGone("battle_win_window", 5f));
        // Fighting a won stage again starts with its monster count at 0 of 3 and costs 6 more: 100
        // − 18 = 82.
        Assert.Contains("activety_monster_count label \"0/3\"", mGame.WaitFor("common_battle_window", 5f));
        Assert.Equal(100 - 18, role.mPower);
    }

    [Fact]
    public void ThreeStarStageIsSweptWithTicketsBoughtAndItsCountsBought()
    {
        ServerRole role = ToTown(NewName());
        ToEnterStage("point_10");
        Host.Click("sweep_stage_button");
        // Before 1-1 has three stars, the sweep is refused.
        Assert.NotNull(mGame.WaitFor("\"关卡3星后才可以扫荡\"", 1f));
        Host.Click("close_enter_stage_window");
        Host.Click("close_stage_info_window");

        WinFirstStage();
        Assert.Equal(3, (int)role.mStageTable.GetRecord(10001)["BEST_STAR"]);
        ToEnterStage("point_10");
        Host.Click("sweep_stage_button");
        // The sweep's confirmation asks 2 diamonds, so diamonds end at 500 + 20 from the awards −
        // 2, and item 10001's count is 0 afterwards.
        Assert.Contains("cost_num label \"X2\"", mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_ok_button");
        string screen = mGame.WaitFor("sweep_times_text label \"第1轮\"", 3f);
        Assert.NotNull(screen);
        Assert.Equal(500 + 20 - 2, role.mDiamond);
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 10001));
        // Vitality pays 6 for the win and 6 for the sweep, and gold gains 100 from each.
        Assert.Equal(100 - 12, role.mPower);
        Assert.Equal(100000 + 200, role.mGold);
        Host.Click("sweep_result_window_close_button");

        // five counts more for 50 diamonds, once a day
        Host.Click("add_surplus_count_button");
        Assert.NotNull(mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_ok_button");
        // The five bought entries add to the 8 left after the win and the sweep, giving 13 of 10,
        // for 50 diamonds. A second purchase the same day is refused.
        Assert.Contains("surplus_count label \"13/10\"", mGame.WaitFor("\"购买成功\"", 3f));
        Assert.Equal(500 + 20 - 2 - 50, role.mDiamond);
        Host.Click("add_surplus_count_button");
        Assert.NotNull(mGame.WaitFor("\"每个角色每日每个关卡仅可购买一次,你已购买过了\"", 1f));
    }

    [Fact]
    public void StageAndChapterAwardsAreTakenOnceTheirStarsAreWon()
    {
        ServerRole role = ToTown(NewName());
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_treasure_button", 2f));
        Host.Click("stage_treasure_button");
        // With no stars won, the stage award is refused.
        Assert.NotNull(mGame.WaitFor("\"条件不满足\"", 3f));
        Host.Click("close_stage_info_window");

        WinFirstStage();
        Host.Click("stage_button");
        Assert.Contains("treasure_percent label \"3/6\"", mGame.WaitFor("stage_treasure_button", 2f));
        Host.Click("stage_treasure_button");
        // Once its stars are won, the stage award gives 500 gold and its button goes away.
        Assert.DoesNotContain("stage_treasure_button", mGame.WaitFor("have_pic_lbl_post label \"x500\"", 3f));
        Assert.Equal(100000 + 100 + 500, role.mGold);

        Host.Click("chapter_treasure_button");
        string screen = mGame.WaitFor("stage_star_award_window", 2f);
        // The chapter awards need 2 and 4 stars. With 3, the first is taken for 1000 gold and one
        // item 10001, and the second shows as not reached.
        Assert.Contains("num_text label \"3/2\"", screen);
        Assert.Contains("num_text label \"3/4\"", screen);
        Assert.Contains("label label \"未达成\"", screen);
        Host.Click("award/stage_get_award_button");
        Assert.Contains("had_get_sprite", mGame.WaitFor("\"领取成功\"", 3f));
        Assert.Equal(100000 + 100 + 500 + 1000, role.mGold);
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 10001));

        // the second needs 4 stars: its button is off, and the server refuses it
        Host.Click("award(Clone)/stage_get_award_button");
        // Clicking the disabled button does nothing, so its click event is raised by hand with POS
        // 2 for the second award. The server refuses and the gold is unchanged.
        Logic.tEvent click = Logic.EventCenter.Start("Button_stage_get_award_button");
        NiceData button = new NiceData();
        button.set("POS", 2);
        click.setData(button);
        click.DoEvent();
        Assert.NotNull(mGame.WaitFor("\"条件不满足\"", 3f));
        Assert.Equal(100000 + 100 + 500 + 1000, role.mGold);
        Host.Click("close_stage_star_award_window");
        Host.Click("close_stage_info_window");
    }

    [Fact]
    public void AutoBattleFightsTheStageForTheRole()
    {
        ServerRole role = ToTown(NewName());
        EnterStage("point_10");

        // the role walks in among the monsters, where the server has it too: the camera follows it within the scene's walls,
        // and they stay on the screen
        Host.Drag("yao_button", new Vector2(100f, 0f), 2f);
        Host.Wait(1f);
        Assert.True(Character.Self.GetPosition().x > 640f);
        Assert.Equal(Character.Self.GetPosition().x, role.mScene.mPlayer.mX);
        string screen = Host.Show();
        Assert.Contains("Lv.1 " + role.mName, screen);
        Assert.Contains("name_100001_-1 label", screen);
        Assert.Contains("name_100003_-1 label", screen);

        // Auto battle shows its stop sprite while on and wins the stage within 30 seconds; the
        // server's scene is still flagged auto.
        Host.Click("auto_battle");
        Assert.Contains("stop sprite", Host.Show());
        Assert.NotNull(mGame.WaitFor("battle_win_window", 30f));
        Assert.True(role.mScene.mbAutoBattle);
        Assert.Equal(1, (int)role.mStageTable.GetRecord(10001)["CLEAR_COUNT"]);
    }

    [Fact]
    public void EliteStagesHaveTheirOwnMapAndVitalityIsBoughtThere()
    {
        ServerRole role = ToTown(NewName());
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click("add_vitality_button");
        // 100 diamonds buy 60 vitality: it shows 160, and diamonds go from 500 to 400.
        Assert.Contains("cost_num label \"X100\"", mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_ok_button");
        Assert.Contains("vitality_num label \"160\"", mGame.WaitFor("\"购买成功\"", 3f));
        Assert.Equal(400, role.mDiamond);

        Host.Click("elite_stage_button");
        string screen = mGame.WaitFor("elite_stage_info_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("chapter_name_icon_1 sprite \"jy_1\"", screen);
        Host.Click("point_10/stage_info/stage_head_background_button");
        screen = mGame.WaitFor("enter_stage_window", 1f);
        // Elite 1-1 has its own name and 3/3 entries. Entering costs 12 vitality (160 − 12) and
        // puts the role in scene 10101.
        Assert.Contains("stage_name label \"1-1  山贼营寨\"", screen);
        Assert.Contains("surplus_count label \"3/3\"", screen);
        Host.Click("enter_stage_button");
        Assert.Contains("name_100001_-1 label \"[23ff23]山贼\"", mGame.WaitFor("common_battle_window", 5f));
        Assert.Equal(160 - 12, role.mPower);
        Assert.Equal(10101, role.mScene.mSceneIndex);
    }

    [Fact]
    public void HeroStagesHaveTheirOwnMap()
    {
        ServerRole role = ToTown(NewName());
        Host.Click("stage_button");
        Assert.NotNull(mGame.WaitFor("stage_head_background_button", 2f));
        Host.Click("hero_stage_button");
        Assert.NotNull(mGame.WaitFor("chapter_name_icon_1 sprite \"yx_1\"", 2f));
        Host.Click("point_10/stage_info/stage_head_background_button");
        Assert.Contains("stage_name label \"1-1  山贼营寨\"", mGame.WaitFor("enter_stage_window", 1f));
        Host.Click("enter_stage_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // Hero 1-1 is scene 10201 and costs 18 vitality: 100 − 18.
        Assert.Equal(10201, role.mScene.mSceneIndex);
        Assert.Equal(100 - 18, role.mPower);
    }

    [Fact]
    public void NewRoleFightsItsFirstBattleWithTheGuideBeforeTheTown()
    {
        // The setting sends a new role straight into guide scene 10000. The finally block removes
        // it so that roles made by later tests in the shared server go to the town.
        mGame.mServer.mSettingMap["NEW_ROLE_GUIDE_SCENE"] = "10000";
        try
        {
            string name = NewName();
            Assert.NotNull(mGame.LoginNewAccount(name));
            GameFixture.TypeText("name_input", name);
            Host.Click("creat_role_ok_button");
            // The new role is in the guide's battle, not the main window.
            string screen = mGame.WaitFor("des label \"点击攻击按钮, 攻击山贼\"", 10f);
            Assert.NotNull(screen);
            Assert.Contains("click_button", screen);
            Assert.DoesNotContain("main_window", screen);
            ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
            Assert.Equal(10000, role.mScene.mSceneIndex);

            // the guide's button presses the attack button under it; the next step of the guide follows
            Host.Click("click_button");
            // Clicking the guide's button starts the client's attack AI, as the attack button
            // under it would.
            Assert.IsType<AttackCombinationSkill>(Character.Self.mCurrentAI);
            Assert.NotNull(mGame.WaitFor("des label \"打倒山贼\"", 5f));
            Assert.NotNull(AttackUntil("battle_win_window"));
            Host.Click("win_goto_town_button");
            Assert.NotNull(mGame.WaitFor("main_window", 10f));
            // Winning and going to town marks the guide done on the server and ends the role's
            // scene.
            Assert.True(role.mFirstGuideDone);
            Assert.Null(role.mScene);
        }
        finally
        {
            mGame.mServer.mSettingMap.Remove("NEW_ROLE_GUIDE_SCENE");
        }
    }
}
