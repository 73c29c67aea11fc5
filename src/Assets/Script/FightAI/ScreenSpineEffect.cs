/// <summary>
/// 全屏的 Spine 动画特效
/// </summary>
public class ScreenSpineEffect : SpineEffect
{
}
