/// <summary>
/// 等待播放音效的事件
/// </summary>
public class TM_WaitPlaySound : Logic.CEvent
{
}
