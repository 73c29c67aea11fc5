/*
 * Extension methods that let UI code call GameCommon helpers directly on a GameObject. Apart from
 * AddChild and FindComponentsInChildren, each method only forwards its arguments to the GameCommon
 * method of the same name.
 */
using System.Collections.Generic;
using UnityEngine;

// GameCommon 的界面函数写成物体的扩展方法
public static class GameObjectCommonExt
{
    public static GameObject AddChild(this GameObject parent, GameObject prefab = null)
    {
        // With no prefab, an empty object is created. Otherwise the prefab is cloned and its name
        // is restored, so later lookups by name see the prefab's name rather than Unity's
        // "(Clone)" suffix.
        GameObject obj = prefab == null ? new GameObject() : GameObject.Instantiate(prefab) as GameObject;
        if (prefab != null)
        {
            obj.name = prefab.name;
        }
        GameCommon.Attach(parent, obj);
        // The child takes the parent's layer after being attached, so layer-filtered cameras and
        // raycasts treat it like the parent. Only the new root object changes layer; its own
        // children keep theirs.
        obj.layer = parent.layer;
        return obj;
    }

    public static T FindComponent<T>(this GameObject parent, string name) where T : Component
    {
        return GameCommon.FindComponent<T>(parent, name);
    }

    // 自己和全部子物体 (包括隐藏的) 上的组件
    public static List<T> FindComponentsInChildren<T>(this GameObject obj) where T : Component
    {
        return new List<T>(obj.GetComponentsInChildren<T>(true));
    }

    public static T GetComponentTryChild<T>(this GameObject obj, bool includeInactive = false) where T : Component
    {
        return GameCommon.GetComponentTryChild<T>(obj, includeInactive);
    }

    public static NiceData GetButtonData(this GameObject button)
    {
        return GameCommon.GetButtonData(button);
    }

    public static bool SetUIText(this GameObject parent, string labelName, string text)
    {
        return GameCommon.SetUIText(parent, labelName, text);
    }

    public static void SetUIVisiable(this GameObject obj, bool visible, params string[] names)
    {
        GameCommon.SetUIVisiable(obj, visible, names);
    }

    public static bool SetUISprite(this GameObject parent, string spriteName, string atlasName, string sprite)
    {
        return GameCommon.SetUISprite(parent, spriteName, atlasName, sprite);
    }
}
