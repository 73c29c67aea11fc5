/*
 * Keeps the client's state for recharge and welfare activities. Rows of the cash config become
 * WelfareActivity entries, grouped into WelfareActivities and stored by topic ID and then activity
 * ID. UpdateLocalDataByServer is the entry point: it rebuilds every group from config, limited to
 * the activities named in the server's CASH_DATA table, then writes server progress onto them and
 * asks the main window to refresh its red point. CanGet and HadGet on an entry read shared values
 * from the group through the mActivities back reference. First-recharge entries, VIP gifts and
 * double-recharge slots are kept apart in FirstCash, VipGift and RechargeDouble.
 */
using UnityEngine;
using DataTable;
using System;
using System.Collections.Generic;

/// <summary>
/// One configured reward row of an activity. The meaning of mParam1..mParam4, mSign and mCount
/// depends on mWelfareType, as the CanGet and HadGet switches show.
/// </summary>
public class WelfareActivity
{
    public int mIndex;
    public CASH_TYPE mWelfareType;
    public int mWelfareID;
    public int mTopicID;
    public int mParam1;
    public int mParam2;
    public int mParam3;
    public int mParam4;
    public ResourceData mCostData;
    public WelfareTime mSingleTime;
    /// <summary>
    /// Server flag. For the card types a value above 0 means claimed, for LEVEL_UP and FIRST it is
    /// a precondition of CanGet, and for TOTAL and COST it holds the accumulated amount read by
    /// TotalCount.
    /// </summary>
    public int mSign;
    /// <summary>
    /// Server count read from the DATA key equal to this entry's mParam1.
    /// </summary>
    public int mCount;
    /// <summary>
    /// Owning group, set only by WelfareActivities.AddWelfareActivity. It stays null for entries
    /// held by FirstCash.
    /// </summary>
    public WelfareActivities mActivities;
    public List<ResourceReward> mResRewardList;
    /// <summary>
    /// Runs in parallel with mResRewardList: index i of both lists describes the same reward slot.
    /// </summary>
    public List<bool> mResRewardShowEffectList;

    public string mName = string.Empty;

    public WelfareActivity(DataRecord record)
    {
        // Both lists are created before the null check, so they are never null, even when no
        // record is given.
        mResRewardList = new List<ResourceReward>();
        mResRewardShowEffectList = new List<bool>();
        if (record != null)
        {
            int type = (int)record["TYPE"];
            mWelfareType = (CASH_TYPE)type;
            mIndex = (int)record["ID"];
            mWelfareID = (int)record["ACT_ID"];
            mTopicID = (int)record["ACT_TOPIC_ID"];
            mParam1 = (int)record["PARAM1"];
            mParam2 = (int)record["PARAM2"];
            mParam3 = (int)record["PARAM3"];
            mParam4 = (int)record["PARAM4"];
            mName = (string)record["NAME"];
            // Cost resource read by CanGet for CASH_TIME_LIMIT_EXCHANGE, where mParam3 is the
            // amount needed.
            mCostData = new ResourceData()
            {
                mIndex = (int)record["COST_RESOURCE_ID"],
                meType = (RESOURCE_TYPE)(int)record["COST_RESOURCE_TYPE"]
            };
            // reward
            for (int i = 1; i < 5; i++)
            {
                // Slots 1 to 4 are read by column suffix, for example RESOURCE_ID_2 and EFFECT_2.
                int resID = (int)record[string.Format("RESOURCE_ID_{0}", i)];
                int resType = (int)record[string.Format("RESOURCE_TYPE_{0}", i)];
                int resCount = (int)record[string.Format("RESOURCE_COUNT_{0}", i)];
                bool isShowEffect = (bool)record[string.Format("EFFECT_{0}", i)];

                // A slot with a count or type of 0 or less is skipped, so the lists can hold fewer
                // than four entries, and both lists skip it together.
                if (resCount <= 0 || resType <= 0)
                {
                    continue;
                }

                ResourceReward res = new ResourceReward(resID, resType, resCount);
                mResRewardList.Add(res);
                mResRewardShowEffectList.Add(isShowEffect);
            }

        }
    }

