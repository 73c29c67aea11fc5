/*
 * Holds the client-side state of one daily activity. It keeps the server progress record, the
 * config record, access counts and the time of the next daily or weekly reset, and it answers
 * whether the activity is finished or can be entered now. SetByServerData fills the fields from a
 * server record and recomputes mNextResetTime. HaveAllComplete compares that time with server time
 * and, once it has passed, marks the activity data for a refetch. The power-draw type works by two
 * fixed hour windows, 10 to 14 and 16 to 20; a claim in each window is recorded in ACTIVE_CONTEXT1
 * and ACTIVE_CONTEXT2. OnFunctionCalled sends the run-once request and passes the returned record
 * back through SetByServerData.
 */
using System;
using DataTable;

public class ActivityDataEntry
{
	public int mActivityId;
	public int mType;
	public int mNeedLevel				= 0;					// 限制等级
	public int mTotalCount				= 0;					// 总共可参加的次数
	public int mVIPExtraCount			= 0;					//vip因为vip等级增加的次数
	public int mAccessCount				= 0;					// 已经参加的次数
	public ACTIVETY_JOIN_TYPE mJoinType	= ACTIVETY_JOIN_TYPE.eJustShow;				// 活动类型

	public bool mbOperate				= false;

	public int mLastTime				= 0;					// 上次执行时间
	public DateTime mNextResetTime;

	public DataRecord mActivityDataRecord;
	public DataRecord mActivityConfigRecord;

	public NpcObject mNowNPCObject;
    
    //每个活动的完成次数可以由完成情况区分 需要增加上下文特性
    public int mActivityContext1;
    public int mActivityContext2;
    public int mActivityContext3;
    public int mActivityContext4;
	/// <summary>
	/// Returns -1 when mTotalCount is zero or less. HaveAllComplete treats that as no limit, so
	/// such an activity is never complete. Otherwise the VIP extra is added, e.g. 3 + 2 = 5 allowed
	/// runs.
	/// </summary>
	public int TotalCount
	{
		get
		{
			if (mTotalCount > 0)
			{
				return mTotalCount + mVIPExtraCount;
			}
			else
			{
				return -1;
			}
		}
	}

    /// <summary>
    /// Copies the id, the count and the last settle time from the record, then derives the next
    /// reset time. The config record is cached and reloaded only when the activity id changes. If
    /// no config is found, the method logs and returns before the weekly adjustment and before the
    /// four context fields are read, so those fields keep their earlier values.
    /// </summary>
    public void SetByServerData(DataRecord actDBRecord)
    {
        mActivityDataRecord = actDBRecord;
        mActivityId = (int)mActivityDataRecord["ID"];
        mAccessCount = (int)mActivityDataRecord["COUNT"];
        mLastTime = (int)mActivityDataRecord["LAST_SETTLE_TIME"];

        DateTime nowTime = GameCommon.NowServerDateTime();
        int resetTime = (int)DataCenter.mGlobalConfig.GetData("DAILY_RESET_TIME", "VALUE");
        // Truncates the current server time to the hour, then moves it to the DAILY_RESET_TIME
        // hour of today. Example: at 13:27:45 with a reset hour of 5, this gives 05:00:00 today.
        // Because 13 >= 5, one day is added below, giving tomorrow at 05:00.
        mNextResetTime = nowTime.AddMinutes(-nowTime.Minute);
        mNextResetTime = mNextResetTime.AddSeconds(-nowTime.Second);
        mNextResetTime = mNextResetTime.AddHours(resetTime - nowTime.Hour);
        if (nowTime.Hour >= resetTime) // 设置下一次重置时间
        {
            mNextResetTime = mNextResetTime.AddDays(1.0d);
        }
        // Reloads the config only when nothing is cached or the cached record belongs to another
        // activity id.
        if (mActivityConfigRecord == null || (int)mActivityConfigRecord["ID"] != mActivityId)
        {
            mActivityConfigRecord = DataCenter.mActivetyConfig.GetRecord(mActivityId); // 取具体活动配置记录
            if (mActivityConfigRecord == null)
            {
                EditorLOG.logError(string.Format("config of activity[{0}] NOT found!!!", mActivityId));
                return;
            }
        }
        
        //按周循环的活动
        const int CYCLE_WEEK = 2;
        // A CIRCLE_TYPE of 2 marks a weekly activity. Its reset is pushed forward to the next day
        // whose DayOfWeek number (Sunday = 0) equals CIRCLE_DAY. When the day already matches, the
        // time is left unchanged.
        int type = (int)mActivityConfigRecord["CIRCLE_TYPE"];
        if (type == CYCLE_WEEK)
        {
            //取下次刷新的配置日
            int cycleDay = (int)mActivityConfigRecord["CIRCLE_DAY"];
            if ((int)mNextResetTime.DayOfWeek < cycleDay)
            {
                mNextResetTime = mNextResetTime.AddDays(cycleDay - (int) mNextResetTime.DayOfWeek);
            }
            else if ((int) mNextResetTime.DayOfWeek > cycleDay)
            {
                // Wraps into the following week. Example: the reset falls on a Friday (5) and
                // CIRCLE_DAY is 1, so 7 + 1 - 5 = 3 days are added, which lands on Monday.
                mNextResetTime = mNextResetTime.AddDays(7 + cycleDay - (int) mNextResetTime.DayOfWeek);
            }
        }
        // Reads from actDBRecord, the same record just stored in mActivityDataRecord.
        mActivityContext1 = (int)actDBRecord["ACTIVE_CONTEXT1"];
        mActivityContext2 = (int)actDBRecord["ACTIVE_CONTEXT2"];
        mActivityContext3 = (int)actDBRecord["ACTIVE_CONTEXT3"];
        mActivityContext4 = (int)actDBRecord["ACTIVE_CONTEXT4"];
    }

