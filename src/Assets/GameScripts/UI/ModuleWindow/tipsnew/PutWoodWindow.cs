using Logic;
using UnityEngine;

public class PutWoodWindow : tWindow
{
    public int mTodayActivityTimes;

    public PutWoodWindow()
    {
    }

    public override void Init()
    {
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
        int num = 0;
        if (param.GetType() == typeof(int))
        {
            num = (int)param;
        }
        int num1 = (int)DataCenter.mGlobalConfig.GetData("ONLINE_BOT_FIRE_ID", "VALUE");
        DataTable.DataRecord item = DataCenter.mItemConfig.GetRecord(num1);
        if (item == null)
        {
            LOG.logError(string.Concat("ItemConfig DataRecord is null >>> ", num1.ToString()));
            return false;
        }
        UICommon.SetResSprite(this.mGameObjUI, "icon", 5, num1);
        UICommon.SetResFrameBgSpriteWithQuality(this.GetSub("frame_icon"), (int)item["QUALITY"]);
        UICommon.SetResName(this.mGameObjUI, "name", RESOURCE_TYPE.RESOURCE_ITEM, num1, -1);
        int itemCountByID = CharacterGameData.Self.mRoleItemData.GetItemCountByID(num1);
        this.SetText("gain_count", itemCountByID.ToString());
        int num2 = (int)DataCenter.mGlobalConfig.GetData("MAX_ONLINE_BOT_FIRE_NUM", "VALUE");
        this.SetText("wood_count", string.Format("{0}/{1}", num, num2));
        this.SetText("plus_count", string.Format("{0}%", num * 20));
        GameObject sub = this.GetSub("put_wood_ok_button");
        if (sub != null)
        {
            GameCommon.GetButtonData(sub).set("ENOUGH", num >= num2);
        }
        return true;
    }

    public void PutWoodOkButton(NiceData data)
    {
        if ((bool)data.get("ENOUGH"))
        {
            UI.ShowTopMessage(GameCommon.Translate("火焰已经足够旺了,不能再加入木材了"));
            return;
        }
        int num = this.mTodayActivityTimes;
        NetRequest req = Net.StartEvent("CS_OnlineBotAddFire") as NetRequest;
        req.Start((tEvent resp) =>
        {
            ERROR_CODE eRRORCODE = (ERROR_CODE)((int)resp.get("RESULT"));
            if (eRRORCODE != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(eRRORCODE);
                return;
            }
            ActivityDataEntry activityDataEntry = null;
            CharacterGameData.Self.mActivityData.GetActivityEntryByType(17, ref activityDataEntry);
            if (activityDataEntry != null)
            {
                if (this.mTodayActivityTimes != 1)
                {
                    ActivityDataEntry activityDataEntry1 = activityDataEntry;
                    activityDataEntry1.mActivityContext2 = activityDataEntry1.mActivityContext2 + 1;
                }
                else
                {
                    ActivityDataEntry activityDataEntry2 = activityDataEntry;
                    activityDataEntry2.mActivityContext1 = activityDataEntry2.mActivityContext1 + 1;
                }
            }
            TownHangUpWindow window = UI.GetWindow("TownHangUpWindow") as TownHangUpWindow;
            if (window != null && window.IsOpen())
            {
                window.WoodChange();
            }
            this.PlayTweenScaleAnim(this.mWinPrefabName, false, null, new EventDelegate.Callback(() => base.Close()));
        }, null, null);
    }
}
