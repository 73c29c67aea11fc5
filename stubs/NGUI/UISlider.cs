// Stands in for NGUI's UISlider and UIScrollBar: a 0..1 value with its change callbacks and parts.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public Transform thumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue)
                return;
            // Here only the value is stored and onChange runs, while NGUI also redraws the
            // foreground and thumb and sets UIProgressBar.current for the callbacks.
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    void Awake()
    {
        if (foregroundWidget == null)
            foregroundWidget = FindPart<UIWidget>("Foreground");
        if (backgroundWidget == null)
            backgroundWidget = GetComponent<UIWidget>() ?? FindPart<UIWidget>("Background");
        if (thumb == null)
            thumb = FindPart<Transform>("Thumb");
    }

    private T FindPart<T>(string partName) where T : Component
    {
        foreach (T c in GetComponentsInChildren<T>(true))
        {
            if (c.name == partName)
                return c;
        }
        return null;
    }
}

public class UIScrollBar : UISlider
{
}
