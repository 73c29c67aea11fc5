/*
 * Shows a real-name identity form with a name field and an ID number field, and checks both
 * locally when OK is pressed. OnOpen looks up the two inputs, fills each with translated prompt
 * text as both default and current value, and caps the number field at 18 characters. OnClose
 * drops those references, and the validators look the inputs up again if the cached references are
 * null. The OK handler validates the name first, then the number. It shows one message for the
 * first failure, or a success message followed by closing the window when both pass.
 */
using UnityEngine;
using Logic;
using System;

public class RealNameAuthenticationWindow : tWindow 
{
    private UIInput mNameInput = null;
    private UIInput mNumInput = null;
    private string mNameInputDefaultValue = string.Empty;
    private string mNumInputDefaultValue = string.Empty;

	public override void Init()
    {
        // Each button event is paired with the name of one of the public handlers below, so these
        // strings must match those method names.
        EventCenter.StaticRegister("Button_real_name_authentication_close_button",
            new WindowEventFactory(this, "AuthenticationCloseButton"));
        EventCenter.StaticRegister("Button_real_name_authentication_ok_button",
            new WindowEventFactory(this, "AuthenticationOkButton"));
    }

    public override void OnOpen()
    {
        GameMain.Show("RealNameAuthenticationWindow open");
        TweenWindowOpen("black_background");

        mNameInput = GetComponent<UIInput>("name_input");
        mNumInput = GetComponent<UIInput>("num_input");
        mNameInputDefaultValue = GameCommon.Translate("请输入您的身份证上的对应姓名");
        mNumInputDefaultValue = GameCommon.Translate("请输入您的18位身份证号码");
        if (mNameInput != null)
        {
            mNameInput.defaultText = mNameInputDefaultValue;
            // Setting value to the prompt as well means an untouched field still equals
            // defaultText, which both validators reject.
            mNameInput.value = mNameInputDefaultValue;
        }
        if (mNumInput != null)
        {
            mNumInput.defaultText = mNumInputDefaultValue;
            mNumInput.value = mNumInputDefaultValue;
            // ValidateNum compares the entered length against this limit, so the required ID
            // length comes from here.
            mNumInput.characterLimit = 18;
        }
    }

    public override void OnClose()
    {
        GameMain.Show("RealNameAuthenticationWindow Close");
        mNameInput = null;
        mNumInput = null;
        mNameInputDefaultValue = string.Empty;
        mNumInputDefaultValue = string.Empty;
    }

    private bool ValidateName()
    {
        if (mNameInput == null)
        {
            mNameInput = GetComponent<UIInput>("name_input");
        }
        if (mNameInput == null)
        {
            return true;
        }
        string value = mNameInput.value;
        // An unchanged field still holds the prompt text and fails.
        if (value == mNameInput.defaultText)
        {
            return false;
        }

        // Names must be 2 to 6 characters long, counted in UTF-16 chars.
        if (value.Length < 2 || value.Length > 6)
        {
            return false;
        }
        if (!CheckStringChineseReg(value))
        {
            return false;
        }
        return true;
    }

    private bool CheckStringChineseReg(string name)
    {
        // Succeeds when the name ends with one or more characters in the range U+4E00 to U+9FBB.
        return System.Text.RegularExpressions.Regex.IsMatch(name, @"[\u4e00-\u9fbb]+$");
    }

    private bool CheckStringChinese(string text)
    {
        for (int i = 0; i < text.Length; ++i)
        {
            if ((int)text[i] <= 127)
            {
                return false;
            }
        }
        return true;
    }

    private bool ValidateNum()
    {
        if (mNumInput == null)
        {
            mNumInput = GetComponent<UIInput>("num_input");
        }
        if (mNumInput == null)
        {
            return true;
        }
        string value = mNumInput.value;
        if (value == mNumInput.defaultText)
        {
            return false;
        }

        // characterLimit is 18 after OnOpen, so only exactly 18 characters pass.
        if (value.Length != mNumInput.characterLimit)
        {
            return false;
        }

        string str = string.Empty;
        // The first 17 characters must each parse as a digit; the last may also be X or x.
        for (int i = 0; i < value.Length; ++i)
        {
            str = value[i].ToString();
            if (i < value.Length - 1)
            {
                if (!IsNum(str))
                {
                    return false;
                }
            }
            else
            {
                if (!IsNum(str) && str != "X" && str != "x")
                {
                    return false;
                }
            }
        }

        // Characters 6 to 9 hold the birth year, 10 to 11 the month and 12 to 13 the day. The year
        // must lie between 1900 and the current year.
        string year = value.Substring(6, 4);
        int iYear = 0;
        if (!int.TryParse(year, out iYear))
        {
            return false;
        }
        if (iYear < 1900 || iYear > DateTime.Now.Year)
        {
            return false;
        }

        string month = value.Substring(10, 2);
        int iMonth = 0;
        if (!int.TryParse(month, out iMonth))
        {
            return false;
        }
        if (iMonth <= 0 || iMonth > 12)
        {
            return false;
        }

        string day = value.Substring(12, 2);
        int iDay = 0;
        if (!int.TryParse(day, out iDay))
        {
            return false;
        }
        if (iDay <= 0 || iDay > 31)
        {
            return false;
        }
        // February allows 29 days only in a leap year. Year digits 2000 with month 02 and day 29
        // pass, while 1900 with the same month and day fails against the 28 limit.
        if (iMonth == 2)
        {
            int iLimitDay = IsLeapYear(iYear) == true ? 29 : 28;
            if (iDay > iLimitDay)
            {
                return false;
            }
        }
        // April, June, September and November cap at 30 days; other months keep the 31 limit
        // checked above.
        if (iMonth == 4 || iMonth == 6 || iMonth == 9 || iMonth == 11)
        {
            if (iDay > 30)
            {
                return false;
            }
        }
        return true;
    }

    private bool IsNum(string str)
    {
        int num = 0;
        // Each call gets a single character, so this tests whether it is one digit.
        return int.TryParse(str, out num);
    }

    private bool IsLeapYear(int year)
    {
        // && binds tighter than ||. For 1900, divisible by both 4 and 100, only the 400 test could
        // pass, and it fails. For 2000, that test passes.
        return (year % 4 == 0) && (year % 100 != 0) || (year % 400 == 0);
    }

    /************************************************************************/
    /*  EventCenter Register                                                */
    /************************************************************************/
    public void AuthenticationCloseButton(NiceData data)
    {
        TweenWindowClose();
    }

    public void AuthenticationOkButton(NiceData data)
    {
        // The name is checked before the number, so only the first failure's message appears.
        if (!ValidateName())
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入正确的中文名字"));
            return;
        }
        if (!ValidateNum())
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入标准二代身份证号码"));
            return;
        }
        // On success the window shows a message and closes through the same tween the close button
        // uses.
        UI.ShowTopMessage(GameCommon.Translate("验证成功"));
        TweenWindowClose();
    }
};
