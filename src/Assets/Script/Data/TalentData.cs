/*
 * Builds the current character's talent tree from the genius config rows for their occupation,
 * then lays levels and state from a server table over them. A talent becomes active when it meets
 * the level checks and has no prerequisites, or when one prerequisite talent is learned at the
 * required level. After a level change, only the talents listed as its successors are judged
 * again. Occupation-transfer entries are tied to the talents that gate them, so a talent change
 * can activate a transfer entry and ask the server for acceptable tasks. Two flags, each with an
 * id, hold "new learned" and "new unlock" tips for the UI until the Appease methods clear them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class RoleTalentData  
{
    /// <summary>
    /// Set by TalentDataUnlockSuccess or CheckNewTalentOnCharLevelUp, read by HaveNewLearnedTalent
    /// and cleared by AppeaseNewLearnedTalent.
    /// </summary>
    private bool mHaveNewTalent = false;    //目前有新天赋被学会
    public int  mNewTalentId = 0;
    private bool mHaveNewUnlockTalent = false;
    public int  mNewUnlockTalentId = 0;     //目前有新天赋解锁
        
    /// <summary>
    /// One entry per genius config row of the current occupation, rebuilt on every SetRoleTalent.
    /// </summary>
    public List<TalentData> mCharTalentDataList = new List<TalentData>(); //职业天赋处理

    /// <summary>
    /// Filled by SetTalentOccupationData, which appends, so it depends on the Clear in
    /// SetRoleTalent to avoid duplicates.
    /// </summary>
    public List<TalentOccupationData> mTalentOccupationList = new List<TalentOccupationData>(); //职业转换

    public RoleTalentData()
    {

    }

    /// <summary>
    /// The order matters. JudgeTalentDataActive needs the complete list to resolve prerequisites.
    /// SetTalentOccupationData needs the talents present to bind mOccupationID. AppeaseAllTips then
    /// drops the new marks on talents that are already learned or active.
    /// </summary>
    public void SetRoleTalent(DataTable.NiceTable serverTable)//分别设置进表和服务器的DataTable
    {
        mCharTalentDataList.Clear();
        mTalentOccupationList.Clear();

        List<DataTable.DataRecord> list = DataCenter.mGeniusConfig.GetAllRecord().Values.Where(lhs => (int)lhs["OCCUPATION"] == CharacterGameData.Self.mRoleBaseData.mOccupation).ToList();

        foreach (var data in list)//GeniusList里只存一个职业的天赋
        {
            TalentData talentData = new TalentData();

            talentData.mID = (int)data["ID"];

            talentData.mUnlockTaskID = (int)data["UNLOCK_TASK"];//第一任务以及重要任务为0，次任务为星级任务

            talentData.mUnlockTaskName = (string)data["UNLOCK_TASK_NAME"];

            talentData.mMaxLevel = (int)data["MAX_LEVEL"];
                        
            talentData.mName = (string)data["NAME"];

            talentData.mAtlas = (string)data["SKILL_ATLAS_NAME"];

            talentData.mIconName = (string)data["SKILL_SPRITE_NAME"];

            // Up to three prerequisite slots, PRE_ID_1..3. An id of 0 or below means the slot is
            // empty.
            for (int i = 1; i < 4; ++i)
            {
                int PreId = (int)data["PRE_ID_" + i.ToString()];
                if (PreId > 0)
                {
                    TalentConditionData conData = new TalentConditionData();
                    conData.mID = PreId;
                    conData.mLevel = (int)data["PRE_LEVEL_" + i.ToString()];
                    talentData.mPreConditionList.Add(conData);
                }
            }

            // Successor slots use the same layout. They are kept so a level change can re-judge
            // the talents that depend on this one.
            for(int j = 1;j < 4; ++j)
            {
                int AfterId = (int)data["AFTER_ID_" + j.ToString()];
                if(AfterId > 0)
                {
                    TalentConditionData conData = new TalentConditionData();
                    conData.mID = AfterId;
                    conData.mLevel = (int)data["AFTER_LEVEL_" + j.ToString()];
                    talentData.mPosConditionList.Add(conData);
                }
            }

            // Config-based defaults are computed first, and a server record, when present,
            // overwrites the flags.
            talentData.InitActive();

            talentData.InitUnlock();

            // Every talent starts marked new. The appease step at the end of SetRoleTalent clears
            // the marks for learned or activated ones.
            talentData.mIsNewLearned = true;

            talentData.mIsNewUnlock = true;

            if(serverTable != null)
            {
                DataTable.DataRecord record = serverTable.GetRecord(talentData.mID);
                if (record != null)
                {
                    talentData.mLevel = (int)record["LEVEL"];

                    // ACTIVE_STATE 0 is inactive, 1 is active and locked, 2 is active with an
                    // unlock in progress, and any other value is active and unlocked.
                    int state = (int)record["ACTIVE_STATE"];

                    if (state == 0)
                    {
                        talentData.mbActive = false; talentData.mbUnlock = false; talentData.mbIsUnlocking = false;
                    }
                    else if(state == 1)
                    {
                        talentData.mbActive = true; talentData.mbUnlock = false; talentData.mbIsUnlocking = false;
                    }
                    else if(state == 2)
                    {
                        talentData.mbActive = true; talentData.mbUnlock = false; talentData.mbIsUnlocking = true;
                    }
                    else
                    {
                        talentData.mbActive = true; talentData.mbUnlock = true; talentData.mbIsUnlocking = false;
                    }
                }
            }
            else
            {
                // Without a server table, talents keep only their config-derived state and level.
                EditorLOG.logWarn("RoleTalent data from server is NULL");
            }

            mCharTalentDataList.Add(talentData); //将所有项存入链表 
        }

        JudgeTalentDataActive();

        SetTalentOccupationData();

        AppeaseAllTips();
    }

    /// <summary>
    /// A single pass in list order. Talents already active are skipped, as are talents failing the
    /// transfer or character level check. One satisfied prerequisite is enough; not all are needed.
    /// </summary>
    public void JudgeTalentDataActive() //判断每一项天赋的活动状态通过每项天赋的前置天赋判断
    {
        foreach (TalentData info in mCharTalentDataList)
        {
            if (info.mbActive == true) continue; //如果先前有了活动状态则跳过
            if (!info.IsEnoughTransferLevel() || !info.IsEnoughLevel()) continue;
            if (info.mPreConditionList.Count == 0) //默认初始条件
            {
                info.mbActive = true; //没有前置条件则Active状态为True
            }
            else  //有前置条件事
            {
                bool bConditionOk = false;
                foreach (TalentConditionData cond in info.mPreConditionList)
                {
                    // A prerequisite id missing from this occupation's list never satisfies the
                    // condition.
                    TalentData preData = mCharTalentDataList.Find(g => g.mID == cond.mID);
                    if (preData != null && preData.IsLearned() && preData.mLevel >= cond.mLevel)
                    {
                        bConditionOk = true;
                        break;
                    }
                }

                if (bConditionOk)
                {
                    info.mbActive = true;
                }
            }

            // Because active talents were skipped above, this only runs InitUnlock for talents
            // activated in this pass.
            if(info.mbActive == true)
            {
                info.InitUnlock();
            }
        }
    }

    public TalentData GetDataByID(int id)
    {
        foreach (TalentData info in mCharTalentDataList)
        {
            if (info.mID == id)
            {
                return info;
            }
        }

        return null;
    }


    /// <summary>
    /// The SUB_OCCUPATION value also serves as the page number in GetDataListByPage.
    /// </summary>
    public int GetSubOccupationOfTalent(int id)
    {
        int occupation =(int) DataCenter.mGeniusConfig.GetData(id, "SUB_OCCUPATION");

        return occupation;
    }

    /// <summary>
    /// Does one config lookup per talent and returns the talents of that sub-occupation sorted by
    /// ascending id.
    /// </summary>
    public List<TalentData> GetDataListByPage(int page)
    {
        List<TalentData> list = new List<TalentData>();

        foreach(var data in mCharTalentDataList)
        {
            int occupition = GetSubOccupationOfTalent(data.mID);
            if(occupition == page)
            {
                list.Add(data);
            }
        }

        list.Sort(SortByID);

        return list;
    }

    int SortByID(TalentData a, TalentData b)
    {
        return a.mID.CompareTo(b.mID);
    }

    /// <summary>
    /// After a level change, each successor whose required level is now reached re-judges its
    /// activation. Then any inactive transfer entry tied to this talent is re-judged. If that entry
    /// turns active but stays locked, the acceptable-task table is requested again.
    /// </summary>
    void TalentDataChange(TalentData data)
    {
        foreach (TalentConditionData conData in data.mPosConditionList)
        {
            if (data.mLevel >= conData.mLevel)
            {
                TalentData findData = GetDataByID(conData.mID);
                if (findData != null)
                {
                    findData.JudgeActiveByPreData();
                }
            }
        }

        if(data.mOccupationID != 0) //是否拥有关联职业转换任务
        {
            foreach (TalentOccupationData info in mTalentOccupationList)
            {
                if (info.mbActive == false && info.mID == data.mOccupationID)
                {
                    info.JudgeActive();
                    info.InitUnlock();

                    if (info.mbActive == true && info.mbUnlock == false)
                    {
                        Logic.tEvent t = Net.Start("CS_RequestCanAcceptTaskTable");
                        t.Start();//重新获取下可以领取的任务
                    }

                }
            }
        }
    }

    /// <summary>
    /// Raises the level by exactly one, propagates the change and returns the same instance.
    /// </summary>
    public TalentData TalentDataUpgradeSuccess(TalentData data)
    {
        data.mLevel++;
        TalentDataChange(data);

        return data;
    }

    public void TalentDataUnlockSuccess(int talentID)
    {
        TalentData data = GetDataByID(talentID);
        if (data != null)
        {
            data.mbIsUnlocking = false;
            data.mbUnlock = true;
            // Unlocking resets the level to 0 and raises the new-learned tip for this id.
            data.mLevel = 0;//只有解锁成功后起始等级为0

            mHaveNewTalent = true; //一旦有任务解锁则传出有新天赋解锁
            mNewTalentId = talentID;

            TalentDataChange(data);
        }
    }

    public void TalentDataUnlcokFail(int talentID)
    {
        TalentData data = GetDataByID(talentID);
        if(data != null)
        {
            // Clears the in-progress flag and leaves the talent locked for a later attempt.
            data.mbIsUnlocking = false;
            data.mbUnlock = false;
        }
    }

    /// <summary>
    /// Runs after a character level-up. It returns true if any talent becomes active, either
    /// through its own InitActive or through a successor re-judge. Successors are checked for every
    /// talent, not only the newly active ones.
    /// </summary>
    public bool InitTalentActiveByCharacterLevel()
    {
        bool haveNewUnlocking = false;
        //角色升级判断当前激活状态
        foreach (var data in mCharTalentDataList)
        {
            if (data.mbActive == false)
            {
                data.InitActive();

                data.InitUnlock(); //独立解锁类型

                if(data.mbActive == true)
                {
                    haveNewUnlocking = true;
                }
            }
            foreach (var conData in data.mPosConditionList)
            {
                if (data.mLevel >= conData.mLevel)
                {
                    var findData = GetDataByID(conData.mID);
                    if(findData != null)
                    {
                        bool wasActivated = findData.mbActive;
                        findData.JudgeActiveByPreData();
                        if(!wasActivated && findData.mbActive)
                        {
                            haveNewUnlocking = true;
                        }
                    }
                }
            }
        }

        return haveNewUnlocking;

    }

    public void OnCharLevelUp()
    {     
        // The learned tip is checked before the unlock tip. Each check stops at its first match.
        CheckNewTalentOnCharLevelUp();

        CheckNewUnlockTalentOnCharLevelUp();

    }

    /// <summary>
    /// Picks the first talent in list order that has level 0 or below, reports IsLearned and is
    /// still marked new. Nothing is cleared here.
    /// </summary>
    public void CheckNewTalentOnCharLevelUp()
    {
        for (int i = 0;  i < mCharTalentDataList.Count;i++)
        {
            TalentData data = mCharTalentDataList[i];

            if(data.mLevel <= 0 && data.IsLearned())
            {
                if (data.mIsNewLearned == true)
                {
                    mHaveNewTalent = true;
                    mNewTalentId = data.mID;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// The same scan as above, but with IsLocked and mIsNewUnlock, filling the unlock tip.
    /// </summary>
    public void CheckNewUnlockTalentOnCharLevelUp()
    {
        for (int i = 0; i < mCharTalentDataList.Count; i++)
        {
            TalentData data = mCharTalentDataList[i];

            if (data.mLevel <= 0 && data.IsLocked())
            {
                if (data.mIsNewUnlock == true)
                {
                    mHaveNewUnlockTalent = true;
                    mNewUnlockTalentId = data.mID;
                    break;
                }
            }
        }
    }

    //——————————————————————————————UI接口函数函数:——————————————————————————————
    public bool HaveNewTalentUpgrade()
    {
        // Computed fresh on each call: true as soon as any talent reports CanUpgrade.
        for(int i = 0;i < mCharTalentDataList.Count ; i++ )
        {
            TalentData data = mCharTalentDataList[i];

            if (data.CanUpgrade())
            {
                return true;
            }
        }

        return false;
    }

    public bool HaveNewLearnedTalent()
    {
        return mHaveNewTalent;
    }

    /// <summary>
    /// Clears the flag and the marks on learned talents only. Unlearned talents keep their mark so
    /// they can raise the tip later.
    /// </summary>
    public void AppeaseNewLearnedTalent()
    {
        mHaveNewTalent = false;

        for (int i = 0; i < mCharTalentDataList.Count; i++)
        {
            TalentData data = mCharTalentDataList[i];

            if(data.IsLearned() && data.mIsNewLearned)
            {
                 data.mIsNewLearned = false;
            }
        }
    }

    public bool HaveNewTalentToUnlock()
    {
        return mHaveNewUnlockTalent;
    }

    /// <summary>
    /// Clears the flag and the marks on activated talents only, keeping marks on the rest.
    /// </summary>
    public void AppeaseNewUnlockTalent()
    {
        mHaveNewUnlockTalent = false;

        for (int i = 0; i < mCharTalentDataList.Count; i++)
        {
            TalentData data = mCharTalentDataList[i];

            if(data.IsActivated() && data.mIsNewUnlock)
            {
                data.mIsNewUnlock = false;
            }
        }
    }
    public void AppeaseAllTips()
    {
        AppeaseNewLearnedTalent();
        AppeaseNewUnlockTalent();
    }

    //——————————————————————————————职业转换:——————————————————————————————
    private void SetTalentOccupationData()
    {
        // Picks the transfer rows whose PROFESSION equals the character's occupation.
        var talentOccupationData = from d in DataCenter.mOccupationTransfer.GetAllRecord().Values
                                   where (int)d["PROFESSION"] == CharacterGameData.Self.mRoleBaseData.mOccupation
                                   select d;

        foreach (DataTable.DataRecord item in talentOccupationData)
        {
            TalentOccupationData talentOccData = new TalentOccupationData();

            talentOccData.mID = (int)item["ID"];

            // The level is the last decimal digit of the id; for example, id 1023 gives 3.
            talentOccData.mLevel = talentOccData.mID % 10;

            talentOccData.mTaskIndex = (int)item["PROFESSION_QUEST"];

            talentOccData.mTaskName = (string)item["TASK_NAME"];

            int talentId = (int)item["PRE_TALENT"];
            int talentLevel = (int)item["PRE_TALENT_LEVEL"];
            // A PRE_TALENT of 0 means no prerequisite. Otherwise the talent is bound to this entry
            // so TalentDataChange can re-judge it. If several entries share one talent, the last
            // binding wins.
            if (talentId != 0)
            {
                TalentConditionData conData = new TalentConditionData();
                conData.mID = talentId;
                conData.mLevel = talentLevel;
                talentOccData.mPreIndexList.Add(conData);

                if (GetDataByID(talentId) != null)
                {
                    GetDataByID(talentId).mOccupationID = talentOccData.mID;//将天赋对应到职业转换可绑定该天赋等级除外条件
                }
            }

            talentOccData.InitActive(this);

            talentOccData.InitUnlock();

            mTalentOccupationList.Add(talentOccData);
        }

    }

    /// <summary>
    /// Linear search that returns null when no entry has the id.
    /// </summary>
    public TalentOccupationData GetOccupationTransferDataByID(int id)
    {
        foreach (TalentOccupationData info in mTalentOccupationList)
        {
            if (info.mID == id)
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// 领取职业转化奖励的时候调用
    /// </summary>
    public void OccupationTransferSuccess()
    {
        // Talents whose SUB_OCCUPATION equals the new occupation level recompute their active and
        // unlock state. After that, every transfer entry is re-judged.
        var talentData =  from d in mCharTalentDataList where (int)DataCenter.mGeniusConfig.GetData(d.mID,"SUB_OCCUPATION") == CharacterGameData.Self.mRoleBaseData.mOccupationLevel select d;

        foreach (TalentData data in talentData)
        {
            data.InitActive();

            data.InitUnlock();
        }

        foreach (TalentOccupationData data in mTalentOccupationList)
        {
            data.JudgeActive();
            data.InitUnlock();
        }
    }

    /// <summary>
    /// 是否可被激活
    /// geniusId 表中配置的天赋ID
    /// </summary>
    bool IsGeniusActivatable(int geniusId)
    {
        // True only for a talent that is active, not unlocked and not being unlocked. An unknown
        // id is logged and gives false.
        TalentData data = GetDataByID(geniusId);

        if (data == null)
        {
            EditorLOG.logError(string.Format("Genius od index[{0}] was invalid: data Not found!!", geniusId));
            return false;
        }
        if (data.mbUnlock || data.mbIsUnlocking)
        {
            return false;
        }

        if (!data.mbActive)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 是否可被激活
    /// </summary>
    /// <param name="geniusCfg">表中配置的 天赋数据</param>
    bool IsGeniusActivatable(DataTable.DataRecord geniusCfg)
    {
        // The character level gate from LEARN_LEVEL is applied before the id-based check.
        int learn_lv = (int)geniusCfg["LEARN_LEVEL"];
        if (learn_lv > CharacterGameData.Self.mRoleBaseData.mLevel)
        {
            return false;
        }

        int g = (int)geniusCfg["ID"];
        return IsGeniusActivatable(g);
    }

    /// <summary>
    /// 检查人物天赋副职业任务是否可以接取
    /// </summary>
    public bool CheckGeniusTaskAcception(int taskId)
    {
        // Rows whose UNLOCK_TASK is 0 or below, or differs from taskId, are skipped. The first
        // matching row decides the result: a wrong occupation, or a sub-occupation above the
        // current occupation level, ends the search with false.
        foreach (var item in DataCenter.mGeniusConfig.GetAllRecord())
        {
            DataTable.DataRecord geniusCfg = item.Value;
            int taskid = (int)geniusCfg["UNLOCK_TASK"];
            int profession = (int)geniusCfg["OCCUPATION"];
            int subOccuption = (int)geniusCfg["SUB_OCCUPATION"];

            if (taskid <= 0 || taskId != taskid)
            {
                continue;
            }

            if (profession != CharacterGameData.Self.mRoleBaseData.mOccupation)
            {
                break;
            }

            if (subOccuption > CharacterGameData.Self.mRoleBaseData.mOccupationLevel)
            {
                break;
            }

            return IsGeniusActivatable(geniusCfg);// 符合条件则，直至返回是否被激活
        }

        return false;
    }


    /// <summary>
    /// 检查人物转职任务是否可以接取
    /// </summary>
    public bool CheckTransferTaskAcception(int taskId)
    {
        // The next profession, current plus one, is the key of the transfer row; profession 2
        // reads row 3. A missing row gives false.
        int prof = CharacterGameData.Self.mRoleBaseData.mProfession + 1;
        DataTable.DataRecord transCfg = DataCenter.mOccupationTransfer.GetRecord(prof);
        if (transCfg == null)
        {
            return false;
        }

        int learnGeniusId = (int)transCfg["PRE_TALENT"];
        TalentData learnGeniusData = GetDataByID(learnGeniusId);
        // A missing or non-positive prerequisite talent is logged as an error and gives false.
        if (learnGeniusId <= 0 || learnGeniusData == null)
        {
            EditorLOG.logError(string.Format("fatal error: unlock condition of Occupationt of {0} was invalid !!!", learnGeniusId));
            return false;
        }

        int learnGeniusLv = (int)transCfg["PRE_TALENT_LEVEL"];
        if (learnGeniusData.mLevel < learnGeniusLv)
        {
            return false;
        }

        // The task must be the row's positive PROFESSION_QUEST, and this is checked only after the
        // prerequisite level is reached.
        int taskIdMatched = (int)transCfg["PROFESSION_QUEST"];
        if (taskIdMatched > 0 && taskIdMatched == taskId)
        {
            return true;
        }

        return false;
    }

}
