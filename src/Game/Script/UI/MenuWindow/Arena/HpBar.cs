/*
 * Shows a role's HP as a label and a slider. The first value after InitStart, and any unchanged
 * value, is written directly. Any other change goes to a ChangeHpHelp component on the label, with
 * the old value, the new value and a 1-second duration.
 */
using UnityEngine;
using Logic;
using DataTable;

public class HpBar
{
    private int mRoleMaxHp;
    private UILabel mRoleCurHpLabel;
    private UISlider mRoleHpSlider;
    private int mRoleCurHp = -1;
    private static float mcMaxChangeSeconds = 1f;
    public void InitStart(UILabel hpLable, UILabel maxLable, UISlider hpSlider, int maxHp, int currHp)
    {
        if (maxLable != null)
        {
            maxLable.text = "/" + maxHp.ToString();
        }
        mRoleCurHpLabel = hpLable;
        mRoleHpSlider = hpSlider;
        // -1 means nothing has been shown yet, so the next set is written without animation.
        mRoleCurHp = -1;
        mRoleMaxHp = maxHp;
        SetPlayerHpLabel(currHp);
    }
    public void SetPlayerHpLabel(int currHp)
    {
        if (mRoleCurHpLabel == null || mRoleHpSlider == null)
        {
            return;
        }

        int intSetVal = currHp;

        // Negative HP shows as 0.
        if (intSetVal < 0)
            intSetVal = 0;

        if (mRoleCurHp < 0 || intSetVal == mRoleCurHp)
        {
            mRoleCurHpLabel.text = intSetVal.ToString();
            if (mRoleMaxHp > 0)
            {
                mRoleHpSlider.value = (float)intSetVal / mRoleMaxHp;
            }
            // At full HP, any running change is stopped and the slider is forced to exactly 1.
            if (intSetVal == mRoleMaxHp)
            {
                ChangeHpHelp chHelp = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
                if (chHelp != null)
                {
                    chHelp.Stop();
                }
                mRoleHpSlider.value = 1;
            }
        }
        else
        {
            ChangeHpHelp chHelp = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
            if (chHelp == null)
            {
                chHelp = mRoleCurHpLabel.gameObject.AddComponent<ChangeHpHelp>();
            }
            chHelp.StarChange(mRoleHpSlider.gameObject, mRoleMaxHp, mRoleCurHp, intSetVal, mcMaxChangeSeconds);

        }
        // Saved even while animating, so the next change starts from this target.
        mRoleCurHp = intSetVal;
    }
}
