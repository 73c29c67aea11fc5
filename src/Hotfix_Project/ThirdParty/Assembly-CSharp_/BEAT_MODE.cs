/// <summary>
/// eHitBeat shares value 0 with eStiffBeat and GE shares value 5 with eGeDangHitBeat, so each pair
/// compares equal.
/// </summary>
public enum BEAT_MODE
{
	eStiffBeat,
	eHangBeat,
	eDeadBeat,
	eChargeBeat,
	eAssaultWind,
	eGeDangHitBeat,
	eHitBeat = eStiffBeat,
	GE = eGeDangHitBeat
}
