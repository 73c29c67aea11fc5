/*
 * Keeps the scene's objects. Factories are held per OBJECT_TYPE in a static map, and live objects
 * are keyed by id in mObjectMap. CreateObject builds an object through its type's factory, names
 * its main node, deletes any object already under that id, and files the new one. Update runs each
 * frame over a snapshot and deletes the objects that ask to be destroyed. RemoveObject only takes
 * an object out of the map; DeleteObject also destroys and disposes it. The static config-index
 * finders search Self; the other lookups search the instance they are called on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景对象管理: 按类型注册对象工厂, 按ID保存所有对象, 每帧更新
/// </summary>
public class ObjectManager
{
    /// <summary>
    /// Instance that the static config-index finders search.
    /// </summary>
    public static ObjectManager Self = new ObjectManager();
    // 已创建对象的计数, 用于对象节点命名
    public static int nameCode = 0;

    /// <summary>
    /// Static, so all instances share it; registering a type again replaces its factory.
    /// </summary>
    private static Dictionary<OBJECT_TYPE, ObjectFactory> msFactoryMap = new Dictionary<OBJECT_TYPE, ObjectFactory>();

    public Dictionary<int, BaseObject> mObjectMap = new Dictionary<int, BaseObject>();

    private List<BaseObject> mUpdateList = new List<BaseObject>();

    public static ObjectFactory GetObjectFactory(OBJECT_TYPE type)
    {
        ObjectFactory factory;
        if (msFactoryMap.TryGetValue(type, out factory))
        {
            return factory;
        }
        return null;
    }

    public static DataTable.DataRecord GetObjectConfig(OBJECT_TYPE type, int configIndex, int level)
    {
        ObjectFactory factory = GetObjectFactory(type);
        if (factory == null)
        {
            LOG.logError("No register object factory >" + type.ToString());
            return null;
        }
        return factory.GetConfig(configIndex, level);
    }

    /// <summary>
    /// Linear scan that returns the first match in the dictionary's enumeration order, which is
    /// unspecified when several objects share a config index.
    /// </summary>
    public static BaseObject FindObjectByConfigIndex(int configIndex)
    {
        foreach (BaseObject obj in Self.mObjectMap.Values)
        {
            if (obj != null && obj.mConfigIndex == configIndex)
            {
                return obj;
            }
        }
        return null;
    }

    public static BaseObject FindObjectByConfigIndex(OBJECT_TYPE type, int configIndex)
    {
        foreach (BaseObject obj in Self.mObjectMap.Values)
        {
            if (obj != null && obj.mConfigIndex == configIndex && obj.GetObjectType() == type)
            {
                return obj;
            }
        }
        return null;
    }

    public static BaseObject FindAliveObjectByConfigIndex(int configIndex)
    {
        foreach (BaseObject obj in Self.mObjectMap.Values)
        {
            if (obj != null && obj.mConfigIndex == configIndex && !obj.IsDead())
            {
                return obj;
            }
        }
        return null;
    }

    public void RegisterObjectFactory(ObjectFactory factory)
    {
        msFactoryMap[factory.GetObjectType()] = factory;
    }

    // 只生成对象, 不加入管理
    public BaseObject NewObject(OBJECT_TYPE type)
    {
        ObjectFactory factory = GetObjectFactory(type);
        if (factory == null)
        {
            LOG.logError("No register object factory >" + type.ToString());
            return null;
        }
        BaseObject obj = factory.NewObject();
        obj.SetFactory(factory);
        return obj;
    }

    // 生成对象并以id加入管理, 同id的旧对象被删除
    public BaseObject CreateObject(OBJECT_TYPE type, int id)
    {
        BaseObject obj = NewObject(type);
        if (obj == null)
        {
            return null;
        }
        // Counts objects that have no main node too; type ePVP_PLAYER with id 5 and count 12 is
        // named ePVP_PLAYER_5_12.
        ++nameCode;
        if (obj.mMainObject != null)
        {
            obj.mMainObject.name = type.ToString() + "_" + id.ToString() + "_" + nameCode.ToString();
        }
        BaseObject old;
        // The old object is destroyed before the new one takes its id.
        if (mObjectMap.TryGetValue(id, out old) && old != null && old != obj)
        {
            DeleteObject(old);
        }
        AppendObject(obj, id);
        return obj;
    }

    public BaseObject CreateObject(int type, int id)
    {
        return CreateObject((OBJECT_TYPE)type, id);
    }

    // 从管理中移出, 不销毁
    public BaseObject RemoveObject(int id)
    {
        BaseObject obj;
        if (mObjectMap.TryGetValue(id, out obj))
        {
            mObjectMap.Remove(id);
            return obj;
        }
        return null;
    }

    public void AppendObject(BaseObject obj, int id)
    {
        // SetID comes first so that GetID matches the key, which DeleteObject and Update check.
        obj.SetID(id);
        // Overwrites without destroying any object already filed under this id.
        mObjectMap[id] = obj;
    }

    public BaseObject GetObject(int id)
    {
        BaseObject obj;
        if (mObjectMap.TryGetValue(id, out obj))
        {
            return obj;
        }
        return null;
    }

    public BaseObject FindObjectByDBID(int dbID)
    {
        foreach (BaseObject obj in mObjectMap.Values)
        {
            if (obj != null && obj.mDBID == dbID)
            {
                return obj;
            }
        }
        return null;
    }

    // 移出管理并销毁
    public bool DeleteObject(BaseObject obj)
    {
        if (obj == null)
        {
            return false;
        }
        BaseObject exist;
        // The entry is removed only while it still holds this object, so deleting an object that
        // was already replaced leaves its successor filed; destroy and dispose run either way.
        if (mObjectMap.TryGetValue(obj.GetID(), out exist) && exist == obj)
        {
            mObjectMap.Remove(obj.GetID());
        }
        obj.Destroy();
        obj.Dispose();
        return true;
    }

    public bool DeleteObject(int id)
    {
        return DeleteObject(GetObject(id));
    }

    public void Update(float delayTime)
    {
        mUpdateList.Clear();
        // Updating a snapshot lets objects create or delete others during the loop without
        // changing the collection being enumerated.
        mUpdateList.AddRange(mObjectMap.Values);
        foreach (BaseObject obj in mUpdateList)
        {
            BaseObject exist;
            // Skips objects deleted or replaced earlier in this same pass.
            if (obj == null || !mObjectMap.TryGetValue(obj.GetID(), out exist) || exist != obj)
            {
                continue;
            }
            if (obj.NeedDestroy())
            {
                DeleteObject(obj);
                continue;
            }
            obj.Update(delayTime);
        }
        mUpdateList.Clear();
    }

    // 清除全部对象, exceptObject 保留
    public void ClearAll(BaseObject exceptObject)
    {
        // Copied because the map is cleared and then refilled with the kept object inside the
        // loop.
        List<BaseObject> clearList = new List<BaseObject>(mObjectMap.Values);
        mObjectMap.Clear();
        foreach (BaseObject obj in clearList)
        {
            if (obj == null)
            {
                continue;
            }
            if (obj == exceptObject)
            {
                mObjectMap[obj.GetID()] = obj;
                continue;
            }
            obj.Destroy();
            obj.Dispose();
        }
        // 主角也清掉了 (重新开始游戏): 下次进场景时新建
        if (Character.Self != exceptObject)
        {
            Character.Self = null;
        }
    }

    // 节点是否是某个对象的主节点
    public bool Use(GameObject obj)
    {
        foreach (BaseObject o in mObjectMap.Values)
        {
            if (o != null && o.mMainObject == obj)
            {
                return true;
            }
        }
        return false;
    }
}
