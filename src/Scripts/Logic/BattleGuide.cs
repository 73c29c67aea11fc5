/*
 * Runs scripted battle-tutorial steps, called guide flags, that each read their settings from a
 * config record and from the flag object's own data. The public `Awake` path runs in this order:
 * show a mask, optionally walk the player to the flag, wait out any deferral, then check or poll
 * the wake conditions before `AwakeFunc` applies the configured mask, message, pause, movement
 * lock and facing. After that, each subclass's `_Awake` polls the player's current action, events
 * or monsters; it sets `mIsCanDone` and calls `Use` on the flag object when its goal is met.
 * `Done` and `OnDestroy` stop the pending waits and undo the pause, lock and mask. The static
 * `BattleGuide` class tracks the current area and settled state, and it forwards battle events to
 * a local message channel.
 */
using System;
using UnityEngine;


/// <summary>
/// Base for every guide flag; `InitConfig` must run before `UpdateObjectCfg`, because the latter
/// only falls back to the object's `DEFERRED_TIME` when the record gave no deferral.
/// </summary>
public abstract class GuideFlagFunction
{
	public int mAwakeMessageId;
	public int mFinishMessageId;
	public bool mIsFlexable;
	public int mResetPosX;
	public int mResetPosY;

	/// <summary>
	/// Default of 3 until `InitConfig` overwrites it; `AwakeFunc` reads `AWAKE_MSG_TIME` from the
	/// record again instead of using this field.
	/// </summary>
	public int mAwakeMessageShowTime = 3;

	public bool mAwakeOnStart = false;
	
	protected DataTable.DataRecord mActionGuideConfig = null;
	
	protected GuideHelpForBattle mGuideHelp = new GuideHelpForBattle();

	/// <summary>
	/// Reset on awakening; the attack guide uses it as the earliest time an `ATTACK` event may
	/// count.
	/// </summary>
	protected System.DateTime mGuideTime = System.DateTime.Now;

	/// <summary>
	/// Handles are kept so `Done` and `OnDestroy` can stop the pending waits; `IsCanDone` also
	/// refuses while the deferral handle is set.
	/// </summary>
	protected Coroutine mDeferWaitEvent;
	protected Coroutine mLifeWaitEvent;
	
	protected float mDeferredTime;
	protected float mLifeTime;

	protected bool mAwaked = false;
	protected bool mIsStoping = false;
	protected bool mIsDone = false;
	protected bool mIsCanDone = false;

	protected bool mIsResetCharPos = false;
	protected bool mIsFreezGame = false;
	protected bool mIsHoldCharMove = false;
	protected bool mIsBlockInput = false;

	protected int mGuideId;
	protected int mMonsterIndex;

	public GuideFlagObject mGuideFlagObject;

	protected virtual string GuideName()
	{
		return "GuideFlagFunction";
	}

	/// <summary>
	/// A null record keeps every default and skips `_InitConfig`. A non-positive `DEFER_AWAKE` is
	/// stored as 0, so `UpdateObjectCfg` can later supply one.
	/// </summary>
	public void InitConfig(DataTable.DataRecord configCfg)
	{
        mActionGuideConfig = configCfg;
		if (mActionGuideConfig == null)
		{
			return;
		}

		mGuideId = (int)mActionGuideConfig["ID"];
		mAwakeMessageId = (int)mActionGuideConfig["AWAKE_MSG"];
		mAwakeMessageShowTime = (int)mActionGuideConfig["AWAKE_MSG_TIME"];
		mFinishMessageId = (int)mActionGuideConfig["FINISH_MSG"];
		mIsFlexable = (bool)mActionGuideConfig["FLEXIBLE"];
		mIsResetCharPos = (bool)mActionGuideConfig["RESET_CHAR_POSITION"];
		mIsFreezGame = (bool)mActionGuideConfig["FREEZ_GAME"];
		mIsHoldCharMove = (bool)mActionGuideConfig["FREEZE_CHAR_MOVE"];
		mIsBlockInput = (bool)mActionGuideConfig["BLOCK_INPUT"];
		mMonsterIndex = (int)mActionGuideConfig["DONE_ON_KILL"];
		float deferredTime = (float)mActionGuideConfig["DEFER_AWAKE"];
		if( deferredTime > 0f )
		{
			mDeferredTime = deferredTime;
		}
		else
		{
			mDeferredTime = 0f;
		}
		
		mLifeTime = (float)mActionGuideConfig["LIFE_TIME"];

		_InitConfig();
	}
	
