/// <summary>
/// Factory for ePVP_PLAYER objects; each call creates a new PVPPlayer.
/// </summary>
public class PVPPlayerFactory : RoleFactory
{
    public PVPPlayerFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.ePVP_PLAYER;
    }

    public override BaseObject NewObject()
    {
        return new PVPPlayer();
    }
}
