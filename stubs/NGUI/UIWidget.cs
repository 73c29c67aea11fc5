// Stands in for NGUI's UIWidget: a rectangle with colour, alpha, depth, pivot and size.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, TopRight, Left, Center, Right, BottomLeft }

    public Color color = Color.white;
    /// <summary>
    /// This is a plain field here, while setting depth on an NGUI widget also re-sorts the widgets
    /// of its panel.
    /// </summary>
    public int depth;
    public Pivot pivot = Pivot.Center;

    protected int mWidth = 100;
    protected int mHeight = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public virtual int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(width, height); }
    }

    internal Vector3[] localCorners
    {
        get
        {
            float px = pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft ? 0f : pivot == Pivot.Center ? 0.5f : 1f;
            float py = pivot == Pivot.TopLeft || pivot == Pivot.TopRight ? 1f : pivot == Pivot.BottomLeft ? 0f : 0.5f;
            float x0 = -px * width, y0 = -py * height;
            float x1 = x0 + width, y1 = y0 + height;
            return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }

    public void ResizeCollider()
    {
        // Only a BoxCollider2D is fitted here, while NGUI also fits a 3D BoxCollider to the
        // widget.
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        if (box != null)
        {
            Vector3[] c = localCorners;
            box.offset = (c[0] + c[2]) * 0.5f;
            box.size = new Vector2(width, height);
        }
    }
}
