namespace Logic
{
    /// <summary>
    /// 没有注册类的事件, 只带名字和数据 (EventCenter.StartDefaultEvent)
    /// </summary>
    public class DefaultEvent : CEvent
    {
    }
}