	/// <summary>
	/// Example: `DEFER_AWAKE` 0 and `DEFERRED_TIME` 3 give `mDeferredTime` 3. `DEFER_AWAKE` 2 keeps
	/// 2, whatever the object says.
	/// </summary>
	public void UpdateObjectCfg(tNiceData objectCfg)
	{
		mResetPosX = (int)objectCfg["RESET_POS_X"];
		mResetPosY = (int)objectCfg["RESET_POS_Y"];

		mAwakeOnStart = (bool)objectCfg["AWAKE_ONSTART"];

		if (mDeferredTime < 0.001f)
		{
			int deferwaitTime = (int)objectCfg["DEFERRED_TIME"];
			if (deferwaitTime > 0)
			{
				mDeferredTime = deferwaitTime;
			}
		}

		_UpdateObjectCfg(objectCfg);
	}
	
	public void Start()
	{
		_Start();
	}

	/// <summary>
	/// The flag object is nulled by `OnDestroy`, so a deferral that fires after destruction does
	/// nothing.
	/// </summary>
	private void _OnDeferredTimeOver()
	{
		if (this.mGuideFlagObject == null)
		{
			return;
		}

		_CheckCondToAwake();
	}
	
	
	/// <summary>
	/// Requires the flag and the player to share an area and the battle not to be settled. If the
	/// conditions fail now, it polls them every 0.05 unscaled seconds. The poll callback returns
	/// false once awakened, or when the flag object is gone or no longer should awake, and true
	/// otherwise.
	/// </summary>
	private void _CheckCondToAwake()
	{
		if (this.mGuideFlagObject == null || this.mGuideFlagObject.mAreaID != Character.Self.mAreaID)
		{
			return;
		}

		if( BattleGuide.IsSettled ) 
		{
			return;
		}

		if (_CheckAwakeCond())
		{
			AwakeFunc();
		}
		else
		{
			MainStart.Instance.WaitUpdateInUnScaledTime(() =>
			                                            {
				if (_CheckAwakeCond())
				{
					AwakeFunc();

					return false;
				}
				else
				{
					if (this.mGuideFlagObject == null || !this.mGuideFlagObject.IsShouldAwake())
					{
						return false;
					}
						
					return true;
				}
				
			}, 0.05f);
		}
	}
	
