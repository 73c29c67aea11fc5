/*
 * Ends the guild battle by updating guild data, showing a message, opening the settlement window
 * with this event's data and notifying an open battle window.
 */
using Logic;

internal class SC_NotifyGuildBattleActivityStop : CEvent
{
	public SC_NotifyGuildBattleActivityStop()
	{
	}

	public override bool _DoEvent()
	{
		CharacterGameData.Self.mRoleGuildData.GuildBattleOver();
		UI.ShowTopMessage(GameCommon.Translate("本次公会战结束!"));
		UI.OpenWindow("GuildBattleSettlementWindow", getData());
		GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
		if (window != null && window.IsOpen())
		{
			window.BattleOver();
		}
		return true;
	}
}
