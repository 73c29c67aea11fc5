/*
 * Client-side model of a guild battle: a time gate, plus seven towers that each hold a fixed
 * number of garrison slots. GuildBattleData.Init builds every tower from one NiceData whose keys
 * have the form "tower_slot" and whose values are member IDs. InitGarrisonState and
 * ChangeTowerState later overwrite per-slot states, and a tower is marked destroyed once every
 * slot in it is dead. Enemy towers are built from a NiceTable of records instead. Garrisons built
 * from the player's own member IDs write their tower onto the shared GuildMemberData, and Reset
 * and Clear set it back to eNone before the towers are rebuilt.
 */
using System;
using System.Collections.Generic;
using DataTable;
using UnityEngine;

/// <summary>
/// Turns a remaining-seconds countdown from the server into an absolute server time, and answers
/// whether arranging or signing up is still allowed before that time.
/// </summary>
public class GuildBattleTime
{
    /// <summary>
    /// Absolute server time in seconds at which the countdown passed to Init ends; it stays 0 until
    /// Init runs.
    /// </summary>
    private long mTime = 0;
    private bool mbIsFighting = false;
    public GuildBattleTime()
    {

    }

    /// <summary>
    /// lastTime is seconds from now, for example now 1000 and lastTime 600 give mTime 1600. Call
    /// this before either Judge method: with mTime still 0, now plus the limit is always at least
    /// 0, so both would report blocked.
    /// </summary>
    public void Init(long lastTime,bool isFighting)
    {
        mTime = CommonParam.NowServerTime() + lastTime;
        mbIsFighting = isFighting;
    }

    public long GetTime()
    {
        return mTime;
    }

    /// <summary>
    /// Builds a localized weekday name plus hour and minute from mTime. The else-if chain covers
    /// all seven DayOfWeek values, so strWeek is only empty if that conversion yields something
    /// outside them.
    /// </summary>
    public string GetStrNextStartTime()
    {
        DateTime time = GameCommon.TotalSeconds2DateTime(mTime);
        DayOfWeek weekDay = time.DayOfWeek;
        string strWeek = string.Empty;
        if (weekDay == DayOfWeek.Monday)
        {
            strWeek = GameCommon.Translate("周一");
        }
        else if (weekDay == DayOfWeek.Tuesday)
        {
            strWeek = GameCommon.Translate("周二");
        }
        else if (weekDay == DayOfWeek.Wednesday)
        {
            strWeek = GameCommon.Translate("周三");
        }
        else if (weekDay == DayOfWeek.Thursday)
        {
            strWeek = GameCommon.Translate("周四");
        }
        else if (weekDay == DayOfWeek.Friday)
        {
            strWeek = GameCommon.Translate("周五");
        }
        else if (weekDay == DayOfWeek.Saturday)
        {
            strWeek = GameCommon.Translate("周六");
        }
        else if (weekDay == DayOfWeek.Sunday)
        {
            strWeek = GameCommon.Translate("周日");
        }
        // D2 pads to two digits, so 9:05 becomes "09:05".
        return string.Format("{0} {1:D2}:{2:D2}", strWeek, time.Hour, time.Minute);
    }

