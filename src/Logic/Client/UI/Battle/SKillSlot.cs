/*
 * Represents one skill button slot. It holds the skill id and the 1-based slot number, and finds
 * its UI object "skill_button" + slot under the battle window when it is first needed. Setting or
 * clearing a skill updates the icon sprite and its visibility, switches the button collider on or
 * off, and hides the cooldown icon. An id of -1 marks an empty slot.
 */
using UnityEngine;
using Logic;

public class SKillSlot
{
    public int mSkillId;
    public GameObject mGOUIObject = null;//技能控件
    public GameObject mMainWin;
    public int mSlot = 0;

    public void Reset()
    {
        mSkillId = -1;
        _SetIcon(mSkillId);
    }

    public void SetSkill(SmartSkillData skill)
    {
        mSkillId = null == skill ? -1 : skill.mId;
        _SetIcon(mSkillId);
    }

    public void SetSkill(int skillId)
    {
        // Ids of zero or below are stored as -1, the empty marker.
        mSkillId = skillId <= 0 ? -1 : skillId;
        _SetIcon(mSkillId);
    }

    public virtual void _SetIcon(int skillId)
    {
        if (null == mGOUIObject)
        {
            _InitUIObject(mSlot);
        }

        if (mGOUIObject != null)
        {
            var collider = mGOUIObject.GetComponent < Collider2D>();
            // The collider is enabled only for a positive id, so an empty slot cannot be clicked;
            // the icon's visibility follows the collider.
            collider.enabled = skillId > 0;
            string sprite = _GetIconSprite(skillId);           
            GameCommon.SetUIVisiable(mGOUIObject, "skill_icon", collider.enabled);
            GameCommon.SetUISprite(mGOUIObject, "skill_icon", "SkillAtlas", sprite);
            GameCommon.SetUIVisiable(mGOUIObject, "skill_cd_icon", false);
        }
    }

    public virtual string _GetIconSprite(int skillId)
    {
        // Sprite "6" is used whenever the id has no skill data, including the empty id -1.
        string sprite = "6";
		SingleSkillDatas data = null;
		if (CharacterGameData.mPerOpenWinData.TryGetValue(skillId, out data))
		{
            sprite = data.GetIcon();
		}
        return sprite;
    }

    public virtual void _InitUIObject(int slot)
    {
        GameObject UIRoot = GameObject.Find("UIRoot");
        if (mMainWin == null)
        {
            // Without a main window set, the window is searched under the "UIRoot" object by the
            // name "common_battle_window".
            mMainWin = GameCommon.FindObject(UIRoot, "common_battle_window");
        }

        mGOUIObject = GameCommon.FindObject(mMainWin, "skill_button" + slot.ToString());
    }
}
