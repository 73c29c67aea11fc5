// Stands in for UnityEngine.MonoBehaviour: the script messages (Awake, OnEnable, Start, Update, ...) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mRunning;
        [NonSerialized] internal bool mStarted;
        [NonSerialized] internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        internal void Refresh()
        {
            bool active = mGameObject.mActiveCached && !mDestroyed;
            if (active && !mAwoken)
            {
                mAwoken = true;
                EngineHost.Call(this, "Awake");
                if (mDestroyed)
                    return;
            }
            bool run = active && enabled && mAwoken;
            if (run != mRunning)
            {
                mRunning = run;
                EngineHost.Call(this, run ? "OnEnable" : "OnDisable");
            }
            if (!mGameObject.mActiveCached)
                StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!mGameObject.activeInHierarchy || mDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            mCoroutines.Add(co);
            EngineHost.AddCoroutine(co);
            co.Step(EngineHost.Phase.Now);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in mCoroutines.ToArray())
                if (co.mRoutine == routine)
                    co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in mCoroutines.ToArray())
                co.Stop();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal bool mDone;
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        object mWait;
        int mFrame;
        float mUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoutine = routine;
            mStack.Push(routine);
        }

        internal void Stop()
        {
            mDone = true;
            mOwner.mCoroutines.Remove(this);
        }

        internal bool Ready(EngineHost.Phase phase)
        {
            if (mWait is WaitForEndOfFrame)
                return phase == EngineHost.Phase.EndOfFrame && Time.frameCount >= mFrame;
            if (mWait is WaitForFixedUpdate)
                return phase == EngineHost.Phase.Fixed && Time.frameCount > mFrame;
            if (phase != EngineHost.Phase.Update)
                return false;
            if (mWait is Coroutine other)
                return other.mDone;
            if (mWait is WaitForSeconds)
                return Time.frameCount > mFrame && Time.time >= mUntil;
            return Time.frameCount > mFrame;
        }

        internal void Step(EngineHost.Phase phase)
        {
            while (!mDone && mStack.Count > 0)
            {
                IEnumerator e = mStack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (mDone)
                    return;
                if (!more)
                {
                    mStack.Pop();
                    continue;
                }
                object current = e.Current;
                if (current is IEnumerator nested)
                {
                    mStack.Push(nested);
                    continue;
                }
                mWait = current;
                mFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                    mUntil = Time.time + wait.mSeconds;
                else if (current is WaitForEndOfFrame && phase == EngineHost.Phase.EndOfFrame)
                    mFrame++;
                return;
            }
            Stop();
        }
    }
}
