/// <summary>
/// Monster factory variant that produces eYaBiaoChe objects as YaBiaoChe instances, configured from
/// the monster config table.
/// </summary>
public class YaBiaoCheFactory : MonsterFactory
{
    public YaBiaoCheFactory()
		: base()
	{
	}

	public override OBJECT_TYPE GetObjectType()
	{
		return OBJECT_TYPE.eYaBiaoChe;
	}

	public override BaseObject NewObject()
	{
		return new YaBiaoChe();
	}

	public override DataTable.NiceTable GetConfigTable()
	{
		return DataCenter.mMonsterConfigTable;
	}
}
