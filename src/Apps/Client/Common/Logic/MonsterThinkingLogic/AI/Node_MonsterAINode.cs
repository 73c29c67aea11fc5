/// <summary>
/// A passive node: Run and Next do nothing. When the owner's current AI finishes while AI is not
/// stopping, it resets the owner's animation.
/// </summary>
public class Node_MonsterAINode : AINode
{
	public override void Run ()
	{
	}
	
	public override void Next ()
	{
	}
	
	public override void OnAIFinish (ObjectAI aiEvent)
	{
		if(!mOwner.mbAIStoping && aiEvent.IsNowAI())
			mOwner.ResetAnim();
	}
}
