/*
 * On press, unless the component is disabled or auto battle is on, switches the player character
 * to the jump action and sets the scale target to the SkillMaxSize config value; release resets
 * the target to 1. SetScale applies the target as a uniform local scale.
 */
using UnityEngine;

public class JumpButton : MonoBehaviour
{
    bool mbPressed = false;
    public bool mbMoveRight = true;

    private float mScaleSize = 1f;
    private float mScaleMaxSize = 1f;

    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    void Start()
    {
        mScaleMaxSize = (float)DataCenter.mGlobalConfig.GetData("SkillMaxSize", "VALUE");
    }

    void OnPress(bool isPressed)
    {
        if (enabled == false)
        {
            return;
        }
        // Auto battle blocks both press and release, so the scale target is not reset during it.
        if (Character.msNowAutoBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("自动战斗中,无法使用技能"));
            return;
        }

        if (isPressed)
        {
            Character.Self.ChangeAction(ActionState.eJump);

            //按钮图片放大，增大按钮点击效果
            mScaleSize = mScaleMaxSize;
        }
        else
        {
            //按钮图片放回原大小
            mScaleSize = 1f;
        }
    }


    void OnClick()
    {

    }

    void SetScale()
    {
        gameObject.transform.localScale = mScaleSize * Vector3.one;
    }
}
