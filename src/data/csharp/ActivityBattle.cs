/*
 * Per-activity handlers for daily activities. Most override OnCommonWinStartBattle. Called with no
 * viewData, it opens the activity's own selection window. Called with viewData, it sends
 * CS_RequestJoinDailyActive; on a RESULT of ERROR_NONE it posts ACTIVITY_DID_STARTED with that
 * same viewData, and on any other result the request shows the error. Other handlers override
 * HandleActivityVisit to open a window directly. WaiZhuanActivity also spawns and removes a
 * client-side NPC as its tasks appear and finish.
 */
using ClientLocalMessages;
using Logic;
using System;
using UnityEngine;

public class MonoBossActivity : DailyActivity
{
    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        if (viewData == null)
        {
            UI.OpenWindow("ActivityFightBossWindow");
        }
        else
        {
            // The entry's mType is sent as the activity type, next to the inherited mActivityId.
            ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
            CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
            start.set("ACTIVITY_ID", this.mActivityId);
            start.set("ACTIVITY_TYPE", (int)type);
            int sceneId = (int)viewData["SCENE_ID"];
            start.set("SCENE_INDEX", sceneId);
            // The callback captures start, so the error dialog is raised through the same request
            // object that was sent.
            start.Start(delegate (tEvent resp) {
                ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
                if (error_code != ERROR_CODE.ERROR_NONE)
                {
                    start.ShowError(resp);
                }
                else
                {
                    // Unlike the music and gambling handlers, both boss activities flag the
                    // activity data for a fresh fetch from the server before announcing the start.
                    CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;
                    // viewData goes on unchanged, so listeners receive the same SCENE_ID that was
                    // sent.
                    DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
                }
            }, null, null);
        }
    }
}



public class TeamBossActivity : DailyActivity
{
    /// <summary>
    /// Same flow as MonoBossActivity, including the selection window and the refetch flag.
    /// </summary>
    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        if (viewData == null)
        {
            UI.OpenWindow("ActivityFightBossWindow");
        }
        else
        {
            ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
            CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
            start.set("ACTIVITY_ID", this.mActivityId);
            start.set("ACTIVITY_TYPE", (int)type);
            int sceneId = (int)viewData["SCENE_ID"];
            start.set("SCENE_INDEX", sceneId);
            start.Start(delegate (tEvent resp) {
                ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
                if (error_code != ERROR_CODE.ERROR_NONE)
                {
                    start.ShowError(resp);
                }
                else
                {
                    CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;
                    DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
                }
            }, null, null);
        }
    }

}


public class ChopinMusicWorld : DailyActivity
{
    /// <summary>
    /// Same join request as the boss activities, but it opens the difficulty selection window and
    /// leaves the server-refetch flag untouched.
    /// </summary>
    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        if (viewData == null)
        {
            UI.OpenWindow("MusicWorldDifficaltySelectWindow");
        }
        else
        {
            ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
            CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
            start.set("ACTIVITY_ID", this.mActivityId);
            start.set("ACTIVITY_TYPE", (int)type);
            int sceneId = (int)viewData["SCENE_ID"];
            start.set("SCENE_INDEX", sceneId);
            start.Start(delegate (tEvent resp) {
                ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
                if (error_code != ERROR_CODE.ERROR_NONE)
                {
                    start.ShowError(resp);
                }
                else
                {
                    DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
                }
            }, null, null);
        }
    }
}



public class GreedyGambling : DailyActivity
{
    /// <summary>
    /// Same as the music activity, with the gambling selection window.
    /// </summary>
    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        if (viewData == null)
        {
            UI.OpenWindow("GamblingSelectionWindow");
        }
        else
        {
            ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
            CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
            start.set("ACTIVITY_ID", this.mActivityId);
            start.set("ACTIVITY_TYPE", (int)type);
            int sceneId = (int)viewData["SCENE_ID"];
            start.set("SCENE_INDEX", sceneId);
            start.Start(delegate (tEvent resp) {
                ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
                if (error_code != ERROR_CODE.ERROR_NONE)
                {
                    start.ShowError(resp);
                }
                else
                {
                    DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
                }
            }, null, null);
        }
    }
}



