/// <summary>
/// A single value. Translate returns text unchanged while it is selected.
/// </summary>
public enum eLocalizedLanguage
{
	eSimpleChinese
}
