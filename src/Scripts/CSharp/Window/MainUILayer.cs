/// <summary>
/// A single value, RoleFashion, fixed at -510.
/// </summary>
public enum MainUILayer
{
	RoleFashion = -510
}