	/// <summary>
	/// Blocks a second awakening and dead or missing flag objects. `AWAKE_ON_MON` 0 or less means
	/// no monster is required; otherwise an object with that config index must exist.
	/// </summary>
	protected virtual bool _CheckAwakeCond()
	{
		if (mAwaked || mGuideFlagObject == null || mGuideFlagObject.IsDead())
		{
			return false;
		}

		// `_CheckCondToAwake` already demands the same area before its first check, so this branch
		// matters when the area changes while the poll is running.
		if (mGuideFlagObject.mAreaID != Character.Self.mAreaID)
		{
			if (!IsCanAwakeInAreaChanging())
			{
				return false;
			}
		}
		
		int monIndex = (int)mActionGuideConfig["AWAKE_ON_MON"];
		if (monIndex <= 0)
		{
			return true;
		}
		
		if (ObjectManager.FindObjectByConfigIndex(monIndex) != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Subclasses return true to allow awakening while the player is in a different area from the
	/// flag.
	/// </summary>
	public virtual bool IsCanAwakeInAreaChanging()
	{
		return false;
	}

	/// <summary>
	/// `mAwaked` makes repeated calls no-ops. A configured message time of 0 or less is passed to
	/// `ShowGuideText` as -1. The life timer starts only after `_Awake`, and only for a positive
	/// `LIFE_TIME`.
	/// </summary>
	private void AwakeFunc()
	{
		if (mAwaked || mGuideFlagObject == null)
		{
			return;
		}
		
		mAwaked = true;

		mGuideFlagObject.ShowEffect();

		
		mGuideTime = System.DateTime.Now;

		
		if (mIsResetCharPos || mIsBlockInput)
		{
			mGuideHelp.ShowMask(true);
		}
		
		// Awakening through the poll can happen while a deferral is still pending; stopping it
		// here clears the handle that would otherwise keep `IsCanDone` false.
		if (mDeferWaitEvent != null)
		{
			MainStart.Instance.StopCoroutine(mDeferWaitEvent);
			mDeferWaitEvent = null;
		}
		
		if (mAwakeMessageId > 0)
		{
			int showTime = (int)mActionGuideConfig["AWAKE_MSG_TIME"];
			if (showTime <= 0)
			{
				showTime = -1;
			}
			mGuideHelp.ShowGuideText(mAwakeMessageId, showTime);
		}
		
		if (mIsFreezGame)
		{
			mGuideHelp.PauseGame();
		}
		
		if (mIsHoldCharMove)
		{
			mGuideHelp.LockCharMove();
		}
		
		int guideDir = (int)mActionGuideConfig["CHAR_DIR"];
		if (guideDir != 0)
		{
			Character.Self.SetDirection(guideDir, false);
		}
		
		_Awake();
		
		float lifeTime = (float)mActionGuideConfig["LIFE_TIME"];
		if (lifeTime > 0f)
		{
			mLifeWaitEvent = MainStart.Instance.WaitActionInUnScaledTime(_OnLifeTimeOver, lifeTime);
		}
	}

	/// <summary>
	/// A positive deferral waits in unscaled time, so a paused game does not delay it. Zero checks
	/// the conditions at once.
	/// </summary>
	private void _AwakeGuide()
	{
		if (mDeferredTime > 0)
		{
			mDeferWaitEvent = MainStart.Instance.WaitActionInUnScaledTime(_OnDeferredTimeOver, mDeferredTime);
		}
		else
		{
			_CheckCondToAwake();
		}
	}

	/// <summary>
	/// Public entry point. With `RESET_CHAR_POSITION`, the player is first moved to the flag's
	/// position, and the deferral and condition checks start from the move's completion callback.
	/// `AwakeFunc` shows the mask again under the same flags.
	/// </summary>
	public void Awake()
	{
		if (mIsBlockInput || mIsResetCharPos)
		{
			mGuideHelp.ShowMask(true);
		}

		if (mIsResetCharPos)
		{
			Vector3 resetPos = mGuideFlagObject.GetPosition();
			
			mGuideHelp.MoveCharToPosition(resetPos, false, _AwakeGuide);
		}
		else
		{
			_AwakeGuide();
		}
	}

	/// <summary>
	/// When the life time runs out, the guide becomes completable and the flag object is used,
	/// whatever the subclass's goal was.
	/// </summary>
	private void _OnLifeTimeOver()
	{
		mLifeWaitEvent = null;

		mIsCanDone = true;
		if (mGuideFlagObject != null)
		{
			mGuideFlagObject.Use();
		}
	}

	public void OnDead()
	{
	}

	/// <summary>
	/// Done is allowed only after awakening, with no deferral pending, and once `mIsCanDone` has
	/// been set by a subclass, a callback or the life timer.
	/// </summary>
	public virtual bool IsCanDone()
	{
		if (!mAwaked)
		{
			return false;
		}
		
		if (mDeferWaitEvent != null)
		{
			return false;
		}

		return mIsCanDone;
	}

	/// <summary>
	/// Undoes the effects `AwakeFunc` applied. `mIsStoping` ensures `StopGuiding` runs at most once
	/// across `Done` and `OnDestroy`. The finish message is shown for 10 after the current text is
	/// hidden.
	/// </summary>
	public void Done()
	{
		mIsDone = true;
		if (mDeferWaitEvent != null)
		{
			MainStart.Instance.StopCoroutine(mDeferWaitEvent);
			mDeferWaitEvent = null;
		}
		
		if (mLifeWaitEvent != null)
		{
			MainStart.Instance.StopCoroutine(mLifeWaitEvent);
			mLifeWaitEvent = null;
		}
		
		if (mIsFreezGame)
		{
			mGuideHelp.ResumeGame();
		}
		
		if (mIsHoldCharMove)
		{
			mGuideHelp.UnLockCharMove();
		}
		
		if (mGuideHelp.IsGuiding() && !mIsStoping)
		{
			mIsStoping = true;
			mGuideHelp.StopGuiding();
		}

		if (mIsResetCharPos || mIsBlockInput)
		{
			mGuideHelp.ShowMask(false);
		}

		_Done();
		mGuideHelp.ShowText(false);
		if (mFinishMessageId > 0)
		{
			mGuideHelp.ShowGuideText(mFinishMessageId, 10);
		}
	}
	
	/// <summary>
	/// Clearing `mGuideFlagObject` early makes the pending awake poll and the deferral callback
	/// stop on their next run. Mask and text are hidden here only if `Done` has not already hidden
	/// them.
	/// </summary>
	public void OnDestroy()
	{
		if (mDeferWaitEvent != null)
		{
			MainStart.Instance.StopCoroutine(mDeferWaitEvent);
			mDeferWaitEvent = null;
		}
		
		if (mLifeWaitEvent != null)
		{
			MainStart.Instance.StopCoroutine(mLifeWaitEvent);
			mLifeWaitEvent = null;
		}
		
		mGuideFlagObject = null;
		
		if (mIsFreezGame)
		{
			mGuideHelp.ResumeGame();
		}
		
		if (mIsHoldCharMove)
		{
			mGuideHelp.UnLockCharMove();
		}
		
		if (mGuideHelp.IsGuiding() && !mIsStoping)
		{
			mIsStoping = true;
			mGuideHelp.StopGuiding();
		}

		if (!mIsDone && (mIsResetCharPos || mIsBlockInput))
		{
			mGuideHelp.ShowMask(false);
			mGuideHelp.ShowText(false);
		}

		_OnDestroy();
	}

	
	/// <summary>
	/// Hooks for subclasses; `_Awake`, `_Done` and `_OnDestroy` must be supplied, and the others
	/// default to empty.
	/// </summary>
	protected virtual void _InitConfig() {}
	protected virtual void _UpdateObjectCfg(tNiceData objectCfg) {}
	protected virtual void _Start() {}
	protected abstract void _Awake();
	protected abstract void _Done();
	protected virtual void _OnDead() {}
	protected abstract void _OnDestroy();

	protected void OnGuideFinised(int finishResion)
	{
	}
}

/// <summary>
/// Hides the listed battle controls both when started and again on awakening.
/// </summary>
class PrologueGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "Prologue";
	}
	
