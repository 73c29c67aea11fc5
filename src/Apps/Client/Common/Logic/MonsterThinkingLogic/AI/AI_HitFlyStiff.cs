/*
 * Runs a hit reaction in which the owner is knocked into the air and dropped onto a walkable line,
 * slid along the ground to a target, or only held stiff. _DoEvent picks a landing point through
 * GetDropPosition, then either starts a jump and schedules OnStartDrop at the apex, or starts a
 * SubSpeedVector2 slide under a stiff timer. Update moves the owner each frame and, on landing,
 * plays fall effects and schedules OnFellOver and OnHitDownFinish, which stand the owner up and
 * start the final wait. Finishing runs CheckModifyPos to snap the owner onto ground inside the
 * scene area, reporting the correction when the reaction cannot be broken.
 */
using UnityEngine;

public class AI_HitFlyStiff : ObjectAI
{
	/// <summary>
	/// Allocated fresh in each _DoEvent; lets the server stop an unbreakable reaction and is sent
	/// as AI_ID with the stand finish notice.
	/// </summary>
	public ulong mID;
	public float mStiffTime = 0.5f;
	/// <summary>
	/// Rise of a jump; at or below 0.001 there is no jump, and _DoEvent overwrites it with the
	/// landing height minus the start height.
	/// </summary>
	public float mHeight;
	public float mBeatTime = 1.0f;
	public float mDelayTime;
	public float mDropSpeed = 1500.0f;
	/// <summary>
	/// Total horizontal knockback: StartJump covers half of it on the way up and the drop animation
	/// covers the other half.
	/// </summary>
	public float mOffsetX;
	public Vector3 mDropPosition;
	public Vector3 mStartPos;
	private float mBeginTime = Time.time;
	private float mLastTime = 1.0f;
	public BEAT_MODE mBeatMode;
	public bool mbDead;
	public bool mbMustFinish;
	/// <summary>
	/// When false, only a stop carrying mID is accepted, and stand finish and position corrections
	/// are sent to the server.
	/// </summary>
	public bool mbCanBreak  = true;
	public bool mbIsGeDangHit  = false;
	public bool mbApplyWeight = true;
	/// <summary>
	/// Set by OnChangePosition whenever it clamps; GetDropPosition clears it after its probing, so
	/// only later clamps reach CheckModifyPos.
	/// </summary>
	public bool mbHappendedLimitPosition = false;
	public bool mbSkillMove = false;
	public bool mbNeedFellGround = false;
	public bool mbNeedSendFellGround = false;
	public int mClientActionCode = 0;

	Logic.tEvent mWaitDropEvent;
	public LinePath mStartLine;
	public LinePath mDestLine;
	ValueOperate mDropX;
	ValueOperate mDropY;
	SubSpeedVector2 mSubMove;
	bool mbOnFellGround;
	private ulong mExpressionID;
	public Logic.tEvent mFellTimeEvent;
	public Logic.tEvent mWaitDownEvent;
	public bool mbJumpBeat;
	/// <summary>
	/// Setting this false after InitData makes _DoEvent keep a preset mDropPosition instead of
	/// computing one.
	/// </summary>
	public bool mbResetDropPos = true;
	/// <summary>
	/// Keeps CheckModifyPos to one run per reaction; when OnFellOver already ran it, the later
	/// finish does not snap to mDropPosition again.
	/// </summary>
	private bool mbModifyPos;
	
	public override ulong GetID()
	{
		return mID;
	}
	/// <summary>
	/// Finishes pending timers from a previous use so their callbacks cannot fire into the next
	/// reaction.
	/// </summary>
	public override void InitData ()
	{
		base.InitData ();
		
		mBeatMode = BEAT_MODE.eStiffBeat;
		
		mID = 0;
		mHeight = 0;
		mStiffTime = 0.5f;
		mBeatTime = 1.0f;
		mDelayTime = 0.0f;
		mDropSpeed = 1500.0f;
		mOffsetX = 0.0f;
		mBeginTime = Time.time;
		mLastTime = 1.0f;
		mbCanBreak = true;
		mbIsGeDangHit = false;
		mbApplyWeight = true;
		mbHappendedLimitPosition = false;
		
		if(mWaitDropEvent != null)
			mWaitDropEvent.Finish();
		mWaitDropEvent = null;
		mDestLine = null;
		mDropX = null;
		mDropY = null;
		mbOnFellGround = false;
		mExpressionID = 0;
		mbDead = false;
		mbModifyPos = false;
		mbResetDropPos = true;
		mStartLine = null;
		mbSkillMove = false;

		if(mFellTimeEvent != null)
			mFellTimeEvent.Finish();
		mFellTimeEvent = null;

		if(mWaitDownEvent != null)
			mWaitDownEvent.Finish();
		mWaitDownEvent = null;

		mbNeedFellGround = false;
		mbNeedSendFellGround = false;
		mClientActionCode = 0;
		mSubMove = null;
	}
	
