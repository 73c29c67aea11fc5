using UnityEngine;

/// <summary>
/// 匀减速变化的数值: 从起点以初速度出发, 到终点时速度减为零 (如子弹上升到最高点)
/// </summary>
public class SubSpeedValue : DropValue
{
    /// <summary>
    /// speed 为初速度
    /// </summary>
    public override void StartBySpeed(float from, float to, float speed)
    {
        Start(from, to, speed > 0.001f ? 2f * Mathf.Abs(to - from) / speed : 0f);
    }

    protected override float GetRate(float timeRate)
    {
        float leftRate = 1f - timeRate;
        return 1f - leftRate * leftRate;
    }
}
