// Stands in for NGUI's UIDragDropItem, UIDragDropContainer and UIDragScrollView: an item dragged (or its copy) and dropped on a container.
using System.Collections;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public bool cloneOnDrag;

    protected Transform mTrans;
    protected Transform mParent;
    protected Collider mCollider;
    protected Collider2D mCollider2D;
    protected UIButton mButton;
    protected UIGrid mGrid;
    protected UITable mTable;
    protected UIDragScrollView mDragScrollView;

    private bool mDragging;

    private void Init()
    {
        mTrans = transform;
        mCollider = GetComponent<Collider>();
        mCollider2D = GetComponent<Collider2D>();
        mButton = GetComponent<UIButton>();
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    void OnDragStart()
    {
        if (!enabled || mDragging)
            return;
        Init();
        if (cloneOnDrag)
        {
            GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
            clone.transform.localPosition = mTrans.localPosition;
            clone.transform.localRotation = mTrans.localRotation;
            clone.transform.localScale = mTrans.localScale;
            UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
            UICamera.currentTouch.dragged = clone;
            item.Init();
            item.StartDragging();
        }
        else
        {
            StartDragging();
        }
    }

    private void StartDragging()
    {
        mDragging = true;
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        SetTouchable(false);
        if (mDragScrollView != null)
            mDragScrollView.enabled = false;
        // Here the dragged item is reparented under the UIRoot, while NGUI puts it under the
        // UIDragDropRoot when the scene has one.
        UIRoot root = NGUITools.FindInParents<UIRoot>(mParent);
        if (root != null)
            mTrans.parent = root.transform;
    }

    // the item takes touches again (or stops taking them while dragged)
    void SetTouchable(bool bTouchable)
    {
        if (mButton != null)
            mButton.isEnabled = bTouchable;
        else if (mCollider != null)
            mCollider.enabled = bTouchable;
        else if (mCollider2D != null)
            mCollider2D.enabled = bTouchable;
    }

    void OnDrag(Vector2 delta)
    {
        if (mDragging && enabled)
            OnDragDropMove(delta);
    }

    void OnDragEnd()
    {
        if (mDragging && enabled)
            OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += (Vector3)delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
            return;
        }
        SetTouchable(true);
        UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
        mTrans.parent = container == null ? mParent : container.reparentTarget != null ? container.reparentTarget : container.transform;
        mParent = mTrans.parent;
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);
        if (mDragScrollView != null)
            StartCoroutine(EnableDragScrollView());
        if (mTable != null)
            mTable.repositionNow = true;
        if (mGrid != null)
            mGrid.repositionNow = true;
        OnDragDropEnd();
    }

    protected void OnDragDropEnd()
    {
        mDragging = false;
    }

    protected IEnumerator EnableDragScrollView()
    {
        yield return new WaitForEndOfFrame();
        if (mDragScrollView != null)
            mDragScrollView.enabled = true;
    }
}

public class UIDragDropContainer : MonoBehaviour
{
    public Transform reparentTarget;
}

/// <summary>
/// This class has an empty body here, while NGUI's UIDragScrollView passes its object's press and
/// drag events on to a UIScrollView.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
}
