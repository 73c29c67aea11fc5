/// <summary>
/// Six action states, with eMoveStop as zero, so uninitialized values read as eMoveStop.
/// </summary>
public enum ActionState
{
	eMoveStop,
	eMoveLeft,
	eMoveRight,
	eJump,
	eIdle,
	ACTION_HIT_FLY_STIFF
}
