/*
 * Builds and maintains the player's stage progress. SetStageData first creates a StageData for
 * every scene config row. It groups them by chapter, or by index for type 116 and chapterless
 * stages, then overlays server records for stars, counts and unlock state, runs chapter unlock
 * propagation and sorts each chapter by stage order. Chapter ranges encode the stage type: 1–100
 * common, 101–200 elite and 201–500 hero. Two per-type dictionaries hold the configured highest
 * chapter and the highest chapter reached on the server, and JudgeNextChapterUnlock walks chapters
 * recursively using both. Later calls update the cached StageData after battles, sweeps, purchases
 * and reward claims.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 角色关卡数据
/// </summary>
public class RoleStageData
{
    /// <summary>
    /// These are the lower chapter bounds for each type as used by GetStageTypeByChapter.
    /// MIN_GUILD_CHAPTER serves only as the upper bound of the hero range.
    /// </summary>
    public const int MIN_COMMON_CHAPTER = 1;
    public const int MIN_ELITE_CHAPTER = 101;
    public const int MIN_HERO_CHAPTER = 201;
    public const int MIN_GUILD_CHAPTER = 501;

    /// <summary>
    /// The stage that ChangeCurStageData and EnterStageSuccess act on. It must be set before those
    /// calls.
    /// </summary>
    public int mCurStageIndex = 0;
    
	/// <summary>
	/// Maps chapter to its stages. After SetStageData each list is ordered by mStageOrder.
	/// </summary>
	private Dictionary<int, List<StageData>> mStageDataDic = new Dictionary<int, List<StageData>>();	//关卡数据
	/// <summary>
	/// Holds stages of type 116 or with a chapter of zero or less, keyed by stage index.
	/// </summary>
	private Dictionary<int, StageData> mOtherStageDataDic = new Dictionary<int, StageData>();	//关卡数据

    /// <summary>
    /// Highest chapter found in config for each type, seeded with 0.
    /// </summary>
    private Dictionary<eStageType, int> mMaxStageChapterDic = new Dictionary<eStageType, int>(); //配表数据的页签
    /// <summary>
    /// Highest chapter reached on the server for each type. It is seeded with each type's first
    /// chapter so that unlock propagation can start there.
    /// </summary>
    private Dictionary<eStageType, int> mServerMaxStageChpaterDic = new Dictionary<eStageType, int>(); //服务端数据的页签
	
    public List<ChapterData> mChapterData = new List<ChapterData>();    //章节奖励数据

    /// <summary>
    /// 每个槽位对应的关卡数据
    /// </summary>
    public StageData[] mSkillSlotStageData = new StageData[5]; 
    /// <summary>
    /// 是否已开启对应槽位
    /// </summary>
    public bool[] mHadOpenSkillSlot = new bool[5];
	public RoleStageData()
	{
		
	}

    /// <summary>
    /// 初始化配表页签Dic
    /// </summary>
    private void InitMaxStageChapterDic()
    {
        // Clearing first is required because Dictionary.Add throws on a duplicate key. Without it,
        // a second SetStageData call would fail.
        if (mMaxStageChapterDic != null)
        {
            mMaxStageChapterDic.Clear();
        }
        mMaxStageChapterDic.Add(eStageType.eCommon, 0);
        mMaxStageChapterDic.Add(eStageType.eElite, 0);
        mMaxStageChapterDic.Add(eStageType.eHero, 0);
    }

    /// <summary>
    /// 设置最大章节数
    /// </summary>
    /// <param name="eType"></param>
    /// <param name="maxChapter"></param>
    private void SetMaxStageChapter(eStageType eType, int maxChapter)
    {
        if (mMaxStageChapterDic == null)
        {
            mMaxStageChapterDic = new Dictionary<eStageType, int>();
        }
        if (mMaxStageChapterDic.ContainsKey(eType))
        {
            mMaxStageChapterDic[eType] = maxChapter;
        }
        else
        {
            mMaxStageChapterDic.Add(eType, maxChapter);
        }
    }

    /// <summary>
    /// 获取当前页签的最大章节
    /// </summary>
    /// <param name="eType"></param>
    /// <returns></returns>
    private int GetMaxStageChpater(eStageType eType)
    {
        // Returns 0 and logs when the type was never seeded, for example eNone.
        int maxChapter = 0;
        if (mMaxStageChapterDic == null || !mMaxStageChapterDic.ContainsKey(eType))
        {
            LOG.logError("data init error");
        }
        else
        {
            maxChapter = mMaxStageChapterDic[eType];
        }
        return maxChapter;
    }

    /// <summary>
    /// 初始化配表页签Dic
    /// </summary>
    private void InitServerMaxStageChapterDic()
    {
        if (mServerMaxStageChpaterDic != null)
        {
            mServerMaxStageChpaterDic.Clear();
        }
        mServerMaxStageChpaterDic.Add(eStageType.eCommon, RoleStageData.MIN_COMMON_CHAPTER);
        mServerMaxStageChpaterDic.Add(eStageType.eElite, RoleStageData.MIN_ELITE_CHAPTER);
        mServerMaxStageChpaterDic.Add(eStageType.eHero, RoleStageData.MIN_HERO_CHAPTER);
    }

    /// <summary>
    /// 设置服务端最大章节数
    /// </summary>
    /// <param name="eType"></param>
    /// <param name="serverMaxChapter"></param>
    private void SetServerMaxStageChapter(eStageType eType, int serverMaxChapter)
    {
        if (mServerMaxStageChpaterDic == null)
        {
            mServerMaxStageChpaterDic = new Dictionary<eStageType, int>();
        }
        if (mServerMaxStageChpaterDic.ContainsKey(eType))
        {
            mServerMaxStageChpaterDic[eType] = serverMaxChapter;
        }
        else
        {
            mServerMaxStageChpaterDic.Add(eType, serverMaxChapter);
        }
    }

    /// <summary>
    /// 获取服务端当前页签的最大章节
    /// </summary>
    /// <param name="eType"></param>
    /// <returns></returns>
    public int GetServerMaxStageChpater(eStageType eType)
    {
        // Returns 0 and logs for an unseeded type.
        int maxChapter = 0;
        if (mServerMaxStageChpaterDic == null || !mServerMaxStageChpaterDic.ContainsKey(eType))
        {
            LOG.logError("data init error");
        }
        else
        {
            maxChapter = mServerMaxStageChpaterDic[eType];
        }
        return maxChapter;
    }
    /// <summary>
    /// 设置章节数据
    /// </summary>
    /// <param name="table"></param>
    public void SetChapterData(DataTable.NiceTable table)
    {
        // A null table leaves the existing chapter rewards untouched.
        if (table == null)
        {
            LOG.logError("chapter data from server is null");
            return;
        }
        mChapterData.Clear();
        foreach(var record in table.GetAllRecord().Values)
        {
            ChapterData chapterData = new ChapterData();
            chapterData.mID = (int)record["ID"];
            int awardCount = (int)record["AWARD_COUNT"];
            // Bits 0 to 2 of AWARD_COUNT mark boxes 1 to 3 as claimed. Example: 5 (0b101) gives
            // [1, 3].
            for(int awardIndex = 1; awardIndex < 4; awardIndex++)
            {
                if((awardCount & (1 << awardIndex - 1)) > 0)
                {
                    chapterData.mGainAwardList.Add(awardIndex);
                }
            }
            mChapterData.Add(chapterData);
        }
    }
    /// <summary>
    /// 设置关卡数据
    /// </summary>
    /// <param name="table"></param>
    public void SetStageData(DataTable.NiceTable table)
    {
        // The order matters. The config pass creates every StageData and the configured maxima,
        // the server pass then looks those objects up by index, and unlock judgement needs both
        // passes.
        InitMaxStageChapterDic();
        InitServerMaxStageChapterDic();
        //初始化关卡数据
        foreach (var record in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            int chapter = (int)record["ACT"];             //章节
            int type = (int)record["TYPE"];
            StageData data = new StageData();
            data.mSceneType = (eSceneType)type;
            data.mIndex = (int)record["ID"];
            data.mChapter = chapter;
            data.mStageOrder = (int)record["STAGE_ORDER"];                //关卡顺序
            data.mPreStageIndex = (int)record["PRE_SCENE"];
            data.mPreStageNeedStarCount = (int)record["STAR_PRE_SCENE"];
			data.mbMysterious = (bool)record["IS_MYSTERIOUS"];
            data.mOpenSkillSlot = (int)record["SKILL_SLOT"];
            data.mCostPower = (int)record["COST_POWER"];
            data.mNeedLevel = (int)record["OPEN_LEVEL"];
            // SKILL_SLOT is 1-based, so slot n maps to array index n - 1. Values outside 1 to 5
            // are ignored, and a later stage with the same slot replaces an earlier one.
            if (data.mOpenSkillSlot != 0)   //关卡开启对应槽位
            {
                int slotIndex = data.mOpenSkillSlot - 1;
                if (slotIndex >= 0 && slotIndex < mSkillSlotStageData.Length)
                {
                    mSkillSlotStageData[slotIndex] = data;  //该槽位开启首关卡
                }
            }
            // Stage order 1 of chapter 1 and of chapter 101 starts unlocked, even without server
            // data.
            if (data.mChapter == MIN_COMMON_CHAPTER || data.mChapter == MIN_ELITE_CHAPTER)      //首章第一关、精英第一章第一关默认开启
            {
                if (data.mStageOrder == 1)
                {
                    data.mbUnlock = true;
                }
            }
            if (type != 116 && chapter > 0)  //类型116及无章节的关卡不按章节存放
            {
                if (!mStageDataDic.ContainsKey(chapter))
                {
                    List<StageData> list = new List<StageData>();
                    list.Add(data);
                    mStageDataDic.Add(chapter, list);
                }
                else
                {
                    mStageDataDic[chapter].Add(data);
                }
            }
            else
            {
                if (!mOtherStageDataDic.ContainsKey(data.mIndex))
                {
                    mOtherStageDataDic.Add(data.mIndex, data);
                }
            }
            // Raises the configured maximum per type. For example, common chapters 1 to 12 in
            // config leave the eCommon maximum at 12.
            eStageType eType = data.GetStageType();
            if (eType != eStageType.eNone && chapter > GetMaxStageChpater(eType))
            {
                SetMaxStageChapter(eType, chapter);
            }
        }
        // With no server table, only config data remains, and both unlock propagation and sorting
        // are skipped.
        if (table == null)
        {
            LOG.logError("stage data from server is null");
            return;
        }
        foreach (var record in table.GetAllRecord().Values)
        {
            int stageIndex = (int)record["STAGE_INDEX"];             //关卡编号
            //通过关卡编号获取每一关的章节, 类型
            int chapter = (int)DataCenter.mSceneConfig.GetData(stageIndex, "ACT");
            int type = (int)DataCenter.mSceneConfig.GetData(stageIndex, "TYPE");
			// GetDataByIndex checks the index-keyed dictionary before the chapter lists, so type
			// 116 stages are found as well.
			StageData data = GetDataByIndex(stageIndex);
			if(data == null)
			{
				UnityEngine.Debug.LogError(string.Format("StageData is null >>> index = {0}", stageIndex));
				continue;
			}
            //设置data
            data.mTodayAccessCount = (int)record["LAST_ACCESS_COUNT"];
            data.mTodayClearCount = (int)record["CLEAR_COUNT"];
            data.mTodayExtraCount = (int)record["EXTRA_CLEAR_COUNT"];
            data.mStar = (int)record["BEST_STAR"];
            data.mFirstPassTime = (long)record["FIST_PASS_TIME"];
            data.mbAcceptedReward = (int)record["ACCEPTED_REWARD"] == 1;
            // The number of stars read equals the length of mHadStarList, using columns STAR1,
            // STAR2 and so on.
            for (int i = 0; i < data.mHadStarList.Count; i++)
			{
				data.mHadStarList[i] = (bool)record[string.Format("STAR{0}", i + 1)];
			}
            // A slot counts as opened only when its stage has earned at least one star.
            if (data.mOpenSkillSlot != 0 && data.mStar != 0)   //关卡开启对应槽位
            {
                int slotIndex = data.mOpenSkillSlot - 1;
                if (slotIndex >= 0 && slotIndex < mHadOpenSkillSlot.Length)
                {
                    mHadOpenSkillSlot[slotIndex] = true;  //该槽位已开启
                }
            }
            //设置最大章节数
            if (type == 100)
            {
                // Only type 100 stages raise the server's highest chapter for their type. Type 116
                // stages with a record are locked again, and any other type that has a server
                // record is unlocked.
                eStageType eType = data.GetStageType();
                if (eType != eStageType.eNone && data.mChapter > GetServerMaxStageChpater(eType))
                {
                    SetServerMaxStageChapter(eType, data.mChapter);
                }
            }
            //隐藏关卡 需解锁
            else if (type == 116)
            {
                data.mbUnlock = false;
            }
            else
            {
                data.mbUnlock = true;
            }
        }
        // Propagation starts at the first chapter of each type and walks forward recursively.
        JudgeNextChapterUnlock(MIN_COMMON_CHAPTER);
        JudgeNextChapterUnlock(MIN_ELITE_CHAPTER);
        JudgeNextChapterUnlock(MIN_HERO_CHAPTER);
        Dictionary<int, List<StageData>> sortStageDic = new Dictionary<int, List<StageData>>();
        foreach (var pair in mStageDataDic)
        {
            var list = pair.Value;
            // Sorts each list in place by stage order. List.Sort is not stable, so stages with
            // equal STAGE_ORDER may end up in either order.
            list.Sort(SortByStageOrder);
            sortStageDic.Add(pair.Key, list);
        }
        mStageDataDic = sortStageDic;
    }

    /// <summary>
    /// 根据关卡顺序排序关卡列表
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int SortByStageOrder(StageData a, StageData b)
    {
        return a.mStageOrder.CompareTo(b.mStageOrder);
    }

    /// <summary>
    /// 判断关卡是否已经通关了
    /// </summary>
	public bool IsLevelSucceed(int chapter,int sceneID)
	{
	    // Passes sceneID as the index argument first. Only the chapter lists are searched, so
	    // stages held by index give false.
	    StageData data = GetDataByChapterAndIndex(sceneID, chapter);
	    return data != null ? data.mStar > 0 : false;
	}

    //获取储存的关卡信息
    public StageData GetDataByChapterAndIndex(int index, int chapter)
    {
        // Scans the chapter's list linearly. Returns null when either the chapter or the index is
        // absent.
        List<StageData> list;
        if (mStageDataDic.TryGetValue(chapter, out list))
        {
            foreach (var data in list)
            {
                if (data.mIndex == index)
                {
                    return data;
                }
            }
        }
        return null;
    }

    public StageData GetDataByIndex(int index)
    {
        // Stages missing from the index dictionary are found through the ACT column of their
        // config row.
        if (mOtherStageDataDic.ContainsKey(index))
        {
            return mOtherStageDataDic[index];
        }
        int chapter = (int)DataCenter.mSceneConfig.GetData(index, "ACT");
        return GetDataByChapterAndIndex(index, chapter);
    }

    /// <summary>
    /// 获取某一章的关卡列表
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
	public List<StageData> GetStageListByChapter(int chapter)
	{
	    List<StageData> stageList;
	    if (!mStageDataDic.TryGetValue(chapter, out stageList))
        {
            LOG.logError("chapter data is null >>>" + chapter);
            return null;
        }
	    return stageList;
	}

    /// <summary>
    /// 获取某个章节已获得总星数
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
    public int GetGainStarCountByChapter(int chapter)
    {
        // Sums the stars of all stages in the chapter. An unknown chapter gives 0.
        int star = 0;
        if (mStageDataDic.ContainsKey(chapter))
        {
            foreach (var stage in mStageDataDic[chapter])
            {
                star += stage.mStar;
            }
        }
        return star;
    }

    /// <summary>
    /// 判断下一章是否解锁
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
    public bool JudgeNextChapterUnlock(int chapter)
    {
        // Unlocks the stages inside this chapter, raises the server maximum to this chapter, then
        // decides whether the next chapter opens and recurses into it. It returns that decision,
        // not the result of the deeper calls. Example: with a configured maximum of 10 and a
        // server maximum of 3, chapters 1 and 2 open their successors without a star check. At
        // chapter 3 every non-mysterious stage needs a star before chapter 4 is visited and
        // becomes the new server maximum.
        eStageType eType = GetStageTypeByChapter(chapter);
        if (eType == eStageType.eNone)
        {
            return false;
        }
        int maxChapter = GetMaxStageChpater(eType);
        int serverMaxChapter = GetServerMaxStageChpater(eType);
        if (chapter > maxChapter)
        {
            return false;
        }
        // JudgeStagesUnlock indexes mStageDataDic directly, so every chapter up to the configured
        // maximum must have stages.
        JudgeStagesUnlock(chapter);
        //将最大章节数调整为最近完成解锁的章节
        if (serverMaxChapter < chapter)
        {
            SetServerMaxStageChapter(eType, chapter);
        }
        if (chapter == maxChapter)
        {
            return false;
        }
        //判断下一章是否解锁
        bool unlock = true;
        bool isMove = GetMoveCondition();
        // serverMaxChapter was read before the update above. Chapters up to that value open
        // without checking stars, and so does every chapter when the move condition holds.
        if (!isMove && chapter + 1 > serverMaxChapter)
        {
            foreach (StageData data in mStageDataDic[chapter])
            {
                if (data.mStar == 0 && (int)DataCenter.mSceneConfig.GetData(data.mIndex, "IS_MYSTERIOUS") == 0)      //若有非神秘关未完成 则下一章未解锁
                {
                    unlock = false;
                    break;
                }
            }
        }
        if (unlock)
        {
            JudgeNextChapterUnlock(chapter + 1);
        }
        return unlock;
    }

    /// <summary>
    /// 根据章节判断关卡类型
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
    private eStageType GetStageTypeByChapter(int chapter)
    {
        // Chapter 0, negative chapters and chapters of 501 and above map to eNone.
        if (chapter >= MIN_COMMON_CHAPTER && chapter < MIN_ELITE_CHAPTER)
        {
            return eStageType.eCommon;
        }
        else if (chapter >= MIN_ELITE_CHAPTER && chapter < MIN_HERO_CHAPTER)
        {
            return eStageType.eElite;
        }
        else if (chapter >= MIN_HERO_CHAPTER && chapter < MIN_GUILD_CHAPTER)
        {
            return eStageType.eHero;
        }
        else
        {
            return eStageType.eNone;
        }
    }

    /// <summary>
    /// 判断是否满足直接开启下一章的条件
    /// </summary>
    /// <returns></returns>
    private bool GetMoveCondition()
    {
        // A missing or non-boolean config value throws inside the lookup or cast and is treated as
        // false. A true value counts only when CommonParam.RunOnWindow is also true.
        bool move = false;
        try
        {
            move = (bool)DataCenter.mGlobalConfig.GetData("MOVE_OPEN_CHAPTER_CONDITION", "VALUE");
        }
        catch
        {
            move = false;
        }
        return move && CommonParam.RunOnWindow;
    }
    
    /// <summary>
    /// 判断关卡是否解锁--->页签内
    /// </summary>
    private void JudgeStagesUnlock(int chapter)
    {
        // Never locks a stage again. A stage with no predecessor unlocks. A stage whose
        // predecessor is missing is logged and stays locked. Otherwise the predecessor's stars
        // must reach mPreStageNeedStarCount.
        foreach (StageData data in mStageDataDic[chapter])
        {
            if (data.mbUnlock)
            {
                continue;
            }
            //前置关卡和完成星级
            if (data.mPreStageIndex != 0)
            {
                StageData perData = GetDataByIndex(data.mPreStageIndex);
                if (perData == null)
                {
                    LOG.logError(string.Format("关卡({0})的前置关卡({1})为空", data.mIndex, data.mPreStageIndex));
                    continue;
                }
                data.mbUnlock = perData.mStar >= data.mPreStageNeedStarCount;
            }
            else
            {
                data.mbUnlock = true;
            }
        }
    }

    /// <summary>
    /// 改变当前关卡的数据
    /// </summary>
    /// <param name="respEvt"></param>
    public void ChangeCurStageData(Logic.tEvent respEvt)
    {
        // A lost battle changes nothing. The stage is looked up only in the chapter lists, through
        // mCurStageIndex and its ACT column.
        bool win = (bool)respEvt.get("IS_WIN");
        if (!win)
        {
            return;
        }
        int star = (int)respEvt.get("STAR");
        bool firstWin = (bool)respEvt.get("IS_FIRSTWIN");
        bool firstPerfect = (bool)respEvt.get("IS_FIRSTPERFECT");
        int chapter = (int)DataCenter.mSceneConfig.GetData(mCurStageIndex, "ACT");
        StageData data = GetDataByChapterAndIndex(mCurStageIndex, chapter);
        if (data != null)
        {
            data.mTodayClearCount++;           //今日通关+1
            // Stars and unlocks are updated only on improvement. For example, going from 2 stars
            // to 3 updates them, while 3 stars again does not.
            if (data.mStar < star)      //当前通关获得星级大于已获得星级
            {
                for (int i = 0; i < data.mHadStarList.Count; i++)
                {
                    data.mHadStarList[i] = (bool)respEvt.get(string.Format("STAR_{0}", i + 1));
                }
                data.mStar = star;
                // Scans every chapter for locked stages whose predecessor is the current stage and
                // unlocks those whose threshold the new stars reach. For newly unlocked
                // non-mysterious stages in the same chapter, the UI is told, along with any
                // mysterious stages that follow them.
                foreach (var chapterList in mStageDataDic)     //获取当前编号开启关卡编号
                {
                    foreach (var curChapterData in chapterList.Value)
                    {
                        if (!curChapterData.mbUnlock && curChapterData.mPreStageIndex == mCurStageIndex)
                        {
                            curChapterData.mbUnlock = star >= curChapterData.mPreStageNeedStarCount;
                            if (curChapterData.mChapter == chapter && !curChapterData.mbMysterious && curChapterData.mbUnlock)    //当前章节&必要关卡&已解锁 新字显示
                            {
                                UI.RunActive("StageInfoWindow", "AddNewUnlock", curChapterData);
                                foreach (var newData in mStageDataDic[chapter].Where(stage => stage.mbMysterious))
                                {
                                    if (newData.mPreStageIndex == curChapterData.mIndex)
                                    {
                                        UI.RunActive("StageInfoWindow", "AddNewUnlock", newData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (firstWin)     //首次通关
            {
                data.mFirstPassTime = CommonParam.NowServerTime();
                eStageType eType = GetStageTypeByChapter(chapter);
                // JudgeNextChapterUnlock has side effects as well: it unlocks stages and raises
                // the server maximum while deciding whether to show the new-chapter mark.
                if (eType != eStageType.eNone && chapter == GetServerMaxStageChpater(eType) && JudgeNextChapterUnlock(chapter))     //如果是最大章节&&下一章解锁 
                {
                    UI.RunActive("StageInfoWindow", "UnlockNewChapter", true);                     //显示new字样
                }
            }
        }
    } 

    /// <summary>
    /// 获取已领取的章节宝箱
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
    public List<int> GetChapterGainAwardList(int chapter)
    {
        // Returns the stored list itself, not a copy, or null when the chapter has no reward data.
        foreach (var chapterData in mChapterData)
        {
            if (chapterData.mID == chapter)
            {
                return chapterData.mGainAwardList;
            }
        }
        return null;
    }

    /// <summary>
    /// 领取章节宝箱成功
    /// </summary>
    /// <param name="chapter"></param>
    /// <param name="awardCount"></param>
    public void AwardCountGetSuccess(int chapter, int awardCount)
    {
        // Appends without checking for duplicates, and creates an entry when the chapter has not
        // been seen before.
        bool hadData = false;
        foreach (var chapterData in mChapterData)
        {
            if (chapterData.mID == chapter)
            {
                chapterData.mGainAwardList.Add(awardCount);
                hadData = true;
            }
        }
        if (!hadData)
        {
            ChapterData data = new ChapterData();
            data.mID = chapter;
            data.mGainAwardList.Add(awardCount);
            mChapterData.Add(data);
        }
    }
    /// <summary>
    /// 领取关卡宝箱成功
    /// </summary>
    public void GetStageTreasureSuccess(int chapter, int stageIndex)
    {
        // The chapter must be present in mStageDataDic, because the dictionary indexer throws for
        // a missing key.
        foreach (var stageData in mStageDataDic[chapter])
        {
            if (stageData.mIndex == stageIndex)
            {
                stageData.mbAcceptedReward = true;
                break;
            }
        }
    }

    /// <summary>
    /// 进入关卡成功
    /// </summary>
    public void EnterStageSuccess()
    {
		// Uses GetDataByIndex, so stages held by index are found too, unlike in
		// ChangeCurStageData.
		StageData data = GetDataByIndex(mCurStageIndex);
        if (data != null)
        {
            data.mTodayAccessCount++;           //今日进入+1
        }
    }

    /// <summary>
    /// 扫荡关卡成功
    /// </summary>
    public StageData SweepStageSuccess(int stageIndex, int times)
    {
        StageData data = GetDataByIndex(stageIndex);
        if (data != null)
        {
            // A sweep of n times counts as n entries and n clears.
            data.mTodayClearCount += times;           //今日通关+times
            data.mTodayAccessCount += times;          //今日进入+times
        }
        return data;
    }

    /// <summary>
    /// 购买剩余扫荡次数成功
    /// </summary>
    /// <param name="extraCount"></param>
    public StageData BuyPurplusCountSuccess(int stageIndex, int extraCount)
    {
        StageData data = GetDataByIndex(stageIndex);
        if (data != null)
        {
            // Replaces the extra count with the given value instead of adding to it.
            data.mTodayExtraCount = extraCount;
        }
        return data;
    }
}
