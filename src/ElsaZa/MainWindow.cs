using System;
using System.Collections;
using System.Collections.Generic;
using ClientLocalMessages;
using Logic;

public class MainWindow : tWindow
{
    private UILabel mTimeLabel;
    private float mTimeMinute;
    private UISlider mBatteryBar;
    private UISprite mBatteryForeground;
    private float mBatteryShowTime;
    private float mBatteryShowTimeSpace;
    private UISlider mExpBar;
    private tEvent mExpWaitEvt;
    private UILabel mMatchTimeLabel;
    private int mNeedPromptState;
    private bool mbOpenLaunchAndShrink = true;
    public static bool msbHadWorldBossPrompt;
    public static bool msbNeedJudgeWorldBossPrompt;
    public static bool msbReturnToLeaderSceneImmediately;
    public static bool msbShowLearnNewSkill;
    public static bool msbShowNewComposeEquip;
    public static bool msbShowNewBetterEquip;
    public static bool msIsOpen;
    private static bool msIsListenerInited;
    private tEvent mOnlineAwardRfreshTimer;
    private List<ActivityDataEntry> mTempActivities = new List<ActivityDataEntry> ();
    private List<PromptTimeInfo> mPromptTimeList = new List<PromptTimeInfo> ();
    private float mPromptJudgeTime;
    private float mPromptJudgeSpaceTime;

