/// <summary>
/// Equipment kinds numbered from 1: equip, jewelry, fashion, as 1 to 3.
/// </summary>
public enum eEquipType
{
	eEquip = 1,
	eJewelry,
	eFashion
}
