/*
 * Drives the in-battle PVP display: the opponent's HP readout and the match timers. StartReady
 * fades the black mask, and half a second later _StartReady starts a one-second countdown in
 * UpdateStartTime. On its fourth tick that method starts the scene and hands over to
 * UpdateBattleTime, which counts the TIME_LIMIT config value down to zero and stops the scene.
 * InitStart must run before SetPlayerHpLabel so that the maximum HP is known, and mRoleCurHp
 * caches the last HP shown so later updates can animate from it.
 */
using UnityEngine;
using DataTable;
using Logic;
using Utility;

class PVPBattle : tWindow
{
	protected int mStartTime;
	const float mcMaxChangeSeconds = 1f;
	/// <summary>
	/// -1 means no HP has been shown yet, so the next update writes the label directly instead of
	/// animating.
	/// </summary>
	private int mRoleCurHp = -1;
	private int mRoleMaxHp;
	private UILabel mRoleCurHpLabel;
	private UISlider mRoleHpSlider;

	/// <summary>
	/// Handle of the running battle-timer update; it is finished before a new one is created and on
	/// close, so an old timer does not keep ticking.
	/// </summary>
	private Logic.tEvent mUpdateTimeEvent = null;

    private int mTime;

	/// <summary>
	/// 创建游戏中的窗口
	/// </summary>
	public override void OnOpen()
	{
		mRoleCurHpLabel = GetComponent<UILabel>("other_cur_hp_label");
		mRoleHpSlider = GetComponent<UISlider>("other_hp_bar");
		SetVisible("ready_icon_fight", false);
		for (int i = 1; i <= 3; ++i)
		{
			GameObject iconNode = GetSub("ready_icon_" + i.ToString());
			if (iconNode != null)
			{
				iconNode.SetActiveBetter(false);
			}
		}
		if (mUpdateTimeEvent != null)
		{
			mUpdateTimeEvent.Finish();
		}
		// The label starts at the full TIME_LIMIT, before any countdown runs.
		SetText("time", GameCommon.FormatTime((float)GameScene.Self.mConfig["TIME_LIMIT"], true));
	}

    public override void OnClose()
    {
        if (mUpdateTimeEvent != null)
        {
            mUpdateTimeEvent.Finish();
        }
        mUpdateTimeEvent = null;
        mRoleCurHpLabel = null;
        mRoleHpSlider = null;
    }

	public void InitStart(PVPPlayer player)
	{
		UICommon.SetRoleHeadIcon(mGameObjUI, "other_icon", player.mProfession, player.GetUsingFashionHeadIndex(), false);
		// Resetting the cache makes the call below set the label to the current HP without an
		// animation.
		mRoleCurHp = -1;
		mRoleMaxHp = player.GetMaxHp();
		SetPlayerHpLabel(player);
		SetText("other_max_hp_label", "/" + mRoleMaxHp);
	}

	public void SetPlayerHpLabel(object pvpPlayer)
	{
		if (!IsOpen() || mRoleCurHpLabel == null || mRoleHpSlider == null)
		{
			return;
		}
		PVPPlayer player = pvpPlayer as PVPPlayer;
		if (player == null)
		{
			return;
		}
		int curHp = player.GetHp();
		if (curHp < 0)
		{
			curHp = 0;
		}
		// On the first update, or when HP is unchanged, the text is set directly. At full HP any
		// running animation is stopped and the bar is snapped to full.
		if (mRoleCurHp < 0 || curHp == mRoleCurHp)
		{
			mRoleCurHpLabel.text = curHp.ToString();
			if (curHp == mRoleMaxHp)
			{
				ChangeHpHelp comp = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
				if (comp != null)
				{
					comp.Stop();
				}
				mRoleHpSlider.value = 1f;
			}
		}
		else
		{
			// When HP has changed, the label and bar animate from the cached value to the new one.
			// For example, max 1000, cached 800 and new 650 pass (1000, 800, 650, 1s) to
			// StarChange.
			ChangeHpHelp comp = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
			if (comp == null)
			{
				comp = mRoleCurHpLabel.gameObject.AddComponent<ChangeHpHelp>();
			}
			comp.StarChange(mRoleHpSlider.gameObject, mRoleMaxHp, mRoleCurHp, curHp, mcMaxChangeSeconds);
		}
		mRoleCurHp = curHp;
	}

	public void StartReady()
	{
		BlackMaskAlphaAnim();
	}

	private void BlackMaskAlphaAnim()
	{
		TweenAlpha alphaAnim = GetComponent<TweenAlpha>("black_background");
		if(alphaAnim != null)
		{
			alphaAnim.ResetToBeginning();
			alphaAnim.PlayForward();
		}
		EventCenter.WaitAction(this, "_StartReady", null, 0.5f);
	}

	public void _StartReady(object param)
	{
		StopWaitTime();
		SetVisible("pvp_battle_content", true);
		mStartTime = 0;
		EventCenter.WaitUpdate(this, "UpdateStartTime", null, 1.0f);
	}

	public bool UpdateStartTime(object p)
	{
		for (int i = 1; i <= 3; ++i)
		{
			GameObject iconNode = GetSub("ready_icon_" + i.ToString());
			if (iconNode != null)
			{
				iconNode.SetActiveBetter(false);
			}
		}
		// Tick trace: ticks 1, 2 and 3 show ready_icon_3, 2 and 1 (4 - mStartTime). Tick 4 shows
		// the fight icon, starts the scene and starts the battle timer. Tick 5 hides the fight
		// icon and returns false to end this countdown.
		++mStartTime;
		if (mStartTime > 4)
		{
			SetVisible("ready_icon_fight", false);
			return false;
		}
		else if (mStartTime > 3)
		{
			SetVisible("ready_icon_fight", true);
			GameScene.Self.Start();
			if (mUpdateTimeEvent != null)
			{
				mUpdateTimeEvent.Finish();
			}
			mUpdateTimeEvent = EventCenter.WaitUpdate(this, "UpdateBattleTime", null, 1.0f);
            mTime = (int)GameScene.Self.mConfig["TIME_LIMIT"];
			return true;
		}
		GameObject subNode = GetSub("ready_icon_" + (4 - mStartTime));
		if (subNode != null)
		{
			subNode.SetActiveBetter(true);
		}
		return true;
	}

	public bool UpdateBattleTime(object p)
	{
		// With a TIME_LIMIT of 90, the label reaches 0 on the 90th tick, the scene is stopped, and
		// false is returned.
		--mTime;
		if (mTime <= 0)
		{
			mTime = 0;
			GameScene.Self.Stop();
		}
		SetText("time", GameCommon.FormatTime(mTime, true));
		return mTime > 0;
	}
}
