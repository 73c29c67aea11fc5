/// <summary>
/// 受击时的动作缩放
/// </summary>
public class HitAnimScale : Logic.CEvent
{
}
