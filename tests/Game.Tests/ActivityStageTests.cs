using System;
using Logic;
using Xunit;

// The activities' stages, in the shared game: the greedy gambling (GamblingSelectionWindow, the rock-paper-scissors contest of
// GreedyGamblingWindow whose odds multiply the gold that GoldsShowWindow counts), the music world
// (MusicWorldDifficaltySelectWindow, MusicSelectionWindow's music, MusicNotifyWindow, ExpShowWindow), their sweep and refusals;
// the WaiZhuan of the daily missions (WaiZhuanWindow, its parts with WaiZhuanSettlementNextWindow between them); the activity
// boss (ActivityFightBossWindow); the escort (YaBiaoStage's cart, WaBaoRewardWindow); the treasure digging (WaBaoAINode's walk,
// WaBaoWindow, its award, the monster of WaBaoMonsterWindow whose NPC's WaBaoNpcWindow leads to the digging again) and the
// team digging of a troop made from its window, dug by the leader for each member (a second player)
[Collection("Game")]
public class ActivityStageTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public ActivityStageTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        UI.CloseAllWindowExceptHostWindow();
    }

    ServerRole ToTown()
    {
        return mGame.EnterTown("A" + Guid.NewGuid().ToString("N").Substring(0, 7));
    }

    // the activity's go button in the activities window, its window's start button: the screen
    string StartActivity(int activityID, string windowText)
    {
        Host.Click("activety_button");
        Assert.NotNull(mGame.WaitFor("item_" + activityID, 2f));
        Host.Click("item_" + activityID + "/active_ok_button");
        Assert.NotNull(mGame.WaitFor("start_battle_btn", 2f));
        Host.Click("start_battle_btn");
        string screen = mGame.WaitFor(windowText, 2f);
        Assert.NotNull(screen);
        return screen;
    }

    // the role attacks the monsters that come up until the screen shows the text: that screen
    string AttackUntil(string text)
    {
        for (int i = 0; i < 150; ++i)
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

    // the request's answer, once the server sent it
    tEvent Request(string name, params object[] fields)
    {
        tEvent answer = null;
        NetRequest request = Net.StartEvent(name) as NetRequest;
        for (int i = 0; i < fields.Length; i += 2)
        {
            request.set((string)fields[i], fields[i + 1]);
        }
        request.Start(resp => answer = resp);
        for (float t = 0f; answer == null && t < 2f; t += Host.FrameTime)
        {
            Host.Wait(Host.FrameTime);
        }
        Assert.NotNull(answer);
        return answer;
    }

    // the greedy gambling's level asked for as its window does; a refusal shows its text
    void Join(int stageIndex)
    {
        tEvent request = Net.StartEvent("CS_RequestJoinDailyActive");
        request.set("ACTIVITY_ID", 19001);
        request.set("ACTIVITY_TYPE", (int)ACTIVITY_TYPE.GREEDY_GAMBLING);
        request.set("SCENE_INDEX", stageIndex);
        request.Start();
    }

    [Fact]
    public void GamblingContestWonMultipliesTheGoldOfItsFight()
    {
        ServerRole role = ToTown();
        string screen = StartActivity(19001, "gambling_selection_window");
        Assert.Contains("surplus_count label \"3/3\"", screen);
        Assert.Contains("need_level label \"需要10级\"", screen);
        Host.Click("gambling_start_button#1");
        screen = mGame.WaitFor("greedy_gambling_window", 5f);
        Assert.Contains("head_icon sprite \"dw_tx\"", screen);

        // three cheats win the three rounds: the odds double each time, each cheat costs 20 diamonds more
        Host.Click("gambling_select_button#4");
        Assert.NotNull(mGame.WaitFor("result_text label \"杀怪获得金币+2倍\"", 2f));
        Assert.NotNull(mGame.WaitFor("cost_num label \"20\"", 3f));
        Host.Wait(2f);
        Host.Click("gambling_select_button#4");
        Assert.NotNull(mGame.WaitFor("result_text label \"杀怪获得金币+4倍\"", 2f));
        Host.Wait(2f);
        Host.Click("gambling_select_button#4");
        Assert.NotNull(mGame.WaitFor("streak_win_label label \"3连胜\"", 2f));
        Assert.Equal(500 - 20 - 40, role.mDiamond);
        Assert.NotNull(mGame.WaitForGone("greedy_gambling_window", 5f));

        // the three monsters' gold, 20 each, eight times; the stage's 100 besides
        screen = AttackUntil("battle_win_window");
        Assert.NotNull(screen);
        Assert.NotNull(mGame.WaitFor("stat_hint_anim_num_text label \"480\"", 3f));
        Assert.Contains("activity_des label \"[fad70f]今日已参加贪婪赌局1/3次\"", screen);
        Assert.Equal(100000 + 580, role.mGold);
    }

    [Fact]
    public void GamblingRefusesAHigherLevelAndACheatWithoutDiamondsAndItsCountUsedUp()
    {
        ServerRole role = ToTown();
        Join(19102);
        Assert.NotNull(mGame.WaitFor("\"等级不足\"", 2f));
        Assert.Null(role.mScene);

        StartActivity(19001, "gambling_selection_window");
        Host.Click("gambling_start_button#1");
        Assert.NotNull(mGame.WaitFor("greedy_gambling_window", 5f));
        Host.Click("gambling_select_button#4");
        Assert.NotNull(mGame.WaitFor("cost_num label \"20\"", 3f));
        role.mDiamond = 10;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Wait(2f);
        Host.Click("gambling_select_button#4");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));

        mGame.mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.GREEDY_GAMBLING, 2);
        Join(19101);
        Assert.NotNull(mGame.WaitFor("\"今日次数已用完\"", 2f));
    }

    [Fact]
    public void MusicDrawnMultipliesTheExperienceOfItsFightAndAWonStageIsSweptForATicket()
    {
        ServerRole role = ToTown();
        StartActivity(19002, "music_world_difficalty_select_window");
        Host.Click("chopon_music_enter_button#1");
        Assert.NotNull(mGame.WaitFor("music_selection_window", 5f));
        Host.Click("chopin_music_start_button");
        string screen = mGame.WaitFor("music_notify_window", 8f);
        Assert.NotNull(screen);
        int odds = role.mScene.mDropOdds;
        string music = (string)DataCenter.mChopinMusicsConfig.GetData(role.mOperateData.getInt("MUSIC_ID"), "TITLE");
        Assert.Contains("name label \"" + music + "\"", screen);
        Assert.Contains("stat_hint_text label \"经验 x" + odds + "\"", screen);

        // the three monsters' experience, 30 each, times the music's odds; the stage's 50 besides
        Assert.NotNull(AttackUntil("battle_win_window"));
        Assert.NotNull(mGame.WaitFor("stat_hint_anim_num_text label \"" + 90 * odds + "\"", 3f));
        Assert.Equal(50 + 90 * odds, role.mExp + (role.mLevel > 1 ? 100 : 0));

        // the won stage swept for a sweep ticket, not without one
        Host.Click("win_goto_town_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        Assert.Equal((int)ERROR_CODE.ERROR_SAODANG_RESOURCE_INSUFFICIEN, (int)Request("CS_RequestSaoDang", "SCENE_ID", 19111, "IS_FIVE", 0)["RESULT"]);
        mGame.mServer.mRoleServer.AddItem(role, 10001, 1);
        tEvent sweep = Request("CS_RequestSaoDang", "SCENE_ID", 19111, "IS_FIVE", 0);
        Assert.Equal(1, (int)sweep["COUNT"]);
        Assert.Equal(0, mGame.mServer.mRoleServer.GetItemCount(role, 10001));
        Assert.Equal(2, (int)mGame.mServer.mActivityServer.GetActivities(role).GetRecord(19002)["COUNT"]);
    }

    [Fact]
    public void WaiZhuanOfTheDailyMissionsIsFoughtPartAfterPartAndCountsForItsMission()
    {
        ServerRole role = ToTown();
        Host.Click("daily_mission_button");
        Assert.NotNull(mGame.WaitFor("name label \"外传\"", 2f));
        Host.Click("daily_mission_go_button#5");
        string screen = mGame.WaitFor("lock_text label \"角色达到5级解锁\"", 2f);
        Assert.Contains("count label \"3/3\"", screen);
        Host.Click("waizhuan_select_button#2");
        Assert.NotNull(mGame.WaitFor("no_pic_text label \"角色达到5级解锁\"", 2f));
        Host.Click("waizhuan_select_button#1");
        Assert.NotNull(mGame.WaitFor("lock_text label \"10级解锁\"", 2f));
        Host.Click("waizhuan_difficult_button");
        Assert.NotNull(mGame.WaitFor("no_pic_text label \"10级解锁\"", 2f));

        Host.Click("waizhuan_start_button");
        Assert.NotNull(mGame.WaitFor("stage_wellcome label \"山贼往事·闯山寨\"", 5f));
        screen = AttackUntil("waizhuan_settlement_next_window");
        Assert.Contains("stage_text_2 label \"阶段2: 战头目\"", screen);
        Assert.DoesNotContain("waizhuan_window", screen);
        Host.Click("waizhuan_settlement_next_scene_button");
        Assert.NotNull(mGame.WaitFor("stage_wellcome label \"山贼往事·战头目\"", 5f));
        screen = AttackUntil("battle_win_window");
        Assert.Contains("activity_des label \"[fad70f]完成外传《山贼往事》\"", screen);
        Assert.Equal(1, (int)mGame.mServer.mActivityServer.GetActivities(role).GetRecord(19003)["COUNT"]);
        Assert.Equal(1, (int)role.mDailyMissionTable.GetRecord(19001)["PROGRESS"]);
    }

    [Fact]
    public void ActivityBossIsFoughtForItsVitalityAndRefusedWithout()
    {
        ServerRole role = ToTown();
        string screen = StartActivity(19004, "fighting_num label \"300\"");
        Assert.Contains("count_info label \"3/3\"", screen);
        Host.Click("fight_boss_difficult_button");
        Assert.NotNull(mGame.WaitFor("no_pic_text label \"10级开放\"", 2f));
        Host.Click("fight_boss_type_button#2");
        Assert.NotNull(mGame.WaitFor("lock_text label \"达到10级后解锁\"", 2f));

        role.mPower = 5;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Click("fight_boss_type_button#1");
        Assert.NotNull(mGame.WaitForGone("lock_text", 2f));
        Host.Click("fight_boss_start_button");
        Assert.NotNull(mGame.WaitFor("no_pic_text label \"体力不足\"", 2f));
        role.mPower = 100;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Click("fight_boss_start_button");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        Assert.Equal(90, role.mPower);
        screen = AttackUntil("battle_win_window");
        Assert.Contains("activity_des label \"[fad70f]今日已参加血色堡垒1/3次\"", screen);
        Assert.Equal(100000 + 800, role.mGold);
    }

    [Fact]
    public void EscortCartGuardedToItsEndBringsItsGoldAndIsLostWhenDestroyed()
    {
        ServerRole role = ToTown();
        string screen = StartActivity(19005, "镖车\"");
        Assert.Contains(role.mName + "的", screen);
        Host.Click("auto_battle");
        Assert.NotNull(mGame.WaitFor("battle_win_window", 60f));
        int golds = role.mGold - 100000;
        Assert.Contains(golds, new int[] { 1000, 2000, 4000, 8000 });
        Host.Click("win_goto_town_button");
        screen = mGame.WaitFor("wabao_reward_window", 10f);
        Assert.Contains("describe label \"您成功护送的奖励：\"", screen);
        Assert.Contains("count label \"" + golds + "\"", screen);

        // left to the monsters, the cart is destroyed
        StartActivity(19005, "镖车\"");
        Assert.NotNull(mGame.WaitFor("battle_fail_window", 60f));
        Assert.Equal(100000 + golds, role.mGold);
    }

    [Fact]
    public void TreasureDugBringsItsAwardOrAMonsterWhoseNpcLeadsToTheDiggingAgain()
    {
        ServerRole role = ToTown();
        mGame.PassGuide(role);
        // the town's 村长 touched by his name (the back mask hands it on to his model's collider): his NPC's window, of no
        // activity, gives the town its main window back
        Assert.NotNull(mGame.WaitFor("npc_name label \"村长\"", 2f));
        Host.Click("npc_info_-111/npc_name");
        Assert.Equal(-111, UI.GetWindow("WaBaoNpcWindow").getInt("NPC_ID"));
        Assert.NotNull(mGame.WaitFor("main_window", 1f));
        int items = mGame.mServer.mRoleServer.GetItemCount(role, 10002);
        mGame.mServer.mWaBaoServer.mMonsterPercent = 0;
        string screen = StartActivity(19006, "name_label label \"挖宝\"");
        Assert.Contains("info_label label \"去(" + role.mWaBaoX + "," + role.mWaBaoY + ")挖宝\"", screen);
        Assert.NotNull(mGame.WaitFor("describe label \"挖宝中...\"", 20f));
        Assert.NotNull(mGame.WaitFor("task_name_label label \"挖出了下面物品：\"", 5f));
        Assert.Equal(100000 + 800, role.mGold);
        Assert.Equal(items + 1, mGame.mServer.mRoleServer.GetItemCount(role, 10002));

        // the monster shows itself, stands at the place, and its NPC's window gives way to the digging, done by itself again
        mGame.mServer.mWaBaoServer.mMonsterPercent = 100;
        StartActivity(19006, "name_label label \"挖宝\"");
        screen = mGame.WaitFor("wabao_monster_window", 25f);
        Assert.NotNull(screen);
        NpcObject monster = CharacterGameData.Self.mActivityNpcList[CharacterGameData.Self.mActivityNpcList.Count - 1];
        Assert.Contains("monster_name label \"" + monster.mName + "\"", screen);
        Assert.Equal(ACTIVITY_TYPE.WABAO, (ACTIVITY_TYPE)monster.mType);
        Assert.NotNull(mGame.WaitFor("code label \"1/3\"", 8f));
        // closed, that window gives the town back, where the monster stands with its name in sight of the camera that follows
        // the role; touched, it leads to the digging again
        Host.Click("close_win_btn");
        Assert.Contains("npc_info_" + monster.GetID(), mGame.WaitFor("main_window", 2f));
        Host.Click("npc_info_" + monster.GetID() + "/npc_name");
        Assert.NotNull(mGame.WaitFor("code label \"1/3\"", 2f));
        Host.Wait(1f);
        mGame.mServer.mWaBaoServer.mMonsterPercent = 0;
        Host.Click("start_battle_btn");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"挖出了下面物品：\"", 25f));
        Assert.Equal(3, (int)mGame.mServer.mActivityServer.GetActivity(role, 19006)["COUNT"]);
        mGame.mServer.mWaBaoServer.mMonsterPercent = 30;

        // refused: a dig with no place to dig at, a fourth of the day
        tEvent dig = Net.StartEvent("CS_RequestDailyActivityRunOnce");
        dig.set("ACTIVITY_ID", 19006);
        dig.Start();
        Assert.NotNull(mGame.WaitFor("\"没有进行中的挖宝\"", 2f));
        tEvent start = Net.StartEvent("CS_RequestDailyActivityStart");
        start.set("ACTIVITY_ID", 19006);
        start.set("ACTIVITY_TYPE", (int)ACTIVITY_TYPE.WABAO);
        start.Start();
        Assert.NotNull(mGame.WaitFor("\"今日次数已用完\"", 2f));
    }

    [Fact]
    public void TeamDiggingIsRefusedAloneAndDugByTheTroopsLeaderForEachMember()
    {
        string otherName = "A" + Guid.NewGuid().ToString("N").Substring(0, 7);
        using (SecondPlayer other = new SecondPlayer(otherName))
        {
            Assert.NotNull(other.EnterTown(otherName));
            ServerRole role = ToTown();
            mGame.PassGuide(role);
            ServerRole otherRole = mGame.mServer.mRoleServer.FindRole(otherName);
            StartActivity(19007, "\"队伍人数不足\"");

            Host.Click("activety_button");
            Assert.NotNull(mGame.WaitFor("item_19007", 2f));
            Host.Click("item_19007/active_ok_button");
            Assert.NotNull(mGame.WaitFor("make_team_btn", 2f));
            Host.Click("make_team_btn");
            Host.Click("create_toggle_button");
            Host.Click("create_troop_button");
            Assert.NotNull(mGame.WaitFor("目标:[-] 组队挖宝", 2f));
            Host.Click("my_troop_close_button");
            other.Run("click troop_button", "wait 2", "click match_troop_button", "wait 2");
            Host.Wait(1f);
            Assert.Same(role.mTroop, otherRole.mTroop);

            StartActivity(19007, "name_label label \"组队挖宝\"");
            Assert.NotNull(mGame.WaitFor("task_name_label label \"挖出了下面物品：\"", 25f));
            Assert.Contains("task_name_label label \"挖出了下面物品：\"", other.Run("wait 1", "show"));
            Assert.Equal(100000 + 600, role.mGold);
            Assert.Equal(100000 + 600, otherRole.mGold);
            Assert.Equal(1, (int)mGame.mServer.mActivityServer.GetActivity(otherRole, 19007)["COUNT"]);
        }
    }
}
