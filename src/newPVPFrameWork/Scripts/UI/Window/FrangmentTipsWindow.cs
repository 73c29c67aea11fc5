/*
 * Fragment tips window with helpers to set its panel depth and sorting order, to move its scaled
 * root and to toggle the black background.
 */
using UnityEngine;

public class FrangmentTipsWindow : tWindow
{
    /// <summary>
    /// 调整层级
    /// </summary>
    public void AdjustPanelDepth(int order)
    {
        // Does nothing while the window is closed.
        if (!this.IsOpen()) return;

        UIPanel panel = mGameObjUI.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.depth = order;
            panel.sortingOrder = order;
        }
        panel = mGameObjUI.GetComponent<UIPanel>();
        if (panel != null)
        {
            // Keeps scroll_view one layer above the main panel: order 10 gives the main panel 10
            // and scroll_view 11.
            UIPanel effect = GetComponent<UIPanel>("scroll_view");
            effect.depth = (panel.depth + 1);
            effect.sortingOrder = (panel.sortingOrder + 1);
        }
    }

    public void SetPosition(Vector3 pos)
    {
        // The child's name is the prefab name plus "_tween_scale".
        GameObject obj = GetSub(mWinPrefabName + "_tween_scale");
        obj.transform.localPosition = pos;
    }

    public void VisibleBlackBackground(bool bVisible)
    {
        SetVisible(bVisible, "black_background");
    }
}
