/// <summary>
/// Troop window pages, numbered 0 to 2 in declared order.
/// </summary>
public enum eTroopWindowPage
{
	eAll,
	eCreat,
	eModify
}
