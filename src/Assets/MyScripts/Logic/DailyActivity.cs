/*
 * Routes daily-activity actions by activity id to one handler object per activity type, and spawns
 * activity NPCs into the scene. Each static entry point reads the id's record from
 * DataCenter.mActivetyConfig, and GetActivityFromId builds a handler for its TYPE the first time,
 * caches it in mActivitiesPool and reuses it after that. The entry points then call virtual
 * methods that subclasses override; in the base class only visit handling and battle start do real
 * work, with battle start sending CS_RequestDailyActivityStart. Static helpers map
 * TreasureMapConfig indexes, in bands of ten, to activity types. Other helpers create
 * server-reported NPCs, tracked in CharacterGameData.Self.mActivityNpcList, or a single
 * client-only NPC at object id -500.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每日活动基类
/// </summary>
public class DailyActivity
{
    /// <summary>
    /// Keyed by the activity TYPE, not the activity id, so all ids of one type share a single
    /// handler. Entries are only added, by GetActivityFromId, and nothing here removes them. The
    /// handler therefore keeps the mActivityId of the first id that was requested for its type.
    /// </summary>
    private static Dictionary<int, DailyActivity> mActivitiesPool = new Dictionary<int, DailyActivity>();

    /// <summary>
    /// Set by GetActivityFromId when the handler is created and cached.
    /// </summary>
    public int mActivityId;
    
    #region 自动活动
    /// <summary>
    /// A value of zero or less means no auto activity is running; IsAutoActivity checks this before
    /// it looks up the type.
    /// </summary>
    public static int mAutoActivityID = 0; //自动活动标志
    #endregion
    public DailyActivity()
    {
        
    }

    /// <summary>
    /// 根据TreasureMapConfig Index来获取活动ID和类型
    /// [0] int mActivityID
    /// [1] int mActivityType
    /// </summary>
    public static int[] GetActivityIDTypeByTreasureMapConfigIndex(int configIndex)
    {
        // Stays {0, 0} when configIndex is zero or negative, because a new int array starts
        // zeroed.
        int[] tempData = new int[2];
        if (configIndex > 0)
        {
            int activityId = 0;
            int activityType = 0;
            // Bands: 1-10 give type 1, 11-20 give 6, 21-30 give 5, 31-40 give 9 and 41-50 give 8;
            // above 50 the type stays 0. For example, index 25 gives type 5.
            // GetActivityTypeFromTreasureMapId repeats this table, so change both together.
            if (configIndex >= 1 && configIndex < 11)
            {
                activityType = 1;
            }
            else if (configIndex >= 11 && configIndex < 21)
            {
                activityType = 6;
            }
            else if (configIndex >= 21 && configIndex < 31)
            {
                activityType = 5;
            }
            else if (configIndex >= 31 && configIndex < 41)
            {
                activityType = 9;
            }
            else if (configIndex >= 41 && configIndex < 51)
            {
                activityType = 8;
            }
            // Takes the ID of the first record, in dictionary enumeration order, whose TYPE equals
            // the band's type. If no record matches, for example with index 60 and type 0,
            // activityId stays 0 while the type is still returned.
            foreach (DataTable.DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values)
            {
                if (record == null) continue;
                int type = (int)record.getInt("TYPE");
                if (type == activityType)
                {
                    activityId = (int)record.getInt("ID");
                    break;
                }
            }
            tempData[0] = activityId;
            tempData[1] = activityType;
        }
        return tempData;
    }

    /// <summary>
    /// Returns ACTIVITY_TYPE.NONE when the id has no config record.
    /// </summary>
    public static ACTIVITY_TYPE GetActivityTypeFromId(int activityId)
    {
        DataTable.DataRecord activityConfigRecord = DataCenter.mActivetyConfig.GetRecord(activityId);
        if (activityConfigRecord != null)
        {
            // The TYPE column is cast straight to the enum, so a number with no named member still
            // converts and does not fail here.
            ACTIVITY_TYPE activityType = (ACTIVITY_TYPE)((int)activityConfigRecord["TYPE"]);
            return activityType;
        }
        return ACTIVITY_TYPE.NONE;
    }

    /// <summary>
    /// Linear scan that returns the first record whose TYPE matches, or null. If several records
    /// share a type, only the first one enumerated is ever found.
    /// </summary>
    public static DataTable.DataRecord GetActivityConfigByActivityType(ACTIVITY_TYPE activityType)
    {
        foreach (var item in DataCenter.mActivetyConfig.GetAllRecord())
        {
            DataTable.DataRecord record = item.Value;
            if (record == null) continue;
            if ((int)activityType == (int)record["TYPE"])
            {
                return record;
            }
        }
        return null;
    }

	/// <summary>
	/// Get the activity identifier from activity type.
    /// if return 0, did't find the act id.
	/// </summary>
	public static int GetActivityIdFromActivityType(ACTIVITY_TYPE activityType)
	{
		// Keeps 0 when no record has the type; callers treat 0 as not found.
		int id = 0;
		foreach (var item in DataCenter.mActivetyConfig.GetAllRecord())
		{
			DataTable.DataRecord record = item.Value;
			if (record == null) continue;
			if ((int)activityType == (int)record["TYPE"])
			{
				id = ((int)record["ID"]);
				break;
			}
		}
		return id;
	}
    
    /// <param name="actIndex">TreasureMapConfig</param>
    public static string GetNPCEventNameFromActivityIndex(int actIndex)
    {
        return String.Empty;
    }

    /// <param name="treasureMapConfigIndex">TreasureMapConfig</param>
    private static int GetActivityTypeFromTreasureMapId(int treasureMapConfigIndex)
    {
        // Same band table as GetActivityIDTypeByTreasureMapConfigIndex; any index outside 1-50
        // gives 0.
        int index = 0;
        if (treasureMapConfigIndex >= 1 && treasureMapConfigIndex < 11)
        {
            index = 1;
        }
        else if (treasureMapConfigIndex >= 11 && treasureMapConfigIndex < 21)
        {
            index = 6;
        }
        else if (treasureMapConfigIndex >= 21 && treasureMapConfigIndex < 31)
        {
            index = 5;
        }
        else if (treasureMapConfigIndex >= 31 && treasureMapConfigIndex < 41)
        {
            index = 9;
        }
        else if (treasureMapConfigIndex >= 41 && treasureMapConfigIndex < 51)
        {
            index = 8;
        }
        return index;
    }

    public static void CreateActivityNpc(int treasureMapConfigIndex, int monsterID, int mLevel, float mPosX, float mPosY, int type, 
        string mClickEvent, string mName, int mRealmID, int mSurvivalTime, int dbid, string firstTalk, int curHp, int maxHp, string portraitAtlas, string portraitSprite)
    {
        // An NPC with no positive survival time is not created or tracked at all.
        if (mSurvivalTime <= 0)
        {
            return;
        }
        // When the tracked list has reached MAX_ACTIVITY_NPC_COUNT, one NPC is evicted before the
        // new one is added. If the oldest is type 9, the second entry goes instead, so the type-9
        // NPC at the front stays. Each eviction calls Destroy, then OnDestroy, then removes the
        // entry from the list.
        if (CharacterGameData.Self.mActivityNpcList != null && CharacterGameData.Self.mActivityNpcList.Count >= CommonParam.MAX_ACTIVITY_NPC_COUNT)
        {
            if (CharacterGameData.Self.mActivityNpcList[0].mType == 9)
            {
                CharacterGameData.Self.mActivityNpcList[1].Destroy();
                CharacterGameData.Self.mActivityNpcList[1].OnDestroy();
                CharacterGameData.Self.mActivityNpcList.RemoveAt(1);
            }
            else
            {
                CharacterGameData.Self.mActivityNpcList[0].Destroy();
                CharacterGameData.Self.mActivityNpcList[0].OnDestroy();
                CharacterGameData.Self.mActivityNpcList.RemoveAt(0);
            }
        }
        // Searches ids from -111 down to -200 (90 ids) for the first one with no object. If all of
        // them are in use, id is left at -111.
        int beginId = -111;
        int endId = -200;
        int id = beginId;
        for (int i = beginId; i >= endId; --i)
        {
            if (ObjectManager.Self.GetObject(i) == null)
            {
                id = i;
                break;
            }
        }

        // If CreateObject does not yield an NpcObject, all setup is skipped and nothing is added
        // to the tracked list.
        NpcObject npc = ObjectManager.Self.CreateObject(OBJECT_TYPE.eNPC, id) as NpcObject;
        if (npc != null)
        {
            npc.Init(monsterID, mLevel);
            npc.InitPos(mPosX, mPosY, 0f);
            npc.OnPositionChanged();
            npc.mClickEvent = mClickEvent;
            npc.mNpcID = id;
            npc.mName = mName;
            npc.mNpcDBID = dbid;
            npc.mDBID = dbid;
            npc.mFirstTalk = firstTalk;
            npc.mTreasureMapConfigIndex = treasureMapConfigIndex;
            npc.mType = type;
            // A type of 0 means the caller gave no type, so it is derived from the
            // TreasureMapConfig band; an index outside 1-50 still gives 0.
            if (type == 0)
            {
                npc.mType = GetActivityTypeFromTreasureMapId(treasureMapConfigIndex);
            }
            npc.mModelIndex = monsterID;
            npc.mPortraitAtlas = portraitAtlas;
            npc.mPortraitSprite = portraitSprite;
            npc.mCurHp = curHp;
            npc.mMaxHp = maxHp;
            // The activity id is looked up from the resolved mType only for positive config
            // indexes; otherwise mActivityID is not set by this method.
            if (treasureMapConfigIndex > 0)
            {
                int activityType = npc.mType;
                foreach (var item in DataCenter.mActivetyConfig.GetAllRecord().Values)
                {
                    if (item == null) continue;
                    int type1 = (int)item.getInt("TYPE");
                    if (type1 == activityType)
                    {
                        npc.mActivityID = (int)item.getInt("ID");
                        break;
                    }
                }
            }
            // The integer overload of Random.Range excludes its maximum, so values run from 1 to
            // 99. The 49 values above 50 face direction 1, and the 50 values from 1 to 50 face -1.
            int randomValue = UnityEngine.Random.Range(1, 100);
            float direction = (randomValue > 50) ? 1 : -1;
            npc.SetDirection(direction);
            npc.mActivityRealmID = mRealmID;
            npc.mSurvivalTime = mSurvivalTime;
            npc.mbActivityNpc = true;
            // Server-reported NPCs are marked to destroy themselves, unlike the client-only NPC,
            // which sets this to false.
            npc.mIsAutoDestroy = true;
            npc.Start();
            // The list is created on first use, so the cap check above also accepts a null list.
            if (CharacterGameData.Self.mActivityNpcList == null)
            {
                CharacterGameData.Self.mActivityNpcList = new List<NpcObject>();
            }
            CharacterGameData.Self.mActivityNpcList.Add(npc);
        }
    }

    /// <summary>
    /// 创建字段仅仅客户端可见的活动NPC
    /// </summary>
    public static NpcObject CreateClientOnlyMonsterNPC(ClientTask task, string clickEventName)
    {
        // Returns null when the task carries no data; the task itself is dereferenced first.
        NiceData taskData = task.mData;
        if(taskData == null)
        {
            return null;
        }

        //NPC坐标
        int posx = (int)taskData["NPC_POS_X"];
        int posy = (int)taskData["NPC_POS_Y"];
        
        //TreasureMapConfig配置的ID
        int configId = (int)taskData["NPC_CONFIG_ID"];

        //活动id和活动类型
        int[] activityData = DailyActivity.GetActivityIDTypeByTreasureMapConfigIndex(configId);

        //从活动地图表TreasureMapConfig里，获取活动配置
        DataTable.DataRecord activityConfig = DataCenter.mTreasureMapRealm.GetRecord(configId);

        // ANIM_NAME holds a column name, not an animation; the actual animation name is read from
        // that column of the TreasureMapRealm record.
        string animename = (string)taskData["ANIM_NAME"];
        string animationName = activityConfig.getString(animename);

        //查找表，获取要创建NPC的Monster Id
        int npcId = activityConfig.getInt("MODEL_ID");
        
        // Portrait atlas and sprite come from the monster config, keyed by the model id taken from
        // the realm record.
        string atlas = (string)DataCenter.mMonsterConfigTable.GetData(npcId, "PORTRAIT_ATLAS");
        string portrait = (string)DataCenter.mMonsterConfigTable.GetData(npcId, "PORTRAIT_ID");

        //清除该活动ID已经存在的NPC
        int uId = -500;
        // A fixed id, -500, is used, so only one client-only NPC exists at a time. Any earlier one
        // is removed from ObjectManager first and then destroyed, so the id is free before
        // CreateObject.
        NpcObject npc0 = ObjectManager.Self.GetObject(uId) as NpcObject;
        if (npc0 != null)
        {
            ObjectManager.Self.RemoveObject(uId);
            npc0.Destroy();
            npc0.OnDestroy();
        }

        NpcObject npc = ObjectManager.Self.CreateObject(OBJECT_TYPE.eNPC, uId) as NpcObject;
        npc.Init(npcId, 1);
        npc.InitPos(posx, posy, 0.0f);
        npc.OnPositionChanged();
        int randomValue = UnityEngine.Random.Range(1, 100);
        float direction = (randomValue > 50) ? 1 : -1;
        npc.SetDirection(direction);
        npc.mClickEvent = clickEventName;
        npc.mNpcID = uId;
        npc.mName = activityConfig.getString("NAME");
        npc.mTreasureMapConfigIndex = configId;
        npc.mModelIndex = npcId;
        npc.mActivityID = activityData[0];
        // Activity id and type come from the band lookup above, not from the realm record.
        npc.mType = activityData[1];
        npc.mPortraitAtlas = atlas;
        npc.mPortraitSprite = portrait;
        npc.mFirstTalk = activityConfig.getString("TALK");
        npc.Start();
        // The animation is started on the NPC after Start has run, with true passed as the second
        // argument.
        npc.PlayAnim(animationName, true);
        npc.mbActivityNpc = true;
        // Not auto-destroyed; it lives until the next call to this method replaces it through the
        // -500 check.
        npc.mIsAutoDestroy = false;
        npc.mNpcConfigIndex = configId;
        // Writes the created object's id back into the task data under NPC_OBJID.
        taskData.set("NPC_OBJID", npc.GetID());
        return npc;
    }

    /// <summary>
    /// Returns null when the id has no config record. For a new type, the switch builds the
    /// handler. Types without a case give null and are not cached, so each later call runs the
    /// switch again. Example: ids 101 and 102 both of TYPE WABAO; requesting 101 first caches a
    /// WaBaoActivity with mActivityId 101, and requesting 102 returns that same object.
    /// </summary>
    public static DailyActivity GetActivityFromId(int activityId)
    {
        DataTable.DataRecord activityConfigRecord = DataCenter.mActivetyConfig.GetRecord(activityId);
        if (activityConfigRecord == null)
        {
            return null;
        }
        int activityType = (int)activityConfigRecord["TYPE"];
        DailyActivity activity = null;
        if (mActivitiesPool.ContainsKey(activityType))
        {
            return mActivitiesPool[activityType];
        }
        switch ((ACTIVITY_TYPE)activityType)
        {
            case ACTIVITY_TYPE.DRAW_PHY_POWER: activity = new DailyPhysicalPowerRewardActivity(); break;
            case ACTIVITY_TYPE.WABAO: activity = new WaBaoActivity(); break;
            case ACTIVITY_TYPE.TREASURE_MAP: activity = new TreasureMapActivity(); break;
            case ACTIVITY_TYPE.WABAO_TEAM: activity = new WaBaoTeamActivity(); break;
            case ACTIVITY_TYPE.WAIZHUAN: activity = new WaiZhuanActivity(); break;
            case ACTIVITY_TYPE.YABIAO: activity = new YaBiaoActivity(); break;
            case ACTIVITY_TYPE.MONO_BOSS_STAGE: activity = new MonoBossActivity(); break;
            case ACTIVITY_TYPE.TEAM_BOSS_STAGE: activity = new TeamBossActivity(); break;
            case ACTIVITY_TYPE.TICKET_STAGE: activity = new TicketActivity(); break;
            case ACTIVITY_TYPE.CHOPIN_MUSIC: activity = new ChopinMusicWorld(); break;
            case ACTIVITY_TYPE.GREEDY_GAMBLING: activity = new GreedyGambling(); break;
            case ACTIVITY_TYPE.GOLD_MINE: activity = new GoldMineActivity(); break;
            case ACTIVITY_TYPE.GEM_UPGRADE: activity = new GemUpgradeActivity(); break;
            case ACTIVITY_TYPE.PROVING_TOWER: activity = new ProvingStageActivity(); break;
            case ACTIVITY_TYPE.WORLD_BATTLE: activity = new WorldBattleActivity(); break;
            default: break;
        }
        if (activity != null)
        {
            activity.mActivityId = activityId;
            mActivitiesPool.Add(activityType, activity);
        }
        return activity;
    }
    #region 处理活动总入口(外部调用)！！

    /// <summary>
    /// ACTIVITY_VISITED is posted only when the handler reports success. UICallBack is passed to
    /// the handler and is also invoked here with the result.
    /// </summary>
    public static bool HandleActivityVisit(int activityId, ActivityDataEntry activtyData, Action<bool> UICallBack = null)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            bool result = activity.HandleActivityVisit(activtyData, UICallBack);
            if (result)
            {
                DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_VISITED, activityId);
            }
            if (UICallBack != null)
            {
                UICallBack.Invoke(result);
            }
            return result;
        }
        // For an unknown id or an unhandled type, a warning is logged and false is returned
        // without invoking UICallBack.
        EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        return false;
    }

    public static void OnCommonWinStartBattle(int activityId, ActivityDataEntry activtyData)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            // ACTIVITY_WILL_START is posted before the handler runs, and the handler gets a null
            // viewData.
            DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_WILL_START, activityId);
            activity.OnCommonWinStartBattle(activtyData, null);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void OnCommonWinStartBattle(int activityId, ActivityDataEntry activtyData, NiceData viewData)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            // Same as the overload above, but viewData goes to both the event and the handler.
            DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_WILL_START, activityId, viewData);
            activity.OnCommonWinStartBattle(activtyData, viewData);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void RequestStart(int activityId)
    {
    }

    public static void RequestRunOnce(int activityId)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            activity.RequestRunOnce();
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void RequestJoinActivtyStage(int activityId, int npcId, int sceneId = 0)
    {
    }

    public static void RequestComplete(int activityId)
    {
    }

    public static void HandleActivityStartResp(int activityId, Logic.tEvent notify)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            // ACTIVITY_VISITED is posted before the handler sees the start response.
            DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_VISITED, activityId);
            activity.HandleActivityStartResp(notify);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void HandleActivityRunOnce(int activityId, Logic.tEvent notify)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            // Plain dispatch to the cached handler for the id's type; unknown ids only log a
            // warning.
            activity.HandleActivityRunOnce(notify);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void HandleActivityCompleted(int activityId, Logic.tEvent notify)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            activity.HandleActivityCompleted(notify);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    #endregion

    #region 处理活动回调(活动自身机制)

    public static void HandleActivityTaskShow(int activityId, ClientTask task)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            // Task callbacks are routed the same way: resolve the handler by id, then delegate, or
            // log a warning.
            activity.HandleActivityTaskShow(task);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }

    public static void HandleActivityTaskFinished(int activityId, ClientTask task, SC_NodifyTaskFinish deleteEvent)
    {
        DailyActivity activity = GetActivityFromId(activityId);
        if (activity != null)
        {
            activity.HandleActivityTaskFinished(task, deleteEvent);
        }
        else
        {
            EditorLOG.logWarn(string.Format("Activity[{0}] Not implement!!", activityId));
        }
    }
    #endregion

    #region 以下为处理活动通用方法和接口定义
    /// <summary>
    /// 处理活动开始时的服务器消息
    /// </summary>
    protected void ActivateByStart(ActivityDataEntry dataEntry)
    {
        ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
        // Sends the activity id and type. The response handler below runs later and changes client
        // state only when RESULT is 1.
        NetRequest request = Net.StartEvent("CS_RequestDailyActivityStart") as NetRequest;
        request.set("ACTIVITY_ID", dataEntry.mActivityId);
        request.set("ACTIVITY_TYPE", (int)type);
        request.Start(delegate(Logic.tEvent respEvent)
        {
            int result = (int)respEvent["RESULT"];
            // Any RESULT other than 1 is shown to the player as an ERROR_CODE, and the task and
            // activity data are left untouched.
            if (result != 1)
            {
                UI.ShowTopMessage((ERROR_CODE)result);
                return;
            }
            // NeedDoTaskName is only filled when empty, so a task already pending is kept. It
            // takes RUN_TASK_NAME and falls back to START_TASK when that is empty.
            if (string.IsNullOrEmpty(CharacterGameData.Self.mClientTaskData.NeedDoTaskName))
            {
                CharacterGameData.Self.mClientTaskData.NeedDoTaskName = (string)respEvent.get("RUN_TASK_NAME");
                if (string.IsNullOrEmpty(CharacterGameData.Self.mClientTaskData.NeedDoTaskName))
                {
                    CharacterGameData.Self.mClientTaskData.NeedDoTaskName = (string)respEvent.get("START_TASK");
                }
            }
            // Flags the activity data to be fetched again from the server, then announces
            // ACTIVITY_DID_STARTED for this id.
            CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;
            DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_DID_STARTED, dataEntry.mActivityId);
        });
    }

    protected void ActivateByJoinScene(ActivityDataEntry dataEntry)
    {
        ACTIVITY_TYPE type = (ACTIVITY_TYPE)dataEntry.mType;
        Logic.tEvent request = Net.StartEvent("CS_RequestJoinDailyActive");
        request.set("ACTIVITY_ID", dataEntry.mActivityId);
        request.set("ACTIVITY_TYPE", (int)type);
        // Sent without a response handler, so this method itself reacts to no result.
        request.Start();
    }

    /// <summary>
    /// 处理活动服务器数据返回(主要是副本活动，支持配置)
    /// </summary>
    public virtual void OnCommonWinStartBattle(ActivityDataEntry dataEntry, NiceData viewData)
    {
        // An activity id of zero or less is ignored with no message.
        if (dataEntry.mActivityId > 0)
        {
            //先检测副本次数是否满足
            if (dataEntry.TotalCount > 0 && dataEntry.mAccessCount > dataEntry.TotalCount)
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_ACCESS_COUNT_EXCESS);
                return;
            }
            ActivateByStart(dataEntry);
        }
    }

    public virtual bool HandleActivityVisit(ActivityDataEntry dataEntry, Action<bool> UICallBack)
    {
        // For move-to-NPC entries, the player is blocked while following a troop. Otherwise an
        // auto AI node walks the character to the NPC, carrying the guide function type and task
        // name from the config record.
        if (dataEntry.IsMoveNpc())
        {
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop()
                && CharacterGameData.Self.mRoleTroopData.mbIsFollowing)
            {
                UI.ShowTopMessage(GameCommon.Translate("自动跟随中...不能进行该操作"));
                if (UICallBack != null)
                {
                    UICallBack.Invoke(false);
                }
                return false;
            }

            int iFuncId = dataEntry.mActivityConfigRecord.getData("NPC_FUNC_GUIDE_TYPE").Int();
            string taskName = dataEntry.mActivityConfigRecord.getData("NPC_TASK_GUIDE_NAME").String();
            int npcId = dataEntry.GetNPCId();
            AINode node = Character.Self.StartAINode("Node_CharacterAuto");
            node.set("NPCID_TARGET", (int)npcId);
            node.set("NPC_FUNC_GUIDE_TYPE", iFuncId);
            node.set("NPC_TASK_GUIDE_NAME", taskName);
            node.Run();
            if (UICallBack != null)
            {
                UICallBack.Invoke(true);
            }
            return true;
        }

        //打开活动窗口
        if (dataEntry.mJoinType == ACTIVETY_JOIN_TYPE.eOpenWindow)
        {
            // The window path returns true without invoking UICallBack.
            UICommon.OpenWindowByName("ActivityCommonWindow", dataEntry.mActivityId);
            return true;
        }

        // Neither a move-to-NPC entry nor an open-window join type, so the visit fails.
        if (UICallBack != null)
        {
            UICallBack.Invoke(false);
        }
        return false;
    }

    /// <summary>
    /// 主动请求活动开始
    /// </summary>
    public virtual void RequestStart()
    {

    }

    /// <summary>
    /// 开始一次活动
    /// </summary>
    public virtual void RequestRunOnce()
    {

    }

    /// <summary>
    /// 当进入场景找到npc后，点击npc请求进入活动场景
    /// </summary>
    public virtual void RequestJoinActivtyStage(int npcId, int sceneId = 0)
    {

    }

    public virtual void RequestComplete()
    {

    }

    public virtual void HandleActivityStartResp(Logic.tEvent notify)
    {

    }

    public virtual void HandleActivityRunOnce(Logic.tEvent notify)
    {

    }

    public virtual void HandleActivityCompleted(Logic.tEvent notify)
    {

    }

    #endregion

    #region 活动回调
    public virtual void HandleActivityTaskShow(ClientTask task)
    {

    }

    public virtual void HandleActivityTaskFinished(ClientTask task, SC_NodifyTaskFinish deleteEvent)
    {

    }
    #endregion

    #region  是否正在自动活动
    /// <summary>
    /// True only when mAutoActivityID is positive and its configured type is WABAO_TEAM or
    /// TREASURE_MAP; any other type gives false even when the id is set.
    /// </summary>
    public static bool IsAutoActivity()
    {
        if (mAutoActivityID <= 0)
        {
            return false;
        }

        ACTIVITY_TYPE actType = GetActivityTypeFromId(mAutoActivityID);
        return (actType == ACTIVITY_TYPE.WABAO_TEAM || actType == ACTIVITY_TYPE.TREASURE_MAP);

    }
    #endregion
}