	public override bool AllowMove()
	{
		return false;
	}
	
	public override bool MoveBreak(ActionState moveState)
	{
		return false;
	}
	
	public override bool CanDoOnDead()
	{
		return true;
	}
	
	public override bool StopMoveWhenDead()
	{
		return false;
	}
	
	public override bool NeedFinishOnDead ()
	{
		return false;
	}
	
	public override bool CanStopByServer (ulong id)
	{
		// A stop from the server passes if the reaction is breakable or it names this run's mID.
		return mbCanBreak || id == mID;
	}
	
	public override bool AllowPlayAnimation(string anim)
	{
		return anim != CommonParam.DeadAnim;
	}
	
	public override bool LockAI()
	{
		return true;
	}

	public bool OnlyStiff()
	{
		// True only when both height and offset are near zero, e.g. height 0 and offset 0.0005;
		// the hit then just waits out the stiff time with no movement.
		return UnityEngine.Mathf.Abs(mHeight) < 0.001f && UnityEngine.Mathf.Abs(mOffsetX) < 0.001f;
	}
	
	public virtual void OnTop()
	{
	}
	
	public bool OnFellGround()
	{
		return mbOnFellGround;
	}
	
	public virtual bool AllowJump()
	{
		return mBeatMode != BEAT_MODE.eChargeBeat;
	}

	public virtual float GetBeatTime()
	{
		// Half the beat time is the rise; GetDropTime gives the other half for skill-move
		// descents.
		return mBeatTime*0.5f;
	}

	public virtual bool NeedFinishOnJumpTop()
	{
		return mbSkillMove;
	}

	public virtual float AffectByWeight()
	{
		// Unweighted cases return 1, leaving heights, speeds and durations unchanged.
		if(!mbApplyWeight || mHeight < 0.001f || mbSkillMove)
			return 1.0f;

		float weight = (float)GetOwner().GetConfig("BEAT_WEIGHT", true);
		if(weight <= 0.001f)
		{
			LOG.logError("BEAT_WEIGHT no set , can not is zero >" + GetOwner().mConfigIndex.ToString());
			return 1.0f;
		}
		// Example: BEAT_WEIGHT 200 gives 0.5, halving the rise and the jump and stiff durations
		// and doubling drop speed; 50 gives 2.
		return 100.0f/weight;
	}

	public Vector3 GetDropPosition()
	{
		ActiveObject owner = GetOwner() as ActiveObject;
		Vector3 now = owner.GetPosition();
		// Without a jump (charge beat) the target lies on the owner's own walk path at x plus
		// offset, or at the path's end in the offset's direction.
		if(owner.mWalkGround != null && !AllowJump())
		{
			Vector2 pos1;
			mDestLine = owner.mWalkGround.mWalkPath.Hit(now.x + mOffsetX, out pos1);
			if(mDestLine == null)
			{
				pos1 = owner.mWalkGround.mWalkPath.EndPos(mOffsetX > 0);
				mDestLine = owner.mWalkGround.mWalkPath.EndLine(mOffsetX > 0);
			}
			Vector3 pos = new Vector3(pos1.x, pos1.y);
			OnChangePosition(ref pos, now);
			mbHappendedLimitPosition = false;
			return pos;
		}

		// Candidate landing point is the owner's position moved by the offset and raised by the
		// weighted height.
		now.x += mOffsetX;
		now.y += mHeight * AffectByWeight();

		bool bFindNew = false;
		Vector2 lastPos = new Vector2(now.x, now.y);
		if(owner.mWalkGround != null)
			mDestLine = owner.mWalkGround.mWalkPath.Hit(now.x, out lastPos);
		if(mDestLine == null)
			mDestLine = GameScene.Self.FindGroundWalkPath(now, out lastPos);

		if(mDestLine == null)
		{
			now.y = owner.GetPosition().y;
			mDestLine = GameScene.Self.FindNearUpGroundWalkPath(now, out lastPos);
		}

		if(mDestLine != null)
		{
			// A found line fixes the landing height to that line.
			now.y = lastPos.y;
		}
		else
		{
			bFindNew = true;
		}

		// If the candidate had to be clamped into the area, retry the own path at the clamped x
		// and accept it only if that point needs no further clamp.
		if(!OnChangePosition(ref now, owner.GetPosition()))
		{
			mDestLine = owner.mWalkGround != null ? owner.mWalkGround.mWalkPath.Hit(now.x, out lastPos) : null;
			if(mDestLine != null && OnChangePosition(ref now, owner.GetPosition()))
			{
				now.x = lastPos.x;
				now.y = lastPos.y;
			}
			else
			{
				bFindNew = true;
			}
		}

		if(bFindNew)
		{
			// Fallback cancels the knockback and lands in place on the owner's current ground.
			mOffsetX = 0;
			now = owner.GetPosition();
						
			mDestLine = owner.mWalkGround;
			LinePath no = mDestLine != null ? mDestLine.HitLinePath(now.x, out lastPos) : null;
			if(no != null)
			{
				now.y = lastPos.y;
				mDestLine = no;
			}
		}
		mbHappendedLimitPosition = false;
		return now;
	}
	
