/*
 * Request event whose _DoEvent does nothing and returns true.
 */
using Logic;

public class CS_SceneSettlementDone : NetRequest
{

    public override bool _DoEvent()
    {
        return true;
    }
}
