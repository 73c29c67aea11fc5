/*
 * Reloads guild data from the server, then reacts to an impeachment of the leader. If the player
 * is the impeacher, an open GuildImpeachRuleWindow is told the vote succeeded; otherwise the
 * player sees who started it.
 */
using Logic;

internal class SC_ImpeachGuild : CEvent
{
	public SC_ImpeachGuild()
	{
	}

	public override bool _DoEvent()
	{
		int impeacherId = (int)base.get("ID");
		string impeacherName = (string)base.get("NAME");
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent response, tEvent request) => {
			bool isSelf = CharacterGameData.Self.mRoleBaseData.mDBID == impeacherId;
			if (!isSelf)
			{
				UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 请求弹劾会长"), impeacherName));
			}
			else
			{
				GuildImpeachRuleWindow window = UI.GetWindow("GuildImpeachRuleWindow") as GuildImpeachRuleWindow;
				if (window != null && window.IsOpen())
				{
					window.ImpeachVoteSuccess();
				}
			}
		});
		return true;
	}
}
