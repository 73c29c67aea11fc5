/*
 * Stores the enemy guild's name, level and icon, and builds its towers from the ENEMY_INFO table
 * of a battle response. InitEnemyTowerList fills the inherited tower list with one
 * GuildBattleTowerData per fixed tower slot. InitInfo copies the enemy guild's name, level and
 * icon from the response event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;
using DataTable;

/// <summary>
/// 公会战敌方数据
/// </summary>
public class GuildEnemyBattleData : GuildBattleData
{
    public string mGuildName = string.Empty;
    public int mGuildLevel = 0;

    private int IconIndex = 0;
    public int mGuildIconIndex
    {
        get
        {
            return IconIndex;
        }

        // Values below 1 are clamped to 1: setting 0 or -3 stores 1, and setting 5 stores 5.
        set
        {
            IconIndex = value;
            IconIndex = Math.Max(IconIndex, 1);
        }
    }

    public void InitEnemyTowerList(NiceTable table)
    {
        // A null table logs an error and leaves any existing tower list as it was.
        if (table == null)
        {
            LOG.logError("NiceTable is null");
            return;
        }
        if (mTowerList != null)
        {
            // An existing list is reset and then emptied before refilling, so repeated calls do
            // not add duplicate towers.
            ResetTowerList();
            mTowerList.Clear();
        }
        else
        {
            mTowerList = new List<GuildBattleTowerData>();
        }

        // Seven towers are always added in this fixed order, each reading its own slot from the
        // same table.
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eMainTowerIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eInsideTowerIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eMiddleTowerUpIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eMiddleTowerDownIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eOutsideTowerUpIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eOutsideTowerDownIndex));
        mTowerList.Add(new GuildBattleTowerData(table, eGuildBattleArrangementTowerIndex.eBoxTower));
    }

    public void InitInfo(tEvent respEvt)
    {
        if (respEvt == null)
        {
            LOG.logError("tEvent is null");
            return;
        }
        mGuildName = (string)respEvt["ENEMY_NAME"];
        mGuildLevel = (int)respEvt["ENEMY_LEVEL"];
        // Going through the property clamps the received icon to at least 1.
        mGuildIconIndex = (int)respEvt["ENEMY_ICON"];
    }
}
