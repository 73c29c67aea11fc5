using Logic;

internal class SC_LeaveGuild : CEvent
{
	public SC_LeaveGuild()
	{
	}

	public override bool _DoEvent()
	{
		int num = (int)base.get("ID");
		string str = (string)base.get("NAME");
		UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’离开公会"), str));
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent lhs1, tEvent lhs2) => {
			tWindow window = UI.GetWindow("MyGuildMemberInfoWindow");
			if (window != null && window.IsOpen())
			{
				window.Refresh(null);
			}
		});
		return true;
	}
}
