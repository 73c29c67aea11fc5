/// <summary>
/// Five object states, numbered from IDLE at zero to DEAD at four.
/// </summary>
public enum EObjectState
{
	IDLE,
	MOVING,
	ATTACK,
	Hit,
	DEAD
}