	public bool HaveEnoughLevel()
	{
		return CharacterGameData.Self.mRoleBaseData.mLevel >= mNeedLevel;
	}

	/// <summary>
	/// Checks in a fixed order. Missing records give false. A reset time that has passed gives
	/// false and requests a refetch. The power-draw type is decided by its hour window. Any other
	/// type is complete once the access count reaches TotalCount.
	/// </summary>
	public bool HaveAllComplete()
	{
		if (mActivityDataRecord == null || mActivityConfigRecord == null)
		{
			return false;
		}
		// Once the reset time has passed, the cached counts are out of date. The activity
		// therefore reports not complete and asks for fresh server data instead of trusting the
		// stale counts.
		if (mNextResetTime < GameCommon.NowServerDateTime()) // 如果需要重置
		{
			CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true; // 置为需要从服务器获取最新数据
			return false;
		}


		//体力回复
		if (mType == (int)ACTIVITY_TYPE.DRAW_PHY_POWER)
		{
			DateTime nowTime = GameCommon.NowServerDateTime();
			
			// Wave 1 covers server hours 10:00 to 13:59 and wave 2 covers 16:00 to 19:59. Outside
			// both waves the activity is reported as not complete.
			int wave = 0;
			if (nowTime.Hour >= 10 && nowTime.Hour < 14)
			{
				wave = 1;
			}
			else if (nowTime.Hour >= 16 && nowTime.Hour < 20)
			{
				wave = 2;
			}

			if (wave <= 0)
			{
				return false;	//未到赠送时间段
			}
			if (wave == 1)
			{
				if ((int)mActivityDataRecord["ACTIVE_CONTEXT1"] > 0)
				{
					return true;	//已领过上午的了
				}
				return false;		//还没领过上午的
			}
			else
			{
				if ((int)mActivityDataRecord["ACTIVE_CONTEXT2"] > 0)
				{
					return true;	//已领过下午的了
				}
				return false;		//还没领过下午的
			}
		}//体力回复

		// An unlimited activity, where TotalCount is -1, and a zero total both count as never
		// complete.
		if (TotalCount <= 0)
		{
			return false;
		}

		return mAccessCount >= TotalCount;
	}

	public bool IsJustShow()
	{
		return mJoinType == ACTIVETY_JOIN_TYPE.eJustShow;
	}

	public bool IsMoveNpc()
	{
		return mJoinType == ACTIVETY_JOIN_TYPE.eMoveNpc;
	}

	public bool IsDirectFunc()
	{
		return mJoinType == ACTIVETY_JOIN_TYPE.eDirectFunc;
	}

	public int GetNPCId()
	{
		return (int)mActivityConfigRecord["NPC_ID"];
	}
    
