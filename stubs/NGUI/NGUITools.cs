// Stands in for NGUI's NGUITools: adding, finding and destroying interface objects, screen size and corners.
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    public static int RandomRange(int min, int max)
    {
        if (min == max)
            return min;
        return Random.Range(min, max + 1);
    }

    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(go, parent);
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        Attach(go, parent);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        // NGUI drops a leading UI from the name, naming a UISprite object Sprite; the full type
        // name is kept here.
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    private static void Attach(GameObject go, GameObject parent)
    {
        if (parent == null)
            return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddChild<UISprite>(go);
        // NGUI makes the sprite Sliced when its atlas sprite has a border; here it stays Simple.
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        sprite.depth = CalculateNextDepth(go);
        return sprite;
    }

    private static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
            depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static void Destroy(Object obj)
    {
        if (obj == null)
            return;
        GameObject go = obj as GameObject;
        if (go != null)
            go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    /// <summary>
    /// NGUI calls ParentHasChanged on each widget under go; this does nothing.
    /// </summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        // the widgets here keep nothing that depends on their parents, so there is nothing to refresh
    }

    public static Vector3[] GetWorldCorners(Camera cam)
    {
        float depth = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
        return new Vector3[]
        {
            cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)),
            cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth))
        };
    }
}
