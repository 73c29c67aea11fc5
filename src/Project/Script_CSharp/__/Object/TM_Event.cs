/*
 * Plays the owner's hit effect, scales it when mEffectScale is positive, places it, and turns it
 * along the line from the attacker given by mAttackID toward the owner. Updates then poll until
 * the effect finishes, wait for the global HIT_EFFECT_CD time and finish the event once that wait
 * runs out.
 */
using UnityEngine;

using Logic;

/// <summary>
/// 击中时显示特效
/// </summary>
internal class TM_HitEffectEvent : Logic.CEvent
{
	public BaseObject		mOwner;
	public int			mEffectIndex;
	public BaseEffect		mEffect;
	public Vector3			mEffectPos;
	public int			mAttackID;
	public float			mEffectScale	= 50;

	public TM_HitEffectEvent() { }

	public override bool _DoEvent()
	{
		if( mOwner != null )
		{
			mEffect	= mOwner.PlayEffect( mEffectIndex );
			if( mEffect != null )
			{

				if( mEffectScale > 0 )
					mEffect.Scale( mEffectScale );

				StartUpdate();

				mEffect.SetPosition( mEffectPos );

				if( mAttackID > 0 )
				{
					BaseObject obj = ObjectManager.Self.GetObject( mAttackID );
					if( obj != null )
					{
						mEffect.SetDirection( mOwner.GetPosition() - obj.GetPosition(), !(bool)mEffect.mConfig["LOCK_DIR"] );
					}
				}
			}
		}
		return true;
	}

	public override bool Update( float secondTime )
	{
		if( mEffect.GetFinished() )
		{
			float waitTime	= (float)DataCenter.mGlobalConfig.GetData( "HIT_EFFECT_CD", "VALUE" );
			// A cooldown below 0.001 falls back to 0.1.
			if( waitTime < 0.001f )
			{
				waitTime	= 0.1f;
			}

			WaitTime( waitTime );

			return false;
		}

		return true;
	}

	public override void _OnTimeOver( )
	{
		Finish( );
	}

}
