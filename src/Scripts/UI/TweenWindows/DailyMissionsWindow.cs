/*
 * Lists the player's common daily missions, lets the player either claim a completed mission's
 * reward or jump to the window that advances it, and then refreshes the main window's daily
 * mission icon on close. Missions arrive asynchronously from CharacterGameData and are cached in
 * mMissions. Refresh sorts them and rebuilds one grid card per mission. Each card's go button
 * carries its mission record and completion flag, which DailyMissionGoButton reads back. A
 * successful claim marks the mission as received and re-renders the list through AcceptSuccess,
 * and sets a flag that OnClose consumes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Logic;
using DataTable;

public class DailyMissionsWindow : tWindow
{
    /// <summary>
    /// Set by every successful claim, even one whose reply arrives after the window closed, and
    /// cleared only in OnClose.
    /// </summary>
    private bool mbAcceptSuccess;
    private System.Collections.Generic.List<DailyMissionDataItem> mMissions;
    public DailyMissionsWindow()
    {
    }
    public override void Init()
    {
        // Clicks on any card's go button are routed by method name to DailyMissionGoButton.
        EventCenter.StaticRegister("Button_daily_mission_go_button", new WindowEventFactory(this, "DailyMissionGoButton"));
        Net.Register("CS_RequestDailyMissionInfo", new DefineFactory<NetRequest>());
        Net.Register("CS_RequestAcceptMissionAward", new DefineFactory<NetRequest>());
        Net.Register("SC_DailyMissionCompleted", new DefineFactory<SC_DailyMissionCompleted>());
    }
    public override void OnOpen()
    {
        this.PlayTweenAlphaAnim("black_background", true);
        this.PlayTweenScaleAnim(mWinPrefabName, true);
        // The mission list is fetched through a callback, so the grid is built only when data
        // arrives, not during OnOpen itself.
        CharacterGameData.Self.mDailyMission.GetDailyMissions(eDailyMissionsTag.eCommon, 
            (System.Collections.Generic.List<DailyMissionDataItem> missions) => 
            {
                // The reply can land after the window has been closed, so returning here keeps a
                // closed window's widgets untouched.
                if(!IsOpen())
                    return;

                mMissions = missions;
                this.Refresh();
            });
    }

    public override bool Refresh(object param = null)
    {
        // With no missions the grid is left as it was and the call still reports success.
        if (mMissions == null || mMissions.Count <= 0)
            return true;

        // Sorting in place means mMissions, and so the loop index below, follow the displayed
        // order.
        mMissions.Sort(DefaultSort);

        int count = mMissions.Count;
        var grid = this.GetComponent<UIGrid>("grid");
        // Children are indexed by mission position below, so the grid is sized to the mission
        // count before its child list is read.
        grid.MaxCount = count;
        var children = grid.GetChildList();
        GameObject gameObj = null;
        DailyMissionDataItem mission = null;
        System.Collections.Generic.List<ResourceData> rewards = new List<ResourceData>();
        for (var i = 0; i < count; i += 1)
        {
            gameObj = children[i].gameObject;
            mission = mMissions[i];
            if (gameObj == null || mission == null)
                continue;
            
            GameCommon.SetUIText(gameObj, "name", (string)mission.mRecord["NAME"]);
            GameCommon.SetUIText(gameObj, "des", (string)mission.mRecord["DES"]);
            GameCommon.SetUIText(gameObj, "award_text", GameCommon.Translate("奖励:"));
            GameCommon.SetUISprite(gameObj, "icon", (string)mission.mRecord["ATLAS"], (string)mission.mRecord["ICON"]);
            // One list is reused for every card, so it must be emptied before each mission's slots
            // are read.
            rewards.Clear();
            // Reward slots 1 to 3 are read, and a slot whose type is 0 or less is skipped. For
            // example, with AWARD_TYPE_2 at 0, only slots 1 and 3 fill two award cells.
            for (int ri = 1; ri < 4; ri++)
            {
                var typeIndex = "AWARD_TYPE_" + ri.ToString();
                var indexIndex = "AWARD_INDEX_" + ri.ToString();
                var numIndex = "AWARD_NUM_" + ri.ToString();
                var rewardType = (int)mission.mRecord[typeIndex];
                var rewardIndex = (int)mission.mRecord[indexIndex];
                var rewardNum = (int)mission.mRecord[numIndex];
                if (rewardType > 0)
                {
                    rewards.Add(new ResourceData
                    {
                        meType = (RESOURCE_TYPE)rewardType,
                        mIndex = rewardIndex,
                        mNum = rewardNum
                    });
                }
            }

            UIGrid awardGrid = GameCommon.FindComponent<UIGrid>(gameObj, "award_grid");
            awardGrid.MaxCount = rewards.Count;
            var awardGridChildren = awardGrid.GetChildList();
            for (int awardIndex = 0; awardIndex < rewards.Count; awardIndex++)
            {
                var awardGameObj = awardGridChildren[awardIndex].gameObject;
                var ai = rewards[awardIndex];
                UICommon.SetResSprite(awardGameObj, "award_icon", ai.meType, ai.mIndex);
                GameCommon.SetUIText(awardGameObj, "award_num", ai.mNum.ToString());
            }

            var goalCount = (int)mission.mRecord["REPEAT_COUNT"];
            var progressCount = mission.mProgress;
            var isComplete = mission.IsComplete();
            var isAlreadyReceive = mission.IsAlreadyReceive();

            var index = (int)mission.mRecord["INDEX"];

            GameCommon.SetUIVisiable(gameObj, "already_receive_icon", isAlreadyReceive);

            var countLabel = GameCommon.FindComponent<UILabel>(gameObj, "count_des");

            // The progress label is shown only while the mission is unfinished.
            countLabel.gameObject.SetActiveBetter(!isComplete);

            GameObject goButton = GameCommon.FindObject(gameObj, "daily_mission_go_button");
            goButton.SetActiveBetter(!isAlreadyReceive);

            if (!isAlreadyReceive)
            {
                // Field name kept as it appears in the record. When true, an unfinished mission
                // hides its go button and moves the progress label to y 0 instead of 30.
                bool showType = (bool)mission.mRecord["SHOW_TYTPE"];

                if (!isComplete)
                {
                    // Shows progress against REPEAT_COUNT, for example 3 of 5 as "3/5".
                    countLabel.text = string.Format("{0}/{1}", progressCount, goalCount);
                    var localPos = countLabel.transform.localPosition;
                    countLabel.transform.localPosition = new Vector3(localPos.x, showType ? 0 : 30, localPos.z);
                }

                var goButtonTitle = isComplete ? GameCommon.Translate("领取") : GameCommon.Translate("前往");
                GameCommon.SetAllLabelText(goButton, goButtonTitle);
                GameCommon.SetUIVisiable(goButton, "button_effect", isComplete);
                var goButtonPos = goButton.transform.localPosition;
                // A claimable button sits at y 0 and a go-to button at y -10.
                goButton.transform.localPosition = new Vector3(goButtonPos.x, isComplete ? 0 : -10, goButtonPos.z);

                // These two values are what DailyMissionGoButton reads to choose between claiming
                // and navigating.
                GameCommon.GetButtonData(goButton).set("RECORD", mission.mRecord);         
                GameCommon.GetButtonData(goButton).set("COMPLETE", isComplete);
                // This overrides the earlier visibility. An unreceived mission shows its button
                // when it is complete or when SHOW_TYTPE is false.
                goButton.SetActiveBetter(isComplete || !showType);
            }
        }
        // The scroll view is reset after rebuilding, so the list starts from its top position.
        var scroll = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
        if (scroll != null)
        {
            scroll.ResetPosition();
        }

        return true;
    }

    public override void OnClose()
    {
        // The main window is told to update its daily mission icon only when a claim happened.
        // Clearing the flag keeps the next close from repeating that.
        if (mbAcceptSuccess)
        {
            var winMain = UI.GetWindow("MainWindow") as MainWindow;
            if (winMain != null && winMain.IsOpen())
            {
                winMain.DailyMissionsNewIcon();
            }
            mbAcceptSuccess = false;
        }
    }

    private int DefaultSort(DailyMissionDataItem a, DailyMissionDataItem b)
    {
        // Three keys are handed to UICommon.SortList: received state, completion, then mOrder.
        // Each key carries its own boolean flag.
        SortListParam receiveParam = new SortListParam(a.IsAlreadyReceive(), b.IsAlreadyReceive(), true);
        SortListParam completeParam = new SortListParam(a.IsComplete(), b.IsComplete(), false);
        SortListParam orderParam = new SortListParam(a.mOrder, b.mOrder, true);
        return UICommon.SortList(receiveParam, completeParam, orderParam);
    }
    /// <summary>
    /// 领取奖励成功
    /// </summary>
    /// <param name="index"></param>
    private void AcceptSuccess(int index)
    {
        // Set before the open check, so a claim that finishes after closing still reaches the main
        // window on the next OnClose.
        mbAcceptSuccess = true;
        if (!IsOpen() || mMissions == null)
        {
            return;
        }
        foreach (var item in mMissions)
        {
            // Every cached mission with a matching index is marked as received, then the list is
            // redrawn and re-sorted.
            if (item.mIndex == index)
            {
                item.AlreadyReceiveSuccess();
            }
        }
        Refresh();
    }
    /// <summary>
    /// 前往或者领取奖励
    /// </summary>
    /// <param name="data"></param>
    public void DailyMissionGoButton(NiceData data)
    {
        var record = data.getObject("RECORD") as DataRecord;
        if (record == null)
        { 
            return;
        }
        bool complete = (bool)data.get("COMPLETE");
        // A completed mission sends a claim request. Otherwise the button navigates to the
        // mission's target window.
        if (complete)
        {
            var index = (int)record["INDEX"];
            var request = Net.StartEvent("CS_RequestAcceptMissionAward") as NetRequest;
            request.set("MISSION_INDEX", index);
            request.Start((Logic.tEvent resp) => 
            {
                var result = (int)resp.get("RESULT");
                var error = (ERROR_CODE)result;
                if (error != ERROR_CODE.ERROR_NONE)
                {
                    UI.ShowTopMessage(error);
                }
                else
                {
                    // The reward list shown to the player is rebuilt from the same three record
                    // slots that Refresh displays, skipping types of 0 or less.
                    System.Collections.Generic.List<ResourceReward> rewards = new List<ResourceReward>();

                    for (int i = 1; i < 4; i++)
                    {
                        var typeIndex = "AWARD_TYPE_" + i.ToString();
                        var indexIndex = "AWARD_INDEX_" + i.ToString();
                        var numIndex = "AWARD_NUM_" + i.ToString();
                        var rewardType = (int)record[typeIndex];
                        var rewardIndex = (int)record[indexIndex];
                        var rewardNum = (int)record[numIndex];
                        if (rewardType > 0)
                        {
                            rewards.Add(new ResourceReward(rewardIndex, rewardType, rewardNum));
                        }
                    }

                    var winGainReward = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                    if (winGainReward != null)
                    {
                        // An already open reward window is closed first, so reopening it picks up
                        // the new list and title.
                        if (winGainReward.IsOpen())
                        {
                            winGainReward.Close();
                        }
                        winGainReward.mRewardList = rewards;
                        winGainReward.mTitleName = GameCommon.Translate("获得奖励");
                        winGainReward.Open(true);
                    }

                    // Runs only after a successful reply, so the received mark follows the
                    // server's confirmation.
                    this.AcceptSuccess(index);
                }
            });
        }
        else
        {
            var toWindow = (int)record["GOTO_WINDOW_INDEX"];
            // This window closes only if the target window was actually returned, and only after
            // its closing scale animation finishes.
            var window = UICommon.GotoWindow(toWindow);
            if (window != null)
            {
                this.PlayTweenScaleAnim(mWinPrefabName, false, null, (delegate
                    {
                        this.Close();
                    }));
            }
        }
    }
}
