/*
 * Holds one draw slot's counts and computes its end time as the server TIME value plus a fixed gap
 * for the slot.
 */
using DataTable;

public class LuckDrawData
{
    public int mSlot;                                 // 抽卡槽
    public int mTotalCount;                           // 总次数
    public int mDailyCount;                           // 当日次数
    public int mTime;                                 // 冷却时间

    int mOverTime;                              // 结束时间

    public LuckDrawData()
    {
    }

    /// <summary>
    /// 服务器传回数据后调用
    /// </summary>
    public void SetOverTime()
    {
        mOverTime = mTime + GetFreeSpaceSecondsTime();
    }

    public int GetOverTime()
    {
        return mOverTime;
    }

    /// <summary>
    /// Slot 2 or 3 (eDiamondEquip, eDiamondPet) gives 86400 and any other slot gives 300, so TIME
    /// 1000 in slot 1 ends at 1300.
    /// </summary>
    private int GetFreeSpaceSecondsTime()
    {
        int spaceSceonds = 300;
        eLuckDraw slot = (eLuckDraw)mSlot;
        if (slot == eLuckDraw.eDiamondEquip  ||
            slot == eLuckDraw.eDiamondPet)
        {
            spaceSceonds = 86400;
        }
        return spaceSceonds;
    }

}
