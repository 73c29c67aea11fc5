/// <summary>
/// Holds one packet constant, CLIENT_SERVER, with the value 0.
/// </summary>
public static class DefinePacket
{
	public const int CLIENT_SERVER = 0;
}
