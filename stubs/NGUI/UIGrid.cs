// Stands in for NGUI's UIGrid: lays its children out in cells, maxPerLine to a row.
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    public static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    public override void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in GetChildList())
        {
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
