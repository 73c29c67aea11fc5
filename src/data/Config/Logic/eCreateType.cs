/// <summary>
/// Creation modes kept as int constants; the only one, OnlyWindow, is 0.
/// </summary>
public static class eCreateType
{
	public const int OnlyWindow = 0;
}
