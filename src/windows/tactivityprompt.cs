/*
 * Shows the timed pop-up prompts for the city war and world boss activities. Open first asks the
 * activity data to refresh from the server and only opens and calls Refresh once that callback
 * fires. Refresh then picks a branch by activity type. The city war branch builds a countdown and
 * a kill progress bar, and shows stage-result prompts as kill thresholds are passed. Two static
 * fields track which prompts were already shown; they persist across window instances until the
 * countdown expires and ShowActivityCityTimeOver clears them.
 */
using Logic;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
public class ActivityPromptWindow : tWindow
{
    /// <summary>
    /// Set once the city war start prompt has been shown, so it appears only once per war. Being
    /// static, it survives closing the window.
    /// </summary>
    public static bool msbCityWarStartPrompt = false;
    /// <summary>
    /// Bit flags indexed by reward stage; bit n set means the result prompt for stage n was already
    /// shown.
    /// </summary>
    public static int msCityWarSuccessPromptFlag = 0;
    /// <summary>
    /// End of today's city war as total seconds, fed to the countdown; reset to zero on close.
    /// </summary>
    private long mCityWarEndTime;

    public override void Open(object param)
    {
        if (param.GetType() != typeof(int))
        {
            LOG.logError("传参类型错误");
        }
        else
        {
            int iActivityValue = (int)param;
            ACTIVITY_TYPE iActivityType = (ACTIVITY_TYPE) iActivityValue;
            int iActivityId = DailyActivity.GetActivityIdFromActivityType(iActivityType);
            // The window is opened and filled only inside this callback, so nothing is shown until
            // the server data for this activity arrives.
            CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(iActivityId, delegate
            {
                base.Open(param);
                Refresh(param);
            });
        }
    }

    public override void OnClose()
    {
        this.mCityWarEndTime = 0L;
    }

    public override bool Refresh(object param)
    {
        int iActivityValue = (int)param;
        ACTIVITY_TYPE iActivityType = (ACTIVITY_TYPE) iActivityValue;
        // Types other than city war and world boss change nothing, yet still report success.
        if (iActivityType == ACTIVITY_TYPE.CITY_WAR)
        {
            this.ShowActivityWorldBossPrompt(false);
            this.VisibleActivityCityWarInfo(true);
            this.ShowActivityCityWarStartPrompt();
            this.ShowActivityCityWarDetail();
        }
        else if (iActivityType == ACTIVITY_TYPE.WORLD_BOSS)
        {
            this.ShowActivityWorldBossPrompt(true);
            this.VisibleActivityCityWarInfo(false);
        }
        return true;
    }

    private void VisibleActivityCityWarInfo(bool bVisible)
    {
        // While the detail panel shows, an open troop window is moved down, presumably to make
        // room; ShowActivityCityTimeOver moves it back.
        SetVisible(bVisible, new string[] { "attack_city_detail" });
        if (bVisible)
        {
            TaskTroopWindow taskTroopWindow = UI.GetWindow("TaskTroopWindow") as TaskTroopWindow;
            if ((taskTroopWindow != null) && taskTroopWindow.IsOpen())
            {
                taskTroopWindow.MoveDownWinPosition(true);
            }
        }
        // This runs before ShowActivityCityWarStartPrompt in Refresh. On the first refresh of a
        // war the info block is visible, so the start prompt can show in it. Later refreshes hide
        // the block.
        SetVisible(bVisible && !msbCityWarStartPrompt, new string[] { "city_war_info" });
    }

    private void ShowActivityCityWarStartPrompt()
    {
        if (!msbCityWarStartPrompt)
        {
            msbCityWarStartPrompt = true;
            GameObject subGameObject = GetSub("city_war_info");
            // The start and result prompts share one container, so the result child is hidden
            // before the start child is shown.
            GameCommon.SetUIVisiable(subGameObject, false, new string[] { "city_war_result" });
            subGameObject = GameCommon.FindObject(subGameObject, "city_war_start");
            subGameObject.SetActiveBetter(true);
            string promptStr = GameCommon.Translate("大量怪物涌进城镇!\n请除掉城镇内怪物,保卫家园!");
            this.ShowActivityPrompt(subGameObject, ACTIVITY_TYPE.CITY_WAR, promptStr);
        }
    }

