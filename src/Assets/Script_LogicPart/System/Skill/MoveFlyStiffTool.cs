/// <summary>
/// 技能带动的击飞移动
/// </summary>
public class MoveFlyStiffTool : AI_HitFlyStiff
{
}
