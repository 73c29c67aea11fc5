/*
 * Holds the player role's base stats and pushes each change out to the UI and the local event bus.
 * Server updates arrive in UpdateRoleData: only the keys present in the packet are applied, and
 * each is written through a property or field. Many of the setters refresh open windows or fire
 * events themselves. SetRoleBaseData must run first, because it scans the config tables to set the
 * caps that the level, VIP level and gold-mine level setters clamp to.
 */
using System;
public class RoleBaseData
{
	public int mDBID;
	public int mOccupation = 1;
	public int mOccupationLevel = 1;
	public string mName;
	public int mGold;
	public int mDiamond;
	public int mBuyDiamond;
	public int mForgePoint;
	public int mGender;
	public int mTreasureMapCount;
	public int mPowerBuyCount;
	public int mHornorPoint;
	public Action OnHornorChange;
	public Action OnDiamondChange;
	public Action OnGoldChange;
	public Action OnLevelChange;
	public Action OnVipLevelChange;
	public Action OnSkillPointChange;
	public Action OnFriendlyPointChange;
	/// <summary>
	/// Backing store for mLevel. It starts at 0, which the setter treats as "never set" and uses to
	/// skip UI and sound effects on the first assignment.
	/// </summary>
	int level;
	private int maxLevel = 200;
	int levelExp;
	int vipLevel;
	public int mVipMaxLevel = 15;
	public int mVipLevelExp;
	int skillPoint;
	int talentPoint;
	int friendlyPoint;
	int totalFriendlyPoint;
	int weekFriendlyPoint;
	/// <summary>
	/// Upper bound for mGoldMineLevel. It stays 0 until InitMaxGoldMineLevel runs.
	/// </summary>
	private int mMaxGoldMineLeve;
	private int goldMineLevel;
	public int mGoldMineExp;
	public int mGoldMineCount;
	public int mLastLeaveGuildTime;
	public int mGuildTotalContribution;
	public bool mbGuildSign; //是否签到
	public int mGuildDonate; //今日捐赠次数
	public int mRoleCreateTime;
	int mailcount;
	public int mLoginDay;
	#region Variable define

	public int mMaxLevel
	{
		get
		{
			return maxLevel;
		}
	}

	public int mLevel
	{
		get
		{
			return level;
		}

		set
		{
			// Clamping can leave level unchanged even though value differs. For example, at level
			// 200 with maxLevel 200, setting 201 keeps 200. Talents are still recomputed and the
			// sound still plays, but the main window's level label is skipped by the check inside.
			if (level != value)
			{
				int prevLevel = level;
				level = Math.Min(maxLevel, value);

				// A previous level of 0 means this is the first load, so the talent, UI and
				// upgrade-sound effects are not run.
				if (prevLevel != 0)
				{
					//计算天赋树
					CharacterGameData.Self.mRoleTalentData.InitTalentActiveByCharacterLevel();

					//显示界面设置level数
					CommonBattleWindow.Self.SetCurRoleLevel();
					MainWindow mainWin = UI.GetWindow("MainWindow") as MainWindow;
					if (mainWin != null && mainWin.IsOpen())
					{
						if (level != prevLevel)
						{
							mainWin.SetCurRoleLevel();
						}
						if (CharacterGameData.Self.mRoleTitleData.HaveEmptySoltAndNotUseTitle())
						{
							mainWin.VisibleTrueNewIcon("title_button");
						}
						if (CharacterGameData.Self.mRoleTalentData.HaveNewTalentUpgrade())
						{
							mainWin.VisibleTrueNewIcon("talent_button");
						}
						if (CharacterGameData.Self.mRolePetData.CanFeed())
						{
							mainWin.VisibleTrueNewIcon("pet_button");
						}
					}
					int soundID = (int)DataCenter.mGlobalConfig.GetData("UpgradeChar", "VALUE");
					Sound.PlayAudioInMainCamera(soundID, "_UpgradeChar");
				}
			}
		}
	}

