/*
 * Keeps a bounded history of local game events in four per-channel ring queues and sends each new
 * event to channel listeners and event-type listeners. Callers take an entry from
 * PrepairLocalEventMsgEntry, fill it, then pass it to NotifyLocalEvent, which stamps an id and
 * time, enqueues it, and fires the channel delegate before the type delegate. When a queue is at
 * capacity, its head entry is dequeued and either reused or put in a shared pool. Query methods
 * scan a channel's queue by type, time, magic number or filter, and consume methods remove
 * entries. GameLogicEventMessage wraps these calls for the game-logic channel.
 */
using System;
using System.Collections.Generic;

using Utility.Container;

namespace ClientLocalMessages
{
    /// <summary>
    /// 本地事件消息全局通告
    /// </summary>
    public class LocalEventMsgEntry
    {
        public long mMessageId;         // 全局事件通告消息的ID
        public LocalEventType mEventType;   //  消息类型
        /// <summary>
        /// IsLocalEventExists compares this together with mEventType;
        /// GameLogicEventMessage.NotifyEvent defaults it to 0.
        /// </summary>
        public long mEventMagicNum; //  每类消息独特的标记
        public DateTime mNotifyTime; // 消息发生时间
        public tNiceData mEventParam;   //  事件参数

        public override string ToString()
        {
            // The message id is zero-padded to six digits, so 42 prints as 000042.
            return string.Format("EvtMsg<[{0:D6}]:{1}>({2}) {3}", mMessageId, mEventType, mEventMagicNum, mNotifyTime);
        }
    }

    /// <summary>
    /// 游戏的事件消息
    /// </summary>
    public class LocalEventMessage
    {
        /// <summary>
        /// Each channel keeps at most 10 entries; an eleventh notification pushes out the head
        /// entry.
        /// </summary>
        private const int mcMaxNotifyMsgCountPerChannel = 10;

        /// <summary>
        /// Indexed by the int value of LocalEventChannel, so channel values must fall in 0 to 3,
        /// the four queues built in the static constructor.
        /// </summary>
        public static List<CircleList<LocalEventMsgEntry>> msAllMessages; // 本地历史消息的分类管理
        /// <summary>
        /// Indexed by channel value and padded with nulls on demand by ListenOnChannel; each slot
        /// holds a multicast delegate or null.
        /// </summary>
        public static List<Action<LocalEventMsgEntry>> msChannelListeners;    //  分类消息监听器
        public static Dictionary<LocalEventType, Action<LocalEventMsgEntry>> msEventListeners;  //  事件类型监听器
        private static List<LocalEventMsgEntry> msMessageEntryPool; // 可复用通知消息对象池(这里的消息是已经从消息队列中清除的)

        static LocalEventMessage()
        {
            msAllMessages = new List<CircleList<LocalEventMsgEntry>>();
            msChannelListeners = new List<Action<LocalEventMsgEntry>>();
            msEventListeners = new Dictionary<LocalEventType, Action<LocalEventMsgEntry>>();

            for (int i = 0; i < 4; ++i)
            {
                msAllMessages.Add(new CircleList<LocalEventMsgEntry>(mcMaxNotifyMsgCountPerChannel));   // 每类消息一个环队列缓存
            }

            msMessageEntryPool = new List<LocalEventMsgEntry>();    //  消息的复用池子
        }

        #region "消息创建回收"

        /// <summary>
        /// NotifyLocalEvent pre-increments this, so the first id handed out is 1.
        /// </summary>
        private static long msEventIdGen = 0;

        //   消息的复用池子 
        internal static void RecycleEventMsgEntry(LocalEventMsgEntry entry)
        {
            // Entries are stored without their fields being cleared, so a reused entry keeps its
            // old values until the caller overwrites them.
            msMessageEntryPool.Add(entry);
        }

        public static LocalEventMsgEntry PrepairLocalEventMsgEntry(LocalEventChannel channel)
        {
            LocalEventMsgEntry entry = null;
            int channelIndex = (int)channel;

            // A full queue gives up its head entry for reuse, which also frees a slot so the next
            // NotifyLocalEvent does not drop another entry. For example, with 10 of 10 queued the
            // count falls to 9, and the notification brings it back to 10.
            if (msAllMessages[channelIndex].Count >= msAllMessages[channelIndex].Capacity)
            {
                msAllMessages[channelIndex].Dequeue(out entry);
            }

            // 如果队列满了, 复用出队的那一个, 否则渠道公共池中的,没有就重新new
            if (entry == null)
            {
                if (msMessageEntryPool.Count <= 0)
                {
                    entry = new LocalEventMsgEntry();
                }
                else
                {
                    // Takes from the end of the pool so the removal does not shift the list.
                    entry = msMessageEntryPool[msMessageEntryPool.Count - 1];
                    msMessageEntryPool.RemoveAt(msMessageEntryPool.Count - 1);
                }
            }

            return entry;
        }

