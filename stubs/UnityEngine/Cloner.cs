// Stands in for Unity's instantiation: a deep copy of a GameObject tree with its components' serialized field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.ShallowCopy();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, c.GetType(), typeof(Component), map, 0);
            clone.name = source.name + "(Clone)";
            clone.mTransform.mLocalPosition = source.mTransform.position;
            clone.mTransform.mLocalRotation = source.mTransform.rotation;
            clone.UpdateActiveState();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, true);
            clone.mIsAsset = false;
            clone.mActiveSelf = source.mActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.mTransform] = clone.mTransform;
            Transform st = source.mTransform;
            clone.mTransform.mLocalPosition = st.mLocalPosition;
            clone.mTransform.mLocalRotation = st.mLocalRotation;
            clone.mTransform.mLocalScale = st.mLocalScale;
            EngineHost.AddSceneObject(clone);
            foreach (Component c in source.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                if (copy is MonoBehaviour mb)
                    EngineHost.AddBehaviour(mb);
                map[c] = copy;
            }
            foreach (Transform child in st.mChildren)
            {
                GameObject childClone = CloneTree(child.mGameObject, map);
                childClone.mTransform.mParent = clone.mTransform;
                clone.mTransform.mChildren.Add(childClone.mTransform);
            }
            return clone;
        }

        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    // Unity's clone copies only public fields and fields marked SerializeField,
                    // and no dictionaries; here every field of the type chain is copied unless it
                    // is NonSerialized or readonly, so private state and dictionaries reach the
                    // clone too.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                        continue;
                    object value;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out value))
                        f.SetValue(to, value);
                }
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // A null field stays null, whereas Unity gives a null field of a serializable class a
            // fresh instance in the clone.
            if (value == null || type.IsValueType || value is string)
                return true;
            if (value is Object o)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped))
                    copy = mapped;
                return true;
            }
            if (value is Array array)
            {
                Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    a.SetValue(CopyElement(array.GetValue(i), map, depth), i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                    list.Add(CopyElement(item, map, depth));
                copy = list;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in (IDictionary)value)
                    dictionary[entry.Key] = CopyElement(entry.Value, map, depth);
                copy = dictionary;
                return true;
            }
            if (depth < 10 && IsSerializableClass(value.GetType()))
            {
                copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, value.GetType(), typeof(object), map, depth + 1);
                return true;
            }
            return false;
        }

        static object CopyElement(object item, Dictionary<Object, Object> map, int depth)
        {
            object copy;
            return item != null && TryCopy(item, item.GetType(), map, depth, out copy) ? copy : item;
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System");
        }
    }
}
