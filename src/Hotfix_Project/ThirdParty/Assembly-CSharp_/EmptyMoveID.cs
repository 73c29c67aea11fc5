/// <summary>
/// Bounds ids 401 to 450, directly after DropObjectID's block of 301 to 400.
/// </summary>
internal enum EmptyMoveID
{
	MinID = 401,
	MaxID = 450
}