    /// <summary>
    /// Returns null when arranging is allowed, otherwise a localized reason; the fighting check
    /// wins over the time check.
    /// </summary>
    public string JudgeAdjustmentMessage()
    {
        if(mbIsFighting)
        {
            return GameCommon.Translate("公会战期间不能布放");
        }
        long now = CommonParam.NowServerTime();
        int limitTime = (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_ARRAY_LIMIT_TIME", "VALUE");
        // The config value is in minutes, hence the multiplication by 60. With limit 30, now 1000
        // and mTime 2500: 1000 + 1800 = 2800 >= 2500, so arranging is blocked.
        if (now + limitTime * 60 >= mTime)
        {
            return string.Format(GameCommon.Translate("开战前{0}分钟内不能布放"), limitTime);
        }
        return null;
    }

    /// <summary>
    /// Same rule as JudgeAdjustmentMessage, but it uses the signup limit from config and returns
    /// signup messages.
    /// </summary>
    public string JudgeJoinBattleMessage()
    {
        if (mbIsFighting)
        {
            return GameCommon.Translate("正在进行公会战,请等待本次公会战结束后再来报名");
        }
        long now = CommonParam.NowServerTime();
        int limitTime = (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_SIGNUP_LIMIT_TIME", "VALUE");
        if (now + limitTime * 60 >= mTime)
        {
            return string.Format(GameCommon.Translate("开战前{0}分钟内不能报名"), limitTime);
        }
        return null;
    }
}

/// <summary>
/// One slot in a tower. It is either empty (mbEmpty) or holds a copy of a member's display data
/// plus that member's battle state.
/// </summary>
public class GuildBattleGarrisonData
{
    public int mSlot = 0;
    public int mID = 0;
    public string mName = string.Empty;
    public int mHeadIconIndex = 0;
    public int mLevel = 0;
    public int mProfession = 0;
    public int mFightPower = 0;
    public eGuildBattleGarrisonState meState = eGuildBattleGarrisonState.eCommon;
    public eGuildBattleArrangementTowerIndex meTowerType = eGuildBattleArrangementTowerIndex.eNone;
    public bool mbEmpty = false;
    /// <summary>
    /// For the player's own guild. Besides copying the member's fields, it stamps eType onto the
    /// shared GuildMemberData, which Reset later clears. An unknown ID yields an empty slot whose
    /// mSlot and meTowerType are left at defaults.
    /// </summary>
    public GuildBattleGarrisonData(int memberID,eGuildBattleArrangementTowerIndex eType, int slot)
    {
        GuildMemberData data = CharacterGameData.Self.mRoleGuildData.GetMemberData(memberID);
        if (data == null)
        {
            mbEmpty = true;
            LOG.logError("GuildMemberData is null >>> " + memberID.ToString());
            return;
        }
        data.meTowerType = eType;
        mID = data.mID;
        mSlot = slot;
        mHeadIconIndex = data.mHeadIconIndex;
        mLevel = data.mLevel;
        mName = data.mName;
        mProfession = data.mProfession;
        mFightPower = data.mFightPower;
        meState = eGuildBattleGarrisonState.eCommon;
        meTowerType = eType;
        mbEmpty = false;
    }
    /// <summary>
    /// Placeholder slot. mID stays 0, so a lookup by ID 0 can match it.
    /// </summary>
    public GuildBattleGarrisonData(bool isEmpty,eGuildBattleArrangementTowerIndex eType,int slot)
    {
        mSlot = slot;
        meTowerType = eType;
        mbEmpty = isEmpty;
        meState = eGuildBattleGarrisonState.eCommon;
    }
    /// <summary>
    /// For enemy towers: fields come from the record's columns, and STATE is cast straight to the
    /// enum without a range check. A null record leaves mSlot and meTowerType at defaults.
    /// </summary>
    public GuildBattleGarrisonData(DataRecord record, eGuildBattleArrangementTowerIndex eType, int slot)
    {
        if (record == null)
        {
            mbEmpty = true;
            LOG.logError("DataRecord is null");
            return;
        }
        mSlot = slot;
        mID = (int)record["DBID"];
        mHeadIconIndex = (int)record["HEAD"];
        mLevel = (int)record["LEVEL"];
        mName = (string)record["NAME"];
        mProfession = (int)record["OCCUPATION"];
        mFightPower = (int)record["FIGHT_POWER"];
        int state = (int)record["STATE"];
        meState = (eGuildBattleGarrisonState)state;
        meTowerType = eType;
        mbEmpty = false;
    }
    /// <summary>
    /// Undoes the tower stamp set by the member-ID constructor. It re-looks the member up by mID
    /// rather than holding a reference.
    /// </summary>
    public void Reset()
    {
        if (mbEmpty)
        {
            return;
        }
        GuildMemberData data = CharacterGameData.Self.mRoleGuildData.GetMemberData(mID);
        if (data != null)
        {
            data.meTowerType = eGuildBattleArrangementTowerIndex.eNone;
        }
    }
}
/// <summary>
/// One tower with its garrison slots. The list is filled by Init for own towers or by InitEnemy for
/// enemy towers.
/// </summary>
public class GuildBattleTowerData
{
    public List<GuildBattleGarrisonData> mGarrisonList = null;
    public eGuildBattleTowerState meState = eGuildBattleTowerState.eCommon;
    public eGuildBattleArrangementTowerIndex meType = eGuildBattleArrangementTowerIndex.eNone;
    /// <summary>
    /// Cache for GetEmptySceneIndex; 0 means not loaded yet.
    /// </summary>
    public int mEmptySceneIndex = 0;
    /// <summary>
    /// With null data the list stays null and meType stays eNone; the getters below then return 0
    /// or null.
    /// </summary>
    public GuildBattleTowerData(NiceData data,eGuildBattleArrangementTowerIndex eType)
    {
        if (data == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        Init(data, eType);
    }
    public GuildBattleTowerData(NiceTable tabel, eGuildBattleArrangementTowerIndex eType)
    {
        if (tabel == null)
        {
            LOG.logError("NiceTable is null");
            return;
        }
        InitEnemy(tabel, eType);
    }
    /// <summary>
    /// Appends to the list without clearing it, so calling it twice on one tower doubles the slots.
    /// </summary>
    public void Init(NiceData niceData, eGuildBattleArrangementTowerIndex eType)
    {
        if (niceData == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        if (mGarrisonList == null)
        {
            mGarrisonList = new List<GuildBattleGarrisonData>();
        }
        meType = eType;
        // meType must be set first, because GetMaxGarrisonCount reads it.
        int maxCount = GetMaxGarrisonCount();
        int tower = (int)eType;
        for (int i = 0; i < maxCount; ++i)
        {
            // Key is tower number then slot index, for example tower 2 slot 0 gives "2_0". An ID
            // of 0 or less marks an empty slot.
            int memberID = (int)(niceData[string.Format("{0}_{1}", tower, i)]);
            if (memberID > 0)
            {
                mGarrisonList.Add(new GuildBattleGarrisonData(memberID,meType,i));
            }
            else
            {
                mGarrisonList.Add(new GuildBattleGarrisonData(true, meType,i));
            }
        }
    }
    /// <summary>
    /// Reads one state per slot from keys in the same "tower_slot" form as Init.
    /// </summary>
    public void InitGarrsionState(NiceData niceData)
    {
        if (niceData == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        if (mGarrisonList == null)
        {
            return;
        }
        int tower = (int)meType;
        // Starts true and is cleared by any slot that is not dead. An empty list therefore marks
        // the tower destroyed, and this method never moves it back out of eDestroy.
        bool bDestroy = true;
        for (int i = 0; i < mGarrisonList.Count; ++i)
        {
            // The key uses list position i, which matches mSlot only while the list is still in
            // the order Init built it.
            int state = (int)(niceData[string.Format("{0}_{1}", tower, i)]);
            mGarrisonList[i].meState = (eGuildBattleGarrisonState)state;
            if (state != (int)eGuildBattleGarrisonState.eDead)
            {
                bDestroy = false;
            }
        }
        if(bDestroy)
        {
            meState = eGuildBattleTowerState.eDestroy;
        }
    }
    /// <summary>
    /// Enemy counterpart of Init: a missing record becomes an empty slot, and the list is likewise
    /// appended to.
    /// </summary>
    public void InitEnemy(NiceTable tabel, eGuildBattleArrangementTowerIndex eType)
    {
        if (tabel == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        if (mGarrisonList == null)
        {
            mGarrisonList = new List<GuildBattleGarrisonData>();
        }
        meType = eType;
        int maxCount = GetMaxGarrisonCount();
        int tower = (int)eType;
        for (int i = 0; i < maxCount; ++i)
        {
            DataRecord record = tabel.GetRecord(string.Format("{0}_{1}", tower, i));
            if (record != null)
            {
                mGarrisonList.Add(new GuildBattleGarrisonData(record, meType,i));
            }
            else
            {
                mGarrisonList.Add(new GuildBattleGarrisonData(true, meType,i));
            }
        }
    }

    /// <summary>
    /// Counts occupied slots, whatever their state.
    /// </summary>
    public int GetGarrisonNonEmptyNum()
    {
        if (mGarrisonList == null)
        {
            return 0;
        }
        int count = 0;
        foreach (GuildBattleGarrisonData data in mGarrisonList)
        {
            if (!data.mbEmpty)
            {
                count += 1;
            }
        }
        return count;
    }

    public int GetGarrisonCount()
    {
        if (mGarrisonList == null)
        {
            return 0;
        }
        return mGarrisonList.Count;
    }

    public int GetMaxGarrisonCount()
    {
        return GuildBattleWindow.GetTowerMaxCount(meType);
    }

    /// <summary>
    /// Empty slots default to eCommon, so they count here unless a state update marked them dead.
    /// </summary>
    public int GetGarrisonNotDeadCount()
    {
        if (mGarrisonList == null)
        {
            return 0;
        }
        int count = 0;
        foreach (GuildBattleGarrisonData data in mGarrisonList)
        {
            if (data.meState != eGuildBattleGarrisonState.eDead)
            {
                count += 1;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the first match only. ID 0 matches an empty slot.
    /// </summary>
    public GuildBattleGarrisonData GetGarrisonDataByID(int id)
    {
        if (mGarrisonList == null)
        {
            return null;
        }
        return mGarrisonList.Find((lhs) => {
            return lhs.mID == id;
        });
    }

    /// <summary>
    /// Loaded lazily from the tower config. A missing record or a value of 0 or less is re-queried
    /// on every call.
    /// </summary>
    public int GetEmptySceneIndex()
    {
        if (mEmptySceneIndex <= 0)
        {
            DataTable.DataRecord data = DataCenter.mGuildBattleTowersConfig.GetRecord((int)meType);
            if (data != null)
            {
                mEmptySceneIndex = (int)data["NO_PVE_SCENE"];
            }
        }
        return mEmptySceneIndex;
    }

    public void SortGarrisonList(Comparison<GuildBattleGarrisonData> compar)
    {
        if (mGarrisonList == null)
        {
            return;
        }
        mGarrisonList.Sort(compar);
    }

    public void Reset()
    {
        if (mGarrisonList == null)
        {
            return;
        }
        foreach (GuildBattleGarrisonData data in mGarrisonList)
        {
            data.Reset();
        }
    }

    /// <summary>
    /// Updates the slot whose mSlot matches, not the one at that list position, then re-checks
    /// whether every slot is dead. A slot number with no match changes nothing but still runs the
    /// check.
    /// </summary>
    public void ChangeTowerState(int slot, int state)
    {
        if (mGarrisonList == null)
        {
            return;
        }
        bool bDestroy = true;
        foreach (GuildBattleGarrisonData data in mGarrisonList)
        {
            if (data.mSlot == slot)
            {
                data.meState = (eGuildBattleGarrisonState)state;
            }
            if (data.meState != eGuildBattleGarrisonState.eDead)
            {
                bDestroy = false;
            }
        }
        if (bDestroy)
        {
            meState = eGuildBattleTowerState.eDestroy;
        }
    }
}

/// <summary>
/// Holds the towers of one side and routes state updates to them by tower number.
/// </summary>
public class GuildBattleData
{
    /// <summary>
    /// Null until Init, and again after Clear; callers get null or a logged error until then.
    /// </summary>
    protected List<GuildBattleTowerData> mTowerList = null;
    public bool mbIsFighting = false;
    public GuildBattleData()
    {

    }
    public GuildBattleTowerData GetTowerDataByType(eGuildBattleArrangementTowerIndex eType)
    {
        if (mTowerList == null)
        {
            return null;
        }
        foreach (GuildBattleTowerData data in mTowerList)
        {
            if (data.meType == eType)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Rebuilds all seven towers from one NiceData. A null argument returns early and leaves the
    /// existing towers untouched.
    /// </summary>
    public void Init(NiceData niceData)
    {
        if (niceData == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        // Reset runs before Clear so members' tower stamps from the old garrisons are removed
        // before the new garrisons set theirs.
        if (mTowerList != null)
        {
            ResetTowerList();
            mTowerList.Clear();
        }
        else
        {
            mTowerList = new List<GuildBattleTowerData>();
        }
        // Order of adding sets the order of mTowerList; lookups compare meType, so they do not
        // depend on it.
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eMainTowerIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eInsideTowerIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eMiddleTowerUpIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eMiddleTowerDownIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eOutsideTowerUpIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eOutsideTowerDownIndex));
        mTowerList.Add(new GuildBattleTowerData(niceData, eGuildBattleArrangementTowerIndex.eBoxTower));
    }
    public void InitGarrisonState(NiceData niceData)
    {
        if (niceData == null)
        {
            LOG.logError("NiceData is null");
            return;
        }
        if (mTowerList == null)
        {
            LOG.logError("TowerList is null");
            return;
        }
        foreach (GuildBattleTowerData data in mTowerList)
        {
            data.InitGarrsionState(niceData);
        }
    }

    public void Clear()
    {
        if (mTowerList != null)
        {
            ResetTowerList();
            mTowerList.Clear();
        }
        mTowerList = null;
    }

    protected void ResetTowerList()
    {
        if (mTowerList == null)
        {
            return;
        }
        foreach (GuildBattleTowerData data in mTowerList)
        {
            data.Reset();
        }
    }

    /// <summary>
    /// towerIndex has the same "tower_slot" form, for example "3_1" updates slot 1 of tower 3.
    /// Returns the changed tower, or null when nothing matched.
    /// </summary>
    public GuildBattleTowerData ChangeTowerState(string towerIndex, int state)
    {
        if (mTowerList == null)
        {
            LOG.logError("TowerList is null");
            return null;
        }
        int[] values;
        // Anything that does not split into exactly two integers is rejected with a log.
        GameCommon.SplitToInt(towerIndex, '_', out values);
        if (values == null || values.Length != 2)
        {
            LOG.logError("towerIndex is error >>> " + towerIndex);
            return null;
        }
        int index1 = values[0];
        int index2 = values[1];
        foreach (GuildBattleTowerData data in mTowerList)
        {
            // Only the first tower of that type is updated.
            if ((int)data.meType == index1)
            {
                data.ChangeTowerState(index2, state);
                return data;
            }
        }
        return null;
    }
}
