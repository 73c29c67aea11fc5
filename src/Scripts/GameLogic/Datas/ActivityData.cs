/*
 * Keeps the client's activities in a table keyed by activity ID. Init first builds the table from
 * the static activity config and then merges server rows into it through RefreshByServerTable.
 * Server data comes either from the table passed to Init or from the CS_RequestActiveData
 * requests, whose responses all pass through OnRefreshResponse to update the activity points and
 * the table. Each entry also holds a VIP extra count, read from the VIP config record one level
 * above the current VIP level and recomputed when the VIP level changes.
 */
using System;
using System.Collections.Generic;
using ClientLocalMessages;
using DataTable;

public class ActivityData
{
    public Int32 mActivityPoint;
    public Int32 mActivityPointAwardFlag;
    /// <summary>
    /// Invoked at the end of every RefreshByServerTable call, including a call given a null table.
    /// </summary>
    public Action mOnDataRefreshed;
    /// <summary>
    /// Starts true and is cleared only by the two full-list requests; the single-activity requests
    /// leave it unchanged.
    /// </summary>
    public bool mIsNeeReGetFromServer = true;
    /// <summary>
    /// Init fills this from config; server merges update entries, add them or drop them.
    /// </summary>
    public Dictionary<int, ActivityDataEntry> mCurrentActivities = new Dictionary<int, ActivityDataEntry>();
    /// <summary>
    /// Last table passed to RefreshByServerTable, stored even when it is null.
    /// </summary>
    NiceTable mServerTable;

    bool mIsRequestInprogress = false;

    public ActivityData()
    {
    }

    /// <summary>
    /// Merges server rows into mCurrentActivities: each row with a positive ID updates its existing
    /// entry, or a new one is added. A null table only replaces mServerTable and fires the
    /// callback.
    /// </summary>
    public void RefreshByServerTable(NiceTable dataTable)
    {
        mServerTable = dataTable;

        if (null != mServerTable)
        {
            Dictionary<int, DataRecord> tAcitvities = dataTable.GetAllRecord();
            foreach (DataRecord tRec in tAcitvities.Values)
            {
                Int32 tID = (Int32)tRec["ID"];

                ActivityDataEntry tEntry = null;
                // IDs of zero or below are logged and skipped, so they never reach the dictionary.
                if( tID <= 0 )
                {
                    EditorLOG.logError(string.Format("Activity ID of {0} found in server data!!", tID));
                    continue;
                }

                mCurrentActivities.TryGetValue(tID, out tEntry);
                if (null == tEntry)
                {
                    tEntry = new ActivityDataEntry();
                    mCurrentActivities.Add(tID, tEntry);
                }

                tEntry.SetByServerData(tRec);

                // An entry lacking either its config record or its server record after the merge
                // is removed, so lookups only return entries that have both.
                if( null == tEntry.mActivityConfigRecord || null == tEntry.mActivityDataRecord)
                {
                    mCurrentActivities.Remove(tID);
                }
            }
        }

        if (null != mOnDataRefreshed)
        {
            mOnDataRefreshed();
        }
    }

