public enum eVIPRechargeType
{
	eRecharge,
	eVIP
}
