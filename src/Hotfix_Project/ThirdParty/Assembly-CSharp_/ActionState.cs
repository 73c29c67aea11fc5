public enum ActionState
{
	eMoveStop,
	eMoveLeft,
	eMoveRight,
	eJump
}