    /// <summary>
    /// Rebuilds the table from the activity config alone, then merges the server table over it.
    /// </summary>
    public void Init(NiceTable dataTable)
    {
        mCurrentActivities.Clear();

        // Uses the record for the VIP level after the current one, so VIP 3 reads record 4. When
        // there is no such record, no extra counts are set here.
        DataRecord tVipData = DataCenter.mVIPConfig.GetRecord(CharacterGameData.Self.mRoleBaseData.mVipLevel + 1);                // VIP下级加成

        foreach (DataRecord tConfigRecord in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            ActivityDataEntry tActivityData = new ActivityDataEntry();
            tActivityData.mActivityId = (Int32)tConfigRecord["ID"];
            tActivityData.mType = (Int32)tConfigRecord["TYPE"];
            tActivityData.mNeedLevel = (Int32)tConfigRecord["LEVEL_OPEN"];
            tActivityData.mTotalCount = (Int32)tConfigRecord["NUM_FINISH"];
            tActivityData.mJoinType = (ACTIVETY_JOIN_TYPE)(Int32)tConfigRecord["JOIN_TYPE"];
            tActivityData.mbOperate = (bool)tConfigRecord["IS_OPERATE"];

            tActivityData.mActivityConfigRecord = tConfigRecord;

            // vip加成
            if (tActivityData.mTotalCount > 0)
            {
                // Only activities with a positive finish count get a VIP extra. The activity type
                // picks which column of the VIP record applies, and other types are left
                // untouched.
                ACTIVITY_TYPE tActType = DailyActivity.GetActivityTypeFromId(tActivityData.mActivityId);
                if (tVipData != null)
                {
                    if (tActType == ACTIVITY_TYPE.WABAO)
                    {
                        tActivityData.mVIPExtraCount = (Int32)tVipData["SINGLE_TREASURE_ADDITION"];
                    }

                    if (tActType == ACTIVITY_TYPE.TICKET_STAGE)
                    {
                        tActivityData.mVIPExtraCount = (Int32)tVipData["KINGDOM_RELICS_ADDITION"];
                    }

                    if (tActType == ACTIVITY_TYPE.MONO_BOSS_STAGE || tActType == ACTIVITY_TYPE.TEAM_BOSS_STAGE)
                    {
                        tActivityData.mVIPExtraCount = (Int32)tVipData["SINGLE_BOSS_ADDITION"];
                    }
                }
            }

            // Add throws on a repeated config ID; the Clear at the top is what lets Init run more
            // than once.
            mCurrentActivities.Add(tActivityData.mActivityId, tActivityData);
        }

        // Returning here also skips the server merge and the VIP-change subscription below.
        if (null == dataTable)
        {
            LOG.logError("activity data from server is null");
            return;
        }

        RefreshByServerTable(dataTable);

        // From this point on, each VIP level change recomputes the extra counts.
        LocalEventMessage.SubscribeOnLocalEvent(LocalEventType.CHAR_VIP_LEVEL_CHANGED, OnVIPLevelChangedEvtMsg);
    }

