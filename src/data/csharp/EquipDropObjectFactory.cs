/*
 * Creates EquipDropObject instances for eEquipDrop, so their records are looked up in the
 * equipment config table.
 */
using System.Runtime.CompilerServices;

public class EquipDropObjectFactory : ObjectFactory
{
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eEquipDrop;
    }

    public override BaseObject NewObject()
    {
        return new EquipDropObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mEquipConfig;
    }
}
