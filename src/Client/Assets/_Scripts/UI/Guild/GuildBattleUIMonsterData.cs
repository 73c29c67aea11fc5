/*
 * Holds one monster slot shown in the guild battle UI: its position enum, the scene object id, the
 * anchor point, the state and the config row. InitConfigData must run before GetMonsterIndex,
 * because the row is looked up in the guild battle monster config using the position enum's
 * integer value. DestroyUIMonster and Clear remove the spawned monster through ObjectManager using
 * mID.
 */
using UnityEngine;
using System;
using Logic;
using DataTable;

/// <summary>
/// 公会战UI小怪数据
/// </summary>
public class GuildBattleUIMonsterData
{
    public eGuildBattleUIMonsterPos mePos = eGuildBattleUIMonsterPos.eNone;
    public int mID;
    public long mNextRefreshTime;
    public GameObject mPointObj;
    public eGuildBattleUIMonsterState meState;
    public DataRecord mRecord;

    public GuildBattleUIMonsterData(GameObject pointObj, eGuildBattleUIMonsterPos ePos, int ID)
    {
        mPointObj = pointObj;
        mePos = ePos;
        mID = ID;
    }

    public void InitConfigData()
    {
        int ePos = (int) mePos;
        DataRecord record = DataCenter.mGuildBattleMonsterConfig.GetRecord(ePos);
        if (record == null)
        {
            LOG.logError("GuildBattleMonsterConfig DataRecord is null >>> " + ePos.ToString());
            return;
        }
        mRecord = record;
    }

    public int GetMonsterIndex()
    {
        if (mRecord == null)
        {
            LOG.logError("DataRecord is null >>> pos = " + mePos.ToString());
            // Without a config row this returns 0. A row whose MONSTER_ID is 0 or less is logged
            // but still returned, so callers must check for a positive index themselves.
            return 0;
        }
        int index = (int)mRecord["MONSTER_ID"];
        if (index <= 0)
        {
            LOG.logError("MonsterIndex <= 0");
        }
        return index;
    }

    public bool IsFighting()
    {
        return meState == eGuildBattleUIMonsterState.eFighting;
    }

    public void DestroyUIMonster()
    {
        GameMonster monster = ObjectManager.Self.GetObject(mID) as GameMonster;
        if (monster != null)
        {
            // The monster is torn down, its main object destroyed and its id removed from
            // ObjectManager. If no GameMonster has this id, nothing happens.
            monster.OnDestroy();
            if (monster.mMainObject != null)
			{
                UnityEngine.Object.Destroy(monster.mMainObject);
			}
            ObjectManager.Self.RemoveObject(mID);
        }
    }

    public void Clear()
    {
        DestroyUIMonster();
        // The monster is destroyed while mID still holds its id, and only then is mID reset.
        mID = 0;
        mPointObj = null;
    }
}
