/*
 * Creates EmptyMoveObject instances for eEmptyMove and gives them the prop config table to look up
 * their records.
 */
using System.Runtime.CompilerServices;

public class EmptyMoveObjectFactory : ObjectFactory
{
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eEmptyMove;
    }

    public override BaseObject NewObject()
    {
        return new EmptyMoveObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}
