/*
 * Tracks the player's online-time award progress and monthly sign-in mask, together with the
 * requests that sync them with the server. Award progress is a bit flag of accepted steps. The
 * next step index comes from the highest set bit, and the time of the next award is the counting
 * start time plus that step's TIME_SECONDS. Server responses overwrite the flag, the counting
 * start time and the month mask directly.
 */
using System;
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 领取每日在线奖励
/// </summary>
public class OnlineAward
{
	/// <summary>
	/// Bit mask of accepted award steps. Only the position of its highest set bit is used to find
	/// the next step.
	/// </summary>
	private int mAwardAcceptedFlag	= 0;
	/// <summary>
	/// 在线计时开始的时间（累计时间起始点）
	/// </summary>
	private	long mCountStartServerTime = 0;		//Server time

	/// <summary>
	/// 本月签到标记
	/// mMonthSignFlag = 000111  ('0' 未签到, '1' 已签到)
	/// 从低位开始记，最多31位（每天一位）
	/// </summary>
	private int mMonthSignFlag	= 0;

    /// <summary>
    /// 上次自动刷新在线奖励时间，用于计算时间间隔
    /// </summary>
    public DateTime LastAutoRefreshOnlineTime { get; set; }

	#region 在线奖励
	public OnlineAward()
	{
		
	}

	public long CountStartServerTime {
		get { return mCountStartServerTime; }
		set { mCountStartServerTime = value; }
	}

	public const int OnlineTimeUpdateInterval = 120;		//Second

	/// <summary>
	/// 在线时长奖励标记
	/// </summary>
	/// <param name="awardFlag">Award flag.</param>
	public void SetOnlineAwardFlag(int awardFlag)
	{
		mAwardAcceptedFlag = awardFlag;
	}

	/// <summary>
	/// 获取下一批奖励编号
	/// </summary>
	/// <returns>The next award time.</returns>
	public int GetNextAwardTimeIndex()
	{
		// Shifts the mask right until it is zero, so step ends up as the position of the highest
		// set bit. Example: 7 (0b111) and 4 (0b100) both give step 3 and therefore index 4. A mask
		// of 0 gives index 1. Gaps below the highest bit are ignored.
		int step = 0;
		int flagBits = mAwardAcceptedFlag;
		while (flagBits > 0)
		{
			flagBits >>= 1;
			++step;
		}

		int nextAwardTimeIndex = step + 1;
		return nextAwardTimeIndex;
	}

	/// <summary>
	/// 下一个即将领取的奖励
	/// </summary>
	/// <returns>The next award config in DB.</returns>
	public DataRecord GetNextAwardConfigRecord()
	{
		// Looks the step up by record key, then follows AWARD_ID into the award config. Returns
		// null when no step exists for that index.
		int nextIndex = GetNextAwardTimeIndex();
		DataRecord timeStepRec = DataCenter.mOnlineTimeStep.GetRecord(nextIndex);
		if (timeStepRec == null) return null;
		int awardId = (int)timeStepRec["AWARD_ID"];
		return DataCenter.mAwardConfig.GetRecord(awardId);
	}

	/// <summary>
	/// 下一个即将领取的奖励的时刻 
	/// </summary>
	/// <returns>The exact time (Server time).</returns>
	public bool GetNextAwardServerTime(out long nextServerTime)
	{
		nextServerTime = 0;
		int nextIndex = GetNextAwardTimeIndex();
		DataRecord nextTimeStepRec = null;
		// Scans every step record and matches on the INDEX column instead of the key. If several
		// records match, the last one wins. Returns false when no record matches.
		foreach (KeyValuePair<int, DataRecord> pair in DataCenter.mOnlineTimeStep.GetAllRecord())
		{
			if (pair.Value == null) continue;
			int thisTimeIndex = (int)pair.Value["INDEX"];
			if (thisTimeIndex == nextIndex)
			{
				nextTimeStepRec = pair.Value;
			}
		}
		if (nextTimeStepRec == null) return false;

		long timeSeconds = (int)nextTimeStepRec["TIME_SECONDS"];
		// Example: a counting start of 1000 and a step of 600 seconds give an award time of 1600
		// in server time.
		nextServerTime = mCountStartServerTime + timeSeconds;
		return true;
	}