    private void ShowActivityCityWarResultPrompt(int awardLevel)
    {
        GameObject parentObj = GetSub("city_war_info");
        GameCommon.SetUIVisiable(parentObj, false, new string[] { "city_war_start" });
        // The first call creates a tween: full alpha, fading to zero over 3 seconds after a 2
        // second delay, then deactivating. Later calls replay the existing tween from its start.
        TweenAlpha tweenAlpha = parentObj.GetComponent<TweenAlpha>();
        if (tweenAlpha == null)
        {
            parentObj.GetComponent<UIWidget>().alpha = 1f;
            tweenAlpha = TweenAlpha.Begin(parentObj, 3f, 0f);
            tweenAlpha.delay = 2f;
            tweenAlpha.AddOnFinished(new EventDelegate(delegate
            {
                parentObj.SetActiveBetter(false);
            }));
        }
        else
        {
            tweenAlpha.ResetToBeginning();
        }
        tweenAlpha.PlayForward();
        parentObj = GameCommon.FindObject(parentObj, "city_war_result");
        parentObj.SetActiveBetter(true);
        // An awardLevel of zero or below counts as a loss. ShowActivityCityTimeOver passes -1 to
        // force the lose icon and text.
        bool bWin = awardLevel > 0;
        GameCommon.SetUIVisiable(parentObj, bWin, new string[] { "win_icon" });
        GameCommon.SetUIVisiable(parentObj, !bWin, new string[] { "lose_icon" });
        string promptStr = string.Empty;
        if (bWin)
        {
            string colorString = GameCommon.GetStrColorByRGB(0xff, 230, 0x19);
            promptStr = string.Format(GameCommon.Translate("完成第{0}阶段防守\n获得第{1}阶段的奖励"), awardLevel, awardLevel);
        }
        else
        {
            promptStr = GameCommon.Translate("您所守护的家园被怪物攻陷\n本次攻城活动无任何服务器奖励");
        }
        GameCommon.SetUIText(parentObj, "des", promptStr);
    }

    private void ShowActivityCityWarDetail()
    {
        GameObject parentObj = GetSub("attack_city_detail");
        GameCommon.SetUIText(parentObj, "title_text", GameCommon.Translate("怪物攻城"));
        GameCommon.SetUIText(parentObj, "private_text", GameCommon.Translate("个人："));
        int iCityWarActivityType = (int)ACTIVITY_TYPE.CITY_WAR;
        DataTable.DataRecord recordActivity = null;
        // Takes the first config record whose TYPE matches city war; if none matches, the previous
        // end time stays in place.
        foreach (DataTable.DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            int iType = (int)record["TYPE"];
            if (iCityWarActivityType == iType)
            {
                recordActivity = record;
                break;
            }
        }
        if (recordActivity != null)
        {
            int hour = (int) recordActivity["END_HOUR"];
            int minute = (int)recordActivity["END_MINUTE"];
            DateTime nowServerDateTime = GameCommon.NowServerDateTime();
            // Midnight of the current server day, so END_HOUR 21 and END_MINUTE 30 give an end
            // time 1290 minutes after midnight.
            DateTime nowPlayerDateTime = new DateTime(nowServerDateTime.Year, nowServerDateTime.Month, nowServerDateTime.Day);
            this.mCityWarEndTime = GameCommon.DateTime2TotalSeconds(nowPlayerDateTime.AddMinutes((double)((hour * 60) + minute)));
        }
        // When the countdown reaches the end time, it calls ShowActivityCityTimeOver by name.
        SetCountdownTime("time", mCityWarEndTime, new CallBack(this, "ShowActivityCityTimeOver", string.Empty));
        // Personal data is refetched first when the activity data is flagged stale; otherwise the
        // cached entry is used directly.
        if (CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer)
        {
            CharacterGameData.Self.mActivityData.RefreshByRequestServerData(new Action(this.ShowActivityCityWarPrivateInfo));
        }
        else
        {
            this.ShowActivityCityWarPrivateInfo();
        }
    }

