/*
 * Reloads guild data, then announces a change to a member's guild position. The message depends on
 * whether the changed member is the player, whether the player was leader before the reload, and
 * whether the new position is leader, elder or neither. When leadership moves to the player or
 * away from the player, the leader-dependent icon and buttons are refreshed. The member list is
 * redrawn in every case.
 */
using Logic;

internal class SC_SetGuildPosition : CEvent
{
	public SC_SetGuildPosition()
	{
	}

	public override bool _DoEvent()
	{
		// Captured before the reload, so the branches below use the player's position as it was
		// when the change was made.
		bool wasLeader = CharacterGameData.Self.mRoleGuildData.IsLeader();
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent response, tEvent request) => {
			int memberId = (int)base.get("ID");
			int position = (int)base.get("POSITION");
			string memberName = (string)base.get("NAME");
			string guildName = CharacterGameData.Self.mRoleGuildData.mName;
			bool isSelf = CharacterGameData.Self.mRoleBaseData.mDBID == memberId;
			bool isLeader = position == (int)GUILD_POSTION.LEADER;
			bool isViceLeader = position == (int)GUILD_POSTION.ELDER;
			bool leaderChanged = false;
			if (isSelf)
			{
				if (!isLeader)
				{
					if (!isViceLeader)
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("您被免去 {0} 公会副会长"), guildName));
					}
					else
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("您已成为 {0} 公会副会长"), guildName));
					}
				}
				else
				{
					leaderChanged = true;
					UI.ShowTopMessage(string.Format(GameCommon.Translate("您已成为 {0} 公会会长"), guildName));
				}
			}
			else if (!wasLeader)
			{
				if (!isLeader)
				{
					if (!isViceLeader)
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 被免去副会长职务"), memberName));
					}
					else
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 成为公会副会长"), memberName));
					}
				}
				else
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 成为公会会长"), memberName));
				}
			}
			else if (!isLeader)
			{
				if (!isViceLeader)
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("成功免去 {0} 的副会长职务"), memberName));
				}
				else
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("成功设置 {0} 为副会长"), memberName));
				}
			}
			else
			{
				leaderChanged = true;
				UI.ShowTopMessage(string.Format(GameCommon.Translate("成功转移 {0} 为会长"), memberName));
			}
			// Set when the player became leader, or when the player as leader handed leadership to
			// someone else.
			if (leaderChanged)
			{
				MyGuildWindow window = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
				if (window != null && window.IsOpen())
				{
					window.ShowMemberButtonNewIcon();
				}
				MyGuildBaseInfoWindow myGuildBaseInfoWindow = UI.GetWindow("MyGuildBaseInfoWindow") as MyGuildBaseInfoWindow;
				if (myGuildBaseInfoWindow != null && myGuildBaseInfoWindow.IsOpen())
				{
					myGuildBaseInfoWindow.ShowButtonInfo();
				}
			}
			tWindow tWindow = UI.GetWindow("MyGuildMemberInfoWindow");
			if (tWindow != null && tWindow.IsOpen())
			{
				tWindow.Refresh(null);
			}
		});
		return true;
	}
}
