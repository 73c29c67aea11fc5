/*
 * Holds one event's keyed data, its run and finish steps and its timing hooks. The data accessors
 * forward to the tNiceData returned by getData(), so a data object must be set before they are
 * used. An event started by a factory reaches its EventCenter and time manager through that
 * factory. WaitTime and StartUpdate register the event with the manager, which later calls
 * DoOverTime and Update, while Finish and InitData only clear the scheduling flags. Free hands the
 * event to its factory's FreeEvent, or resets it in place when it has no factory.
 */
using DataTable;

namespace Logic
{
    /// <summary>
    /// 事件的基类: 由工厂按名字创建, DoEvent 执行 _DoEvent
    /// 可以等待时间 (WaitTime 到时调用 _OnTimeOver), 每帧更新 (StartUpdate 后调用 Update, 返回 false 停止)
    /// Finish 结束事件 (停止等待和更新, 调用 _OnFinish), Free 还给工厂
    /// 事件的数据在 getData() 的 NiceData 里, 按名字存取
    /// </summary>
    public abstract partial class tEvent
    {
        /// <summary>
        /// Set by tEventFactory.StartEvent; it decides the event's name, its center and where Free
        /// sends it. mbFree becomes true after Free, and StartEvent clears it.
        /// </summary>
        public tEventFactory mFactory;
        public bool mbFree = false;

        /// <summary>
        /// While this is null, the data accessors below throw a NullReferenceException, whereas
        /// Dump and InitData check for null.
        /// </summary>
        protected tNiceData mData;
        protected bool mbFinished = false;

        /// <summary>
        /// Scheduling state read and written by TimeEventManager: the absolute time at which the
        /// wait ends, and whether the event takes part in the wait pass and the update pass.
        /// </summary>
        internal float mWaitOverTime = 0;
        internal bool mbWaiting = false;
        internal bool mbUpdating = false;

        //-------------------------------------------------------------------------
        // 数据

        public virtual tNiceData getData()
        {
            return mData;
        }

        public virtual void setData(tNiceData data)
        {
            mData = data;
        }

        public Data this[string key]
        {
            get { return get(key); }
            // The setter goes through the tNiceData indexer, which stores the object wrapped by
            // the Data, or null for a null Data.
            set { getData()[key] = value; }
        }

        public Data this[int index]
        {
            get { return get(index); }
            set { getData()[index] = value; }
        }

        public Data get(string key)
        {
            return getData().get(key);
        }

        public Data get(int index)
        {
            return getData().get(index);
        }

        public bool get(string key, out int value)
        {
            return getData().get(key, out value);
        }

        public bool get(string key, out bool value)
        {
            return getData().get(key, out value);
        }

        public bool get(string key, out string value)
        {
            return getData().get(key, out value);
        }

        public bool get(string key, out ulong value)
        {
            return getData().get(key, out value);
        }

        public void set(string key, object value)
        {
            getData().set(key, value);
        }

        public void set(int index, object value)
        {
            getData().set(index, value);
        }

        public object getObject(string key)
        {
            return getData().getObject(key);
        }

        public object getObject(int index)
        {
            return getData().getObject(index);
        }

        public int getInt(string key)
        {
            return getData().getInt(key);
        }

        public string getString(string key)
        {
            return getData().getString(key);
        }

        public bool getBool(string key)
        {
            return getData().getBool(key);
        }

        public NiceData getNice(string key)
        {
            return getData().getNice(key);
        }

        public NiceTable getTable(string key)
        {
            return getData().getTable(key);
        }

        /// <summary>
        /// Overloaded by argument: with a key it returns the stored value as a DataBuffer, or null
        /// when the value is missing or of another type.
        /// </summary>
        public DataBuffer getData(string key)
        {
            return getData().getObject(key) as DataBuffer;
        }

        public virtual bool serialize(ref DataBuffer data)
        {
            return getData().serialize(ref data);
        }

        public virtual bool restore(ref DataBuffer data)
        {
            return getData().restore(ref data);
        }

        //-------------------------------------------------------------------------
        // 名字, 工厂和事件中心

        public string GetEventName()
        {
            // Without a factory, the class name is used as the event name.
            return mFactory != null ? mFactory.GetEventName() : GetType().Name;
        }

        public tEventFactory GetEventFactory()
        {
            return mFactory;
        }

        public EventCenter GetEventCenter()
        {
            // An event whose factory belongs to a center uses that center; every other event uses
            // EventCenter.Self.
            if (mFactory != null && mFactory.mEventCenter != null)
                return mFactory.mEventCenter;
            return EventCenter.Self;
        }