	public int mLevelExp
	{
		get
		{
			return levelExp;
		}

		set
		{
			if (levelExp != value)
			{
				levelExp = value;

				//显示界面设置exp数
				CommonBattleWindow.Self.SetRoleExpLabel();
				MainWindow mainWin = UI.GetWindow("MainWindow") as MainWindow;
				if (mainWin != null && mainWin.IsOpen())
				{
					mainWin.SetRoleExpLabel();
				}
			}
		}
	}

	public int mCurNeedExp
	{
		get
		{
			// Reads the LEVEL_EXP column of the level table for the current level, so the value
			// changes as soon as mLevel changes.
			return (int)DataCenter.mLevelExp.GetData(level, "LEVEL_EXP");
		}
	}

	public int mVipLevel
	{
		get
		{
			return vipLevel;
		}
		set
		{
			// The cap is mVipMaxLevel, which InitMaxVipLevel may raise above its default of 15.
			vipLevel = Math.Min(mVipMaxLevel, value);
		}
	}

	public int mSkillPoint
	{
		get
		{
			return skillPoint;
		}
		set
		{
			skillPoint = value;

			// Runs on every assignment, even when the value is unchanged, so the skill red dot is
			// refreshed after each server update that carries SP.
			MainWindow.CallActionOnce(delegate(MainWindow mainWin)
			{
				mainWin.RefreshSkillRedPoint();
			});
		}
	}

	public int mTalentPoint
	{
		get
		{
			return talentPoint;
		}
		set
		{
			talentPoint = value;
		}
	}

	public int mFriendlyPoint
	{
		get
		{
			return friendlyPoint;
		}
		set
		{
			friendlyPoint = value;
		}
	}

	public int mtotalFriendlyPoint
	{
		get
		{
			return totalFriendlyPoint;
		}
		set
		{
			totalFriendlyPoint = value;
		}
	}

	public int mWeekFriendlyPoint
	{
		get
		{
			return weekFriendlyPoint;
		}
		set
		{
			weekFriendlyPoint = value;
		}
	}

	public int mProfession
	{
		get
		{
			// Packs class and branch into one number. For example, occupation 3 with branch 2
			// gives 302.
			return mOccupation * 100 + mOccupationLevel;
		}
	}

	public int mGoldMineLevel
	{
		get
		{
			return goldMineLevel;
		}

		set
		{
			// Clamps to the range 1 to mMaxGoldMineLeve. Before InitMaxGoldMineLevel has run, that
			// upper bound is 0.
			goldMineLevel = UnityEngine.Mathf.Clamp(value, 1, mMaxGoldMineLeve);
		}

	}

	#endregion

	public void SetRoleBaseData(object param)
	{
		//设置最大等级
		InitMaxLevel();
		//设置最大vip等级
		InitMaxVipLevel();
		InitMaxGoldMineLevel();
	}

	/// <summary>
	/// Walks level ids from 1 until the first missing record, so maxLevel is the last id in the
	/// unbroken run. If records 1 to 80 exist, maxLevel becomes 80, and a gap at 50 would give 49.
	/// </summary>
	void InitMaxLevel()
	{
		for (int i = 1; i < int.MaxValue; i++)
		{
			if (DataCenter.mLevelExp.GetRecord(i) == null)
			{
				maxLevel = i - 1;
				break;
			}
		}
	}

	void InitMaxVipLevel()
	{
		DataTable.DataRecord record = null;
		for(int i = 1; i < Int32.MaxValue; i++)
		{
			record = DataCenter.mVIPConfig.GetRecord(i);
			if(record != null)
			{
				// Keeps the larger of the current cap and each row's VIP_LEVEL, so the cap can
				// only grow from its starting value.
				mVipMaxLevel = Math.Max(mVipMaxLevel, (int)record["VIP_LEVEL"]);
			}
			else
			{
				break;
			}
		}
	}

	void InitMaxGoldMineLevel()
	{
		for (int i = 1; i < int.MaxValue; i++)
		{
			if (DataCenter.mGoldMineLevelConfig.GetRecord(i) == null)
			{
				mMaxGoldMineLeve = i - 1;
				break;
			}
		}
	}

