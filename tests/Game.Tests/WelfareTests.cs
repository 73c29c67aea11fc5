using System;
using Logic;
using Xunit;

// The welfare jobs, in the shared game: the monthly sign-in (SignWindow, MonthlySignConfirmWindow: today's award, a
// missed day signed again for diamonds), the online awards (on_line_button, OnLineAwardWindow: the count-down, then
// the award), the daily missions (DailyMissionsWindow: progress counted by the server, the award once done)
[Collection("Game")]
public class WelfareTests : IDisposable
{
    readonly GameFixture mGame;
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public WelfareTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        UI.CloseAllWindowExceptHostWindow();
    }

    // a new role in the town: the server's role
    ServerRole ToTown()
    {
        string name = "W" + Guid.NewGuid().ToString("N").Substring(0, 7);
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("main_window", 10f));
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    static int Today()
    {
        return DateTime.UtcNow.Day;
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

    [Fact]
    public void TodaysSignInGivesItsAwardOnceAndAMissedDayCostsDiamonds()
    {
        ServerRole role = ToTown();
        Host.Click("sign_button");
        Assert.NotNull(mGame.WaitFor("half_sign_title label \"半勤奖(0/15)\"", 2f));
        Host.Click("sign_info_button#" + Today());

        string screen = mGame.WaitFor("task_name_label label \"签到奖\"", 2f);
        Assert.Contains("half_sign_title label \"半勤奖(1/15)\"", screen);
        Assert.Equal(1 << (Today() - 1), role.mMonthSignFlag);
        Assert.Equal((int)ERROR_CODE.ERROR_ACTION_ALREADY_CHECKED_IN, (int)Request("CS_RequestCheckSign", "SIGN", 0, "DAY", Today())["RESULT"]);
        Host.Click("gain_reward_window_mask");
        if (Today() == 1)
        {
            return;
        }

        Host.Click("sign_info_button#" + (Today() - 1));
        Assert.Contains("label_price label \"20\"", mGame.WaitFor("monthly_sign_confirm_window", 1f));
        int diamond = role.mDiamond;
        Host.Click("monthly_message_ok_button");
        Assert.Contains("half_sign_title label \"半勤奖(2/15)\"", mGame.WaitFor("task_name_label label \"签到奖\"", 2f));
        Assert.True(role.mDiamond < diamond);
    }

    [Fact]
    public void MissedDayIsRefusedWithoutDiamonds()
    {
        ServerRole role = ToTown();
        role.mDiamond = 0;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        int day = Today() == 1 ? 2 : Today() - 1;
        Assert.Equal((int)ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND, (int)Request("CS_RequestCheckSign", "SIGN", 0, "DAY", day)["RESULT"]);
        Host.Click("sign_button");
        Assert.NotNull(mGame.WaitFor("sign_window", 2f));
        Host.Click("sign_info_button#" + day);
        Host.Click("monthly_message_ok_button");
        Assert.NotNull(mGame.WaitFor("\"钻石不足\"", 2f));
        Assert.Equal(0, role.mMonthSignFlag);
    }

    [Fact]
    public void OnlineAwardIsGivenAfterItsCountDownAndRefusedBefore()
    {
        ServerRole role = ToTown();
        Host.Click("on_line_button");
        Assert.NotNull(mGame.WaitFor("countdown_time label \"00:00:", 2f));

        CharacterGameData.Self.mOnline.CountStartServerTime -= 120;
        UI.CloseWindow("OnLineAwardWindow", true);
        Host.Click("on_line_button");
        Assert.NotNull(mGame.WaitFor("awardhint_hint label \"在线1分钟可领取\"", 2f));
        Host.Click("on_line_receive_button");
        Assert.NotNull(mGame.WaitFor("\"在线时间未到\"", 2f));
        Assert.Equal(0, role.mOnlineAwardFlag);

        role.mOnlineCountStart -= 120;
        CharacterGameData.Self.mOnline.CountStartServerTime -= 120;
        UI.CloseWindow("OnLineAwardWindow", true);
        Host.Click("on_line_button");
        Assert.NotNull(mGame.WaitFor("awardhint_hint label \"在线1分钟可领取\"", 2f));
        Host.Click("on_line_receive_button");
        Assert.NotNull(mGame.WaitForGone("on_line_award_window", 2f));
        Assert.Equal(1, role.mOnlineAwardFlag);
        Assert.Equal(100000 + 3000, role.mGold);
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 14001));
    }

    [Fact]
    public void DailyMissionDoneByTheRoleGivesItsAwardOnce()
    {
        ServerRole role = ToTown();
        Assert.Equal((int)ERROR_CODE.ERROR_MISSION_NOT_COMPLETE, (int)Request("CS_RequestAcceptMissionAward", "MISSION_INDEX", 14001)["RESULT"]);
        Request("CS_RequestCheckSign", "SIGN", 0, "DAY", Today());
        Assert.NotNull(mGame.WaitFor("daily_mission_button sprite \"\"\n      new_icon", 2f));

        Host.Click("daily_mission_button");
        string screen = mGame.WaitFor("count_des label \"0/2\"", 2f);
        Assert.Contains("name label \"每日签到\"", screen);
        int gold = role.mGold;
        Host.Click("daily_mission_go_button");
        Assert.NotNull(mGame.WaitFor("task_name_label label \"获得奖励\"", 2f));
        Assert.Equal(gold + 5000, role.mGold);
        Assert.Equal((int)ERROR_CODE.ERRIO_ACTION_ALREADY_RECEIVE, (int)Request("CS_RequestAcceptMissionAward", "MISSION_INDEX", 14001)["RESULT"]);
    }
}
