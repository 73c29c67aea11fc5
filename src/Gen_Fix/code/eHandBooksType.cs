/// <summary>
/// Handbook categories: none, fashion and pet, numbered 0 to 2.
/// </summary>
public enum eHandBooksType
{
	eNone,
	eFashion,
	ePet
}
