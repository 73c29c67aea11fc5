/*
 * Handles a member being removed from the guild.
 */
using Logic;

internal class SC_KickGuildMember : CEvent
{
	public SC_KickGuildMember()
	{
	}

	public override bool _DoEvent()
	{
		int memberId = (int)base.get("ID");
		bool isSelf = CharacterGameData.Self.mRoleBaseData.mDBID == memberId;
		if (isSelf)
		{
			// When the kicked member is the player, the guild data is cleared and replaced with a
			// new empty RoleGuildData. An open MyGuildWindow then gives way to MainWindow.
			CharacterGameData.Self.mRoleGuildData.Clear();
			CharacterGameData.Self.mRoleGuildData = null;
			CharacterGameData.Self.mRoleGuildData = new RoleGuildData();
			tWindow window = UI.GetWindow("MyGuildWindow");
			if (window != null && window.IsOpen())
			{
				window.Close();
				UI.OpenWindow("MainWindow");
			}
			UI.ShowTopMessage(GameCommon.Translate("你被踢出公会"));
		}
		else
		{
			string memberName = (string)base.get("NAME");
			UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’被剔除公会"), memberName));
			// For another member, the message shows at once, but the member list redraws only
			// after the guild data has been reloaded.
			CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent response, tEvent request) => {
				tWindow window = UI.GetWindow("MyGuildMemberInfoWindow");
				if (window != null && window.IsOpen())
				{
					window.Refresh(null);
				}
			});
		}
		return true;
	}
}
