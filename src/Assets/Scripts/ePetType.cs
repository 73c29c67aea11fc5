/// <summary>
/// Pet kinds, numbered 0 to 3 in declared order.
/// </summary>
public enum ePetType
{
	eAttack,
	eDefense,
	eReply,
	eHelp
}
