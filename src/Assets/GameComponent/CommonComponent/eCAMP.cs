/// <summary>
/// Camp setting for objects; only the unset value is declared.
/// </summary>
public enum eCAMP
{
	eUnSetCamp
}
