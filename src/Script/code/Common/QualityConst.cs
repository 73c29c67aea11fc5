/// <summary>
/// Exposes the five QUALITY_TYPE members as int constants, usable wherever constants are required.
/// </summary>
public static class QualityConst
{
	public const int WHITE = (int)QUALITY_TYPE.WHITE;
	public const int GREEN = (int)QUALITY_TYPE.GREEN;
	public const int BLUE = (int)QUALITY_TYPE.BLUE;
	public const int PURPLE = (int)QUALITY_TYPE.PURPLE;
	public const int ORANGE = (int)QUALITY_TYPE.ORANGE;
}
