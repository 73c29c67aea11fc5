/*
 * Applies a server update to the state of one guild battle tower or monster while
 * GuildBattleWindow is open, then refreshes the detail window that shows that target. Updates to
 * the player's own guild towers go into RoleGuildData, and updates to enemy towers go into
 * GuildBattleWindow. TOWER_INDEX is read as a string for towers but as an int for monsters.
 */
using Logic;

internal class DC_NotifyGuildBattleState : CEvent
{
	public DC_NotifyGuildBattleState()
	{
	}

	public override bool _DoEvent()
	{
		GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
		// When the battle window is not open, the event returns false and the state is not applied
		// anywhere.
		if (window == null || !window.IsOpen())
		{
			return false;
		}
		int state = (int)base.get("STATE");
		bool isMonster = (bool)base.get("IS_MONSTER");
		if (!isMonster)
		{
			int guildId = (int)base.get("GUILD_ID");
			int selfGuildId = CharacterGameData.Self.mRoleGuildData.mID;
			bool isSelfGuild = guildId == selfGuildId;
			string towerIndex = (string)base.get("TOWER_INDEX");
			if (isSelfGuild)
			{
				GuildBattleTowerData selfTowerData = CharacterGameData.Self.mRoleGuildData.ChangeTowerState(towerIndex, state);
				GuildBattleSelfTowerWindow selfTowerWindow = UI.GetWindow("GuildBattleSelfTowerWindow") as GuildBattleSelfTowerWindow;
				if (selfTowerWindow != null && selfTowerWindow.IsOpen() && selfTowerData != null)
				{
					selfTowerWindow.RefreshAgain(selfTowerData);
				}
			}
			else
			{
				GuildBattleTowerData enemyTowerData = window.ChangeEnemyTowerState(towerIndex, state);
				GuildBattleEnemyTowerWindow enemyTowerWindow = UI.GetWindow("GuildBattleEnemyTowerWindow") as GuildBattleEnemyTowerWindow;
				if (enemyTowerWindow != null && enemyTowerWindow.IsOpen() && enemyTowerData != null)
				{
					enemyTowerWindow.RefreshAgain(enemyTowerData);
				}
			}
			// Redraws every tower after either kind of tower update; the monster branch skips
			// this.
			window.ShowAllTowersInfo();
		}
		else
		{
			int monsterPos = (int)base.get("TOWER_INDEX");
			GuildBattleUIMonsterData monsterData = window.ChangeMonsterState(monsterPos, state);
			GuildBattleMonsterShowWindow monsterShowWindow = UI.GetWindow("GuildBattleMonsterShowWindow") as GuildBattleMonsterShowWindow;
			if (monsterData != null && monsterShowWindow != null && monsterShowWindow.IsOpen())
			{
				monsterShowWindow.RefreshAgain(monsterData);
			}
		}
		return base._DoEvent();
	}
}
