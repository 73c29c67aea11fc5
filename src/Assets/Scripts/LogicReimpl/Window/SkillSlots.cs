/*
 * Binds a skill slot to a button in the skill window. _InitUIObject finds "skill_button" plus the
 * slot number under UIRoot's skill_window. _SetIcon looks the button up on first use, then hides
 * the icon for skill ID -1 or shows the sprite from SkillAtlas. A missing button is logged.
 */
using Logic;
using DataTable;
using UnityEngine;

class DragSkillSlots : SKillSlot
{
    public DragSkillSlots()
        : base()
    {

    }

    #region 函数操作接口

    public override void _SetIcon(int skillId)
    {
        if (mGOUIObject == null)
            _InitUIObject(mSlot);

        if (mGOUIObject != null)
        {
            string icon = _GetIconSprite(skillId);
            GameCommon.SetUIVisiable(mGOUIObject, "skill_icon", skillId != -1);
            //这里再加一个判断和参数来使得技能槽这里设置有无状态，拖拽的时候
            if (skillId != -1)
            {
                GameCommon.SetUISprite(mGOUIObject, "skill_icon", "SkillAtlas", icon);
            }

            EditorLOG.logWarn(string.Format("skill_button: setip slot: {0} icon {1}", mSlot, icon));
        }
        else
        {
            LOG.logError("SkillSlot: error slot UI");
        }
    }

    public override void _InitUIObject(int slot)
    {
        GameObject root = GameObject.Find("UIRoot");
        GameObject obj = GameCommon.FindObject(root, "skill_window");
        mGOUIObject = GameCommon.FindObject(obj, "skill_button" + slot.ToString());
    }
    #endregion
}