	protected override void _Start()
	{
		base._Start ();

		mGuideHelp.ShowYaoGan(false);
		mGuideHelp.ShowSkillSlot(false, -1);
		mGuideHelp.ShowAttackSlot(false);
		mGuideHelp.ShowJumpSlot(false);
		mGuideHelp.ShowPauseButton(false);
		mGuideHelp.ShowAutoBattleButton( false );
	}
	
	protected override void _Awake()
	{
		mGuideHelp.ShowYaoGan(false);
		mGuideHelp.ShowSkillSlot(false, -1);
		mGuideHelp.ShowAttackSlot(false);
		mGuideHelp.ShowJumpSlot(false);
		mGuideHelp.ShowPauseButton(false);
		mGuideHelp.ShowAutoBattleButton( false );
	}
	
	protected override void _Done()
	{
	}

	protected override void _OnDestroy()
	{
		
	}
}

class MovementGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return string.Format("Movement[<{0},{1}>]", 
			mGuideFlagObject.GetPosition().x,
			mGuideFlagObject.GetPosition().y);
	}

	/// <summary>
	/// Completable at once; the guide on `YaoGan` is strict unless the flag is flexible.
	/// </summary>
	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);
		mGuideHelp.ShowYaoGan(true);
		mGuideHelp.GuideOnYaoGan(this.OnGuideFinised, !mIsFlexable, -1, false);

		mIsCanDone = true;
	}
	
	protected override void _Done()
	{
	}

	protected override void _OnDestroy()
	{
		
	}
}

/// <summary>
/// Has no goal of its own, so completion comes from `LIFE_TIME` through the base life timer.
/// </summary>
class WaitGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return string.Format("Wait [{0}]", mLifeTime);
	}

	protected override void _Awake()
	{
		

	}

	protected override void _Done()
	{
	}

	protected override void _OnDestroy()
	{
		
	}
}

class JumpGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "Jump";
	}
	
	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);

		mGuideHelp.ShowJumpSlot(true);

		// The jump callback both marks the guide completable and uses the flag object.
		mGuideHelp.GuideOnJump((int finish) => 
		{
			mIsCanDone = true;
			mGuideFlagObject.Use();
		}, !mIsFlexable, -1, true);
	}
	
	protected override void _Done()
	{
	}

	protected override void _OnDestroy()
	{
		
	}
}

class SkillGuideFlagFunction : GuideFlagFunction
{
	protected bool mHaveSkill = false;
	protected int mNowGuideSkillIndex = 0;
	/// <summary>
	/// Holds up to four ids, but `_InitConfig` fills only the first two, packed from index 0.
	/// </summary>
	protected int[] mSkills = new int[4];
	protected bool mIsGuideOK = false;

