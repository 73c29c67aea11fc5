// Stands in for the Unity player loop: the host runs frames (Start, Update, coroutines, LateUpdate, destroys) through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal enum Phase
        {
            Now,
            Fixed,
            Update,
            EndOfFrame
        }

        static readonly List<GameObject> msObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> msBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> msCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> msDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> msMethods = new Dictionary<(Type, string), MethodInfo>();

        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            // FixedUpdate is never called on behaviours here, unlike Unity, which calls it zero or
            // more times per frame at a fixed timestep; this phase only resumes coroutines waiting
            // for it.
            Resume(Phase.Fixed);
            for (int i = 0; i < msBehaviours.Count; i++)
            {
                MonoBehaviour mb = msBehaviours[i];
                if (mb.mRunning && !mb.mStarted)
                {
                    mb.mStarted = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in msBehaviours.ToArray())
                if (mb.mRunning && mb.mStarted)
                    Call(mb, "Update");
            Resume(Phase.Update);
            foreach (MonoBehaviour mb in msBehaviours.ToArray())
                if (mb.mRunning && mb.mStarted)
                    Call(mb, "LateUpdate");
            Resume(Phase.EndOfFrame);
            foreach (KeyValuePair<Object, float> d in msDestroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    msDestroys.Remove(d);
                    if (!d.Key.mDestroyed)
                        DestroyNow(d.Key);
                }
            }
            msBehaviours.RemoveAll(mb => mb.mDestroyed);
            msCoroutines.RemoveAll(co => co.mDone);
        }

        static void Resume(Phase phase)
        {
            int count = msCoroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = msCoroutines[i];
                if (!co.mDone && co.Ready(phase))
                    co.Step(phase);
            }
        }

        internal static void AddSceneObject(GameObject go)
        {
            msObjects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            return msObjects.FindAll(go => !go.mDestroyed);
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            msBehaviours.Add(mb);
        }

        internal static void AddCoroutine(Coroutine co)
        {
            msCoroutines.Add(co);
        }

        internal static void ScheduleDestroy(Object obj, float at)
        {
            msDestroys.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyTree(go);
                Transform parent = go.mTransform.mParent;
                if (parent != null)
                    parent.mChildren.Remove(go.mTransform);
                go.mTransform.mParent = null;
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.mGameObject.mComponents.Remove(c);
            }
            else
                obj.mDestroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.mDestroyed)
                return;
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                DestroyTree(child.mGameObject);
            go.mActiveCached = false;
            foreach (Component c in go.mComponents.ToArray())
                DestroyComponent(c);
            go.mDestroyed = true;
            msObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.mDestroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                if (mb.mRunning)
                {
                    mb.mRunning = false;
                    Call(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                if (mb.mAwoken)
                    Call(mb, "OnDestroy");
            }
            c.mDestroyed = true;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (msMethods.TryGetValue((type, name), out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        if (found == null || m.GetParameters().Length == 0)
                            found = m;
                    }
            msMethods[(type, name)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && m.GetParameters().Length == 0)
                Invoke(mb, m, null);
        }

        static bool Invoke(MonoBehaviour mb, MethodInfo m, object value)
        {
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
                if (result is System.Collections.IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            if (!go.activeInHierarchy)
                return true;
            foreach (Component c in go.mComponents.ToArray())
                if (c is MonoBehaviour mb && !mb.mDestroyed && Invoke(mb, FindMethod(mb.GetType(), name), value))
                    received = true;
            return received;
        }
    }
}
