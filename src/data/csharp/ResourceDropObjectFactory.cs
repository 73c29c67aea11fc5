/*
 * Creates ResourceDropObject instances for eResourceDrop, so their records are looked up in the
 * resource config table.
 */
using System.Runtime.CompilerServices;

public class ResourceDropObjectFactory : ObjectFactory
{
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eResourceDrop;
    }

    public override BaseObject NewObject()
    {
        return new ResourceDropObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mResourceConfig;
    }
}