    /// <summary>
    /// For the power-draw type, returns the start of the next window converted to local time, or
    /// DateTime.Now while a window is open. Every other type returns DateTime.Now. Example: at
    /// server time 08:40:15, two hours are added to give 10:40:15, then minutes and seconds are
    /// cleared to give 10:00:00.
    /// </summary>
    public virtual DateTime GetNextOpenTime()
    {
        DateTime utc = DateTime.Now;
        //体力回复
        if (mType == (int)ACTIVITY_TYPE.DRAW_PHY_POWER)
        {
            DateTime nowTime = GameCommon.NowServerDateTime();
            if (nowTime.Hour < 10)
            {
                nowTime = nowTime.AddHours(10 - nowTime.Hour);
                nowTime = nowTime.AddMinutes(-nowTime.Minute);
                nowTime = nowTime.AddSeconds(-nowTime.Second);
                return GameCommon.ServerUTCTimeToLocalTime(nowTime);
            }
            if (nowTime.Hour < 14)
            {
                return DateTime.Now;
            }
            if (nowTime.Hour < 16)
            {
                nowTime = nowTime.AddHours(16 - nowTime.Hour);
                nowTime = nowTime.AddMinutes(-nowTime.Minute);
                nowTime = nowTime.AddSeconds(-nowTime.Second);
                return GameCommon.ServerUTCTimeToLocalTime(nowTime);
            }
            if (nowTime.Hour < 20)
            {
                return DateTime.Now;
            }
            // After 20:00 this jumps to 10:00 next day. Example: at 21:30, 24 - 21 + 10 = 13 hours
            // are added, giving 10:30 the next day, which is then truncated to 10:00.
            nowTime = nowTime.AddHours(24 - nowTime.Hour + 10);
            nowTime = nowTime.AddMinutes(-nowTime.Minute);
            nowTime = nowTime.AddSeconds(-nowTime.Second);
            return GameCommon.ServerUTCTimeToLocalTime(nowTime);
        }
        return utc;
    }
    
    /// <summary>
    /// Uses the same windows as HaveAllComplete, with the result inverted: a wave whose context
    /// value is already positive cannot be entered. If no data record exists yet, the player may
    /// enter during a window. Every other activity type can always be entered.
    /// </summary>
    public virtual bool CanEnterNow()
    {
        //体力回复
        if (mType == (int)ACTIVITY_TYPE.DRAW_PHY_POWER)
        {
            DateTime nowTime = GameCommon.NowServerDateTime();
            int wave = 0;
            if (nowTime.Hour >= 10 && nowTime.Hour < 14)
            {
                wave = 1;
            }
            else if (nowTime.Hour >= 16 && nowTime.Hour < 20)
            {
                wave = 2;
            }
            if (wave <= 0)
            {
                return false; //未到赠送时间段
            }
            if (mActivityDataRecord == null)
            {
                return true;
            }
            if (wave == 1)
            {
                if ((int)mActivityDataRecord["ACTIVE_CONTEXT1"] > 0)
                {
                    return false; //已领过上午的了
                }
                return true; //还没领过上午的
            }
            if ((int)mActivityDataRecord["ACTIVE_CONTEXT2"] > 0)
            {
                return false; //已领过下午的了
            }
            return true; //还没领过下午的
        }
        return true;
    }

	/// <summary>
	/// Only the power-draw type is stopped outside its windows. The callback runs after any
	/// response, on success or failure, but it does not run when the window check returns early.
	/// </summary>
	public virtual void OnFunctionCalled(Action OnFunctionCompleted = null)
	{
        if (mType == (int)ACTIVITY_TYPE.DRAW_PHY_POWER && !CanEnterNow())
        {
            UI.ShowTopMessage(GameCommon.Translate("请等到活动时间再来领取哦"));
            return;
        }
        NetRequest thisRequest = Net.StartEvent("CS_RequestDailyActivityRunOnce") as NetRequest;
        thisRequest.set("ACTIVITY_ID", mActivityId);
        thisRequest.Start((Logic.tEvent resp) =>
		{
		    ERROR_CODE rst = (ERROR_CODE)(int)resp["RESULT"];
		    if (rst == ERROR_CODE.SUCCESS)
		    {
		        DataRecord activityDataRecord = resp.getObject("ACTIVE_DATA") as DataRecord;
		        if (activityDataRecord != null)
		        {
		            // Refreshes this entry from the returned record, so counts and the reset time
		            // reflect the run that just finished.
		            SetByServerData(activityDataRecord);
		        }
		        int effectId = (int) DataCenter.mGlobalConfig.GetData("GetPower", "VALUE");
		        Sound.PlayAudioInMainCamera(effectId, "_GetPower", 0f, true);
		        if (mType == (int) ACTIVITY_TYPE.DRAW_PHY_POWER)
		        {
		            int powerAdd = (int) resp["POWER_ADD"];
		            UI.ShowTopMessage(string.Format(GameCommon.Translate("获得{0}点体力"), powerAdd));
		        }
		    }
		    else
		    {
		        UI.ShowTopMessage(rst);
		    }
		    if (OnFunctionCompleted != null)
		    {
		        OnFunctionCompleted();
		    }
		});
	}
}
