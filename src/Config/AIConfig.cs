/// <summary>
/// Base for an object's AI controller. It runs as a scheduled event, tracks the owner's current
/// ObjectAI in mOwner.mCurrentAI, and decides when a new action may start. Subclasses implement
/// Run, which is called from _DoEvent, and Next, which picks the following step. CallBack, Continue
/// and OnAIFinish drive Next; CallBack and OnAIFinish skip it while the owner's mbAIStoping flag is
/// set. StartAI stops the current action through StopAI before starting the named event and binding
/// it to the owner.
/// </summary>
public abstract class AINode : Logic.CEvent
{
	public BaseObject mOwner;

	public abstract void Run();
	public abstract void Next();

	protected AINode()
	{
	}

	public virtual void Pause()
	{
	}

	public virtual void Continue()
	{
        Next();
	}

	public virtual void Stop()
	{
	}

	public virtual void StopAI()
	{
		// Does nothing while a pausing wait is active or when there is no current action; a free
		// action is dropped without Stop being called.
		if (IsPausing())
			return;

		if (CurrentAI() == null)
			return;

		ObjectAI ai = CurrentAI();
		if (ai.mbFree)
		{
			mOwner.mCurrentAI = null;
			return;
		}

        // The flag is raised across Stop so that OnAIFinish and CallBack do not call Next and
        // start new AI while the old action is being stopped.
        mOwner.mbAIStoping = true;

		ai.Stop();

		// Stop may itself install another action, so mCurrentAI is cleared only when it is still
		// the stopped action or already empty.
		if (CurrentAI() != ai && CurrentAI() != null)
		{
			LOG.logError("AI stop after is not now ai");
		}
		else
		{
			mOwner.mCurrentAI = null;
		}
        Logic.EventCenter.Self.mTimeEventManager.RemoveEvent(this);

        mOwner.mbAIStoping = false;
	}

	public virtual bool NeedLimitPos()
	{
		return true;
	}

	public virtual bool LockAI()
	{
		return CurrentAI()!=null && !CurrentAI().GetFinished() && CurrentAI().LockAI();
	}

	public virtual bool IsStoping()
	{
		return mOwner.mbAIStoping;
	}

	public virtual bool IsPausing()
	{
        AI_PausingWait ai = mOwner.mCurrentAI as AI_PausingWait;
		return ai!=null && ai.GetFinished()==false;
	}

	public virtual void OnAIFinish(ObjectAI aiEvent)
	{
        if (!mOwner.mbAIStoping && aiEvent.IsNowAI())
			Next();
	}

	public virtual void OnAnimFinish()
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

	public ObjectAI CurrentAI()
	{
		return mOwner.mCurrentAI;
	}

	public override void CallBack(object caller)
	{
		if (mOwner.mbAIStoping == false)
			Next();
	}

	public override bool _DoEvent()
	{
		Run();
		return true;
	}

	/// <summary>
	/// Returns null and leaves the current action alone when it is locked, pausing or being
	/// stopped, or when stopping fails; it also returns null when the owner is dead and the new
	/// action cannot run on death.
	/// </summary>
	public virtual ObjectAI StartAI( string aiName )
	{
		if( LockAI() )
			return null;

		if( IsPausing() )
			return null;

		if (mOwner.mbAIStoping == true)
			return null;

		StopAI();

		if (CurrentAI() != null)
		{
			LOG.logError("Current ai stop fail");
			return null;
		}

		ObjectAI ret = Logic.EventCenter.Self.StartEvent(aiName) as ObjectAI;
		if( ret != null )
		{
            if (!ret.CanDoOnDead() && mOwner.IsDead())
                return null;

			ret.SetOwner(mOwner);
			mOwner.mCurrentAI = ret;
		}
		else
		{
			LOG.logError("No exist ai >" + aiName);
		}
		return ret;
	}

	public BaseObject GetOwner()
	{
		return mOwner;
	}

	public ActiveObject GetActive()
	{
		return mOwner as ActiveObject;
	}
}

public class Node_DefaultAINode : AINode
{

	public Node_DefaultAINode()
	{
	}

	public override void Run()
	{
	}

	public override void Next()
	{
	}

	public override void OnAIFinish(ObjectAI aiEvent)
	{
        if (!mOwner.mbAIStoping && aiEvent.IsNowAI())
			mOwner.ResetAnim();
	}
}

public class Node_EmptyAINode : AINode
{
	public Node_EmptyAINode()
	{
	}

	public override void Run()
	{
	}

	public override void Next()
	{
	}

	public override void OnAIFinish(ObjectAI aiEvent)
	{
	}
}