    public static event Action<MainWindow> OnMainWinOpened;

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
            LocalEventMessage.ListenOnChannel (LocalEventChannel.GameLogicEventsChannel, new Action<LocalEventMsgEntry> (MainWindow.OnGameLogicEvent));
            MainWindow.msIsListenerInited = true;
        }
    }

    private UnityEngine.Coroutine DefferedCall (float seconds, Action callBack)
    {
        return this.StartCoroutine (_DefferedCall (seconds, callBack));
    }

    private IEnumerator _DefferedCall (float seconds, Action callBack)
    {
        yield return new UnityEngine.WaitForSeconds (seconds);
        callBack();
    }

    private void OpenTaskTraceWin ()
    {
        TaskTroopWindow window = UI.OpenWindow ("TaskTroopWindow") as TaskTroopWindow;
    }

    public override void OnOpen ()
    {
        this.mExpBar = this.GetComponent<UISlider> ("role_exp_bar");
        this.mTimeLabel = this.GetComponent<UILabel> ("now_time_info");
        this.mTimeMinute = -1f;
        this.mBatteryBar = this.GetComponent<UISlider> ("battery_bar");
        this.mBatteryForeground = this.mBatteryBar.foregroundWidget.GetComponent<UISprite> ();
        this.mBatteryBar.value = 1f;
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
        this.CallOnOpenCallBack ();
        MainWindow.msIsOpen = true;
        this.OpenTaskTraceWin ();
        this.VisibleMatchInfo ();
        this.InitPromptTimeInfo ();
        this.JudgePrompt ();
        this.StartUpdate ();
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

    private void CallOnOpenCallBack ()
    {
        DefferedCall (0.5f, delegate() {
            if (null != MainWindow.OnMainWinOpened)
                MainWindow.OnMainWinOpened (this);
            MainWindow.OnMainWinOpened = null;
        });
    }

    public override void OnClose ()
    {
        this.mTimeLabel = null;
        this.mTimeMinute = 0f;
        this.mBatteryBar = null;
        this.mBatteryShowTime = 0f;
        this.mBatteryShowTimeSpace = 0f;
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
        CharacterGameData.Self.mPhysicalPower.UnBindPowerView (new Action (this.RefreshPowerView));
    }

    private void _OnlineAwardRefreshTimer ()
    {
        if (this.mOnlineAwardRfreshTimer != null)
        {
            this.mOnlineAwardRfreshTimer.Finish ();
        }
        this.mOnlineAwardRfreshTimer = null;
        this.SyncOnlineInfoAndShow (null);
    }

    public void SyncOnlineInfoAndShow (object obj)
    {
        CharacterGameData.Self.mOnline.RequestSyncOnlineAwardTime (delegate() {
            this.ShowOnLineInfo (null);
        });
    }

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

    private void InitOperate ()
    {
        this.SetButtonData ("friend_button", "BarType", 1);
    }

    private void CheckNewAndTips ()
    {
        this.ShowAllNewIcon ();
        this.ShowAllFriendshipTip ();
    }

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
        float num = ((float) CharacterGameData.Self.mRoleBaseData.mLevelExp) / ((float) CharacterGameData.Self.mRoleBaseData.mCurNeedExp);
        if (this.mExpBar != null) {
            this.mExpBar.value = num;
        }
    }

    public void SetCurRoleLevel ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        this.SetText ("level_label", CharacterGameData.Self.mRoleBaseData.mLevel.ToString ());
    }

    public void SetRoleExpLabel ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        float currentValue = this.mExpBar.value;
        float percent = ((float) CharacterGameData.Self.mRoleBaseData.mLevelExp) / ((float) CharacterGameData.Self.mRoleBaseData.mCurNeedExp);
        float tweenAimValue = (percent > currentValue) ? percent : ((float) 1);
        this.mExpBar.value = tweenAimValue;
        UnityEngine.GameObject go = this.mExpBar.foregroundWidget.gameObject;
        var tween = go.GetComponent<TweenAlpha> ();
        if (tween == null) {
            tween = TweenAlpha.Begin (this.mExpBar.foregroundWidget.gameObject, 0.2f, 0.5f);
            tween.style = UITweener.Style.PingPong;
            tween.PlayForward ();
        }
        tween.enabled = true;
        if (this.mExpWaitEvt != null) {
            this.mExpWaitEvt.Finish ();
            this.mExpWaitEvt = null;
        }
        this.mExpWaitEvt = Logic.EventCenter.WaitAction (() => {
            if (tween != null)
            {
                tween.enabled = false;
            }
            if (this.mExpBar != null)
            {
                this.mExpBar.value = percent;
            }
        }, 3f);
    }

    public void SetNoTroopInfo ()
    {
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop ()) {
            return;
        }
        UnityEngine.GameObject sub = this.GetSub ("no_troop_infos");
        GameCommon.SetUIText (sub, "fighting_num", Character.Self.mAttributeData.mFightPower.ToString ());
        GameCommon.SetUIText (sub, "role_name", CharacterGameData.Self.mRoleBaseData.mName);
        int mVipLevel = CharacterGameData.Self.mRoleBaseData.mVipLevel;
        UILabel component = GameCommon.FindComponent<UILabel> (sub, "vip_level");
        component.gameObject.SetActiveBetter (mVipLevel > 0);
        if (mVipLevel > 0) {
            component.text = string.Format ("V{0}", mVipLevel);
        }
    }

    public void RefreshRoleWealth ()
    {
        this.SetText ("diamond_num", CharacterGameData.Self.mRoleBaseData.mDiamond.ToString ());
        int mGold = CharacterGameData.Self.mRoleBaseData.mGold;
        string text = mGold.ToString ();
        if (mGold >= 0x2710) {
            mGold /= 0x2710;
            text = string.Format (GameCommon.Translate ("{0}万"), mGold);
        }
        this.SetText ("gold_num", text);
    }

    public void RefreshPowerView ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower ();
        this.SetText ("vitality_num", string.Format ("{0}/{1}", nowPower, 100));
    }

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

    private void ShowNowTime ()
    {
        DateTime now = DateTime.Now;
        if (now.Minute != this.mTimeMinute) {
            string str = string.Format ("{0:D2}:{1:D2}", now.Hour, now.Minute);
            this.mTimeMinute = now.Minute;
            this.mTimeLabel.text = str;
        }
    }

    private void ShowBatteryPower ()
    {
        int num = 100;
        num = this.GetAndroidBatteryLevel ();
        float num2 = ((float) num) / 100f;
        string spriteName = (num2 > 0.2f) ? "zc3_dc_4" : "zc3_dc_5";
        this.mBatteryBar.value = num2;
        this.mBatteryForeground.spriteName = spriteName;
    }

    private int GetAndroidBatteryLevel ()
    {
        try {
            string s = System.IO.File.ReadAllText ("/sys/class/power_supply/battery/capacity");
            int result = 0;
            int.TryParse (s, out result);
            return result;
        } catch (Exception e) {
            LOG.log ("Failed to read battery power, " + e.Message);
        }
        return 0;
    }

    public override void OpenFuncButtonStartTween (UnityEngine.GameObject buttonObj)
    {
        this.SetLaunchShrinkBg (buttonObj);
    }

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
        position.AddOnFinished (new EventDelegate.Callback (this.ShowAllFriendshipTip));
    }

    private void SetLaunchShrinkBg (UnityEngine.GameObject tweenButtonObj = null)
    {
        List<eFunctionIndex> list = new List<eFunctionIndex> ();
        list.Add (eFunctionIndex.eEquip);
        list.Add (eFunctionIndex.eCultivate);
        list.Add (eFunctionIndex.eSkill);
        list.Add (eFunctionIndex.eFashion);
        list.Add (eFunctionIndex.ePet);
        list.Add (eFunctionIndex.eTalent);
        list.Add (eFunctionIndex.eTitle);
        bool flag = true;
        foreach (eFunctionIndex e in list) {
            if (!OpenFunction.FunctionIsOpen (e)) {
                flag = false;
                break;
            }
        }
        if (flag) {
            return;
        }
        List<string> list2 = new List<string> ();
        string buttonName = string.Empty;
        for (int i = 0; i < list.Count; i++) {
            buttonName = this.GetButtonName (list [i]);
            if (!string.IsNullOrEmpty (buttonName)) {
                list2.Add (buttonName);
            }
        }
        UnityEngine.GameObject obj2 = null;
        if ((tweenButtonObj != null) && list2.Contains (tweenButtonObj.name)) {
            obj2 = tweenButtonObj;
        } else {
            for (int j = 0; j < list2.Count; j++) {
                string aimName = list2 [j];
                UnityEngine.GameObject sub = this.GetSub (aimName);
                if (sub != null) {
                    if (!sub.activeSelf && !OpenFunction.FunctionIsOpen (list [j])) {
                        continue;
                    }
                    if ((obj2 != null) && (sub.transform.localPosition.x >= obj2.transform.localPosition.x)) {
                        continue;
                    }
                    obj2 = sub;
                }
            }
        }
        UnityEngine.GameObject go = this.GetSub ("main_window_tween_position");
        go.SetActiveBetter (obj2 != null);
        if (obj2 == null) {
            return;
        }
        UnityEngine.GameObject obj4 = GameCommon.FindObject (go, "launch_shrink_button");
        if (obj4 != null) {
            UnityEngine.Vector3 localPosition = obj4.transform.localPosition;
            obj4.transform.localPosition = new UnityEngine.Vector3 ((obj2.transform.localPosition.x - 75f), localPosition.y, localPosition.z);
        }
        UISprite sprite = GameCommon.FindComponent<UISprite> (go, "tween_bg");
        sprite.width = 0x1fe - ((int) obj2.transform.localPosition.x);
    }

    private string GetButtonName (eFunctionIndex eType)
    {
        string str = string.Empty;
        if (eType == eFunctionIndex.eEquip) {
            str = "role_equip_button";
        } else if (eType == eFunctionIndex.eCultivate) {
            str = "role_cultivate_button";
        } else if (eType == eFunctionIndex.eSkill) {
            str = "role_skill_button";
        } else if (eType == eFunctionIndex.eFashion) {
            str = "role_fashion_button";
        } else if (eType == eFunctionIndex.ePet) {
            str = "pet_button";
        } else if (eType == eFunctionIndex.eTalent) {
            str = "talent_button";
        } else if (eType == eFunctionIndex.eTitle) {
            str = "title_button";
        }
        return str;
    }

    public void NeedTroopPrompt (object obj)
    {
        this.mNeedPromptState = (int)obj;
    }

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
                            if (type == 0x65) {
                                int line = CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderLine;
                                key = string.Format (GameCommon.Translate ("即将前往{0}线并到达队长身边,请做好准备"), line);
                            } else {
                                int activityID = (int)record ["ACTIVITY_ID"];
                                if (activityID == 0) {
                                    int order = (int)record ["STAGE_ORDER"];
                                    int stageID = (int)record ["ACT"];
                                    string str5 = GameCommon.Translate ("普通");
                                    if (stageID >= 0x1f5) {
                                        str5 = GameCommon.Translate ("公会");
                                        stageID -= 500;
                                    } else if (stageID >= 0x65) {
                                        str5 = GameCommon.Translate ("精英");
                                        stageID -= 100;
                                    }
                                    key = string.Format (GameCommon.Translate ("即将传送到{0}副本“{1}-{2}并到达队长身边”,请做好战斗准备"), new object[] { str5, stageID, order });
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

    public void SetMemeberInfo ()
    {
        UnityEngine.GameObject sub = this.GetSub ("role_infos");
        bool flag = CharacterGameData.Self.mRoleTroopData.HaveTroop ();
        GameCommon.SetUIVisiable (sub, flag, new string[] {
            "troop_content"
        });
        GameCommon.SetUIVisiable (sub, !flag, new string[] {
            "no_troop_infos"
        });
        bool flag2 = false;
        if (flag) {
            flag2 = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
        } else {
            this.SetNoTroopInfo ();
        }
        GameCommon.SetUIVisiable (sub, flag2, new string[] {
            "role_captain_icon"
        });
        UIGrid component = this.GetComponent<UIGrid> ("member_grid");
        if (!flag) {
            component.gameObject.SetActiveBetter (false);
        } else {
            List<TroopMemberData> memberDataExcludeMy = CharacterGameData.Self.mRoleTroopData.mTroopData.GetMemberDataExcludeMy ();
            component.gameObject.SetActiveBetter (true);
            int count = memberDataExcludeMy.Count;
            component.MaxCount = count;
            List<UnityEngine.Transform> childList = component.GetChildList ();
            for (int i = 0; i < count; i++) {
                UnityEngine.GameObject obj = childList [i].gameObject;
                TroopMemberData memberData = memberDataExcludeMy [i];
                GameCommon.SetUIVisiable (obj, memberData.mbIsleader, new string[] {
                    "captain_icon"
                });
                GameCommon.SetUIText (obj, "level", string.Format ("Lv.{0}", memberData.mLevel));
                UICommon.SetRoleHeadIcon (obj, "head_icon", memberData.mProfession, memberData.GetUsingFashionHeadIndex (), false);
                UICommon.SetUISpriteGrayState (obj, "head_icon", !memberData.mbOnLine);
                NiceData data = GameCommon.GetButtonData (obj, "player_head_icon_button");
                data.set ("ID", memberData.mDBID);
                data.set ("LEVEL", memberData.mLevel);
                data.set ("PLAYER_NAME", memberData.mName);
                data.set ("PROFESSION", (int)memberData.mProfession);
                data.set ("GENDER", (int)memberData.mGender);
                Action onAction = delegate {
                    GameCommon.SetUIVisiable (obj, true, new string[] {
                        "select_bg"
                    });
                };
                Action onCloseAction = delegate {
                    GameCommon.SetUIVisiable (obj, false, new string[] {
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
        int num = ((int)fCoundDown) + 1;
        this.mMatchTimeLabel.text = num.ToString () + "s";
    }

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
        bool flag = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear ();
        this.VisibleNewIcon ("role_equip_button", flag);
    }

    public void TroopNewIcon ()
    {
        bool flag = CharacterGameData.Self.mRoleTroopData.HaveTroop () && (CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList.Count > 0);
        this.VisibleNewIcon ("troop_button", flag);
    }

    public void CultivateNewIcon ()
    {
        bool flag = CharacterGameData.Self.mRoleEquipData.HaveNewCultivate ();
        this.VisibleNewIcon ("role_cultivate_button", flag);
    }

    public void TalentNewIcon ()
    {
        bool haveNewtalent = CharacterGameData.Self.mRoleTalentData.HaveNewTalentUpgrade ();
        this.VisibleNewIcon ("talent_button", haveNewtalent);
    }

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
        bool flag = false;
        this.VisibleNewIcon ("stage_button", flag);
    }

    public void LuckDrawNewIcon (object obj)
    {
        bool flag = CharacterGameData.Self.mRoleLuckDrawData.HaveNewIcon ();
        this.VisibleNewIcon ("luck_draw_button", flag);
        if (!flag) {
            int minOverTime = CharacterGameData.Self.mRoleLuckDrawData.GetMinOverTime ();
            this.SetCountdownTime ("luck_draw_button_cd_label", (long)minOverTime, new CallBack (this, "LuckDrawNewIcon", null));
        }
    }

    public void SignNewIcon ()
    {
        bool flag = !SignWindow.IsTodaySigned ();
        this.VisibleNewIcon ("sign_button", flag);
    }

    public void TitleNewIcon ()
    {
        bool flag = false;
        if (CharacterGameData.Self.mRoleTitleData != null) {
            flag = CharacterGameData.Self.mRoleTitleData.HaveEmptySoltAndNotUseTitle ();
        }
        bool visible = flag;
        this.VisibleNewIcon ("title_button", visible);
    }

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
        bool flag = CharacterGameData.Self.mDailyMission.HaveDailyMissionNoAccept ();
        this.VisibleNewIcon ("daily_mission_button", flag);
    }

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
        if (!string.IsNullOrEmpty (spriteName)) {
            newIcon.spriteName = spriteName;
            newIcon.MakePixelPerfect ();
        }
        newIcon.gameObject.SetActiveBetter (bVisible);
    }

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

    public void RefreshWelfareRedPoint ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        int num = CharacterGameData.Self.mWelfareData.HaveWelfareCanGet (0);
        bool flag = CharacterGameData.Self.mWelfareData.HaveWelfareCanBuy (0) && WelfareWindow.mFirstRefreshed;
        UnityEngine.GameObject go = this.GetSub ("welfare_button");
        UnityEngine.GameObject obj3 = GameCommon.FindObject (go, "label_new_icon");
        if ((num > 0) || flag) {
            obj3.SetActiveBetter (true);
            UILabel component = obj3.GetComponent<UILabel> ();
            if (component != null) {
                component.enabled = num > 0;
                if (num > 0) {
                    component.text = num.ToString ();
                }
            }
            UISprite sprite = GameCommon.FindComponent<UISprite> (obj3, "new_icon");
            if (sprite != null) {
                sprite.spriteName = (num > 0) ? "hongdiantishi_2" : "hongdiantishi";
                sprite.MakePixelPerfect ();
            }
        } else {
            obj3.SetActiveBetter (false);
        }
    }

    public void RefreshMailBtnRedpoint ()
    {
        bool flag = false;
        flag = CharacterGameData.Self.mMailData.HaveUnReadMail;
        this.VisibleNewIcon ("mail_tip_btn", flag);
    }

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

    public void ShowDrawPhyPowerTips ()
    {
        UnityEngine.GameObject gameObject = this.GetSub ("activety_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
        }
        if (CharacterGameData.Self.mActivityData == null) {
            return;
        }
        this.mTempActivities.Clear ();
        int result = CharacterGameData.Self.mActivityData.GetActivityEntryByType (7, ref this.mTempActivities);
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

    private void ShowDrawPhyPowerTips (ActivityDataEntry activity)
    {
        UnityEngine.GameObject gameObject = this.GetSub ("activety_button");
        this.VisibleFriendshipTip (gameObject, false, string.Empty);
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
            VisibleFriendshipTip (gameObject, true, GameCommon.Translate ("当前可领取体力"));
        }
    }

    public void ShowEquipFriendshipTip ()
    {
        bool tipVisible = false;
        string text = string.Empty;
        UnityEngine.GameObject gameObject = this.GetSub ("role_equip_button");
        NiceData buttonData = GameCommon.GetButtonData (gameObject);
        if (buttonData != null) {
            buttonData.set ("EQUIP_TYPE", 1);
        }
        bool flag = CharacterGameData.Self.mRoleItemData.HaveEquipFrangmentCanCompose ();
        if (MainWindow.msbShowNewComposeEquip && flag) {
            tipVisible = true;
            text = GameCommon.Translate ("有新的装备可合成");
            if (buttonData != null) {
                buttonData.set ("EQUIP_TYPE", 4);
            }
        } else {
            bool flag2 = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear ();
            if (MainWindow.msbShowNewBetterEquip && flag2) {
                tipVisible = true;
                text = GameCommon.Translate ("有更好的装备可穿戴");
            }
        }
        this.VisibleFriendshipTip (gameObject, tipVisible && this.mbOpenLaunchAndShrink, text);
    }

    public void ShowFashionFriendshipTip ()
    {
        bool tipVisible = !(CharacterGameData.Self.mRoleEquipData.GetNewFashion () == null);
        string text = GameCommon.Translate ("获得了新的时装");
        UnityEngine.GameObject gameObject = this.GetSub ("role_fashion_button");
        this.VisibleFriendshipTip (gameObject, tipVisible && this.mbOpenLaunchAndShrink, text);
    }

    public void ShowTitleFriendShipTip ()
    {
        UnityEngine.GameObject gameObject = this.GetSub ("title_button");
        bool tipVisible = false;
        if (CharacterGameData.Self.mRoleTitleData != null) {
            tipVisible = CharacterGameData.Self.mRoleTitleData.HaveEmptySoltAndNotUseTitle ();
        }
        this.VisibleFriendshipTip (gameObject, tipVisible, GameCommon.Translate ("有可穿戴的称号啊!"));
    }

    public void ShowPetFriendShipTip ()
    {
        UnityEngine.GameObject gameObject = this.GetSub ("pet_button");
        bool tipVisible = false;
        if (CharacterGameData.Self.mRolePetData != null) {
            tipVisible = CharacterGameData.Self.mRolePetData.CanCompose ();
        }
        this.VisibleFriendshipTip (gameObject, tipVisible && this.mbOpenLaunchAndShrink, GameCommon.Translate ("有新的宠物可合成啊!"));
    }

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

    public void GuideVisibleFalseFriendshipTip ()
    {
        if (!this.IsOpen ()) {
            return;
        }
        UnityEngine.GameObject gameObject = this.GetSub ("activety_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
        }
        gameObject = this.GetSub ("role_equip_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
        }
        gameObject = this.GetSub ("role_fashion_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
        }
        gameObject = this.GetSub ("title_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
        }
        gameObject = this.GetSub ("pet_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, false, string.Empty);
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
        UnityEngine.GameObject gameObject = this.GetSub ("role_skill_button");
        if (gameObject != null) {
            this.VisibleFriendshipTip (gameObject, MainWindow.msbShowLearnNewSkill, GameCommon.Translate ("学习到新技能!快去看看吧"));
        }
    }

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

    private void ResetPromptTimeInfo ()
    {
        this.mPromptTimeList.Clear ();
        this.mPromptJudgeTime = 0f;
        this.mPromptJudgeSpaceTime = 0f;
    }

    private void InitPromptTimeInfo ()
    {
        this.mPromptJudgeSpaceTime = 1f;
        this.mPromptTimeList.Clear ();
        DateTime now = GameCommon.NowServerDateTime ();
        DateTime todayEach = new DateTime (now.Year, now.Month, now.Day);
        this.InitActivityTimeInfo (todayEach);
        this.InitGuildBattleTimeInfo (todayEach);
    }

    private void InitActivityTimeInfo (DateTime today)
    {
        foreach (DataTable.DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values) {
            int item = (int)record ["TYPE"];
            int beginHour = (int)record ["BEGIN_HOUR"];
            int beginMinute = (int)record ["BEGIN_MINUTE"];
            int endHour = (int)record ["END_HOUR"];
            int endMinute = (int)record ["END_MINUTE"];
            PromptTimeInfo promotInfo = null;
            if ((beginHour > 0) && (endHour > 0)) {
                promotInfo = new PromptTimeInfo ();
                promotInfo.mType = item;
                promotInfo.AddTimeInfo (today, beginHour, beginMinute, endHour, endMinute);
            }
            beginHour = (int)record ["BEGIN_HOUR2"];
            beginMinute = (int)record ["BEGIN_MINUTE2"];
            endHour = (int)record ["END_HOUR2"];
            endMinute = (int)record ["END_MINUTE2"];
            if ((beginHour > 0) && (endHour > 0)) {
                if (promotInfo == null) {
                    promotInfo = new PromptTimeInfo ();
                    promotInfo.mType = item;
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
        int week = (int)today.DayOfWeek;
        if (week == 0) {
            week = 7;
        }
        List<int[]> timeList = new List<int[]> ();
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
                int endHour = beginHour + (beginMinute + battleMin) / 60;
                int endMinute = (beginMinute + battleMin) % 60;
                if ((beginHour > 0) && (endHour > 0)) {
                    if (info == null) {
                        info = new PromptTimeInfo ();
                        info.mType = 0x12;
                    }
                    info.AddTimeInfo (today, beginHour, beginMinute, endHour, endMinute);
                }
            }
        }
        if (info != null) {
            this.AddPromptTimeInfo (info);
        }
    }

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

    private void JudgePrompt ()
    {
        if (this.mPromptTimeList == null) {
            return;
        }
        DateTime now = GameCommon.NowServerDateTime ();
        foreach (PromptTimeInfo obj2 in this.mPromptTimeList) {
            if (!obj2.mbTodayActivityOver && !obj2.mbShowing) {
                if (CharacterGameData.Self.mRoleBaseData.mLevel >= obj2.mNeedLevel) {
                    foreach (KeyValuePair<DateTime, DateTime> pair in obj2.mTimeInfo) {
                        if ((now >= pair.Key) && (now <= pair.Value)) {
                            if (obj2.mType == 5) {
                                UI.OpenWindow ("ActivityPromptWindow", 5);
                            } else if (obj2.mType == 0x11) {
                                UI.OpenWindow ("TownHangUpWindow");
                            } else if ((obj2.mType == 0x12) && (!MainWindow.msbHadGuildBattlePrompt && CharacterGameData.Self.mRoleGuildData.HaveGuild ())) {
                                MainWindow.msbHadGuildBattlePrompt = true;
                                UI.OpenWindow ("GuildBattlePromptWindow");
                            }
                            obj2.mbShowing = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void JudgeActivityWorldBossPrompt ()
    {
        if (!MainWindow.msbHadWorldBossPrompt) {
            long time = 0L;
            bool worldBossOpening = UICommon.IsWorldBossAwary (ref time);
            if (!worldBossOpening) {
                UI.OpenWindow ("ActivityPromptWindow", 9);
                MainWindow.msbHadWorldBossPrompt = true;
            }
        }
    }

    public void NeedJudgeWorldBossPrompt ()
    {
        MainWindow.msbNeedJudgeWorldBossPrompt = !MainWindow.msbHadWorldBossPrompt;
    }

    public void OpenRoleEquipWindow (NiceData data)
    {
        this.Close ();
        tWindow window = UI.GetWindow ("RoleEquipWindow");
        if (window != null) {
            int num;
            if (data.get ("EQUIP_TYPE", out num)) {
                window.set ("EQUIP_TYPE", num);
            }
            window.Open (true);
        }
    }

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
        if (input_itemId.value == "pet_equip") {
            int num = int.Parse(input_num.value);
            foreach (DataTable.DataRecord record in DataCenter.mItemConfig.GetAllRecord().Values) {
                if ((string)record ["DES_TYPE"] == GameCommon.Translate ("宠物装备")) {
                    int item = (int)record ["ID"];
                    tEvent event3 = Net.StartEvent ("CS_GM_AddItem");
                    event3.set ("ID", item);
                    event3.set ("COUNT", num);
                    event3.Start ();
                }
            }
        } else if (input_itemId.value.ToLower () == "all") {
            foreach (DataTable.DataRecord record2 in DataCenter.mEquipConfig.GetAllRecord().Values) {
                int num4 = (int)record2 ["ID"];
                tEvent event2 = Net.StartEvent ("CS_GM_AddEquip");
                event2.set ("ID", num4);
                event2.Start ();
            }
            foreach (DataTable.DataRecord record3 in DataCenter.mItemConfig.GetAllRecord().Values) {
                int id = (int)record3 ["ID"];
                tEvent event_addItem = Net.StartEvent ("CS_GM_AddItem");
                event_addItem.set ("ID", id);
                event_addItem.set ("COUNT", 10);
                event_addItem.Start ();
            }
        } else {
            if (!string.IsNullOrEmpty (input_equipid.value)) {
                string[] array = input_equipid.value.Split (new char[] { '.' });
                int count = 0;
                int.TryParse (input_num.value, out count);
                foreach (string str2 in array) {
                    int key = int.Parse (str2);
                    bool flag2 = DataCenter.mEquipConfig.GetRecord (key) != null;
                    if (flag2 && (count != 0)) {
                        tEvent eqp = Net.StartEvent ("CS_GM_AddEquip");
                        eqp.set ("ID", key);
                        eqp.set ("COUNT", count);
                        eqp.Start ();
                    }
                }
            }
            if (string.IsNullOrEmpty (input_num.value)) {
                return;
            }
            if (!string.IsNullOrEmpty (input_itemId.value)) {
                string[] strArray2 = input_itemId.value.Split (new char[] { '.' });
                int num3 = int.Parse (input_num.value);
                foreach (string str3 in strArray2) {
                    int num5 = int.Parse (str3);
                    bool flag3 = DataCenter.mItemConfig.GetRecord (num5) != null;
                    if (flag3 && (num3 != 0)) {
                        tEvent event_item = Net.StartEvent ("CS_GM_AddItem");
                        event_item.set ("ID", num5);
                        event_item.set ("COUNT", num3);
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

    public void OpenFestivalActivityWindow (NiceData data)
    {
        int mTopic = (int)data.get ("TOPIC");
        UICommon.OpenWindowByName ("FestivalActivityWindow", mTopic);
    }

    public void LaunchAndShrinkButton (NiceData n)
    {
        this.mbOpenLaunchAndShrink = !this.mbOpenLaunchAndShrink;
        this.LaunchAndShrink ();
    }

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

    public void VisibleFirstCashBtn ()
    {
        bool bVisible = CharacterGameData.Self.mWelfareData.mFirstCash.CanOpenByData ();
        if (!OpenFunction.FunctionIsOpen (eFunctionIndex.eFirstRechargedAward)) {
            bVisible = false;
        }
        GameCommon.SetUIVisiable (this.mGameObjUI, "first_cash_button", bVisible);
    }

    public void VisibleFestivalButton ()
    {
        UnityEngine.GameObject parentObj = this.GetSub ("festival_button");
        if (parentObj == null) {
            return;
        }
        string name = parentObj.name;
        bool activitiesDataNonEmpty = false;
        int mTopic = -1;
        foreach (KeyValuePair<int, DataTable.DataRecord> record in DataCenter.mWelfareSubjects.GetAllRecord()) {
            if ((string)record.Value ["BUTTON_NAME"] == name) {
                activitiesDataNonEmpty = CharacterGameData.Self.mWelfareData.CheckActivitiesDataNonEmpty (record.Key);
                mTopic = record.Key;
                break;
            }
        }
        parentObj.SetActiveBetter (activitiesDataNonEmpty);
        GameCommon.GetButtonData (parentObj).set ("TOPIC", mTopic);
    }

    public void OnFinishTask (ClientTask task)
    {
        if (task != null) {
            if (!Guide.msMainGuide.mbNowOpen) {
                string[] fileName = task.mFileName.Split (new char[] { '_' });
                if ((fileName != null) && (fileName.Length > 1)) {
                    int num2;
                    int.TryParse (fileName [1], out num2);
                    if (num2 > 0) {
                        DataTable.DataRecord record = DataCenter.mTaskConfig.GetRecord (num2);
                        if (record != null) {
                            List<ResourceReward> rewardList = new List<ResourceReward> ();
                            bool flag = false;
                            for (int i = 1; i < 4; i++) {
                                int num4 = (int)record ["REWARD_TYPE_" + i];
                                int num5 = (int)record ["REWARD_COUNT_" + i];
                                int num6 = (int)record ["REWARD_ID_" + i];
                                if ((num4 > 0) && (num5 > 0)) {
                                    ResourceReward item = new ResourceReward ();
                                    item.mRewardID = num6;
                                    item.mRewardCount = num5;
                                    item.mRewardType = num4;
                                    rewardList.Add (item);
                                    if (!flag) {
                                        flag = true;
                                    }
                                }
                            }
                            if (flag) {
                                GainRewardWindow window = UI.GetWindow ("GainRewardWindow") as GainRewardWindow;
                                if (window != null) {
                                    if (window.IsOpen ()) {
                                        window.Close ();
                                    }
                                    window.mRewardList = rewardList;
                                    window.mTitleName = task.mName;
                                    window.Open (true);
                                    int num7 = (int)DataCenter.mGlobalConfig.GetData ("FinishTask", "VALUE");
                                    Sound.PlayAudioInMainCamera (num7, "_FinishTask", 0f, true);
                                }
                                CharacterGameData.Self.mClientTaskData.FinishedTask = null;
                            }
                        }
                    }
                }
            }
        }
    }

    public static bool msbHadGuildBattlePrompt = false;

    private enum ePromptTimeInfoType
    {
        eCityWar = 5,
        eHangUp = 0x11,
        eGuildBattle = 18
    }

    private class PromptTimeInfo
    {
        public bool mbTodayActivityOver;
        public bool mbShowing;
        public int mNeedLevel;
        public Dictionary<DateTime, DateTime> mTimeInfo = new Dictionary<DateTime, DateTime> ();
        public int mType;

        public void AddTimeInfo (DateTime today, int beginHour, int beginMinute, int endHour, int endMinute)
        {
            DateTime key = today.AddMinutes ((double)((beginHour * 60) + beginMinute));
            if (!this.mTimeInfo.ContainsKey (key)) {
                this.mTimeInfo.Add (key, today.AddMinutes ((double)((endHour * 60) + endMinute)));
            }
        }
    }
}
