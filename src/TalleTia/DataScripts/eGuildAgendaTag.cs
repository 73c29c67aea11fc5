/// <summary>
/// Two values: eCommon is 0 and eActivity is 1.
/// </summary>
public enum eGuildAgendaTag
{
	eCommon,
	eActivity
}
