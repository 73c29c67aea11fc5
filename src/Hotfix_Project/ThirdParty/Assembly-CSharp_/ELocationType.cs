/// <summary>
/// Five location types, with POSITION as zero and so the default value.
/// </summary>
public enum ELocationType
{
	POSITION,
	BONE,
	OBJECT_POS,
	OBJECT_BOX,
	CENTER
}
