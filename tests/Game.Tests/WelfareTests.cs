/*
 * Drives the shared game's welfare screens end to end. Each test makes a fresh role in town
 * through ToTown, clicks the client's buttons through Host, waits for rendered text with
 * GameFixture.WaitFor, and then checks the server-side ServerRole fields that the click should
 * have changed. Some requests skip the UI. Request blocks up to two seconds of host time for the
 * server's reply and returns it. GetCashReward only fires its request, and the test then waits for
 * the refusal text on screen. The tests share one GameFixture through the "Game" collection, so
 * Dispose restores the SDK type, closes every window but the host's, and drops any CLOCK setting a
 * test put on the server.
 */
using System;
using System.Linq;
using Logic;
using Xunit;

// The welfare jobs, in the shared game: the monthly sign-in (SignWindow, MonthlySignConfirmWindow: today's award, a
// missed day signed again for diamonds), the online awards (on_line_button, OnLineAwardWindow: the count-down, then
// the award), the daily missions (DailyMissionsWindow: progress counted by the server, the award once done)
[Collection("Game")]
public class WelfareTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Captured when the test instance is built, so Dispose can restore the SDK type that the
    /// recharge test switches.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public WelfareTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        UI.CloseAllWindowExceptHostWindow();
        // Removing CLOCK returns the server to its own time for the next test; when no test set
        // the key, Remove changes nothing.
        mGame.mServer.mSettingMap.Remove("CLOCK");
    }

    // a new role in the town: the server's role
    ServerRole ToTown()
    {
        // Seven hex digits of a fresh GUID after "W" give an 8-character name, so tests on the one
        // shared server don't collide.
        string name = "W" + Guid.NewGuid().ToString("N").Substring(0, 7);
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        // The role is looked up on the server by name only after the client reaches main_window,
        // so tests can read and change its fields directly.
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    static int Today()
    {
        // UTC day of the month, 1 to 31; the sign-in flag uses bit Today()-1, so on day 5 the
        // expected flag is 1 << 4 = 16.
        return DateTime.UtcNow.Day;
    }

    // the request's answer, once the server sent it
    tEvent Request(string name, params object[] fields)
    {
        tEvent answer = null;
        NetRequest request = Net.StartEvent(name) as NetRequest;
        // fields must be name, value pairs: each even index is a field name cast to string, and
        // the value follows it.
        for (int i = 0; i < fields.Length; i += 2)
        {
            request.set((string)fields[i], fields[i + 1]);
        }
        // The callback only stores the response; the loop below pumps host frames until it lands.
        request.Start(resp => answer = resp);
        // Waits frame by frame for at most 2 seconds of host time; if no answer arrives, the
        // assert below fails the test.
        for (float t = 0f; answer == null && t < 2f; t += Host.FrameTime)
        {
            Host.Wait(Host.FrameTime);
        }
        Assert.NotNull(answer);
        return answer;
    }

    // a cash reward asked for; its refusal shows as "领取奖励失败: " and the code's text (CS_GetCashReward)
    void GetCashReward(params object[] fields)
    {
        tEvent request = Net.StartEvent("CS_GetCashReward");
        for (int i = 0; i < fields.Length; i += 2)
        {
            request.set((string)fields[i], fields[i + 1]);
        }
        // Started with no callback: callers judge the outcome by waiting for the refusal message
        // to appear on screen.
        request.Start();
    }

    [Fact]
    public void TodaysSignInGivesItsAwardOnceAndAMissedDayCostsDiamonds()
    {
        ServerRole role = ToTown();
        Host.Click("sign_button");
        // A new role shows 0 of 15 signed days before any click.
        Assert.NotNull(mGame.WaitFor("half_sign_title label \"半勤奖(0/15)\"", 2f));
        // The slot buttons carry the day number as a suffix, so this clicks today's slot.
        Host.Click("sign_info_button#" + Today());

        string screen = mGame.WaitFor("task_name_label label \"签到奖\"", 2f);
        Assert.Contains("half_sign_title label \"半勤奖(1/15)\"", screen);
        // Only today's bit is set, e.g. on day 10 the flag is 1 << 9 = 512.
        Assert.Equal(1 << (Today() - 1), role.mMonthSignFlag);
        // Signing the same day again through the protocol is refused as already checked in, so the
        // award comes only once.
        Assert.Equal((int)ERROR_CODE.ERROR_ACTION_ALREADY_CHECKED_IN, (int)Request("CS_RequestCheckSign", "SIGN", 0, "DAY", Today())["RESULT"]);
        Host.Click("gain_reward_window_mask");
        // On the 1st there is no earlier day in the month to sign late, so the diamond part is
        // skipped.
        if (Today() == 1)
        {
            return;
        }

        Host.Click("sign_info_button#" + (Today() - 1));
        // A past day opens the confirm window at a price of 20 diamonds instead of signing at
        // once.
        Assert.Contains("label_price label \"20\"", mGame.WaitFor("monthly_sign_confirm_window", 1f));
        int diamond = role.mDiamond;
        Host.Click("monthly_message_ok_button");
        Assert.Contains("half_sign_title label \"半勤奖(2/15)\"", mGame.WaitFor("task_name_label label \"签到奖\"", 2f));
        // Only a drop in diamonds is checked, not the exact amount charged.
        Assert.True(role.mDiamond < diamond);
    }

    [Fact]
    public void MissedDayIsRefusedWithoutDiamonds()
    {
        ServerRole role = ToTown();
        role.mDiamond = 0;
        // The change is pushed to the client as well, so both sides see zero diamonds before the
        // click.
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        // Any day but today costs diamonds: yesterday, or day 2 when today is the 1st.
        int day = Today() == 1 ? 2 : Today() - 1;
        Assert.Equal((int)ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND, (int)Request("CS_RequestCheckSign", "SIGN", 0, "DAY", day)["RESULT"]);
        Host.Click("sign_button");
        Assert.NotNull(mGame.WaitFor("sign_window", 2f));
        Host.Click("sign_info_button#" + day);
        Host.Click("monthly_message_ok_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        // Neither the direct request nor the click set a bit.
        Assert.Equal(0, role.mMonthSignFlag);
    }

    [Fact]
    public void OnlineAwardIsGivenAfterItsCountDownAndRefusedBefore()
    {
        ServerRole role = ToTown();
        Host.Click("on_line_button");
        // The count-down shows less than a minute left.
        Assert.NotNull(mGame.WaitFor("countdown_time label \"00:00:", 2f));

        // Only the client's start moves back 120 seconds; the server's start stays, so the client
        // offers the award but the server refuses it.
        CharacterGameData.Self.mOnline.CountStartServerTime -= 120;
        // Reopening the window makes it read the shifted start.
        UI.CloseWindow("OnLineAwardWindow", true);
        Host.Click("on_line_button");
        Assert.NotNull(mGame.WaitFor("awardhint_hint label \"在线1分钟可领取\"", 2f));
        Host.Click("on_line_receive_button");
        Assert.NotNull(mGame.WaitFor("\"在线时间未到\"", 2f));
        Assert.Equal(0, role.mOnlineAwardFlag);

        // Now the server's start moves back as well, so both sides agree the minute has passed.
        role.mOnlineCountStart -= 120;
        CharacterGameData.Self.mOnline.CountStartServerTime -= 120;
        UI.CloseWindow("OnLineAwardWindow", true);
        Host.Click("on_line_button");
        Assert.NotNull(mGame.WaitFor("awardhint_hint label \"在线1分钟可领取\"", 2f));
        Host.Click("on_line_receive_button");
        Assert.NotNull(mGame.WaitForGone("on_line_award_window", 2f));
        Assert.Equal(1, role.mOnlineAwardFlag);
        // New roles start at 100000 gold here; the award adds 3000 gold and one item 14001.
        Assert.Equal(100000 + 3000, role.mGold);
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 14001));
    }

    // the online award's count-down and vitality's recovery, when the server's clock is not the machine's
    [Fact]
    public void OnlineAwardAndVitalityCountOnTheServersClock()
    {
        // CLOCK set to UTC plus three hours, as HH:mm, gives the server a time of day that differs
        // from the machine's.
        mGame.mServer.mSettingMap["CLOCK"] = DateTime.UtcNow.AddHours(3).ToString("HH:mm");
        ServerRole role = ToTown();
        Host.Click("on_line_button");
        // The count-down still shows under a minute, although the server's clock and the machine's
        // are three hours apart.
        Assert.NotNull(mGame.WaitFor("countdown_time label \"00:00:", 2f));
        UI.CloseWindow("OnLineAwardWindow", true);

        role.mPower = 50;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        // Vitality shows the pushed 50 out of 100.
        Assert.NotNull(mGame.WaitFor("vitality_num label \"50/100\"", 2f));
    }

    [Fact]
    public void DailyMissionDoneByTheRoleGivesItsAwardOnce()
    {
        ServerRole role = ToTown();
        // Before any sign-in, mission 14001's award is refused as not complete.
        Assert.Equal((int)ERROR_CODE.ERROR_MISSION_NOT_COMPLETE, (int)Request("CS_RequestAcceptMissionAward", "MISSION_INDEX", 14001)["RESULT"]);
        // Signing in through the protocol counts progress on the server, which lights the mission
        // button's new icon.
        Request("CS_RequestCheckSign", "SIGN", 0, "DAY", Today());
        Assert.NotNull(mGame.WaitFor("daily_mission_button sprite \"\"\n        new_icon", 2f));

        Host.Click("daily_mission_button");
        string screen = mGame.WaitFor("count_des label \"0/2\"", 2f);
        Assert.Contains("name label \"每日签到\"", screen);
        int gold = role.mGold;
        Host.Click("daily_mission_go_button");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"获得奖励\"", 2f));
        // The mission's award is 5000 gold.
        Assert.Equal(gold + 5000, role.mGold);
        // A second claim is refused as already received.
        Assert.Equal((int)ERROR_CODE.ERRIO_ACTION_ALREADY_RECEIVE, (int)Request("CS_RequestAcceptMissionAward", "MISSION_INDEX", 14001)["RESULT"]);
    }

    [Fact]
    public void GrowthFundIsBoughtThenEachLevelAwardTakenOnceWhenDue()
    {
        ServerRole role = ToTown();
        // Before the fund is bought, the level-1 award of activity 14002, type 7, is refused.
        GetCashReward("ACT_ID", 14002, "TYPE", 7, "INDEX", 1);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 条件不满足\"", 2f));
        Host.Click("welfare_button");
        // The fund's price shows as 100 next to the level-1 row.
        Assert.Contains("cost_count label \"100\"", mGame.WaitFor("label_level label \"1#\"", 2f));
        Host.Click("welfare_level_up_buy_button");
        Assert.NotNull(mGame.WaitFor("\"成功购买成长基金\"", 2f));
        Host.Click("welfare_right_slot_btn");

        Assert.Contains("label_count label \"50\"", mGame.WaitFor("task_name_label label \"成长基金\"", 2f));
        // 500 starting diamonds, minus the 100 price, plus the 50 of the level-1 award, gives 450.
        Assert.Equal(500 - 100 + 50, role.mDiamond);
        GetCashReward("ACT_ID", 14002, "TYPE", 7, "INDEX", 1);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 奖励已经领取过了\"", 2f));
        // The award at index 5 stays locked while the new role is below its level.
        GetCashReward("ACT_ID", 14002, "TYPE", 7, "INDEX", 5);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 等级不足\"", 2f));
    }

    [Fact]
    public void LimitedTasksScoreIsExchangedForAwards()
    {
        ServerRole role = ToTown();
        // The day's sign-in is what earns the limited-task points shown below.
        Request("CS_RequestCheckSign", "SIGN", 0, "DAY", Today());
        Host.Click("welfare_button");
        Assert.NotNull(mGame.WaitFor("label label \"限时任务\"", 2f));
        Host.Click("welfare_left_slot_btn#2");
        Assert.NotNull(mGame.WaitFor("total_num label \"10\"", 2f));
        Host.Click("time_limit_gain_score_button");
        // The guide lists the sign-in as worth 10 points, once, already done.
        Assert.NotNull(mGame.WaitFor("des label \"每日签到获得10积分, 上限[ff5050]1[-]次([ff5050]1/1[-])\"", 2f));
        UI.CloseWindow("LimitTaskGainScoreGuideWindow", true);

        Host.Click("welfare_limit_exchange_button");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"限时任务\"", 2f));
        // Exchanging the points gives one item 14002.
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 14002));
        // A further reward of activity 14003, type 14, is refused for lack of points.
        GetCashReward("ACT_ID", 14003, "TYPE", 14, "INDEX", 1);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 活动积分不足\"", 2f));
    }

    [Fact]
    public void LevelGiftIsBoughtWithDiamondsOnceItsLevelIsReached()
    {
        ServerRole role = ToTown();
        Host.Click("welfare_button");
        Assert.NotNull(mGame.WaitFor("label label \"等级礼包\"", 2f));
        Host.Click("welfare_left_slot_btn#3");
        Assert.Contains("label_price label \"50\"", mGame.WaitFor("label_level label \"5级\"", 2f));
        Host.Click("welfare_right_slot_btn");
        // Below level 5 the gift can't be bought, and the client says so.
        Assert.NotNull(mGame.WaitFor("\"请提升等级后再来\"", 1f));

        // The GM level command raises the role to 5, the gift's level.
        GameFixture.TypeText("level_input", "5");
        Host.Click("gm_commod_btn_bg");
        Assert.NotNull(mGame.WaitFor("level_label label \"5\"", 2f));
        Host.Click("welfare_right_slot_btn");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"等级礼包\"", 2f));
        // The gift costs 50 diamonds and gives 20000 gold and two items 14002.
        Assert.Equal(500 - 50, role.mDiamond);
        Assert.Equal(100000 + 20000, role.mGold);
        Assert.Equal(2, mGame.mServer.mRoleServer.GetItemCount(role, 14002));
    }

    [Fact]
    public void RechargeStaysUnpaidAndWhatNeedsItIsRefused()
    {
        ServerRole role = ToTown();
        Host.Click("recharge_button");
        Assert.NotNull(mGame.WaitFor("price label \"6\"", 2f));
        // The SDK type is switched before the click and restored by Dispose.
        CommonParam.UseSDKType = SDK_TYPE.TW_ANDROID;
        Host.Click("start_recharge_button#3");
        Assert.NotNull(mGame.WaitFor("\"充值金额 6.00 元\"", 2f));
        // A second's wait leaves time for any server push, and still nothing is credited: no
        // diamonds, no bought diamonds, VIP 0.
        Host.Wait(1f);
        Assert.Equal(500, role.mDiamond);
        Assert.Equal(0, role.mBuyDiamond);
        Assert.Contains("vip_level label \"V0\"", Host.Show());

        GetCashReward("ACT_ID", 14005, "TYPE", 4, "INDEX", 1);
        // Without a first recharge, the first-recharge reward of activity 14005 is refused.
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 还没有首次充值\"", 2f));
        // No ACT_ID is sent here; the VIP gift at index 2 is refused at VIP 0.
        GetCashReward("TYPE", 0, "INDEX", 2);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: VIP等级不足\"", 2f));
        UI.CloseWindow("VIPRechargeWindow", true);
        Host.Click("vip_button");
        // The VIP window shows that VIP1's gift needs 60.
        Assert.Contains("gift_need_num label \"60\"", mGame.WaitFor("des label \"可购买VIP1专属礼包\"", 2f));
        Assert.NotNull(mGame.WaitFor("first_cash_button", 2f));
        Host.Click("first_cash_button");
        Assert.NotNull(mGame.WaitFor("first_cash_btn sprite \"\"\n        label label \"充值\"", 2f));
    }

    [Fact]
    public void FestivalChecksInOnceADayAndExchangesForGold()
    {
        ServerRole role = ToTown();
        Assert.NotNull(mGame.WaitFor("festival_button", 2f));
        Host.Click("festival_button");
        Assert.NotNull(mGame.WaitFor("order_num label \"#1$\"", 2f));
        Host.Click("festival_sign_receive_btutton");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"节日签到\"", 2f));
        // The festival sign-in gives 8888 gold.
        Assert.Equal(100000 + 8888, role.mGold);
        GetCashReward("ACT_ID", 14011, "TYPE", 18, "INDEX", 2);
        // Asking again for the day's sign-in is refused as already signed today.
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 今天已经签到过了\"", 2f));
        Host.Click("gain_reward_window_mask");

        Host.Click("festival_activity_slot_btn#2");
        Assert.NotNull(mGame.WaitFor("festival_exchange_button", 2f));
        Host.Click("festival_exchange_button");
        // The add button raises the count from 1 to 2 before the purchase.
        Host.Click("festival_exchange_add_btn");
        Host.Click("festival_exchange_buy_btn");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"兑换商店\"", 2f));
        // Two exchanges at 1000 gold each: 108888 - 2000 = 106888, plus two items 14002.
        Assert.Equal(100000 + 8888 - 2 * 1000, role.mGold);
        Assert.Equal(2, mGame.mServer.mRoleServer.GetItemCount(role, 14002));
        // Another reward of activity 14014 is refused as its condition isn't met.
        GetCashReward("ACT_ID", 14014, "TYPE", 6, "INDEX", 6);
        Assert.NotNull(mGame.WaitFor("\"领取奖励失败: 条件不满足\"", 2f));
    }

    [Fact]
    public void LuckDrawIsFreeOnceThenPaidAndWhatIsDrawnComesToTheBag()
    {
        ServerRole role = ToTown();
        Host.Click("luck_draw_button");
        // A new role has 5 of 5 free draws today.
        Assert.NotNull(mGame.WaitFor("free_info label \"今日免费[73fa1e]5/5[-]次\"", 2f));
        Host.Click("single_luck_draw_button#1");
        Assert.NotNull(mGame.WaitFor("luck_draw_single_result_window", 2f));
        // The free single draw gives one equipment and costs no gold.
        Assert.Equal(1, role.mEquipTable.GetRecordCount());
        Assert.Equal(100000, role.mGold);
        Host.Click("luck_draw_single_result_window/close_button");

        Host.Click("ten_luck_draw_button#1");
        Assert.NotNull(mGame.WaitFor("luck_draw_result_window", 2f));
        Assert.NotNull(mGame.WaitFor("\n      close_button sprite", 4f));
        Assert.Equal(11, role.mEquipTable.GetRecordCount());
        // The ten-draw costs 90000 gold and adds ten equipments, 11 in all.
        Assert.Equal(100000 - 90000, role.mGold);
        // Lottery record 1 counts every draw so far: 1 + 10 = 11.
        Assert.Equal(11, (int)role.mLotteryTable.GetRecord(1)["TOTAL_COUNT"]);
        // Daily mission 14003 advances by one after the draws.
        Assert.Equal(1, (int)role.mDailyMissionTable.GetRecord(14003)["PROGRESS"]);
    }

    [Fact]
    public void PetDrawOpensAtLevel20AndGivesAPet()
    {
        ServerRole role = ToTown();
        Host.Click("luck_draw_button");
        Assert.NotNull(mGame.WaitFor("free_info label", 2f));
        Host.Click("single_luck_draw_button#3");
        // Below level 20 the pet draw's slot shows that it opens at level 20.
        Assert.NotNull(mGame.WaitFor("no_pic_text label \"20级开放\"", 1f));
        UI.CloseWindow("LuckDrawWindow", true);

        // the GM's level 20 (LevelExp's rows above 10) opens the pet draw (Function 19): PetConfig's LUCK_DRAW pets
        GameFixture.TypeText("level_input", "20");
        Host.Click("gm_commod_btn_bg");
        Assert.NotNull(mGame.WaitFor("level_label label \"20\"", 2f));
        Assert.Equal(20, role.mLevel);
        Host.Click("luck_draw_button");
        Assert.NotNull(mGame.WaitFor("free_info label", 2f));
        Host.Click("single_luck_draw_button#3");
        Assert.NotNull(mGame.WaitFor("luck_draw_single_result_window", 2f));
        // The pet draw adds one record to the role's pet table.
        Assert.Equal(1, role.mPetTable.GetRecordCount());
    }

    [Fact]
    public void LuckDrawIsRefusedWithoutDiamondsAndItsTenthDrawIsBetter()
    {
        ServerRole role = ToTown();
        // Each lottery record's TIME gets the current Unix seconds, and record 1 gets 9 draws, so
        // the next paid single is its tenth.
        role.mLotteryTable.GetRecord(2).set("TIME", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        role.mLotteryTable.GetRecord(1).set("TIME", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        role.mLotteryTable.GetRecord(1).set("TOTAL_COUNT", 9);
        // 50 diamonds is below the 100 that the single draw shows as its cost.
        role.mDiamond = 50;
        Host.Click("luck_draw_button");
        Assert.NotNull(mGame.WaitFor("single_cost_num label \"100\"", 2f));
        Host.Click("single_luck_draw_button#2");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        // The refused draw adds no equipment.
        Assert.Equal(0, role.mEquipTable.GetRecordCount());

        Host.Click("single_luck_draw_button#1");
        Assert.NotNull(mGame.WaitFor("luck_draw_single_result_window", 2f));
        // The highest key is taken as the newest record; its EQUIP_INDEX must be one of the two
        // items the tenth draw can give.
        int drawn = (int)role.mEquipTable.GetRecord(role.mEquipTable.GetAllRecord().Keys.Max())["EQUIP_INDEX"];
        Assert.Contains(drawn, new int[] { 14003, 14004 });
        Host.Click("luck_draw_single_result_window/close_button");

        Host.Click("luck_draw_handbook_button#1");
        // The handbook lists both the 15 and the 17 weapons.
        Assert.Contains("label label \"17品武器\"", mGame.WaitFor("label label \"15品武器\"", 2f));
    }

    [Fact]
    public void ActivityPointAwardIsGivenOnceThePointsAreReached()
    {
        ServerRole role = ToTown();
        Host.Click("activety_button");
        string screen = mGame.WaitFor("degree_des label \"参加3次 活跃度 +20\"", 2f);
        Assert.Contains("name label \"体力领取\"", screen);
        Host.Click("activity_point_button#1");
        // At 0 points the first step's button only shows that it needs 20.
        Assert.NotNull(mGame.WaitFor("\"活跃度达到20可领取\"", 1f));
        tEvent award = Net.StartEvent("CS_RequestActivityPointAward");
        award.set("AWARD_STEP", 1);
        award.Start();
        // The request sent straight to the server is refused for lack of points as well.
        Assert.NotNull(mGame.WaitFor("\"活动积分不足\"", 2f));

        // Three gem upgrades reach the 20 points, per the row's text "3 times, +20".
        mGame.mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.GEM_UPGRADE, 3);
        UI.CloseWindow("ActivetyWindow", true);
        Host.Click("activety_button");
        Assert.NotNull(mGame.WaitFor("complete_text label \"已完成\"", 2f));
        Host.Click("activity_point_button#1");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"获得奖励\"", 2f));
        // The first step's award is 5000 gold.
        Assert.Equal(100000 + 5000, role.mGold);
        Host.Click("gain_reward_window_mask");
        Host.Click("activity_point_button#1");
        // A second click on the same step is refused as already received.
        Assert.NotNull(mGame.WaitFor("\"已经领取过了\"", 2f));
    }

    [Fact]
    public void ActivityShowsItsDetailsAndItsPromptWhenItStarts()
    {
        ToTown();
        Host.Click("activety_button");
        Assert.NotNull(mGame.WaitFor("name label \"宝石升级\"", 2f));
        Host.Click("active_icon_btn#2");
        string screen = mGame.WaitFor("activity_common_window", 2f);
        Assert.NotNull(mGame.WaitFor("describe label \"每天升级宝石3次可获得20点活跃度\"", 2f));
        UI.CloseWindow("ActivityCommonWindow", true);

        // the city war ends at 20:30: before, the count-down to it and the role's kills; after it, its end (as in a
        // session that has not yet shown the war's start: once shown, msbCityWarStartPrompt hides the prompt's place)
        ActivityPromptWindow.msbCityWarStartPrompt = false;
        UI.OpenWindow("ActivityPromptWindow", (int)ACTIVITY_TYPE.CITY_WAR);
        // The expected text depends on the UTC time of day: before 20:30 the kills row, after it
        // the war's end.
        bool bRunning = DateTime.UtcNow.TimeOfDay < new TimeSpan(20, 30, 0);
        screen = mGame.WaitFor(bRunning ? "private_count label \"0击杀\"" : "本次攻城活动无任何服务器奖励", 2f);
        Assert.NotNull(screen);
        // Either text must appear inside the prompt window itself.
        Assert.Contains("activity_prompt_window", screen);
        UI.CloseWindow("ActivityPromptWindow", true);
    }
}
