/// <summary>
/// Five values 0 to 4, with eSKILLEL_None at zero.
/// </summary>
public enum eSkillElementType
{
	eSKILLEL_None,
	eSKILLEL_Icy,
	eSKILLEL_Fire,
	eSKILLEL_Light,
	eSKILLEL_Dark
}
