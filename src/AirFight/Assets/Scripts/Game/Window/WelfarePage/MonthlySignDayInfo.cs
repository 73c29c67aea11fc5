public class MonthlySignDayInfo
{
    public bool mIsSigned;
    /// <summary>
    /// 资源类型,
    /// </summary>
    public int mType;
    /// <summary>
    /// 物品Id
    /// </summary>
    public int mIndex;
    /// <summary>
    /// 数量.
    /// </summary>
    public int mNum;
}
