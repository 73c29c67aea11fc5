/// <summary>
/// 从全局配置读出的常用数值 (DataCenter.msGlobalData)
/// </summary>
public struct GlobalData
{
    public float mDeadBeatTime;         // 死亡击飞的时间
    public float mDeadBeatLength;       // 死亡击飞的距离
    public float mDeadBeatHeight;       // 死亡击飞的高度
    public float mDeadDropSpeed;        // 死亡落地的速度
    public int mFlyHpRate;              // 掉血百分之多少算一次落地概率
    public int mFlyHpShanBiRate;        // 落地闪避概率
}
