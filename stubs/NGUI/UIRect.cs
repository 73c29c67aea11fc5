// Stands in for NGUI's UIRect: the base of widgets and panels, with their alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    public UIRect parent
    {
        get { return transform.parent == null ? null : NGUITools.FindInParents<UIRect>(transform.parent); }
    }
}
