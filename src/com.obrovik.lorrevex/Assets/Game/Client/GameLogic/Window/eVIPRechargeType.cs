/// <summary>
/// Recharge or VIP kinds; numbering starts at 1, so eVIP is 2.
/// </summary>
public enum eVIPRechargeType
{
	eRecharge = 1,
	eVIP
}
