/// <summary>
/// 匀减速移动的位置: 从起点出发, 到终点时速度减为零 (被击退)
/// </summary>
public class SubSpeedVector2 : AddSpeedJumpOperate
{
    public SubSpeedVector2()
    {
        mRate = new SubSpeedValue();
    }
}
