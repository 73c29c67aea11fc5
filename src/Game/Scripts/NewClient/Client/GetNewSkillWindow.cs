/*
 * Popup that shows a newly gained skill and then flies its icon to that skill's slot. The param is
 * a SKillSlot whose UI object gives the target position, and CharacterGameData.mPerOpenWinData
 * gives the icon, name and description. After 3 seconds, or on a click, the rest of the popup
 * hides and the icon tweens to the slot over 1.5 seconds, then Close runs. mbMoving stops the
 * timer from starting the flight twice.
 */
using DataTable;
using Logic;
using UnityEngine;

public class GetNewSkillWindow: tWindow
{
    private bool mbMoving = false;
    Vector3 mTargetPosition = Vector3.zero;
    
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_get_new_skill_button", new WindowEventFactory(this, "CloseAllExceptIcon"));
    }

    public override void Open(object param)
    {
        base.Open(param);

        VisibleOtherExceptIcon(true);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        Refresh(param);
    }
    public override bool Refresh(object param)
    {
        VisibleOtherExceptIcon(true);

        SKillSlot skillslot = param as SKillSlot;
        if (null == skillslot
            ||skillslot.mGOUIObject == null)
        { 
            Close();
            return false;
        }

        // A world position, which is why TweenIcon starts the tween in world space.
        mTargetPosition = skillslot.mGOUIObject.transform.position;

        SingleSkillDatas datas = null;
        CharacterGameData.mPerOpenWinData.TryGetValue(skillslot.mSkillId, out datas);
        if (datas == null)
        {
            Close();
            return false;
        }

        GameObject icon = GetSub("skill_icon");
        // Recentred because an earlier flight may have left the icon at the slot.
        icon.transform.localPosition = Vector3.zero;
        icon.SetActiveBetter(true);
        GameCommon.SetSprite(icon, "skillAtlas", datas.GetIcon());
        SetText("name", datas.GetName());
        SetText("des", datas.mUpgradeInfo);

        // The timer's expiry is handled by _OnTimeOver, which starts the flight unless a click
        // already has.
        WaitTime(3.0f);
        return true;
    }

    /// <summary>
    /// The click-close callback runs once and is then cleared. The icon hides, and base.Close waits
    /// for the scale-out tween to finish.
    /// </summary>
    public override void Close()
    {
        mTargetPosition = Vector3.zero;
        mbMoving = false;

        if(mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }

        SetVisible(false, "skill_icon");
        PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
        {
            base.Close();
        });
    }

    public override void _OnTimeOver()
    {
        if (mbMoving == false)
        {
            CloseAllExceptIcon(null);
        }
    }

    void VisibleOtherExceptIcon(bool visible)
    {
        SetVisible(visible, "other", "get_new_skill_button");

    }

    void TweenIcon()
    {
        GameObject icon = GetSub("skill_icon");
        if (icon != null)
        {
            // The last argument makes the tween use world space to match mTargetPosition; when it
            // finishes, the window closes.
            TweenPosition tween = TweenPosition.Begin(icon, 1.5f, mTargetPosition, true);
            tween.AddOnFinished(new EventDelegate(() =>
            {
                Close();
            }));

            tween.PlayForward();
        }
    }

    public void CloseAllExceptIcon(NiceData data)
    {
        mbMoving = true;
        VisibleOtherExceptIcon(false);

        TweenIcon();
    }
}
