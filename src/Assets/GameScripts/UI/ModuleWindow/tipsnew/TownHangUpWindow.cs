/*
 * A window for the town bonfire (hang-up) activity. On open it finds which of the activity's two
 * daily time windows contains the server time and splits that window into three equal stages. The
 * current stage gives the base multiplier of stage × 100%. The final bonus adds 10% per troop
 * member, with a solo troop counting as zero, and 20% per wood added. A stage check runs once a
 * second and redraws the parts that depend on the stage. WoodChange and TroopChange let other code
 * refresh the bonuses, and adding wood opens PutWoodWindow or, without the item, GainWayWindow.
 */
using Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TownHangUpWindow : tWindow
{
    /// <summary>
    /// After InitStage it is 1 to 3, the last stage whose start time has passed, and it is also the
    /// base multiplier. It is 0 only before the first check.
    /// </summary>
    private int mStage;

    /// <summary>
    /// Four boundaries: the period start, the two inner stage starts, and the period end.
    /// </summary>
    private List<DateTime> mStageTimeList = new List<DateTime>();

    /// <summary>
    /// Time.time of the last stage check.
    /// </summary>
    private float mUpdateTime;

    /// <summary>
    /// Seconds between stage checks: 1 after Open, 0 after OnClose.
    /// </summary>
    private float mUpdateSpace;

    /// <summary>
    /// 1 or 2 for the daily period that contains the server time. Open presets it to 1, so it stays
    /// 1 when no period matches.
    /// </summary>
    private int mTodayActivityTimes;

    /// <summary>
    /// Wood count for the current period, refreshed by GetWoodPlus and passed to PutWoodWindow as
    /// its open parameter.
    /// </summary>
    private int mPutWoodNum;

    /// <summary>
    /// Static and never reset here, so the team-up prompt is offered at most once, not once per
    /// opening.
    /// </summary>
    private static bool msHadShowTroopPrompt;

    public TownHangUpWindow()
    {
    }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_add_wood_button", new WindowEventFactory(this, "AddWoodButton"));
        Net.Register("SC_AddBotResource", new DefineFactory<SC_AddBotResource>(0, true));
    }

    public override void Open(object param)
    {
        base.Open(param);
        this.mUpdateSpace = 1f;
        // Set before InitStageTimeList, which may change it to 2. The stage list must be built
        // before InitStage and Refresh read it.
        this.mTodayActivityTimes = 1;
        this.InitTownHangUpEffect();
        this.InitStageTimeList();
        this.InitStage();
        this.Refresh(null);
        this.ShowTroopPrompt();
        // While this window is open, an open TaskTroopWindow is moved down by 210. OnClose passes
        // false to move it back to 0.
        this.MoevTask(true);
    }

    public override void OnClose()
    {
        this.mStage = 0;
        this.mStageTimeList.Clear();
        this.mUpdateTime = 0f;
        this.mUpdateSpace = 0f;
        this.mTodayActivityTimes = 0;
        this.mPutWoodNum = 0;
        this.MoevTask(false);
        this.DestoryTownHangUpEffect();
    }

    private void InitTownHangUpEffect()
    {
        if (GameScene.Self as TownScene != null)
        {
            TownScene self = GameScene.Self as TownScene;
            self.InitHangUpEffect();
        }
    }

    private void DestoryTownHangUpEffect()
    {
        if (GameScene.Self as TownScene != null)
        {
            TownScene self = GameScene.Self as TownScene;
            self.DestoryHangUpEffect();
        }
    }

    /// <summary>
    /// Entry point for clicking the fire effect in the scene; it does nothing while the window is
    /// closed.
    /// </summary>
    public void OnclickTownHangUpEffect()
    {
        if (!base.IsOpen())
        {
            return;
        }
        this.AddWood();
    }

    private void MoevTask(bool bOpen)
    {
        TaskTroopWindow window = UI.GetWindow("TaskTroopWindow") as TaskTroopWindow;
        if (window != null && window.IsOpen())
        {
            window.MoveDownWinPosition(bOpen ? 210f : 0f);
        }
    }

    private void ShowTroopPrompt()
    {
        if (TownHangUpWindow.msHadShowTroopPrompt)
        {
            return;
        }
        // This returns before the flag is set, so the prompt can still appear once the troop
        // function opens.
        if (!OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop))
        {
            return;
        }
        UI.OpenMessageWindow(GameCommon.Translate("篝火堆活动期间,组队可获得额外加成。是否立即匹配?"), (bool isOk) =>
        {
            if (isOk)
            {
                int bonfireActivityId = 0;
                int fallbackActivityId = 0;
                // Every team record is scanned without stopping. The last record with TYPE_1 2 and
                // TYPE_2 17 gives the bonfire id, and the last record with TYPE_1 1 is kept as a
                // fallback.
                IEnumerator<DataTable.DataRecord> enumerator = DataCenter.mTeamConfig.GetAllRecord().Values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataTable.DataRecord current = enumerator.Current;
                    int type1 = (int)current["TYPE_1"];
                    if (type1 == 1)
                    {
                        fallbackActivityId = (int)current["ACTIVITY_ID"];
                    }
                    if (type1 != 2)
                    {
                        continue;
                    }
                    int type2 = (int)current["TYPE_2"];
                    if (type2 != 17)
                    {
                        continue;
                    }
                    bonfireActivityId = (int)current["ACTIVITY_ID"];
                }
                // With no bonfire record, the error is logged and matching uses the fallback,
                // which stays 0 if no TYPE_1 1 record exists either.
                if (bonfireActivityId <= 0)
                {
                    LOG.logError("队伍表中未配置篝火活动！");
                    bonfireActivityId = fallbackActivityId;
                }
                CharacterGameData.Self.mRoleTroopData.StartMatch(bonfireActivityId);
            }
        });
        // The flag is set as soon as the prompt is shown, whatever the player answers.
        TownHangUpWindow.msHadShowTroopPrompt = true;
    }

    public override bool Refresh(object param)
    {
        this.ShowTime();
        this.ShowBaseMultiple();
        this.ShowStageInfo();
        this.ShowTroopPlus();
        this.ShowWoodPlus();
        this.ShowFinalPlus();
        this.StartUpdate();
        return true;
    }

    private void InitStageTimeList()
    {
        this.mStageTimeList.Clear();
        int activityType = (int)ACTIVITY_TYPE.HANG_UP;
        DateTime startTime = new DateTime();
        DateTime endTime = new DateTime();
        DateTime now = GameCommon.NowServerDateTime();
        DateTime today = new DateTime(now.Year, now.Month, now.Day);
        IEnumerator<DataTable.DataRecord> enumerator = DataCenter.mActivetyConfig.GetAllRecord().Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DataTable.DataRecord current = enumerator.Current;
            // For each HANG_UP record, the first time window is tried, then the fields ending in
            // 2. The first window that contains now wins. Both ends count as inside.
            if (activityType != (int)current["TYPE"])
            {
                continue;
            }
            int beginHour = (int)current["BEGIN_HOUR"];
            int beginMinute = (int)current["BEGIN_MINUTE"];
            int endHour = (int)current["END_HOUR"];
            int endMinute = (int)current["END_MINUTE"];
            // A zero hour on either end turns that window off, so a window can't start or end
            // during hour 0.
            if (beginHour > 0 && endHour > 0 && now >= today.AddMinutes((double)(beginHour * 60 + beginMinute)) && now <= today.AddMinutes((double)(endHour * 60 + endMinute)))
            {
                this.mTodayActivityTimes = 1;
                startTime = today.AddMinutes((double)(beginHour * 60 + beginMinute));
                endTime = today.AddMinutes((double)(endHour * 60 + endMinute));
                break;
            }
            beginHour = (int)current["BEGIN_HOUR2"];
            beginMinute = (int)current["BEGIN_MINUTE2"];
            endHour = (int)current["END_HOUR2"];
            endMinute = (int)current["END_MINUTE2"];
            if (beginHour > 0 && endHour > 0 && now >= today.AddMinutes((double)(beginHour * 60 + beginMinute)) && now <= today.AddMinutes((double)(endHour * 60 + endMinute)))
            {
                this.mTodayActivityTimes = 2;
                startTime = today.AddMinutes((double)(beginHour * 60 + beginMinute));
                endTime = today.AddMinutes((double)(endHour * 60 + endMinute));
                break;
            }
        }
        // If no window matched, both times keep the default DateTime, so all four boundaries are
        // equal and InitStage yields stage 3.
        TimeSpan timeSpan = endTime - startTime;
        int totalMinutes = (int)timeSpan.TotalMinutes;
        // Whole minutes are split into three using integer division. For example, 20:00 to 21:40
        // is 100 minutes, giving 33 each and boundaries at 20:00, 20:33, 21:06 and 21:40. The
        // remainder goes into the last stage.
        int stageMinutes = totalMinutes / 3;
        this.mStageTimeList.Add(startTime);
        for (int i = 1; i < 3; i++)
        {
            this.mStageTimeList.Add(startTime.AddMinutes((double)(stageMinutes * i)));
        }
        this.mStageTimeList.Add(endTime);
    }

    private void InitStage()
    {
        DateTime now = GameCommon.NowServerDateTime();
        int count = this.mStageTimeList.Count;
        // The search goes from the last stage start down and skips the end boundary. The first
        // boundary already passed sets the stage; for example, a time between the second and third
        // boundaries gives stage 2. If none has passed, mStage keeps its old value.
        for (int i = count - 2; i >= 0; i--)
        {
            if (now >= this.mStageTimeList[i])
            {
                this.mStage = i + 1;
                break;
            }
        }
    }

    public override bool Update(float secondTime)
    {
        if (!base.IsOpen())
        {
            return false;
        }
        // Checks at most once every mUpdateSpace seconds. Wood isn't redrawn here because it
        // doesn't depend on the stage.
        if (Time.time > this.mUpdateTime + this.mUpdateSpace)
        {
            this.mUpdateTime = Time.time;
            int lastStage = this.mStage;
            this.InitStage();
            if (lastStage != this.mStage)
            {
                this.ShowBaseMultiple();
                this.ShowStageInfo();
                this.ShowTroopPlus();
                this.ShowFinalPlus();
            }
        }
        return true;
    }

    private void ShowTime()
    {
        DateTime now = GameCommon.NowServerDateTime();
        DateTime endTime = new DateTime(now.Year, now.Month, now.Day);
        IEnumerator<DateTime> enumerator = this.mStageTimeList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DateTime current = enumerator.Current;
            // Keeps the latest boundary after today's midnight, which is the period end. If none
            // is later, the target stays at midnight.
            if (endTime >= current)
            {
                continue;
            }
            endTime = current;
        }
        long endSeconds = GameCommon.DateTime2TotalSeconds(endTime);
        // The callback for the end of the countdown names TimeOver by string.
        base.SetCountdownTime("time", endSeconds, new CallBack(this, "TimeOver", null));
    }

    public void TimeOver(object obj)
    {
        UI.ShowTopMessage(GameCommon.Translate("篝火活动结束"));
        this.Close();
    }

    private void ShowBaseMultiple()
    {
        string spriteName;
        // Stages 1 and 2 have their own sprites, while 0 and 3 share the last one.
        if (this.mStage == 1)
        {
            spriteName = "zc3_gj2";
        }
        else if (this.mStage != 2)
        {
            spriteName = "zc3_gj4";
        }
        else
        {
            spriteName = "zc3_gj3";
        }
        UISprite uISprite = this.GetComponent<UISprite>("base_multiple_sprite");
        if (uISprite != null)
        {
            uISprite.spriteName = spriteName;
        }
    }

    private void ShowStageInfo()
    {
        // Marks are shown up to the current stage. For example, stage 2 shows stage_1 and stage_2
        // and hides stage_3.
        for (int i = 1; i < 4; i++)
        {
            bool reached = i <= this.mStage;
            this.SetVisible(reached, new string[] { string.Concat("stage_", i.ToString()) });
        }
    }

    private void ShowTroopPlus()
    {
        string memberCountText = string.Empty;
        float troopPlus = this.GetTroopPlus();
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            int memberCount = CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
            // A member count is shown only for two or more members, in line with GetTroopPlus
            // treating one member as no bonus.
            if (memberCount > 1)
            {
                memberCountText = string.Format(GameCommon.Translate("({0}人)"), memberCount);
            }
        }
        // A colored percentage, closed by [-], then the optional member count. For example, 3
        // members show 30%.
        this.SetText("troop_plus_num", string.Format("{0}{1}%[-]  {2}", GameCommon.GetStrColorByRGB(157, 255, 17), troopPlus, memberCountText));
    }

    private void ShowWoodPlus()
    {
        this.SetText("wood_plus", string.Format("{0}%", this.GetWoodPlus()));
    }

    private void ShowFinalPlus()
    {
        this.SetText("final_multiple_num", string.Format("{0}%", this.GetFinalMultiple()));
    }

    private int GetBaseMultiple()
    {
        return this.mStage;
    }

    private float GetTroopPlus()
    {
        float troopPlus = 0f;
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            int memberCount = CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
            // A solo troop gives nothing; otherwise it is 10% per member, so 4 members give 40%.
            if (memberCount == 1)
            {
                memberCount = 0;
            }
            float plusPerMember = 10f;
            troopPlus = plusPerMember * (float)memberCount;
        }
        return troopPlus;
    }

    private float GetWoodPlus()
    {
        ActivityDataEntry activityDataEntry = null;
        CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.HANG_UP, ref activityDataEntry);
        // This also updates mPutWoodNum, from context1 in period 1 and context2 otherwise, the
        // same counters PutWoodWindow raises. With no entry, the last count is kept.
        if (activityDataEntry != null)
        {
            if (this.mTodayActivityTimes != 1)
            {
                this.mPutWoodNum = activityDataEntry.mActivityContext2;
            }
            else
            {
                this.mPutWoodNum = activityDataEntry.mActivityContext1;
            }
        }
        float plusPerWood = 20f;
        float woodPlus = (float)this.mPutWoodNum * plusPerWood;
        return woodPlus;
    }

    private float GetFinalMultiple()
    {
        float troopPlus = this.GetTroopPlus();
        float woodPlus = this.GetWoodPlus();
        // For example, stage 2 with 3 members and 2 wood gives 200 + 30 + 40 = 270%.
        float baseMultiple = (float)this.GetBaseMultiple() * 100f;
        float finalMultiple = troopPlus + woodPlus + baseMultiple;
        return finalMultiple;
    }

    public void TroopChange()
    {
        if (!base.IsOpen())
        {
            return;
        }
        this.ShowTroopPlus();
        this.ShowFinalPlus();
    }

    /// <summary>
    /// Unlike TroopChange there is no IsOpen check; PutWoodWindow checks that this window is open
    /// before calling it.
    /// </summary>
    public void WoodChange()
    {
        this.ShowWoodPlus();
        this.ShowFinalPlus();
    }

    public void AddWoodButton(NiceData data)
    {
        this.AddWood();
    }

    private void AddWood()
    {
        int fireItemId = (int)DataCenter.mGlobalConfig.GetData("ONLINE_BOT_FIRE_ID", "VALUE");
        // One fire item is needed to open the wood confirmation.
        if (UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_ITEM, fireItemId, 1, true))
        {
            // mTodayActivityTimes is copied after opening. PutWoodWindow's Refresh, which runs
            // during Open, does not read it.
            PutWoodWindow window = UI.OpenWindow("PutWoodWindow", this.mPutWoodNum) as PutWoodWindow;
            if (window != null)
            {
                window.mTodayActivityTimes = this.mTodayActivityTimes;
            }
        }
        else
        {
            // Without the item, GainWayWindow opens at the zero position for the fire item
            // instead.
            GainWayWindow windows = UI.GetWindow("GainWayWindow") as GainWayWindow;
            if (windows != null)
            {
                windows.InitWindowPosition(Vector3.zero);
                ResourceData resourceDatum = new ResourceData()
                {
                    meType = RESOURCE_TYPE.RESOURCE_ITEM,
                    mIndex = fireItemId
                };
                windows.Open(resourceDatum);
            }
        }
    }
}
