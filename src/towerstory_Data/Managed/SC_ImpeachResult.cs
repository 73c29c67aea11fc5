using Logic;

internal class SC_ImpeachResult : CEvent
{
	public SC_ImpeachResult()
	{
	}

	public override bool _DoEvent()
	{
		bool flag = (bool)base.get("RESULT");
		string str = CharacterGameData.Self.mRoleGuildData.mLeaderName;
		string str1 = CharacterGameData.Self.mRoleGuildData.mImpeachName;
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent lhs1, tEvent lhs2) => {
			GuildImpeachWindow window = UI.GetWindow("GuildImpeachWindow") as GuildImpeachWindow;
			if (window != null && window.IsOpen())
			{
				window.ImpeachTimeOver(null);
			}
			object[] objArray = new object[] { str1, str };
			UI.ShowTopMessage(string.Format((!flag ? GameCommon.Translate("{0} 弹劾会长失败") : GameCommon.Translate("{0} 弹劾会长成功,继承会长职位。 原会长 {1} 降为普通会员")), objArray));
		});
		return true;
	}
}
