namespace Logic
{
    /// <summary>
    /// 带 NiceData 数据的事件
    /// </summary>
    public class CEvent : BaseEvent
    {
        public CEvent()
        {
            mData = new NiceData();
        }
    }
}
