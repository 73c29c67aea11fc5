/*
 * Registers event factories under a name and under an int ID derived from that name, and creates
 * events through them. StartEvent by name or by ID returns null when nothing is registered. The
 * static helpers use Self, which must be set before StaticRegister or Start is called, and they
 * schedule delayed or repeating calls to an object method found by reflection. Process runs
 * mNetTool, when set, and then the time event manager once per frame. Logging goes to the
 * instance's CLog, or to a shared default while Self is null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Logic
{
    /// <summary>
    /// 事件中心: 事件工厂按名字注册, 按名字创建事件; 推动时间事件; 日志
    /// </summary>
    public partial class EventCenter
    {
        static public EventCenter Self;

        /// <summary>
        /// Default logger, used by each instance until SetLog is called and by the static Log while
        /// Self is null.
        /// </summary>
        static CLog msLog = new CLog();

        public TimeEventManager mTimeEventManager = new TimeEventManager();

        protected Dictionary<string, tEventFactory> mFactoryMap = new Dictionary<string, tEventFactory>();
        /// <summary>
        /// The same factories keyed by tEventFactory.NameToID of their name; StartEvent(int, bool)
        /// reads this map.
        /// </summary>
        protected Dictionary<int, tEventFactory> mFactoryIDMap = new Dictionary<int, tEventFactory>();
        protected CLog mLog = msLog;
        protected ulong mLastEventID = 0;

        //-------------------------------------------------------------------------
        // 静态的方便方法, 使用 Self

        static public void StaticRegister(string eventName, tEventFactory factory)
        {
            Self.RegisterEvent(eventName, factory);
        }

        static public tEvent Start(string eventName)
        {
            return Self.StartEvent(eventName);
        }

        /// <summary>
        /// waitTime 秒后调用 obj 的函数 funName(param)
        /// </summary>
        static public tEvent WaitAction(object obj, string funName, object param, float waitTime)
        {
            TM_WaitAction evt = new TM_WaitAction();
            evt.mObject = obj;
            // A missing method is logged, but the event is still scheduled with a null mFunction.
            evt.mFunction = FindFunction(obj, funName);
            evt.mParam = param;
            if (evt.mFunction == null)
                Log(LOG_LEVEL.ERROR, "WaitAction no exist function > " + obj.GetType().Name + "." + funName);
            evt.WaitTime(waitTime);
            return evt;
        }

        static public tEvent WaitAction(Action action, float waitTime)
        {
            TM_WaitAction evt = new TM_WaitAction();
            evt.mAction = action;
            evt.WaitTime(waitTime);
            return evt;
        }

        /// <summary>
        /// 每 spaceTime 秒 (0 为每帧) 调用 obj 的函数 funName(param), 函数返回 false 时结束
        /// </summary>
        static public tEvent WaitUpdate(object obj, string funName, object param = null, float spaceTime = 0)
        {
            TM_WaitUpdate evt = new TM_WaitUpdate();
            evt.mObject = obj;
            evt.mFunction = FindFunction(obj, funName);
            evt.mParam = param;
            evt.mSpaceTime = spaceTime;
            // Unlike WaitAction, a missing method means the update never starts, although the
            // unstarted event is still returned.
            if (evt.mFunction == null)
                Log(LOG_LEVEL.ERROR, "WaitUpdate no exist function > " + obj.GetType().Name + "." + funName);
            else
                evt.StartUpdate();
            return evt;
        }

        /// <summary>
        /// 对象上名字为 funName 的实例函数, 参数最多一个, 有一个参数的优先
        /// </summary>
        static public MethodInfo FindFunction(object obj, string funName)
        {
            MethodInfo found = null;
            // The search starts at the runtime type and walks up through base classes. It stops at
            // the first class that declares a match, so a derived method hides a base one. Within
            // one class, a one-parameter method replaces a parameterless one but not the reverse.
            // With Foo() and Foo(int), Foo(int) is chosen in either order.
            for (Type type = obj.GetType(); type != null && found == null; type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == funName && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 1))
                        found = m;
                }
            }
            return found;
        }

        /// <summary>
        /// Self may be null early on, in which case the shared default logger is used.
        /// </summary>
        static public void Log(LOG_LEVEL level, string info)
        {
            (Self != null ? Self.mLog : msLog).Log(level, info);
        }

        static public void LogError(string info)
        {
            Log(LOG_LEVEL.ERROR, info);
        }

        //-------------------------------------------------------------------------

        public void InitSetTimeManager(TimeEventManager timeManager)
        {
            mTimeEventManager = timeManager;
        }

        public void SetLog(CLog log)
        {
            mLog = log;
        }

        /// <summary>
        /// 注册事件工厂, 同名的工厂被替换
        /// </summary>
        public virtual bool RegisterEvent(string eventName, tEventFactory factory)
        {
            // The factory is bound to this center and given its ID before both maps are updated.
            // If two names give the same ID, the later registration owns that ID.
            factory.mEventName = eventName;
            factory.mEventCenter = this;
            factory.mID = tEventFactory.NameToID(eventName);
            mFactoryMap[eventName] = factory;
            mFactoryIDMap[factory.mID] = factory;
            return true;
        }

        public tEventFactory GetEventFactory(string eventName)
        {
            tEventFactory factory;
            mFactoryMap.TryGetValue(eventName, out factory);
            return factory;
        }

        /// <summary>
        /// 移除某类的工厂 (包括它的子类)
        /// </summary>
        public void ClearFactory(Type factoryType)
        {
            // Names are collected first and removed afterwards, because a Dictionary cannot be
            // changed while it is being enumerated. Each removed factory's ID entry is dropped as
            // well.
            List<string> removeList = new List<string>();
            foreach (KeyValuePair<string, tEventFactory> kv in mFactoryMap)
            {
                if (factoryType.IsInstanceOfType(kv.Value))
                    removeList.Add(kv.Key);
            }
            foreach (string eventName in removeList)
            {
                mFactoryIDMap.Remove(mFactoryMap[eventName].mID);
                mFactoryMap.Remove(eventName);
            }
        }

        /// <summary>
        /// 由注册的工厂创建事件, 没有注册返回 null
        /// </summary>
        public virtual tEvent StartEvent(string eventName)
        {
            tEventFactory factory = GetEventFactory(eventName);
            if (factory == null)
            {
                Log(LOG_LEVEL.WARN, "No register event > " + eventName);
                return null;
            }
            // Whether the event is new or pooled depends on the factory's StartEvent.
            return factory.StartEvent();
        }

        public tEvent StartEvent(int eventID, bool bLog)
        {
            tEventFactory factory;
            if (mFactoryIDMap.TryGetValue(eventID, out factory))
                return factory.StartEvent();
            // bLog lets callers probe an ID without producing a warning.
            if (bLog)
                Log(LOG_LEVEL.WARN, "No register event ID > " + eventID.ToString());
            return null;
        }

        public ulong AlloctEventID()
        {
            // The first ID is 1, and each call adds one.
            return ++mLastEventID;
        }

        /// <summary>
        /// 每帧调用: 先收网络消息, 再推动时间事件
        /// </summary>
        public void Process(float delayTime)
        {
            // mNetTool may be null, in which case only time events run.
            if (mNetTool != null)
                mNetTool.Process(delayTime);
            mTimeEventManager.Process(delayTime);
        }

        /// <summary>
        /// 清除全部等待和更新中的事件
        /// </summary>
        public void InitClearAllEvent()
        {
            // Only timed events are cleared; registered factories stay.
            mTimeEventManager.ClearAll();
        }
    }
}
