/// <summary>
/// Timed event that waits 0.3 seconds and then resets mRole's animation, unless the role is dead or
/// its current skill has not yet applied finish.
/// </summary>
public class TM_RoleWaitToIdle : Logic.CEvent
{
    public RoleObject mRole;

    public TM_RoleWaitToIdle()
    {
    }

    public override bool _DoEvent()
    {
        SetFinished(false);
        WaitTime(0.3f);
        return true;
    }

    public override void _OnTimeOver()
    {
        if (mRole != null && mRole.mCurrentAI is Skill && !mRole.mCurrentAI.IsApplyFinish())
        {
            return;
        }

        if (mRole != null && !mRole.IsDead())
        {
            mRole.ResetAnim();
        }
    }
}
