// Stands in for NGUI's UIWidgetContainer: the base of UIGrid and UITable, which hold, clone and lay out their children.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI's UIWidgetContainer is an empty class; this stub also holds the child list, hideInactive
/// and the deferred Reposition that NGUI keeps in UIGrid and UITable themselves.
/// </summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
    public bool hideInactive;
    public bool repositionNow;

    private int mMaxCount;

    public int MaxCount
    {
        get { return mMaxCount; }
        set
        {
            mMaxCount = Mathf.Max(0, value);
            Transform t = transform;
            if (t.childCount == 0)
            {
                if (mMaxCount > 0)
                    Debug.LogError(name + " has no child to copy for MaxCount " + mMaxCount);
                return;
            }
            GameObject first = t.GetChild(0).gameObject;
            while (t.childCount < mMaxCount)
                NGUITools.AddChild(gameObject, first);
            for (int i = 0; i < t.childCount; ++i)
                t.GetChild(i).gameObject.SetActive(i < mMaxCount);
            Reposition();
        }
    }

    public List<Transform> GetChildList()
    {
        Transform t = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
                list.Add(child);
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public abstract void Reposition();

    void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }
}
