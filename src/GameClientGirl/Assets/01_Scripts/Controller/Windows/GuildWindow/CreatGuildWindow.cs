/*
 * Lets the player name and found a guild. Open reads the diamond cost from global config and shows
 * it. The OK button checks diamonds and the name, then sends CS_CreateGuild. Its response callback
 * closes this window and swaps the guild list for the player's own guild window. Open has to run
 * before the button for the cost to be set, and the button fetches the input again if OnClose has
 * cleared it.
 */
using UnityEngine;

public class CreatGuildWindow : tWindow
{
    private int mCostCount = 0;
    private UIInput mNameInput;

    public override void Init()
    {
        // Routes the named button event to CreatGuildOkButton on this window through the event
        // center instead of a direct click handler.
        Logic.EventCenter.StaticRegister("Button_creat_guild_ok_button", new WindowEventFactory(this, "CreatGuildOkButton"));

    }

    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true);

        SetText("title_label", GameCommon.Translate("请输入公会名称"));

        mNameInput = GetComponent<UIInput>("name_input");
        mNameInput.defaultText = GameCommon.Translate("点此输入...");
        // The input itself caps names at seven characters.
        mNameInput.characterLimit = 7;

        // The cost is read again on every open, so a config change takes effect the next time the
        // window opens.
        mCostCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_CREAT_COST", "VALUE");

        SetText("cost_count", mCostCount.ToString());
    }

    public override void OnClose()
    {
        mCostCount = 0;
        mNameInput = null;
    }

    /// <summary>
    /// Response callback set in CreatGuildOkButton. Close waits until the shrink animation ends,
    /// but the guild windows are swapped at once.
    /// </summary>
    private void CreatGuildSuccess(Logic.tEvent respEvt, Logic.tEvent netEvt)
    {
        UI.ShowTopMessage(GameCommon.Translate("创建公会成功"));

        PlayTweenScaleAnim(mWinPrefabName, false, () =>
            {
                Close();
            });

        UI.CloseWindow("GuildListWindow", true);
        UI.OpenWindow("MyGuildWindow");
    }

    //Btn
    public void CreatGuildOkButton(NiceData data)
    {
        // The diamond check comes before any name check, so a player short of diamonds never sees
        // name feedback.
        if (false == UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, mCostCount))
        {
            return;
        }

        if (null == mNameInput)
        {
            mNameInput = GetComponent<UIInput>("name_input");
        }

        string guildName = mNameInput.value;
        // A value equal to the placeholder text is rejected the same as an empty one.
        if (string.IsNullOrEmpty(guildName) || guildName == mNameInput.defaultText)
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入公会名字"));
            return;
        }

        // guildName is passed by ref, so the checker may rewrite it, and the possibly changed
        // value is the one sent to the server.
        if (UICommon.CheckSensitiveCharacter(ref guildName))
        {
            UI.ShowTopMessage(GameCommon.Translate("输入的公会名字非法"));
            return;
        }

        tNetEvent Evt = Net.StartEvent("CS_CreateGuild") as tNetEvent;
        Evt.mOnResponseCallBack = CreatGuildSuccess;
        Evt.set("NAME", guildName);

        Evt.Start();
    }
}
