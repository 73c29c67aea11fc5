/*
 * Drives the shared game's world-play features end to end: gold mine, climb tower, hang-up, world
 * boss, King's Ruins and world battle. Each test makes a fresh role through mGame.EnterTown, sets
 * its level with the GM command where needed, clicks through Host, and checks the ServerRole
 * fields and on-screen text. Timed activities are placed inside or outside their hours by writing
 * CLOCK into the server's settings. Battles are fought by AttackUntil, which clicks attack until a
 * given text shows. The tests share one GameFixture, so Dispose closes each window a test may
 * leave open, restores the SDK type and removes CLOCK.
 */
using System;
using Logic;
using Xunit;

// World play, in the shared game: the gold mine of the main window's add-gold button (GoldMineWindow: gold dug for the
// diamonds of the day's dig, refused without them or past the day's digs); the climb tower of the activities
// (ClimbTowerWindow: its floors fought in turn as stages, swept up to the highest passed, its ranking); the town's hang-up
// in its hours by the server's clock (TownHangUpWindow: its gains, the wood put on its fire in PutWoodWindow); the world boss
// in the town in its hours (WorldBossNpcWindow's Lua script, WorldBossWindow: its fight, its death and awards, refused after it);
// the King's Ruins' abyss of the activities (AbyssStageScene with its KingRuinPromptWindow, refused past the day's count); the
// world battle in its hours (an opponent found for the search, the fight with its food and rage (WorldBattleItemWindow) and its
// result, refused below its level and out of them)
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
        UI.CloseWindow("ClimbTowerSweepResultWindow", true);
        UI.CloseWindow("ClimbTowerWindow", true);
        UI.CloseWindow("RankingWindow", true);
        UI.CloseWindow("ActivetyWindow", true);
        UI.CloseWindow("PutWoodWindow", true);
        UI.CloseWindow("TownHangUpWindow", true);
        UI.CloseWindow("MessageWindow", true);
        UI.CloseWindow("WorldBossSettlementWindow", true);
        UI.CloseWindow("WorldBossWindow", true);
        UI.CloseWindow("WorldBossNpcWindow", true);
        UI.CloseWindow("WorldBossDamageListWindow", true);
        UI.CloseWindow("ActivityCommonWindow", true);
        UI.CloseWindow("WorldBattleWindow", true);
        // Without this, the next test would inherit the forced server time.
        mGame.mServer.mSettingMap.Remove("CLOCK");
    }

    static string NewName()
    {
        // "W" plus seven hex digits of a fresh GUID keeps names unique on the shared server.
        return "W" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new role in the town at that level (the GM command): the server's role
    ServerRole ToTown(string level)
    {
        ServerRole role = mGame.EnterTown(NewName());
        // The GM command sets the level from the text box; the one-second wait lets the change
        // reach both sides before the caller goes on.
        GameFixture.TypeText("level_input", level);
        Host.Click("gm_commod_btn_bg");
        Host.Wait(1f);
        return role;
    }

    // the role attacks the monsters that come up until the screen shows the text: that screen
    string AttackUntil(string text)
    {
        // Four seconds let the stage load and its monsters come up before the first attack.
        Host.Wait(4f);
        // At most 100 attacks 0.3 s apart, about 30 seconds, before returning null; callers assert
        // against that null.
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

    // the activity's go button in the activities window (its ActivityConfig row)
    void ToActivity(int activityID)
    {
        Host.Click("activety_button");
        // The row is named item_ plus the activity ID; its go button is found under it.
        Assert.NotNull(mGame.WaitFor("item_" + activityID, 2f));
        Host.Click("item_" + activityID + "/active_ok_button");
    }

    [Fact]
    public void GoldMineDigsGoldForDiamonds()
    {
        ServerRole role = mGame.EnterTown(NewName());
        Host.Click("add_gold_button");
        // A new role has 3 of 3 digs left today.
        Assert.NotNull(mGame.WaitFor("count label \"3/3\"", 2f));
        Host.Click("gold_mine_button");

        string screen = mGame.WaitFor("恭喜您挖到", 2f);
        Assert.NotNull(screen);
        Assert.Contains("count label \"2/3\"", screen);
        Assert.Contains("cost_count label \"20\"", screen);
        // The first dig costs 10 diamonds; the next one shows a cost of 20.
        Assert.Equal(500 - 10, role.mDiamond);
        // At least 10000 gold is dug; more is allowed.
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
        // The server-side change isn't pushed, so the client lets the click through and the server
        // refuses it.
        Host.Wait(1f);
        Host.Click("gold_mine_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        // The refused dig leaves the count at 1.
        Assert.Equal(1, role.mGoldMineCount);

        role.mDiamond = 500;
        // All 3 of the day's digs used; the refusal charges nothing.
        role.mGoldMineCount = 3;
        Host.Click("gold_mine_button");
        Assert.NotNull(mGame.WaitFor("\"今日次数已用完\"", 2f));
        Assert.Equal(500, role.mDiamond);
    }

    [Fact]
    public void ClimbTowerFloorIsFoughtAndTheNextOneComesBack()
    {
        ServerRole role = ToTown("10");
        ToActivity(18002);
        string screen = mGame.WaitFor("climb_tower_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("highest_history_num label \"0\"", screen);
        Host.Click("climb_tower_fight_button");
        // Floor one's stage opens within five seconds.
        Assert.NotNull(mGame.WaitFor("stage_wellcome label \"试炼之塔·一层\"", 5f));

        Assert.NotNull(AttackUntil("battle_win_window"));
        // Winning floor 1 sets today's and the best floor to 1, gives 10 diamonds and costs 5
        // vitality.
        Assert.Equal(1, role.mTodayProvedLevel);
        Assert.Equal(1, role.mProvedLevel);
        Assert.Equal(500 + 10, role.mDiamond);
        Assert.Equal(100 - 5, role.mPower);
        Host.Click("win_goto_town_button");
        screen = mGame.WaitFor("detail_info", 10f);
        Assert.NotNull(screen);
        // Back in the tower, floor 2 is next and the best shown is 1.
        Assert.Contains("num label \"2层\"", screen);
        Assert.Contains("highest_history_num label \"1\"", screen);
    }

    // the second win of a session: its BattleWinWindow doesn't end with the first one's close, cut short by the way back
    [Fact]
    public void ClimbTowerFloorsAreWonOneAfterAnotherInOneSession()
    {
        ServerRole role = ToTown("10");
        ToActivity(18002);
        for (int floor = 1; floor <= 2; ++floor)
        {
            Assert.NotNull(mGame.WaitFor("climb_tower_fight_button", 10f));
            Host.Click("climb_tower_fight_button");
            Assert.NotNull(AttackUntil("battle_win_window"));
            // Null means the win window is still up after 2 seconds, so it has to be left by its
            // town button.
            Assert.Null(mGame.WaitForGone("battle_win_window", 2f));
            Host.Click("win_goto_town_button");
        }
        Assert.NotNull(mGame.WaitFor("highest_history_num label \"2\"", 10f));
        Assert.Equal(2, role.mProvedLevel);
    }

    [Fact]
    public void ClimbTowerSweepsTheFloorsPassedBeforeAndRanksTheRoles()
    {
        ServerRole role = ToTown("10");
        // Floors 1 to 3 count as passed, so the sweep covers three floors.
        role.mProvedLevel = 3;
        ToActivity(18002);
        // The sweep shows a cost of 30 for those three floors.
        Assert.NotNull(mGame.WaitFor("gold_cost_num label \"30\"", 2f));

        // the server refuses a sweep that the role can't pay for
        role.mDiamond = 0;
        Host.Click("climb_tower_sweep_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        role.mDiamond = 500;
        Host.Click("climb_tower_sweep_button");
        string screen = mGame.WaitFor("sweep_times_text label \"第3层\"", 3f);
        Assert.NotNull(screen);
        Assert.Contains("sweep_times_text label \"第1层\"", screen);
        Assert.Contains("climb_tower_window", screen);
        Assert.Equal(3, role.mTodayProvedLevel);
        Assert.Equal(500 - 30, role.mDiamond);
        // The sweep's gold: 200 + 300 + 500 for floors 1 to 3.
        Assert.Equal(100000 + 200 + 300 + 500, role.mGold);
        UI.CloseWindow("ClimbTowerSweepResultWindow", true);

        UI.CloseWindow("ClimbTowerWindow", true);
        UI.CloseWindow("ActivetyWindow", true);
        ToActivity(18002);
        Assert.NotNull(mGame.WaitFor("highest_history_num label \"3\"", 2f));
        // Reopened, the tower shows its third floor.
        Assert.Contains("tower_3", Host.Show());
        Host.Click("climb_tower_ranking_button");
        screen = mGame.WaitFor("title_num label \"通关层数\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("self_num label \"3\"", screen);
        Assert.Contains("num label \"3\"", screen);
    }

    [Fact]
    public void ClimbTowerRefusesAFloorWithoutVitality()
    {
        ServerRole role = ToTown("10");
        ToActivity(18002);
        Assert.NotNull(mGame.WaitFor("climb_tower_window", 2f));
        role.mPower = 0;
        // A current timestamp leaves no time for vitality to recover before the click.
        role.mPowerTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Host.Click("climb_tower_fight_button");
        // The refusal text comes from the string table row for ERROR_POWER_EXHAUSTED.
        Assert.NotNull(mGame.WaitFor("\"" + DataCenter.mStringList.GetData((int)ERROR_CODE.ERROR_POWER_EXHAUSTED, "DESCRIBE") + "\"", 2f));
        Assert.Equal(0, role.mTodayProvedLevel);
        Assert.NotNull(mGame.WaitFor("climb_tower_window", 1f));
    }

    [Fact]
    public void HangUpGivesItsGainsInItsHoursAndTheWoodRaisesThem()
    {
        // 12:10 on the server's clock falls inside the hang-up's hours.
        mGame.mServer.mSettingMap["CLOCK"] = "12:10";
        ServerRole role = ToTown("8");
        Assert.NotNull(mGame.WaitFor("final_multiple_num label \"100%\"", 2f));
        UI.CloseWindow("MessageWindow", true);
        Host.Click("add_wood_button");
        // Without wood, the add button only says there is none.
        Assert.NotNull(mGame.WaitFor("木材不足", 2f));

        // One wood item 18001 given on the server; the wait lets the client hear of it.
        mGame.mServer.mRoleServer.AddItem(role, 18001, 1);
        Host.Wait(1f);
        Host.Click("add_wood_button");
        Assert.NotNull(mGame.WaitFor("wood_count label \"0/5\"", 2f));
        Host.Click("put_wood_ok_button");
        // One wood raises the gain from 100% to 120% and is used up.
        Assert.NotNull(mGame.WaitFor("final_multiple_num label \"120%\"", 2f));
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 18001));

        int gold = role.mGold;
        // Waits one bot interval plus 2 seconds of slack for the next gain.
        Assert.NotNull(mGame.WaitFor("参加篝火活动,获得", HangUpServer.BOT_INTERVAL + 2f));
        // The gain is BOT_GOLD scaled by 120%, with integer division, e.g. 1000 * 120 / 100 =
        // 1200.
        Assert.Equal(gold + HangUpServer.BOT_GOLD * 120 / 100, role.mGold);
    }

    // the world boss's NPC in the town clicked: the screen of its window once it shows the text
    string ToWorldBoss(string text)
    {
        // The boss's NPC appears in town only within its hours.
        Assert.NotNull(mGame.WaitFor("npc_info_world_", 2f));
        Host.Click("world_boss_model");
        string screen = mGame.WaitFor(text, 2f);
        Assert.NotNull(screen);
        return screen;
    }

    [Fact]
    public void WorldBossIsFoughtFromItsNpcAndItsKillerAwarded()
    {
        // 12:31 on the server's clock falls within the boss's hours.
        mGame.mServer.mSettingMap["CLOCK"] = "12:31";
        ServerRole role = ToTown("10");
        string screen = ToWorldBoss("count label \"剩余次数(10/10)\"");
        Assert.Contains("world_boss_npc_window", screen);
        Assert.Contains("surplus_hp label \"100%\"", screen);

        // Boss HP cut to 100, so a few hits kill it.
        mGame.mServer.mWorldBossServer.mHp = 100;
        Host.Click("world_boss_fight_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // At the fight's start the role has dealt 0% of the damage.
        Assert.NotNull(mGame.WaitFor("self_damage_info label \"您共造成0%的伤害\"", 2f));
        screen = AttackUntil("world_boss_settlement_window");
        Assert.NotNull(screen);
        Assert.Contains("kill_icon", screen);
        Assert.Contains("damage_num label \"100\"", screen);
        Assert.Equal(0, mGame.mServer.mWorldBossServer.mHp);
        Assert.Equal(100000 + 100, role.mGold);
        // The killer gets 100 gold and two mails.
        Assert.Equal(2, role.mMailList.Count);

        Host.Click("world_boss_back_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        tEvent join = Net.StartEvent("CS_RequestJoinDailyActive");
        join.set("ACTIVITY_ID", 18004);
        join.Start();
        // Once the boss is dead, a new join request is refused.
        Assert.NotNull(mGame.WaitFor("\"世界领主已经被击杀\"", 2f));
    }

    // the NPC's event closed the main window: the boss's window closed, the town has it back, and the NPC answers again
    [Fact]
    public void WorldBossWindowClosedGivesTheTownItsMainWindowBack()
    {
        mGame.mServer.mSettingMap["CLOCK"] = "12:31";
        mGame.mServer.mWorldBossServer.mHp = 100;
        ToTown("10");
        // While the boss's window is up, the main window is gone.
        Assert.DoesNotContain("main_window", ToWorldBoss("world_boss_window_close_button"));
        Host.Click("world_boss_window_close_button");
        string screen = mGame.WaitFor("main_window", 2f);
        Assert.NotNull(screen);
        Assert.DoesNotContain("world_boss_npc_window", screen);
        ToWorldBoss("world_boss_window_close_button");
    }

    [Fact]
    public void WorldBossIsRefusedOutOfItsHoursAndSoonAfterAFightWithoutDiamonds()
    {
        // At 10:00 the boss is out of its hours: no NPC, and joining is refused.
        mGame.mServer.mSettingMap["CLOCK"] = "10:00";
        ToTown("10");
        Assert.Null(mGame.WaitFor("npc_info_world_", 1f));
        tEvent join = Net.StartEvent("CS_RequestJoinDailyActive");
        join.set("ACTIVITY_ID", 18004);
        join.Start();
        Assert.NotNull(mGame.WaitFor("\"不在活动时间内\"", 2f));

        // a fight a moment ago: the next one sooner costs diamonds
        mGame.mServer.mSettingMap["CLOCK"] = "20:31";
        ServerRole role = ToTown("10");
        // A settle time of now makes the next fight come too soon to be free.
        mGame.mServer.mActivityServer.GetActivity(role, 18004).set("LAST_SETTLE_TIME", (int)CommonParam.NowServerTime());
        ToWorldBoss("cost_shadow_num label");
        role.mDiamond = 0;
        Host.Click("world_boss_fight_button");
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        // The refused fight left the role out of any scene.
        Assert.Null(role.mScene);

        role.mDiamond = 500;
        Host.Click("world_boss_fight_button");
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // The paid fight takes between 1 and 20 diamonds.
        Assert.InRange(role.mDiamond, 500 - 20, 499);
    }

    [Fact]
    public void KingsRuinsAbyssIsFoughtFromItsActivityAndRefusedPastTheDaysCount()
    {
        ServerRole role = ToTown("10");
        ToActivity(18005);
        Assert.NotNull(mGame.WaitFor("start_battle_btn", 2f));
        Host.Click("start_battle_btn");
        Assert.NotNull(mGame.WaitFor("king_ruin_prompt_window", 5f));
        // The prompt closes by itself within ten seconds, before the fight.
        Assert.NotNull(mGame.WaitForGone("king_ruin_prompt_window", 10f));
        string screen = AttackUntil("battle_win_window");
        Assert.NotNull(screen);
        // The win shows the first of the day's 2 entries and gives 150 gold.
        Assert.Contains("activity_des label \"[fad70f]今日已参加王者遗迹1/2次\"", screen);
        Assert.Equal(100000 + 150, role.mGold);

        Host.Click("win_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        // One more counted entry reaches the day's limit of 2.
        mGame.mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.TICKET_STAGE, 1);
        Host.Click("activety_button");
        screen = mGame.WaitFor("wzyj", 2f);
        // Only the text after item_18005 is searched, so the done mark must belong to that row.
        Assert.Contains("complete_text label \"已完成\"", screen.Substring(screen.IndexOf("item_18005")));
        tEvent join = Net.StartEvent("CS_RequestJoinDailyActive");
        join.set("ACTIVITY_ID", 18005);
        join.set("ACTIVITY_TYPE", (int)ACTIVITY_TYPE.TICKET_STAGE);
        join.Start();
        Assert.NotNull(mGame.WaitFor("\"今日次数已用完\"", 2f));
        // The refused join leaves the role out of any scene.
        Assert.Null(role.mScene);
    }

    // the requests of WorldBattleWindow: the role's season (the role enters the world battle), then the search
    void EnterWorldBattle()
    {
        Net.StartEvent("CS_RequestEnterWorldBattle").Start();
        // One second for the server to register the role's entry.
        Host.Wait(1f);
    }

    [Fact]
    public void WorldBattleFindsAnOpponentInItsHoursAndTheFightEndsWithItsResult()
    {
        mGame.mServer.mSettingMap["CLOCK"] = "21:45";
        // The first role, entered first, waits as the opponent the second role's search finds.
        ServerRole other = ToTown("10");
        EnterWorldBattle();
        ServerRole role = ToTown("10");
        EnterWorldBattle();
        EventCenter.Self.StartEvent("CS_RequestSearchWorldPlayer").Start();
        string screen = mGame.WaitFor("world_battle_scene_window", 10f);
        Assert.NotNull(screen);
        // The opponent's max HP shown matches the first role's.
        Assert.Contains("other_max_hp_label label \"/" + other.mMaxHp + "\"", screen);
        screen = AttackUntil("cross_server_war_goto_town_button");
        Assert.NotNull(screen);
        bool bWin = screen.Contains("world_battle_win_window");
        Assert.Equal(bWin ? 1 : 0, role.mWorldBattleStar);
        // Gold grows by twice WIN_GOLD on a win or twice LOST_GOLD on a loss, and one star is
        // given only for a win.
        Assert.Equal(100000 + (bWin ? WorldBattleServer.WIN_GOLD : WorldBattleServer.LOST_GOLD) * 2, role.mGold);
        Host.Click("cross_server_war_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
    }

    [Fact]
    public void WorldBattlesFoodAndRageAreUsedInItsFight()
    {
        mGame.mServer.mSettingMap["CLOCK"] = "21:45";
        ToTown("10");
        EnterWorldBattle();
        ServerRole role = ToTown("10");
        EnterWorldBattle();
        EventCenter.Self.StartEvent("CS_RequestSearchWorldPlayer").Start();
        // The food count starts at FOOD.
        Assert.NotNull(mGame.WaitFor("num_Label label \"" + WorldBattleServer.FOOD + "\"", 10f));

        // the opponent's hits fill the rage; the role eats
        for (int i = 0; i < 40 && role.mScene.mPlayer.mHp == role.mMaxHp; ++i)
        {
            Host.Wait(0.5f);
        }
        // Some rage has built up, but not the full 100.
        Assert.InRange(role.mWorldBattleRage, 1, 99);
        Assert.NotNull(mGame.WaitFor("num_Label2 label \"" + role.mWorldBattleRage + "\"", 2f));
        Host.Click("use_item_button");
        Assert.NotNull(mGame.WaitFor("吃下食物恢复了", 2f));
        // Eating uses one food.
        Assert.Contains("num_Label label \"" + (WorldBattleServer.FOOD - 1) + "\"", Host.Show());

        // its full rage is used
        role.mWorldBattleRage = 100;
        Host.Click("use_item_button2");
        Assert.NotNull(mGame.WaitFor("\"成功使用蛮荒之力\"", 2f));
        // Full rage gives RAGE_HITS rage hits.
        Assert.Equal(WorldBattleServer.RAGE_HITS, role.mWorldBattleRageHits);
    }

    [Fact]
    public void WorldBattleIsRefusedBelowItsLevelAndOutOfItsHours()
    {
        // 20:00 on the server's clock is outside the world battle's hours.
        mGame.mServer.mSettingMap["CLOCK"] = "20:00";
        ToTown("5");
        UI.OpenWindow("WorldBattleWindow");
        // A level-5 role is refused on opening the window, below the required level 10.
        Assert.NotNull(mGame.WaitFor("\"你等级不够跨服战要求10级\"", 2f));
        ToTown("10");
        EnterWorldBattle();
        EventCenter.Self.StartEvent("CS_RequestSearchWorldPlayer").Start();
        Assert.NotNull(mGame.WaitFor("\"天下第一尚未开启\"", 2f));
    }
}

