/*
 * Reloads guild data, ends an open GuildImpeachWindow and reports whether the impeachment
 * succeeded. The leader and impeacher names are read before the reload, so the message uses them
 * as they were before the data changed.
 */
using Logic;

internal class SC_ImpeachResult : CEvent
{
	public SC_ImpeachResult()
	{
	}

	public override bool _DoEvent()
	{
		bool success = (bool)base.get("RESULT");
		string leaderName = CharacterGameData.Self.mRoleGuildData.mLeaderName;
		string impeacherName = CharacterGameData.Self.mRoleGuildData.mImpeachName;
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent response, tEvent request) => {
			GuildImpeachWindow window = UI.GetWindow("GuildImpeachWindow") as GuildImpeachWindow;
			if (window != null && window.IsOpen())
			{
				window.ImpeachTimeOver(null);
			}
			object[] formatArgs = new object[] { impeacherName, leaderName };
			UI.ShowTopMessage(string.Format((!success ? GameCommon.Translate("{0} 弹劾会长失败") : GameCommon.Translate("{0} 弹劾会长成功,继承会长职位。 原会长 {1} 降为普通会员")), formatArgs));
		});
		return true;
	}
}
