/// <summary>
/// Lists abnormal states from eABS_None at zero; ABS_MAX_COUNT equals 8, the number of members
/// before it.
/// </summary>
public enum ABNORMAL_STATE
{
	eABS_None,
	eABS_Bleed,
	eABS_Frozen,
	eABS_Dizziness,
	eABS_Burn,
	eABS_Electrified,
	eABS_Weakness,
	eABS_Poison,
	ABS_MAX_COUNT
}
