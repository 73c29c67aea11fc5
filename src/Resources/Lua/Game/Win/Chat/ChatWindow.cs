/*
 * Two NGUI vertical scroll views that show a long linked list of chat messages through a fixed
 * pool of ten table rows. mDataIndex is the position in the list of the message in the first row.
 * When a drag pushes the first row fully past the top clip edge, or the last row past the bottom,
 * the index moves by one. UpdateTable then refills the rows, and the table is shifted by one row
 * height so the content does not jump. The first class reads the owning ChatWindow's current
 * channel and fills rows through SetOneSlot. The second reads the guild channel from
 * Chatter.Instance and fills rows through a callback. InitStart must run before any scrolling or
 * UpdateTable, because it caches the table and clip edges.
 */
using System;
using UnityEngine;

public class SpecialScrollView : UIScrollView
{
    /// <summary>
    /// Position in the channel's message list of the message shown in the first row;
    /// UpdateTable(true) resets it to the last page.
    /// </summary>
    public int mDataIndex = 0;
    public ChatWindow mOwnerWin;
    /// <summary>
    /// Top and bottom clip edges in panel space, set by InitStart; e.g. clipRange y=0, w=400 gives
    /// top 200 and bottom -200.
    /// </summary>
    float mBoundTopPos = 0.0f;
    float mBoundDownPos = 0.0f;

    private UITable mChatTable;

    // -------------------------------

    public void InitStart(ChatWindow win)
    {
        mOwnerWin = win;
        // Passing true also finds the table while it is inactive, which UpdateTable causes when
        // the channel is empty.
        mChatTable = GetComponentInChildren<UITable>(true);
        UIPanel panel = this.GetComponent<UIPanel>();
        mBoundTopPos = panel.clipRange.y + panel.clipRange.w * 0.5f;
        mBoundDownPos = mBoundTopPos - panel.clipRange.w;
    }

    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);

        // Recycling is checked after the base move so positions already include this drag.
        AjustMoreThanCritical(relative);
    }

    // 判断是否超出临界范围
    void AjustMoreThanCritical(Vector3 movingOffset)
    {
        if (movingOffset == Vector3.zero)
        {
            return;
        }
        if (mChatTable == null)
        {
            return;
        }

        var moveTrans = mChatTable.GetChildList();
        int childrenCount = moveTrans.Count;
        if (moveTrans == null || childrenCount <= 0)
        {
            return;
        }

        if (this.movement != Movement.Vertical)
        {
            // 暂不支持
            return;
        }

        // 向上移动
        bool moveForward = (movingOffset.y > 0.0f);
        if (moveForward)
        {
            Transform fistTrans = moveTrans[0];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(fistTrans);
            // Adds the table, scroll view and row offsets to the row's bounds minimum, giving the
            // first row's bottom edge in the same space as mBoundTopPos; above it, the whole row
            // is out of view.
            float yPos = mChatTable.transform.localPosition.y + bounds.min.y + base.transform.localPosition.y + fistTrans.localPosition.y;
            // 超出临界
            if (yPos > mBoundTopPos)
            {
                var chatList = mOwnerWin.mChatter.GetMessageListOfChannel(mOwnerWin.mCurChatChannel);
                if (chatList == null)
                {
                    return;
                }

                int total = chatList.Count;
                // The index stops once the last message sits in the last row; e.g. 25 messages and
                // 10 rows stop it at 15.
                if (mDataIndex < (total - childrenCount))
                {
                    ++mDataIndex;
                }
                else{
                    return;
                }

                this.UpdateTable(false);

                Vector3 tableLocalPos = mChatTable.transform.localPosition;

                // Bounds were measured before the refill, so this moves the table down by the
                // height of the row that scrolled away, keeping visible rows in place.
                tableLocalPos.y -= bounds.size.y;
                mChatTable.transform.localPosition = tableLocalPos;
            }
        }
        else    // 向下移动
        {
            Transform fistTrans = moveTrans[childrenCount - 1];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(fistTrans);
            // Top edge of the last row; below mBoundDownPos the whole row is out of view.
            float yPos = mChatTable.transform.localPosition.y + bounds.max.y + base.transform.localPosition.y + fistTrans.localPosition.y;
            // 超出临界
            if (yPos < mBoundDownPos)
            {
                // At index 0 the first message is already shown, so nothing is recycled.
                if (mDataIndex > 0)
                {
                    --mDataIndex;
                }
                else {
                    return;
                }

                this.UpdateTable(false);
                // 由于消息太低而使得最后没有消息（table重建后所有的transform->localPosition恢复到0的原因，与NGUI源码无关）
                Bounds firstBounds = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.GetChildList()[0]);
                Vector3 tableLocalPos = mChatTable.transform.localPosition;
                tableLocalPos.y += firstBounds.size.y;
                mChatTable.transform.localPosition = tableLocalPos;
            }
        }
    }

    /// <summary>
    /// 自己手动更新控制，0代表最初的位置
    /// </summary>
    public void UpdateTable(bool bShowLast)
    {
        // Needs mOwnerWin and its mChatter set, which InitStart and the owner provide.
        var chatList = mOwnerWin.mChatter.GetMessageListOfChannel(mOwnerWin.mCurChatChannel);
        if (chatList == null || chatList.Count <= 0)
        {
            // An empty or missing channel hides the table and leaves mDataIndex unchanged.
            mChatTable.gameObject.SetActiveBetter(false);
            return;
        }
        else{
            mChatTable.gameObject.SetActiveBetter(true);
        }
        // The loop below indexes the table's children up to this count, so the table needs at
        // least ten rows.
        int slotNum = 10;
        mChatTable.MaxCount = slotNum;
        mChatTable.hideInactive = false;
        // Jumps to the last page: 23 messages give index 13 (rows show 13 to 22); 7 messages give
        // 0.
        if (bShowLast)
        {
            if (chatList.Count > slotNum)
            {
                mDataIndex = chatList.Count - slotNum;
            }
            else
            {
                mDataIndex = 0;
            }
        }
        var node = chatList.First;
        // If the list is shorter than the index, the method returns before refilling or
        // repositioning rows.
        for (int i = 0; i < mDataIndex; ++i)
        {
            node = node.Next;
            if (node == null)
            {
                // not found!
                return;
            }
        }
        var showList = mChatTable.GetChildList();
        // Rows past the end of the list are deactivated; with hideInactive false, the table still
        // counts them when laying out.
        for (int i = 0; i < slotNum; ++i)
        {
            if (node != null)
            {
                var msg = node.Value;
                GameObject slot = showList[i].gameObject;
                mOwnerWin.SetOneSlot(slot, msg);
                node = node.Next;
            }
            else{
                showList[i].gameObject.SetActive(false);
            }
        }
        // Rows are laid out again because refilled messages can change row heights.
        mChatTable.Reposition();
        if (bShowLast)
        {
            {
                // 超过一页就重置到最下面那一页，离开界面，再进入要回复到第二次看的那个位置（可折叠聊天的，用tableL label大小一直会变动，需要每次更新使其到指定位置）
                base.transform.localPosition = Vector3.zero;
                // With the scroll offset cleared, the table is placed by its measured height
                // against the clip edges.
                UIPanel panel = base.GetComponent<UIPanel>();
                panel.clipOffset = Vector2.zero;
                Bounds curTableBound = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.transform);
                // A table no taller than the clip area goes to the top edge; a taller one goes to
                // bottom edge plus its height, e.g. edges 200/-200 and height 600 give y 400.
                if (curTableBound.size.y <= (mBoundTopPos - mBoundDownPos))
                {
                    float xPos = mChatTable.transform.localPosition.x;
                    mChatTable.transform.localPosition = new Vector3(xPos, mBoundTopPos, 0);
                }
                else
                {
                    float yPosNew = mBoundDownPos + curTableBound.size.y;
                    float xPos = mChatTable.transform.localPosition.x;
                    mChatTable.transform.localPosition = new Vector3(xPos, yPosNew, 0);
                }
            }
        }
    }
}

