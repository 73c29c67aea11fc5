/// <summary>
/// 通知其他客户端 击飞目标
/// </summary>
public class CS_SkillHitObjectJumpUDP : SC_SkillHitObjectJump
{   
    public CS_SkillHitObjectJumpUDP()
    {

    }

    /// <summary>
    /// Sends this event through tUDPSyncEvent.Start, which drops it when UDP is not ready.
    /// </summary>
    public override void Start()
    {
        tUDPSyncEvent.Start(this);
    }
}