	protected override string GuideName()
	{
		return string.Format("Skill [{0}]", mSkills[0]);
	}

	/// <summary>
	/// Example: `SKILL_1` 0 and `SKILL_2` 5 give `mSkills[0]` = 5 and `mHaveSkill` true. If both
	/// are 0 or less, `mHaveSkill` stays false.
	/// </summary>
	protected override void _InitConfig()
	{
		int skillCounter = 0;
		
		int skillID = (int)mActionGuideConfig["SKILL_1"];
		if (skillID > 0)
		{
			mSkills[skillCounter++] = skillID;
			mHaveSkill = true;
		}
		
		skillID = (int)mActionGuideConfig["SKILL_2"];
		if (skillID > 0)
		{
			mSkills[skillCounter++] = skillID;
			mHaveSkill = true;
		}

	}
	
	/// <summary>
	/// A strict guide that freezes the game waits until the player's current skill, animation and
	/// AI can be interrupted, and not during `AI_HitFlyStiff`.
	/// </summary>
	protected override bool _CheckAwakeCond()
	{
		if (!base._CheckAwakeCond())
		{
			return false;
		}

		if (!mIsFlexable && mIsFreezGame)
		{
			Skill skill = Character.Self.mCurrentAI as Skill;
			if (skill != null)
			{
				if (!skill.IsApplyFinish() && !Character.Self.mCurrentAI.NotCommonAttackBreak())
				{
					return false;
				}
			}

			if (Character.Self.HoldAnim())
			{
				return false;
			}

			if (Character.Self.HoldAI())
			{
				return false;
			}
			
			if (Character.Self.mCurrentAI != null && !Character.Self.mCurrentAI.GetFinished())
			{
				if (!Character.Self.mCurrentAI.NotCommonAttackBreak())
				{
					return false;
				}
				
				if ((object)Character.Self.mCurrentAI is AI_HitFlyStiff)
				{
					return false;
				}
			}
		}

		return true;
	}


	/// <summary>
	/// Poll callback: returns false, ending the check, once the player's current action is the
	/// skill with id `mSkills[0]`. It then marks the guide completable and uses the flag object;
	/// otherwise it returns true.
	/// </summary>
	protected bool _CheckSkillDone()
	{
		int skillId = mSkills[0];
		Skill skill = Character.Self.mCurrentAI as Skill;

		if( skill != null )
		{
			if( skill.mConfigId == skillId )
			{
				mIsCanDone = true;
				mIsGuideOK = true;
				if (mGuideFlagObject != null)
				{
					mGuideFlagObject.Use();
				}
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Without any configured skill it shows nothing and starts no poll, so completion must come
	/// from the life timer.
	/// </summary>
	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);

		if (mHaveSkill)
		{
			mGuideHelp.ShowSkillSlot(true, mSkills[0]);

            int skillID = mSkills[mNowGuideSkillIndex];
			mGuideHelp.GuideOnSkill(skillID, (int finish) => 
			{
				mIsCanDone = true;
			}, !mIsFlexable, -1, false);

			MainStart.Instance.WaitUpdateInUnScaledTime(_CheckSkillDone, 0.02f);
		}
	}

	protected override void _Done()
	{
	}

	/// <summary>
	/// Shows the guided skill slot again.
	/// </summary>
	protected override void _OnDead()
	{
		base._OnDead();

		if (mHaveSkill)
		{
			mGuideHelp.ShowSkillSlot(true, mSkills[0]);
		}
	}

	protected override void _OnDestroy()
	{
		
	}
}

/// <summary>
/// Shows up to two skill slots and guides on the first configured one, with `OnGuideFinised` as
/// callback; it starts no skill poll.
/// </summary>
class SkillsGuideFlagFuncion : SkillGuideFlagFunction
{
	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);

		if (mHaveSkill)
		{
			if (mSkills[0] > 0)
			{
				mGuideHelp.ShowSkillSlot(true, mSkills[0]);
			}

			if (mSkills[1] > 0)
			{
				mGuideHelp.ShowSkillSlot(true, mSkills[1]);
			}
			
			if (mSkills[0] > 0)
			{
				mGuideHelp.GuideOnSkill(mSkills[0], OnGuideFinised, !mIsFlexable, -1, true);
			}
			else
			{
				mGuideHelp.GuideOnSkill(mSkills[1], OnGuideFinised, !mIsFlexable, -1, true);
			}

		}
	}
	

	
	protected override void _Done()
	{
	}
	

	protected override void _OnDead()
	{
		if (mHaveSkill)
		{
			if (mSkills[0] > 0)
			{
				mGuideHelp.ShowSkillSlot(true, mSkills[0]);
			}
			
			if (mSkills[1] > 0)
			{
				mGuideHelp.ShowSkillSlot(true, mSkills[1]);
			}
		}
	}
	
	protected override void _OnDestroy()
	{
		
	}
}