public class SpecialScrollViewGuild : UIScrollView
{
    /// <summary>
    /// Fills one row object from one message; if mShowSingleItem is null, rows keep their previous
    /// content.
    /// </summary>
    public delegate void OnShowSingleItem(GameObject obj, ChatMessage msg);

    public int mDataIndex = 0;
    public OnShowSingleItem mShowSingleItem = null;

    float mBoundTopPos = 0.0f;
    float mBoundDownPos = 0.0f;

    private UITable mChatTable;

    // -------------------------------

    public void InitStart()
    {
        // As in SpecialScrollView, caches the table even when inactive, and the clip edges derived
        // from the panel's clip range.
        mChatTable = GetComponentInChildren<UITable>(true);
        var panel = this.GetComponent<UIPanel>();
        mBoundTopPos = panel.clipRange.y + panel.clipRange.w * 0.5f;
        mBoundDownPos = mBoundTopPos - panel.clipRange.w;
    }

    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);

        AjustMoreThanCritical(relative);
    }

    /// <summary>
    /// Same recycling rules as SpecialScrollView, except that the message count always comes from
    /// the guild channel.
    /// </summary>
    void AjustMoreThanCritical(Vector3 movingOffset)
    {
        if (movingOffset == Vector3.zero)
        {
            return;
        }
        if (mChatTable == null)
        {
            return;
        }

        var moveTrans = mChatTable.GetChildList();
        int childrenCount = moveTrans.Count;
        if (moveTrans == null || childrenCount <= 0)
        {
            return;
        }

        if (this.movement != Movement.Vertical)
        {
            return; // 暂不支持
        }

        // 向上移动
        bool moveForward = (movingOffset.y > 0.0f);
        if (moveForward)
        {
            Transform fistTrans = moveTrans[0];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(fistTrans);
            // Bottom edge of the first row in panel space, compared with the top clip edge.
            float yPos = mChatTable.transform.localPosition.y + bounds.min.y + base.transform.localPosition.y + fistTrans.localPosition.y;
            if (yPos > mBoundTopPos)
            {
                var chatList = Chatter.Instance.GetMessageListOfChannel(CHAT_CHANNEL.CHAT_GUILD);
                if (chatList == null)
                {
                    return;
                }

                int total = chatList.Count;
                // Index limit is total minus row count, so the last message ends in the last row.
                if (mDataIndex < (total - childrenCount))
                {
                    ++mDataIndex;
                }
                else{
                    return;
                }

                this.UpdateTable(false);
                Vector3 tableLocalPos = mChatTable.transform.localPosition;
                // Shift by the height of the row measured before the refill.
                tableLocalPos.y -= bounds.size.y;
                mChatTable.transform.localPosition = tableLocalPos;
            }
        }
        else    // 向下移动
        {
            Transform fistTrans = moveTrans[childrenCount - 1];
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(fistTrans);
            // Top edge of the last row, compared with the bottom clip edge.
            float yPos = mChatTable.transform.localPosition.y + bounds.max.y + base.transform.localPosition.y + fistTrans.localPosition.y;
            if (yPos < mBoundDownPos)
            {
                if (mDataIndex > 0)
                {
                    --mDataIndex;
                }
                else {
                    return;
                }

                this.UpdateTable(false);
                // 由于消息太低而使得最后没有消息（table重建后所有的transform->localPosition恢复到0的原因，与NGUI源码无关）
                Bounds firstBounds = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.GetChildList()[0]);
                Vector3 tableLocalPos = mChatTable.transform.localPosition;
                tableLocalPos.y += firstBounds.size.y;
                mChatTable.transform.localPosition = tableLocalPos;
            }
        }
    }

    /// <summary>
    /// 自己手动更新控制，0代表最初的位置
    /// </summary>
    public void UpdateTable(bool bShowLast)
    {
        // Always reads the guild channel, whatever channel other windows show.
        var chatList = Chatter.Instance.GetMessageListOfChannel(CHAT_CHANNEL.CHAT_GUILD);
        if (chatList == null || chatList.Count <= 0)
        {
            mChatTable.gameObject.SetActiveBetter(false);
            return;
        }
        else{
            mChatTable.gameObject.SetActiveBetter(true);
        }
        int slotNum = 10;
        mChatTable.MaxCount = slotNum;
        mChatTable.hideInactive = false;
        if (bShowLast)
        {
            if (chatList.Count > slotNum)
            {
                mDataIndex = chatList.Count - slotNum;
            }
            else
            {
                mDataIndex = 0;
            }
        }
        var node = chatList.First;
        // A list shorter than mDataIndex ends the update without touching rows.
        for (int i = 0; i < mDataIndex; ++i)
        {
            node = node.Next;
            if (node == null)
            {
                // not found!
                return;
            }
        }
        var showList = mChatTable.GetChildList();
        for (int i = 0; i < slotNum; ++i)
        {
            if (node != null)
            {
                var msg = node.Value;
                GameObject slot = showList[i].gameObject;
                // Without a callback the node still advances, so the index stays aligned even
                // though rows are not redrawn.
                if (mShowSingleItem != null)
                {
                    mShowSingleItem(slot, msg);
                }
                node = node.Next;
            }
            else{
                // Hidden rows still take part in the table layout because hideInactive is false.
                showList[i].gameObject.SetActive(false);
            }
        }
        mChatTable.Reposition();
        if (bShowLast)
        {//超过一页就重置到最下面那一页，离开界面，再进入要回复到第二次看的那个位置（可折叠聊天的，用tableL label大小一直会变动，需要每次更新使其到指定位置）
            base.transform.localPosition = Vector3.zero;
            var panel = this.GetComponent<UIPanel>();
            panel.clipOffset = Vector2.zero;
            Bounds curTableBound = NGUIMath.CalculateRelativeWidgetBounds(mChatTable.transform);
            // Fits within the clip height: align to the top edge; otherwise place it by bottom
            // edge plus table height.
            if (curTableBound.size.y <= (mBoundTopPos - mBoundDownPos))
            {
                float xPos = mChatTable.transform.localPosition.x;
                mChatTable.transform.localPosition = new Vector3(xPos, mBoundTopPos, 0);
            }
            else
            {
                float yPosNew = mBoundDownPos + curTableBound.size.y;
                float xPos = mChatTable.transform.localPosition.x;
                mChatTable.transform.localPosition = new Vector3(xPos, yPosNew, 0);
            }
        }
    }
}
