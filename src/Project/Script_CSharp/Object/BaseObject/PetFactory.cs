/// <summary>
/// Object factory for the ePET type: it creates PetObject instances and gives DataCenter.mPetConfig
/// as their config table.
/// </summary>
public class PetFactory : ObjectFactory
{
    public PetFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.ePET;
    }

    public override BaseObject NewObject()
    {
        return new PetObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mPetConfig;
    }
}
