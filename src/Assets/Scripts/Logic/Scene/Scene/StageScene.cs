/*
 * Runs one combat stage. Init marks the stage as entered in the role's stage data and remembers
 * which stage is running. InitUI opens the battle HUD and shows the configured opening talk,
 * either now or after a delay. Server state arrives through SetStageCurrentRunState, which sets
 * waves, monster targets and, through SetEndTime, the countdown. A settled win that is not a
 * time-out first slows Time.timeScale and restores it later; any other result goes straight to
 * OpenSettlementWindow, which can wait for a finish talk or a time-out message before
 * WaitOpenSettlementWindow opens the win or fail window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;

public class StageScene : GameScene
{
    /// <summary>
    /// Seconds left in the stage, set by SetEndTime as the end time minus the current server time;
    /// when it is zero or negative, no timer is started.
    /// </summary>
    public int mTimeLimit = 0;
    /// <summary>
    /// Delayed opening-talk event created in InitUI; it is finished in Close.
    /// </summary>
    public Logic.tEvent mWaitTalk;
    /// <summary>
    /// Timed restore events queued by SlowingDownTime; Close finishes each one along with
    /// mWaitTalk.
    /// </summary>
    List<tEvent> mDifferedEvents = new List<tEvent>();
    /// <summary>
    /// Set false in InitUI and true in Close; CheckIsInSameStage reads it so that delayed
    /// settlement callbacks do nothing once the scene has closed.
    /// </summary>
    protected bool mIsClosed = false;

    /// <summary>
    /// Config ID captured in Init; CheckIsInSameStage compares it with the expected stage.
    /// </summary>
    protected int mRunningSceneID;    // runningScene

    public override bool NeedCheckAreaPos()
    {
        return true;
    }

    public override void Init()
    {
        base.Init();

        // The stage is marked as entered only when the role has stage data with a record for this
        // config ID; otherwise mCurStageIndex keeps its old value.
        if (CharacterGameData.Self != null && CharacterGameData.Self.mRoleStageData!=null)
        {
            int stageIndex = GameScene.Self.mConfigID;
            if (CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageIndex) != null)
            {
                CharacterGameData.Self.mRoleStageData.mCurStageIndex = stageIndex;
                CharacterGameData.Self.mRoleStageData.EnterStageSuccess();
            }
        }

        // Recorded whether or not the stage record exists, so the settlement guard still has a
        // value to compare against.
        this.mRunningSceneID = GameScene.Self.mConfigID;
        EmptyMoveObject.InitPool();

    }

    public override void InitUI()
    {
        mIsClosed = false;
        UI.RunActive("LoadingWindow", "ClientReady", true);

        BattleWindow win = UI.OpenWindow("BattleWindow") as BattleWindow;
        if (win != null)
        {
            win.AddStageBuffs(mConfig, DataCenter.mBufferConfig);
        }
        CommonBattleWindow.Self.ShowAutoBattleButton(true);

        // The sign of STAGE_TALK picks the kind of message: a positive value is a talk ID, a
        // negative value is an alert ID with the sign removed (-12 shows alert 12), and 0 shows
        // nothing.
        int stage_talk = (int)mConfig["STAGE_TALK"];
        if (stage_talk != 0)
        {
            float nTalkTime = (float)mConfig["START_TALK_TIME"];
            // A START_TALK_TIME above 0.001 schedules OnStartStageTalk with the same value after
            // that many seconds; a smaller value shows the message at once.
            if (nTalkTime > 0.001f)
            {
                mWaitTalk = EventCenter.WaitAction(this, "OnStartStageTalk", stage_talk, nTalkTime);
            }
            else 
            {
                if (stage_talk > 0)
                {
                    UI.StartStageTalk(stage_talk);
                }
                else
                {
                    UI.StartStageAlert(-stage_talk, 0, 0, 0);
                }
            }
        }
        // GetWindow only fetches the result window without opening it, so InitOldLevelAndExp runs
        // at stage start, before any settlement shows the window.
        BattleWinWindow win_windows = UI.GetWindow("BattleWinWindow") as BattleWinWindow;
        if (win_windows != null)
        {
            win_windows.InitOldLevelAndExp();
        }

        if (mConfig != null)
        {
            // A UI_PROPERTY above 0 opens the property window and passes that value to it.
            int nPropUI = (int)mConfig["UI_PROPERTY"];
            if (nPropUI > 0)
                UI.OpenWindow("BattlePropertyWindow", nPropUI);
        }
    }

    public override void Close()
    {
        // The flag is set before anything else so that callbacks fired during the rest of Close
        // already see the scene as closed.
        mIsClosed = true;
        base.Close();
        if (mWaitTalk != null)
        {
            mWaitTalk.Finish();
        }
        foreach (tEvent e in mDifferedEvents)
        {
            e.Finish();
        }
    }

    public override void UpdateUIOnCharPublicChanged()
    {
        // A refresh error is logged and swallowed, so the caller never sees an exception from this
        // UI update.
        try
        {
            RolePropertyWindow rpWin = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
            if (rpWin != null && rpWin.IsOpen())
            {
                rpWin.Refresh(null);
            }
        }
        catch (Exception e)
        {
            EditorLOG.logError("========================================================================");
            EditorLOG.logError("Exception catched when updating UI: " + e.Message);
            EditorLOG.logError("         stack trascce: " + e.StackTrace);
            EditorLOG.logError(e.StackTrace);
            EditorLOG.logError("=========================================================================");
        }
    }

    public void OnStartStageTalk(object p)
    {
        // p is the STAGE_TALK value that InitUI passed through EventCenter.WaitAction.
        int stage_talk = (int)p;
        if (stage_talk > 0)
        {
            UI.StartStageTalk(stage_talk);
        }
        else
        {
            // 如果小于0，则为提示ID
            UI.StartStageAlert(-stage_talk, 0, 0, 0);
        }
    }

    public override void SetEndTime(long endTime)
    {
        // 在SetStageCurrentRunState之后执行，因此没有必要由onEnterScene中处理
        mTimeLimit = (int)(endTime - CommonParam.NowServerTime());
        BattleWindow win = UI.GetWindow("BattleWindow") as BattleWindow;
        if (win != null)
        {
            // The running timer is hidden first, so only one of the two countdown styles below is
            // shown.
            win.HideTimeCounter();
            if (mTimeLimit > 0)
            {
                int countDown = (int)mConfig["COUNT_DOWN"];
                if (countDown > 0)
                {
                    // A positive COUNT_DOWN shows the special countdown to the absolute end time
                    // and skips the normal timer.
                    win.ShowSpecialCountDown(CommonParam.NowServerTime() + mTimeLimit);
                    return;
                }
                win.StartCaculateTime(mTimeLimit);
            }
        }
    }

    public override void SetStageCurrentRunState(tNiceData stataData)
    {
        BattleWindow win = UI.GetWindow("BattleWindow") as BattleWindow;
        // BattleWindow must already exist here; it is opened if it is hidden.
        if (!win.IsOpen())
            win.Open();
        int nStartedWave = 0;

        // The TIME_LIMIT timer started here is hidden again by the SetEndTime call at the end,
        // which sets the server's remaining time instead.
        int limitTime = (int)mConfig["TIME_LIMIT"];
        win.StartCaculateTime(limitTime);

        nStartedWave = (int)stataData.get("STARTED_WAVES");
        win.NextWaveStart(nStartedWave);

        ShowStageWellcome();

        int total = (int)mConfig["TOTAL_MONSTER"];
        int target_id = (int)mConfig["TARGET_MONID"];
        int target_hint = (int)mConfig["TARGET_OK_HINT"];

        win.SetTotalMonsters(total, target_id, target_hint);

        // A positive REMAIN_TIME becomes an end time of now + REMAIN_TIME, so mTimeLimit equals
        // REMAIN_TIME; 0 or less hides the timer through SetEndTime(0).
        int remainTime = (int)stataData.get("REMAIN_TIME");
        if (remainTime > 0)
        {
            SetEndTime(CommonParam.NowServerTime() + remainTime);     // 完全以服务器端为准
        }
        else
        {
            SetEndTime(0);
        }

    }

    public virtual void ShowStageWellcome()
    {
        BattleWindow win = UI.GetWindow("BattleWindow") as BattleWindow;
        if (win == null)
            return;
        win.ShowStageWellcome();
    }

    public override void SetTotalWaves(int totalWaves)
    {

    }

    public override void NotifyNextWaveStart(int wave, int tipStringId = 0, int param1 = 0, int param2 = 0, int param3 = 0)
    {
        BattleWindow win = UI.GetWindow("BattleWindow") as BattleWindow;
        if (win != null)
        {
            win.NextWaveStart(wave, tipStringId, param1, param2, param3);
        }
    }

    protected virtual void _OnSettlement(tEvent evt)
    {
        // The countdown is stopped only when the stage did not time out. A win without a time-out
        // plays the slow-motion path first; a loss or a time-out opens the settlement at once.
        bool win = (bool)evt.get("IS_WIN");
        bool isTimeOver = (bool)evt.get("IS_TIMEOVER");
        if (!isTimeOver)
        {
            BattleWindow bWin = UI.GetWindow("BattleWindow") as BattleWindow;
            if (bWin != null)
            {
                bWin.StopCountDownTimer();
            }
        }

        if (win && !isTimeOver)
        {
            SlowingDownTime(evt);
        }
        else
        {
            OpenSettlementWindow(evt);
        }
    }

    public override void Settlement(Logic.tEvent evt)
    {
        // The base settlement runs first, then the stage-specific result handling.
        base.Settlement(evt);
        _OnSettlement(evt);
    }

    protected void SlowingDownTime(tEvent evt)
    {
        // SlowingDown N sets the time scale to 1/N, so N = 4 gives 0.25; a value of 0 or less is
        // logged and treated as 1.
        int nSlowingTimes = (int)DataCenter.mGlobalConfig.GetData("SlowingDown", "VALUE");
        if (nSlowingTimes <= 0)
        {
            LOG.logWarn("ClobalConfig SloingDow is wrong >>>> <= 0");
            nSlowingTimes = 1;
        }
        // Returns when the scale already equals 1/N, so a repeated settlement during slow motion
        // does not queue a second restore.
        if (Time.timeScale == 1.0f / (float)nSlowingTimes)
            return;
        Time.timeScale = 1.0f / (float)nSlowingTimes;
        // RestoreTime is multiplied by the new scale: a RestoreTime of 2 with a scale of 0.25
        // gives a 0.5 delay before RestoreTimeScale runs with the settlement event.
        float nRestoreTime = (float)DataCenter.mGlobalConfig.GetData("RestoreTime", "VALUE") * Time.timeScale;
        tEvent e = EventCenter.WaitAction(this, "RestoreTimeScale", evt, nRestoreTime);
        if (e != null)
        {
            mDifferedEvents.Add(e);
        }
    }

    public void RestoreTimeScale(object obj)
    {
        // The normal speed comes back before the settlement path continues; the win animation
        // plays only if the player character is alive.
        Time.timeScale = 1.0f;
        OpenSettlementWindow(obj);

        if (!Character.Self.IsDead())
        {
            Character.Self.StopAI();
            Character.Self.StopMove(true);

            Character.Self.ImmPlayAnim(CommonParam.WinAnimName, true);
        }
    }

    public virtual void OpenSettlementWindow(object obj)
    {
        // Nothing happens when BattleWindow is closed.
        if (!UI.GetWindow("BattleWindow").IsOpen())
            return;

        Logic.tEvent evt = obj as Logic.tEvent;
        bool win = (bool)evt.get("IS_WIN");
        // The default delay before WaitOpenSettlementWindow is 2 seconds; a time-out loss raises
        // it to 5.
        float waitTime = 2.0f;
        if (win)
        {
            int finish_talk = (int)mConfig["FINISH_TALK"];
            if (finish_talk > 0)
            {
                // On a win with a FINISH_TALK, the result event is stored on the talk under
                // RESULT_EVENT, and OnTalkFinish continues from there; the return skips the timed
                // call. If the talk fails to start, the 2-second timer is used.
                tEvent evtTalk = UI.StartStageTalk(finish_talk, OnTalkFinish);
                if (evtTalk != null)
                {
                    evtTalk.set("RESULT_EVENT", obj);
                    return;
                }
            }
        }
        else
        {
            bool timeOver = (bool)evt["IS_TIMEOVER"];
            if (timeOver)
            {
                // On a time-out loss, a friendly message closes itself after 5 seconds, and its
                // close handler also calls WaitOpenSettlementWindow with the same event.
                MessageWindow msgWnd = UI.GetMessageWindowToOpen(ERROR_CODE.ERROR_STAGE_TIME_OUT);
                if (msgWnd != null)
                {
                    msgWnd.Options.mBtnType = MsgWinButtonType.eCLOSE_FRIENDLY;
                    msgWnd.Options.mCountDownSecondsToCLose = 5;
                    msgWnd.Open();
                    msgWnd.mOnClosed = delegate () { WaitOpenSettlementWindow(obj); };
                    waitTime = 5;
                }
            }
        }

        EventCenter.WaitAction(this, "WaitOpenSettlementWindow", obj, waitTime);
    }

    public void OnTalkFinish(Logic.tEvent talk)
    {
        // Reads back the result event that OpenSettlementWindow stored on the talk; nothing
        // happens if it is missing.
        Logic.tEvent obj = talk.getObject("RESULT_EVENT") as tEvent;
        if (obj != null)
        {
            WaitOpenSettlementWindow(obj);
        }
    }

    protected bool CheckIsInSameStage(int expectedStageIndex)
    {
        // Returns false when a different stage is running or the scene has closed.
        if (this.mRunningSceneID != expectedStageIndex || this.mIsClosed)
        {
            return false;
        }
        return true;
    }

    public virtual void WaitOpenSettlementWindow(object obj)
    {
        // Guards the delayed callers (timer, talk and message close) so no result window opens
        // after the stage has ended or changed.
        if (mConfig == null || !CheckIsInSameStage(this.mConfigID))
        {
            return;
        }

        // The player is put back on the default AI node and the direction hint is closed before
        // the win or fail window opens with the same event.
        Character.Self.StartAINode("Node_DefaultAINode");
        UI.CloseWindow("GoDirWindow", true);

        Logic.tEvent evt = obj as Logic.tEvent;
        bool win = (bool)evt.get("IS_WIN");
        if (win)
        {
            UI.OpenWindow("BattleWinWindow", evt);
        }
        else
        {
            UI.OpenWindow("BattleFailWindow", evt);
        }
    }


    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        if (line == null)
        {
            targetPos = Vector2.zero;
            return null;
        }

        // Walks the line's walk path from nowPos.x by |len|, going right when dir.x is above 0 and
        // left otherwise (dir.x of 0 counts as left). With no line, the target is zero and the
        // result is null.
        return line.mWalkPath.FindPosByLen(nowPos.x, dir.x > 0, Mathf.Abs(len), out targetPos);
    }

    public void LoopTweenPosBackground()
    {
        string prefix = "loop_bg_";
        List<UISprite> connects = new List<UISprite>();
        // Looks up loop_bg_1 through loop_bg_10 under the scene node and skips any that are
        // missing; at least two sprites are needed.
        for (int i = 1; i <= 10; ++i)
        {
            UISprite sprite = GameCommon.FindComponent<UISprite>(MainStart.msSceneNode, prefix + i.ToString());
            if (sprite != null)
                connects.Add(sprite);
        }

        if (connects.Count < 2)
        {
            return;
        }

        UISprite first = connects[0];
        UISprite last = connects[connects.Count - 1];

        //无限循环两张图，以图的中心作为参考点
        float startPosX = first.transform.localPosition.x;
        float endPosX = last.transform.localPosition.x;

        // Widths are the sprite width times the x scale, so scaled sprites span their shown size.
        float firstWidth = first.width * first.transform.localScale.x;
        float lastWidth = last.width * last.transform.localScale.x;

        bool bRight = (startPosX < endPosX);
        // startPosX and endPosX become the outer edges of the strip. Example: first sprite at x=0,
        // last at x=100, both 100 wide: bRight is true, start is -50, end is 150, and the span is
        // 200.
        startPosX += (bRight ? -firstWidth : firstWidth) / 2;
        endPosX += (bRight ? lastWidth : -lastWidth) / 2; 

        float totalTime = 20f; //总时间

        foreach (var item in connects)
        {
            float width = item.width * item.transform.localScale.x;
            // Each sprite first moves until its far edge meets endPosX. In the example, its center
            // goes to 100, the y position is kept.
            Vector3 needEndPos = new Vector3(endPosX + (bRight ? -width : width) / 2, 0, 0);
            needEndPos = new Vector3(needEndPos.x, item.transform.localPosition.y, 0);

            float needPosX = Math.Abs(needEndPos.x - item.transform.localPosition.x);
            float allPosX = Math.Abs(endPosX - startPosX);
            // The time is proportional to the distance, so every sprite moves at span/20 per
            // second: the first sprite needs 100/200*20 = 10 seconds. A zero distance becomes 0.01
            // so that the tween still finishes and sets up the loop.
            float needTime = needPosX / allPosX * totalTime;
            if (needTime == 0)
            {
                needTime = 0.01f;
            }

            var tween = TweenPosition.Begin(item.gameObject, needTime, needEndPos);
            tween.AddOnFinished(delegate () 
            { 
                // After the first pass, the tween loops over the full span for 20 seconds, from
                // half a width before start to half a width before end (-100 to 100 in the
                // example), and keeps the same speed.
                tween.from = new Vector3(startPosX + (bRight ? -width : width) / 2, item.transform.localPosition.y, 0);
                tween.to = new Vector3(endPosX + (bRight ? -width : width) / 2, item.transform.localPosition.y, 0);
                tween.style = UITweener.Style.Loop;
                tween.onFinished.Clear();
                tween.duration = totalTime;
                tween.ResetToBeginning();
                tween.PlayForward();
            });

        }
    }

    public void ShowPromptInfo(Action selectAction)
    {
        // Each color string is a prefix; "[-]" after the name or value ends that color in NGUI
        // markup.
        var colorName = GameCommon.GetStrColorByRGB(235, 210, 245);
        var colorConitem = GameCommon.GetStrColorByRGB(255, 255, 50);
        var colorValue2 = GameCommon.GetStrColorByRGB(255, 25, 85);

        string promptString = string.Empty;
        string confitemName = colorConitem;
        string confitemValue = colorValue2;

        int type = (int)mConfig["ACTIVITY_ID"];
        if (type != 0)
        {
            ActivityDataEntry activityEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(type);
            if (activityEntry == null)
            {
                LOG.logError("ActivityDataEntry is null >>> " + type);
                // An activity ID without an entry logs an error and returns, and no prompt window
                // is shown.
                return;
            }

            string activityName = (string)activityEntry.mActivityConfigRecord["NAME"];
            confitemName += string.Format("[{0}][-]", activityName);

            if (activityEntry.HaveAllComplete())
            {
                confitemValue += string.Format("{0}[-]", activityEntry.mAccessCount);
                int circleType = (int)activityEntry.mActivityConfigRecord["CIRCLE_TYPE"];
                string typeName = GameCommon.Translate("今天");
                // The week wording replaces the day wording only when CIRCLE_TYPE is WEEK.
                if (circleType == (int)ACTIVITY_TIME_TYPE.WEEK) typeName = GameCommon.Translate("本周");
                promptString = string.Format(GameCommon.Translate("您{0}的{1}已经全部做完"), typeName, confitemName);
            }
            else
            {
                int needLevel = activityEntry.mNeedLevel;
                int openLevel = (int)mConfig["OPEN_LEVEL"];
                // The required level is the higher of the activity's level and the stage's
                // OPEN_LEVEL, so 20 and 25 give 25.
                needLevel = Math.Max(needLevel, openLevel);
                bool currentLevel = CharacterGameData.Self.mRoleBaseData.mLevel >= needLevel;

                int preScene = (int)mConfig["PRE_SCENE"];

                if (!currentLevel)
                {
                    confitemValue += string.Format("<{0}[-]", needLevel);
                    promptString = string.Format(GameCommon.Translate("您的等级{0}, 不满足{1}活动的要求"), confitemValue, confitemName);
                }
                else if (preScene != 0)
                {
                    StageData neighborStage = CharacterGameData.Self.mRoleStageData.GetDataByIndex(preScene);
                    if (neighborStage != null)
                    {
                        // The previous stage counts as passed once it has at least one star.
                        bool neighborStagePass = neighborStage.mStar >= 1;
                        if (!neighborStagePass)
                        {
                            promptString = string.Format(GameCommon.Translate("通关[{0}关卡{1}-{2}]后解锁"),
                                                         UICommon.GetStageTypeName(neighborStage.GetStageType()),
                                                         neighborStage.mChapter,
                                                         neighborStage.mStageOrder);
                        }
                    }
                }
            }
        }
        else
        {
            StageData curStage = CharacterGameData.Self.mRoleStageData.GetDataByIndex(mConfigID);
            if (curStage != null)
            {
                int curChapter = curStage.GetShowChapter();
                int curOrder = curStage.mStageOrder;

                if (curChapter > 0)
                {
                    confitemName += string.Format("[{0}-{1}][-]", curChapter, curOrder);

                    bool haveSurplusCount = curStage.HaveSurplusCountToday();
                    bool IsEnoughLevel = curStage.HaveEnoughLevel();
                    bool isUnlocked = curStage.mbUnlock;
                    // The checks run in a set order: remaining count today, then level, then
                    // unlock; only the first failing one sets the message.
                    if (!haveSurplusCount)
                    {
                        confitemValue += string.Format("{0}[-]", 0);
                        promptString = string.Format(GameCommon.Translate("您今天的{0}剩余次数为{1}"), confitemName, confitemValue);
                    }
                    else if (!IsEnoughLevel)
                    {
                        confitemValue += string.Format("<{0}[-]", curStage.mNeedLevel);
                        promptString = string.Format(GameCommon.Translate("您的等级{0}, 不满足{1}关卡的要求"), confitemValue, confitemName);
                    }
                    else if (!isUnlocked)
                    {
                        promptString = string.Format(GameCommon.Translate("{0}关卡{1}未解锁"), UICommon.GetStageTypeName(curStage.GetStageType()), confitemName);
                    }
                }
            }
        }

        if (string.IsNullOrEmpty(promptString))
        {
            // When no other reason was found, a lack of physical power versus COST_POWER is
            // reported.
            int needPower = (int)mConfig["COST_POWER"];
            int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower();
            if (nowPower < needPower)
                promptString = GameCommon.Translate("体力不足");
        }

        if (string.IsNullOrEmpty(promptString))
        {
            // The general fallback means promptString is never empty below, so the prompt window
            // is always requested once this point is reached.
            promptString = GameCommon.Translate("条件不符");
        }

        if (!string.IsNullOrEmpty(promptString))
        {
            var promptWindow = UI.OpenWindow("PromptMessageWindow", promptString) as PromptMessageWindow;
            if (promptWindow != null)
            {
                // The caller's action is handed to the prompt window as its select action.
                promptWindow.mSelectAction = selectAction;
            }
        }
    }

    /// <summary>
    /// Does nothing in this class; derived scenes can override it to react when a story line
    /// starts.
    /// </summary>
    public virtual void OnStoryLineStart(StoryLineObject storyLine) { }
}
