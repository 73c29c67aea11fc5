/*
 * Shadow creates a prefab instance plus an object-relative location, and each Update moves the
 * instance to that location resolved against the given owner. tObjectAnim is a base animation
 * interface: its default methods do nothing, report no playback, and return zero times, for
 * subclasses to override.
 */
using UnityEngine;


public class Shadow
{
	public tLocation mLocation;
	public GameObject mShadow;

	public Shadow()
	{
	}
	
	public void Init( string prefabName, Vector3 locatPos )
	{
		mShadow = GameCommon.CreateObject( prefabName );
		mLocation = tLocation.Create( ELocationType.OBJECT_POS, locatPos );
	}

	public void Update( BaseObject ownerObject )
	{
		// Init must run first; without an instance, Update does nothing.
		if ( mShadow != null )
		{
			mShadow.transform.position = mLocation.Update( ownerObject, null );
		}
	}
}

public class tObjectAnim
{
	protected string mNowAnimState = string.Empty;

	public tObjectAnim()
	{
	}

	public virtual bool InitAnim( BaseObject baseObj )
	{
		return false;
	}

	public virtual bool Play( string animName, bool bLoop )
	{
		return false;
	}
	
	public virtual bool IsLoop()
	{
		return false;
	}
	
	public virtual bool IsStop()
	{
		// The base reports stopped, which matches Play doing nothing.
		return true;
	}
	
	public virtual string NowAnim()
	{
		return mNowAnimState;
	}

	public virtual void Stop()
	{
	}
	
	public virtual void Play()
	{
	}
	
	public virtual void StopAtAnim( string anim )
	{
	}
	
	public virtual void SetSpeed( float speed )
	{
	}
	
	public virtual float GetSpeed()
	{
		return 0;
	}
	
	public virtual bool PlayNextAnim( string twoName, bool bLoop )
	{
		return false;
	}
	
	public virtual void Reset()
	{
	}
	
	public virtual float GetAnimTime( string animName )
	{
		return 0;
	}
}
