using Logic;

internal class DC_NotifyGuildBattleState : CEvent
{
	public DC_NotifyGuildBattleState()
	{
	}

	public override bool _DoEvent()
	{
		GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
		if (window == null || !window.IsOpen())
		{
			return false;
		}
		int num = (int)base.get("STATE");
		bool _IS_MONSTER = (bool)base.get("IS_MONSTER");
		if (!_IS_MONSTER)
		{
			int num1 = (int)base.get("GUILD_ID");
			int num2 = CharacterGameData.Self.mRoleGuildData.mID;
			bool flag = num1 == num2;
			string str = (string)base.get("TOWER_INDEX");
			if (flag)
			{
				GuildBattleTowerData guildBattleTowerDatum = CharacterGameData.Self.mRoleGuildData.ChangeTowerState(str, num);
				GuildBattleSelfTowerWindow selfTowerWindow = UI.GetWindow("GuildBattleSelfTowerWindow") as GuildBattleSelfTowerWindow;
				if (selfTowerWindow != null && selfTowerWindow.IsOpen() && guildBattleTowerDatum != null)
				{
					selfTowerWindow.RefreshAgain(guildBattleTowerDatum);
				}
			}
			else
			{
				GuildBattleTowerData guildBattleTowerDatum1 = window.ChangeEnemyTowerState(str, num);
				GuildBattleEnemyTowerWindow enemyTowerWindow = UI.GetWindow("GuildBattleEnemyTowerWindow") as GuildBattleEnemyTowerWindow;
				if (enemyTowerWindow != null && enemyTowerWindow.IsOpen() && guildBattleTowerDatum1 != null)
				{
					enemyTowerWindow.RefreshAgain(guildBattleTowerDatum1);
				}
			}
			window.ShowAllTowersInfo();
		}
		else
		{
			int num3 = (int)base.get("TOWER_INDEX");
			GuildBattleUIMonsterData guildBattleUIMonsterDatum = window.ChangeMonsterState(num3, num);
			GuildBattleMonsterShowWindow monsterShowWindow = UI.GetWindow("GuildBattleMonsterShowWindow") as GuildBattleMonsterShowWindow;
			if (guildBattleUIMonsterDatum != null && monsterShowWindow != null && monsterShowWindow.IsOpen())
			{
				monsterShowWindow.RefreshAgain(guildBattleUIMonsterDatum);
			}
		}
		return base._DoEvent();
	}
}
