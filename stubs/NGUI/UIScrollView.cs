// Stands in for NGUI's UIScrollView: moves its content under the panel's clipping region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Vertical;
    public OnDragNotification onDragStarted;
    public OnDragNotification onMoving;

    private UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
                mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
            panel.clipOffset -= new Vector2(relative.x, relative.y);
        if (onMoving != null)
            onMoving();
    }

    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, false);
    }

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (panel == null)
            return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector4 cr = panel.finalClipRegion;
        float left = b.min.x + cr.z * 0.5f;
        float right = Mathf.Max(left, b.max.x - cr.z * 0.5f);
        float top = b.max.y - cr.w * 0.5f;
        float bottom = Mathf.Min(top, b.min.y + cr.w * 0.5f);
        Vector3 relative = Vector3.zero;
        if (movement == Movement.Horizontal)
            relative.x = cr.x - Mathf.Lerp(left, right, x);
        else
            relative.y = cr.y - Mathf.Lerp(top, bottom, y);
        MoveRelative(relative);
    }

    void OnDragStart()
    {
        if (onDragStarted != null)
            onDragStarted();
    }

    void OnDrag(Vector2 delta)
    {
        // The content follows the raw drag delta at once, with no momentum and no limit to its
        // bounds, while NGUI's scroll view keeps momentum and springs back inside the panel.
        MoveRelative(movement == Movement.Horizontal ? new Vector3(delta.x, 0f) : new Vector3(0f, delta.y));
    }
}
