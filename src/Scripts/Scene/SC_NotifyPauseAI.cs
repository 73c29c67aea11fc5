/// <summary>
/// Pauses an object on notice by starting its AI_PausingWait AI, and when SHOW_IDLE is true also
/// plays its battle idle animation; IDs that match no object are ignored.
/// </summary>
public class SC_NotifyPauseAI : Logic.CEvent
{
    public SC_NotifyPauseAI()
    { 
        
    }

    /// <summary>
    // ID	int
    /// </summary>
    public override bool _DoEvent()
    {
        int nObjID = (int)get("ID");
        BaseObject pObj = ObjectManager.Self.GetObject(nObjID);
        if (pObj != null)
        {
            pObj.StartAI("AI_PausingWait");
            bool bShowIdle = (bool)get("SHOW_IDLE");
            if(bShowIdle)
            {
                pObj.PlayBattleIdleAnim(false);
            }
        }

        return true;
    }
};
