/*
 * Announces that a member left the guild, then reloads guild data and redraws
 * MyGuildMemberInfoWindow if it is open.
 */
using Logic;

internal class SC_LeaveGuild : CEvent
{
	public SC_LeaveGuild()
	{
	}

	public override bool _DoEvent()
	{
		int playerID = (int)base.get("ID");
		string playerName = (string)base.get("NAME");
		UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’离开公会"), playerName));
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent response, tEvent request) => {
			tWindow window = UI.GetWindow("MyGuildMemberInfoWindow");
			if (window != null && window.IsOpen())
			{
				window.Refresh(null);
			}
		});
		return true;
	}
}