class AttackGuideFlagFunction : GuideFlagFunction
{	
	protected override string GuideName()
	{
		return "Attack";
	}
	
	/// <summary>
	/// Same gate as the skill guide but with `CommonAttackBreak`, and without the `HoldAI` check.
	/// </summary>
	protected override bool _CheckAwakeCond()
	{
		if (!base._CheckAwakeCond())
		{
			return false;
		}
		
		if (!mIsFlexable && mIsFreezGame)
		{
			Skill skill = Character.Self.mCurrentAI as Skill;
			if (skill != null)
			{
				if (!skill.IsApplyFinish() && !Character.Self.mCurrentAI.CommonAttackBreak())
				{
					return false;
				}
			}

			if (Character.Self.HoldAnim())
			{
				return false;
			}
			
			if (Character.Self.mCurrentAI != null && !Character.Self.mCurrentAI.GetFinished())
			{
				if (!Character.Self.mCurrentAI.CommonAttackBreak())
				{
					return false;
				}
				
				if ((object)Character.Self.mCurrentAI is AI_HitFlyStiff)
				{
					return false;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Poll callback: an `ATTACK` battle event since `mGuideTime`, or the guide callback, sets
	/// `mIsCanDone`. The flag object is then used and false is returned to stop polling.
	/// </summary>
	protected bool _CheckAttackDone()
	{
		if (BattleGuide.IsEventHappened(ClientLocalMessages.LocalEventType.ATTACK, mGuideTime))
		{
			mIsCanDone = true;
		}
		if (mIsCanDone && mGuideFlagObject != null)
		{
			mGuideFlagObject.Use();
		}

		return !mIsCanDone;
	}

	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);
		mGuideHelp.ShowAttackSlot(true);
		mGuideTime = System.DateTime.Now;

		mGuideHelp.GuideOnAttcak((int finish) => 
		{
			mIsCanDone = true;
		}, !mIsFlexable, -1, false);

		MainStart.Instance.WaitUpdateInUnScaledTime(_CheckAttackDone, 0.02f);
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}


/// <summary>
/// Completes when the player's current skill has one of a fixed list of config ids.
/// </summary>
class JumpAttackGuideFlagFunction : GuideFlagFunction
{	
	protected override string GuideName()
	{
		return "JumpAttack";
	}

	

	/// <summary>
	/// Returns true, meaning keep checking, while no skill is active or the skill's id is not in
	/// the list.
	/// </summary>
	protected bool _CheckAttackDone()
	{
		Skill skill = Character.Self.mCurrentAI as Skill;

		if (skill == null)
		{
			return true;
		}

		if (skill.mConfigId == 1002 || 
		    skill.mConfigId == 1011 ||
		    skill.mConfigId == 1021 ||
		    skill.mConfigId == 1031 ||
		    skill.mConfigId == 1051 ||
		    skill.mConfigId == 1061 ||
		    skill.mConfigId == 1071)
		{
			mIsCanDone = true;
			if (mGuideFlagObject != null)
			{
				mGuideFlagObject.Use();
			}
			return false;
		}

		return true;
	}
	
	protected override void _Awake()
	{
		mGuideHelp.ShowMask(false);
		mGuideHelp.ShowAttackSlot(true);

		mGuideHelp.GuideOnAttcak((int finish) => 
		{
			mIsCanDone = true;
		}, !mIsFlexable, -1, false);
		
		MainStart.Instance.WaitUpdateInUnScaledTime(_CheckAttackDone, 0.02f);
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}

/// <summary>
/// The monster to kill is the config index in `DONE_ON_KILL`, looked up among living objects on
/// awakening.
/// </summary>
class KillGuideFlagFunction : GuideFlagFunction
{
	private bool mIsHaveMon = false;
	private GameMonster mMonster = null;
	
	protected override string GuideName()
	{
		return "Kill";
	}

	/// <summary>
	/// Without a found monster it is always completable, even before awakening. With one, a dead or
	/// missing monster sets `mIsCanDone` before the base rules apply.
	/// </summary>
	public override bool IsCanDone()
	{
		if (!mIsHaveMon)
		{
			return true;
		}

		if (mMonster == null || mMonster.IsDead())
		{
			mIsCanDone = true;
		}

		return base.IsCanDone();
	}

	/// <summary>
	/// If no monster was found, the first poll marks the guide done and uses the flag object at
	/// once.
	/// </summary>
	private bool _CheckMonKill()
	{
		if (mMonster == null || mMonster.IsDead())
		{
			mIsCanDone = true;
			if (mGuideFlagObject != null)
			{
				mGuideFlagObject.Use();
			}
			
			return false;
		}

		return true;
	}
	
	protected override void _Awake()
	{
		if (mMonsterIndex > 0)
		{
			mMonster = ObjectManager.FindAliveObjectByConfigIndex(mMonsterIndex) as GameMonster;
			if (mMonster != null)
			{
				mIsHaveMon = true;
			}
		}

		
		MainStart.Instance.WaitUpdateInUnScaledTime(_CheckMonKill, 0.05f);
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}

/// <summary>
/// Awakens only after the player has moved to an area with a higher id than the flag's area.
/// </summary>
class NewAreaOpenGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "NewAreaOpen";
	}
	
	public override bool IsCanAwakeInAreaChanging()
	{
		return true;
	}
	
	protected override bool _CheckAwakeCond()
	{
		if (!base._CheckAwakeCond())
		{
			return false;
		}
		
		
		// Example: flag area 2 and player area 3 pass; player area 2 does not.
		if (mGuideFlagObject == null || Character.Self.mAreaID > mGuideFlagObject.mAreaID)
		{
			return true;
		}
		
		return false;
	}

	protected override void _Awake()
	{
		mIsCanDone = true;
		if (mGuideFlagObject != null)
		{
			mGuideFlagObject.Use();
		}
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}

/// <summary>
/// Allows awakening during an area change and has no awake behaviour of its own.
/// </summary>
class SettlementGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "Settlement";
	}

	public override bool IsCanAwakeInAreaChanging()
	{
		return true;
	}

	protected override void _Awake()
	{
	}
	
	protected override void _Done()
	{
	}

	protected override void _OnDestroy()
	{
		
	}
}

class ScriptGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "Script";
	}
	
