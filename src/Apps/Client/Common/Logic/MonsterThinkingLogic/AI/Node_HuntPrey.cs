/// <summary>
/// Keeps its owner hunting one prey. Run makes PREY the current enemy and calls Next, which tries
/// to start AI_HuntPrey on that enemy. If that fails, the owner idles and UpdateLoop is polled
/// every 0.1 seconds until a hunt starts. When the owner's current AI finishes and the node is not
/// stopping, it idles for 0.5 seconds and tries again. At most one poll event is kept: the old one
/// is finished before a new one is made, and also once a hunt starts or the node finishes.
/// </summary>
public class Node_HuntPrey : AINode
{
	Logic.tEvent mUpdateEvent;
	ActiveObject mPey;
	AINode mLastNode;
	
	AI_HuntPrey mHuntAI;
	
	public override void Run ()
	{
		mPey = getObject("PREY") as ActiveObject;		
		mLastNode = getObject("LAST_NODE") as AINode;
		mOwner.SetCurrentEnemy(mPey);
		
		Next();
	}
	
	public override void Next ()
	{
		if(!TrackAttack())
		{
			mOwner.ResetIdle();
			if(mUpdateEvent!=null)
				mUpdateEvent.Finish();
			mUpdateEvent = Logic.EventCenter.WaitUpdate(this, "UpdateLoop", null , 0.1f);
		}
	}
	
	public override void OnAIFinish (ObjectAI aiEvent)
	{
		if(!IsStoping() && aiEvent.IsNowAI())
		{
			mOwner.ResetIdle();
			WaitTime(0.5f);
		}
	}
	
	public override void _OnTimeOver ()
	{
		Next();
	}
	
	public bool UpdateLoop(object secondTime)
	{
		// Returns true for as long as no hunt AI could be started.
		return !TrackAttack();
	}
		
	public bool TrackAttack()
	{
		// Returns false when there is no enemy, the enemy is dead, or the AI is locked, so the
		// caller goes on idling and polling.
		if(mOwner.GetCurrentEnemy() == null || mOwner.GetCurrentEnemy().IsDead())
			return false;
		
		if(LockAI())
			return false;
		
		mHuntAI = StartAI("AI_HuntPrey") as AI_HuntPrey;
		if(mHuntAI != null)
		{
			mHuntAI.mDistributedOpId = (int)get("DISTR_ID");
			mHuntAI.SetTarget(mOwner.GetCurrentEnemy());
			mHuntAI.DoEvent();
			if(mUpdateEvent != null)
				mUpdateEvent.Finish();
			return true;
		}
		return false;
	}
	
	public override bool _OnFinish ()
	{
		if(mUpdateEvent != null)
			mUpdateEvent.Finish();
		return true;
	}
}
