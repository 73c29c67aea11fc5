/*
 * Handles the end of a skill icon drag in the skill setup window, building on NGUI's drag-drop
 * item. When a cloned drag is released, it re-enables input, removes matching children from the
 * drop surface, reparents to the nearest drag-drop container and passes the surface to
 * CheckSuccess. CheckSuccess reads the slot number from the surface name, updates the shared
 * RoleSkillWindow.Self.mSetupSlots array, refreshes the slot UI and stores the skill id in the
 * confirm button's data. A drag that is not a clone is destroyed when released.
 */
using System;
using UnityEngine;

/// <summary>
/// 技能界面拖拽类
/// </summary>
public class RoleSkillDragDrop : UIDragDropItem
{
    public RoleSkillDragDrop()
        : base()
    {

    }

    private void Awake()
    {
    }

    #region NGUI




    /// <summary>
    /// Runs the base handling, then shifts the item by the drag delta in local space.
    /// </summary>
    protected virtual void OnDragDropMove(Vector2 delta)
    {
        //拖拽事件
        base.OnDragDropMove(delta);
        mTrans.localPosition += (Vector3)delta;
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        //dragdrop结束后，对象应该做什么操作

        if (cloneOnDrag)
        {
            if (mButton != null)
            {
                mButton.isEnabled = true;
            }
            else
            {
                if (mCollider != null)
                {
                    mCollider.enabled = true;
                }
                else if (mCollider2D != null)
                {
                    mCollider2D.enabled = true;
                }
            }
            //这里去掉摧毁掉自己的语句，类似父子关系，drop一定会摧毁drag,所以之前的mParent=null改为了clone对象的摧毁
            int preChildCount = surface ? surface.transform.childCount : 0;
            if (preChildCount != 0)
            {
                // Walks the children from last to first, so a child that leaves the hierarchy when
                // destroyed does not shift the indices still to visit.
                for (int i = preChildCount - 1; i >= 0; i--)
                {
                    if (surface.transform.GetChild(i).gameObject.name == mTrans.name)
                    {
                        NGUITools.Destroy(surface.transform.GetChild(i).gameObject);
                    }
                }
            }
            UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
            if (container != null)
            {
                // Uses the container's reparentTarget when it has one, and falls back to the
                // container itself.
                mTrans.parent = (container.reparentTarget != null) ? container.reparentTarget : container.transform;
                Vector3 pos = mTrans.localPosition;
                // Sets z to zero so the icon sits on the container's UI plane.
                pos.z = 0f;
                mTrans.localPosition = pos;
                CheckSuccess(surface);
            }
            else
            {
                mTrans.parent = mParent;
            }
            GameObject RootObject = GameObject.Find("contents_right_for_setup_slots");
            // Discards the clone when it lands on nothing, on the UI root, or on a surface whose
            // parent is not the setup slots object.
            if (surface == null || surface.name == "UIRoot" || surface.transform.parent.gameObject.name != RootObject.name)
            {
                NGUITools.Destroy(gameObject);
            }
            CircleCollider2D pic = GetComponent<CircleCollider2D>();
            BoxCollider2D pic2 = GetComponent<BoxCollider2D>();
            // Turns off the icon's 2D colliders so the dropped copy no longer catches input.
            if (pic)
            {
                pic.enabled = false;
            }
            if (pic2)
            {
                pic2.enabled = false;
            }
            mParent = mTrans.parent;
            mTrans.localPosition = new Vector3(0, 0, 0);
            mTrans.localRotation = Quaternion.Euler(0, 0, 0);
            mTrans.localScale = new Vector3(1, 1, 1);

            // Looks up the grid and table from the new parent so the layout repositions below.
            mGrid = NGUITools.FindInParents<UIGrid>(mParent);
            mTable = NGUITools.FindInParents<UITable>(mParent);

            if (mDragScrollView != null)
                StartCoroutine(EnableDragScrollView());
            //拖拽后对象删除成功
            NGUITools.MarkParentAsChanged(gameObject);
            if (mTable != null)
                mTable.repositionNow = true;
            if (mGrid != null)
                mGrid.repositionNow = true;
            OnDragDropEnd();
        }
        else
            NGUITools.Destroy(gameObject);
    }

