/*
 * Handles a guild invitation. A player who is already in a guild, or who is outside town, only
 * sees a top message. Otherwise a popup shows the inviter's head icon, name, level and profession,
 * and the answer goes back through RefuseJoinTroop.
 */
using Logic;

internal class SC_GuildInviteMember : CEvent
{
	public SC_GuildInviteMember()
	{
	}

	public override bool _DoEvent()
	{
		string playerName = (string)base.get("PLAYER_NAME");
		if (CharacterGameData.Self.mRoleGuildData.HaveGuild() || !(GameScene.Self is TownScene))
		{
			UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’邀请你加入公会"), playerName));
		}
		else
		{
			int playerId = (int)base.get("PLAYER_ID");
			int level = (int)base.get("LEVEL");
			int occupation = (int)base.get("OCCUPATION");
			int headIndex = (int)base.get("HEAD");
			string professionNameByEnum = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)occupation);
			string strColorByRGB = GameCommon.GetStrColorByRGB(245, 175, 15);
			strColorByRGB = string.Concat(strColorByRGB, string.Format("Lv.{0} {1}", level, professionNameByEnum));
			string inviteText = string.Format(GameCommon.Translate("玩家‘{0}’邀请你加入公会"), playerName);
			// The popup reports acceptance, so isOk is negated to form the refuse flag.
			UI.OpenAutoTweenMessageWindow((CHAR_PROFESSION)occupation, (bool isOk) => this.RefuseJoinTroop(!isOk, playerId), eAutoTweenType.eInviteTeam, headIndex, new string[] { playerName, strColorByRGB, inviteText });
		}
		return true;
	}

	private void RefuseJoinTroop(bool isRefuse, int playerID)
	{
		// Sends CS_GuildAcceptInvite with IS_REFUSE 1 for refusal and 0 for acceptance. The
		// response is handled only on acceptance. A GUILD_ID of 0 or less means the request awaits
		// approval. A positive id means the player joined, and an open GuildListWindow is replaced
		// by MyGuildWindow.
		tNetEvent tNetEvent = Net.StartEvent("CS_GuildAcceptInvite") as tNetEvent;
		tNetEvent.mOnResponseCallBack = (tEvent responseEvt, tEvent evt) => {
			if (!isRefuse)
			{
				int guildId = (int)responseEvt.get("GUILD_ID");
				if (guildId <= 0)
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
