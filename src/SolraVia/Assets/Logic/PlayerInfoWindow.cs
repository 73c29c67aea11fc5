/*
 * Returns the fashion head in use when it is in fashionHeadList, else 0.
 */
using System.Collections.Generic;

/// <summary>
/// 玩家信息界面
/// </summary>
public class PlayerInfoWindow : tWindow
{
    /// <summary>
    /// 拥有的时装头像里正在使用的那个 没有使用时为0
    /// </summary>
    static public int GetUsedHead(List<int> fashionHeadList)
    {
        int usingHead = CharacterGameData.Self.mRoleEquipData.GetUsingFashionHeadIndex();
        return fashionHeadList.Contains(usingHead) ? usingHead : 0;
    }
}
