/// <summary>
/// 技能带动的后退移动
/// </summary>
public class MoveBackTool : AI_HitFlyStiff
{
}
