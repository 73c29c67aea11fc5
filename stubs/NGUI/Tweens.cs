// Stands in for NGUI's TweenPosition, TweenScale, TweenRotation and TweenAlpha.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    private bool mWorldSpace;

    public Vector3 value
    {
        get { return mWorldSpace ? transform.position : transform.localPosition; }
        // Sets the transform even for an anchored widget, unlike NGUI's TweenPosition, which moves
        // an anchored UIRect through NGUIMath.MoveRect.
        set
        {
            if (mWorldSpace)
                transform.position = value;
            else
                transform.localPosition = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        return Begin(go, duration, pos, false);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.mWorldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        comp.EndAtOnce();
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.EndAtOnce();
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect mRect;
    private float mAlpha = 1f;

    public float value
    {
        get
        {
            UIRect rect = FindRect();
            return rect != null ? rect.alpha : mAlpha;
        }
        set
        {
            mAlpha = value;
            UIRect rect = FindRect();
            if (rect != null)
                rect.alpha = value;
        }
    }

    private UIRect FindRect()
    {
        if (mRect == null)
            mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>(true);
        return mRect;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.EndAtOnce();
        return comp;
    }
}
