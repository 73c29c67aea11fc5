/// <summary>
/// Request kinds for cash rewards; the only one buys a VIP gift.
/// </summary>
public enum CashRewardRequestType
{
	eBuyVIPGift
}