    /// <summary>
    /// Re-reads the next-level VIP record and overwrites mVIPExtraCount on matching entries. Unlike
    /// Init it does not check mTotalCount, and a missing record leaves the old counts in place.
    /// </summary>
    public void OnVIPLevelChangedEvtMsg(LocalEventMsgEntry evtMsg)
    {
        // VIP add
        DataRecord tVipData = DataCenter.mVIPConfig.GetRecord(CharacterGameData.Self.mRoleBaseData.mVipLevel + 1);
        foreach (ActivityDataEntry tEntry in mCurrentActivities.Values)
        {
            ACTIVITY_TYPE tActType = DailyActivity.GetActivityTypeFromId(tEntry.mActivityId);
            if (tVipData != null)
            {
                if (tActType == ACTIVITY_TYPE.WABAO)
                {
                    tEntry.mVIPExtraCount = (Int32)tVipData["SINGLE_TREASURE_ADDITION"];
                }

                if (tActType == ACTIVITY_TYPE.TICKET_STAGE)
                {
                    tEntry.mVIPExtraCount = (Int32)tVipData["KINGDOM_RELICS_ADDITION"];
                }

                if (tActType == ACTIVITY_TYPE.MONO_BOSS_STAGE || tActType == ACTIVITY_TYPE.TEAM_BOSS_STAGE)
                {
                    tEntry.mVIPExtraCount = (Int32)tVipData["SINGLE_BOSS_ADDITION"];
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the ID is absent, including IDs dropped during a server merge.
    /// </summary>
    public ActivityDataEntry GetActivityEntry(int activityId)
    {
        ActivityDataEntry tEntry = null;
        mCurrentActivities.TryGetValue(activityId, out tEntry);

        return tEntry;
    }

    /// <summary>
    /// Sets result to the first entry that has a config record and a matching type, or to null.
    /// When several entries match, the dictionary's enumeration order decides which is first.
    /// </summary>
    public int GetActivityEntryByType(int actType, ref ActivityDataEntry result)
    {
        result = null;
        foreach( ActivityDataEntry tEntry in mCurrentActivities.Values )
        {
            if( null != tEntry.mActivityConfigRecord && tEntry.mType == actType )
            {
                result = tEntry;
                break;
            }
        }

        return 1;
    }

    /// <summary>
    /// Appends every entry with a config record and a matching type to result without clearing it,
    /// and returns how many were added. result must not be null.
    /// </summary>
    public int GetActivityEntryByType(int actType, ref List<ActivityDataEntry> result)
    {
        int tCount = 0;

        foreach (ActivityDataEntry tEntry in mCurrentActivities.Values)
        {
            if (null != tEntry.mActivityConfigRecord && tEntry.mType == actType)
            {
                tCount++;
                result.Add(tEntry);
            }
        }

        return tCount;
    }

    /// <summary>
    /// Reads the activity points and the award flag, then merges ACTIVE_DATA when it is present.
    /// Without that table the activities stay as they are and mOnDataRefreshed is not fired.
    /// </summary>
    void OnRefreshResponse(Logic.tEvent resp)
    {
        mActivityPoint = (Int32)resp.get("ACTIVITY_POINT");
        mActivityPointAwardFlag = (Int32)resp.get("ACTIVITY_AWARD_FLAG");
        NiceTable tActivities = resp.getTable("ACTIVE_DATA");
        if (null != tActivities)
        {
            RefreshByServerTable(tActivities);
        }
    }

    /// <summary>
    /// Requests all activities. The flag is cleared and the response applied before onRefreshOK
    /// runs.
    /// </summary>
    public void RefreshByRequestServerData(Action onRefreshOK = null)
    {
        NetRequest tRequest = Net.Start("CS_RequestActiveData") as NetRequest;
        tRequest.Start((Logic.tEvent resp) => {
            mIsNeeReGetFromServer = false;
            OnRefreshResponse(resp);

            if (null != onRefreshOK)
            {
                onRefreshOK();
            }
        });
    }

    // 刷新单个活动信息
    public void RefresActivityByRequestServerData(int activityId, Action onRefreshOK)
    {
        // Sends the same request with ACTIVITY_ID set, so the response goes through the same
        // OnRefreshResponse path.
        NetRequest tRequest = Net.Start("CS_RequestActiveData") as NetRequest;
        tRequest.set("ACTIVITY_ID", activityId);
        tRequest.Start((Logic.tEvent resp) => {
            OnRefreshResponse(resp);

            if (null != onRefreshOK)
            {
                onRefreshOK();
            }
        });
    }

    /// <summary>
    /// Like RefreshByRequestServerData, but instead of a callback it runs the named Lua function
    /// with no argument. This happens only when both names are non-empty and the window is found as
    /// a LuaWindow.
    /// </summary>
    public void RefreshByRequestServerData_Lua(string windowName, string luaFunction)
    {
        NetRequest tRequest = Net.Start("CS_RequestActiveData") as NetRequest;
        tRequest.Start((Logic.tEvent resp) =>
        {
            mIsNeeReGetFromServer = false;
            OnRefreshResponse(resp);

            if (!string.IsNullOrEmpty(windowName) && !string.IsNullOrEmpty(luaFunction))
            {
                LuaWindow kingActivityWindow = UI.GetWindow(windowName) as LuaWindow;
                if (null != kingActivityWindow)
                {
                    kingActivityWindow.RunLuaFun(luaFunction, null);
                }
            }
        });        
    }

    // 刷新单个活动信息
    public void RefresActivityByRequestServerData_Lua(int activityId, string windowName, string luaFunction)
    {
        // Single-activity variant of the Lua refresh, which passes activityId to the Lua function.
        NetRequest tRequest = Net.Start("CS_RequestActiveData") as NetRequest;
        tRequest.set("ACTIVITY_ID", activityId);
        tRequest.Start((Logic.tEvent resp) => {
            OnRefreshResponse(resp);

            if (!string.IsNullOrEmpty(windowName) && !string.IsNullOrEmpty(luaFunction))
            {
                LuaWindow kingActivityWindow = UI.GetWindow(windowName) as LuaWindow;
                if (null != kingActivityWindow)
                {
                    kingActivityWindow.RunLuaFun(luaFunction, activityId);
                }
            }
        });
    }
   
}