	/// <summary>
	/// Only the main player's flag object sends `CS_ScriptGuideStart` with the object id.
	/// </summary>
	protected override void _Awake()
	{
		if (mGuideFlagObject == null)
		{
			return;
		}
		if (!mGuideFlagObject.AmIMainPlayer())
		{
			return;
		}
		Logic.tEvent evCheck = Net.StartEvent("CS_ScriptGuideStart");
		evCheck.set("OBJECT_ID", mGuideFlagObject.GetID());
		evCheck.Start();
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}



/// <summary>
/// Completes only after the configured stage talk reports it has finished.
/// </summary>
class StageTalkGuideFunction : GuideFlagFunction
{
	private int mstageTalkId=0;
	private bool mIsTalkComplete = false;

	protected override string GuideName()
	{
		return "StageTalk";
	}

	/// <summary>
	/// Talk callback: marks the talk complete, which both `IsCanDone` checks need, and uses the
	/// flag object.
	/// </summary>
	protected void OnTalkFinish(Logic.tEvent evt)
	{
		mIsTalkComplete = true;
		mIsCanDone = true;
		if (mGuideFlagObject != null)
		{
			mGuideFlagObject.Use();
		}
	}

	protected override void _InitConfig()
	{
		mstageTalkId = (int)mActionGuideConfig["STAGE_TALK_ID"];
	}

	public override bool IsCanDone()
	{
		if (!base.IsCanDone())
		{
			return false;
		}
		return mIsTalkComplete;
	}

	private void _OnLifeTimeOver()
	{
		mLifeWaitEvent = null;
		if (mIsTalkComplete)
		{
			mIsCanDone = true;
		}
		if (mGuideFlagObject != null)
		{
			mGuideFlagObject.Use();
		}
	}
	
	/// <summary>
	/// With `STAGE_TALK_ID` 0 or less no talk starts, so `mIsTalkComplete` stays false and
	/// `IsCanDone` stays false.
	/// </summary>
	protected override void _Awake()
	{
		mIsTalkComplete = false;
		if (mstageTalkId > 0)
		{
			UI.StartStageTalk(mstageTalkId, OnTalkFinish);
		}
	}
	
