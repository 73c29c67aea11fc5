// Stands in for NGUI's UITable: stacks its children one under another by the size of their widgets.
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public UITable()
    {
        hideInactive = true;
    }

    public override void Reposition()
    {
        float y = 0f;
        foreach (Transform t in GetChildList())
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
            t.localPosition = new Vector3(-b.min.x, y - b.max.y, t.localPosition.z);
            y -= b.size.y;
        }
    }
}
