/// <summary>
/// Holds points, used points, buy count and an opened flag, all private fields.
/// </summary>
public struct CompetitorData
{
	private int mPoints;

	private int mUsedPoins;

	private int mBuyCount;

	private bool mIsTreasureBoxOpened;
}
