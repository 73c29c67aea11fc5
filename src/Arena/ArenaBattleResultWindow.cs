/*
 * Shows the end-of-fight result panel for an arena battle, driven by the network event passed to
 * Open. Open picks the win, fail or time-over effect from RESULT and TIME_OVER and fills the
 * reward slot. OnOpen fills the player and opponent cards. The mbShowEffect flag lets _OnTimeOver
 * first swap the finish effect for the result info and then close the window. The attack subclass
 * adds nothing, while the defense subclass keeps a won event and hands it to ArenaBattleWindow
 * when it closes.
 */
using UnityEngine;

public class tBattleResultWindow : tWindow
{
	/// <summary>
	/// False while the finish effect is showing and true once result_info is shown; _OnTimeOver
	/// reads it to choose between revealing the result and closing.
	/// </summary>
	private bool mbShowEffect = false;

	public tBattleResultWindow()
	{
	}

	/// <summary>
	/// Hook that Open calls with the computed win flag after the effect objects are set; the base
	/// version does nothing.
	/// </summary>
	public virtual void OnResult(bool bWin)
	{
	}

	public override void Open(object param)
	{
		base.Open(param);

		// Reset on every Open so a reopened window starts again from the finish-effect phase.
		this.mbShowEffect = false;
		WaitTime(1.2f);

		this.SetVisible("result_info", false);
		this.SetVisible("finish_effect", true);

		Logic.tEvent msgEvt = param as Logic.tEvent;

		if (msgEvt == null)
		{
			LOG.logError("ArenaAttackResultWindow need open param > net event");
			return;
		}
		ARENA_BATTLE_RESULT result = (ARENA_BATTLE_RESULT)(int)msgEvt["RESULT"];

		// Both success codes count as a win here, while the defense subclass recomputes win using
		// only eARENA_RESULT_SUCCEED.
		bool win = (result == ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED || result == ARENA_BATTLE_RESULT.eARENA_ATTACK_SUCCEED);

		// A time-over result replaces the win or fail effect, but win still drives the win/fail
		// panels and the reward below.
		if ((bool)msgEvt["TIME_OVER"])
		{
			this.SetVisible("win_effect", false);
			this.SetVisible("fail_effect", false);
			this.SetVisible("time_over_effect", true);
		}
		else
		{
			if (win)
			{
				this.SetVisible("win_effect", true);
				this.SetVisible("fail_effect", false);
				this.SetVisible("time_over_effect", false);
			}
			else
			{
				this.SetVisible("win_effect", false);
				this.SetVisible("fail_effect", true);
				this.SetVisible("time_over_effect", false);
			}
		}

		this.OnResult(win);
		this.SetVisible("win", win);
		this.SetVisible("fail", !win);

		int type = (int)msgEvt["REWARD_TYPE"];
		int rewardID = (int)msgEvt["REWARD_ID"];
		int rewardNum = (int)msgEvt["REWARD_NUM"];

		GameObject reward = null;

		if (win)
		{
			reward = this.GetSub("win");
		}
		else
		{
			reward = this.GetSub("fail");
		}

		if (reward != null)
		{
			// The reward is shown only when both type and count are positive; for example, type 3
			// with count 0 hides the slot.
			if (type > 0 && rewardNum > 0)
			{
				reward.SetActive(true);
				UICommon.SetResSprite(reward, "award_icon", type, rewardID);
				GameCommon.SetUIText(reward, "award_count", "+" + rewardNum.ToString());
			}
			else
			{
				reward.SetActive(false);
			}
		}
	}

	public override void OnOpen()
	{
		base.OnOpen();

		this.ShowPlayerInfo();
	}

