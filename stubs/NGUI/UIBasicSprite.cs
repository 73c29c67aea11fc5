// Stands in for NGUI's UIBasicSprite: the sprite type and fill amount shared by sprites and textures.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced }

    public Type type = Type.Simple;

    private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
