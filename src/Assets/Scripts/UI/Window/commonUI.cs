/*
 * Scroll view that recycles a fixed number of table rows over a longer data list. InitStart or
 * Reset supply the row and data counts plus a fill callback, and UpdateTable calls that callback
 * for each row with data index mDataIndex + row. During a vertical drag, MoveRelative checks
 * whether the first or last row has crossed the panel's clip edge. If so, it shifts mDataIndex by
 * one, refills the rows and moves the table by one row height so the content looks continuous. The
 * edges are mBoundTopPos and mBoundDownPos, taken from the panel clip range in InitStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataTable;

public class NiceScrollView : UIScrollView
{
    private Vector3 mInitPosition = Vector3.zero;
    /// <summary>
    /// Data index shown in the first row.
    /// </summary>
    public int mDataIndex = 0;
    public int mMaxDataCount = 0; // 数据总数
    public int mMaxItemCount = 0; // 显示数据总数

    private float mBoundTopPos;
    private float mBoundDownPos;

    private UITable mChatTable;

    /// <summary>
    /// Called with a row object and the data index it must display.
    /// </summary>
    public delegate void ResetItem(GameObject go, int wrapIndex); // 代替虚函数
    public ResetItem mResetItemFunction = null;

	/// <summary>
	/// Exposes the private hideInactive; UpdateTable restores the table's setting to this value
	/// after filling.
	/// </summary>
	public bool mHideInactive
	{
		get { return hideInactive; }

		set { hideInactive = value; }
	} 

    public void InitStart(int maxItemCount, int maxDataCount, ResetItem showFunction)
    {
        mMaxItemCount = maxItemCount;
        mMaxDataCount = maxDataCount;
        mResetItemFunction = showFunction;

        mChatTable = GetComponentInChildren<UITable>(true);
        if (mChatTable != null)
        {
            mChatTable.MaxCount = mMaxItemCount;
        }

        mInitPosition = transform.localPosition;

        UIPanel uipanel = GetComponent<UIPanel>();
        // Example: clipRange y=0 and w=600 give a top bound of 300 and a bottom bound of -300.
        mBoundTopPos = uipanel.clipRange.y + uipanel.clipRange.w * 0.5f;
        mBoundDownPos = mBoundTopPos - uipanel.clipRange.w;

        mDataIndex = 0;
        UpdateTable(false);
    }

    /// <summary>
    /// 刷新 nicescrollview（要对齐 完全弄乱了 得重置 重要）
    /// </summary>
    /// <param name="maxItemCount">Max item count.</param>
    /// <param name="maxDataCount">Max data count.</param>
    /// <param name="index">Index. 直接传-1，谨慎。。</param>
    public void Reset(int index, int maxItemCount, int maxDataCount, bool bLast = false)
    {
        mMaxItemCount = maxItemCount;
        mMaxDataCount = maxDataCount;

        // A negative index keeps the current scroll position and data index and only refills the
        // rows.
        if (index >= 0)
        {
            // 让滑动条复位
            UIPanel mController = GetComponent<UIPanel>();
            mController.clipOffset = new Vector2(mController.clipOffset.x, 0);
            transform.localPosition = new Vector3(transform.localPosition.x, 0f, 0f);

            // 重新计算格子位置
            float lastX = mChatTable.transform.localPosition.x;
            mChatTable.transform.localPosition = new Vector3(lastX, mBoundTopPos, 0f);

            mDataIndex = index;
        }

        mChatTable = GetComponentInChildren<UITable>(true);
        if (mChatTable != null)
        {
            mChatTable.MaxCount = mMaxItemCount;
        }


        UpdateTable(bLast);
    }

    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);
        AjustMoreThanCritical(relative);
    }
    private void AjustMoreThanCritical(Vector3 movingOffset)
    {
        if (mMaxDataCount <= 0)
        {
            return;
        }
        
        if (movingOffset == Vector3.zero)
        {
            return;
        }
        
        if (mChatTable == null)
        {
            return;
        }
        
        List<Transform> childCountList = mChatTable.GetChildList();
        int childCount = childCountList.Count;
        if (childCountList == null || childCount <= 0)
        {
            return;
        }
        if (movement != Movement.Vertical)
        {
            return;
        }
        
        // 向上滑
        bool bUp = movingOffset.y > 0;
        if (bUp)
        {
            Transform myTransform = childCountList[0];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(myTransform);
            float y1 = mChatTable.transform.localPosition.y;
            float y2 = bounds.min.y;
            float y3 = transform.localPosition.y;
            float y4 = myTransform.localPosition.y;
            
            // The sum places the first row's lower edge in the panel's space. Once it rises above
            // the top bound, that row has scrolled out and the data window moves forward by one.
            if (y1 + y2 + y3 + y4 > mBoundTopPos)
            {
                // Stops at mMaxDataCount - childCount so the last row never passes the data end;
                // with 20 items and 8 rows the index stops at 12.
                if (mDataIndex < mMaxDataCount - childCount)
                {
                    mDataIndex++;
                }
                else
                {
                    return;
                }

                UpdateTable(false);
				// After the refill, every row shows the next item, so the table drops by the old
				// first row's height to keep the visible content in place.
				mChatTable.transform.localPosition = new Vector3(mChatTable.transform.localPosition.x, mChatTable.transform.localPosition.y - bounds.size.y, mChatTable.transform.localPosition.z);
			}
        }
        else
        {
            // 向下滑
            Transform tran = childCountList[childCount - 1];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(tran);
            // Mirror of the upward case: when the last row's top edge falls below the bottom
            // bound, the window moves back one item.
            if (mChatTable.transform.localPosition.y + bounds.max.y + transform.localPosition.y + tran.localPosition.y < mBoundDownPos)
            {
                if (mDataIndex > 0)
                {
                    mDataIndex--;
                }
                else
                {
                    return;
                }

                UpdateTable(false);
				// Measures the newly filled first row, whose height pushes the table up.
				bounds = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.GetChildList()[0]);
				mChatTable.transform.localPosition = new Vector3(mChatTable.transform.localPosition.x, mChatTable.transform.localPosition.y + bounds.size.y, mChatTable.transform.localPosition.z);
			}
        }
    }

    public void UpdateTable(bool bShowLast)
    {
        // With no data or no callback, the table is hidden.
        if (mMaxDataCount <= 0 || mResetItemFunction == null)
        {
            mChatTable.gameObject.SetActiveBetter(false);
            return;
        }
        mChatTable.gameObject.SetActiveBetter(true);

        int iMaxItemCount = mMaxItemCount;
        if (bShowLast)
        {
            // Example: 30 items and 8 rows start the data window at index 22; with 8 or fewer
            // items it starts at 0.
            if (mMaxDataCount > iMaxItemCount)
            {
                mDataIndex = mMaxDataCount - iMaxItemCount;
            }
            else
            {
                mDataIndex = 0;
            }
        }
        // Turned off while filling so hidden rows are included in the child list; the saved
        // setting is restored afterwards.
        mChatTable.hideInactive = false;
        // 显示数据到每个格子
        List<Transform> childCountList = mChatTable.GetChildList();
        // The table needs at least mMaxItemCount children, which is the count its MaxCount was set
        // to.
        for (int i = 0; i < iMaxItemCount; i++)
        {
            GameObject item = childCountList[i].gameObject;
            mResetItemFunction(item, mDataIndex + i);
        }
        mChatTable.hideInactive = hideInactive;
        mChatTable.Reposition(); 
        // 修正滑动条位置
        if (bShowLast)
        {
            transform.localPosition = Vector3.zero;
            UIPanel panel = GetComponent<UIPanel>();
            panel.clipOffset = Vector2.zero;
            Bounds b1 = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.transform);
            // Content that fits the clip height is pinned to the top. Taller content has its
            // bottom aligned to the lower bound, so a height of 900 with bounds 300/-300 puts the
            // table at y=600.
            if(b1.size.y <= mBoundTopPos - mBoundDownPos)
            {
                float f = mChatTable.transform.localPosition.x;
                mChatTable.transform.localPosition = new Vector3(f, mBoundTopPos, 0f);
            }else
            {
                float f = mBoundDownPos + b1.size.y;
                float p = mChatTable.transform.localPosition.x;
                mChatTable.transform.localPosition = new Vector3(p, f, 0f);
            }
        }
    }

    /// <summary>
    /// Backing value for mHideInactive.
    /// </summary>
    private bool hideInactive;
}