	public virtual bool OnJumpStart()
	{
		return true;
	}
	
	public override bool _DoEvent ()
	{
		GetOwner().StopMove(true, false);
		
		mID = Logic.EventCenter.Self.AlloctEventID();
		
		mStartPos = GetOwner().GetPosition();

		// Guards the speed-based drop against a zero or negative speed.
		if(mDropSpeed < 0.001f)
			mDropSpeed = 100.0f;

		mBeginTime = Time.time;
		
		mLastTime = mStiffTime;

		ActiveObject owner = GetOwner() as ActiveObject;
		mStartLine = owner.mWalkGround;

		if(mbResetDropPos)
			mDropPosition = GetDropPosition();

		float adjustSpeed = AffectByWeight();

		bool bJump = mHeight > 0.001f;
		// If the found ground is above the jump's apex the owner could not reach it, so the jump
		// lands back where it started.
		if(mHeight > 0.001f && mDropPosition.y > mStartPos.y + mHeight)
		{
			mOffsetX = 0;
			mDropPosition = mStartPos;
		}
		else if(mHeight < 0.001f)
		{
			mHeight = mDropPosition.y - mStartPos.y;
			// Example: start y 300, drop y 300.6 gives 0.6, treated as level ground.
			if(UnityEngine.Mathf.Abs(mHeight) < 1.0f)
				mHeight = 0;
		}

		// Marks a jump whose apex is above the landing point, so the owner actually falls onto it.
		mbNeedFellGround = bJump && owner.GetPosition().y + mHeight > mDropPosition.y;
		if(bJump && AllowJump())
		{
			mbJumpBeat = true;
			owner.RecordHitFlyHp(owner.GetHp());

			if(OnJumpStart())
				owner.mMoveComponent.StartJump(owner, mHeight , mOffsetX*0.5f , GetBeatTime() * adjustSpeed , false);

			if(mbDead)
			{
				if(!mbSkillMove)
					owner.PlayConfigAnim("DROP_ANIM", false);
			}	
			else
			{
				if(!mbSkillMove)
				{
					owner.PlayHitAnim(false, true, false);
					string anim = (string)owner.GetConfig("BEAT_ANIM", true);
					if(anim != string.Empty)
						owner.PlayNextAnim(anim , false);

					mOwner.PlayExpression(102, 3);
				}
			}
			owner.ShowShadow(false);
			// OnStartDrop fires after rise time plus delay, both scaled by weight, e.g. beat 1.0,
			// delay 0.2, factor 0.5 gives 0.35 s.
			mWaitDropEvent = Logic.EventCenter.WaitAction(this, "OnStartDrop", null, (GetBeatTime()+mDelayTime)*adjustSpeed);
		}
		else
		{
			mbJumpBeat = false;

			float hardMod = 1.0f;
			if(!mbSkillMove && !(owner is RoleObject))
			{
				int hard = (int)owner.GetConfig("HARD", true);
				if(hard > 0)
					hardMod = 100.0f/hard;
			}

			if(!OnlyStiff())
			{
				mSubMove = new SubSpeedVector2();
				// The slide keeps the AI updating until it reaches the target; the stiff timer
				// below, not the slide, ends the reaction through _OnTimeOver.
				mSubMove.Start(new Vector2(mStartPos.x, mStartPos.y), new Vector3(mDropPosition.x, mDropPosition.y), mBeatTime*adjustSpeed*hardMod);
				StartUpdate();
			}
			
			if(!mbDead && !mbSkillMove)
			{
				// mbIsGeDangHit selects the other hit animation variant plus the record's
				// BLOCK_EFFECT, scaled by the global EffectScale when above 0.01.
				if(!mbIsGeDangHit)
				{
					owner.PlayHitAnim(false, true, false);
				}
				else
				{
					owner.PlayHitAnim(true, true, false);
					int effectID = (int)owner.mConfigRecord["BLOCK_EFFECT"];
					
					if(effectID > 0)
					{
						BaseEffect effect = owner.PlayEffect(effectID, null);
						if(effect != null)
						{
							float scale = (float)DataCenter.mGlobalConfig.GetData("EffectScale", "VALUE");
							if(scale > 0.01f)
								effect.Scale(scale);
						}
					}
				}
				
			}
			
			WaitTime(mStiffTime*adjustSpeed*hardMod);
		}
		return true;
	}
	
