/*
 * Derives a regenerating point count from server time without a running timer. Init or
 * FrushByServer sets a baseline count and timestamp, and raises the timer flag only while below
 * the cap. GetNowPower recomputes the count on each call, clamps it at the cap and may send a
 * request, which stays pending until FrushByServer clears it. Bound viewers are notified only from
 * FrushByServer.
 */
using System;
using Logic;
using UnityEngine;
using DataTable;

/// <summary>
/// 体力类
/// 体力会随着时间的推移不断增加，最大体力为100点。（该值可配）
/// 每5分钟恢复1点体力。（该值可配）
/// </summary>
public class PhysicalPower
{
	private	int mMaxRecoverCount =  100;
	private	int mTickSeconds =  300;

	private int mNowPowerPoint = 0;
	
	private int mLastPowerPoints = 0;
	private long mLastUpdateServerTime = 0;
    private long mLastRequestServerTime = 0;
    private bool mIsInRequesting = false;

	private bool mIsTimerRuning = false;

	private int mDefferSeconds = 2;		//Second

	private event Action mOnPowerChanged;
	public void BindPowerView(Action viewer)
	{
		mOnPowerChanged += viewer;
	}
	public void UnBindPowerView(Action viewer)
	{
		mOnPowerChanged -= viewer;
	}

	public PhysicalPower()
	{
	}

	public int GetNowPower()
	{
		if (mIsTimerRuning)
		{
			if (mNowPowerPoint < mMaxRecoverCount)
			{
				long serverTime = CommonParam.NowServerTime();
				long deltaTime = serverTime - mLastUpdateServerTime;
				// Integer division, e.g. baseline time 1000, tick 300, now 1650: 650/300 gives 2.
				long deltaPower = deltaTime / mTickSeconds;
				if (deltaPower > 0)
				{
					// Adds to the baseline rather than the current value, so repeated calls never
					// add the same elapsed time twice.
					mNowPowerPoint = mLastPowerPoints + (int)deltaPower;
				}
			}
			if (mNowPowerPoint >= mMaxRecoverCount)
			{
				mNowPowerPoint = mMaxRecoverCount;
				mIsTimerRuning = false;
			}
		}

        // At most one request is in flight: a request is sent only after more than 10 units of
        // server time since the last baseline and when none is pending.
        if (CommonParam.NowServerTime() - mLastRequestServerTime > 10 && !mIsInRequesting)
        {
            mIsInRequesting = true;
            Logic.tEvent thisRequest = Net.Start("CS_RequestPhyPower");
            thisRequest.set("POWER", mNowPowerPoint);
            thisRequest.Start();
        }
        
        return mNowPowerPoint;
	}

	public void Init(int maxRecoverCount, int tickSeconds, int nowCount, long lastUpdateTime)
	{
		mMaxRecoverCount = maxRecoverCount;
		mTickSeconds = tickSeconds;
		// Keeps the divisor in GetNowPower above zero.
		if (mTickSeconds <= 0)
		{
			mTickSeconds = 300;
		}
		// Init also resets the baseline and notifies viewers.
		FrushByServer(nowCount, lastUpdateTime);
	}

	public void FrushByServer(int nowCount, long lastUpdateTime)
	{
		mLastPowerPoints = nowCount;
		mNowPowerPoint = nowCount;
		mLastUpdateServerTime = lastUpdateTime;
        mLastRequestServerTime = lastUpdateTime;
        mIsInRequesting = false;
		StopUpdateTimer();
		if (mNowPowerPoint < mMaxRecoverCount)
		{
			StartUpdateTimer();
		}
		if (mOnPowerChanged != null)
		{
			mOnPowerChanged();
		}
	}

	void StartUpdateTimer()
	{
		if (!mIsTimerRuning)
		{
			mIsTimerRuning = true;
		}
	}

	void StopUpdateTimer()
	{
		if (mIsTimerRuning)
		{
			mIsTimerRuning = false;
		}
	}
}
