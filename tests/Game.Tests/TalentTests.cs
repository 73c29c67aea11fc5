using System;
using Logic;
using Xunit;

// The talents, in the shared game: the talent window (TalentWindow, NewTalentWindow) from the main window's
// talent_button, which level 5 opens: a talent raised with talent points, the next one it opens learnt through its task
// (SC_GeniusTaskRunning, SC_GeniusTaskComplete), the class step's task that raises the occupation level
// (CS_RequestUpgradeClassStep, OccupationTransferSuccessWindow); and the refusals: a talent not active or not learnt, too few points, a step too early
[Collection("Game")]
public class TalentTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// UseSDKType is a shared static; it is kept here and restored in Dispose so the next test in
    /// the shared game starts from the same value.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public TalentTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        // The game outlives each test, so the talent window is closed for the next one.
        Host.Click("close_talent_window");
    }

    static string NewName()
    {
        // "L" plus 7 hex digits of a new GUID gives an 8-character name, new for every test, so
        // each test gets its own account and role.
        return "L" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new warrior of that level, in the talent window: the role
    ServerRole ToTalentWindow(string level)
    {
        string name = NewName();
        Assert.NotNull(mGame.LoginNewAccount(name));
        Host.Click("select_fighter/creat_role_icon_button");
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        // The guide is passed first; otherwise a new role starts it (see TownTests).
        mGame.PassGuide(mGame.mServer.mRoleServer.FindRole(name));
        // The GM command sets the level; talent_button shows only from level 5.
        GameFixture.TypeText("level_input", level);
        Host.Click("gm_commod_btn_bg");
        Assert.NotNull(mGame.WaitFor("talent_button", 10f));
        Host.Click("talent_button");
        Assert.NotNull(mGame.WaitFor("talent_window", 2f));
        // NewTalentWindow comes up over the talent window and is closed so the talent icons can be
        // clicked.
        Host.Click("new_talent_window/close_button");
        return mGame.mServer.mRoleServer.FindRole(name);
    }

    // the talent's info, and its button
    void ClickTalent(int talent)
    {
        Host.Click("talent_" + talent + "/talent_icon_button");
        Host.Click("talent_info_button");
    }

    // the task of the town's task list that the role holds second, walked to and done: the screen
    string DoSecondTask(string taskName)
    {
        Assert.NotNull(mGame.WaitFor("name_label label \"" + taskName + "\"", 2f));
        // "btn#2" is the second task's button, so the role must hold the wanted task second.
        Host.Click("btn#2");
        return mGame.WaitFor("task_name_label label \"" + taskName + "\"", 10f);
    }

    [Fact]
    public void TalentRaisedWithTalentPointsOpensTheNextLearntThroughItsTask()
    {
        ServerRole role = ToTalentWindow("10");
        ClickTalent(1);
        Assert.NotNull(mGame.WaitFor("\"天赋【力量】升级到1级\"", 2f));
        ClickTalent(1);
        Assert.Contains("level label \"Lv.2\"", mGame.WaitFor("\"天赋【力量】升级到2级\"", 2f));
        // The client's copy follows the server's answer: both read 70 after two raises.
        Assert.Equal(70, role.mTalentPoint);
        Assert.Equal(70, CharacterGameData.Self.mRoleBaseData.mTalentPoint);

        Host.Click("talent_2/talent_icon_button");
        // Talent 2 is not raised with points; its button takes its unlock task instead.
        Assert.Contains("unlock_task label \"完成任务: 坚韧的考验\"", mGame.WaitFor("label label \"领取任务\"", 1f));
        Host.Click("talent_info_button");
        Assert.NotNull(DoSecondTask("坚韧的考验"));
        // Finishing the task unlocks talent 12502 on the server, and the client then sees it
        // learnt.
        Assert.Equal(GeniusServer.UNLOCKED, (int)role.mGeniusTable.GetRecord(12502)["ACTIVE_STATE"]);
        Assert.True(CharacterGameData.Self.mRoleTalentData.GetDataByID(12502).IsLearned());
    }

    [Fact]
    public void ClassStepTaskRaisesTheOccupationLevel()
    {
        ServerRole role = ToTalentWindow("10");
        // Talent 1 is raised three times before the class step; each click gets half a second so
        // its answer comes before the next.
        for (int i = 0; i < 3; ++i)
        {
            ClickTalent(1);
            Host.Wait(0.5f);
        }
        Host.Click("right_icon/occupation_tansfer_button");
        string screen = mGame.WaitFor("occupation_transfer_window", 1f);
        Assert.Contains("condition_text label \"转职条件: 完成转职任务【狂战士的试炼】\"", screen);
        Assert.Contains("attr_num label \"+500\"", screen);
        Host.Click("close_occupation_transfer_window");
        // Both windows are closed so the town's task list can be reached.
        Host.Click("close_talent_window");

        Assert.NotNull(DoSecondTask("狂战士的试炼"));
        // Profession 102 is the class the success window shows from CharBase 102.
        Assert.Equal(102, role.mProfession);
        Assert.NotNull(mGame.WaitFor("main_window", 2f));
        Assert.Equal(2, CharacterGameData.Self.mRoleBaseData.mOccupationLevel);
        // the new class's name and what it adds (CharBase 102)
        screen = mGame.WaitFor("occupation_transfer_success_window", 2f);
        Assert.NotNull(screen);
        Assert.Contains("attr_name label \"生命\"\n          attr_num label \"+500\"", screen);
        Host.Click("close_occupation_transfer_success_window");
    }

    [Fact]
    public void TalentRequestsAreRefusedAsTheRulesSay()
    {
        ServerRole role = ToTalentWindow("5");
        ClickTalent(3);
        Assert.NotNull(mGame.WaitFor("\"需要主角达到Lv.10\"", 1f));
        // The request is sent directly, past the window's own level check, so the server's refusal
        // is what is tested.
        NetRequest request = Net.StartEvent("CS_RequestGeniusLevelUp") as NetRequest;
        request.set("ID", 12503);
        // The result stays 0 if no answer comes; the half-second wait gives the reply time.
        int result = 0;
        request.Start(resp => result = (int)resp["RESULT"]);
        Assert.NotNull(mGame.WaitFor("talent_window", 1f));
        Host.Wait(0.5f);
        Assert.Equal((int)ERROR_CODE.ERROR_GENIUS_NOT_ACTIVE, result);

        // Five points are set on the server role directly, too few for a raise.
        role.mTalentPoint = 5;
        ClickTalent(1);
        Assert.NotNull(mGame.WaitFor("\"资源不足\"", 2f));
        request = Net.StartEvent("CS_RequestUpgradeClassStep") as NetRequest;
        request.set("ID", 12602);
        request.Start(resp => result = (int)resp["RESULT"]);
        Host.Wait(0.5f);
        Assert.Equal((int)ERROR_CODE.ERROR_CONDITION_NOTMATCH, result);
        // A refused step must not hand out its task.
        Assert.Equal(0, role.mAcceptedTaskList.FindAll(task => task == 12602).Count);
    }
}
