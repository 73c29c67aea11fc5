/*
 * Announces that the guild battle has started and requests the guild's defence arrangement info
 * from the server.
 */
using Logic;

internal class SC_NotifyStartGuildBattleActivity : CEvent
{
	public SC_NotifyStartGuildBattleActivity()
	{
	}

	public override bool _DoEvent()
	{
		UI.ShowTopMessage(GameCommon.Translate("公会战开始"));
		tNetEvent tNetEvent = Net.StartEvent("CD_RequestGuildDefenceArrangementInfo") as tNetEvent;
		// The reply reaches GuildBattleWindow only if that window is open when the response
		// arrives; otherwise it is ignored.
		tNetEvent.mOnResponseCallBack = (tEvent respEvt, tEvent evtEvent) => {
			GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
			if (window != null && window.IsOpen())
			{
				window.BattleStart(respEvt);
			}
		};
		tNetEvent.Start();
		return true;
	}
}
