/*
 * Defines the draw kinds and keeps the player's draw slots as a list rebuilt from each server
 * table, with lookups by slot and the checks behind the main-window draw icon. Each record becomes
 * a LuckDrawData whose end time is fixed when the record is read, so HaveNewIcon and
 * GetMinOverTime compare against values from the last table. Both checks skip slot 3 while the pet
 * draw function is closed, and skip slot 1 once its daily count reaches the gold limit of 5.
 */
using System;
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 抽卡类型枚举.
/// </summary>
public enum eLuckDraw
{
    /// <summary>
    /// Members share values: eGold and eDiamond are 1, eTickets and eDiamondEquip are 2, ePet and
    /// eDiamondPet are 3. A slot number therefore cannot tell the two members of a pair apart.
    /// </summary>
    eGold                       = 1,            // 金钱抽卡
    eDiamond                    = 1,            // 钻石抽卡
    eTickets                    = 2,            // 点卷抽卡
    ePet                        = 3,            // 宠物抽卡
    eGoldEquip                  = 4,            // 装备金币抽卡
    eDiamondEquip               = 2,            // 装备钻石抽卡
    eDiamondPet                 = 3             // 宠物钻石抽卡
}

/// <summary>
/// 角色抽卡数据.
/// </summary>
public class RoleLuckDrawData
{
    List<LuckDrawData> mLuckDrawDataList = new List<LuckDrawData>();

    public RoleLuckDrawData()
    {
    }

    /// <summary>
    /// 抽卡数据.
    /// </summary>
    /// <param name="table"></param>
    public void SetLuckDrawData(NiceTable table)
    {
        // A null table keeps the previous slots.
        if (table == null)
        {
            LOG.logError("LuckDraw Table is null");
            return;
        }

        // Cleared before the refill so slots from an earlier table do not linger.
        mLuckDrawDataList.Clear();
        foreach (DataRecord record in table.GetAllRecord().Values)
        {    
            LuckDrawData tData = new LuckDrawData();
            tData.mSlot = (Int32)record["ID"];
            tData.mTotalCount = (Int32)record["TOTAL_COUNT"];
            tData.mDailyCount = (Int32)record["DAILY_COUNT"];
            tData.mTime = (Int32)record["TIME"];
            tData.SetOverTime();
            mLuckDrawDataList.Add(tData);
        }
    }

    /// <summary>
    /// 根据槽ID得到信息
    /// </summary>
    /// <param name="slot">槽ID</param>
    public LuckDrawData GetDataBySlot(int slot)
    {
        // Returns the first slot with that number, or null when there is none.
        for (int i = 0; i < mLuckDrawDataList.Count; i++)
        {
            if (mLuckDrawDataList[i].mSlot == slot)
            {
                return mLuckDrawDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// MainWindow抽卡图标闪烁判断.
    /// </summary>
    /// <returns></returns>
    public bool HaveNewIcon()
    {
        foreach (LuckDrawData data in mLuckDrawDataList)
        {
            bool isOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.eLuckDrawPet);
            if (data.mSlot == 3)
            {
                if (isOpen == false)
                {
                    continue;
                }                
            }

            if (data.mSlot == 1)
            {
                if (data.mDailyCount >= GetGoldDailyMaxCount())
                {
                    continue;
                }
            }

            // True as soon as any slot that was not skipped has passed its end time.
            bool time = CommonParam.NowServerTime() > data.GetOverTime();
            if (time)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 得到最小时间
    /// </summary>
    /// <returns></returns>
    public int GetMinOverTime()
    {
        // Stays Int32.MaxValue when every slot is skipped or the list is empty.
        int minTime = Int32.MaxValue;
        foreach (LuckDrawData data in mLuckDrawDataList)
        {
            if (data.mSlot == 3)
            {
                bool isOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.eLuckDrawPet);
                if (isOpen == false)
                {
                    continue;
                }
            }

            if (data.mSlot == 1)
            {
                if (data.mDailyCount >= GetGoldDailyMaxCount())
                {
                    continue;
                }
            }

            if (minTime > data.GetOverTime())
            {
                minTime = data.GetOverTime();
            }
        }        
        return minTime;
    }

    public int GetGoldDailyMaxCount()
    {
        return 5;
    }

}
