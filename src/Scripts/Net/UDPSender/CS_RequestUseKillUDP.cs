/// <summary>
/// 使用UDP发送技能
/// </summary>
public class CS_RequestUseKillUDP : SC_UseSkill
{
    public CS_RequestUseKillUDP()
    {
        
    }

    /// <summary>
    /// Forces key 10 to false, then runs the inherited SC_UseSkill handling; it returns true
    /// whatever base returns.
    /// </summary>
    public override bool _DoEvent()
    {
        set(10, false);  // 确保这个设为FALSE
        base._DoEvent();
        return true;
    }

    public override void Start()
    {
        tUDPSyncEvent.Start(this);
    }
}