	public override void _OnTimeOver ()
	{
		Finish();
	}
	
	public virtual float GetDropTime()
	{
		return mBeatTime*0.5f;
	}
	
	public void OnStartDrop ( object p  )
	{
		// Timer callbacks can outlive the reaction, so they return once it finished or another AI
		// took over.
		if(GetFinished() || !IsNowAI())
			return;
		
		OnTop();
		
		
		ActiveObject owner = GetOwner() as ActiveObject;
		if(owner.GetPosition().y > mDropPosition.y)
		{
			Vector3 pos = owner.GetPosition();
			DropValue dropY = new DropValue();
			mDropY = dropY;
			
			if(mbSkillMove)
				mDropY.Start(pos.y , mDropPosition.y, GetDropTime());
			else
			{
				// Non-skill drops use speed: 1500 with weight factor 0.5 descends at 3000 per
				// second.
				mDropY.StartBySpeed(pos.y , mDropPosition.y, mDropSpeed/AffectByWeight());
			}
			
			// A drop shorter than 0.01 s is treated as already landed.
			if(dropY.GetUseTime() < 0.01f)
			{
				Finish();
				return;
			}
			else
			{
				if(Mathf.Abs(mOffsetX) > 0.001f)
				{
					mDropX = new ValueAnimation();
					// The drop carries the second half of the offset over the same duration as the
					// vertical fall.
					mDropX.Start(pos.x , pos.x + mOffsetX*0.5f, dropY.GetUseTime());
				}
				
				StartUpdate();
			}
			
			if(!mbSkillMove)
			{
				// The drop animation plays only when the fall is taller than the global
				// DROP_ANIM_HEIGHT.
				if(owner.GetPosition().y - mDropPosition.y > (float)DataCenter.mGlobalConfig.GetData("DROP_ANIM_HEIGHT", "VALUE"))
					owner.PlayConfigAnim("DROP_ANIM", false);
			}
		}
		else
		{
			Finish();
		}
	}
	
