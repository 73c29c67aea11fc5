/*
 * Lists the character's titles, with the icon, description and slot for each from the player title
 * table, and shows how many are worn against the slot limit; Open builds the list through Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

// 称号界面: 角色拥有的称号 (PlayerTitle) 和佩戴它们的槽位 (RoleTitleData)
public class PlayerTitleWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        RoleTitleData titleData = CharacterGameData.Self.mRoleTitleData;
        List<TitleData> titleList = titleData.mTitleList;
        UIGrid grid = GetComponent<UIGrid>("grid");
        // Items are read by the same index as the titles, so the grid must have at least as many
        // children as there are titles after MaxCount is set.
        grid.MaxCount = titleList.Count;
        List<Transform> items = grid.GetChildList();
        for (int i = 0; i < titleList.Count; i++)
        {
            GameObject item = items[i].gameObject;
            TitleData data = titleList[i];
            GameCommon.SetSprite(GameCommon.FindObject(item, "title_icon"), (string)DataCenter.mPlayerTitle.GetData(data.mIndex, "ATLAS"), (string)DataCenter.mPlayerTitle.GetData(data.mIndex, "SPRITE_NAME"), true);
            GameCommon.SetUIText(item, "describe", (string)DataCenter.mPlayerTitle.GetData(data.mIndex, "DESCRIBE"));
            // A slot above 0 shows its position; 0 or less shows the title as not worn.
            GameCommon.SetUIText(item, "slot", data.mSlot > 0 ? string.Format(GameCommon.Translate("佩戴于第{0}位"), data.mSlot) : GameCommon.Translate("未佩戴"));
        }
        SetText("slot_count", string.Format(GameCommon.Translate("佩戴 {0}/{1}"), titleData.GetUsingTitleList().Count, RoleTitleData.MAX_SLOT_COUNT));
        SetVisible("no_title", titleList.Count == 0);
        return true;
    }
}
