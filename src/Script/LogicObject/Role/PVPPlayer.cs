/// <summary>
/// 竞技场里的对手: 能打到主角, 血量显示在 PVPBattle 界面上
/// </summary>
public class PVPPlayer : RoleObject
{
    public PVPPlayer()
    {
    }

    public override void Start()
    {
        base.Start();
        // The battle window is linked only if it exists and is open when this player starts.
        PVPBattle battle = UI.GetWindow("PVPBattle") as PVPBattle;
        if (battle != null && battle.IsOpen())
        {
            battle.InitStart(this);
        }
    }

    public override void ShowHp()
    {
        base.ShowHp();
        // After the usual display, the hp is also pushed to the PVPBattle label.
        UI.RunActive("PVPBattle", "SetPlayerHpLabel", this);
    }
}
