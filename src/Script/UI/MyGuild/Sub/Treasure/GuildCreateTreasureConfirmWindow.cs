/*
 * Shows a confirmation dialog for starting a guild treasure hunt from a data record, then sends
 * the start request when the confirm button is pressed. Refresh fills the token icon, name, total
 * and per-minute income and duration from the record, and stores the same record on the confirm
 * button under "RECORD". The button handler reads it back, checks the daily quota and token stock,
 * and on success stores the returned treasure data and swaps the open windows.
 */
using UnityEngine;
using DataTable;
using Logic;

public class GuildCreateTreasureConfirmWindow : tWindow
{
    public GuildCreateTreasureConfirmWindow()
    {
    }

    public override void Init()
    {
        // The string here must match the public handler method's name for the confirm button's
        // click to reach it.
        EventCenter.StaticRegister("Button_guild_create_treasure_confirm_button", new WindowEventFactory(this, "GuildCreateTreasureConfirmButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);
        TweenWindowOpen("black_background");
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        DataRecord record = param as DataRecord;
        if (record == null)
        {
            // Open ignores this result, so a param that is not a record still opens the window,
            // just unfilled.
            return false;
        }

        GameObject infoObj = GetSub("info");

        // 获得类型
        int tokenType = (int)record["TREASURE_TOKEN_TYPE"];
        // 获得ID
        int tokenID = (int)record["TREASURE_TOKEN_ID"];

        UICommon.SetResSprite(infoObj, "icon", tokenType, tokenID);
        UICommon.SetResFrameSprite(infoObj, "frame_icon", tokenType, tokenID);
        UILabel name = GameCommon.FindComponent<UILabel>(infoObj, "name");
        if (name != null)
        {

            UICommon.SetResName(name, tokenType, tokenID);
            name.text += "x1";
        }

        // 羊皮地图的基本信息
        int treasureType = (int)record["TREASURE_TYPE"];
        int treasureIndex = (int)record["TREASURE_INDEX"];
        int lastHours = (int)record["LIFE_TIME"];
        float speed = (float)record["SPEED"];
        // Total yield is the per-minute speed times 60 times the hours, truncated to an int: for
        // example, 2.5 per minute for 3 hours gives 2.5 × 60 × 3 = 450.
        int num = (int)(speed * 60f * lastHours);

        UILabel totalNum = GameCommon.FindComponent<UILabel>(infoObj, "total_num");
        if (totalNum != null)
        {
            totalNum.text = num.ToString();
            UICommon.SetResSprite(totalNum.gameObject, "income_icon", treasureType, treasureIndex);
        }

        totalNum = GameCommon.FindComponent<UILabel>(infoObj, "average_num");
        if (totalNum != null)
        {
            totalNum.text = string.Format(GameCommon.Translate("{0}/分"), speed);
            UICommon.SetResSprite(totalNum.gameObject, "income_icon", treasureType, treasureIndex);
        }

        GameCommon.SetUIText(infoObj, "total_time", string.Format(GameCommon.Translate("{0}小时"), lastHours));

        // The confirm handler reads this record back; without it, the handler returns without
        // sending anything.
        SetButtonData("guild_create_treasure_confirm_button", "RECORD", record);
        return true;
    }

    public void GuildCreateTreasureConfirmButton(NiceData data)
    {
        // The quota is checked before the record or stock, so an exhausted quota shows only this
        // message.
        if (CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_TREASURE) <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日次数已用完"));
            return;
        }

        // 寻宝团记录
        DataRecord dataRecord = data.getObject("RECORD") as DataRecord;
        if (dataRecord == null)
        {
            return;
        }

        // 获得类型
        int tokenType = (int)dataRecord["TREASURE_TOKEN_TYPE"];
        // 获得ID
        int tokenID = (int)dataRecord["TREASURE_TOKEN_ID"];

        // 检查库存
        if (!UICommon.EnoughResource((RESOURCE_TYPE)tokenType, tokenID, 1, true))
        {
            return;
        }

        // Only INDEX is sent in the request; TREASURE_INDEX serves just the income icons.
        int index = (int)dataRecord["INDEX"];

        // 请求开始寻宝
        RoleGuildData.RequestCreateTreasure(index, (error, treaureData) =>
        {
            if (error != ERROR_CODE.ERROR_NONE)
            {
                // On any error, nothing is stored and both windows stay open.
                UI.ShowTopMessage(error);
                return;
            }
            // 存储 treaureData
            CharacterGameData.Self.mRoleGuildData.InitTreasureData(treaureData);

            TweenWindowClose();

            // 两个窗口都关闭
            GuildCreateTreasureWindow window = UI.GetWindow("GuildCreateTreasureWindow") as GuildCreateTreasureWindow;
            // The create window may be absent or already closed, so it is tweened shut only when
            // found open.
            if (window != null && window.IsOpen())
            {
                window.TweenWindowClose();
            }
            // 关闭上一个窗口
            UI.CloseWindow("GuildTreasureNotJoinWindow", true);
            // 打开下一个窗口
            UI.OpenWindow("GuildTreasureAlreadyJoinWindow");
        });
    }


}
