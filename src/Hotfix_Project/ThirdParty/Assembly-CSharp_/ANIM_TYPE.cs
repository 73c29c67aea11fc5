/// <summary>
/// Eight animation types numbered zero to seven, with eAnim_Idle as zero and so the default.
/// </summary>
internal enum ANIM_TYPE
{
	eAnim_Idle,
	eAnim_Leisure,
	eAnim_Happy,
	eAnim_Look,
	eAnim_Molest,
	eAnim_Goback,
	eAnim_Attack,
	eAnim_Angry
}
