/// <summary>
/// 表情: 表情表 Expression 中的索引
/// </summary>
public class TM_ExpressionShowEffect
{
    public enum eExpressionBag
    {
        /// <summary>
        /// These values are indices into the Expression table, not a 0-based order.
        /// </summary>
        eIdle = 100,
        eHit = 101,
    }
}
