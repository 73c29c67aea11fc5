using Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TownHangUpWindow : tWindow
{
    private int mStage;

    private List<DateTime> mStageTimeList = new List<DateTime>();

    private float mUpdateTime;

    private float mUpdateSpace;

    private int mTodayActivityTimes;

    private int mPutWoodNum;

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
        this.mTodayActivityTimes = 1;
        this.InitTownHangUpEffect();
        this.InitStageTimeList();
        this.InitStage();
        this.Refresh(null);
        this.ShowTroopPrompt();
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
        if (!OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop))
        {
            return;
        }
        UI.OpenMessageWindow(GameCommon.Translate("篝火堆活动期间,组队可获得额外加成。是否立即匹配?"), (bool isOk) =>
        {
            if (isOk)
            {
                int num = 0;
                int num1 = 0;
                IEnumerator<DataTable.DataRecord> enumerator = DataCenter.mTeamConfig.GetAllRecord().Values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataTable.DataRecord current = enumerator.Current;
                    int num2 = (int)current["TYPE_1"];
                    if (num2 == 1)
                    {
                        num1 = (int)current["ACTIVITY_ID"];
                    }
                    if (num2 != 2)
                    {
                        continue;
                    }
                    int num3 = (int)current["TYPE_2"];
                    if (num3 != 17)
                    {
                        continue;
                    }
                    num = (int)current["ACTIVITY_ID"];
                }
                if (num <= 0)
                {
                    LOG.logError("队伍表中未配置篝火活动！");
                    num = num1;
                }
                CharacterGameData.Self.mRoleTroopData.StartMatch(num);
            }
        });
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
        int num = 17;
        DateTime dateTime = new DateTime();
        DateTime dateTime1 = new DateTime();
        DateTime now = GameCommon.NowServerDateTime();
        DateTime dateTime2 = new DateTime(now.Year, now.Month, now.Day);
        IEnumerator<DataTable.DataRecord> enumerator = DataCenter.mActivetyConfig.GetAllRecord().Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DataTable.DataRecord current = enumerator.Current;
            if (num != (int)current["TYPE"])
            {
                continue;
            }
            int num1 = (int)current["BEGIN_HOUR"];
            int num2 = (int)current["BEGIN_MINUTE"];
            int num3 = (int)current["END_HOUR"];
            int num4 = (int)current["END_MINUTE"];
            if (num1 > 0 && num3 > 0 && now >= dateTime2.AddMinutes((double)(num1 * 60 + num2)) && now <= dateTime2.AddMinutes((double)(num3 * 60 + num4)))
            {
                this.mTodayActivityTimes = 1;
                dateTime = dateTime2.AddMinutes((double)(num1 * 60 + num2));
                dateTime1 = dateTime2.AddMinutes((double)(num3 * 60 + num4));
                break;
            }
            num1 = (int)current["BEGIN_HOUR2"];
            num2 = (int)current["BEGIN_MINUTE2"];
            num3 = (int)current["END_HOUR2"];
            num4 = (int)current["END_MINUTE2"];
            if (num1 > 0 && num3 > 0 && now >= dateTime2.AddMinutes((double)(num1 * 60 + num2)) && now <= dateTime2.AddMinutes((double)(num3 * 60 + num4)))
            {
                this.mTodayActivityTimes = 2;
                dateTime = dateTime2.AddMinutes((double)(num1 * 60 + num2));
                dateTime1 = dateTime2.AddMinutes((double)(num3 * 60 + num4));
                break;
            }
        }
        TimeSpan timeSpan = dateTime1 - dateTime;
        int totalMinutes = (int)timeSpan.TotalMinutes;
        int num5 = totalMinutes / 3;
        this.mStageTimeList.Add(dateTime);
        for (int i = 1; i < 3; i++)
        {
            this.mStageTimeList.Add(dateTime.AddMinutes((double)(num5 * i)));
        }
        this.mStageTimeList.Add(dateTime1);
    }

    private void InitStage()
    {
        DateTime now = GameCommon.NowServerDateTime();
        int count = this.mStageTimeList.Count;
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
        if (Time.time > this.mUpdateTime + this.mUpdateSpace)
        {
            this.mUpdateTime = Time.time;
            int num = this.mStage;
            this.InitStage();
            if (num != this.mStage)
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
        DateTime dateTime = new DateTime(now.Year, now.Month, now.Day);
        IEnumerator<DateTime> enumerator = this.mStageTimeList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DateTime current = enumerator.Current;
            if (dateTime >= current)
            {
                continue;
            }
            dateTime = current;
        }
        long num = GameCommon.DateTime2TotalSeconds(dateTime);
        base.SetCountdownTime("time", num, new CallBack(this, "TimeOver", null));
    }

    public void TimeOver(object obj)
    {
        UI.ShowTopMessage(GameCommon.Translate("篝火活动结束"));
        this.Close();
    }

    private void ShowBaseMultiple()
    {
        string str;
        if (this.mStage == 1)
        {
            str = "zc3_gj2";
        }
        else if (this.mStage != 2)
        {
            str = "zc3_gj4";
        }
        else
        {
            str = "zc3_gj3";
        }
        UISprite uISprite = this.GetComponent<UISprite>("base_multiple_sprite");
        if (uISprite != null)
        {
            uISprite.spriteName = str;
        }
    }

    private void ShowStageInfo()
    {
        for (int i = 1; i < 4; i++)
        {
            bool flag = i <= this.mStage;
            this.SetVisible(flag, new string[] { string.Concat("stage_", i.ToString()) });
        }
    }

    private void ShowTroopPlus()
    {
        string empty = string.Empty;
        float troopPlus = this.GetTroopPlus();
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            int num = CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
            if (num > 1)
            {
                empty = string.Format(GameCommon.Translate("({0}人)"), num);
            }
        }
        this.SetText("troop_plus_num", string.Format("{0}{1}%[-]  {2}", GameCommon.GetStrColorByRGB(157, 255, 17), troopPlus, empty));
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
        float single = 0f;
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            int num = CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
            if (num == 1)
            {
                num = 0;
            }
            float single1 = 10f;
            single = single1 * (float)num;
        }
        return single;
    }

    private float GetWoodPlus()
    {
        ActivityDataEntry activityDataEntry = null;
        CharacterGameData.Self.mActivityData.GetActivityEntryByType(17, ref activityDataEntry);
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
        float single = 20f;
        float single1 = (float)this.mPutWoodNum * single;
        return single1;
    }

    private float GetFinalMultiple()
    {
        float troopPlus = this.GetTroopPlus();
        float woodPlus = this.GetWoodPlus();
        float baseMultiple = (float)this.GetBaseMultiple() * 100f;
        float single = troopPlus + woodPlus + baseMultiple;
        return single;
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
        int num = (int)DataCenter.mGlobalConfig.GetData("ONLINE_BOT_FIRE_ID", "VALUE");
        if (UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_ITEM, num, 1, true))
        {
            PutWoodWindow window = UI.OpenWindow("PutWoodWindow", this.mPutWoodNum) as PutWoodWindow;
            if (window != null)
            {
                window.mTodayActivityTimes = this.mTodayActivityTimes;
            }
        }
        else
        {
            GainWayWindow windows = UI.GetWindow("GainWayWindow") as GainWayWindow;
            if (windows != null)
            {
                windows.InitWindowPosition(Vector3.zero);
                ResourceData resourceDatum = new ResourceData()
                {
                    meType = RESOURCE_TYPE.RESOURCE_ITEM,
                    mIndex = num
                };
                windows.Open(resourceDatum);
            }
        }
    }
}
