namespace Logic
{
    /// <summary>
    /// 没有自带数据的事件 (数据由 setData 给出或子类自己提供)
    /// </summary>
    public class BaseEvent : tEvent
    {
    }
}
