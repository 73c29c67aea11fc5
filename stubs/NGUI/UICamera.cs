// Stands in for NGUI's UICamera: the touch the interface handles, what lies under it, and the messages it sends.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public GameObject dragged;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static GameObject hoveredObject;
    public static Vector3 lastWorldPosition;

    private static readonly List<UICamera> msList = new List<UICamera>();

    void OnEnable()
    {
        msList.Add(this);
    }

    void OnDisable()
    {
        msList.Remove(this);
    }

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera uc in msList)
            {
                Camera cam = uc.GetComponent<Camera>();
                if (cam != null)
                    return cam;
            }
            return null;
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    public static bool Raycast(Vector3 inPos)
    {
        hoveredObject = null;
        Camera cam = mainCamera;
        if (cam == null)
            return false;
        Vector3 world = cam.ScreenToWorldPoint(inPos);
        lastWorldPosition = world;
        int bestDepth = int.MinValue;
        foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
        {
            Bounds b = col.bounds;
            if (!col.isActiveAndEnabled || !IsInterface(col.gameObject) || world.x < b.min.x || world.x > b.max.x || world.y < b.min.y || world.y > b.max.y)
                continue;
            UIWidget w = col.GetComponent<UIWidget>();
            int depth = w != null ? w.depth : 0;
            if (hoveredObject == null || depth > bestDepth)
            {
                hoveredObject = col.gameObject;
                bestDepth = depth;
            }
        }
        return hoveredObject != null;
    }

    // the interface's objects lie under the UIRoot, seen by its camera; the rest is the scene, seen by the main camera
    private static bool IsInterface(GameObject go)
    {
        return NGUITools.FindInParents<UIRoot>(go) != null;
    }

    private static void TouchAt(GameObject go)
    {
        Camera cam = IsInterface(go) ? mainCamera : Camera.main;
        Vector2 pos = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        currentTouch.delta = pos - currentTouch.pos;
        currentTouch.pos = pos;
        Input.mousePosition = pos;
        lastWorldPosition = go.transform.position;
        hoveredObject = go;
    }

    // a touch on an object whose collider is off reaches nothing (NGUI's raycast finds only colliders that are on); a touch
    // on the scene reaches the interface's collider there (a back mask that hands it on to the scene's objects)
    public static void Click(GameObject go)
    {
        Collider2D collider = go.GetComponent<Collider2D>();
        if (collider != null && !collider.enabled)
        {
            return;
        }
        TouchAt(go);
        if (!IsInterface(go) && Raycast(Input.mousePosition))
        {
            go = hoveredObject;
        }
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    // a drag that holds: pressed on the object and moved by delta (screen units), until Release; what a joystick gets
    public static void DragBy(GameObject go, Vector2 delta)
    {
        TouchAt(go);
        currentTouch.dragged = go;
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        currentTouch.delta = delta;
        currentTouch.pos += delta;
        Notify(go, "OnDrag", delta);
    }

    public static void Release(GameObject go)
    {
        Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        currentTouch.dragged = null;
    }

    public static void Drag(GameObject go, GameObject target)
    {
        TouchAt(go);
        currentTouch.dragged = go;
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        GameObject dragged = currentTouch.dragged;
        TouchAt(target);
        Notify(dragged, "OnDrag", currentTouch.delta);
        Notify(target, "OnDragOver", dragged);
        Notify(target, "OnDrop", dragged);
        Notify(dragged, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        currentTouch.dragged = null;
    }
}