	public int GetNeedVipExp(int vipLevel)
	{
		// The VIP threshold is read from the VIP_EXP column of the character level table, keyed by
		// VIP level.
		return (int)DataCenter.mLevelExp.GetData(vipLevel, "VIP_EXP");
	}

	/// <summary>
	/// Each key is optional; absent keys leave their stat untouched. LEVEL is applied before EXP,
	/// so when both arrive, the level label is refreshed before the experience label.
	/// </summary>
	public void UpdateRoleData(NiceData data)
	{
		if(NiceDataHaveValue(data,"GOLD"))
		{
			mGold = (int)data.get("GOLD");
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_GOLD_CHANGED, mGold);
			if(OnGoldChange != null)
			{
				OnGoldChange();
			}
		}
		
		if(NiceDataHaveValue(data,"DIAMOND"))
		{
			int tmp = (int)data.get("DIAMOND");
			mDiamond = (int)tmp;
			if(OnDiamondChange != null)
			{
				OnDiamondChange();
			}
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_DIAMOND_CHANGED, mDiamond);

			VIPRechargeWindow vipWin = UI.GetWindow("VIPRechargeWindow") as VIPRechargeWindow;
			if (vipWin != null && vipWin.IsOpen())
			{
				vipWin.Refresh(null);
			}
		}

		if(NiceDataHaveValue(data, "HORNOR_POINT"))
		{
			int tmp = (int)data.get("HORNOR_POINT");
			mHornorPoint = tmp;
			if(OnHornorChange != null)
			{
				OnHornorChange();
			}
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_HORNOR_POINT_CHANGED, tmp);
		}

		if(NiceDataHaveValue(data,"SP"))
		{
			mSkillPoint = (int)data.get("SP");
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_SKILL_POINT_CHANGED, mSkillPoint);
		}

		if(NiceDataHaveValue(data,"PTP"))
		{
			mTalentPoint = (int)data.get("PTP");
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_PRESTIGE_POINT_CHANGED, mTalentPoint);
		}

		if (NiceDataHaveValue(data, "TOTAL_FPADD"))
		{
			mtotalFriendlyPoint = (int)data.get("TOTAL_FPADD");
		}

		if (NiceDataHaveValue(data, "WEEK_FPADD"))
		{
			mWeekFriendlyPoint = (int)data.get("WEEK_FPADD");
		}

		if (NiceDataHaveValue(data, "FRIEND_POINT"))
		{
			mFriendlyPoint = (int)data.get("FRIEND_POINT");
		}

		if(NiceDataHaveValue(data,"LEVEL"))
		{
			int prev = mLevel;
			mLevel = (int)data.get("LEVEL");
			// The level-up event fires only on a real change and only if no event with the same
			// level is already queued. Guide.OnLevelUp is called whenever LEVEL is present,
			// changed or not.
			if (prev != mLevel)
			{
				long eventValue = mLevel;//目前仅仅用于新手引导，事件检测的条件从小往大，数据应该从小往大。
				if (!ClientLocalMessages.GameLogicEventMessage.IsEventExists(ClientLocalMessages.LocalEventType.CHAR_LEVELUP, eventValue))
				{
					ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_LEVELUP, eventValue);
				}
			}
			Guide.OnLevelUp(mLevel);
		}

		if(NiceDataHaveValue(data,"EXP"))
		{
			mLevelExp = (int)data.get("EXP");
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_EXP_CHANGED, mLevelExp);
		}
		if(NiceDataHaveValue(data,"VIP_EXP"))
		{
			mVipLevelExp = (int)data.get("VIP_EXP");
		}
		if(NiceDataHaveValue(data,"VIP_LEVEL"))
		{
			mVipLevel = (int)data.get("VIP_LEVEL");
			ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_VIP_LEVEL_CHANGED, mVipLevel);
		}
		if(NiceDataHaveValue(data,"OCCUPATION"))
		{
			mOccupation = (int)data.get("OCCUPATION");
			// The server sends the combined value, for example 302. The event carries 302, while
			// mOccupation keeps 302 / 100 = 3. mOccupationLevel is not touched here.
			int prevEvent = mOccupation;
			mOccupation /= 100;//职业和职业分支需要分开，策划要求这样
			if (!ClientLocalMessages.GameLogicEventMessage.IsEventExists(ClientLocalMessages.LocalEventType.CHAR_OCCUPATION_CHANGED, prevEvent))
			{
				ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_OCCUPATION_CHANGED, prevEvent);
			}
		}
		if (NiceDataHaveValue(data, "GUILD_CONTRIBUTION_LEFT")) //公会贡献
		{
			mGuildTotalContribution = (int)data.get("GUILD_CONTRIBUTION_LEFT");
		}
		if (NiceDataHaveValue(data, "GUILD_SIGNED")) //公会签到
		{
			mbGuildSign = (bool)data.get("GUILD_SIGNED");
		}
		if (NiceDataHaveValue(data, "GUILD_DONATE")) //公会捐献
		{
			mGuildDonate = (int)data.get("GUILD_DONATE");
		}
		if (NiceDataHaveValue(data, "TEAM_ID")) //组队id
		{
			int teamID = (int)data.get("TEAM_ID");
			CharacterGameData.Self.mRoleTroopData.mTeamID = teamID;
			// A team id of 0 means the role left its team. The troop data is cleared, the main
			// window's member info is refreshed, and an open troop window is replaced by the main
			// window.
			if (teamID == 0)
			{
				//退出队伍，更新
				CharacterGameData.Self.mRoleTroopData.LevelTroop();
				MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
				if (win != null && win.IsOpen())
				{
					win.SetMemeberInfo();
				}
				MyTroopWindow my = UI.GetWindow("MyTroopWindow") as MyTroopWindow;
				if (my != null && my.IsOpen())
				{
					UI.CloseWindow("MyTroopWindow");
					UI.OpenWindow("MainWindow");
				}
			}
		}
		if (NiceDataHaveValue(data, "TREASURE_MAP_COUNT"))
		{
			mTreasureMapCount = (int)data.get("TREASURE_MAP_COUNT");
		}
	}

	private bool NiceDataHaveValue(tNiceData data, string key)
	{
		bool bDirty = false;
		object value;
		// Only reports whether the key exists in the packet; the value read here is discarded and
		// each caller fetches it again with get.
		bDirty = data.getData(key, out value);
		return bDirty;
	}

	public int mMailCount
	{
		get
		{
			return mailcount;
		}
		set
		{
			// Negative counts are ignored and the previous count is kept.
			if (value >=0 )
			{
				mailcount = value;
			}
		}
	}

	public bool CanAddGuild()
	{
		// Leaving a guild blocks rejoining only until the next 4:00 boundary after leaving, and
		// only while less than 24 hours have passed. For example, leaving at 23:00 and trying at
		// 03:00 the next day is refused, but trying at 05:00 is allowed. Leaving at 02:00 allows
		// rejoining from 04:00 the same day.
		if (CommonParam.NowServerTime() - mLastLeaveGuildTime < 3600*24)
		{
			DateTime nowT = GameCommon.NowServerDateTime();    //现在时间
			DateTime lastT = GameCommon.TotalSeconds2DateTime(mLastLeaveGuildTime);    //上次离开公会时间
			DateTime curTimeOfDay = new DateTime(nowT.Year,nowT.Month,nowT.Day,4,0,0);  //现在几点4点
			if(nowT.Day == lastT.Day)
			{
				if (nowT < curTimeOfDay || lastT >= curTimeOfDay)   //当前时间未到4点或者上次离开已经过了4点
					return false;
			}
			else     //跨天
			{
				DateTime lastTimeOfDay = new DateTime(lastT.Year,lastT.Month,lastT.Day,4,0,0);
				// A refusal here needs both conditions: the role left after 4:00 on its leave day,
				// and today's 4:00 has not yet arrived.
				if(lastT >= lastTimeOfDay && nowT < curTimeOfDay)
					return false;
			}
		}
		return true;
	}

	public bool IsNotMaxVipLevel()
	{
		return mVipLevel < mVipMaxLevel;
	}

}
