/*
 * Drives the town's main HUD: it shows the role's head, level, exp, gold, diamonds, stamina,
 * clock, battery, team members, online-award countdown, red-dot icons and text tips, and opens
 * other windows from its buttons. Init binds button event names to methods of this window by name.
 * A static listener routes gold, level and prestige events through CallActionOnce, which runs an
 * action at once or queues it on OnMainWinOpened until the deferred call half a second after
 * OnOpen. Update polls timed activity prompts once a second and the battery once a minute. Static
 * flags keep prompt and tip state across openings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClientLocalMessages;
using Logic;

public class MainWindow : tWindow
{
    private UILabel mTimeLabel;
    /// <summary>
    /// Minute last written to the clock label; OnOpen sets it to -1, which no real minute (0 to 59)
    /// equals, so the first ShowNowTime always writes the label.
    /// </summary>
    private float mTimeMinute;
    private UISlider mBatteryBar;
    private UISprite mBatteryForeground;
    /// <summary>
    /// Value of realtimeSinceStartup at the last battery read; Update reads the battery again once
    /// more than mBatteryShowTimeSpace seconds have passed since then.
    /// </summary>
    private float mBatteryShowTime;
    private float mBatteryShowTimeSpace;
    private UISlider mExpBar;
    /// <summary>
    /// Pending three-second timer that stops the exp bar flash and settles the bar on the true
    /// percent; it is finished before a new one starts and again in OnClose.
    /// </summary>
    private tEvent mExpWaitEvt;
    private UILabel mMatchTimeLabel;
    /// <summary>
    /// Step of TroopPrompt: 0 does nothing, 1 asks the server for team info and moves to 2, and any
    /// other value runs the announcement and return-to-leader step, then goes back to 0.
    /// </summary>
    private int mNeedPromptState;
    /// <summary>
    /// True while the row of function buttons is expanded; LaunchAndShrinkButton flips it, and the
    /// equip, fashion and pet tips are shown only while it is true.
    /// </summary>
    private bool mbOpenLaunchAndShrink = true;
    /// <summary>
    /// Static so the world boss prompt opens at most once per process, not once per opening of this
    /// window.
    /// </summary>
    public static bool msbHadWorldBossPrompt;
    /// <summary>
    /// Read in OnOpen; NeedJudgeWorldBossPrompt sets it only while the prompt has not been shown
    /// yet.
    /// </summary>
    public static bool msbNeedJudgeWorldBossPrompt;
    public static bool msbReturnToLeaderSceneImmediately;
    /// <summary>
    /// Static switches that let the learn-skill, compose-equip and better-equip tips appear; other
    /// code sets them.
    /// </summary>
    public static bool msbShowLearnNewSkill;
    public static bool msbShowNewComposeEquip;
    public static bool msbShowNewBetterEquip;
    /// <summary>
    /// Set to true near the end of OnOpen and to false in OnClose; CallActionOnce reads it to
    /// decide between running an action now and queuing it.
    /// </summary>
    public static bool msIsOpen;
    /// <summary>
    /// Static so the game-logic listener is registered only once, even if Init runs again for a new
    /// instance.
    /// </summary>
    private static bool msIsListenerInited;
    private tEvent mOnlineAwardRfreshTimer;
    /// <summary>
    /// Reused buffer for activity lookups; it is cleared before each GetActivityEntryByType call so
    /// old entries never leak into the result.
    /// </summary>
    private List<ActivityDataEntry> mTempActivities = new List<ActivityDataEntry> ();
    /// <summary>
    /// Today's activity and guild battle time windows, rebuilt on each opening by
    /// InitPromptTimeInfo and cleared on close.
    /// </summary>
    private List<PromptTimeInfo> mPromptTimeList = new List<PromptTimeInfo> ();
    /// <summary>
    /// Time.time of the last JudgePrompt pass; with mPromptJudgeSpaceTime set to 1 in OnOpen,
    /// Update judges prompts at most once a second.
    /// </summary>
    private float mPromptJudgeTime;
    private float mPromptJudgeSpaceTime;

    /// <summary>
    /// Queue of actions waiting for the window. CallOnOpenCallBack invokes them all with the
    /// window, then sets the event to null, so each queued action runs once.
    /// </summary>
    public static event Action<MainWindow> OnMainWinOpened;

    /// <summary>
    /// Runs the action now only when the window is flagged open and UI.GetWindow finds it. In every
    /// other case the action is queued and runs after the next opening. That includes the case
    /// where the flag is set but the lookup returns null.
    /// </summary>
    public static void CallActionOnce (Action<MainWindow> action)
    {
        if (MainWindow.msIsOpen) {
            MainWindow mainWin = UI.GetWindow ("MainWindow") as MainWindow;
            if (mainWin != null) {
                action (mainWin);
            } else {
                MainWindow.OnMainWinOpened += action;
            }
        } else {
            MainWindow.OnMainWinOpened += action;
        }
    }

    /// <summary>
    /// Static, so it also receives events while the window is closed; window work goes through
    /// CallActionOnce and is applied on the next opening. A gold change also refreshes
    /// RoleCultivateWindow directly, but only while that window is open.
    /// </summary>
    public static void OnGameLogicEvent (LocalEventMsgEntry eventMsg)
    {
        switch (eventMsg.mEventType) {
        case LocalEventType.CHAR_GOLD_CHANGED:
            CallActionOnce ((MainWindow mainWin) => {
                mainWin.CultivateNewIcon ();
                mainWin.RefreshSkillRedPoint ();
            });
            RoleCultivateWindow window = UI.GetWindow ("RoleCultivateWindow") as RoleCultivateWindow;
            if (window != null && window.IsOpen ()) {
                window.ShowNewIcon ();
                window.ShowCostItemInfo (null);
            }
            break;
        case LocalEventType.CHAR_OCCUPATION_CHANGED:
        case LocalEventType.CHAR_LEVELUP:
            // Runs before the actions are queued or run, so when the window is already open its
            // immediate refresh comes after this talent update.
            CharacterGameData.Self.mRoleTalentData.OnCharLevelUp ();
            CallActionOnce ((MainWindow mainWin) => {
                mainWin.RefreshSkillRedPoint ();
                mainWin.ShowLearnNewSkillFriendshipTip ();
                mainWin.ShowTalentFriendlyTip ();
            });
            break;
        case LocalEventType.CHAR_PRESTIGE_POINT_CHANGED:
            CallActionOnce ((MainWindow mainWin) => {
                mainWin.TalentNewIcon ();
                mainWin.ShowTalentFriendlyTip ();
            });
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Binds each "Button_" + object name click event to a method of this window named by string. A
    /// renamed method or button object silently breaks its binding, because names are matched at
    /// run time.
    /// </summary>
    public override void Init ()
    {
        Logic.EventCenter.StaticRegister ("Button_role_equip_button", new WindowEventFactory (this, "OpenRoleEquipWindow"));
        Logic.EventCenter.StaticRegister ("Button_role_fashion_button", new WindowEventFactory (this, "OpenRoleFashionWindow"));
        Logic.EventCenter.StaticRegister ("Button_role_cultivate_button", new WindowEventFactory (this, "OpenRoleCultivateWindow"));
        Logic.EventCenter.StaticRegister ("Button_role_skill_button", new WindowEventFactory (this, "OpenRoleSkillWindow"));
        Logic.EventCenter.StaticRegister ("Button_troop_button", new WindowEventFactory (this, "OpenCreateTroopWindow"));
        Logic.EventCenter.StaticRegister ("Button_activety_button", new WindowEventFactory (this, "OpenActivetyWindow"));
        Logic.EventCenter.StaticRegister ("Button_stage_button", new WindowEventFactory (this, "OpenEnterStageWindow"));
        Logic.EventCenter.StaticRegister ("Button_shop_button", new WindowEventFactory (this, "OpenShopWindow"));
        Logic.EventCenter.StaticRegister ("Button_friend_button", new WindowEventFactory (this, "OpenFriendWindow"));
        Logic.EventCenter.StaticRegister ("Button_title_button", new WindowEventFactory (this, "OpenPlayerTitleWindow"));
        Logic.EventCenter.StaticRegister ("Button_pet_button", new WindowEventFactory (this, "OpenPetWindow"));
        Logic.EventCenter.StaticRegister ("Button_talent_button", new WindowEventFactory (this, "OpenTalentWindow"));
        Logic.EventCenter.StaticRegister ("Button_on_line_button", new WindowEventFactory (this, "OpenOnLineWindow"));
        Logic.EventCenter.StaticRegister ("Button_guild_button", new WindowEventFactory (this, "OpenGuildWindow"));
        Logic.EventCenter.StaticRegister ("Button_launch_shrink_button", new WindowEventFactory (this, "LaunchAndShrinkButton"));
        Logic.EventCenter.StaticRegister ("Button_ranking_button", new WindowEventFactory (this, "OpenRankingWindow"));
        Logic.EventCenter.StaticRegister ("Button_sign_button", new WindowEventFactory (this, "OpenSignWindow"));
        Logic.EventCenter.StaticRegister ("Button_pvp_button", new WindowEventFactory (this, "OpenPvpWindow"));
        Logic.EventCenter.StaticRegister ("Button_arena_button", new WindowEventFactory (this, "OnEnterArenaTown"));
        Logic.EventCenter.StaticRegister ("Button_luck_draw_button", new WindowEventFactory (this, "OpenLuckDrawWindow"));
        Logic.EventCenter.StaticRegister ("Button_recharge_button", new WindowEventFactory (this, "OpenRechargeWindow"));
        Logic.EventCenter.StaticRegister ("Button_vip_button", new WindowEventFactory (this, "OpenVipWindow"));
        Logic.EventCenter.StaticRegister ("Button_welfare_button", new WindowEventFactory (this, "OpenWelfareWindow"));
        Logic.EventCenter.StaticRegister ("Button_first_cash_button", new WindowEventFactory (this, "OpenFirstCashWindow"));
        Logic.EventCenter.StaticRegister ("Button_recharge_rebate_button", new WindowEventFactory (this, "OpenRechargeRebateWindow"));
        Logic.EventCenter.StaticRegister ("Button_mail_tip_btn", new WindowEventFactory (this, "MailTipBtn"));
        Logic.EventCenter.StaticRegister ("Button_set_up_button", new WindowEventFactory (this, "OpenSetUpWindow"));
        Logic.EventCenter.StaticRegister ("Button_daily_mission_button", new WindowEventFactory (this, "OpenDailyMissionsWindow"));
        Logic.EventCenter.StaticRegister ("Button_strong_button", new WindowEventFactory (this, "OpenStrongWindow"));
        Logic.EventCenter.StaticRegister ("Button_festival_button", new WindowEventFactory (this, "OpenFestivalActivityWindow"));
        Logic.EventCenter.StaticRegister ("Button_add_gold_button", new WindowEventFactory (this, "AddGoldButton"));
        Logic.EventCenter.StaticRegister ("Button_add_diamond_button", new WindowEventFactory (this, "AddDiamondButton"));
        Logic.EventCenter.StaticRegister ("Button_gm_commod_btn_bg", new WindowEventFactory (this, "GMCommod"));
        CommonButtonMethod.Init ();
        if (!MainWindow.msIsListenerInited) {
            // Guarded by the static flag, so OnGameLogicEvent is added to the channel once per
            // process and events are not handled twice.
            LocalEventMessage.ListenOnChannel (LocalEventChannel.GameLogicEventsChannel, new Action<LocalEventMsgEntry> (MainWindow.OnGameLogicEvent));
            MainWindow.msIsListenerInited = true;
        }
    }

    /// <summary>
    /// Starts a coroutine on this window that waits the given seconds (WaitForSeconds, so scaled
    /// game time) and then invokes the callback. The returned Coroutine is the handle from
    /// StartCoroutine.
    /// </summary>
    private UnityEngine.Coroutine DefferedCall (float seconds, Action callBack)
    {
        return this.StartCoroutine (_DefferedCall (seconds, callBack));
    }

    private IEnumerator _DefferedCall (float seconds, Action callBack)
    {
        yield return new UnityEngine.WaitForSeconds (seconds);
        callBack();
    }

    /// <summary>
    /// Opens the task trace window alongside the main window; OnClose closes it again.
    /// </summary>
    private void OpenTaskTraceWin ()
    {
        TaskTroopWindow window = UI.OpenWindow ("TaskTroopWindow") as TaskTroopWindow;
    }

    /// <summary>
    /// Order matters. The exp bar, clock label and battery bar are cached first because
    /// SetRoleInfos, ShowNowTime and ShowBatteryPower use them. The prompt list is built before the
    /// first JudgePrompt. The stamina view is bound last and unbound in OnClose.
    /// </summary>
    public override void OnOpen ()
    {
        this.mExpBar = this.GetComponent<UISlider> ("role_exp_bar");
        this.mTimeLabel = this.GetComponent<UILabel> ("now_time_info");
        this.mTimeMinute = -1f;
        this.mBatteryBar = this.GetComponent<UISlider> ("battery_bar");
        this.mBatteryForeground = this.mBatteryBar.foregroundWidget.GetComponent<UISprite> ();
        // Shows a full bar until ShowBatteryPower below reads the real level.
        this.mBatteryBar.value = 1f;
        // Sixty seconds between battery reads in Update, because each read opens a system file.
        this.mBatteryShowTimeSpace = 60f;
        UI.OpenWindow ("TownYaoganWindow", null);
        UI.OpenWindow ("ChatWindow", false);
        this.InitOperate ();
        this.SetRoleInfos ();
        this.RefreshRoleWealth ();
        this.RefreshPowerView ();
        this.CheckNewAndTips ();
        this.ShowOnLineInfo (null);
        this.TroopPrompt ();
        this.SetMemeberInfo ();
        // Only schedules the queued actions; they run half a second later, after msIsOpen below is
        // already true.
        this.CallOnOpenCallBack ();
        MainWindow.msIsOpen = true;
        this.OpenTaskTraceWin ();
        this.VisibleMatchInfo ();
        this.InitPromptTimeInfo ();
        this.JudgePrompt ();
        this.StartUpdate ();
        // The world boss prompt is judged here only when NeedJudgeWorldBossPrompt asked for it
        // before this opening.
        if (MainWindow.msbNeedJudgeWorldBossPrompt) {
            this.JudgeActivityWorldBossPrompt ();
        }
        this.VisibleFestivalButton ();
        this.VisibleFirstCashBtn ();
        this.LaunchAndShrink ();
        this.SetLaunchShrinkBg (null);
        this.ShowBatteryPower ();
        this.VisibleSignButton ();
        CharacterGameData.Self.mPhysicalPower.BindPowerView (new Action (this.RefreshPowerView));
    }

    /// <summary>
    /// After half a second, hands this window to every queued action and then clears the event.
    /// Actions queued during the delay are included, and the clearing keeps any of them from firing
    /// again on a later opening.
    /// </summary>
    private void CallOnOpenCallBack ()
    {
        DefferedCall (0.5f, delegate() {
            if (null != MainWindow.OnMainWinOpened)
                MainWindow.OnMainWinOpened (this);
            MainWindow.OnMainWinOpened = null;
        });
    }

    /// <summary>
    /// Drops cached components and timers and resets the prompt state, so the next OnOpen starts
    /// fresh. It also closes the child windows this window opens.
    /// </summary>
    public override void OnClose ()
    {
        this.mTimeLabel = null;
        this.mTimeMinute = 0f;
        this.mBatteryBar = null;
        this.mBatteryShowTime = 0f;
        this.mBatteryShowTimeSpace = 0f;
        // Restores full alpha and stops the flash tween, so a close in the middle of the
        // SetRoleExpLabel flash does not leave the bar faded for the next opening.
        if ((this.mExpBar != null) && (this.mExpBar.foregroundWidget != null)) {
            this.mExpBar.foregroundWidget.alpha = 1f;
            UITweener tweener = this.mExpBar.foregroundWidget.GetComponent<UITweener> ();
            if ((tweener != null) && tweener.enabled)
            {
                tweener.enabled = false;
            }
        }
        this.mExpBar = null;
        if (this.mExpWaitEvt != null) {
            this.mExpWaitEvt.Finish ();
            this.mExpWaitEvt = null;
        }
        this.mMatchTimeLabel = null;
        this.mNeedPromptState = 0;
        this.ResetPromptTimeInfo ();
        MainWindow.msIsOpen = false;
        UI.CloseWindow ("TaskTroopWindow", true);
        UI.CloseWindow ("ChatWindow", true);
        UI.CloseWindow ("ChatSmallWindow", true);
        UI.CloseWindow ("TownYaoganWindow", true);
        UI.CloseWindow ("ActivityPromptWindow", true);
        UI.CloseWindow ("TownHangUpWindow", true);
        // A new delegate for the same method and target compares equal to the one bound in OnOpen
        // under C# delegate equality, which is what lets it match the bound view.
        CharacterGameData.Self.mPhysicalPower.UnBindPowerView (new Action (this.RefreshPowerView));
    }

    /// <summary>
    /// Ends and forgets the refresh timer before asking the server for fresh online award times.
    /// </summary>
    private void _OnlineAwardRefreshTimer ()
    {
        if (this.mOnlineAwardRfreshTimer != null)
        {
            this.mOnlineAwardRfreshTimer.Finish ();
        }
        this.mOnlineAwardRfreshTimer = null;
        this.SyncOnlineInfoAndShow (null);
    }

    /// <summary>
    /// Matches the one-object signature that CallBack needs, so the online countdown can call it
    /// when it reaches zero. It asks the server to resync the award times and redraws the button in
    /// the reply callback; obj is not read.
    /// </summary>
    public void SyncOnlineInfoAndShow (object obj)
    {
        CharacterGameData.Self.mOnline.RequestSyncOnlineAwardTime (delegate() {
            this.ShowOnLineInfo (null);
        });
    }

    /// <summary>
    /// Hides the online-award button when there is no next award. With an award pending it compares
    /// the next award server time with now. Example: next 1000, now 1010 gives -10, so the icon
    /// hides, the effect shows and the label reads the claimable text. A delta of 0 or more starts
    /// a countdown whose end calls SyncOnlineInfoAndShow, which comes back here with fresh data.
    /// </summary>
    public void ShowOnLineInfo (object obj)
    {
        if (!this.IsOpen ()) {
            return;
        }
        UnityEngine.GameObject go = this.GetSub ("on_line_button");
        if (go == null) {
            return;
        }
        long nextTime;
        if (!CharacterGameData.Self.mOnline.GetNextAwardServerTime (out nextTime)) {
            go.SetActiveBetter (false);
        } else {
            go.SetActiveBetter (true);
            long deltaTime = nextTime - CommonParam.NowServerTime ();
            if (deltaTime < 0L) {
                this.SetVisible (false, new string[] {
                    "on_line_icon"
                });
                this.SetVisible (true, new string[] {
                    "on_line_effect"
                });
                this.SetText ("on_line_time", GameCommon.Translate ("可领取"));
            } else {
                this.SetVisible (true, new string[] {
                    "on_line_icon"
                });
                this.SetVisible (false, new string[] {
                    "on_line_effect"
                });
                this.SetCountdownTime ("on_line_time", nextTime, new CallBack (this, "SyncOnlineInfoAndShow", null));
            }
        }
    }

    public void VisibleSignButton ()
    {
        this.SetVisible ("sign_button", OpenFunction.FunctionIsOpen (eFunctionIndex.eSign));
    }

    /// <summary>
    /// The friend button carries BarType 1, which OpenFriendWindow reads to choose the tab it
    /// opens.
    /// </summary>
    private void InitOperate ()
    {
        this.SetButtonData ("friend_button", "BarType", 1);
    }

    private void CheckNewAndTips ()
    {
        this.ShowAllNewIcon ();
        this.ShowAllFriendshipTip ();
    }

    /// <summary>
    /// Fills the own head-icon button's data with the role's identity, level, team and head index,
    /// so the same keys as the team member buttons in SetMemeberInfo are present.
    /// </summary>
    private void SetRoleInfos ()
    {
        UnityEngine.GameObject sub = this.GetSub ("role_common_info");
        UICommon.SetRoleSelfHeadIcon (sub, "head_icon", false);
        NiceData data = GameCommon.GetButtonData (sub, "player_head_icon_button");
        data.set ("ID", CharacterGameData.Self.mRoleBaseData.mDBID);
        data.set ("LEVEL", CharacterGameData.Self.mRoleBaseData.mLevel);
        data.set ("PLAYER_NAME", CharacterGameData.Self.mRoleBaseData.mName);
        data.set ("PROFESSION", CharacterGameData.Self.mRoleBaseData.mProfession);
        data.set ("GENDER", CharacterGameData.Self.mRoleBaseData.mGender);
        data.set ("TEAM_ID", CharacterGameData.Self.mRoleTroopData.mTeamID);
        data.set ("ON_LINE", true);
        data.set ("HEAD_INDEX", CharacterGameData.Self.mRoleEquipData.GetUsingFashionHeadIndex ());
        this.SetCurRoleLevel ();
        // Exp fraction for the bar, for example 150 of 600 gives 0.25. The division is done in
        // float, so an mCurNeedExp of zero gives infinity or NaN instead of throwing.
        float expPercent = ((float) CharacterGameData.Self.mRoleBaseData.mLevelExp) / CharacterGameData.Self.mRoleBaseData.mCurNeedExp;
        if (this.mExpBar != null) {
            this.mExpBar.value = expPercent;
        }
    }

    public void SetCurRoleLevel ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        this.SetText ("level_label", CharacterGameData.Self.mRoleBaseData.mLevel.ToString ());
    }

    /// <summary>
    /// Updates the exp bar with a three-second flash. If the new fraction is above the bar's
    /// current value the bar jumps to it; otherwise it shows full (1) during the flash. Example:
    /// bar at 0.8 and after a level-up exp 100 of 1000 gives 0.1. That is not above 0.8, so the bar
    /// shows 1 while flashing and then drops to 0.1.
    /// </summary>
    public void SetRoleExpLabel ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        float currentValue = this.mExpBar.value;
        float percent = ((float) CharacterGameData.Self.mRoleBaseData.mLevelExp) / CharacterGameData.Self.mRoleBaseData.mCurNeedExp;
        float tweenAimValue = (percent > currentValue) ? percent : 1f;
        this.mExpBar.value = tweenAimValue;
        UnityEngine.GameObject go = this.mExpBar.foregroundWidget.gameObject;
        // The alpha tween is created once with a ping-pong style and reused on later calls; only
        // its enabled flag is switched afterwards.
        var tween = go.GetComponent<TweenAlpha> ();
        if (tween == null) {
            tween = TweenAlpha.Begin (this.mExpBar.foregroundWidget.gameObject, 0.2f, 0.5f);
            tween.style = UITweener.Style.PingPong;
            tween.PlayForward ();
        }
        tween.enabled = true;
        // Finishes any earlier wait first, so only the latest call decides the final bar value.
        if (this.mExpWaitEvt != null) {
            this.mExpWaitEvt.Finish ();
            this.mExpWaitEvt = null;
        }
        this.mExpWaitEvt = Logic.EventCenter.WaitAction (() => {
            if (tween != null)
            {
                tween.enabled = false;
            }
            // The bar may have been cleared by OnClose before the three seconds pass, so it is
            // checked again here.
            if (this.mExpBar != null)
            {
                this.mExpBar.value = percent;
            }
        }, 3f);
    }

    /// <summary>
    /// Fills the solo panel only when the role has no team. The VIP label hides at level 0 and
    /// otherwise reads, for example, "V3" for level 3.
    /// </summary>
    public void SetNoTroopInfo ()
    {
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop ()) {
            return;
        }
        UnityEngine.GameObject sub = this.GetSub ("no_troop_infos");
        GameCommon.SetUIText (sub, "fighting_num", Character.Self.mAttributeData.mFightPower.ToString ());
        GameCommon.SetUIText (sub, "role_name", CharacterGameData.Self.mRoleBaseData.mName);
        int vipLevel = CharacterGameData.Self.mRoleBaseData.mVipLevel;
        UILabel vipLabel = GameCommon.FindComponent<UILabel> (sub, "vip_level");
        vipLabel.gameObject.SetActiveBetter (vipLevel > 0);
        if (vipLevel > 0) {
            vipLabel.text = string.Format ("V{0}", vipLevel);
        }
    }

    /// <summary>
    /// Shows diamonds as they are. Gold of 10000 (0x2710) or more is shown in whole ten-thousands
    /// with a translated unit suffix, so integer division drops the remainder. Example: 123456
    /// becomes 12, and 19999 becomes 1.
    /// </summary>
    public void RefreshRoleWealth ()
    {
        this.SetText ("diamond_num", CharacterGameData.Self.mRoleBaseData.mDiamond.ToString ());
        int gold = CharacterGameData.Self.mRoleBaseData.mGold;
        string text = gold.ToString ();
        if (gold >= 0x2710) {
            gold /= 0x2710;
            text = string.Format (GameCommon.Translate ("{0}万"), gold);
        }
        this.SetText ("gold_num", text);
    }

    /// <summary>
    /// Shows current stamina over a maximum that is always written as 100.
    /// </summary>
    public void RefreshPowerView ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower ();
        this.SetText ("vitality_num", string.Format ("{0}/{1}", nowPower, 100));
    }

    /// <summary>
    /// Returns false while the window is closed and true otherwise. Prompts use scaled Time.time.
    /// The battery timer uses realtimeSinceStartup, so time scale does not affect it.
    /// </summary>
    public override bool Update (float secondTime)
    {
        if (!this.IsOpen ()) {
            return false;
        }
        if (UnityEngine.Time.time > (this.mPromptJudgeTime + this.mPromptJudgeSpaceTime))
        {
            this.JudgePrompt ();
            this.mPromptJudgeTime = UnityEngine.Time.time;
        }
        this.ShowNowTime ();
        if ((UnityEngine.Time.realtimeSinceStartup - this.mBatteryShowTime) > this.mBatteryShowTimeSpace)
        {
            this.mBatteryShowTime = UnityEngine.Time.realtimeSinceStartup;
            this.ShowBatteryPower ();
        }
        return true;
    }

    /// <summary>
    /// Uses the device's local clock, not server time, and rewrites the label only when the minute
    /// changes. Example: 9:05 shows as "09:05".
    /// </summary>
    private void ShowNowTime ()
    {
        DateTime now = DateTime.Now;
        if (now.Minute != this.mTimeMinute) {
            string timeText = string.Format ("{0:D2}:{1:D2}", now.Hour, now.Minute);
            this.mTimeMinute = now.Minute;
            this.mTimeLabel.text = timeText;
        }
    }

    /// <summary>
    /// Turns the 0 to 100 level into a 0 to 1 bar value and picks the first sprite above 20 percent
    /// and the second at or below it. Example: a level of 20 gives 0.2, which is not above 0.2, so
    /// the second sprite is used.
    /// </summary>
    private void ShowBatteryPower ()
    {
        int batteryLevel = this.GetAndroidBatteryLevel ();
        float batteryPercent = batteryLevel / 100f;
        string spriteName = (batteryPercent > 0.2f) ? "zc3_dc_4" : "zc3_dc_5";
        this.mBatteryBar.value = batteryPercent;
        this.mBatteryForeground.spriteName = spriteName;
    }

    /// <summary>
    /// Reads the Linux sysfs battery capacity file. int.TryParse accepts the trailing newline, so
    /// "57\n" gives 57, and unparsable text gives 0. Where the file does not exist, the exception
    /// is logged and 0 is returned, so the bar shows empty and a failure is logged on every read.
    /// </summary>
    private int GetAndroidBatteryLevel ()
    {
        try {
            string capacityText = System.IO.File.ReadAllText ("/sys/class/power_supply/battery/capacity");
            int result = 0;
            int.TryParse (capacityText, out result);
            return result;
        } catch (Exception e) {
            LOG.log ("Failed to read battery power, " + e.Message);
        }
        return 0;
    }

    /// <summary>
    /// When an unlocked function button starts its appear tween, the strip background is laid out
    /// again with that button as the leftmost candidate.
    /// </summary>
    public override void OpenFuncButtonStartTween (UnityEngine.GameObject buttonObj)
    {
        this.SetLaunchShrinkBg (buttonObj);
    }

    /// <summary>
    /// Re-runs the sign and first-cash visibility checks after the base call, so their own
    /// conditions decide the final state of those two buttons.
    /// </summary>
    public override void OpenFuncVisibleButton (UnityEngine.GameObject buttonObj, bool visible)
    {
        base.OpenFuncVisibleButton (buttonObj, visible);
        if (buttonObj.name == "sign_button") {
            this.VisibleSignButton ();
        }
        if (buttonObj.name == "first_cash_button") {
            this.VisibleFirstCashBtn ();
        }
    }

    /// <summary>
    /// Swaps the open and close icons to match mbOpenLaunchAndShrink and slides the strip. The
    /// slide target is x = tween_bg width minus 95 (0x5f). Collapsing plays forward toward that
    /// target with an overshoot key of 1.15. Expanding plays in reverse with a dip key of -0.1.
    /// </summary>
    private void LaunchAndShrink ()
    {
        UnityEngine.GameObject sub = this.GetSub ("main_window_tween_position");
        UnityEngine.GameObject go = GameCommon.FindObject (sub, "launch_shrink_button");
        if (go != null) {
            GameCommon.SetUIVisiable (go, this.mbOpenLaunchAndShrink, new string[] {
                "open_icon"
            });
            GameCommon.SetUIVisiable (go, !this.mbOpenLaunchAndShrink, new string[] {
                "close_icon"
            });
        }
        UISprite sprite = GameCommon.FindComponent<UISprite> (sub, "tween_bg");
        TweenPosition position = GameCommon.FindComponent<TweenPosition> (sub, "main_window_tween_position");
        position.to = new UnityEngine.Vector3 ((float) (sprite.width - 0x5f), 0f, 0f);
        position.duration = 0.5f;
        // Removes every key but the first and last so the two keys added below do not pile up over
        // calls. The i-- undoes the index shift after each removal. Example: keys [a,b,c,d] become
        // [a,c,d], then [a,d], and the loop stops.
        for (int i = 0; i < position.animationCurve.keys.Length; i++) {
            if ((i != 0) && (i != (position.animationCurve.keys.Length - 1)))
            {
                position.animationCurve.RemoveKey (i--);
            }
        }
        if (this.mbOpenLaunchAndShrink) {
            position.animationCurve.AddKey (0.2f, -0.1f);
            position.animationCurve.AddKey (0.8f, 1f);
            position.PlayReverse ();
        } else {
            position.animationCurve.AddKey (0.2f, 0f);
            position.animationCurve.AddKey (0.8f, 1.15f);
            position.PlayForward ();
        }
        // Tips are drawn again when the slide finishes, because several of them depend on
        // mbOpenLaunchAndShrink.
        position.AddOnFinished (new EventDelegate.Callback (this.ShowAllFriendshipTip));
    }

    /// <summary>
    /// Sizes the strip behind the seven role function buttons. Nothing changes when all seven
    /// functions are open. Otherwise the leftmost button is the tweened one, if it belongs to the
    /// set, or else the leftmost by localPosition.x among those that are active or whose function
    /// is open. With none found, the whole strip hides.
    /// </summary>
    private void SetLaunchShrinkBg (UnityEngine.GameObject tweenButtonObj = null)
    {
        List<eFunctionIndex> functionList = new List<eFunctionIndex> ();
        functionList.Add (eFunctionIndex.eEquip);
        functionList.Add (eFunctionIndex.eCultivate);
        functionList.Add (eFunctionIndex.eSkill);
        functionList.Add (eFunctionIndex.eFashion);
        functionList.Add (eFunctionIndex.ePet);
        functionList.Add (eFunctionIndex.eTalent);
        functionList.Add (eFunctionIndex.eTitle);
        bool allOpen = true;
        foreach (eFunctionIndex functionIndex in functionList) {
            if (!OpenFunction.FunctionIsOpen (functionIndex)) {
                allOpen = false;
                break;
            }
        }
        if (allOpen) {
            return;
        }
        List<string> buttonNameList = new List<string> ();
        string buttonName = string.Empty;
        for (int i = 0; i < functionList.Count; i++) {
            // GetButtonName returns a name for each of the seven functions, so buttonNameList[j]
            // lines up with functionList[j], which the loop below relies on. A function without a
            // name would shift the indexes.
            buttonName = this.GetButtonName (functionList [i]);
            if (!string.IsNullOrEmpty (buttonName)) {
                buttonNameList.Add (buttonName);
            }
        }
        UnityEngine.GameObject leftmostButton = null;
        if ((tweenButtonObj != null) && buttonNameList.Contains (tweenButtonObj.name)) {
            leftmostButton = tweenButtonObj;
        } else {
            for (int j = 0; j < buttonNameList.Count; j++) {
                string aimName = buttonNameList [j];
                UnityEngine.GameObject sub = this.GetSub (aimName);
                if (sub != null) {
                    if (!sub.activeSelf && !OpenFunction.FunctionIsOpen (functionList [j])) {
                        continue;
                    }
                    if ((leftmostButton != null) && (sub.transform.localPosition.x >= leftmostButton.transform.localPosition.x)) {
                        continue;
                    }
                    leftmostButton = sub;
                }
            }
        }
        UnityEngine.GameObject go = this.GetSub ("main_window_tween_position");
        go.SetActiveBetter (leftmostButton != null);
        if (leftmostButton == null) {
            return;
        }
        UnityEngine.GameObject launchShrinkButton = GameCommon.FindObject (go, "launch_shrink_button");
        if (launchShrinkButton != null) {
            UnityEngine.Vector3 localPosition = launchShrinkButton.transform.localPosition;
            // Places the launch button 75 units left of the leftmost button. The line below makes
            // the background 510 (0x1fe) minus that button's x wide. Example: leftmost x 200 puts
            // the launch button at 125 and makes the background 310 wide.
            launchShrinkButton.transform.localPosition = new UnityEngine.Vector3 ((leftmostButton.transform.localPosition.x - 75f), localPosition.y, localPosition.z);
        }
        UISprite sprite = GameCommon.FindComponent<UISprite> (go, "tween_bg");
        sprite.width = 0x1fe - ((int) leftmostButton.transform.localPosition.x);
    }

    /// <summary>
    /// Maps a role function to the name of its button object; any other function gives an empty
    /// string, which SetLaunchShrinkBg skips.
    /// </summary>
    private string GetButtonName (eFunctionIndex eType)
    {
        string buttonName = string.Empty;
        if (eType == eFunctionIndex.eEquip) {
            buttonName = "role_equip_button";
        } else if (eType == eFunctionIndex.eCultivate) {
            buttonName = "role_cultivate_button";
        } else if (eType == eFunctionIndex.eSkill) {
            buttonName = "role_skill_button";
        } else if (eType == eFunctionIndex.eFashion) {
            buttonName = "role_fashion_button";
        } else if (eType == eFunctionIndex.ePet) {
            buttonName = "pet_button";
        } else if (eType == eFunctionIndex.eTalent) {
            buttonName = "talent_button";
        } else if (eType == eFunctionIndex.eTitle) {
            buttonName = "title_button";
        }
        return buttonName;
    }

    /// <summary>
    /// (int)obj unboxes, so obj must be a boxed int; the value becomes the TroopPrompt step.
    /// </summary>
    public void NeedTroopPrompt (object obj)
    {
        this.mNeedPromptState = (int)obj;
    }

    /// <summary>
    /// At step 1 it requests team info and moves to step 2. At step 2 it resets to 0 and looks for
    /// the leader among the objects in this scene. If the leader is absent, it shows a message
    /// about where the role will be sent. After 1.5 seconds it asks the server to move the role to
    /// the leader's scene, and any error code in the reply is shown.
    /// </summary>
    public void TroopPrompt ()
    {
        if (this.mNeedPromptState != 0) {
            if (this.mNeedPromptState == 1) {
                this.mNeedPromptState = 2;
                tEvent evt = Net.StartEvent ("CS_TeamInfo");
                evt.Start ();
            } else {
                this.mNeedPromptState = 0;
                if (CharacterGameData.Self.mRoleTroopData.mTroopData != null) {
                    int leaderDBID = CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderID;
                    RoleObject role = ObjectManager.Self.FindObjectByDBID (leaderDBID) as RoleObject;
                    if (role == null) {
                        string key = GameCommon.Translate ("即将转送到队长身边,请做好准备");
                        int sceneID = CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderSceneID;
                        DataTable.DataRecord record = DataCenter.mSceneConfig.GetRecord (sceneID);
                        if (record != null) {
                            int type = (int)record ["TYPE"];
                            // Town scenes name the leader's line. Other scenes name either a stage
                            // or, when ACTIVITY_ID is non-zero, the activity from the activity
                            // config.
                            if (type == (int)eSceneType.eTownScene) {
                                int line = CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderLine;
                                key = string.Format (GameCommon.Translate ("即将前往{0}线并到达队长身边,请做好准备"), line);
                            } else {
                                int activityID = (int)record ["ACTIVITY_ID"];
                                if (activityID == 0) {
                                    int order = (int)record ["STAGE_ORDER"];
                                    int stageID = (int)record ["ACT"];
                                    string stageTypeName = GameCommon.Translate ("普通");
                                    // ACT values of 501 (0x1f5) or more are guild stages and 101
                                    // (0x65) to 500 are elite stages; each is shifted down to its
                                    // own numbering. Example: 512 becomes guild stage 12, 150
                                    // becomes elite stage 50, and 80 stays a normal stage 80.
                                    if (stageID >= 0x1f5) {
                                        stageTypeName = GameCommon.Translate ("公会");
                                        stageID -= 500;
                                    } else if (stageID >= 0x65) {
                                        stageTypeName = GameCommon.Translate ("精英");
                                        stageID -= 100;
                                    }
                                    key = string.Format (GameCommon.Translate ("即将传送到{0}副本“{1}-{2}并到达队长身边”,请做好战斗准备"), new object[] { stageTypeName, stageID, order });
                                } else {
                                    DataTable.DataRecord activetyRecord = DataCenter.mActivetyConfig.GetRecord (activityID);
                                    if (activetyRecord != null) {
                                        string activityName = (string)activetyRecord ["NAME"];
                                        key = string.Format (GameCommon.Translate ("即将传送到队长身边并参加活动“{0}”,请做好战斗准备"), activityName);
                                    } else {
                                        LOG.logError ("ActivetyConfig DataRecord is null >>> " + activityID);
                                    }
                                }
                            }
                        } else {
                            // With a missing scene or activity record the default teleport message
                            // set above is still shown and the request is still sent.
                            LOG.logError ("SceneConfig DataRecord is null >>> " + sceneID);
                        }
                        UI.ShowTopMessage (key);
                        Logic.EventCenter.WaitAction (delegate() {
                            NetRequest request = Net.StartEvent ("CS_ReturnToLeaderScene") as NetRequest;
                            request.Start (delegate(tEvent respevt) {
                                ERROR_CODE code = (ERROR_CODE)((int)respevt ["RESULT"]);
                                if (code != ERROR_CODE.SUCCESS) {
                                    UI.ShowTopMessage (code);
                                }
                            });
                        }, 1.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows either the team panel or the solo panel, and shows the captain icon only when the role
    /// leads. For a team, the grid is sized to the other members and each child is filled in order,
    /// so the grid must produce at least that many children.
    /// </summary>
    public void SetMemeberInfo ()
    {
        UnityEngine.GameObject sub = this.GetSub ("role_infos");
        bool haveTroop = CharacterGameData.Self.mRoleTroopData.HaveTroop ();
        GameCommon.SetUIVisiable (sub, haveTroop, new string[] {
            "troop_content"
        });
        GameCommon.SetUIVisiable (sub, !haveTroop, new string[] {
            "no_troop_infos"
        });
        bool isLeader = false;
        if (haveTroop) {
            isLeader = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
        } else {
            this.SetNoTroopInfo ();
        }
        GameCommon.SetUIVisiable (sub, isLeader, new string[] {
            "role_captain_icon"
        });
        UIGrid memberGrid = this.GetComponent<UIGrid> ("member_grid");
        if (!haveTroop) {
            memberGrid.gameObject.SetActiveBetter (false);
        } else {
            List<TroopMemberData> memberDataExcludeMy = CharacterGameData.Self.mRoleTroopData.mTroopData.GetMemberDataExcludeMy ();
            memberGrid.gameObject.SetActiveBetter (true);
            int count = memberDataExcludeMy.Count;
            memberGrid.MaxCount = count;
            List<UnityEngine.Transform> childList = memberGrid.GetChildList ();
            for (int i = 0; i < count; i++) {
                UnityEngine.GameObject memberObj = childList [i].gameObject;
                TroopMemberData memberData = memberDataExcludeMy [i];
                GameCommon.SetUIVisiable (memberObj, memberData.mbIsleader, new string[] {
                    "captain_icon"
                });
                GameCommon.SetUIText (memberObj, "level", string.Format ("Lv.{0}", memberData.mLevel));
                UICommon.SetRoleHeadIcon (memberObj, "head_icon", memberData.mProfession, memberData.GetUsingFashionHeadIndex (), false);
                // Offline members get a grayed head icon and ON_LINE false in their button data.
                UICommon.SetUISpriteGrayState (memberObj, "head_icon", !memberData.mbOnLine);
                NiceData data = GameCommon.GetButtonData (memberObj, "player_head_icon_button");
                data.set ("ID", memberData.mDBID);
                data.set ("LEVEL", memberData.mLevel);
                data.set ("PLAYER_NAME", memberData.mName);
                data.set ("PROFESSION", (int)memberData.mProfession);
                data.set ("GENDER", (int)memberData.mGender);
                // memberObj is declared inside the loop body, so each pair of closures captures
                // its own member's object and switches only that member's select_bg.
                Action onAction = delegate {
                    GameCommon.SetUIVisiable (memberObj, true, new string[] {
                        "select_bg"
                    });
                };
                Action onCloseAction = delegate {
                    GameCommon.SetUIVisiable (memberObj, false, new string[] {
                        "select_bg"
                    });
                };
                data.set ("ACTION", onAction);
                data.set ("CLOSE_ACTION", onCloseAction);
                data.set ("ON_LINE", memberData.mbOnLine);
                data.set ("HEAD_INDEX", memberData.GetUsingFashionHeadIndex ());
            }
        }
    }

    public void VisibleMatchInfo ()
    {
        UnityEngine.GameObject sub = this.GetSub ("match_info");
        bool isMatching = CharacterGameData.Self.mRoleTroopData.IsMatching ();
        GameCommon.SetUIVisiable (sub, isMatching, new string[] {
            "match_info"
        });
        if (isMatching) {
            GameCommon.SetUIText (sub, "match_text", GameCommon.Translate ("匹配中"));
        }
    }

    /// <summary>
    /// Looks up the label lazily and caches it until OnClose clears it. Negative input counts as 0,
    /// and the shown seconds are the truncated value plus one. Example: 4.3 shows "5s" and 0 shows
    /// "1s", so the label never reads 0.
    /// </summary>
    public void RefreshMatchTimeLabel (float fCoundDown)
    {
        if (this.mMatchTimeLabel == null)
        {
            this.mMatchTimeLabel = this.GetComponent<UILabel> ("match_time_label");
        }
        if (this.mMatchTimeLabel == null) {
            LOG.logError ("can not find UILabel >>> MainWindow/match_time_label");
            return;
        }
        if (fCoundDown < 0f) {
            fCoundDown = 0f;
        }
        int seconds = ((int)fCoundDown) + 1;
        this.mMatchTimeLabel.text = seconds.ToString () + "s";
    }

    /// <summary>
    /// Recomputes every red-dot badge on the main buttons from current role data.
    /// </summary>
    public void ShowAllNewIcon ()
    {
        this.EquipNewIcon ();
        this.TroopNewIcon ();
        this.CultivateNewIcon ();
        this.TalentNewIcon ();
        this.PetNewIcon ();
        this.StageNewIcon ();
        this.LuckDrawNewIcon (null);
        this.SignNewIcon ();
        this.TitleNewIcon ();
        this.GuildNewIcon ();
        this.DailyMissionsNewIcon ();
        this.RefreshSkillRedPoint ();
        this.RefreshFriendRedPoint ();
        this.RefreshWelfareRedPoint ();
        this.RefreshMailBtnRedpoint ();
    }

    public void EquipNewIcon ()
    {
        bool haveBetterEquip = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear ();
        this.VisibleNewIcon ("role_equip_button", haveBetterEquip);
    }

    public void TroopNewIcon ()
    {
        bool haveApply = CharacterGameData.Self.mRoleTroopData.HaveTroop () && (CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList.Count > 0);
        this.VisibleNewIcon ("troop_button", haveApply);
    }

    public void CultivateNewIcon ()
    {
        bool haveNewCultivate = CharacterGameData.Self.mRoleEquipData.HaveNewCultivate ();
        this.VisibleNewIcon ("role_cultivate_button", haveNewCultivate);
    }

    public void TalentNewIcon ()
    {
        bool haveNewtalent = CharacterGameData.Self.mRoleTalentData.HaveNewTalentUpgrade ();
        this.VisibleNewIcon ("talent_button", haveNewtalent);
    }

    /// <summary>
    /// Compose and evolve switch the dot to the "_1" sprite. The other pet conditions use the plain
    /// sprite, which is passed in explicitly so an earlier "_1" is switched back.
    /// </summary>
    public void PetNewIcon ()
    {
        string sprName = "hongdiantishi";
        bool bVisible = false;
        if (CharacterGameData.Self.mRolePetData.CanCompose ()) {
            sprName = "hongdiantishi_1";
            bVisible = true;
        } else if (CharacterGameData.Self.mRolePetData.CanEvolve ()) {
            sprName = "hongdiantishi_1";
            bVisible = true;
        } else if (((CharacterGameData.Self.mRolePetData.CanFightAndNoUsing () || CharacterGameData.Self.mRolePetData.CanRisingStar ()) || CharacterGameData.Self.mRolePetData.CanWearEquip ()) || (CharacterGameData.Self.mRolePetData.CanUpgradeSkill () || CharacterGameData.Self.mRolePetData.CanFeed ())) {
            bVisible = true;
        }
        this.VisibleNewIcon ("pet_button", bVisible, sprName);
    }

    public void StageNewIcon ()
    {
        // The stage badge is always hidden.
        bool haveNew = false;
        this.VisibleNewIcon ("stage_button", haveNew);
    }

    /// <summary>
    /// When no draw is ready, a countdown to the earliest draw time is started. Its end calls this
    /// method again, which shows the badge or starts the next countdown; obj is not read.
    /// </summary>
    public void LuckDrawNewIcon (object obj)
    {
        bool haveNewIcon = CharacterGameData.Self.mRoleLuckDrawData.HaveNewIcon ();
        this.VisibleNewIcon ("luck_draw_button", haveNewIcon);
        if (!haveNewIcon) {
            int minOverTime = CharacterGameData.Self.mRoleLuckDrawData.GetMinOverTime ();
            this.SetCountdownTime ("luck_draw_button_cd_label", (long)minOverTime, new CallBack (this, "LuckDrawNewIcon", null));
        }
    }

    public void SignNewIcon ()
    {
        bool notSignedToday = !SignWindow.IsTodaySigned ();
        this.VisibleNewIcon ("sign_button", notSignedToday);
    }

    /// <summary>
    /// Missing title data counts as no empty slot, so the badge hides.
    /// </summary>
    public void TitleNewIcon ()
    {
        bool haveEmptySlot = false;
        if (CharacterGameData.Self.mRoleTitleData != null) {
            haveEmptySlot = CharacterGameData.Self.mRoleTitleData.HaveEmptySoltAndNotUseTitle ();
        }
        bool visible = haveEmptySlot;
        this.VisibleNewIcon ("title_button", visible);
    }

    /// <summary>
    /// Skipped while the guild button is inactive. The label shows the unread guild message count
    /// and hides at 0; without a guild the count stays 0.
    /// </summary>
    public void GuildNewIcon ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        UnityEngine.GameObject go = this.GetSub ("guild_button");
        if (!go.activeSelf) {
            return;
        }
        int count = 0;
        if (CharacterGameData.Self.mRoleGuildData.HaveGuild ()) {
            count = CharacterGameData.Self.mRoleGuildData.GetUnreadMessageCount ();
        }
        UILabel newIconLabel = GameCommon.FindComponent<UILabel> (go, "label_new_count");
        if (newIconLabel != null) {
            newIconLabel.text = count.ToString ();
            newIconLabel.gameObject.SetActiveBetter (count > 0);
        }
    }

    public void DailyMissionsNewIcon ()
    {
        bool haveNoAcceptMission = CharacterGameData.Self.mDailyMission.HaveDailyMissionNoAccept ();
        this.VisibleNewIcon ("daily_mission_button", haveNoAcceptMission);
    }

    /// <summary>
    /// Shows or hides the "new_icon" child of the named button; a button without that child is left
    /// alone.
    /// </summary>
    private void VisibleNewIcon (string parentName, bool bVisible)
    {
        this.VisibleNewIcon (parentName, bVisible, null);
    }

    private void VisibleNewIcon (string parentName, bool bVisible, string spriteName)
    {
        UnityEngine.GameObject parentObj = this.GetSub (parentName);
        UISprite newIcon = GameCommon.FindComponent<UISprite> (parentObj, "new_icon");
        if (newIcon == null) {
            return;
        }
        // A non-empty sprite name replaces the dot's sprite and resizes it to that sprite's pixel
        // size; null keeps the current sprite.
        if (!string.IsNullOrEmpty (spriteName)) {
            newIcon.spriteName = spriteName;
            newIcon.MakePixelPerfect ();
        }
        newIcon.gameObject.SetActiveBetter (bVisible);
    }

    /// <summary>
    /// Shows the badge under the button named by param and does nothing for any non-string param. A
    /// null param throws at GetType.
    /// </summary>
    public void VisibleTrueNewIcon (object param)
    {
        if (param.GetType () != typeof(string)) {
            return;
        }
        string parentName = param.ToString ();
        this.VisibleNewIcon (parentName, true);
    }

    public void RefreshSkillRedPoint ()
    {
        bool bVisible = false;
        // The badge shows as soon as any skill in the shared skill data can be upgraded or
        // evolved; the loop stops at the first such skill.
        foreach (SingleSkillDatas datas in CharacterGameData.mPerOpenWinData.Values) {
            if (datas.IsCanUpgrade ()) {
                bVisible = true;
                break;
            }
            if (datas.IsCanEvolve ()) {
                bVisible = true;
                break;
            }
        }
        this.VisibleNewIcon ("role_skill_button", bVisible);
    }

    public void RefreshFriendRedPoint ()
    {
        bool bVisible = ((CharacterGameData.Self.mFriendApplierData.HaveApplyChar || CharacterGameData.Self.mMailData.HaveUnReadMail) || CharacterGameData.Self.mRecentData.HaveNewMessage ());
        this.VisibleNewIcon ("friend_button", bVisible);
    }

    /// <summary>
    /// Shows the welfare badge when rewards can be claimed, or when something can be bought and
    /// WelfareWindow has refreshed at least once. With claimable rewards the label shows their
    /// count and the dot uses the "_2" sprite. When only buying is possible the count label is
    /// disabled and the plain dot is used.
    /// </summary>
    public void RefreshWelfareRedPoint ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        int canGetCount = CharacterGameData.Self.mWelfareData.HaveWelfareCanGet (0);
        bool canBuy = CharacterGameData.Self.mWelfareData.HaveWelfareCanBuy (0) && WelfareWindow.mFirstRefreshed;
        UnityEngine.GameObject go = this.GetSub ("welfare_button");
        UnityEngine.GameObject newIconObj = GameCommon.FindObject (go, "label_new_icon");
        if ((canGetCount > 0) || canBuy) {
            newIconObj.SetActiveBetter (true);
            UILabel countLabel = newIconObj.GetComponent<UILabel> ();
            if (countLabel != null) {
                countLabel.enabled = canGetCount > 0;
                if (canGetCount > 0) {
                    countLabel.text = canGetCount.ToString ();
                }
            }
            UISprite sprite = GameCommon.FindComponent<UISprite> (newIconObj, "new_icon");
            if (sprite != null) {
                sprite.spriteName = (canGetCount > 0) ? "hongdiantishi_2" : "hongdiantishi";
                sprite.MakePixelPerfect ();
            }
        } else {
            newIconObj.SetActiveBetter (false);
        }
    }

    public void RefreshMailBtnRedpoint ()
    {
        bool haveUnReadMail = CharacterGameData.Self.mMailData.HaveUnReadMail;
        this.VisibleNewIcon ("mail_tip_btn", haveUnReadMail);
    }

    /// <summary>
    /// Redraws every text tip beside the main buttons; VisibleFriendshipTip still keeps all of them
    /// hidden while the main guide is open.
    /// </summary>
    public void ShowAllFriendshipTip ()
    {
        this.ShowEquipFriendshipTip ();
        this.ShowDrawPhyPowerTips ();
        this.ShowFashionFriendshipTip ();
        this.ShowTitleFriendShipTip ();
        this.ShowPetFriendShipTip ();
        this.ShowLearnNewSkillFriendshipTip ();
        this.ShowTalentFriendlyTip ();
    }

    /// <summary>
    /// Hides the activity tip, then uses the first configured draw-stamina activity to decide
    /// whether it shows again. A missing entry only logs a warning and leaves the tip hidden.
    /// </summary>
    public void ShowDrawPhyPowerTips ()
    {
        UnityEngine.GameObject activityButton = this.GetSub ("activety_button");
        if (activityButton != null) {
            this.VisibleFriendshipTip (activityButton, false, string.Empty);
        }
        if (CharacterGameData.Self.mActivityData == null) {
            return;
        }
        this.mTempActivities.Clear ();
        int result = CharacterGameData.Self.mActivityData.GetActivityEntryByType ((int)ACTIVITY_TYPE.DRAW_PHY_POWER, ref this.mTempActivities);
        if (result <= 0) { 
            EditorLOG.logWarn ("体力领取活动没有配置");
            return;
        }
        ActivityDataEntry phyPowerAcitvity = this.mTempActivities [0];
        if (phyPowerAcitvity == null) {
            EditorLOG.logWarn ("体力领取活动没有配置");
            return;
        }
        this.ShowDrawPhyPowerTips (phyPowerAcitvity);
    }

    /// <summary>
    /// Shows the tip only when the role's level is high enough and the activity is not yet
    /// complete. If the next opening lies in the future, for example 90 seconds away, it schedules
    /// itself again after those 90 seconds instead of showing the tip now.
    /// </summary>
    private void ShowDrawPhyPowerTips (ActivityDataEntry activity)
    {
        UnityEngine.GameObject activityButton = this.GetSub ("activety_button");
        this.VisibleFriendshipTip (activityButton, false, string.Empty);
        if (!activity.HaveEnoughLevel ()) {
            return;
        }
        if (activity.HaveAllComplete ()) {
            return;
        }
        DateTime nextOpenTime = activity.GetNextOpenTime ();
        TimeSpan ts = TimeSpan.Zero;
        if (nextOpenTime > DateTime.Now) {
            ts = nextOpenTime - DateTime.Now;
        }
        if (ts > TimeSpan.Zero) {
            this.DefferedCall ((float)ts.TotalSeconds, delegate() {
                this.ShowDrawPhyPowerTips (activity);
            });
        } else {
            VisibleFriendshipTip (activityButton, true, GameCommon.Translate ("当前可领取体力"));
        }
    }

    /// <summary>
    /// The button's EQUIP_TYPE is reset to 1 and becomes 4 when new equipment can be composed;
    /// OpenRoleEquipWindow passes it on to the equip window. The compose tip takes precedence over
    /// the better-equip tip. Both show only while the button row is expanded.
    /// </summary>
    public void ShowEquipFriendshipTip ()
    {
        bool tipVisible = false;
        string text = string.Empty;
        UnityEngine.GameObject equipButton = this.GetSub ("role_equip_button");
        NiceData buttonData = GameCommon.GetButtonData (equipButton);
        if (buttonData != null) {
            buttonData.set ("EQUIP_TYPE", 1);
        }
        bool canComposeEquip = CharacterGameData.Self.mRoleItemData.HaveEquipFrangmentCanCompose ();
        if (MainWindow.msbShowNewComposeEquip && canComposeEquip) {
            tipVisible = true;
            text = GameCommon.Translate ("有新的装备可合成");
            if (buttonData != null) {
                buttonData.set ("EQUIP_TYPE", 4);
            }
        } else {
            bool haveBetterEquip = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear ();
            if (MainWindow.msbShowNewBetterEquip && haveBetterEquip) {
                tipVisible = true;
                text = GameCommon.Translate ("有更好的装备可穿戴");
            }
        }
        this.VisibleFriendshipTip (equipButton, tipVisible && this.mbOpenLaunchAndShrink, text);
    }

    public void ShowFashionFriendshipTip ()
    {
        bool tipVisible = !(CharacterGameData.Self.mRoleEquipData.GetNewFashion () == null);
        string text = GameCommon.Translate ("获得了新的时装");
        UnityEngine.GameObject fashionButton = this.GetSub ("role_fashion_button");
        this.VisibleFriendshipTip (fashionButton, tipVisible && this.mbOpenLaunchAndShrink, text);
    }

    public void ShowTitleFriendShipTip ()
    {
        UnityEngine.GameObject titleButton = this.GetSub ("title_button");
        bool tipVisible = false;
        if (CharacterGameData.Self.mRoleTitleData != null) {
            tipVisible = CharacterGameData.Self.mRoleTitleData.HaveEmptySoltAndNotUseTitle ();
        }
        this.VisibleFriendshipTip (titleButton, tipVisible, GameCommon.Translate ("有可穿戴的称号啊!"));
    }

    public void ShowPetFriendShipTip ()
    {
        UnityEngine.GameObject petButton = this.GetSub ("pet_button");
        bool tipVisible = false;
        if (CharacterGameData.Self.mRolePetData != null) {
            tipVisible = CharacterGameData.Self.mRolePetData.CanCompose ();
        }
        this.VisibleFriendshipTip (petButton, tipVisible && this.mbOpenLaunchAndShrink, GameCommon.Translate ("有新的宠物可合成啊!"));
    }

    /// <summary>
    /// Any tip is forced hidden while the main guide is open; the text is set only when the tip is
    /// shown.
    /// </summary>
    private void VisibleFriendshipTip (UnityEngine.GameObject parentObj, bool bVisible, string text)
    {
        if (parentObj != null) {
            bVisible = bVisible && !Guide.msMainGuide.mbNowOpen;
            GameCommon.SetUIVisiable (parentObj, bVisible, new string[] { "friendship_tip_text" });
            if (bVisible) {
                GameCommon.SetUIText (parentObj, "friendship_tip_text", text);
            }
        }
    }

    /// <summary>
    /// Hides five tips for the guide: activity, equip, fashion, title and pet. The skill and talent
    /// tips are not touched here.
    /// </summary>
    public void GuideVisibleFalseFriendshipTip ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        UnityEngine.GameObject buttonObj = this.GetSub ("activety_button");
        if (buttonObj != null) {
            this.VisibleFriendshipTip (buttonObj, false, string.Empty);
        }
        buttonObj = this.GetSub ("role_equip_button");
        if (buttonObj != null) {
            this.VisibleFriendshipTip (buttonObj, false, string.Empty);
        }
        buttonObj = this.GetSub ("role_fashion_button");
        if (buttonObj != null) {
            this.VisibleFriendshipTip (buttonObj, false, string.Empty);
        }
        buttonObj = this.GetSub ("title_button");
        if (buttonObj != null) {
            this.VisibleFriendshipTip (buttonObj, false, string.Empty);
        }
        buttonObj = this.GetSub ("pet_button");
        if (buttonObj != null) {
            this.VisibleFriendshipTip (buttonObj, false, string.Empty);
        }
    }

    public void GuideVisibleTrueFriendshipTip ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        this.ShowAllFriendshipTip ();
    }

    public void ShowLearnNewSkillFriendshipTip ()
    {
        UnityEngine.GameObject skillButton = this.GetSub ("role_skill_button");
        if (skillButton != null) {
            this.VisibleFriendshipTip (skillButton, MainWindow.msbShowLearnNewSkill, GameCommon.Translate ("学习到新技能!快去看看吧"));
        }
    }

    /// <summary>
    /// A newly learned talent takes precedence; otherwise the tip shows only when a talent can be
    /// unlocked.
    /// </summary>
    public void ShowTalentFriendlyTip ()
    {
        bool learned = CharacterGameData.Self.mRoleTalentData.HaveNewLearnedTalent ();
        bool tip = CharacterGameData.Self.mRoleTalentData.HaveNewTalentToUnlock ();
        UnityEngine.GameObject parent = this.GetSub ("talent_button");
        if (parent != null) {
            if (learned) {
                VisibleFriendshipTip (parent, true, GameCommon.Translate ("解锁了新的天赋!"));
            } else {
                VisibleFriendshipTip (parent, tip, GameCommon.Translate ("有新天赋可以解锁"));
            }
        }
    }

    /// <summary>
    /// Zeroing the judge interval and clearing the list make JudgePrompt do nothing until
    /// InitPromptTimeInfo runs on the next opening.
    /// </summary>
    private void ResetPromptTimeInfo ()
    {
        this.mPromptTimeList.Clear ();
        this.mPromptJudgeTime = 0f;
        this.mPromptJudgeSpaceTime = 0f;
    }

    /// <summary>
    /// Builds today's prompt windows relative to midnight of the server date, and sets the judge
    /// interval to one second.
    /// </summary>
    private void InitPromptTimeInfo ()
    {
        this.mPromptJudgeSpaceTime = 1f;
        this.mPromptTimeList.Clear ();
        DateTime now = GameCommon.NowServerDateTime ();
        DateTime todayEach = new DateTime (now.Year, now.Month, now.Day);
        this.InitActivityTimeInfo (todayEach);
        this.InitGuildBattleTimeInfo (todayEach);
    }

    /// <summary>
    /// Each activity record gives up to two daily windows. A window counts only when both its begin
    /// and end hours are above 0, so a window starting at hour 0 is ignored. Example: 20:00 to
    /// 20:30 becomes today plus 1200 minutes to today plus 1230 minutes. Records with no valid
    /// window add nothing.
    /// </summary>
    private void InitActivityTimeInfo (DateTime today)
    {
        foreach (DataTable.DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values) {
            int activityType = (int)record ["TYPE"];
            int beginHour = (int)record ["BEGIN_HOUR"];
            int beginMinute = (int)record ["BEGIN_MINUTE"];
            int endHour = (int)record ["END_HOUR"];
            int endMinute = (int)record ["END_MINUTE"];
            PromptTimeInfo promotInfo = null;
            if ((beginHour > 0) && (endHour > 0)) {
                promotInfo = new PromptTimeInfo ();
                promotInfo.mType = activityType;
                promotInfo.AddTimeInfo (today, beginHour, beginMinute, endHour, endMinute);
            }
            beginHour = (int)record ["BEGIN_HOUR2"];
            beginMinute = (int)record ["BEGIN_MINUTE2"];
            endHour = (int)record ["END_HOUR2"];
            endMinute = (int)record ["END_MINUTE2"];
            if ((beginHour > 0) && (endHour > 0)) {
                if (promotInfo == null) {
                    promotInfo = new PromptTimeInfo ();
                    promotInfo.mType = activityType;
                }
                promotInfo.AddTimeInfo (today, beginHour, beginMinute, endHour, endMinute);
            }
            if (promotInfo != null) {
                promotInfo.mNeedLevel = (int)record ["LEVEL_OPEN"];
                this.AddPromptTimeInfo (promotInfo);
            }
        }
    }

    private void InitGuildBattleTimeInfo (DateTime today)
    {
        // DayOfWeek gives Sunday as 0, so it is remapped to 7 to match the config's
        // Monday-to-Sunday 1 to 7 days.
        int week = (int)today.DayOfWeek;
        if (week == 0) {
            week = 7;
        }
        List<int[]> timeList = new List<int[]> ();
        // Reads the global keys GUILD_BATTLE_START_TIME_1 through GUILD_BATTLE_START_TIME_14. Each
        // is "day-hour-minute", and only three-part values for today are kept.
        for (int i = 1; i < 0xf; i++) {
            string key = string.Format ("GUILD_BATTLE_START_TIME_{0}", i);
            string val = (string)DataCenter.mGlobalConfig.GetData (key, "VALUE");
            if (!string.IsNullOrEmpty (val)) {
                int[] intInfo = null;
                GameCommon.SplitToInt (val, '-', out intInfo);
                if (intInfo != null)
                {
                    if ((intInfo.Length == 3) && (intInfo [0] == week))
                    {
                        timeList.Add (intInfo);
                    }
                }
            }
        }
        if (timeList.Count <= 0) {
            return;
        }
        PromptTimeInfo info = null;
        int battleMin = (int)DataCenter.mGlobalConfig.GetData ("GUILD_BATTLE_TIME", "VALUE");
        foreach (int[] infoVal in timeList) {
            if (infoVal.Length == 3) {
                int beginHour = infoVal [1];
                int beginMinute = infoVal [2];
                // The end is the start plus GUILD_BATTLE_TIME minutes, carried into hours.
                // Example: start 20:30 with 45 minutes gives 75 minutes, so the end is 21:15. An
                // end past midnight still works, because AddTimeInfo adds minutes from midnight.
                int endHour = beginHour + (beginMinute + battleMin) / 60;
                int endMinute = (beginMinute + battleMin) % 60;
                if ((beginHour > 0) && (endHour > 0)) {
                    if (info == null) {
                        info = new PromptTimeInfo ();
                        info.mType = (int)ePromptTimeInfoType.eGuildBattle;
                    }
                    info.AddTimeInfo (today, beginHour, beginMinute, endHour, endMinute);
                }
            }
        }
        if (info != null) {
            this.AddPromptTimeInfo (info);
        }
    }

    /// <summary>
    /// Marks the info as over for today when every window's end time is already past. Example: at
    /// 21:00 a single 20:00 to 20:30 window is over, so JudgePrompt skips it.
    /// </summary>
    private void AddPromptTimeInfo (PromptTimeInfo info)
    {
        if (info == null) {
            return;
        }
        bool bFinish = true;
        DateTime now = GameCommon.NowServerDateTime ();
        foreach (DateTime time in info.mTimeInfo.Values) {
            if (now <= time) {
                bFinish = false;
                break;
            }
        }
        info.mbTodayActivityOver = bFinish;
        this.mPromptTimeList.Add (info);
    }

    /// <summary>
    /// For each entry that is neither over nor already shown, and whose level requirement the role
    /// meets, the first window containing now (both ends inclusive) opens that type's prompt. The
    /// entry is then marked as showing, so it does not prompt again until the list is rebuilt on
    /// the next opening. This mark is set for any type, even when no window was opened.
    /// </summary>
    private void JudgePrompt ()
    {
        if (this.mPromptTimeList == null) {
            return;
        }
        DateTime now = GameCommon.NowServerDateTime ();
        foreach (PromptTimeInfo promptInfo in this.mPromptTimeList) {
            if (!promptInfo.mbTodayActivityOver && !promptInfo.mbShowing) {
                if (CharacterGameData.Self.mRoleBaseData.mLevel >= promptInfo.mNeedLevel) {
                    foreach (KeyValuePair<DateTime, DateTime> pair in promptInfo.mTimeInfo) {
                        if ((now >= pair.Key) && (now <= pair.Value)) {
                            if (promptInfo.mType == (int)ePromptTimeInfoType.eCityWar) {
                                UI.OpenWindow ("ActivityPromptWindow", (int)ACTIVITY_TYPE.CITY_WAR);
                            } else if (promptInfo.mType == (int)ePromptTimeInfoType.eHangUp) {
                                UI.OpenWindow ("TownHangUpWindow");
                            } else if ((promptInfo.mType == (int)ePromptTimeInfoType.eGuildBattle) && (!MainWindow.msbHadGuildBattlePrompt && CharacterGameData.Self.mRoleGuildData.HaveGuild ())) {
                                MainWindow.msbHadGuildBattlePrompt = true;
                                UI.OpenWindow ("GuildBattlePromptWindow");
                            }
                            promptInfo.mbShowing = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the world boss prompt when UICommon.IsWorldBossAwary returns false, then sets the
    /// static flag so the prompt is not opened again in this process.
    /// </summary>
    public void JudgeActivityWorldBossPrompt ()
    {
        if (!MainWindow.msbHadWorldBossPrompt) {
            long time = 0L;
            bool worldBossOpening = UICommon.IsWorldBossAwary (ref time);
            if (!worldBossOpening) {
                UI.OpenWindow ("ActivityPromptWindow", (int)ACTIVITY_TYPE.WORLD_BOSS);
                MainWindow.msbHadWorldBossPrompt = true;
            }
        }
    }

    public void NeedJudgeWorldBossPrompt ()
    {
        MainWindow.msbNeedJudgeWorldBossPrompt = !MainWindow.msbHadWorldBossPrompt;
    }

    /// <summary>
    /// Closes this window before opening, like the other role, stage, pet and talent openers,
    /// unlike the overlay openers such as ranking or sign. EQUIP_TYPE from the button data is
    /// copied onto the equip window before Open.
    /// </summary>
    public void OpenRoleEquipWindow (NiceData data)
    {
        this.Close ();
        tWindow window = UI.GetWindow ("RoleEquipWindow");
        if (window != null) {
            int equipType;
            if (data.get ("EQUIP_TYPE", out equipType)) {
                window.set ("EQUIP_TYPE", equipType);
            }
            window.Open (true);
        }
    }

    /// <summary>
    /// Opens the fashion window at the index of the new fashion when there is one.
    /// </summary>
    public void OpenRoleFashionWindow (NiceData data)
    {
        this.Close ();
        EquipData newFashion = CharacterGameData.Self.mRoleEquipData.GetNewFashion ();
        if (newFashion != null) {
            UI.OpenWindow ("RoleFashionWindow", newFashion.mIndex);
        } else {
            UI.OpenWindow ("RoleFashionWindow");
        }
    }

    public void OpenRoleCultivateWindow (NiceData data)
    {
        this.Close ();
        UI.OpenWindow ("RoleCultivateWindow");
    }

    public void OpenRoleSkillWindow (NiceData data)
    {
        this.Close ();
        UI.OpenWindow ("RoleSkillWindow");
    }

    public void OpenCreateTroopWindow (NiceData data)
    {
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop ())
            UI.OpenWindow ("MyTroopWindow");
        else
            UI.OpenWindow ("CreateTroopWindow");
    }

    public void OpenActivetyWindow (NiceData data)
    {
        UI.OpenWindow ("ActivetyWindow");
    }

    public void OpenEnterStageWindow (NiceData data)
    {
        this.Close ();
        UI.OpenWindow ("StageInfoWindow");
    }

    public void OpenPetWindow (NiceData data)
    {
        this.Close ();
        UI.OpenWindow ("PetWindow");
    }

    public void OpenTalentWindow (NiceData data)
    {
        this.Close ();
        UI.OpenWindow ("TalentWindow");
    }

    public void OpenOnLineWindow (NiceData data)
    {
        UI.OpenWindow ("OnLineAwardWindow");
    }

    public void OpenRankingWindow (NiceData data)
    {
        UI.OpenWindow ("RankingWindow");
    }

    public void OpenSignWindow (NiceData data)
    {
        UI.OpenWindow ("SignWindow");
    }

    public void OpenGuildWindow (NiceData data)
    {
        if (CharacterGameData.Self.mRoleGuildData.HaveGuild()) {
            UI.OpenWindow ("MyGuildWindow", null);
        } else {
            UI.OpenWindow ("GuildListWindow", null);
        }
    }

    /// <summary>
    /// Reads the GM inputs under UIRoot. A non-empty level, skill point or exp field sends its
    /// request; int.Parse throws on non-numeric text. The item field accepts "pet_equip", "all" in
    /// any case, or item ids separated by dots. The GM panel is then toggled.
    /// </summary>
    public void GMCommod (NiceData n)
    {
        tEvent evetn_level = Net.StartEvent ("CS_GM_SetRoleLevel");
        tEvent event_sp = Net.StartEvent ("CS_GM_SetSkillPoint");
        tEvent event_exp = Net.StartEvent ("CS_GM_AddExp");
        UnityEngine.GameObject objroot = UnityEngine.GameObject.Find ("UIRoot");
        UnityEngine.GameObject obj_level = GameCommon.FindObject (objroot, "level_input");
        UnityEngine.GameObject obj_sp = GameCommon.FindObject (objroot, "sp_input");
        UnityEngine.GameObject obj_exp = GameCommon.FindObject (objroot, "exp_input");
        UIInput input_level = obj_level.GetComponent<UIInput> ();
        UIInput input_sp = obj_sp.GetComponent<UIInput> ();
        UIInput input_exp = obj_exp.GetComponent<UIInput> ();
        string text_level = input_level.value;
        string text_sp = input_sp.value;
        string text_exp = input_exp.value;
        if (text_level != string.Empty) {
            evetn_level.set ("LEVEL", int.Parse (input_level.value));
            evetn_level.Start ();
        }
        if (text_sp != string.Empty) {
            event_sp.set ("SKILL_POINT", int.Parse (input_sp.value));
            event_sp.Start ();
        }
        if (text_exp != string.Empty) {
            event_exp.set ("EXP", int.Parse (input_exp.value));
            event_exp.Start ();
        }
        UIInput input_itemId = this.GetComponent<UIInput> ("item_id_input");
        UIInput input_equipid = this.GetComponent<UIInput> ("equip_id_input");
        UIInput input_num = this.GetComponent<UIInput> ("item_num_input");
        // Sends every item whose DES_TYPE equals the translated pet equipment label, each with the
        // count from the number field.
        if (input_itemId.value == "pet_equip") {
            int itemCount = int.Parse(input_num.value);
            foreach (DataTable.DataRecord record in DataCenter.mItemConfig.GetAllRecord().Values) {
                if ((string)record ["DES_TYPE"] == GameCommon.Translate ("宠物装备")) {
                    int itemId = (int)record ["ID"];
                    tEvent addItemEvent = Net.StartEvent ("CS_GM_AddItem");
                    addItemEvent.set ("ID", itemId);
                    addItemEvent.set ("COUNT", itemCount);
                    addItemEvent.Start ();
                }
            }
        } else if (input_itemId.value.ToLower () == "all") {
            foreach (DataTable.DataRecord equipRecord in DataCenter.mEquipConfig.GetAllRecord().Values) {
                int equipId = (int)equipRecord ["ID"];
                tEvent addEquipEvent = Net.StartEvent ("CS_GM_AddEquip");
                addEquipEvent.set ("ID", equipId);
                addEquipEvent.Start ();
            }
            foreach (DataTable.DataRecord itemRecord in DataCenter.mItemConfig.GetAllRecord().Values) {
                int id = (int)itemRecord ["ID"];
                tEvent event_addItem = Net.StartEvent ("CS_GM_AddItem");
                event_addItem.set ("ID", id);
                event_addItem.set ("COUNT", 10);
                event_addItem.Start ();
            }
        } else {
            // Equipment ids such as "1001.1002" are sent only when they exist in the equip config
            // and the parsed count is not zero; an unparsable count gives 0.
            if (!string.IsNullOrEmpty (input_equipid.value)) {
                string[] equipIds = input_equipid.value.Split (new char[] { '.' });
                int count = 0;
                int.TryParse (input_num.value, out count);
                foreach (string equipIdText in equipIds) {
                    int key = int.Parse (equipIdText);
                    bool isEquip = DataCenter.mEquipConfig.GetRecord (key) != null;
                    if (isEquip && (count != 0)) {
                        tEvent eqp = Net.StartEvent ("CS_GM_AddEquip");
                        eqp.set ("ID", key);
                        eqp.set ("COUNT", count);
                        eqp.Start ();
                    }
                }
            }
            // An empty number field returns here, before the item ids are handled and without
            // toggling the GM panel at the end.
            if (string.IsNullOrEmpty (input_num.value)) {
                return;
            }
            if (!string.IsNullOrEmpty (input_itemId.value)) {
                string[] itemIds = input_itemId.value.Split (new char[] { '.' });
                int itemCount = int.Parse (input_num.value);
                foreach (string itemIdText in itemIds) {
                    int itemId = int.Parse (itemIdText);
                    bool isItem = DataCenter.mItemConfig.GetRecord (itemId) != null;
                    if (isItem && (itemCount != 0)) {
                        tEvent event_item = Net.StartEvent ("CS_GM_AddItem");
                        event_item.set ("ID", itemId);
                        event_item.set ("COUNT", itemCount);
                        event_item.Start ();
                    }
                }
            }
        }
        UnityEngine.GameObject gm_commod = GameCommon.FindUI ("UIRoot", "gm_commod");
        if (gm_commod != null) {
            gm_commod.SetActive (!gm_commod.activeInHierarchy);
        }
    }

    public void SetGMCommodSp ()
    {
    }

    public void SetGMCommodLevel ()
    {
    }

    public void OpenShopWindow (NiceData n)
    {
        UI.OpenWindow ("ShopWindow", 1001);
    }

    /// <summary>
    /// Opens the friend and chat window on the tab given by BarType; a missing or zero BarType
    /// opens nothing.
    /// </summary>
    public void OpenFriendWindow (NiceData n)
    {
        int barType = n.getInt ("BarType");
        if (barType > 0) {
            UI.OpenWindow ("FriendChatWindow", barType);
        }
    }

    public void OpenPlayerTitleWindow (NiceData data)
    {
        UI.OpenWindow ("PlayerTitleWindow");
    }

    /// <summary>
    /// Opens the same window as the friend button, but on tab 3.
    /// </summary>
    public void MailTipBtn (NiceData n)
    {
        if (n == null) {
            return;
        }
        NiceData data = new ExNiceData ();
        data.set ("BarType", 3);
        this.OpenFriendWindow (data);
    }

    public void OpenSetUpWindow (NiceData data)
    {
        UI.OpenWindow ("SetUpWindow");
    }

    public void OpenDailyMissionsWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("DailyMissionsWindow");
    }

    public void OpenStrongWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("StrongWindow");
    }

    /// <summary>
    /// TOPIC is the welfare subject id that VisibleFestivalButton stored on the button, or -1 when
    /// no subject matched.
    /// </summary>
    public void OpenFestivalActivityWindow (NiceData data)
    {
        int topic = (int)data.get ("TOPIC");
        UICommon.OpenWindowByName ("FestivalActivityWindow", topic);
    }

    /// <summary>
    /// Flips the expanded state, then swaps the icons and plays the slide.
    /// </summary>
    public void LaunchAndShrinkButton (NiceData n)
    {
        this.mbOpenLaunchAndShrink = !this.mbOpenLaunchAndShrink;
        this.LaunchAndShrink ();
    }

    /// <summary>
    /// Refuses to open PVP while the role is in a team and shows a message instead.
    /// </summary>
    public void OpenPvpWindow (NiceData data)
    {
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop ()) {
            UI.ShowTopMessage (GameCommon.Translate ("请先退出队伍"));
            return;
        }
        UI.OpenWindow ("PVPWindow");
    }

    public void OnEnterArenaTown (NiceData d)
    {
        tEvent evt = Logic.EventCenter.Self.StartDefaultEvent ("CS_RequestEnterArenaTownScene");
        evt.Start ();
    }

    public void OpenLuckDrawWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("LuckDrawWindow");
    }

    public void OpenRechargeWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("VIPRechargeWindow");
    }

    public void OpenVipWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("VIPRechargeWindow", new object[] { 2 });
    }

    public void OpenWelfareWindow (NiceData n)
    {
        UICommon.OpenWindowByName ("WelfareWindow");
    }

    /// <summary>
    /// When the first-cash data says the window cannot open, the button visibility is refreshed
    /// instead, which hides the button.
    /// </summary>
    public void OpenFirstCashWindow (NiceData n)
    {
        if (!CharacterGameData.Self.mWelfareData.mFirstCash.CanOpenByData ()) {
            this.VisibleFirstCashBtn ();
            return;
        }
        UICommon.OpenWindowByName ("FirstCashWindow");
    }

    public void OpenRechargeRebateWindow (NiceData data)
    {
        UICommon.OpenWindowByName ("RechargeRebateWindow");
    }

    public void AddGoldButton (NiceData data)
    {
        UICommon.OpenWindowByName ("GoldMineWindow");
    }

    public void AddDiamondButton (NiceData data)
    {
        UICommon.OpenWindowByName ("VIPRechargeWindow");
    }

    /// <summary>
    /// The button needs both openable first-cash data and the unlocked first-recharge function.
    /// </summary>
    public void VisibleFirstCashBtn ()
    {
        bool bVisible = CharacterGameData.Self.mWelfareData.mFirstCash.CanOpenByData ();
        if (!OpenFunction.FunctionIsOpen (eFunctionIndex.eFirstRechargedAward)) {
            bVisible = false;
        }
        GameCommon.SetUIVisiable (this.mGameObjUI, "first_cash_button", bVisible);
    }

    /// <summary>
    /// Finds the first welfare subject whose BUTTON_NAME equals this button object's name. The
    /// button shows only when that subject has activity data, and the subject id is stored as TOPIC
    /// for OpenFestivalActivityWindow.
    /// </summary>
    public void VisibleFestivalButton ()
    {
        UnityEngine.GameObject parentObj = this.GetSub ("festival_button");
        if (parentObj == null) {
            return;
        }
        string name = parentObj.name;
        bool activitiesDataNonEmpty = false;
        int topic = -1;
        foreach (KeyValuePair<int, DataTable.DataRecord> record in DataCenter.mWelfareSubjects.GetAllRecord()) {
            if ((string)record.Value ["BUTTON_NAME"] == name) {
                activitiesDataNonEmpty = CharacterGameData.Self.mWelfareData.CheckActivitiesDataNonEmpty (record.Key);
                topic = record.Key;
                break;
            }
        }
        parentObj.SetActiveBetter (activitiesDataNonEmpty);
        GameCommon.GetButtonData (parentObj).set ("TOPIC", topic);
    }

    /// <summary>
    /// Does nothing while the main guide is open. The task id is the second '_' part of the task
    /// file name; for example "task_1203" gives 1203, and a non-numeric part gives 0 and stops. Up
    /// to three rewards are read, and a slot counts when its type and count are both above 0.
    /// </summary>
    public void OnFinishTask (ClientTask task)
    {
        if (task != null) {
            if (!Guide.msMainGuide.mbNowOpen) {
                string[] fileName = task.mFileName.Split (new char[] { '_' });
                if ((fileName != null) && (fileName.Length > 1)) {
                    int taskId;
                    int.TryParse (fileName [1], out taskId);
                    if (taskId > 0) {
                        DataTable.DataRecord record = DataCenter.mTaskConfig.GetRecord (taskId);
                        if (record != null) {
                            List<ResourceReward> rewardList = new List<ResourceReward> ();
                            bool haveReward = false;
                            for (int i = 1; i < 4; i++) {
                                int rewardType = (int)record ["REWARD_TYPE_" + i];
                                int rewardCount = (int)record ["REWARD_COUNT_" + i];
                                int rewardId = (int)record ["REWARD_ID_" + i];
                                if ((rewardType > 0) && (rewardCount > 0)) {
                                    ResourceReward reward = new ResourceReward ();
                                    reward.mRewardID = rewardId;
                                    reward.mRewardCount = rewardCount;
                                    reward.mRewardType = rewardType;
                                    rewardList.Add (reward);
                                    if (!haveReward) {
                                        haveReward = true;
                                    }
                                }
                            }
                            if (haveReward) {
                                GainRewardWindow window = UI.GetWindow ("GainRewardWindow") as GainRewardWindow;
                                if (window != null) {
                                    // The reward window is closed first when already open, so
                                    // reopening shows the new list and title.
                                    if (window.IsOpen ()) {
                                        window.Close ();
                                    }
                                    window.mRewardList = rewardList;
                                    window.mTitleName = task.mName;
                                    window.Open (true);
                                    int soundId = (int)DataCenter.mGlobalConfig.GetData ("FinishTask", "VALUE");
                                    Sound.PlayAudioInMainCamera (soundId, "_FinishTask", 0f, true);
                                }
                                // The finished task is cleared only when there was a reward,
                                // whether or not the reward window was found.
                                CharacterGameData.Self.mClientTaskData.FinishedTask = null;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static so the guild battle prompt opens at most once per process; JudgePrompt sets it.
    /// </summary>
    public static bool msbHadGuildBattlePrompt = false;

    /// <summary>
    /// Prompt kinds matched against PromptTimeInfo.mType. For activities, mType comes from the
    /// activity config TYPE column, so 5 and 17 (0x11) must match those records for their prompts
    /// to fire. Guild battle entries get 18 from InitGuildBattleTimeInfo.
    /// </summary>
    private enum ePromptTimeInfoType
    {
        eCityWar = 5,
        eHangUp = 0x11,
        eGuildBattle = 18
    }

    /// <summary>
    /// One prompt source for today: its type, the level it needs, its begin-to-end windows, and
    /// whether it is over or has already prompted during this opening.
    /// </summary>
    private class PromptTimeInfo
    {
        public bool mbTodayActivityOver;
        public bool mbShowing;
        public int mNeedLevel;
        public Dictionary<DateTime, DateTime> mTimeInfo = new Dictionary<DateTime, DateTime> ();
        public int mType;

        /// <summary>
        /// Stores one window as minutes from midnight of today. Example: 20:30 to 21:15 maps today
        /// + 1230 minutes to today + 1275 minutes. A second window with the same begin time is
        /// ignored, so the first end time stays.
        /// </summary>
        public void AddTimeInfo (DateTime today, int beginHour, int beginMinute, int endHour, int endMinute)
        {
            DateTime key = today.AddMinutes ((double)((beginHour * 60) + beginMinute));
            if (!this.mTimeInfo.ContainsKey (key)) {
                this.mTimeInfo.Add (key, today.AddMinutes ((double)((endHour * 60) + endMinute)));
            }
        }
    }
}