	/// <summary>
	/// 请求服务端，同步在线奖励时间
	/// </summary>
	/// <param name="onFinished">On finished.</param>
	public void RequestSyncOnlineAwardTime(Action onFinished)
	{
        // The timestamp is set before the request is sent, so the auto-refresh interval is
        // measured from sending, not from the reply.
        LastAutoRefreshOnlineTime = DateTime.Now;
        NetRequest thisRequest = Net.StartEvent("CS_RequestOnlineAwardTimeSync") as NetRequest;
        thisRequest.Start((Logic.tEvent resp) =>
        {
            int result = (int)resp["RESULT"];
            // The flag and start time are applied only on a positive RESULT, but onFinished runs
            // either way.
            if (result > 0)
            {
                int awardFlag = (int)resp["AWARD_FLAG"];
                long startTime = (long)resp["AWARD_START_TINE"];
                // The updates are written through CharacterGameData.Self.mOnline, not through this
                // instance's own fields.
                var self = CharacterGameData.Self;
                
				self.mOnline.SetOnlineAwardFlag(awardFlag);
				
				//幅度不超过1秒的同步调整 略过
				long datalta = startTime - self.mOnline.CountStartServerTime;
				if (datalta > 1 || datalta < -1)
                {
					self.mOnline.CountStartServerTime = startTime;
                }
            }
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }

	/// <summary>
	/// 请求服务端，获取奖励
	/// </summary>
	/// <param name="onRespose">On respose.</param>
    public void RequestAcceptOnlineAward(Action<Logic.tEvent> onRespose)
    {
        // Sends the current next-step index. On success, both the flag and the counting start come
        // from the response. On FREECOUNT_NOT_ENOUGH, only the start time is resynced from
        // TIME_REAL. The callback always receives the raw response.
        NetRequest thisRequest = Net.StartEvent("CS_RequestAccetAward") as NetRequest;
        thisRequest.set("STEP", GetNextAwardTimeIndex());
		thisRequest.Start((Logic.tEvent resp) =>
		{
		    int result = (int)resp["RESULT"];
		    if (result == (int)ERROR_CODE.SUCCESS)
		    {
		        mAwardAcceptedFlag = (int) resp["FLAG"];
		        CountStartServerTime = (long) resp["COUNT_START"];
		    }
		    else if (result == (int) ERROR_CODE.FREECOUNT_NOT_ENOUGH)
		    {
                CountStartServerTime = (long) resp["TIME_REAL"];
		    }
		    if (onRespose != null)
		    {
		        onRespose.Invoke(resp);
		    }
		});
	}

	#endregion


	public void SetMonthCheckFlag(int flag)
	{
		mMonthSignFlag = flag;
	}

	public int GetMonthCheckFlag()
    {
		return mMonthSignFlag;
    }

	/// <summary>
	/// Counts the set bits among the lowest maxDays bits. Example: a mask of 0b1011 with maxDays 3
	/// checks bits 0 to 2 and returns 2.
	/// </summary>
	public int GetTotalSignedDays(int maxDays)
	{
		int signDays = 0;
		for (int day = 0; day < maxDays; day++)
		{
			if ((mMonthSignFlag >> day & 1) > 0)
			{
				signDays++;
			}
		}
		return signDays;
	}

	public bool IsThisDaySigned(int day)
	{
		// The day is 1-based, so day 1 is bit 0 and day 31 is bit 30.
		return (mMonthSignFlag >> (day - 1) & 1) > 0;
	}


	/// <summary>
	/// 请求服务端，获取当日的签到奖励
	/// </summary>
	/// <param name="onRespose">On respose.</param>
	public void RequestCheckMonthSign(int day, Action<Logic.tEvent> onRespose)
    {
       // On success the whole month mask is replaced by MONTH_FLAG, and the main window's sign
       // icon is refreshed if that window is open.
       NetRequest thisRequest = Net.StartEvent("CS_RequestCheckSign") as NetRequest;
       thisRequest.set("SIGN", (int)CHECK_SIGN_TYPE.CHECK_MONTH);
       thisRequest.set("DAY", day);
       thisRequest.Start((Logic.tEvent resp) =>
       {
	       int result = (int)resp["RESULT"];
	       if (result == (int)ERROR_CODE.SUCCESS)
	       {
				mMonthSignFlag = (int) resp["MONTH_FLAG"];
				MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
				if (mainWindow != null && mainWindow.IsOpen())
				{
					mainWindow.SignNewIcon();
				}
			}
		    if (onRespose != null)
		    {
		        onRespose.Invoke(resp);
		    }
		});
	}
}
