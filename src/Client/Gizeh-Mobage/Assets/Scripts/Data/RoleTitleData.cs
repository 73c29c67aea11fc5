/*
 * Keeps the titles a role owns, each with the slot it is worn in (0 for none). Own titles come
 * from a server table and another player's from an array of worn ids. Queries list the worn titles
 * in slot order or check whether one more can be worn.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 角色拥有的称号; 佩戴的称号显示在名字上方
/// </summary>
public class RoleTitleData
{
    //称号槽位数 (名字上方最多显示的称号数)
    public const int MAX_SLOT_COUNT = 5;

    public List<TitleData> mTitleList = new List<TitleData>();

    public void SetTitleData(NiceTable dataTable)
    {
        mTitleList.Clear();
        if (dataTable == null)
        {
            LOG.logError("NiceTable is null");
            return;
        }

        foreach (DataRecord record in dataTable.GetAllRecord().Values)
        {
            TitleData data = new TitleData();
            data.mIndex = (int)record["INDEX"];
            data.mSlot = (int)record["USE_SLOT"];
            // Rows with an index of 0 or below are dropped.
            if (data.mIndex > 0)
            {
                mTitleList.Add(data);
            }
        }
    }

    /// <summary>
    /// 其他玩家: 只知道佩戴的称号, 按槽位顺序
    /// </summary>
    public void InitOthersTitleByIdnex(int[] idList)
    {
        mTitleList.Clear();
        for (int i = 0; i < idList.Length; i++)
        {
            if (idList[i] > 0)
            {
                // The slot is the array position plus one, and zero ids are skipped without
                // renumbering, so {12, 0, 7} gives title 12 in slot 1 and title 7 in slot 3.
                mTitleList.Add(new TitleData { mIndex = idList[i], mSlot = i + 1 });
            }
        }
    }

    public List<TitleData> GetUsingTitleList()
    {
        List<TitleData> usingList = mTitleList.FindAll(data => data.mSlot > 0);
        usingList.Sort((a, b) => a.mSlot.CompareTo(b.mSlot));
        return usingList;
    }

    /// <summary>
    /// 有空的槽位, 也有没佩戴的称号
    /// </summary>
    public bool HaveEmptySoltAndNotUseTitle()
    {
        return GetUsingTitleList().Count < MAX_SLOT_COUNT && mTitleList.Exists(data => data.mSlot == 0);
    }
}
