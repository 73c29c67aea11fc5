/// <summary>
/// 一场行会战的战绩: 左右两个行会, 结果 (1 左胜, 2 右胜, 其它平局)
/// </summary>
public class GuildBattleRecord
{
    public int mLeftID;
    public string mLeftName = string.Empty;
    public int mLeftLevel;
    public int mLeftIcon;
    public int mRightID;
    public string mRightName = string.Empty;
    public int mRightLevel;
    public int mRightIcon;
    public int mResult;
    public bool mbSelf;
}
