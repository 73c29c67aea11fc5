/*
 * Request event whose _DoEvent does no work and always returns true.
 */
using Logic;

public class CS_RequestStageFriendInteraction : NetRequest
{
    public override bool _DoEvent()
    {
        return true;
    }
}
