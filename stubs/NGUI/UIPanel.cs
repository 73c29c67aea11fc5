// Stands in for NGUI's UIPanel: the clipping region, depth and sorting of the widgets under it; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt }

    public int depth;
    public int sortingOrder;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public Vector2 clipOffset = Vector2.zero;
    public Vector4 baseClipRegion = Vector4.zero;
    public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

    private float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Vector4 clipRange
    {
        get { return baseClipRegion; }
        set { baseClipRegion = value; }
    }

    public Vector4 finalClipRegion
    {
        get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
    }

    public float width
    {
        get { return baseClipRegion.z; }
    }

    public Vector3[] worldCorners
    {
        get
        {
            // With no clip region set, all four corners fall on one point at clipOffset, while an
            // NGUI panel without clipping gives the corners of its camera's view.
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f;
            float x1 = x0 + cr.z, y1 = y0 + cr.w;
            Transform t = transform;
            return new Vector3[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)), t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
        }
    }

    public void SetRect(float x, float y, float width, float height)
    {
        baseClipRegion = new Vector4(x, y, width, height);
    }

    public bool IsVisible(Vector3 worldPos)
    {
        Vector4 cr = finalClipRegion;
        if (cr.z <= 0f || cr.w <= 0f)
            return true;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        return Mathf.Abs(p.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(p.y - cr.y) <= cr.w * 0.5f;
    }
}