public class WaiZhuanActivity : DailyActivity
{
    /// <summary>
    /// There is no branch for missing viewData. It must carry BIO_ID and BIO_DIFFICULT, which are
    /// sent as BIOGRAGHY_ID and DIFFICULTY in place of a scene index.
    /// </summary>
    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
        CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
        start.set("ACTIVITY_ID", this.mActivityId);
        start.set("ACTIVITY_TYPE", (int)type);
        int bioId = (int)viewData.get("BIO_ID");
        start.set("BIOGRAGHY_ID", bioId);
        int difficulty = (int)viewData.get("BIO_DIFFICULT");
        start.set("DIFFICULTY", difficulty);
        start.Start(delegate (tEvent resp) {
            ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
            if (error_code != ERROR_CODE.ERROR_NONE)
            {
                start.ShowError(resp);
            }
            else
            {
                DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
            }
        }, null, null);
    }

    /// <summary>
    /// Adds nothing to the base handling.
    /// </summary>
    public override void HandleActivityStartResp(tEvent notify)
    {
        base.HandleActivityStartResp(notify);
    }

    /// <summary>
    /// A task with NPC_CONFIG_ID above zero gets a client-only NPC built with Treasure_Map_Event.
    /// The entry keeps one NPC at a time, so a successful spawn destroys the previous one (Destroy,
    /// then OnDestroy) before storing the new one. If the spawn returns null, the old NPC stays.
    /// </summary>
    public override void HandleActivityTaskShow(ClientTask task)
    {
        int npcConfigId = 0;
        task.mData.get("NPC_CONFIG_ID", out npcConfigId);
        if (npcConfigId > 0)
        {
            ActivityDataEntry activityEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(this.mActivityId);
            if (activityEntry != null)
            {
                NpcObject npcObject = DailyActivity.CreateClientOnlyMonsterNPC(task, "Treasure_Map_Event");
                if (npcObject != null)
                {
                    if (activityEntry.mNowNPCObject != null)
                    {
                        activityEntry.mNowNPCObject.Destroy();
                        activityEntry.mNowNPCObject.OnDestroy();
                    }
                    activityEntry.mNowNPCObject = npcObject;
                }
            }
            else
            {
                // Reached only when the activity has no entry in the character's activity data;
                // nothing is spawned.
                LOG.logError("Activity Error: can NOT find activity data for id " + this.mActivityId);
            }
        }
    }

    /// <summary>
    /// Removes the stored NPC only when its mNpcConfigIndex matches the finished task's
    /// NPC_CONFIG_ID. Finishing a task whose NPC was already replaced leaves the current one alone.
    /// </summary>
    public override void HandleActivityTaskFinished(ClientTask task, SC_NodifyTaskFinish deleteEvent)
    {
        int npcConfigId = 0;
        task.mData.get("NPC_CONFIG_ID", out npcConfigId);
        if (npcConfigId > 0)
        {
            ActivityDataEntry activityEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(this.mActivityId);
            if (activityEntry != null && activityEntry.mNowNPCObject != null && activityEntry.mNowNPCObject.mNpcConfigIndex == npcConfigId)
            {
                activityEntry.mNowNPCObject.Destroy();
                activityEntry.mNowNPCObject.OnDestroy();
                activityEntry.mNowNPCObject = null;
            }
        }
    }
}



public class GoldMineActivity : DailyActivity
{
    /// <summary>
    /// Opens the window and reports the visit as handled without calling UICallBack.
    /// </summary>
    public override bool HandleActivityVisit(ActivityDataEntry activtyData, Action<bool> UICallBack)
    {
        UICommon.OpenWindowByName("GoldMineWindow", new object[0]);
        return true;
    }
}


public class GemUpgradeActivity : DailyActivity
{
    /// <summary>
    /// Like GoldMineActivity, it handles the visit by opening a window and returns true without
    /// using UICallBack.
    /// </summary>
    public override bool HandleActivityVisit(ActivityDataEntry activtyData, Action<bool> UICallBack)
    {
        UICommon.OpenWindowByName("RoleCultivateWindow", new object[]
        {
            3
        });
        return true;
    }
}


public class ProvingStageActivity : DailyActivity
{
    /// <summary>
    /// When dataEntry.IsMoveNpc() is true, the base visit handling decides the result; otherwise
    /// the tower window opens directly.
    /// </summary>
    public override bool HandleActivityVisit(ActivityDataEntry dataEntry, Action<bool> UICallBack)
    {
        if (dataEntry.IsMoveNpc())
        {
            return base.HandleActivityVisit(dataEntry, UICallBack);
        }
        UI.OpenWindow("ClimbTowerWindow");
        return true;
    }

    public override void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        if (viewData == null)
        {
            UI.OpenWindow("ClimbTowerWindow");
        }
        else
        {
            ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
            CS_RequestJoinDailyActive start = Net.StartEvent("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
            start.set("ACTIVITY_ID", this.mActivityId);
            start.set("ACTIVITY_TYPE", (int)type);
            // Unlike the other join requests, no scene index is sent, only the activity id and
            // type.
            start.Start(delegate (tEvent resp) {
                ERROR_CODE error_code = (ERROR_CODE)((int)resp.get("RESULT"));
                if (error_code != ERROR_CODE.ERROR_NONE)
                {
                    start.ShowError(resp);
                }
                else
                {
                    DailyActivityLcalEventMsg.NotifyEvent(LocalEventType.ACTIVITY_DID_STARTED, this.mActivityId, viewData);
                }
            }, null, null);
        }
    }
}
