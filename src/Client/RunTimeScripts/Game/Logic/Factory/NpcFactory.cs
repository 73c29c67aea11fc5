/// <summary>
/// Object factory for the NPC type: it creates NpcObject instances and supplies the monster config
/// table.
/// </summary>
public class NpcFactory : ObjectFactory
{
    public NpcFactory()
        : base()
    {

    }
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eNPC;
    }

    public override BaseObject NewObject()
    {
        return new NpcObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mMonsterConfigTable;
    }
}