    //当拖拽到技能装备槽上时候，判断如何处理，使用技能检查可用性和替换，上面技能进行替换，背面技能被删除不替换
    private void CheckSuccess(GameObject surface)
    {
        if (surface == null)
        {
            return;
        }
        if (surface.transform.childCount <= 0)
        {
            return;
        }
        GameObject obj = GameObject.Find("setup_button_sure");

        // The dragged skill is found on the surface by its clone name.
        GameObject skill = GameCommon.FindObject(surface, "select_skill_button(Clone)");

        // Reads the slot number from the characters after index 12. For example, "3" there gives
        // setupSlot 2. Text that is not numeric makes int.Parse throw, and a shorter name makes
        // Substring throw.
        string name = surface.name.Substring(12);

        NiceData skillData = GameCommon.GetButtonData(skill);
        int iSkillID = (int)skillData.get("SKILLID");
        //找到技能槽，将dragdrop成功的槽上的技能id存放起来
        int setupSlot = int.Parse(name) - 1;

        RoleSkillWindow window = RoleSkillWindow.Self;
        if (setupSlot < 0 || setupSlot >= window.mSetupSlots.Length)
        {
            LOG.logError("Skill DragDropSlot is error");
            return;
        }

        if (CharacterGameData.mPerOpenWinData.ContainsKey(iSkillID))
        {
            // Ordinary and ultra skills are dropped without changing any slot.
            if (CharacterGameData.mPerOpenWinData[iSkillID].mSkillType == SKILL_TYPE.eORDINARY_SKILL
                    || CharacterGameData.mPerOpenWinData[iSkillID].mSkillType == SKILL_TYPE.eULTRA_SKILL)
            {
                UnityEngine.Object.Destroy(skill);
                return;
            }
        }

        int iCurIdAtSlot = window.mSetupSlots[setupSlot];
        // If the slot already holds this skill, nothing changes.
        if (iCurIdAtSlot == iSkillID)
        {
            UnityEngine.Object.Destroy(skill);
            return;
        }
        window.mHaveChangedSetup = true;
        //用来比较的查看当前拖入点的技能是否存在，存在的话清除他的存储位置，等待刷新后重新写入，不刷新可能浙西位置清理不每次都刷新
        for (int i = 0; i < window.mSetupSlots.Length; ++i)
        {
            // Clears the first slot that already holds this skill, so a skill occupies at most one
            // slot. For example, [5,7,-1] with skill 5 dropped into slot index 2 becomes [-1,7,5].
            if (window.mSetupSlots[i] == iSkillID)
            {
                window.mSetupSlots[i] = -1;
                break;
            }
        }
        //存储当前拖拽成功的技能
        window.mSetupSlots[setupSlot] = iSkillID;

        window.FlushSkillSetupSlotUI();

        // The confirm button's data collects pending changes, keyed by the skill parent's name.
        NiceData confirmButtonData = GameCommon.GetButtonData(obj);
        if (confirmButtonData == null)
        {
            LOG.logError("skill setup sure button have no component UIButtonEvent");
            return;
        }
        // 保存修改，用于发送协议
        // 传「surface」的父节点的名字是「攻击」「超杀」这样的节点名，方便发送协议时分类
        confirmButtonData.set(skill.transform.parent.name, iSkillID);

        UnityEngine.Object.Destroy(skill);
    }

    private void DelateElse(Transform t, string name)
    {
        // Destroys only the first direct child whose UISprite object has the given name, then
        // stops.
        foreach (Transform tf in t)
        {
            UISprite sp = tf.GetComponent<UISprite>();
            if (sp != null && sp.name == name)
            {
                UnityEngine.Object.Destroy(tf.gameObject);
                return;
            }
        }
    }
    #endregion
}
