/// <summary>
/// 等待关闭音效的事件
/// </summary>
public class TM_SoundWaitCloseEvent : Logic.CEvent
{
}
