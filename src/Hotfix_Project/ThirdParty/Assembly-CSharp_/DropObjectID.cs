/// <summary>
/// Gives the bounds 301 and 400 of an id block for drop objects.
/// </summary>
internal enum DropObjectID
{
	MinID = 301,
	MaxID = 400
}