        public tEvent StartEvent(string eventName)
        {
            return GetEventCenter().StartEvent(eventName);
        }

        //-------------------------------------------------------------------------
        // 执行和结束

        public virtual bool DoEvent()
        {
            // Only forwards to _DoEvent, which subclasses override; the base version returns
            // false, meaning nothing was done.
            return _DoEvent();
        }

        public virtual bool _DoEvent()
        {
            return false;
        }

        /// <summary>
        /// 把另一个事件交给这个事件处理, 返回是否处理了
        /// </summary>
        public bool OnEvent(ref tEvent evt)
        {
            // The event is passed on unchanged to _OnEvent, whose base version declines by
            // returning false.
            return _OnEvent(evt);
        }

        public virtual bool _OnEvent(tEvent evt)
        {
            return false;
        }

        /// <summary>
        /// 等待中的事件完成后回调
        /// </summary>
        public virtual void CallBack(object caller)
        {
            // A finished wait leads to running this event's own DoEvent; the base ignores the
            // caller argument.
            DoEvent();
        }

        public virtual void Finish()
        {
            // The flag is set before the steps below, so Finish runs only once even if _OnFinish
            // calls it again, until SetFinished(false) or InitData clears the flag.
            if (mbFinished)
                return;
            mbFinished = true;
            // Only the flags are cleared here; the time manager drops the event from its lists on
            // its next Process.
            StopWaitTime();
            StopUpdate();
            _OnFinish();
        }

        public virtual bool _OnFinish()
        {
            return true;
        }

        public bool GetFinished()
        {
            return mbFinished;
        }

        public void SetFinished(bool bFinished)
        {
            mbFinished = bFinished;
        }

        public void Free()
        {
            // A second Free on an event that is already freed returns at once.
            if (mbFree)
                return;
            if (mFactory != null)
            {
                mFactory.FreeEvent(this);
            }
            else
            {
                // With no factory, the event takes the same steps the base FreeEvent would take:
                // it resets itself and marks itself free.
                InitData();
                mbFree = true;
            }
        }

        /// <summary>
        /// 还原到刚创建的状态, 事件回到池里时调用
        /// </summary>
        public virtual void InitData()
        {
            StopWaitTime();
            StopUpdate();
            mbFinished = false;
            // The network id and the response flag are reset as well, so a reused event carries
            // nothing over from a previous message.
            mNetID = 0;
            mbNetResp = false;
            // The data object is kept and emptied, so a reused event keeps the same tNiceData
            // instance.
            if (mData != null)
                mData.clear();
        }

        //-------------------------------------------------------------------------
        // 时间

        public virtual bool WaitTime(float waitTime)
        {
            // Because this goes through AppendWaitEvent, calling it again while waiting restarts
            // the wait from the current time instead of adding a second entry. For example,
            // WaitTime(3) at time 5 fires at time 8.
            GetEventCenter().mTimeEventManager.AppendWaitEvent(this, waitTime);
            return true;
        }

        public void StopWaitTime()
        {
            mbWaiting = false;
        }

        /// <summary>
        /// 立即到时
        /// </summary>
        public void DoOverTime()
        {
            // The flag is cleared before _OnTimeOver so that an override can call WaitTime to arm
            // the event again; clearing it afterwards would cancel that new wait.
            mbWaiting = false;
            _OnTimeOver();
        }

        public virtual void _OnTimeOver()
        {
            // By default, a timed event simply ends when its time is up.
            Finish();
        }

        public void StartUpdate()
        {
            GetEventCenter().mTimeEventManager.AppendUpdateEvent(this);
        }

        public void StopUpdate()
        {
            mbUpdating = false;
        }

        /// <summary>
        /// 每帧调用, 返回 false 停止更新
        /// </summary>
        public virtual bool Update(float secondTime)
        {
            // The base returns false, so an event that calls StartUpdate without overriding Update
            // is stopped on the time manager's first pass.
            return false;
        }

        public virtual bool needLowUpdate()
        {
            return false;
        }

        //-------------------------------------------------------------------------
        // 日志

        public virtual void Log(string info)
        {
            EventCenter.Log(LOG_LEVEL.GENERAL, GetEventName() + " > " + info);
        }

        public void Dump()
        {
            tNiceData data = getData();
            // Logs the name and every entry, or only the name when no data is set.
            EventCenter.Log(LOG_LEVEL.GENERAL, GetEventName() + " >" + (data == null ? string.Empty : data.dump()));
        }
    }
}
