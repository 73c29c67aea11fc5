/*
 * Holds two sort keys stored as longs plus an ascending flag; each constructor widens its inputs
 * into those two longs.
 */
using System;

public class SortListParam
{
	public long mParamA;
	public long mParamB;
	public bool mbAscending;
	public SortListParam(int paramA, int paramB, bool bAscending = true)
	{
		mParamA = paramA;
		mParamB = paramB;
		mbAscending = bAscending;
	}
	
	public SortListParam(long paramA, long paramB, bool bAscending = true)
	{
		mParamA = paramA;
		mParamB = paramB;
		mbAscending = bAscending;
	}
	public SortListParam(bool a, bool b, bool bAscending = true)
	{
		// Convert.ToInt64 maps true to 1 and false to 0, so bool keys compare like numbers.
		mParamA = Convert.ToInt64(a);
		mParamB = Convert.ToInt64(b);
		mbAscending = bAscending;
	}
}
