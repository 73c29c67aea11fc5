// Stands in for NGUI's UIButton: a button that can be switched off through its collider.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider col = GetComponent<Collider>();
            if (col != null && col.enabled)
                return true;
            Collider2D col2 = GetComponent<Collider2D>();
            return col2 != null && col2.enabled;
        }
        set
        {
            if (isEnabled == value)
                return;
            Collider col = GetComponent<Collider>();
            Collider2D col2 = GetComponent<Collider2D>();
            if (col != null)
                col.enabled = value;
            else if (col2 != null)
                col2.enabled = value;
            else
                enabled = value;
        }
    }

    protected virtual void OnDragOver()
    {
        // its colour change on hover is all NGUI does here, and nothing is drawn
    }

    protected virtual void OnDragOut()
    {
        // its colour change on hover is all NGUI does here, and nothing is drawn
    }
}
