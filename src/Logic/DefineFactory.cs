/*
 * Event factory that builds each event with new T() and can store a ping type and a wait-display
 * flag.
 */
namespace Logic
{
    /// <summary>
    /// 每次创建一个新的 T 事件
    /// </summary>
    public class DefineFactory<T> : tEventFactory where T : tEvent, new()
    {
        public DefineFactory()
        {
        }

        public DefineFactory(int pingType, bool bShowWait = false)
        {
            mPingType = pingType;
            mbShowWait = bShowWait;
        }

        public override tEvent NewEvent()
        {
            return new T();
        }
    }
}
