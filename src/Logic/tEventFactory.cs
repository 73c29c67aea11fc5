/*
 * Base class for event factories: a subclass supplies NewEvent. StartEvent stamps each new event
 * with this factory and clears its free flag, which ties the event's name, EventCenter and Free
 * back to the factory. A freed event ends up in FreeEvent, where the base resets it with InitData
 * and marks it free. NameToID hashes an event name to a non-negative int.
 */
namespace Logic
{
    /// <summary>
    /// 事件工厂的基类: 注册到 EventCenter 的名字下, 按名字创建事件
    /// 事件用完后 Free() 还给它的工厂
    /// </summary>
    public abstract class tEventFactory
    {
        public string mEventName = string.Empty;
        public int mID = 0;
        public EventCenter mEventCenter;

        // 网络事件的设置: 等待回复的时间级别, 是否显示等待界面
        public int mPingType = 0;
        public bool mbShowWait = false;

        public abstract tEvent NewEvent();

        public virtual tEvent StartEvent()
        {
            // NewEvent may return null, and the null is passed back unchanged.
            tEvent evt = NewEvent();
            if (evt != null)
            {
                evt.mFactory = this;
                evt.mbFree = false;
            }
            return evt;
        }

        // 用完的事件是否还回池中再用 (DefineEventPoolFactory); 不是的每次新建
        public virtual bool IsPool()
        {
            return false;
        }

        public virtual void FreeEvent(tEvent evt)
        {
            evt.InitData();
            evt.mbFree = true;
        }

        public string GetEventName()
        {
            return mEventName;
        }

        /// <summary>
        /// 事件名字对应的 ID, 各端一样 (FNV-1a)
        /// </summary>
        static public int NameToID(string eventName)
        {
            uint hash = 2166136261;
            foreach (char c in eventName)
            {
                // unchecked lets the multiplication wrap modulo 2^32; each step XORs in one UTF-16
                // char, not one byte.
                hash = unchecked((hash ^ c) * 16777619);
            }
            // Clearing bit 31 keeps the result of the cast between 0 and int.MaxValue.
            return (int)(hash & 0x7FFFFFFF);
        }
    }
}