	public override bool Update(float secondTime)
	{
		Vector3 updatePosition = GetOwner().GetPosition();
		if(mSubMove != null)
		{
			Vector2 pos1;
			bool bOk = mSubMove.Update(secondTime, out pos1);
			GetOwner().SetPosition(new Vector3(pos1.x, pos1.y)); 
			// Slide branch returns false once the slide completes, which stops further updates.
			return !bOk;
		}

		if (mDropX != null)
			mDropX.Update(secondTime , out updatePosition.x);
		bool over = false;
		if(mDropY != null)
			over = mDropY.Update(secondTime, out updatePosition.y);
		
		GetOwner().SetPosition(updatePosition);
		
		// Landing: skill moves end at once; other hits play the fall, then wait for the two
		// scheduled timers.
		if(over)
		{
			if(mbSkillMove)
			{
				Finish();
			}
			else
			{
				GetOwner().PlayConfigAnim("FELL_ANIM", false);
				if(GameScene.Self is PVPScene)
				{
					GetOwner().RecordHitFlyHp(0);
					Logic.tEvent ev = GetEventCenter().StartDefaultEvent("CS_NotifyFlyStiffFell");
					ev.set("ID", GetOwner().GetID());
					ev.Start();
				}
				
				int id = (int)GetOwner().GetConfig("DROP_GROUND_EFFECT", true);
				if(id > 0)
				{
					float scale = (float)GetOwner().GetConfig("GROUND_EFFECT_SCALE", true);
					// A missing ground effect scale is logged and replaced by 60.
					if(scale < 0.001f)
					{
						LOG.logError("No config GROUND_EFFECT_SCALE at >" + GetOwner().mConfigIndex.ToString());
						scale = 60.0f;
					}
					BaseEffect effect = GetOwner().PlayEffect(id, null);
					if(effect!=null)
						effect.Scale(scale);
				}
				
				if(mFellTimeEvent != null)
					mFellTimeEvent.Finish();
				// After HIT_GROUND_TIME OnFellOver starts the stand-up wait; DOWN_TIME below
				// separately drives OnHitDownFinish.
				mFellTimeEvent = Logic.EventCenter.WaitAction(this, "OnFellOver", null, (float)DataCenter.mGlobalConfig.GetData("HIT_GROUND_TIME", "VALUE"));

				
				if(mWaitDownEvent != null)
					mWaitDownEvent.Finish();
				mWaitDownEvent = Logic.EventCenter.WaitAction(this, "OnHitDownFinish", null , (float)DataCenter.mGlobalConfig.GetData("DOWN_TIME", "VALUE"));
				
				mOwner.PlayExpression(103, 3);
			}
		}
		// Returning false stops per-frame updates once the drop ends.
		return !over;
	}

	public void OnHitDownFinish(object p)
	{
		if(GetFinished() || !IsNowAI())
			return;
		
		// Only a real jump sets the fell-ground state and triggers standing up.
		if(mbJumpBeat)
		{
			mbOnFellGround = true;
			GetOwner().OnStandUpByHit();
		}
	}

	public void OnFellOver(object p)
	{
		if(GetFinished() || !IsNowAI())
			return;
		
		if(mbSkillMove)
			return;
		
		if(mbDead)
		{
			// A dead owner waits three extra seconds before the reaction ends.
			WaitTime((float)GetOwner().GetConfig("STAND_TIME", true) + 3.0f);
		}
		else
		{
			GetOwner().PlayConfigAnim("CLIMB_ANIM", false);
			
			WaitTime((float)GetOwner().GetConfig("STAND_TIME", true));
			
			CheckModifyPos(false);
			
			// Unbreakable reactions report the stand finish with position, path id and mID in
			// arena and world battle scenes, or when HitFlyFinishSkill is positive.
			if(!mbCanBreak && (GameScene.Self is ArenaScene || GameScene.Self is PVPScene || GameScene.Self is WorldBattleScene || !(GetOwner() is RoleObject)))
			{
				if(GameScene.Self is WorldBattleScene || GameScene.Self is ArenaScene || GetOwner().HitFlyFinishSkill() > 0)
				{
					Logic.tEvent ev = Logic.EventCenter.Self.StartDefaultEvent("CS_NotifyStandFinish");
					ev.set("ID", GetOwner().GetID());
					ev.set("X", GetOwner().GetPosition().x);
					ev.set("PATH" , GetActive().mWalkGround != null ? GetActive().mWalkGround.mWalkPath.mID : 0);
					ev.set("AI_ID", mID);
					ev.Start();
				}
			}
		}
	}
	
	/// <summary>
	/// Clamps pos into the scene area only in its direction of travel relative to mPosition;
	/// returns false if any axis was clamped.
	/// </summary>
	public virtual bool OnChangePosition(ref Vector3 pos , Vector3 mPosition)
	{
		if(!GameScene.Self.NeedCheckAreaPos())
			return true;
		
		bool ret = true;

		if(pos.y < mPosition.y)
		{
			if(pos.y < Character.mAreaMin.y)
			{
				OnPositionLimit();
				pos.y = Character.mAreaMin.y;

				ret = false;
			}
		}
		else if( pos.y > Character.mAreaMax.y - 100.0f)
		{
			OnPositionLimit();
			pos.y = Character.mAreaMax.y - 100.0f;

			ret = false;
		}
		
		if(pos.x < mPosition.x)
		{
			if(pos.x < Character.mAreaMin.x + 50.0f)
			{
				OnPositionLimit();
				pos.x = Character.mAreaMin.x + 50.0f;

				ret = false;
			}
		}
		else if( pos.x > Character.mAreaMax.x - 50.0f)
		{
			OnPositionLimit();
			// Example: area max x 2000, moving right to 1980 clamps to 1950 and returns false.
			pos.x = Character.mAreaMax.x - 50.0f;

			ret = false;
		}
		return ret;
	}

