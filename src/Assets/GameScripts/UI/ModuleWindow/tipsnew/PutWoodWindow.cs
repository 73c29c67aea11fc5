/*
 * A confirmation dialog for adding one wood item to the bonfire. It is opened with the current
 * wood count and shows the fire item's icon, how many the player owns, the wood count against the
 * configured maximum, and the bonus percentage. It also stores on the OK button whether that
 * maximum is reached. Pressing OK either warns that the fire is full or sends CS_OnlineBotAddFire.
 * On success it raises the local wood counter for the current activity period, tells an open
 * TownHangUpWindow to redraw, and closes with a scale-out animation.
 */
using Logic;
using UnityEngine;

public class PutWoodWindow : tWindow
{
    /// <summary>
    /// Set to 1 or 2 by TownHangUpWindow.AddWood after opening, and reset to 0 by OnClose. It picks
    /// which activity counter a successful add raises.
    /// </summary>
    public int mTodayActivityTimes;

    public PutWoodWindow()
    {
    }

    public override void Init()
    {
        // The OK button is tied to the handler through the method name passed as a string.
        EventCenter.StaticRegister("Button_put_wood_ok_button", new WindowEventFactory(this, "PutWoodOkButton"));
        Net.Register("CS_OnlineBotAddFire", new DefineFactory<NetRequest>(0, true));
    }

    public override void Open(object param)
    {
        base.Open(param);
        this.PlayTweenAlphaAnim("black_background", true, null, null);
        this.PlayTweenScaleAnim(this.mWinPrefabName, true, null, null);
        this.Refresh(param);
    }

    public override void OnClose()
    {
        this.mTodayActivityTimes = 0;
    }

    public override bool Refresh(object param)
    {
        int putWoodNum = 0;
        // Only an int parameter is taken as the wood count; any other type leaves the count at
        // zero.
        if (param.GetType() == typeof(int))
        {
            putWoodNum = (int)param;
        }
        int fireItemId = (int)DataCenter.mGlobalConfig.GetData("ONLINE_BOT_FIRE_ID", "VALUE");
        DataTable.DataRecord item = DataCenter.mItemConfig.GetRecord(fireItemId);
        if (item == null)
        {
            LOG.logError(string.Concat("ItemConfig DataRecord is null >>> ", fireItemId.ToString()));
            return false;
        }
        UICommon.SetResSprite(this.mGameObjUI, "icon", (int)RESOURCE_TYPE.RESOURCE_ITEM, fireItemId);
        UICommon.SetResFrameBgSpriteWithQuality(this.GetSub("frame_icon"), (int)item["QUALITY"]);
        UICommon.SetResName(this.mGameObjUI, "name", RESOURCE_TYPE.RESOURCE_ITEM, fireItemId, -1);
        int itemCountByID = CharacterGameData.Self.mRoleItemData.GetItemCountByID(fireItemId);
        this.SetText("gain_count", itemCountByID.ToString());
        int maxFireNum = (int)DataCenter.mGlobalConfig.GetData("MAX_ONLINE_BOT_FIRE_NUM", "VALUE");
        this.SetText("wood_count", string.Format("{0}/{1}", putWoodNum, maxFireNum));
        // Each wood adds 20%, the same rate as TownHangUpWindow.GetWoodPlus. For example, 3 wood
        // shows 60%.
        this.SetText("plus_count", string.Format("{0}%", putWoodNum * 20));
        GameObject sub = this.GetSub("put_wood_ok_button");
        if (sub != null)
        {
            // PutWoodOkButton reads this ENOUGH flag back from the same button data.
            GameCommon.GetButtonData(sub).set("ENOUGH", putWoodNum >= maxFireNum);
        }
        return true;
    }

    public void PutWoodOkButton(NiceData data)
    {
        // When the maximum is reached, no request is sent.
        if ((bool)data.get("ENOUGH"))
        {
            UI.ShowTopMessage(GameCommon.Translate("火焰已经足够旺了,不能再加入木材了"));
            return;
        }
        NetRequest req = Net.StartEvent("CS_OnlineBotAddFire") as NetRequest;
        req.Start((tEvent resp) =>
        {
            ERROR_CODE errorCode = (ERROR_CODE)((int)resp.get("RESULT"));
            // On a server error the message is shown and the window stays open, with no local data
            // changed.
            if (errorCode != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(errorCode);
                return;
            }
            ActivityDataEntry activityDataEntry = null;
            CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.HANG_UP, ref activityDataEntry);
            if (activityDataEntry != null)
            {
                // Period 1 counts in mActivityContext1, and any other value, including 0, counts
                // in mActivityContext2. TownHangUpWindow.GetWoodPlus reads the count with the same
                // split.
                if (this.mTodayActivityTimes != 1)
                {
                    activityDataEntry.mActivityContext2 = activityDataEntry.mActivityContext2 + 1;
                }
                else
                {
                    activityDataEntry.mActivityContext1 = activityDataEntry.mActivityContext1 + 1;
                }
            }
            TownHangUpWindow window = UI.GetWindow("TownHangUpWindow") as TownHangUpWindow;
            if (window != null && window.IsOpen())
            {
                window.WoodChange();
            }
            // The window closes only after the scale-out tween has finished.
            this.PlayTweenScaleAnim(this.mWinPrefabName, false, null, new EventDelegate.Callback(() => base.Close()));
        }, null, null);
    }
}
