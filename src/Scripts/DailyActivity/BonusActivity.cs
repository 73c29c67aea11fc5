/*
 * Implements DailyActivity hooks for several activity kinds and adds a helper that posts local
 * events on the daily-activity channel. The physical power reward defers its UI work to the data
 * entry's function call, and world battle only opens its window. WaBao reacts to the server's
 * start and per-run events, either queuing an auto task, showing a monster window or listing
 * dug-up rewards. Join-scene activities check the access count before activating. The treasure map
 * keeps at most one client-only NPC per activity entry, replacing it when a task is shown and
 * removing it when the matching task finishes.
 */
using System.Collections.Generic;
using System;

public class DailyActivityLcalEventMsg {
    /// <summary>
    /// 发送事件通知
    /// </summary>
    public static void NotifyEvent(ClientLocalMessages.LocalEventType eventType, long eventMagicNum = 0,tNiceData eventParam = null)
    {
        // The entry is prepared from and sent to the same DailyActivityEventsChannel, and it is
        // stamped with local time.
        ClientLocalMessages.LocalEventMsgEntry localEventEntry = ClientLocalMessages.LocalEventMessage.PrepairLocalEventMsgEntry(ClientLocalMessages.LocalEventChannel.DailyActivityEventsChannel);
        localEventEntry.mEventType = eventType;
        localEventEntry.mEventParam = eventParam;
        localEventEntry.mEventMagicNum = eventMagicNum;
        localEventEntry.mNotifyTime = DateTime.Now;
        ClientLocalMessages.LocalEventMessage.NotifyLocalEvent(ClientLocalMessages.LocalEventChannel.DailyActivityEventsChannel, localEventEntry);
    }
}

public class DailyPhysicalPowerRewardActivity : DailyActivity
{
    public DailyPhysicalPowerRewardActivity() : base()
    { }

    public override bool HandleActivityVisit(ActivityDataEntry dataEntry,Action<bool> UICallBack)
    {
     

        // The delegate given to OnFunctionCalled reports false to UICallBack when one is given,
        // and it shows the physical power tips only if MainWindow exists and is open.
        dataEntry.OnFunctionCalled(delegate
        {
            if (UICallBack != null)
                UICallBack(false);

            MainWindow wnd = UI.GetWindow("MainWindow") as MainWindow;
            if (wnd != null && wnd.IsOpen())
            {
                wnd.ShowDrawPhyPowerTips();
            }
        });
        
        return false;
    }
    };

public class WorldBattleActivity : DailyActivity
{

    public WorldBattleActivity()
        : base()
    {
    }

    public override bool HandleActivityVisit(ActivityDataEntry dataEntry, Action<bool> UICallBack)
    {
        UI.OpenWindow("WorldBattleWindow");

        return true;
    }



};

public class WaBaoActivity : DailyActivity
{
    public static bool msWaBaoMonster = false;

    public WaBaoActivity() : base()
    { }

    public override void HandleActivityStartResp(Logic.tEvent notify)
    {
        base.HandleActivityStartResp(notify);

        // A null or empty START_TASK leaves the task data untouched; otherwise the named task
        // becomes the one to do and is started.
        var taskName = (string)notify.get("START_TASK");
        if (!string.IsNullOrEmpty(taskName))
        {
            CharacterGameData.Self.mClientTaskData.NeedDoTaskName = taskName;
            CharacterGameData.Self.mClientTaskData.GoToDoTask();
        }
    }