	protected override void _Done()
	{
	}
	
	protected override void _OnDestroy()
	{
		
	}
}

class StoryLineAwakerGuideFlagFunction : GuideFlagFunction
{
	protected override string GuideName()
	{
		return "StoryLine_Awaker";
	}
	
	protected override void _Awake()
	{
	}
	
	/// <summary>
	/// On completion, only the main player's flag object sends `CS_StoryLineAwaker` with the object
	/// id and `mAwakeNextGuide`.
	/// </summary>
	protected override void _Done()
	{
		if (mGuideFlagObject == null)
		{
			return;
		}
		if (!mGuideFlagObject.AmIMainPlayer())
		{
			return;
		}
		Logic.tEvent evCheck = Net.StartEvent("CS_StoryLineAwaker");
		evCheck.set("OBJECT_ID", mGuideFlagObject.GetID());
		evCheck.set("STORY_LINE_ID", mGuideFlagObject.mAwakeNextGuide);
		evCheck.Start();
	}
	
	protected override void _OnDestroy()
	{
		
	}
}














/// <summary>
/// Plain record of one battle event: id, type, time and parameters.
/// </summary>
public class BattleEventEntry
{
	public long mEventId;
	
	public BattleEvent mEventType;
	
	public System.DateTime mNotifyTime;
	
	public tNiceData mEventParam;
}




/// <summary>
/// Static battle-guide state: current area, settled flag, and the link to the battle events
/// channel.
/// </summary>
public class BattleGuide
{
	private static Utility.Container.CircleList<BattleEventEntry> msBattleEvents;
	private static long msEventIdGen = 0;

	private static bool msNeedGuideNotify = false;

	private const int mcMaxNotifyMsgCount = 10;

	private static int msNowAreaId = 0;

	private static bool msIsSettled = false;
	
	static BattleGuide()
	{
		// Circular list sized by `mcMaxNotifyMsgCount` (10).
		msBattleEvents = new Utility.Container.CircleList<BattleEventEntry>(mcMaxNotifyMsgCount);
		
		msEventIdGen = 0;
	}



	/// <summary>
	/// Takes an entry from the battle events channel and guarantees it has a non-null parameter
	/// object for callers to fill.
	/// </summary>
	public static ClientLocalMessages.LocalEventMsgEntry PrepairBattleEventEntry()
	{
		ClientLocalMessages.LocalEventMsgEntry bee = ClientLocalMessages.LocalEventMessage.PrepairLocalEventMsgEntry(ClientLocalMessages.LocalEventChannel.BattleEventsChannel);

		if (bee.mEventParam == null)
		{
			bee.mEventParam = new ExNiceData();
		}

		return bee;
	}




	public static bool NeedGuideNotify
	{
		get
		{
			return msNeedGuideNotify;
		}
		set
		{
			msNeedGuideNotify = value;
		}
	}

	public static int NowAreaId
	{
		get
		{
			return msNowAreaId;
		}
	}
	/// <summary>
	/// Read by `_CheckCondToAwake`; while true, no guide awakens.
	/// </summary>
	public static bool IsSettled
	{
		get
		{
			return msIsSettled;
		}
	}
	
	/// <summary>
	/// Forwards the event to the channel. For `ENTER_NEW_AREA`, it also records `AREA_ID` from the
	/// parameters as the current area.
	/// </summary>
	public static void NotifyBattleEvent(ClientLocalMessages.LocalEventMsgEntry eventNotify)
	{
		ClientLocalMessages.LocalEventMessage.NotifyLocalEvent(ClientLocalMessages.LocalEventChannel.BattleEventsChannel, 
		                                                       eventNotify);

		if (eventNotify.mEventType == ClientLocalMessages.LocalEventType.ENTER_NEW_AREA) 
		{
			msNowAreaId = (int)eventNotify.mEventParam["AREA_ID"];
		} 
	}

	/// <summary>
	/// Asks the battle events channel whether an event of this type has happened since `fromTime`.
	/// </summary>
	public static bool IsEventHappened(ClientLocalMessages.LocalEventType eventType, System.DateTime fromTime)
	{
		bool res = ClientLocalMessages.LocalEventMessage.IsLocalEventHappened(ClientLocalMessages.LocalEventChannel.BattleEventsChannel, 
		                                                                      eventType, fromTime);

		return res;
	}
}