    private void ShowActivityCityWarPrivateInfo()
    {
        int dmgNum = 0;
        ActivityDataEntry activityData = null;
        CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.CITY_WAR, ref activityData);
        if (activityData != null)
        {
            // The entry's first context value is used as the player's kill count.
            dmgNum = activityData.mActivityContext1;
        }
        // Nonzero COUNT values, sorted ascending, are the kill thresholds of the reward stages.
        List<int> countList = new List<int>();
        foreach (DataTable.DataRecord record in DataCenter.mCityWarAwardConfig.GetAllRecord().Values)
        {
            int iCount = (int)record["COUNT"];
            if (iCount != 0)
            {
                countList.Add(iCount);
            }
        }
        countList.Sort((int lhs1, int lhs2) => lhs1.CompareTo(lhs2));
        int foregroundColor = 1;
        int iDammageNum = 0;
        // The last threshold is never tested, so foregroundColor tops out at Count. With
        // thresholds 100, 300, 600 and 350 kills, the loop ends with foregroundColor 3 and a base
        // of 300.
        for (int i = 0; i < (countList.Count - 1); i++)
        {
            if (dmgNum > countList[i])
            {
                foregroundColor = i + 2;
                iDammageNum = countList[i];
            }
        }
        SetText("private_count", string.Format(GameCommon.Translate("{0}击杀"), dmgNum));
        UISlider progressBar = this.GetComponent<UISlider>("private_progress_bar");
        // Each stage fills an equal slice of the bar. Continuing the example, two full thirds give
        // 0.667, plus (350-300)/(600-300) of a third gives about 0.722. With 50 kills the result
        // is 50/100 of the first third, about 0.167.
        float progressValuePerSlice = 1f / countList.Count;
        float progressRate = progressValuePerSlice * (foregroundColor - 1);
        float progressSliceRate = countList[foregroundColor - 1] - iDammageNum;
        progressRate += (((float)dmgNum) - ((float)iDammageNum)) / progressSliceRate * progressValuePerSlice;
        progressRate = Mathf.Clamp01(progressRate);
        progressBar.value = progressRate;
        int nEndColor = Mathf.Clamp(foregroundColor, 1, 3);
        // Stage 1, 2 or 3 and above select sprites with suffixes 4, 5 and 6.
        progressBar.foregroundWidget.GetComponent<UISprite>().spriteName = "gwgc3_gnts_" + (nEndColor + 3);
        // A stage's result prompt shows only the first time it is reached. Reaching stage 3 checks
        // and sets bit 2 (value 4), then shows the reward for level 2.
        if ((foregroundColor > 1) && (((msCityWarSuccessPromptFlag >> (foregroundColor - 1)) & 1) == 0))
        {
            msCityWarSuccessPromptFlag |= 1 << (foregroundColor - 1);
            this.ShowActivityCityWarResultPrompt(foregroundColor - 1);
        }
    }

    public void ShowActivityCityTimeOver(object param)
    {
        List<int> countList = new List<int>();
        foreach (DataTable.DataRecord record in DataCenter.mCityWarAwardConfig.GetAllRecord().Values)
        {
            int iCount = (int)record["COUNT"];
            if (iCount != 0)
            {
                countList.Add(iCount);
            }
        }
        countList.Sort((int lhs1, int lhs2) => lhs1.CompareTo(lhs2));
        // Uses the bit of the top stage, so the final lose prompt is skipped if that bit is
        // already set.
        int foregroundColor = countList.Count;
        if (((msCityWarSuccessPromptFlag >> (foregroundColor - 1)) & 1) == 0)
        {
            msCityWarSuccessPromptFlag |= 1 << (foregroundColor - 1);
            this.ShowActivityCityWarResultPrompt(-1);
        }
        // Clearing both statics lets the next war show its start and stage prompts again.
        msbCityWarStartPrompt = false;
        msCityWarSuccessPromptFlag = 0;
        SetVisible(false, new string[] { "attack_city_detail" });
        TaskTroopWindow taskTroopWindow = UI.GetWindow("TaskTroopWindow") as TaskTroopWindow;
        if ((taskTroopWindow != null) && taskTroopWindow.IsOpen())
        {
            taskTroopWindow.MoveDownWinPosition(false);
        }
    }

    private void ShowActivityWorldBossPrompt(bool bVisible)
    {
        GameObject parentObj = GetSub("world_boss_info");
        parentObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            string promptStr = GameCommon.Translate("世界领主出现在城镇\n每次挑战可获得大量金币奖励");
            this.ShowActivityPrompt(parentObj, ACTIVITY_TYPE.WORLD_BOSS, promptStr);
        }
    }

    private void ShowActivityPrompt(GameObject parentObj, ACTIVITY_TYPE eType, string des)
    {
        DataTable.DataRecord recordActivity = null;
        foreach (DataTable.DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            int iType = (int)record["TYPE"];
            if (((int)eType) == iType)
            {
                recordActivity = record;
                break;
            }
        }
        if (recordActivity != null)
        {
            int iLevelOpen = (int)recordActivity["LEVEL_OPEN"];
            string levelPrompt = string.Format(GameCommon.Translate("等级{0}级以上的玩家才可参加"), iLevelOpen);
            GameCommon.SetUIText(parentObj, "prompt_text", levelPrompt);
            GameCommon.SetUIText(parentObj, "des", des);
            // Same fade timing as the result prompt. When the object has no UIWidget, the nearest
            // parent widget is faded, and that parent becomes the object deactivated when the fade
            // finishes.
            TweenAlpha tweenAlpha = parentObj.GetComponent<TweenAlpha>();
            if (tweenAlpha == null)
            {
                UIWidget widget = parentObj.GetComponent<UIWidget>();
                if (widget == null)
                {
                    widget = NGUITools.FindInParents<UIWidget>(parentObj);
                    parentObj = widget.transform.gameObject;
                }
                widget.alpha = 1f;
                tweenAlpha = TweenAlpha.Begin(parentObj, 3f, 0f);
                tweenAlpha.delay = 2f;
            }
            else
            {
                tweenAlpha.duration = 3f;
                tweenAlpha.delay = 2f;
                tweenAlpha.ResetToBeginning();
            }
            // Added on every call, including when an existing tween is reused.
            tweenAlpha.AddOnFinished(new EventDelegate(delegate
            {
                parentObj.SetActiveBetter(false);
            }));
            tweenAlpha.PlayForward();
        }
    }
}
