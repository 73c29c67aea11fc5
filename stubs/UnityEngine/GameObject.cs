// Stands in for UnityEngine.GameObject: the object tree's nodes with names, active flags, tags, layers and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mActiveCached;
        internal bool mIsAsset;
        string mTag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            mIsAsset = asset;
            mTransform = new Transform();
            Attach(mTransform);
            if (!asset)
            {
                EngineHost.AddSceneObject(this);
                UpdateActiveState();
            }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return mTag; }
            // Any string is stored as the tag, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set { mTag = value; }
        }

        /// <summary>
        /// Any int is stored, unlike Unity, which accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent)
                    if (!t.mGameObject.mActiveSelf)
                        return false;
                return true;
            }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            mActiveSelf = value;
            UpdateActiveState();
        }

        internal void UpdateActiveState()
        {
            bool active = !mIsAsset && !mDestroyed && activeInHierarchy;
            if (active != mActiveCached)
            {
                mActiveCached = active;
                foreach (Component c in mComponents.ToArray())
                    if (c is MonoBehaviour mb && !c.mDestroyed)
                        mb.Refresh();
            }
            foreach (Transform child in mTransform.mChildren.ToArray())
                child.mGameObject.UpdateActiveState();
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && !mIsAsset)
            {
                EngineHost.AddBehaviour(mb);
                mb.Refresh();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool children, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in mComponents)
                if (c is T t && !c.mDestroyed)
                    found.Add(t);
            if (children)
                foreach (Transform child in mTransform.mChildren)
                    child.mGameObject.Collect(found, true, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, true, includeInactive);
            return found.ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, which by default returns only
        /// components found on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                T c = t.mGameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineHost.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.name != path[path.Length - 1] || !go.activeInHierarchy)
                    continue;
                Transform t = go.mTransform;
                int i = path.Length - 1;
                for (; i >= (fromRoot ? 1 : 0) && t != null && path[i] == t.name; i--)
                    t = t.mParent;
                if (i < (fromRoot ? 1 : 0) && (!fromRoot || t == null))
                    return go;
            }
            return null;
        }
    }
}
