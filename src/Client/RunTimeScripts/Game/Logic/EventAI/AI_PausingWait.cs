/// <summary>
/// AI step that freezes its owner's AI node on start (stops the wait timer and updates, then
/// pauses) and, if still current at first Finish, calls ModifyGroundHeight(null) and resumes the
/// node.
/// </summary>
public class AI_PausingWait : ObjectAI
{
    public AI_PausingWait()
    {
    }

    public override bool AllowMove()
    {
        return true;
    }

    public override bool _DoEvent()
    {
        GetOwner().mAINode.StopWaitTime();
        GetOwner().mAINode.StopUpdate();
        GetOwner().mAINode.Pause();
        return true;
    }

    public override void Finish()
    {
        bool isDone = GetFinished();
        SetFinished(true);
        if (!isDone && IsNowAI())
        {
			GetActive().ModifyGroundHeight( null );
            mOwner.mAINode.Continue();
        }
    }
}
