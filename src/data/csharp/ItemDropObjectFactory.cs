/*
 * Creates ItemDropObject instances for eItemDrop, so their records are looked up in the item
 * config table.
 */
using System.Runtime.CompilerServices;

public class ItemDropObjectFactory : ObjectFactory
{
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eItemDrop;
    }

    public override BaseObject NewObject()
    {
        return new ItemDropObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mItemConfig;
    }
}
