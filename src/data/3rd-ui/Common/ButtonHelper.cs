/*
 * Switches an NGUI button between a highlighted look and a grayed look, and turns its click
 * handling on or off. Enable drives both: it sets this component and any UIButtonEvent found on
 * the background object, then calls SetGray with the inverted flag. SetGray recolors every
 * UIWidget under the background and lets an optional painter callback claim widgets first. Both
 * methods fall back to this GameObject when no background is assigned.
 */
using System.Linq;
using UnityEngine;

public class ButtonHelper : MonoBehaviour
{
    public GameObject mBackground;
    /// <summary>
    /// Optional hook called with the widget and the highlighted state; returning true means the
    /// hook has painted the widget, and the default recoloring is skipped for it.
    /// </summary>
    public System.Func<UIWidget, bool, bool> mCustomColorPainter = null;
    public Color mHightLightColor = Color.white;
    public Color mHightLightLabelColor = Color.white;
    public Color mHightLightShadowColor = Color.black;
    public eButtonLabelOutlineColor mHightLightOutlineColor = eButtonLabelOutlineColor.eYellow;
    private bool mHaveStored = false;
    Color mOriginShadowHightLightColor = Color.black;

    public void SetGray(bool isGray)
    {
        if (mBackground == null)
        {
            mBackground = this.gameObject;
        }

        UIWidget[] buttonWidgets = mBackground.FindComponentsInChildren<UIWidget>().ToArray();
        foreach (UIWidget widget in buttonWidgets)
        {
            if (mCustomColorPainter != null)
            {
                // The callback receives the highlight state, which is the inverse of isGray.
                if (mCustomColorPainter(widget, !isGray) == true)
                    continue;
            }
            if (widget is UILabel)
            {
                UILabel label = widget as UILabel;
                label.color = isGray ? Color.white : mHightLightLabelColor;

                if (label.effectStyle == UILabel.Effect.Outline ||
                    label.effectStyle == UILabel.Effect.Outline8)
                {
                    // Outlined labels use the gray outline color while grayed, and the configured
                    // highlight outline color otherwise.
                    label.effectColor = isGray ? UICommon.GetButtonLabelOutlineColor(eButtonLabelOutlineColor.eGray) : UICommon.GetButtonLabelOutlineColor(mHightLightOutlineColor);
                }

                if (label.effectStyle == UILabel.Effect.Shadow)
                {
                    if (isGray)
                        label.effectColor = Color.black;
                    else
                        label.effectColor = mHightLightShadowColor;
                }
            }
            else if (widget is UISprite)
            {
                UISprite sprite = widget as UISprite;

                if (sprite != null)
                    UICommon.SetUISpriteGrayState(sprite, isGray);
            }
        }

        // The background's own UISprite is also set to the same gray state after the loop over the
        // children.
        UISprite sp = mBackground.GetComponent<UISprite>();
        if (sp != null)
        {
            UICommon.SetUISpriteGrayState(sp, isGray);
        }
    }

    public void Enable(bool enable)
    {
        this.enabled = enable;

        if (mBackground == null)
        {
            mBackground = this.gameObject;
        }

        UIButtonEvent ubt = mBackground.GetComponent<UIButtonEvent>();
        if (ubt != null)
        {
            ubt.enabled = enable;
        }

        // When the background is a different object, GetComponentTryChild looks up a UIButtonEvent
        // again and toggles it too.
        if (mBackground != this.gameObject)
        {
            ubt = mBackground.GetComponentTryChild<UIButtonEvent>(true);
            if (ubt != null)
            {
                ubt.enabled = enable;
            }
        }

        SetGray(!enable);
    }

    public bool IsEnabled()
    {
        // Reports whether the Collider2D on this GameObject is enabled, not the flag set by
        // Enable; it returns false when there is no collider.
        Collider2D bc = this.gameObject.GetComponent<Collider2D>();
        if (bc != null)
        {
            return bc.enabled;
        }
        return false;
    }
}
