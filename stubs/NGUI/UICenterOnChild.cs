// Stands in for NGUI's UICenterOnChild: moves the scroll view so that a child sits at the panel's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    public void Recenter()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (sv == null || sv.panel == null)
            return;
        Vector3 center = PanelCenter(sv);
        Transform closest = null;
        float min = float.MaxValue;
        foreach (Transform t in transform)
        {
            float d = (t.position - center).sqrMagnitude;
            if (t.gameObject.activeSelf && d < min)
            {
                min = d;
                closest = t;
            }
        }
        if (closest != null)
            CenterOn(closest);
    }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (sv == null || sv.panel == null || target == null)
            return;
        Transform pt = sv.transform;
        Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(PanelCenter(sv));
        // The content jumps at once by the whole offset here, while NGUI's UICenterOnChild starts
        // a SpringPanel that eases the panel there over several frames.
        if (sv.movement == UIScrollView.Movement.Horizontal)
            sv.MoveRelative(new Vector3(-offset.x, 0f));
        else
            sv.MoveRelative(new Vector3(0f, -offset.y));
        if (onCenter != null)
            onCenter(target.gameObject);
    }

    private static Vector3 PanelCenter(UIScrollView sv)
    {
        Vector3[] corners = sv.panel.worldCorners;
        return (corners[0] + corners[2]) * 0.5f;
    }
}
