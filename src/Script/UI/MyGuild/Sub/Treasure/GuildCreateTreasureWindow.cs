/*
 * Lists guild treasure hunts the player can start, read from the guild treasure config and grouped
 * by its TYPE column into one table row per group, each row holding a grid of token items. OnOpen
 * plays the open tween, replaces the close button's handler with a small rotate-then-shrink
 * animation, and fills the rows through Refresh. Each item's button carries its config record.
 * Pressing it checks that the player holds at least one of that token, then opens the confirm
 * window with the record.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;
using Logic;
using System.Linq;

public class GuildCreateTreasureWindow : tWindow
{
    public GuildCreateTreasureWindow()
    {
    }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_create_treasure_button", new WindowEventFactory(this, "GuildCreateTreasureButton"));
    }

    public override void OnOpen()
    {
        TweenWindowOpen("black_background");
        CloseWinButton();
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        // Keyed by the record's TYPE value, so rows come out in this dictionary's enumeration
        // order, and every list holds at least one record.
        Dictionary<int, List<DataRecord>> ListData = new Dictionary<int, List<DataRecord>>();

        foreach (DataRecord record in DataCenter.mGuildTreasureConfig.GetAllRecord().Values)
        {
            int treasureType = (int)record["TYPE"];
            if (ListData.ContainsKey(treasureType))
            {
                ListData[treasureType].Add(record);
            }
            else
            {
                ListData.Add(treasureType, new List<DataRecord> { record });
            }
        }

        // The table's MaxCount is set before its children are read, so there is one child per
        // group and the i-th child is paired with the i-th group in the loop below.
        int MaxCount = ListData.Count;
        UITable table = GetComponent<UITable>("table");
        table.MaxCount = MaxCount;
        List<Transform> list = table.GetChildList();

        UIGrid grid = null;
        int i = 0;
        foreach (KeyValuePair<int, List<DataRecord>> SubListData in ListData)
        {
            GameObject obj = list[i++].gameObject;
            // These are reset for each group and end up holding the last record's TREASURE_TYPE
            // and TREASURE_INDEX, which then pick the row's title icon and name.
            int treasureType = 0;
            int treasureTypeIndex = 0;
            int maxCount = SubListData.Value.Count;
            grid = GameCommon.FindComponent<UIGrid>(obj, "grid");
            grid.MaxCount = maxCount;
            List<Transform> grid_items = grid.GetChildList();
            for (int ii = 0; ii < maxCount; ++ii)
            {
                GameObject item = grid_items[ii].gameObject;
                DataRecord record = SubListData.Value[ii];
                treasureType = (int)record["TREASURE_TYPE"];
                treasureTypeIndex = (int)record["TREASURE_INDEX"];

                int type = (int)record["TREASURE_TOKEN_TYPE"];
                int index = (int)record["TREASURE_TOKEN_ID"];
                UICommon.SetResSprite(item, "icon", type, index);
                UICommon.SetResFrameSprite(item, "frame_icon", type, index);
                UICommon.SetResName(item, "name", type, index);
                // The "num" label shows how many of the token the player currently holds.
                int res__number_then_count = UICommon.GetResourceLastCount(type, index);

                GameCommon.SetUIText(item, "num", res__number_then_count.ToString());
                // The record is stored on the item's button so that GuildCreateTreasureButton can
                // read it back as "RECORD".
                GameCommon.GetButtonData(item, "guild_create_treasure_button").set("RECORD", record);
            }
            UICommon.SetResSprite(obj, "title_icon", treasureType, treasureTypeIndex);
            string treasureName = UICommon.GetResourceName(treasureType, treasureTypeIndex);
            GameCommon.SetUIText(obj, "title_name", string.Format(GameCommon.Translate("{0}寻宝"), treasureName));

            int itemPerLine = grid.maxPerLine;
            // Counts grid lines beyond the first. For example, 7 items with maxPerLine 3 give
            // (7-1)/3 = 2 extra lines, so the background becomes 133 + 2 × cellHeight tall. A
            // maxPerLine of 0 is counted as 1 extra line.
            int extraLineCount = (itemPerLine != 0) ? ((maxCount - 1) / itemPerLine) : 1;
            UISprite grid_bg = GameCommon.FindComponent<UISprite>(obj, "bg");
            grid_bg.height = 133 + (int)(extraLineCount * grid.cellHeight);
        }

        return true;
    }

    /// <summary>
    /// Sets the close handler only if the button exists. Any tweeners already on the button are
    /// destroyed first. The button then turns to -30° over 0.05 s, and a second tween starting at
    /// 0.05 s turns it back. When that second tween ends, the rotation is zeroed, the window plays
    /// its scale-out, and Close runs only after that finishes.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose btnClose = this.GetComponent<UIButtonClose>("close_button");
        if (btnClose != null)
        {
            btnClose.mCloseHandle = delegate()
            {
                UITweener[] tweens = btnClose.gameObject.GetComponents<UITweener>();
                foreach (var tween in tweens)
                {
                    Object.Destroy(tween);
                }

                TweenRotation t1 = btnClose.gameObject.AddComponent<TweenRotation>();
                t1.from = Vector3.zero;
                t1.to = new Vector3(0f, 0f, -30f);
                t1.duration = 0.05f;
                t1.PlayForward();

                TweenRotation t2 = btnClose.gameObject.AddComponent<TweenRotation>();
                t2.to = Vector3.zero;
                t2.from = new Vector3(0f, 0f, -30f);
                t2.delay = 0.05f;
                t2.duration = 0.05f;
                t2.onFinished.Add(new EventDelegate(delegate()
                   {
                       btnClose.gameObject.transform.localEulerAngles = Vector3.zero;

                       PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
                       {
                           Close();
                       });

                   }));
                t2.PlayForward();
            };
        }
    }

    /// <summary>
    /// Click handler for any item button; a button carrying no record is ignored.
    /// </summary>
    public void GuildCreateTreasureButton(NiceData data)
    {
        DataRecord dataRecord = data.getObject("RECORD") as DataRecord;
        if (dataRecord == null)
        {
            return;
        }

        int tokenType = (int)dataRecord["TREASURE_TOKEN_TYPE"];
        int tokenID = (int)dataRecord["TREASURE_TOKEN_ID"];
        // Needs at least 1 of the record's token. Otherwise the handler returns without opening
        // the confirm window.
        if (!UICommon.EnoughResource((RESOURCE_TYPE)tokenType, tokenID, 1, true))
        {
            return;
        }

        UI.OpenWindow("GuildCreateTreasureConfirmWindow", dataRecord);
    }
}
