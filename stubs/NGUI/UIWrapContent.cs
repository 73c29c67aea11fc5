// Stands in for NGUI's UIWrapContent: a few children standing for a long list, moved round as the view scrolls.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;
    public bool mFirstTime;

    private List<Transform> mChildren;
    private Vector2 mLastOffset;

    public void SortAlphabetically()
    {
        mChildren = new List<Transform>();
        foreach (Transform t in transform)
            mChildren.Add(t);
        mChildren.Sort(UIGrid.SortByName);
        bool horizontal = IsHorizontal();
        for (int i = 0; i < mChildren.Count; ++i)
            mChildren[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f) : new Vector3(0f, -i * itemSize);
        mFirstTime = true;
        WrapContent();
        mFirstTime = false;
    }

    public void WrapContent()
    {
        if (mChildren == null)
        {
            mChildren = new List<Transform>();
            foreach (Transform t in transform)
                mChildren.Add(t);
        }
        mChildren.RemoveAll(t => t == null);
        bool horizontal = IsHorizontal();
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        Vector4 clip = panel != null ? panel.finalClipRegion : Vector4.zero;
        bool clipped = clip.z > 0f && clip.w > 0f;
        Vector3 center = Vector3.zero;
        if (clipped)
        {
            mLastOffset = panel.clipOffset;
            Vector3[] corners = panel.worldCorners;
            center = transform.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
        }
        float extents = itemSize * mChildren.Count * 0.5f;
        float halfClip = (horizontal ? clip.z : clip.w) * 0.5f;

        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = horizontal ? pos.x - center.x : pos.y - center.y;
            float shift = !clipped ? 0f : distance < -extents ? extents * 2f : distance > extents ? -extents * 2f : 0f;
            bool moved = false;
            if (shift != 0f)
            {
                if (horizontal)
                    pos.x += shift;
                else
                    pos.y += shift;
                int realIndex = RealIndex(pos, horizontal);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    t.localPosition = pos;
                    distance += shift;
                    moved = true;
                }
            }
            if (moved || mFirstTime)
                UpdateItem(t, i, horizontal);
            if (cullContent && clipped)
                t.gameObject.SetActive(Mathf.Abs(distance) < halfClip + itemSize * 0.5f);
        }
    }

    /// <summary>
    /// NGUI's UIWrapContent sorts and wraps its children in Start and then on each clip move of its
    /// panel. This stub has no Start and polls clipOffset once a frame, so nothing wraps until
    /// SortAlphabetically or WrapContent has run once, and wrapping trails the move until
    /// LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (mChildren != null && panel != null && panel.clipOffset != mLastOffset)
            WrapContent();
    }

    private bool IsHorizontal()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        return sv != null && sv.movement == UIScrollView.Movement.Horizontal;
    }

    private int RealIndex(Vector3 pos, bool horizontal)
    {
        return Mathf.RoundToInt((horizontal ? pos.x : pos.y) / itemSize);
    }

    private void UpdateItem(Transform t, int index, bool horizontal)
    {
        if (onInitializeItem != null)
            onInitializeItem(t.gameObject, index, RealIndex(t.localPosition, horizontal));
    }
}
