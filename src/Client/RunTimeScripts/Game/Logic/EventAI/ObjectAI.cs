/// <summary>
/// Base for per-object AI events. It holds the owning object and exposes virtual policy hooks that
/// subclasses override to say whether they can be interrupted by moves, jumps, attacks, hits or the
/// server, and how they behave on death. DoEvent refuses to run without an owner, or with a dead
/// owner unless CanDoOnDead allows it. Finish reports to the owner's AI node only on the first
/// call, and only while this is the owner's current AI. InitData detaches the event from an owner
/// that still points at it.
/// </summary>
public class ObjectAI : Logic.CEvent
{
	public BaseObject mOwner;

    public ObjectAI()
    {
    }

    public override void InitData()
    {
        base.InitData();
        // An owner that still holds this event as its current AI has that slot cleared, so it does
        // not keep referring to a reset event. An owner that has moved on is left alone, and
        // mOwner is kept.
        if (mOwner != null && mOwner.mCurrentAI == this)
        {
            mOwner.mCurrentAI = null;
            mOwner = null;
        }
    }

	public virtual ulong GetID()
	{
		return 0;
	}

	/// <summary>
	/// ObjectAI can break other MoveAI,return false will can not move,
	/// 需求描述：默认一定可以停止别人的移动
	/// </summary>
	/// <returns></returns>
	public virtual bool MoveBreak( ActionState moveState )
	{
		return true;
	}
	
	/// <summary>
	/// ObjectAI can break other JumpAI,return false will can not jump
	/// 需求描述：默认一定可以停止jumpi
	/// </summary>
	/// <returns></returns>
	public virtual bool JumpBreak()
	{
		return true;
	}
	
	/// <summary>
	/// ObjectAI can break other AttackAI,return false will can not attack
	/// 需求描述：默认一定可以停止该ai
	/// </summary>
	/// <returns></returns>
	public virtual bool NotCommonAttackBreak()
	{
		return true;
	}

	public virtual bool CommonAttackBreak()
	{
		return true;
	}

	/// <summary>
	/// ObjectAI can break other HitAI,return false will can not be hit
	/// 需求描述：默认一定可以停止该ai
	/// </summary>
	/// <returns></returns>
	public virtual bool HitBreak()
	{
		return true;
	}

	public virtual bool NeedBeatOnDead()
	{
		return true;
	}

	/// <summary>
	/// ObjectAI can be break by server
	/// </summary>
	/// <returns></returns>
	public virtual bool CanStopByServer( ulong id )
	{
		return true;
	}

	public virtual bool IsApplyFinish()
	{
		return GetFinished();
	}

	public virtual bool CanDoOnDead()
	{
		return false;
	}

	public virtual bool NeedFinishOnDead()
	{
		return true;
	}

	public virtual bool NeedFinishOnChangeAI()
	{
		return true;
	}

	public virtual bool NeedLimitPos()
	{
		return true;
	}

	public virtual float AffectSpeed()
	{
		return 0;
	}
	
	public virtual bool AllowMove()
	{
		return true;
	}

	public virtual bool AllowPlayAnimation( string animName )
	{
		return true;
	}

	public override bool needLowUpdate()
	{
		return true;
	}

	public virtual bool StopMoveWhenDead()
	{
		return true;
	}

	public virtual void OnDoEvent( ref DataBuffer destData )
	{
	}

	public virtual bool OnMoveEnd()
	{
		return false;
	}

	public virtual bool OnJumpEnd()
	{
		return false;
	}

	public virtual void OnAnimFinish()
	{
	}

    public virtual bool LockAI()
    {
        return false;
    }

	/// <summary>
	/// Finish runs first, so the AI node can be told while the event is still intact, and the event
	/// is freed afterwards.
	/// </summary>
	public virtual void Stop()
	{
		Finish();
		Free();
	}
	
	public override bool serialize( ref DataBuffer resultData )
	{
		return true;
	}

	public override bool restore( ref DataBuffer scrData )
	{
		return true;
	}

    public override bool DoEvent()
    {
        // && binds tighter than ||, so this fails on a missing owner, or on a dead owner when
        // CanDoOnDead is false. Subclasses such as TM_WaitDestory override CanDoOnDead to run on
        // the dead.
        if (GetOwner() == null || GetOwner().IsDead() && !CanDoOnDead())
        {
            Log("owner is not exist or already dead");
            return false;
        }
        else
        {
            return base.DoEvent();
        }
    }

    public override void Finish()
	{
		// The finished flag and the owner are read before base.Finish runs, so the check below
		// sees the state from before this call. A repeated Finish on an already finished AI skips
		// OnAIFinish.
		bool isDone = GetFinished();
        BaseObject owner = GetOwner();
		base.Finish();

        if (!isDone && owner != null && owner.mCurrentAI == this)
        {
            mOwner.mAINode.OnAIFinish(this);
        }
	}

	public void SetOwner( BaseObject baseObject )
	{
		mOwner = baseObject;
	}
	
	public BaseObject GetOwner()
	{
		return mOwner;
	}
	
	public ActiveObject GetActive()
	{
		return mOwner as ActiveObject;
	}

	public virtual bool IsNowAI()
	{
		// Dereferences the owner without a null check, so an owner must be set before this is
		// called.
		return GetOwner().mCurrentAI == this;
	}

	public ObjectAI StartNextAI( string nextAIName )
	{
		ObjectAI newAi = GetOwner().StartAI( nextAIName );
        return newAi;
	}

    public virtual void RestartAI(float waitTime)
    {
        // Only the owner's current AI reports itself finished to the AI node; any other instance
        // returns without effect.
        if (!IsNowAI())
        {
            return;
        }
		mOwner.mAINode.OnAIFinish(this);
	}

    public override void Log(string info)
    {
        base.Log(info);
    }

    public override bool _DoEvent()
    {
        return false;
    }

    public virtual string _NextAIName()
    {
        return string.Empty;
    }

    public virtual void SetTarget(BaseObject obj)
    {

    }

	public Data GetConfig(string configName)
	{
		// With no config record on the owner, an empty Data is returned instead of null.
		if(mOwner.mConfigRecord != null)
		{
			return mOwner.mConfigRecord.get(configName);
		}
		return new Data();
	}
}