	public void ShowPlayerInfo()
	{
		GameObject playerInfo = this.GetSub("self_info");

		if (playerInfo != null)
		{
			GameCommon.SetUIText(playerInfo, "name", CharacterGameData.Self.mRoleBaseData.mName);
			GameCommon.SetUIText(playerInfo, "level", "Lv." + CharacterGameData.Self.mRoleBaseData.mLevel.ToString());
			GameCommon.SetUIText(playerInfo, "profession", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)CharacterGameData.Self.mRoleBaseData.mProfession));
			GameCommon.SetUISpriteEx(playerInfo, "head_icon", "ArenaAtlas",( CharacterGameData.Self.mRoleBaseData.mGender == 1 ? "PVP_js_7" : "PVP_js_8" ));
		}

		GameObject otherInfo = this.GetSub("other_info");

		if (otherInfo != null)
		{
			// The opponent comes from ArenaScene.mOtherAttacker, tried first as a monster and then
			// as a role; if it is neither, the card is left untouched.
			GameMonster monster = (GameScene.Self as ArenaScene).mOtherAttacker as GameMonster;

			if (monster != null)
			{
				GameCommon.SetUIText(otherInfo, "name", (string)monster.GetConfig("NAME"));
				GameCommon.SetUIText(otherInfo, "level", string.Empty);
				GameCommon.SetUIText(otherInfo, "profession", string.Empty);
                GameCommon.SetUIVisiable(otherInfo, "head_icon", false);

            }
			else
			{
				RoleObject role = (GameScene.Self as ArenaScene).mOtherAttacker as RoleObject;

				if (role != null)
				{
					GameCommon.SetUIText(otherInfo, "name", role.mName);
					GameCommon.SetUIText(otherInfo, "level", "Lv." + role.mLevel.ToString());
					GameCommon.SetUIText(otherInfo, "profession", UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)role.mProfession));
                    GameCommon.SetUIVisiable(otherInfo, "head_icon", true);
                    GameCommon.SetUISpriteEx(otherInfo, "head_icon", "ArenaAtlas", (role.mCharGender == CHAR_GENDER.GENDER_MALE ? "PVP_js_7" : "PVP_js_8"));
				}
			}
		}
	}

	public override void _OnTimeOver()
	{
		// The first timeout reveals result_info and starts a 4-second wait, and the next timeout
		// closes the window.
		if (this.mbShowEffect)
		{
			this.Close();
		}
		else
		{
			this.mbShowEffect = true;

			this.SetVisible("result_info", true);
			this.SetVisible("finish_effect", false);

			WaitTime(4.0f);
		}
	}
}

public class ArenaAttackResultWindow : tBattleResultWindow
{
	public ArenaAttackResultWindow()
	{
	}

	public override void Open(object param)
	{
		base.Open(param);
	}

	public override void OnResult(bool bWin)
	{
	}
}

public class ArenaDefenseResultWindow : tBattleResultWindow
{
	Logic.tEvent mMsgEvent;
	public ArenaDefenseResultWindow()
	{
	}

	public override void Open(object param)
	{
		base.Open(param);
        
		Logic.tEvent msgEvt = param as Logic.tEvent;

		if (msgEvt == null)
		{
			LOG.logError("ArenaAttackResultWindow need open param > net event");
			return;
		}

		// Base Open has already drawn the panels; this override only handles the flame grid and
		// keeps the event for OnClose.
		ARENA_BATTLE_RESULT result = (ARENA_BATTLE_RESULT)(int)msgEvt["RESULT"];

		bool win = (result == ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED);

		if (win)
		{
			UIGrid grid = this.GetComponentInChildren<UIGrid>("light_grid");

			if (grid != null)
			{
				int flameCount = (int)msgEvt["FLAME_COUNT"];
                // Only counts from 0 to 5 are applied; any other value leaves the grid's MaxCount
                // as it was.
                if (flameCount >= 0 && flameCount <= 5)
				        grid.MaxCount = (int)msgEvt["FLAME_COUNT"];
			}

			// The event is kept only on a win, so only a win triggers the flame reward on close.
			this.mMsgEvent = msgEvt;
		}
	}

	public override void OnClose()
	{
		base.OnClose();

		// The stored data is passed to ArenaBattleWindow.OnNetArenaFlameReward and then cleared,
		// so a later close does not grant it again.
		if (this.mMsgEvent != null)
		{
			ArenaBattleWindow wnd = UI.GetWindow("ArenaBattleWindow") as ArenaBattleWindow;
			wnd.OnNetArenaFlameReward(this.mMsgEvent.getData());
			this.mMsgEvent = null;
		}
	}
}