        #endregion

        #region "消息通知"

        public static void NotifyLocalEvent(LocalEventChannel channel, LocalEventMsgEntry eventNotify)
        {
            // The id and time are set here, replacing any value the caller wrote.
            eventNotify.mMessageId = ++msEventIdGen;
            eventNotify.mNotifyTime = DateTime.Now;

            int channelIndex = (int)channel;
            // Needed when the queue is still full at this point, for example when the entry was
            // built without PrepairLocalEventMsgEntry. The dropped head goes to the pool instead
            // of being reused.
            if (msAllMessages[channelIndex].Count >= msAllMessages[channelIndex].Capacity)
            {
                LocalEventMsgEntry droppedEvtEntry = null;
                msAllMessages[channelIndex].Dequeue(out droppedEvtEntry);
                // 回收这最后出队的一个吧
                if (droppedEvtEntry != null)
                {
                    RecycleEventMsgEntry(droppedEvtEntry);
                }
            }

            msAllMessages[channelIndex].Enqueue(eventNotify);

            //  通知频道监听者
            if (channelIndex >= 0 && channelIndex < msChannelListeners.Count)
            {
                // Channel listeners run before type listeners, and a channel with no slot in the
                // list is skipped.
                Action<LocalEventMsgEntry> listener = msChannelListeners[channelIndex];
                if (listener != null)
                {
                    listener(eventNotify);
                }
            }

            // A type that was subscribed and then fully unsubscribed keeps its key with a null
            // value, hence the null check.
            if (msEventListeners.ContainsKey(eventNotify.mEventType))
            {
                Action<LocalEventMsgEntry> listener = msEventListeners[eventNotify.mEventType];
                if (listener != null)
                {
                    listener(eventNotify);
                }
            }
        }

        public static void ListenOnChannel(LocalEventChannel channel, Action<LocalEventMsgEntry> onEventMsg)
        {
            int channelIndex = (int)channel;
            if (channelIndex < 0)
            {
                return;
            }
            if (msChannelListeners.Count <= channelIndex)
            {
                // Pads with nulls up to the requested index; with 0 slots and channel 2, three
                // nulls are added.
                for (int i = msChannelListeners.Count; i <= channelIndex; ++i)
                {
                    msChannelListeners.Add(null);
                }
            }

            Action<LocalEventMsgEntry> listner = msChannelListeners[channelIndex];
            // Combining onto a null slot yields just the new handler, and adding the same handler
            // twice makes it run twice.
            listner += onEventMsg;
            msChannelListeners[channelIndex] = listner;
        }

        public static void SubscribeOnLocalEvent(LocalEventType eventMsgType, Action<LocalEventMsgEntry> onEventMsg)
        {
            if (!msEventListeners.ContainsKey(eventMsgType))
            {
                // The null placeholder lets the combine below start a new delegate.
                msEventListeners.Add(eventMsgType, null);
            }

            Action<LocalEventMsgEntry> listener = msEventListeners[eventMsgType];
            listener += onEventMsg;
            msEventListeners[eventMsgType] = listener;
        }

        public static void UnSubscribeLocalEvent(LocalEventType eventMsgType, Action<LocalEventMsgEntry> onEventMsg)
        {
            if (msEventListeners.ContainsKey(eventMsgType))
            {
                Action<LocalEventMsgEntry> listener = msEventListeners[eventMsgType];
                // Removing a handler that is not present leaves the delegate unchanged.
                listener -= onEventMsg;
                // 即使null也赋回去,避免忘了检查[再次订阅时生成新的listener]
                msEventListeners[eventMsgType] = listener;
            }
        }

        public static void RemoveListenOnChannel(LocalEventChannel channel, Action<LocalEventMsgEntry> onEventMsg)
        {
            int channelIndex = (int)channel;
            if (channelIndex >= 0 && channelIndex < msChannelListeners.Count)
            {
                if (msChannelListeners[channelIndex] != null)
                {
                    Action<LocalEventMsgEntry> listener = msChannelListeners[channelIndex];
                    listener -= onEventMsg;
                    // Removing the last handler stores null, which NotifyLocalEvent skips.
                    msChannelListeners[channelIndex] = listener;
                }
            }
        }

        public static void RemoveListenOnChannel(LocalEventChannel channel)
        {
            int channelIndex = (int)channel;
            if (channelIndex >= 0 && channelIndex < msChannelListeners.Count)
            {
                if (msChannelListeners[channelIndex] != null)
                {
                    // Drops every handler on the channel at once but keeps the slot, so later
                    // ListenOnChannel calls can still index it.
                    msChannelListeners[channelIndex] = null;
                }
            }
        }

        #endregion

        #region "消息查询"

