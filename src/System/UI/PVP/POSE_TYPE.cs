/// <summary>
/// A single value, eNORMAL, set to 1 rather than 0.
/// </summary>
public enum POSE_TYPE
{
	eNORMAL = 1
}
