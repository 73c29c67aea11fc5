// index of the Expression table
public enum eExpressionIndex
{
	Idle = 100,
	Dead = 104
}