	void OnPositionLimit()
	{
		mbHappendedLimitPosition = true;
	}

	/// <summary>
	/// Stops movement, then places the owner on ground; bFinish true lands at mDropPosition, false
	/// only refreshes the walk line under the owner.
	/// </summary>
	void CheckModifyPos(bool bFinish)
	{
		if(mbModifyPos)
			return;
		mbModifyPos = true;
		ActiveObject owner = GetOwner() as ActiveObject;
		owner.mMoveComponent.Stop(owner, true, true);

		if(bFinish)
		{
			if(OnChangePosition(ref mDropPosition, owner.GetPosition()))
			{
				owner.SetPosition(mDropPosition);
					
				if(mDestLine != null)
					owner.mWalkGround = mDestLine;
			}
			else
			{
				owner.ToNearGround();
			}
			owner.OnJumpFinish();
			owner.ShowShadow(owner.mbVisible);
		}
		else if(!mbHappendedLimitPosition)
		{
			Vector2 lastPos;
			Vector3 nowpos = owner.GetPosition();
			LinePath nextPath = GameScene.Self.FindGroundOrUpNearPath(new Vector2(nowpos.x, nowpos.y), out lastPos);
			if(nextPath != null)
				owner.mWalkGround = nextPath;
		}
		
		if(mbHappendedLimitPosition)
		{
			Vector3 nowPosition = owner.GetPosition();
			// After a clamp, search ground from 10 units above the owner; if none is found inside
			// the area the owner returns to its start point and start line.
			nowPosition.y += 10.0f;
			Vector2 lastPos;
			LinePath newpath = GameScene.Self.FindGroundWalkPath(nowPosition, out lastPos);
			nowPosition.x = lastPos.x;
			nowPosition.y = lastPos.y;
			
			if(newpath != null && Character.InAreaRange(nowPosition))
			{
				owner.SetPosition(nowPosition);
				owner.mWalkGround = newpath;
			}
			else
			{
				owner.SetPosition(mStartPos);
				if(mStartLine != null)
					owner.mWalkGround = mStartLine;
				owner.OnJumpFinish();
				owner.ShowShadow(owner.mbVisible);
			}
			
			if(!mbCanBreak)
			{
				Logic.tEvent ev = Logic.EventCenter.Self.StartDefaultEvent("CS_ModifyPosition");
				ev.set("ID", owner.GetID());
				ev.set("X", owner.GetPosition().x);
				ev.set("Y", owner.GetPosition().y);
				// Path id -1 when the owner stands on no walk line.
				int pathID = -1;
				if(owner.mWalkGround != null)
					pathID = owner.mWalkGround.mWalkPath.mID;
				ev.set("PATH", pathID);
				// Subclasses can add fields to the event before it is sent.
				OnNodifyOwnerPosition(ev);
				ev.Start();
			}
		}
	}

	public virtual void OnNodifyOwnerPosition(Logic.tEvent evt)
	{
	}
	/// <summary>
	/// Ends the reaction without the position correction that _OnFinish applies.
	/// </summary>
	public void Abort()
	{
		SetFinished(true);
		
		if(mWaitDropEvent != null)
			mWaitDropEvent.Finish();
		if(mFellTimeEvent != null)
			mFellTimeEvent.Finish();
		if(mWaitDownEvent != null)
			mWaitDownEvent.Finish();
		mWaitDownEvent = null;
		GetOwner().StopExpression(mExpressionID);
	}
	
	/// <summary>
	/// Ends the reaction: snaps position once, cancels pending timers and stops the expression.
	/// </summary>
	public override bool _OnFinish ()
	{
		CheckModifyPos(true);
		
		if(mWaitDropEvent != null)
			mWaitDropEvent.Finish();
		if(mFellTimeEvent != null)
			mFellTimeEvent.Finish();
		if(mWaitDownEvent != null)
			mWaitDownEvent.Finish();
		mWaitDownEvent = null;
		GetOwner().StopExpression(mExpressionID);
		return true;
	}
}
