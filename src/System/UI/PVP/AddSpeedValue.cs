/// <summary>
/// 匀加速变化的数值: 从起点静止出发, 在给定时间内加速到终点 (与 DropValue 同一变化)
/// </summary>
public class AddSpeedValue : DropValue
{
}
