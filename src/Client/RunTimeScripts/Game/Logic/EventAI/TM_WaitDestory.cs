/// <summary>
/// Runnable on a dead owner. On start it hides the owner if the owner is dead and this is its
/// current AI.
/// </summary>
public class TM_WaitDestory : ObjectAI
{
    public TM_WaitDestory()
    {
    }

    public override bool CanDoOnDead()
    {
        return true;
    }

	public override bool _DoEvent()
	{
		_OnTimeOver();
		return true;
	}

    public override void _OnTimeOver()
    {
        if ( IsNowAI() && GetOwner().IsDead() )
        {
            GetOwner().SetVisible( false );
        }
    }
}
