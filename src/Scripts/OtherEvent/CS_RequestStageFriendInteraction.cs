using Logic;
using shared;

public class CS_RequestStageFriendInteraction : NetRequest
{
    public override bool _DoEvent()
    {
        return true;
    }
}