    /// <summary>
    /// Whether this reward has already been claimed, decided per activity type from the server's
    /// mSign and mCount.
    /// </summary>
    public bool HadGet
    {
        get
        {
            switch (mWelfareType)
            {
                case CASH_TYPE.CASH_WEEKLY_CARD:
                case CASH_TYPE.CASH_MONTHLY_CARD:
                case CASH_TYPE.CASH_INFINITE_CARD:
                    return mSign > 0;
                case CASH_TYPE.CASH_ONCE:
                    // For CASH_ONCE a count of exactly 1 means claimed, while CanGet requires a
                    // count above 1.
                    return mCount == 1;
                case CASH_TYPE.CASH_FIRST:
                case CASH_TYPE.CASH_TOTAL:
                case CASH_TYPE.CASH_LEVEL_UP:
                case CASH_TYPE.CASH_LOGIN:
                case CASH_TYPE.CASH_COST:
                case CASH_TYPE.CASH_SEVEN_DAY:
                    return mCount > 0;
                case CASH_TYPE.CASH_CHECK_IN:
                    // Without an owning group a check-in day counts as claimed.
                    if (mActivities == null)
                    {
                        return true;
                    }
                    // Day mParam1 counts as claimed once the last check-in day has reached it.
                    // With a last check-in of 3, days 1 to 3 count as claimed.
                    return mParam1 <= mActivities.mSignLastCheckIn;
                case CASH_TYPE.CASH_LEVEL_WELFARE:
                    return mCount > 0;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Whether the conditions for claiming or buying this reward are met. It says nothing about an
    /// earlier claim, so callers also test HadGet.
    /// </summary>
    public bool CanGet
    {
        get
        {
            switch (mWelfareType)
            {
                case CASH_TYPE.CASH_WEEKLY_CARD:
                case CASH_TYPE.CASH_MONTHLY_CARD:
                    // Without a time window the end time 0 is converted instead, so the card
                    // counts as active only if that converted moment is still ahead of server
                    // time.
                    uint endTime = 0;
                    if (mSingleTime != null)
                    {
                        endTime = mSingleTime.mEndTime;
                    }
                    return (GameCommon.TotalSeconds2DateTime(endTime) - GameCommon.NowServerDateTime()).TotalSeconds > 0;
                case CASH_TYPE.CASH_INFINITE_CARD:
                    return mSingleTime != null && mSingleTime.mEndTime != 0;
                case CASH_TYPE.CASH_ONCE:
                    return mCount > 1;
                case CASH_TYPE.CASH_TOTAL:
                case CASH_TYPE.CASH_COST:
                    // TotalCount is mSign for these types, so the accumulated amount must reach
                    // the threshold mParam1.
                    return TotalCount >= mParam1;
                case CASH_TYPE.CASH_LOGIN:
                    if (mActivities == null)
                    {
                        return false;
                    }
                    return mActivities.mLoginDay >= mParam1;
                case CASH_TYPE.CASH_LIMIT_GIFT:
                    // mParam4 is the purchase limit compared with the number already bought in
                    // mCount.
                    return mParam4 >= mCount;
                case CASH_TYPE.CASH_LEVEL_UP:
                    return mSign > 0 && CharacterGameData.Self.mRoleBaseData.mLevel >= mParam1;
                case CASH_TYPE.CASH_FIRST:
                    return mSign > 0;
                case CASH_TYPE.CASH_SEVEN_DAY:
                    if (mActivities == null)
                    {
                        return false;
                    }
                    // mParam1 encodes the day in its tens, so mParam1 = 35 gives day 3. The
                    // server's cumulative recharge for that day must reach mParam2. A day outside
                    // 1..7 yields 0 from GetServerCumulativeNum.
                    int day = mParam1 / 10;
                    int cumulativeRechargeNum = mActivities.GetServerCumulativeNum(day);
                    return cumulativeRechargeNum >= mParam2;
                case CASH_TYPE.CASH_TIME_LIMIT_MISSIONS:
                    if (mActivities == null)
                    {
                        return false;
                    }
                    // Needs enough task points (mParam3) and purchases left under the mParam4
                    // limit.
                    return mActivities.mLimitTaskPoint >= mParam3 && SurplusBuyCount > 0;
                case CASH_TYPE.CASH_TIME_LIMIT_EXCHANGE:
                    if (mCostData == null)
                    {
                        return false;
                    }
                    // Checks that the player holds mParam3 of the cost resource and still has
                    // purchases left.
                    return UICommon.EnoughResource(mCostData.meType, mCostData.mIndex, mParam3, false) && SurplusBuyCount > 0;
                case CASH_TYPE.CASH_CHECK_IN:
                    if (mActivities == null)
                    {
                        return false;
                    }
                    // Only the next day can be claimed, and only if today is not yet checked. With
                    // a last check-in of 3 and no check today, only the entry with mParam1 = 4 is
                    // claimable.
                    return (!mActivities.mbSignIsCheck && ((mActivities.mSignLastCheckIn + 1) == mParam1));
                case CASH_TYPE.CASH_EX_DUNGEONS:
                    return mParam4 > mSign;
                case CASH_TYPE.CASH_LEVEL_WELFARE:
                    return Character.Self.GetLevel() >= mParam4;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Whole days left in this entry's window, rounded up and never below 0. An end 1.2 days away
    /// gives 2, and a past end gives 0. A window that never ends reports 9999.
    /// </summary>
    public int SurplusDay
    {
        get
        {
            if (mSingleTime != null && mSingleTime.IsForever())
            {
                return 9999;
            }
            uint endTime = 0;
            if (mSingleTime != null)
            {
                endTime = mSingleTime.mEndTime;
            }
            TimeSpan endTimeSpan = GameCommon.TotalSeconds2DateTime(endTime) - GameCommon.NowServerDateTime();
            return Mathf.Max(0, Mathf.CeilToInt((float)endTimeSpan.TotalDays));
        }
    }

    /// <summary>
    /// Purchases left. An mParam4 of 0 means unlimited and gives 9999. Otherwise the result is
    /// limit minus bought, floored at 0: a limit of 5 with 3 bought gives 2.
    /// </summary>
    public int SurplusBuyCount
    {
        get
        {
            if (mParam4 == 0)
            {
                return 9999;
            }
            return Mathf.Max(0, mParam4 - mCount);
        }
    }

    /// <summary>
    /// The accumulated amount used by TOTAL and COST entries. Other types report 0.
    /// </summary>
    public int TotalCount
    {
        get
        {
            if (mWelfareType == CASH_TYPE.CASH_TOTAL || mWelfareType == CASH_TYPE.CASH_COST)
            {
                return mSign;
            }
            return 0;
        }
    }

    /// <summary>
    /// An entry without its own window is treated as open.
    /// </summary>
    public bool WithinLimitTime()
    {
        if (mSingleTime == null)
        {
            return true;
        }
        return mSingleTime.WithinLimit();
    }

    /// <summary>
    /// 服务器七日福利天数
    /// </summary>
    /// <returns></returns>
    public int GetServerSevenDayIndex()
    {
        // A 1-based day index from the window start, with 86400 seconds per day. Up to 86399
        // seconds after the start gives day 1, and 86400 seconds gives day 2.
        if (mSingleTime == null)
        {
            return 0;
        }
        long intervalTime = CommonParam.NowServerTime() - mSingleTime.mStartTime;
        int day = (int)(intervalTime/86400) + 1;
        return day;
    }
}

/// <summary>
/// 福利类型的活动表,里面有不同Param的活动详情列表
/// </summary>
public class WelfareActivities
{
    /// <summary>
    /// All entries of one activity. After InitLocalWelfare, some types are sorted by mParam1.
    /// </summary>
    public List<WelfareActivity> mWelfareActivityList;
    public CASH_TYPE mWelfareType;
    public string mName = string.Empty;
    public WelfareTime mWelfareTime;
    /// <summary>
    /// mParam1 of each added entry, in insertion order. UpdateLocalDataByServer uses these values
    /// both as DATA keys and to find the matching entry.
    /// </summary>
    public List<int> mParam1List;
    public int mLimitTaskPoint;
    /// <summary>
    /// Task ID from the mission table mapped to its completion progress from the server.
    /// </summary>
    public Dictionary<int, int> mLimitTaskGainWayDic;
    public int mLoginDay;
    /// <summary>
    /// Last check-in day and whether today is already checked. Both are read by the CHECK_IN cases
    /// of CanGet and HadGet.
    /// </summary>
    public int mSignLastCheckIn;
    public bool mbSignIsCheck;
    /// <summary>
    /// Cumulative recharge per day, where index day-1 holds day 1..7. It is refilled with seven
    /// values by UpdateLocalDataByServer.
    /// </summary>
    public List<int> mSevenDayCumulativeList = new List<int>();

	public WelfareActivities()
	{
        mWelfareActivityList = new List<WelfareActivity>();
        mParam1List = new List<int>();
	}

    /// <summary>
    /// Reads the first entry only. UpdateLocalDataByServer gives every entry of a group the same
    /// SIGN, so any entry would give the same value.
    /// </summary>
    public int TotalCount
    {
        get
        {
            if (mWelfareActivityList == null || mWelfareActivityList.Count <= 0)
            {
                return 0;
            }

            return mWelfareActivityList[0].TotalCount;
        }
    }

    public bool WithinLimitTime()
    {
        if (mWelfareTime == null)
        {
            return true;
        }

        return mWelfareTime.WithinLimit();
    }

    /// <summary>
    /// Setting the back reference here is what lets CanGet and HadGet reach the group's shared
    /// values. A null argument is ignored.
    /// </summary>
    public void AddWelfareActivity(WelfareActivity wa)
    {
        if (wa == null)
        {
            return;
        }

        wa.mActivities = this;
        mWelfareActivityList.Add(wa);
    }

    /// <summary>
    /// 是否有福利可以领取
    /// </summary>
    /// <returns></returns>
    public int HaveWelfareCanGet()
    {
        // Counts entries that are claimable and not yet claimed. Limit-gift groups always count 0
        // here, because they are purchases and are counted by HaveWelfareCanBuy.
        int num = 0;

        if (mWelfareActivityList != null && mWelfareActivityList.Count > 0 && mWelfareType != CASH_TYPE.CASH_LIMIT_GIFT)
        {
            foreach (WelfareActivity wa in mWelfareActivityList)
            {
                if (wa == null || !wa.CanGet || wa.HadGet)
                {
                    continue;
                }
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// 是否有福利可以购买
    /// </summary>
    /// <returns></returns>
    public bool HaveWelfareCanBuy()
    {
        // True as soon as any entry of a limit-gift group has purchases left. An unlimited entry
        // (9999) always qualifies.
        if (mWelfareActivityList != null && mWelfareActivityList.Count > 0 && mWelfareType == CASH_TYPE.CASH_LIMIT_GIFT)
        {
            foreach (WelfareActivity wa in mWelfareActivityList)
            {
                if (wa == null || wa.SurplusBuyCount <= 0)
                {
                    continue;
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 从本地初始化活动的任务达成进度表
    /// </summary>
    public void InitLimitTaskGainWayListFromLocalConfig()
    {
        // Rebuilds the keys from mission rows that are open and have a positive REPEAT_COUNT, with
        // progress reset to 0.
        if (mLimitTaskGainWayDic == null)
        {
            mLimitTaskGainWayDic = new Dictionary<int, int>();
        }

        mLimitTaskGainWayDic.Clear();

        foreach (KeyValuePair<int, DataRecord> kp in DataCenter.mTimeLimitCashMissions.GetAllRecord())
        {
            if (kp.Value == null || (int)kp.Value["REPEAT_COUNT"] <= 0 || !(bool)kp.Value["IS_OPEN"])
            {
                continue;
            }
            int type = kp.Key;

            if (!mLimitTaskGainWayDic.ContainsKey(type))
            {
                mLimitTaskGainWayDic.Add(type, 0);
            }
        }
    }

    /// <summary>
    /// 服务器下发限时活动任务列表的完成次数
    /// </summary>
    /// <param name="data"></param>
    public void SetLimitTaskGainWayListFromServer(NiceData data)
    {
        if (data == null)
        {
            return;
        }

        if (mLimitTaskGainWayDic == null)
        {
            InitLimitTaskGainWayListFromLocalConfig();
        }

        // The keys are copied first so the values are assigned after the dictionary's enumeration
        // has ended rather than during it.
        List<int> keysList = new List<int>();
        foreach (KeyValuePair<int, int> v in mLimitTaskGainWayDic)
        {
            if (!keysList.Contains(v.Key))
            {
                keysList.Add(v.Key);
            }
        }

        foreach (int key in keysList)
        {
            if (mLimitTaskGainWayDic.ContainsKey(key))
            {
                // The server sends one value per task under the key PROGRESS_ followed by the task
                // ID.
                mLimitTaskGainWayDic[key] = (int)data[string.Format("PROGRESS_{0}", key)];
            }
        }
    }

    /// <summary>
    /// 服务器七日福利天数
    /// </summary>
    /// <returns></returns>
    public int GetServerSevenDayIndex()
    {
        // Same 1-based day calculation as on WelfareActivity, but measured from the group's
        // server-sent start.
        if (mWelfareTime == null)
        {
            return 0;
        }
        long intervalTime = CommonParam.NowServerTime() - mWelfareTime.mStartTime;
        int day = (int)(intervalTime / 86400) + 1;
        return day;
    }

    /// <summary>
    /// 服务器下发的七日累充数
    /// </summary>
    /// <param name="day"></param>
    /// <returns></returns>
    public int GetServerCumulativeNum(int day)
    {
        if (mSevenDayCumulativeList == null)
        {
            LOG.logError("mSevenDayCumulativeList is null");
            return 0;
        }
        // Only days 1 to the list length are valid. Any other day is logged and gives 0, so day 3
        // reads index 2.
        if (day <= 0 || day > mSevenDayCumulativeList.Count)
        {
            LOG.logError("七日充值日期错误 >>> " + day.ToString());
            return 0;
        }
        return mSevenDayCumulativeList[day - 1];
    }
}

// 充值活动数据
public class WelfareData
{
	public VipGift mVipGift;
	public RechargeDouble mRechargeDouble;
    public FirstCash mFirstCash;
    /// <summary>
    /// Outer key is topic ID and inner key is activity ID. Topic 0 is also reachable through
    /// mWelfareActivityMap.
    /// </summary>
    private Dictionary<int, Dictionary<int, WelfareActivities>> mWelfareActivitiesDic = new Dictionary<int, Dictionary<int, WelfareActivities>>();

    /// <summary>
    /// 兼容旧的
    /// </summary>
    public Dictionary<int, WelfareActivities> mWelfareActivityMap
    {
        // When topic 0 is absent the getter returns a new empty dictionary that is not stored, so
        // changes made to it are lost.
        get
        {
            if (mWelfareActivitiesDic.ContainsKey(0))
            {
                return mWelfareActivitiesDic[0];
            }

            return new Dictionary<int, WelfareActivities>();
        }
        set
        {
            if (mWelfareActivitiesDic.ContainsKey(0))
            {
                mWelfareActivitiesDic[0] = value;
            }
            else
            {
                mWelfareActivitiesDic.Add(0, value);
            }
        }
    }

	public WelfareData()
	{
        // Stores an empty topic-0 map, but InitLocalWelfare clears the whole dictionary later.
        mWelfareActivityMap = new Dictionary<int, WelfareActivities>();
		mVipGift = new VipGift();
		mRechargeDouble = new RechargeDouble();
        mFirstCash = new FirstCash();
	}

	/// <summary>
	/// Welfare groups are rebuilt first, then the VIP and recharge index lists that
	/// UpdateLocalDataByServer iterates afterwards.
	/// </summary>
	private void InitDataFromConfig(NiceTable serverTable)
	{
        InitLocalWelfare(serverTable);
		InitLocalVipData ();
		InitLocalRechargeData ();
	}

	// 初始化活动记录
	private void InitLocalWelfare(NiceTable serverTable)
	{
		// Every group, together with its progress, is discarded here, so progress must be applied
		// again after each rebuild.
		mWelfareActivitiesDic.Clear();
        mFirstCash.ClearData();
		if (serverTable == null)
		{
			return;
		}
		
		// 初始化福利活动
		foreach (DataRecord record in serverTable.GetAllRecord().Values)
		{
			if (record == null)
			{
				continue;
			}
			int welfareID = record.getInt("ID");
			// A server row whose ID has no config row with a TYPE from 1 to 26 is skipped.
			CASH_TYPE type = GetCashTypeByWelfareIDFromConfig(welfareID);
			if (type == CASH_TYPE.CASH_BEGIN)
			{
				continue;
			}
			
			// The whole cash config is scanned for each server row, and every config row with the
			// same ACT_ID becomes an entry.
			foreach (DataRecord configRecord in DataCenter.mCashConfig.GetAllRecord().Values)
			{
				if (configRecord == null || (int)configRecord["ACT_ID"] != welfareID)
				{
					continue;
				}

				int topicID = (int)configRecord["ACT_TOPIC_ID"];

                WelfareTime singleTime = null;
                string timeStart = (string)configRecord["OPEN_TIME"];
                string timeEnd = (string)configRecord["END_TIME"];
                // A row gets its own window only when both strings are set. A row outside that
                // window is dropped entirely. A row without a window keeps null here and later
                // takes the group's server window.
                if (!string.IsNullOrEmpty(timeStart) && !string.IsNullOrEmpty(timeEnd))
                {
                    singleTime = new WelfareTime(timeStart, timeEnd);
                    if (!singleTime.WithinLimit())
                    {
                        continue;
                    }
                }

                if (type == CASH_TYPE.CASH_FIRST)
                {
                    mFirstCash.mName = (string)configRecord["NAME"];
                    mFirstCash.mIndexList.Add((int)configRecord["PARAM1"]);
                    mFirstCash.mWelfareType = type;
                    // First-recharge rows are deduplicated by row ID and stored in FirstCash
                    // instead of the topic dictionary. Their entries get no owning group.
                    WelfareActivity welfareActivity = mFirstCash.mWelfareActivities.Find(x => x.mIndex == (int)configRecord["ID"]);
                    if (welfareActivity == null)
                    {
                        welfareActivity = new WelfareActivity(configRecord);
                        welfareActivity.mSingleTime = singleTime;
                        mFirstCash.AddWelfareActivity(welfareActivity);
                    }
                    continue;
                }

				// Groups are created on demand, adding a topic dictionary the first time a topic
				// is seen.
				WelfareActivities ws = GetActivitiesByWelfareID(welfareID, topicID);
				if (ws == null)
				{
					ws = new WelfareActivities();
					if (mWelfareActivitiesDic.ContainsKey(topicID))
					{
						mWelfareActivitiesDic[topicID].Add(welfareID, ws);
					}
					else
					{
						Dictionary<int, WelfareActivities> welfareOfTopicDic = new Dictionary<int, WelfareActivities>();
						welfareOfTopicDic.Add(welfareID, ws);
						mWelfareActivitiesDic.Add(topicID, welfareOfTopicDic);
					}
				}

				ws.mName = (string)configRecord["NAME"];
                ws.mParam1List.Add((int)configRecord["PARAM1"]);
                ws.mWelfareType = type;
				WelfareActivity wa = new WelfareActivity(configRecord);
                wa.mSingleTime = singleTime;
				ws.AddWelfareActivity(wa);

                if (type == CASH_TYPE.CASH_TIME_LIMIT_MISSIONS)
                {
                    // Runs for each added mission entry and each time resets task progress to 0.
                    // The server values are written later, in UpdateLocalDataByServer.
                    ws.InitLimitTaskGainWayListFromLocalConfig();
                }
			}
		}

        // 对vip等福利排序
        List<CASH_TYPE> needSortTypeList = new List<CASH_TYPE>()
        {
            CASH_TYPE.CASH_TOTAL,
            CASH_TYPE.CASH_LOGIN,
            CASH_TYPE.CASH_LIMIT_GIFT,
            CASH_TYPE.CASH_SEVEN_DAY,
            CASH_TYPE.CASH_CHECK_IN,
        };
        // Groups of these types are ordered by ascending mParam1, so entries follow their
        // thresholds or day numbers.
        foreach (KeyValuePair<int, Dictionary<int, WelfareActivities>> kp in mWelfareActivitiesDic)
        {
            foreach (KeyValuePair<int, WelfareActivities> kpValue in kp.Value)
            {
                CASH_TYPE type = kpValue.Value.mWelfareType;
                if (needSortTypeList.Contains(type))
                {
                    kpValue.Value.mWelfareActivityList.Sort((WelfareActivity a, WelfareActivity b) =>
                    {
                        return a.mParam1.CompareTo(b.mParam1);
                    });
                }
            }
        }
	}

	// 初始化vip礼包
	private void InitLocalVipData()
	{
        // Every VIP index starts as not bought. INDEX values must be unique because Dictionary.Add
        // throws on a repeat.
        mVipGift.mIndexList.Clear();
		mVipGift.mVipGiftMap.Clear();
		foreach (DataRecord record in DataCenter.mVIPConfig.GetAllRecord().Values)
		{
			int index = (int)record["INDEX"];
            mVipGift.mIndexList.Add(index);
            mVipGift.mVipGiftMap.Add(index, false);
		}
	}

	// 充值双倍
	private void InitLocalRechargeData()
	{
        mRechargeDouble.mIndexList.Clear();
		mRechargeDouble.mRechargeDoubleMap.Clear();
		// Only recharge rows with a nonzero FIRST_GIVE_NUM get a slot, and each starts as double
		// still available.
		foreach (DataRecord record in DataCenter.mRechargeConfig.GetAllRecord().Values)
		{
			int firstGive = (int)record["FIRST_GIVE_NUM"];
			if (firstGive == 0)
			{
				continue;
			}
			int index = (int)record["INDEX"];
            mRechargeDouble.mIndexList.Add(index);
			mRechargeDouble.mRechargeDoubleMap.Add(index, true);
		}
	}

	/// <summary>
	/// 用服务器的数据更新
	/// </summary>
	/// <param name="evt">消息event</param>
	public void UpdateLocalDataByServer(Logic.tEvent evt)
	{
        CharacterGameData.Self.mRoleBaseData.mBuyDiamond = (int)evt.get("BUY_DIAMOND");

        NiceTable cashTable = evt.getTable("CASH_DATA");
        // The config rebuild runs even when CASH_DATA is null. In that case it leaves no welfare
        // groups and no first-recharge entries.
        InitDataFromConfig(cashTable);
        if (cashTable != null)
        {
            foreach (DataRecord expend in cashTable.GetAllRecord().Values)
            {
                if (expend == null)
                {
                    continue;
                }
                int ionId = (int)expend["ID"];
                int topicID = -1;
                CASH_TYPE type = CASH_TYPE.CASH_BEGIN;
                // Type and topic come from the first config row with this ACT_ID. Unlike
                // GetCashTypeByWelfareIDFromConfig, no range check is applied to TYPE here.
                foreach (DataRecord configRecord in DataCenter.mCashConfig.GetAllRecord().Values)
                {
                    if ((int)configRecord["ACT_ID"] == ionId)
                    {
                        int ttype = (int)configRecord["TYPE"];
                        type = (CASH_TYPE)ttype;
                        topicID = (int)configRecord["ACT_TOPIC_ID"];
                        break;
                    }
                }

                if (type == CASH_TYPE.CASH_BEGIN)
                {
                    continue;
                }

                // The times arrive as int and are reinterpreted as uint seconds for WelfareTime.
                int startTime = (int)expend["START_TIME"];
                int endTime = (int)expend["END_TIME"];
                uint stime = (uint)startTime;
                uint etime = (uint)endTime;

                NiceData data = expend.getNice("DATA");
                if (data == null)
                {
                    continue;
                }
                if (type == CASH_TYPE.CASH_VIP)
                {
                    foreach (int index in mVipGift.mIndexList)
                    {
                        int count = 0;
                        // A positive count under the VIP index key marks that gift as bought.
                        data.get(index.ToString(), out count);
                        bool have = count > 0;
                        mVipGift.mVipGiftMap[index] = have;
                    }
                }
                else if (type == CASH_TYPE.CASH_DOUBLE)
                {
                    foreach (int index in mRechargeDouble.mIndexList)
                    {
                        int count = 0;
                        data.get(index.ToString(), out count);
                        // Here the sense is inverted: a count of 0 or less means the double bonus
                        // is still available.
                        bool have = count <= 0;
                        mRechargeDouble.mRechargeDoubleMap[index] = have;
                    }
                }
                else if (type == CASH_TYPE.CASH_FIRST)
                {
                    foreach (int index in mFirstCash.mIndexList)
                    {
                        int count = 0;
                        data.get(index.ToString(), out count);
                        int sign = 0;
                        // Each first-recharge index uses two keys: the index itself for the count
                        // and the index plus 100 for the sign. Index 2 reads keys 2 and 102.
                        data.get((index + 100).ToString(), out sign);
                        // Matches by mParam1, so each value in mIndexList must equal the PARAM1 of
                        // a stored entry.
                        WelfareActivity wa = mFirstCash.mWelfareActivities.Find(x => x.mParam1 == index);
                        wa.mSign = sign;
                        wa.mCount = count;
                    }
                }
                else
                {
                    // 第七日数据在连续活动里
                    WelfareActivities welfareActivities = GetActivitiesByWelfareID(ionId, topicID);
                    if (welfareActivities == null)
                    {
                        continue;
                    }

                    // The group window comes from the server, replacing any window set earlier.
                    welfareActivities.mWelfareTime = new WelfareTime(stime, etime);

                    // 领取标志位
                    int sign = (int)expend["SIGN"];
                    // Each entry gets the same group SIGN and its own count under the key equal to
                    // its mParam1.
                    foreach (int param1 in welfareActivities.mParam1List)
                    {
                        WelfareActivity wa = welfareActivities.mWelfareActivityList.Find(x => x.mParam1 == param1);
                        int count = 0;
                        data.get(param1.ToString(), out count);
                        wa.mSign = sign;
                        wa.mCount = count;

                        // Entries without a config window share the group's window object.
                        if (wa.mSingleTime == null)
                        {
                            wa.mSingleTime = welfareActivities.mWelfareTime;
                        }
                    }

                    // 累计充值等
                    if (type == CASH_TYPE.CASH_TIME_LIMIT_MISSIONS)
                    {
                        // Total task points, compared with each entry's mParam3 in CanGet.
                        welfareActivities.mLimitTaskPoint = (int)data.get("POINTS");
                        welfareActivities.SetLimitTaskGainWayListFromServer(data);
                    }
                    else if (type == CASH_TYPE.CASH_SEVEN_DAY)
                    {
                        welfareActivities.mSevenDayCumulativeList.Clear();
                        // Keys 1 to 7 fill indices 0 to 6, which is the range
                        // GetServerCumulativeNum accepts.
                        for (int i = 1; i < 8; i++ )
                        {
                            int tempNum = 0;
                            data.get(i.ToString(), out tempNum);
                            welfareActivities.mSevenDayCumulativeList.Add(tempNum);
                        }
                    }
                    else if (type == CASH_TYPE.CASH_LOGIN)
                    {
                        welfareActivities.mLoginDay = (int)data["ACT_LOGIN_DAY"];
                    }
                    else if (type == CASH_TYPE.CASH_CHECK_IN)
                    {
                        welfareActivities.mSignLastCheckIn = (int)data["LAST_CHECK_IN"];
                        welfareActivities.mbSignIsCheck = (bool)data["IS_CHECKED"];
                    }
                }
            }
        }
        else
        {
            LOG.logError("CASH_DATA is null from server");
        }

        // The red point is refreshed after every update, including when CASH_DATA is missing.
        MainWindow.CallActionOnce((mainWin) =>
            {
                mainWin.RefreshWelfareRedPoint();
            });
	}

    /// <summary>
    /// 从本地配置里取活动类型
    /// </summary>
    /// <param name="welfareID"></param>
    /// <returns></returns>
    public CASH_TYPE GetCashTypeByWelfareIDFromConfig(int welfareID)
    {
        // Returns the type of the first row with this ACT_ID whose TYPE is from 1 to 26. Rows
        // outside that range are passed over and the search continues. CASH_BEGIN means no usable
        // row.
        foreach (DataRecord configRecord in DataCenter.mCashConfig.GetAllRecord().Values)
        {
            if ((int)configRecord["ACT_ID"] == welfareID)
            {
                int type = (int)configRecord["TYPE"];
                if (type > 0 && type < 27)
                {
                    return (CASH_TYPE)type;
                }
            }
        }
        return CASH_TYPE.CASH_BEGIN;
    }

    /// <summary>
    /// 是否有福利可以领取，topicID为0返回所有数量
    /// </summary>
    /// <returns></returns>
    public int HaveWelfareCanGet(int topicID = 0)
    {
        int num = 0;

        // Counts only the groups stored under the given topic key. GetActivitiesDicByTopic returns
        // an empty map for an unknown topic, so the result is then 0.
        Dictionary<int, WelfareActivities> dic = GetActivitiesDicByTopic(topicID);

        if (dic == null)
        {
            return num;
        }

        foreach (KeyValuePair<int, WelfareActivities> kp in dic)
        {
            if (kp.Value == null)
            {
                continue;
            }
            num += kp.Value.HaveWelfareCanGet();
        }

        return num;
    }

    /// <summary>
    /// 是否有福利可以购买
    /// </summary>
    /// <returns></returns>
    public bool HaveWelfareCanBuy(int topicID = 0)
    {
        Dictionary<int, WelfareActivities> dic = GetActivitiesDicByTopic(topicID);

        if (dic == null)
        {
            return false;
        }

        foreach (KeyValuePair<int, WelfareActivities> kp in dic)
        {
            if (kp.Value == null || !kp.Value.HaveWelfareCanBuy())
            {
                continue;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 通过福利ID获取活动记录
    /// </summary>
    /// <param name="welfareID">福利ID</param>
    /// <returns></returns>
    public WelfareActivities GetActivitiesByWelfareID(int welfareID, int topicID = 0)
    {
        // Returns null when the topic is missing or empty, or when the activity ID is not in that
        // topic.
        if (!CheckActivitiesDataNonEmpty(topicID))
        {
            return null;
        }
        WelfareActivities wa;
        if (mWelfareActivitiesDic[topicID].TryGetValue(welfareID, out wa))
        {
            return wa;
        }

        return null;
    }
    public bool CheckActivitiesDataNonEmpty(int topicID = 0)
    {
        return mWelfareActivitiesDic.ContainsKey(topicID) && mWelfareActivitiesDic[topicID].Count > 0;
    }

    /// <summary>
    /// 购买成功了,把状态改一下
    /// </summary>
    public void BuyGrowthFundSuccess(int welfareID, int topicID = 0)
    {
        WelfareActivities ws = GetActivitiesByWelfareID(welfareID, topicID);
        if (ws == null)
        {
            return;
        }
        List<WelfareActivity> wsList = ws.mWelfareActivityList;
        if (wsList == null || wsList.Count == 0)
        {
            return;
        }

        // Sets mSign to 1 on every entry, which is the flag LEVEL_UP entries require in CanGet.
        foreach (WelfareActivity wa in wsList)
        {
            wa.mSign = 1;
        }
    }

    /// <summary>
    /// An unknown topic gives a new empty dictionary, not null, and that dictionary is not stored.
    /// </summary>
    public Dictionary<int, WelfareActivities> GetActivitiesDicByTopic(int topic = 0)
    {
        if (mWelfareActivitiesDic.ContainsKey(topic))
        {
            return mWelfareActivitiesDic[topic];
        }

        return new Dictionary<int, WelfareActivities>();
    }
}
#region 购买记录类

// vip礼包记录
public class VipGift
{
	/// <summary>
	/// VIP gift index mapped to whether it has been bought.
	/// </summary>
	public Dictionary<int, bool> mVipGiftMap;
	public List<int> mIndexList;
	public VipGift()
	{
		mVipGiftMap = new Dictionary<int, bool>();
        mIndexList = new List<int>();
	}
}

// 充值双倍
public class RechargeDouble
{
	/// <summary>
	/// Recharge index mapped to whether its first-time double bonus is still available.
	/// </summary>
	public Dictionary<int, bool> mRechargeDoubleMap;
    public List<int> mIndexList;

	public RechargeDouble()
	{
		mRechargeDoubleMap = new Dictionary<int, bool>();
        mIndexList = new List<int>();

	}
}

// 首冲优惠
public class FirstCash
{
    public List<WelfareActivity> mWelfareActivities;
    public CASH_TYPE mWelfareType;
    public string mName = string.Empty;

    public List<int> mIndexList;

    public FirstCash()
    {
        mWelfareActivities = new List<WelfareActivity>();
        mIndexList = new List<int>();
    }

    public bool WithinLimitTime()
    {
        return true;
    }

    public void AddWelfareActivity(WelfareActivity wa)
    {
        if (wa == null)
        {
            return;
        }

        mWelfareActivities.Add(wa);
    }

    /// <summary>
    /// True if any entry is not yet claimable or not yet claimed. False when the list is empty or
    /// when every entry is both claimable and claimed. These entries have no owning group, which
    /// the FIRST cases of CanGet and HadGet do not need.
    /// </summary>
    public bool CanOpenByData()
    {
        if (!WithinLimitTime())
        {
            return false;
        }
        foreach (WelfareActivity wa in mWelfareActivities)
        {
            if (!wa.CanGet || !wa.HadGet)
            {
                return true;
            }
        }
        return false;
    }

    public void ClearData()
    {
        mWelfareActivities.Clear();
        mWelfareType = CASH_TYPE.CASH_BEGIN;
        mName = string.Empty;
        mIndexList.Clear();
    }
}
#endregion

// 福利活动时间
public class WelfareTime
{
    public uint mStartTime;
    public uint mEndTime;
    /// <summary>
    /// An end time of 0 marks a window that never ends.
    /// </summary>
    private const uint mcForverTime = 0;

    public WelfareTime(uint startTime, uint endTime)
    {
        mStartTime = startTime;
        mEndTime = endTime;
    }

    /// <summary>
    /// Slashes are turned into dashes before DateTime.Parse. If parsing fails, the error is logged
    /// and any field not yet set stays 0, and an end of 0 makes the window count as forever.
    /// </summary>
    public WelfareTime(string strStartTime, string strEndTime)
    {
        try
        {
            strStartTime = strStartTime.Replace('/', '-');
            DateTime dtStartTime = DateTime.Parse(strStartTime);
            mStartTime = (uint)GameCommon.DateTime2TotalSeconds(dtStartTime);

            strEndTime = strEndTime.Replace('/', '-');
            DateTime dtEndTime = DateTime.Parse(strEndTime);
            mEndTime = (uint)GameCommon.DateTime2TotalSeconds(dtEndTime);
        }
        catch (Exception ex)
        {
            LOG.logError(ex.Message);
        }
    }

    public bool IsForever()
    {
        return mEndTime == mcForverTime;
    }


    /// <summary>
    /// Formats times as year/month/day followed by two-digit hour, minute and second. With
    /// bShowStartTime false only the end is shown, and a window that never ends gets the translated
    /// permanent label.
    /// </summary>
    public string GetStringTime(bool bShowStartTime = true)
    {
        if (IsForever())
        {
            return GameCommon.Translate("永久");
        }

        DateTime stime = GameCommon.TotalSeconds2DateTime(mStartTime);
        DateTime etime = GameCommon.TotalSeconds2DateTime(mEndTime);

        string sttime = string.Format("{0}/{1}/{2} {3:D2}:{4:D2}:{5:D2}", stime.Year, stime.Month, stime.Day, 
            stime.Hour, stime.Minute, stime.Second);
        string edtime = string.Format("{0}/{1}/{2} {3:D2}:{4:D2}:{5:D2}", etime.Year, etime.Month, etime.Day,
            etime.Hour, etime.Minute, etime.Second);
        string str = string.Empty;

        if (bShowStartTime)
        {
            str = string.Format(GameCommon.Translate("{0} 至 {1}"), sttime, edtime);
        }
        else
        {
            str = edtime;
        }

        return str;
    }

    /// <summary>
    /// Open from start to end inclusive, checked against server time. A window that never ends is
    /// always open.
    /// </summary>
    public bool WithinLimit()
    {
        if (IsForever())
        {
            return true;
        }
        if (CommonParam.NowServerTime() < mStartTime)
        {
            return false;
        }

        return CommonParam.NowServerTime() <= mEndTime;
    }
}
