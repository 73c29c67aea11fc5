/*
 * A position near a static object plus the objects standing there. GetCount drops null, dead and
 * to-be-destroyed objects before counting.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 静态物体周围的站位点, 记录站在这里的对象
/// </summary>
public class StandPoint
{
    public Vector3 mPointPos = Vector3.zero;
    public List<BaseObject> mObjList = new List<BaseObject>();

    // 仍在使用这个站位点的对象数
    public int GetCount()
    {
        mObjList.RemoveAll(obj => obj == null || obj.IsDead() || obj.NeedDestroy());
        return mObjList.Count;
    }
}
