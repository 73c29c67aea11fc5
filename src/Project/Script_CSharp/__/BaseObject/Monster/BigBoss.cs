/*
 * A boss monster that mirrors its animations onto separate part monsters. SetReceievedData reads
 * their object ids from PARTS, and Start resolves those ids through ObjectManager into
 * mPartMonsterList. Each animation method then forwards the same call to every listed part that
 * exists and is not dead. Parts are gathered only at Start, so the data must arrive first. The
 * boss always reports super armor and ignores shake.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigBoss : GameMonster
{
	public            int[] mPartsList ;
	public List<BaseObject> mPartMonsterList = new List<BaseObject> ();

	public BigBoss (){}

	public override bool NeedDeadBeat()
	{
		return false;
	}

	public override void SetReceievedData(NiceData data)
	{
		data.GetIntArray ("PARTS", out mPartsList);
		base.SetReceievedData (data);

	}

	public override void 	Start			(  )
	{		
		if (mPartsList != null) {
			// Clearing first stops a repeated Start from adding the same parts twice, and ids with
			// no object behind them are skipped.
			mPartMonsterList.Clear ();
			foreach (int i in mPartsList) {
				BaseObject monster = ObjectManager.Self.GetObject (i);
				if(monster != null){
					mPartMonsterList.Add(monster);
				}
			}
		}
		base.Start ();

	}
	
	public override bool 	IsSuperArmor	()
	{
		 return true;
	}
	
	public override void 	OnStartSuperArmor	(  )
	{
	}

	public override void SetLookDirection(Vector3 lookPos,bool bAlwaySet = false)
	{
		if( 	HoldAnim() )			return;

		if(!bAlwaySet &&(bool)GetConfig("LOCK_MOVE",false)){
			return ;
		}

		// When the x positions differ by less than 0.001 there is no side to face, so the current
		// facing is kept rather than flipped.
		if( Mathf.Abs(lookPos.x-GetPosition().x)< 0.001f){
			return ;
		}

		mbRight	= 	lookPos.x > GetPosition().x ;
	}

	public override void SetDirection(float 	x,bool bAlwaySet = false)
	{
		if( 	HoldAnim() )        			return;
		if(!bAlwaySet &&(bool)GetConfig("LOCK_MOVE",false)){
			return ;
		}
			mbRight	= 	x > 0 ;


	}

	public override void PlayAnim(string 	animName)
	{
		// Unlike the other overloads, this one lets a dead boss play an animation while animations
		// are held.
		if( 	HoldAnim()&&!IsDead())        			return;
		if( mMainObject == null  || (mCurrentAI != null && !mCurrentAI.IsApplyFinish() && !mCurrentAI.AllowPlayAnimation( animName )))			return;
		if (!mAnim.Play( animName,false ) )
		{
			LOG.logWarn(mMainObject.name + " > No exist animation > " + animName );		
			return;
		}
		

		// Parts follow only after the boss itself has found and started the animation.
		foreach(var obj in mPartMonsterList){
			if(obj != null && !obj.IsDead()){
				obj.PlayAnim(animName);
			}
		}
	}
	
	public override bool 	PlayAnim 		(string 	animName, bool bLoop)
	{
		if( 	HoldAnim() )            			return false;
		if( mMainObject == null  || (mCurrentAI != null && !mCurrentAI.IsApplyFinish() && !mCurrentAI.AllowPlayAnimation( animName )))			return false;
		if( mAnim != null && mAnim.Play( animName,bLoop ) )
		{
			foreach(var obj in mPartMonsterList){
				if(obj != null && !obj.IsDead()){
					obj.PlayAnim( animName,bLoop);
				}
			}
			return true;
		}
		return false;
	}

	public override void PlayNextAnim(string animName,bool bLoop )
	{
		if( 	HoldAnim() )            	return;
		mAnim.PlayNextAnim(animName,bLoop );
		foreach(var obj in mPartMonsterList){
			if(obj != null && !obj.IsDead()){
				obj.PlayNextAnim( animName,bLoop);
			}
		}


	}

	public override void ImmPlayAnim(string anim,bool bLoop)
	{
		// The base playback runs first, and the parts follow whatever its result.
		base.ImmPlayAnim (anim, bLoop);
		foreach(var obj in mPartMonsterList){
			if(obj != null && !obj.IsDead()){
				obj.ImmPlayAnim( anim,bLoop);
			}
		}


	}
	public override void 	StartShake				( float 	rate,float rotationAngle,float time )
	{
		
	}


}
