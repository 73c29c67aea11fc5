using Logic;

internal class SC_GuildInviteMember : CEvent
{
	public SC_GuildInviteMember()
	{
	}

	public override bool _DoEvent()
	{
		string str = (string)base.get("PLAYER_NAME");
		if (CharacterGameData.Self.mRoleGuildData.HaveGuild() || !(GameScene.Self is TownScene))
		{
			UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’邀请你加入公会"), str));
		}
		else
		{
			int num = (int)base.get("PLAYER_ID");
			int num1 = (int)base.get("LEVEL");
			int num2 = (int)base.get("OCCUPATION");
			int num3 = (int)base.get("HEAD");
			string professionNameByEnum = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)num2);
			string strColorByRGB = GameCommon.GetStrColorByRGB(245, 175, 15);
			object obj = num1;
			strColorByRGB = string.Concat(strColorByRGB, string.Format("Lv.{0} {1}", obj, professionNameByEnum));
			string str1 = string.Format(GameCommon.Translate("玩家‘{0}’邀请你加入公会"), str);
			UI.OpenAutoTweenMessageWindow((CHAR_PROFESSION)num2, (bool isOk) => this.RefuseJoinTroop(!isOk, num), eAutoTweenType.eInviteTeam, num3, new string[] { str, strColorByRGB, str1 });
		}
		return true;
	}

	private void RefuseJoinTroop(bool isRefuse, int playerID)
	{
		tNetEvent tNetEvent = Net.StartEvent("CS_GuildAcceptInvite") as tNetEvent;
		tNetEvent.mOnResponseCallBack = (tEvent responseEvt, tEvent evt) => {
			if (!isRefuse)
			{
				int num = (int)responseEvt.get("GUILD_ID");
				if (num <= 0)
				{
					UI.ShowTopMessage(GameCommon.Translate("申请成功,等待队长同意"));
				}
				else
				{
					UI.ShowTopMessage(GameCommon.Translate("申请加入公会成功"));
					tWindow window = UI.GetWindow("GuildListWindow");
					if (window != null && window.IsOpen())
					{
						window.Close();
						UI.OpenWindow("MyGuildWindow");
					}
				}
			}
		};
		tNetEvent.@set("IS_REFUSE", (!isRefuse ? 0 : 1));
		tNetEvent.@set("PLAYER_ID", playerID);
		tNetEvent.Start();
	}
}
