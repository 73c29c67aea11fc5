/*
 * Shows a dialog that switches the guild's fight state on or off and sends the change to the
 * server. Refresh reads the open and shut-down flags, the capital check and the ARMS_BUFF fields
 * from CharacterGameData.Self.mRoleGuildData, and sets the button text, buff icons and cost or
 * warning text from them. Refresh also stores an error message in the OK button's data, which
 * GuildFightOkButton reads back, so Refresh must run before a click is handled. The server reply
 * writes the new flags and funds back into the same guild data, then closes this window and
 * updates MyGuildBaseInfoWindow if it is open.
 */
using System;
using System.Collections.Generic;
using Logic;
using DataTable;
using UnityEngine;

public class GuildFightWindow : tWindow
{
    public GuildFightWindow() { }

    public override void Init()
    {
        // Clicks on the OK button are routed by method name to GuildFightOkButton.
        EventCenter.StaticRegister("Button_guild_fight_ok_button", new WindowEventFactory(this, "GuildFightOkButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh();
    }

    public override bool Refresh(object param = null)
    {
        bool tInFightState = CharacterGameData.Self.mRoleGuildData.mbFightStateOpen;
        bool tbCanNotOpen = CharacterGameData.Self.mRoleGuildData.mbFightStateShutDown;
        GameObject tOK = GetSub("guild_fight_ok_button");
        // While the fight state is open, the button offers to close it, or shows an already-closed
        // label once shut down; otherwise it offers to open.
        string tStr = !tbCanNotOpen ? GameCommon.Translate("关闭") : GameCommon.Translate("已关闭");
        SetAllLabels(tOK, tInFightState ? tStr : GameCommon.Translate("开启"));

        UILabel[] tLabels = tOK.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in tLabels)
        {
            // Every label under the button gets spacing 0 when shut down and 10 otherwise.
            label.spacingX = tbCanNotOpen ? 0 : 10;
        }

        eButtonLabelOutlineColor tOutColor = eButtonLabelOutlineColor.eYellow;
        string tErrorMessage = String.Empty;
        bool tbHasEnoughCapital = CharacterGameData.Self.mRoleGuildData.IsEnoughOpenFightCost();
        // Only opening needs funds, so closing is never blocked by capital; a blocked open turns
        // the outline gray and carries the warning text.
        if (!tInFightState && !tbHasEnoughCapital)
        {
            tErrorMessage = GameCommon.Translate("公会资金不足");
            tOutColor = eButtonLabelOutlineColor.eGray;
        }
            UICommon.SetButtonInfo(tOK, tOutColor);
        // An empty message lets the click go through; GuildFightOkButton shows any non-empty
        // message instead of sending a request.
        GameCommon.GetButtonData(tOK).set("MESSAGE", tErrorMessage);
        ButtonHelper tHelper = tOK.GetComponent<ButtonHelper>();
        if (tHelper)
        {
            // Once shut down, the button is disabled entirely rather than just grayed.
            tHelper.Enable(!tbCanNotOpen);
        }


        SetAllLabels(GetSub("guild_fight_cancel_button"), GameCommon.Translate("取消"));

        string tDesTopTitle = GameCommon.Translate("开启战备状态后,所有公会成员将获得:");
        if (tInFightState)
        {
            tDesTopTitle = GameCommon.Translate("关闭战备状态后,公会成员将失去BUFF:");
        }
        SetText("des_top", tDesTopTitle);

        List<int> tBuffs = new List<int>();
        // Reads ARMS_BUFF1 through ARMS_BUFF4 and keeps only positive values; for example 3, 0, 7,
        // 0 yields two buffs, 3 and 7.
        for (int i = 1; i < 5; ++i)
        {
            int tValue = (int)CharacterGameData.Self.mRoleGuildData.mRecord["ARMS_BUFF" + i];
            if (tValue > 0)
            {
                tBuffs.Add(tValue);
            }
        }
        UIGrid tGrid = GetComponent<UIGrid>("grid");
        // The item count is set before the children are fetched so that items[i] lines up with
        // tBuffs[i].
        tGrid.MaxCount = tBuffs.Count;
        List<Transform> items = tGrid.GetChildList();
        for (int i = 0; i < tBuffs.Count; ++i)
        {
            int tId = tBuffs[i];
            GameObject tObj = items[i].gameObject;
            DataRecord tRecord = DataCenter.mStageBuffConfig.GetRecord(tId);
            if (tRecord == null)
            {
                LOG.logError("StageBufferConfig DataRecord is null >>> " + tId);
                // A buff id with no config record is logged and its grid item is left as it was.
                continue;
            }
            string tAtlas = (string)tRecord["ATLAS"];
            string tIcon = (string)tRecord["ICON"];
            GameCommon.SetUISprite(tObj, "icon", tAtlas, tIcon);

            GameCommon.SetUIText(tObj, "des_text", (string)tRecord["SHOW_HINT"]);
        }

        GameObject tDesDown = GetSub("des_down_open");
        GameObject tDesDown2 = GetSub("des_down_close");
        tDesDown.SetActiveBetter(!tInFightState);
        tDesDown2.SetActiveBetter(tInFightState);
        // Only one lower description block is active: the close block gets a colored sentence, and
        // the open block gets the daily cost.
        if (tInFightState)
        {
            String tColor = GameCommon.GetStrColorByRGB(0xE1, 0xC8, 0xF0);
            string tDesDownTitle = String.Format(GameCommon.Translate("{0}公会成员仍可使用该BUFF到今天[-]24{1}点明日将不再消耗公会资金且失去加成是否确认?"), tColor, tColor);
            GameCommon.SetUIText(tDesDown2, tDesDownTitle);
        }
        else
        {
            GameCommon.SetUIText(tDesDown, "des_1", GameCommon.Translate("需要消耗"));
            GameCommon.SetUIText(tDesDown, "des_2", GameCommon.Translate("公会资金/天"));
            GameCommon.SetUIText(tDesDown, "des_3", GameCommon.Translate("是否确认?"));
            // The cost number's color tag depends on the same capital check used for the button.
            String tColorCapitalCount = tbHasEnoughCapital ? GameCommon.GetStrColorByRGB(0xFF, 0xD2, 0x37) : GameCommon.GetStrColorByRGB(0xF0, 0x1E, 0x32);
            GameCommon.SetUIText(tDesDown, "capital_count", tColorCapitalCount + CharacterGameData.Self.mRoleGuildData.GetOpenFightCost().ToString());
        }

        return true;
    }

    public void GuildFightOkButton(NiceData data)
    {
        string tMessage = (string)data.get("MESSAGE");
        if (!String.IsNullOrEmpty(tMessage))
        {
            UI.ShowTopMessage(tMessage);
            return;
        }

        // Normal members are refused locally, before any request is sent.
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或者副会长才能操作"));
            return;
        }

        tNetEvent rEvt = Net.StartEvent("CS_StartGuildWar") as tNetEvent;
        // The request always asks for the opposite of the current open flag.
        rEvt.set("OPEN", !CharacterGameData.Self.mRoleGuildData.mbFightStateOpen);
        rEvt.mOnResponseCallBack = ((tEvent rspEvt, tEvent tEvt2) =>
        {
            // The reply's SHUTDOWNED, INWAR and FUNDS values overwrite the local guild data; FUNDS
            // is read as int and stored as uint.
            CharacterGameData.Self.mRoleGuildData.mbFightStateShutDown = (bool)rspEvt["SHUTDOWNED"];
            CharacterGameData.Self.mRoleGuildData.mbFightStateOpen = (bool)rspEvt["INWAR"];
            int nFunds = (int)rspEvt["FUNDS"];
            CharacterGameData.Self.mRoleGuildData.mCapitalCount = (uint)nFunds;

            // Shut-down is checked first, so it wins over the open flag; both shut-down and
            // not-open show the closed message.
            if (CharacterGameData.Self.mRoleGuildData.mbFightStateShutDown)
            {
                UI.ShowTopMessage(GameCommon.Translate("战备状态已关闭"));
            }
            else if (CharacterGameData.Self.mRoleGuildData.mbFightStateOpen)
            {
                UI.ShowTopMessage(GameCommon.Translate("战备状态已开启"));
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("战备状态已关闭"));
            }

            
            // The window closes only after the scale-out tween finishes.
            PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
            {
                Close();
            });

            MyGuildBaseInfoWindow tWindow = UI.GetWindow("MyGuildBaseInfoWindow") as MyGuildBaseInfoWindow;
            if (tWindow != null && tWindow.IsOpen())
            {
                tWindow.ChangeFightStateSuccess();
            }
        });

        rEvt.Start();
    }
}
