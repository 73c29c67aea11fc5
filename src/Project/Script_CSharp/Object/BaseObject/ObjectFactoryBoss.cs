/// <summary>
/// Factories for a boss and its parts: each reports its own object type, builds a new BigBoss or
/// BossPartMonster, and reads config from the monster config table, the same table ObjectFactory
/// already returns by default.
/// </summary>
public class BigBossFactory : ObjectFactory
{
	public  BigBossFactory()
	{
	}

	public override    OBJECT_TYPE            GetObjectType()                 { return OBJECT_TYPE.eBIGBOSS; }
	public override    BaseObject        NewObject() 				{ return new BigBoss();}
	public override DataTable.NiceTable    GetConfigTable()                    { return DataCenter.mMonsterConfigTable; }
}

public class PartMonsterFactory : ObjectFactory
{
	public  PartMonsterFactory()
	{
	}
	
	public override    OBJECT_TYPE            GetObjectType()                 { return OBJECT_TYPE.ePARTMONSTER; }
	public override    BaseObject        NewObject() 				{ return new BossPartMonster();}
	public override DataTable.NiceTable    GetConfigTable()                    { return DataCenter.mMonsterConfigTable; }
}
