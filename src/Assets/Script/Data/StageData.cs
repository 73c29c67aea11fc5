/*
 * Tracks one stage's daily counters, stars and unlock state, and decides whether the player may
 * enter it. Entry needs the unlock flag, enough character level and attempts left today. The
 * attempt limits come from the scene config record for mIndex. Chapter numbers are split into
 * common, elite and hero tiers and turned into tier-relative chapter numbers for display, with
 * guild stages counted from their own base.
 */
using System;
using System.Collections.Generic;

public class StageData
{
    public int mIndex;//副本的编号
    public eSceneType mSceneType;
    public int mTodayAccessCount;
    public int mTodayClearCount;
    public int mTodayExtraCount;
    public int mStar;//副本星数
    public bool mbAcceptedReward;
    public List<bool> mHadStarList;
    public Int64 mFirstPassTime;
    //上面几个变量都是关卡又情况的
    public int mChapter;
    public int mStageOrder;
    public int mPreStageIndex;
    public int mPreStageNeedStarCount;
    public bool mbMysterious;
    public int mOpenSkillSlot;

    public bool mbUnlock;//是否解锁
    public int mCostPower;//消耗体力
    public int mNeedLevel;//需要的等级

    /// <summary>
    /// Seeds three false entries so each star slot can be indexed right away.
    /// </summary>
    public StageData()
    {
        mHadStarList = new List<bool>();
        mHadStarList.Add(false);
        mHadStarList.Add(false);
        mHadStarList.Add(false);
    }

    public bool CanEnter()
    {
        return mbUnlock && HaveEnoughLevel() && HaveSurplusCountToday();
    }                                                                                            

    public bool HaveEnoughLevel()
    {
        return CharacterGameData.Self.mRoleBaseData.mLevel >= mNeedLevel;
    }

    /// <summary>
    /// Extra attempts may be bought only while none have been added today.
    /// </summary>
    public bool CanBuyClearCount()
    {
        return mTodayExtraCount == 0;
    }

    public bool HaveSurplusCountToday()
    {
        return GetSurplusCount() > 0;
    }

    /// <summary>
    /// A positive NUM_ACCESS limits entries; otherwise NUM_CLEAR limits clears. Bought extra
    /// attempts raise either limit. Example: NUM_ACCESS 0, NUM_CLEAR 3, extra 0, cleared 2 gives 1.
    /// The result is never below 0, and a missing config record gives 0.
    /// </summary>
    public int GetSurplusCount()
    {
        DataTable.DataRecord data = DataCenter.mSceneConfig.GetRecord(mIndex);
        if (data == null) return 0;
        int maxClear = (int)data["NUM_CLEAR"];
        int maxAccess = (int)data["NUM_ACCESS"];

        int surplusCount = 0;
        if (maxAccess > 0)
        {
            surplusCount = maxAccess + mTodayExtraCount - mTodayAccessCount;
        }
        else
        {
            surplusCount = maxClear + mTodayExtraCount - mTodayClearCount;
        }

        return Math.Max(surplusCount, 0);
    }

    /// <summary>
    /// Chapters 1–100 are common, 101–200 elite and 201 and up hero. Guild-stage scenes and
    /// chapters below 1 give eNone.
    /// </summary>
    public eStageType GetStageType()
    {
        if (mSceneType != eSceneType.eGuildStageScene)
        {
            if (mChapter >= 1 && mChapter < 101)
            {
                return eStageType.eCommon;
            }
            else if (mChapter >= 101 && mChapter < 201)
            {
                return eStageType.eElite;
            }
            else if (mChapter >= 201)
            {
                return eStageType.eHero;
            }
        }
        return eStageType.eNone;
    }

    /// <summary>
    /// Turns the absolute chapter into a one-based number within its tier. Elite chapter 105 gives
    /// 105 - 101 + 1 = 5, and guild chapter 503 gives 3. An eNone chapter keeps base 1.
    /// </summary>
    public int GetShowChapter()
    {
        int min = 1;
        if (mSceneType != eSceneType.eGuildStageScene)
        {
            eStageType stageType = GetStageType();
            if (stageType == eStageType.eCommon)
            {
                min = 1;
            }
            else if (stageType == eStageType.eElite)
            {
                min = 101;
            }
            else if (stageType == eStageType.eHero)
            {
                min = 201;
            }
        }
        else
        {
            min = 501;
        }
        return mChapter - min + 1;
    }

}

public class ChapterData
{
    public int mID;
    public List<int> mGainAwardList;

    public ChapterData()
    {
        mGainAwardList = new List<int>();
    }
}
