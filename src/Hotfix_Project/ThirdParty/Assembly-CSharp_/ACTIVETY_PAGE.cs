/// <summary>
/// Page kinds start at one, so a default zero value matches no named member.
/// </summary>
public enum ACTIVETY_PAGE
{
	eCommon = 1,
	eOperate,
	eSoonOpen
}
