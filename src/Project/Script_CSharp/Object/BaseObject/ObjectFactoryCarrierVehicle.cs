/// <summary>
/// 运载载具工厂
/// </summary>
public class CarrierVehicleFactory : MonsterFactory
{
	public  CarrierVehicleFactory()
	{
	}

	public override    OBJECT_TYPE            GetObjectType()                 { return OBJECT_TYPE.eCARR_VEHICLE; }
	public override    BaseObject        NewObject() 				{ return new CarrierVehicle();}
	/// <summary>
	/// Carrier vehicle config records are looked up in the monster config table whenever a caller
	/// goes through GetConfigTable.
	/// </summary>
	public override DataTable.NiceTable    GetConfigTable()                    { return DataCenter.mMonsterConfigTable; }
}
