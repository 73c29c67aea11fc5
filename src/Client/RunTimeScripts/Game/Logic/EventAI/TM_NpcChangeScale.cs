/*
 * Timed pulse that enlarges an owner's main object and shrinks it back over 0.6 seconds, then
 * restores the scale captured at start. _DoEvent records the starting x scale and begins per-frame
 * updates. Update grows and then shrinks the object, and finishes when time runs out or the owner
 * or its model is gone. _OnFinish puts the original scale back.
 */
using UnityEngine;

public class TM_NpcChangeScale : Logic.CEvent
{
	static float mAllTime = 0.6f;
	static float mScale = 0.9f;

    public BaseObject mOwner;
    private float mNowTime;
	public float mOldScale = 1.0f;

    public TM_NpcChangeScale()
    {
    }

    public override bool _DoEvent()
    {
		mOldScale = mOwner.mMainObject.transform.localScale.x;
        mNowTime = 0;
		
        StartUpdate();
		
        return true;
    }

    public override void InitData()
    {
        base.InitData();

        mOwner = null;
    }

    public override bool Update( float secondTime )
    {
        if ( mOwner == null || mOwner.mMainObject == null )
        {
            Finish();
            return false;
        }
		
		mNowTime += secondTime;
		
		if ( mNowTime >= mAllTime )
		{
			Finish();
			return false;
		}

		// The peak is at half time: 0.3 / 0.6 * 0.5 * 0.9 = 0.225, so the scale reaches 1.225
		// times the start and then falls back symmetrically. z is always set to 1.
		if ( mNowTime < mAllTime * 0.5f )
		{
			float scale = mOldScale * ( 1.0f + mNowTime / mAllTime * 0.5f * mScale );
			mOwner.mMainObject.transform.localScale = new Vector3( scale, scale, 1.0f );
		}
		else
		{
			float _tmpTime = mAllTime - mNowTime;
			if ( _tmpTime < 0 )
			{
				_tmpTime = 0.0f;
			}
			float scale = mOldScale * ( 1.0f + _tmpTime  / mAllTime * 0.5f * mScale );
			mOwner.mMainObject.transform.localScale = new Vector3( scale, scale, 1.0f );
		}

        return true;
    }

	public override bool _OnFinish()
	{
        if ( mOwner != null && mOwner.mMainObject != null )
        {
			mOwner.mMainObject.transform.localScale = new Vector3( mOldScale, mOldScale, 1.0f );
        }
		return true;
	}
}
