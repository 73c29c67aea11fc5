/*
 * Reuses the whole victory-window flow for the guild battle loss screen; because Init does not
 * call the base Init, only the loss screen's town button is bound, to the inherited GotoTownButton
 * handler.
 */
using UnityEngine;
using Logic;
using DataTable;

/// <summary>
/// 公会战失败窗口
/// </summary>
public class GuildBattleSingleFailWindow : GuildBattleSingleWinWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_bagttle_fail_goto_town_button", new WindowEventFactory(this, "GotoTownButton"));
    }
}
