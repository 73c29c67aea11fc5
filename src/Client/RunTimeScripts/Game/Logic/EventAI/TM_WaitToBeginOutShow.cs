/// <summary>
/// Runnable on a dead owner. It calls WaitTime(3) on start, and when the wait ends it hides the
/// owner if this is still its current AI.
/// </summary>
public class TM_WaitToBeginOutShow : ObjectAI
{
	public float mOutTime = 3.0f;
    public TM_WaitToBeginOutShow()
    {
    }

    public override bool CanDoOnDead()
    {
        return true;
    }

    public override bool _DoEvent()
    {
        WaitTime( 3 );
        return true;
    }

    public override void _OnTimeOver()
    {
        if ( IsNowAI() )
        {
            GetOwner().SetVisible( false );
        }
    }
}
