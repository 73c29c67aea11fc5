/// <summary>
/// Value struct holding shop id, level, config index and a DataTable.DataRecord for that shop.
/// </summary>
internal struct ChildShopInfo
{
	public int mShopId;

	public int mShopLevel;

	public int mShopCfgIndex;

	public DataTable.DataRecord mShopCfgRec;
}
