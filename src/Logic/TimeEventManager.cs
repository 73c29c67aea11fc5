/*
 * Keeps two lists of events, those waiting for an end time and those updated on every pass, and
 * drives both from Process. Each event carries its own mbWaiting and mbUpdating flags, and
 * stopping an event only clears a flag. Process prunes the flagged-off entries and then walks a
 * snapshot of each list. Waits are measured against GetNowTime, so an override of it changes both
 * when waits are set and when they expire.
 */
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// 时间事件的调度: 等待到时的事件 (WaitTime) 和每帧更新的事件 (StartUpdate)
    /// 由 EventCenter.Process 推动; 基类的时间是累计的推动时间, 子类可以换成游戏时间
    /// </summary>
    public class TimeEventManager
    {
        public delegate bool CheckRemoveFunction(tEvent evt);

        protected float mNowTime = 0;
        protected List<tEvent> mWaitList = new List<tEvent>();
        protected List<tEvent> mUpdateList = new List<tEvent>();

        public virtual float GetNowTime()
        {
            return mNowTime;
        }

        public void AppendWaitEvent(tEvent evt, float waitTime)
        {
            // Example: with now at 10 and waitTime 2, the end time is 12, and the event fires on
            // the first Process where now reaches 12. Appending an event that is already listed
            // only moves its end time.
            evt.mWaitOverTime = GetNowTime() + waitTime;
            evt.mbWaiting = true;
            if (!mWaitList.Contains(evt))
                mWaitList.Add(evt);
        }

        public void AppendUpdateEvent(tEvent evt)
        {
            evt.mbUpdating = true;
            if (!mUpdateList.Contains(evt))
                mUpdateList.Add(evt);
        }

        public void RemoveEvent(tEvent evt)
        {
            // Clears both flags, so an event removed here is not fired even from a snapshot that
            // Process took earlier.
            evt.mbWaiting = false;
            evt.mbUpdating = false;
            mWaitList.Remove(evt);
            mUpdateList.Remove(evt);
        }

        /// <summary>
        /// 移除 checkFun 返回 true 的事件
        /// </summary>
        public void RemoveEvent(CheckRemoveFunction checkFun)
        {
            // Merges both lists into one copy without duplicates, so checkFun sees each event once
            // and RemoveEvent can change the real lists during the walk.
            List<tEvent> all = new List<tEvent>(mWaitList);
            foreach (tEvent evt in mUpdateList)
            {
                if (!all.Contains(evt))
                    all.Add(evt);
            }
            foreach (tEvent evt in all)
            {
                if (checkFun(evt))
                    RemoveEvent(evt);
            }
        }

        /// <summary>
        /// Flags are cleared before the lists are emptied, so each event's own state agrees that it
        /// is no longer scheduled.
        /// </summary>
        public void ClearAll()
        {
            foreach (tEvent evt in mWaitList)
                evt.mbWaiting = false;
            foreach (tEvent evt in mUpdateList)
                evt.mbUpdating = false;
            mWaitList.Clear();
            mUpdateList.Clear();
        }

        public void Process(float delayTime)
        {
            // The base clock advances only here, by the delay passed in.
            mNowTime += delayTime;
            float now = GetNowTime();

            // Drops events stopped since the last pass by StopWaitTime, Finish, InitData or
            // RemoveEvent.
            mWaitList.RemoveAll(evt => !evt.mbWaiting);
            // ToArray takes a snapshot, so callbacks may add or remove events without breaking the
            // loop; events added during this loop are checked on the next pass.
            foreach (tEvent evt in mWaitList.ToArray())
            {
                // The flag is checked again because an earlier callback in this pass may have
                // stopped this event.
                if (evt.mbWaiting && evt.mWaitOverTime <= now)
                    evt.DoOverTime();
            }

            // This runs after the wait pass, so an event that calls StartUpdate in its time-over
            // callback is updated in this same Process.
            mUpdateList.RemoveAll(evt => !evt.mbUpdating);
            foreach (tEvent evt in mUpdateList.ToArray())
            {
                // Update receives the frame delay rather than the clock; returning false clears
                // its updating flag.
                if (evt.mbUpdating && !evt.Update(delayTime))
                    evt.StopUpdate();
            }
        }
    }
}
