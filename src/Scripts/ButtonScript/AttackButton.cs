/*
 * Handles presses on the attack button. A press is ignored while the component is disabled and
 * refused with a message during auto battle. Pressing either starts a fresh attack or, if a combo
 * skill is mid-chain, flags it to continue; releasing clears the combo's button flag.
 */
using UnityEngine;

public class AttackButton : MonoBehaviour
{
	bool mbPressed = false;
    public bool mbMoveRight = true;//方向

    private float mScaleSize = 1f;//缩放大小
    /// <summary>
    /// Read from the AttackMaxSize config in Start; becomes the scale target while pressed.
    /// </summary>
    private float mScaleMaxSize = 1f;//最大技能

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

	void  Start (){
        mScaleMaxSize = (float)DataCenter.mGlobalConfig.GetData("AttackMaxSize", "VALUE");
	}

    void OnPress(bool isPressed)
    {
        if (enabled == false)
        {            
            return;
        }
        if (Character.msNowAutoBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("自动战斗中,无法使用技能"));
            return;
        }

        mbPressed = isPressed;

      

        if (isPressed)
        {
            //按钮图片放大，增大按钮点击效果
            mScaleSize = mScaleMaxSize;


            // The current AI is a combo only while a combination skill runs; a finished combo is
            // treated like none and a new Attack starts.
            AttackCombinationSkill kSkill = Character.Self.mCurrentAI as AttackCombinationSkill;
            if (kSkill != null)
            {
                if (kSkill.GetFinished())
                {
                    kSkill = null;
                    Character.Self.Attack();
                }
                else//连击中
                {

                    // Not finished: the combo is told to chain its next hit and that the button is
                    // held, rather than starting a new attack.
                    kSkill.mbContiueNext = true;
                    kSkill.mbAttackButton = true;
                }
            }
            else
            {

                Character.Self.Attack();
            }
        }
        else
        {
            //按钮图片放回原大小
            mScaleSize = 1f;

            // Release only clears the held flag; mbContiueNext stays set so an already queued hit
            // still plays.
            AttackCombinationSkill kSkill = Character.Self.mCurrentAI as AttackCombinationSkill;
            if (kSkill != null)
            {
                kSkill.mbAttackButton = false;
            }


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
