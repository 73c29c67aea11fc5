/*
 * Event factory that keeps freed events on a stack and hands them out again before it creates new
 * ones.
 */
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// 事件池: Free() 的事件回到池里 (InitData 还原), 再创建时先从池里取
    /// </summary>
    public class DefineEventPoolFactory<T> : DefineFactory<T> where T : tEvent, new()
    {
        protected Stack<tEvent> mPool = new Stack<tEvent>();

        public DefineEventPoolFactory()
        {
        }

        public DefineEventPoolFactory(int pingType, bool bShowWait = false)
            : base(pingType, bShowWait)
        {
        }

        public override tEvent StartEvent()
        {
            // A pooled event only has mbFree cleared here; any other reset happens in
            // base.FreeEvent.
            if (mPool.Count <= 0)
                return base.StartEvent();
            tEvent evt = mPool.Pop();
            evt.mbFree = false;
            return evt;
        }

        public override bool IsPool()
        {
            return true;
        }

        public override void FreeEvent(tEvent evt)
        {
            base.FreeEvent(evt);
            // The pool has no size limit; every freed event is kept for reuse.
            mPool.Push(evt);
        }
    }
}
