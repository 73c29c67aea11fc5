/// <summary>
/// Ping levels as integer constants: short is 1, middle is 2.
/// </summary>
public static class DEFINE_PING
{
	public const int PING_SHORT = 1;
	public const int PING_MIDDLE = 2;
}
