/*
 * Event factory like DefineFactory that writes a GENERAL log line with the event name before each
 * new event is built.
 */
namespace Logic
{
    /// <summary>
    /// 创建 T 事件并记录日志
    /// </summary>
    public class DefineFactoryLog<T> : DefineFactory<T> where T : tEvent, new()
    {
        public DefineFactoryLog()
        {
        }

        public DefineFactoryLog(int pingType, bool bShowWait = false)
            : base(pingType, bShowWait)
        {
        }

        public override tEvent NewEvent()
        {
            EventCenter.Log(LOG_LEVEL.GENERAL, "Create event > " + mEventName);
            return base.NewEvent();
        }
    }
}
