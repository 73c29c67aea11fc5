/// <summary>
/// Object factory for eROLE that creates RoleObject instances and supplies DataCenter.mCharBase as
/// their config table.
/// </summary>
public class RoleFactory : ObjectFactory
{
    public RoleFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eROLE;
    }

    public override BaseObject NewObject()
    {
        return new RoleObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mCharBase;
    }
}
