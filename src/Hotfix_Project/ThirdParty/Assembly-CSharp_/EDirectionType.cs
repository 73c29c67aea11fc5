/// <summary>
/// Five direction types, with NONE as zero and so the default value.
/// </summary>
public enum EDirectionType
{
	NONE,
	BONE,
	OTHER,
	OWNER,
	LINE
}