    public override void HandleActivityRunOnce(Logic.tEvent notify)
    {
        base.HandleActivityRunOnce(notify);

        // IS_MONSTER chooses the path: the monster window gets ID as the NPC database id and
        // NPC_INDEX as the treasure map config index, while the other path shows rewards.
        bool isMonster = notify.getBool("IS_MONSTER");
        if (isMonster)
        {
            int npcIndex = notify.getInt("NPC_INDEX");
            WaBaoMonsterWindow wnd = UI.GetWindow("WaBaoMonsterWindow") as WaBaoMonsterWindow;
            if (wnd != null)
            {
                wnd.mNpcDBID = notify.getInt("ID");
                wnd.mTreasureMapConfigIndex = npcIndex;
                wnd.Open(true);
            }
        }
        else
        {
            AdjustAutoDoTask.ResetAutoDoTaskFlag();

            // A missing RESULT_TABLE ends the handler silently. Null records are skipped, and
            // every other record must hold int values for type, id and count.
            DataTable.NiceTable rewardTable = (DataTable.NiceTable)notify.getTable("RESULT_TABLE");
            if (rewardTable == null)
            {
                return;
            }

            Dictionary<int, DataTable.DataRecord> pData = rewardTable.GetAllRecord();
            List<ResourceReward> rewardList = new List<ResourceReward>();
            foreach (KeyValuePair<int, DataTable.DataRecord> iter in pData)
            {
                DataTable.DataRecord record = iter.Value;
                if (record == null)
                {
                    continue;
                }
                ResourceReward reward = new ResourceReward();
                reward.mRewardType = (int)record["RESOURCE_TYPE"];
                reward.mRewardID = (int)record["RESOURCE_ID"];
                reward.mRewardCount = (int)record["RESOURCE_COUNT"];
                rewardList.Add(reward);
            }

            if (rewardList.Count > 0)
            {
                GainRewardWindow wnd = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                if (wnd != null)
                {
                    // An open window is closed first so that Open(true) shows the new list and
                    // title.
                    if (wnd.IsOpen())
                    {
                        wnd.Close();
                    }
                    wnd.mRewardList = rewardList;
                    wnd.mTitleName = GameCommon.Translate("挖出了下面物品：");
                    wnd.Open(true);
                }
            }
            else
            {
                LOG.logError("rewardList is null >>> WaBao Activity");
            }
        }
    }
};

/// <summary>
/// Inherits WaBao's start and run handling unchanged.
/// </summary>
public class WaBaoTeamActivity : WaBaoActivity
{

    public WaBaoTeamActivity() : base()
    { }
};

public class JoinSceneActivity : DailyActivity
{
    public JoinSceneActivity() : base()
    { }

    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry,NiceData viewData)
    {
            // Only positive activity ids are handled. A TotalCount of 0 skips the limit; otherwise
            // the check is strictly greater, so with TotalCount 5 an access count of 5 passes and
            // 6 shows the excess error.
            if (dataEntry.mActivityId > 0)
            {
                if (dataEntry.TotalCount > 0 && dataEntry.mAccessCount > dataEntry.TotalCount)
                {
                    UI.ShowTopMessage(ERROR_CODE.ERROR_ACCESS_COUNT_EXCESS);
                    return;
                }
                ActivateByJoinScene(dataEntry);
            }
    }

};

/// <summary>
/// Uses the join-scene access check unchanged, as does TicketActivity.
/// </summary>
public class YaBiaoActivity : JoinSceneActivity
{
    public YaBiaoActivity() : base()
    { }
}

public class TicketActivity : JoinSceneActivity
{
    public TicketActivity() : base()
    { }
};

public class TreasureMapActivity : DailyActivity
{
    public TreasureMapActivity() : base()
    { }
 
    public override void HandleActivityStartResp(Logic.tEvent notify)
    {
        base.HandleActivityStartResp(notify);
    }

    public override void HandleActivityTaskShow(ClientTask task)
    {
        // A task whose NPC_CONFIG_ID stays at or below 0 has no NPC, and nothing is done for it.
        int npcIndex = 0;
        task.mData.get("NPC_CONFIG_ID", out npcIndex);

        if (npcIndex > 0)
        {
            var activityEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(mActivityId);
            if (activityEntry != null)
            {
                // The new NPC is created first, and the old one is destroyed only if creation
                // succeeded, so a failed creation leaves the previous NPC in place.
                NpcObject npcObj = CreateClientOnlyMonsterNPC(task, "Treasure_Map_Event");
                if (npcObj != null)
                {
                    if (activityEntry.mNowNPCObject != null)
                    {
                        activityEntry.mNowNPCObject.Destroy();
                        activityEntry.mNowNPCObject.OnDestroy();
                    }

                    activityEntry.mNowNPCObject = npcObj;
                }
            }
            else
            {
                LOG.logError("Activity Error: can NOT find activity data for id " + mActivityId);
            }
        }
    }

    public override void HandleActivityTaskFinished(ClientTask task, SC_NodifyTaskFinish deleteEvent)
    {
        int npcIndex = 0;
        task.mData.get("NPC_CONFIG_ID", out npcIndex);

        if (npcIndex > 0)
        {
            var activityEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(mActivityId);
            if (activityEntry != null)
            {
                // The stored NPC is removed only if its config index matches the finished task's,
                // so finishing another task keeps the current NPC; the reference is then cleared.
                if (activityEntry.mNowNPCObject != null && activityEntry.mNowNPCObject.mNpcConfigIndex == npcIndex)
                {
                    activityEntry.mNowNPCObject.Destroy();
                    activityEntry.mNowNPCObject.OnDestroy();
                    activityEntry.mNowNPCObject = null;
                }
            }
        }
    }
};