        public static IEnumerable<LocalEventMsgEntry> FindLocalEvent(LocalEventChannel channel, LocalEventType eventType, DateTime fromTime)
        {
            int channelIndex = (int)channel;
            if (msAllMessages[channelIndex].Count <= 0)
            {
                yield break;
            }
            // Walks from the highest index down and yields lazily, so results reflect the queue at
            // enumeration time, not at call time.
            for (int i = msAllMessages[channelIndex].Count - 1; i >= 0; --i)
            {
                LocalEventMsgEntry entry = msAllMessages[channelIndex][i];
                if (entry.mEventType == eventType && entry.mNotifyTime >= fromTime)
                {
                    yield return entry;
                }
            }
        }

        public static IEnumerable<LocalEventMsgEntry> FindLocalEvent(LocalEventChannel channel, Func<LocalEventMsgEntry, bool> filter)
        {
            int channelIndex = (int)channel;
            if (msAllMessages[channelIndex].Count <= 0)
            {
                yield break;
            }

            for (int i = msAllMessages[channelIndex].Count - 1; i >= 0; --i)
            {
                LocalEventMsgEntry entry = msAllMessages[channelIndex][i];
                // filter must be non-null; it is called once for each queued entry, in turn.
                if (filter(entry))
                {
                    yield return entry;
                }
            }
        }

        public static bool IsLocalEventHappened(LocalEventChannel channel, LocalEventType eventType, DateTime fromTime)
        {
            bool exists = false;
            int channelIndex = (int)channel;
            if (msAllMessages[channelIndex].Count > 0)
            {
                // Stops at the first entry of the type at or after fromTime; an empty channel
                // returns false.
                for (int i = msAllMessages[channelIndex].Count - 1; i >= 0; --i)
                {
                    LocalEventMsgEntry entry = msAllMessages[channelIndex][i];
                    if (entry.mEventType == eventType && entry.mNotifyTime >= fromTime)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        public static bool IsLocalEventExists(LocalEventChannel channel, LocalEventType eventType, long magicNum)
        {
            bool exists = false;
            int channelIndex = (int)channel;
            if (msAllMessages[channelIndex].Count > 0)
            {
                // Scans from index 0, and both the type and the magic number must match.
                for (int i = 0; i < msAllMessages[channelIndex].Count; ++i)
                {
                    LocalEventMsgEntry entry = msAllMessages[channelIndex][i];
                    if (entry.mEventType == eventType && entry.mEventMagicNum == magicNum)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        public static LocalEventMsgEntry ConsumOneEventMsg(LocalEventChannel channel)
        {
            LocalEventMsgEntry entry = null;
            int channelIndex = (int)channel;
            if (msAllMessages[channelIndex].Count > 0)
            {
                // Returns null when the channel is empty. The dequeued entry does not go back to
                // the pool, so the caller keeps it.
                msAllMessages[channelIndex].Dequeue(out entry);
            }
            return entry;
        }

        public static void ConsumAllEventMsgOfType(LocalEventChannel channel, LocalEventType eventType)
        {
            LocalEventMsgEntry entry = null;
            int channelIndex = (int)channel;
            CircleList<LocalEventMsgEntry> msgQueue = msAllMessages[channelIndex];
            if (msgQueue.Count > 0)
            {
                for (int i = 0; i < msgQueue.Count; ++i)
                {
                    if (msgQueue[i].mEventType == eventType)
                    {
                        // Removed entries are recycled, and i steps back so the same index is
                        // checked again after the removal.
                        msgQueue.DequeueAt(i, out entry);
                        RecycleEventMsgEntry(entry);
                        i--;
                    }
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// 游戏逻辑事件消息,如副本完成、邮件接收、UI关闭请求、角色状态改变等,
    /// 使用LocalEventMessage作为基础框架
    /// </summary>
    public class GameLogicEventMessage
    {
        public static void OnCharDataInited()
        {
        }

        public static bool IsEventExists(LocalEventType eventType, long eventMagicNum)
        {
            // Looks only in the game-logic channel's bounded history, so an event that was pushed
            // out by newer ones or consumed reads as absent.
            return LocalEventMessage.IsLocalEventExists(LocalEventChannel.GameLogicEventsChannel, eventType, eventMagicNum);
        }

        public static void NotifyEvent(LocalEventType eventType, long eventMagicNum = 0, tNiceData param = null)
        {
            // Preparing before filling lets a full queue hand back its head entry for reuse. Every
            // field the caller relies on is set here because reused entries keep their old values.
            LocalEventMsgEntry entry = LocalEventMessage.PrepairLocalEventMsgEntry(LocalEventChannel.GameLogicEventsChannel);
            entry.mEventType = eventType;
            entry.mEventParam = param;
            entry.mEventMagicNum = eventMagicNum;
            entry.mNotifyTime = DateTime.Now;
            LocalEventMessage.NotifyLocalEvent(LocalEventChannel.GameLogicEventsChannel, entry);
        }
    }
}
