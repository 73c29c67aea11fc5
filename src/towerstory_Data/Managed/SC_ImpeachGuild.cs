using Logic;

internal class SC_ImpeachGuild : CEvent
{
	public SC_ImpeachGuild()
	{
	}

	public override bool _DoEvent()
	{
		int num = (int)base.get("ID");
		string str = (string)base.get("NAME");
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent lhs1, tEvent lhs2) => {
			bool mDBID = CharacterGameData.Self.mRoleBaseData.mDBID == num;
			if (!mDBID)
			{
				UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 请求弹劾会长"), str));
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
