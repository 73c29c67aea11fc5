/// <summary>
/// A single activity time type, WEEK, fixed at 2.
/// </summary>
public enum ACTIVITY_TIME_TYPE
{
	WEEK = 2
}
