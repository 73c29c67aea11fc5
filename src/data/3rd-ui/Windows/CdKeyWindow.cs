/*
 * Collects a gift code and sends it to the server. Init registers the exchange button handler and
 * the CS_UseCDKey net event. Opening plays the fade and scale tweens, and Refresh sets up the
 * input with placeholder text and an eight-character limit. ExchangeButton rejects the
 * placeholder, empty text or a wrong length before sending CDKEY. The response handler shows the
 * error code, or on success calls ExchangeSuccess on the window, which confirms and closes it.
 */
using Logic;
using UnityEngine;

public class CdKeyWindow : tWindow
{
    /// <summary>
    /// cd key字符长度,现定为8
    /// </summary>
    int mCdKeyCharCount = 0;

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_cd_key_exchange_button", new WindowEventFactory(this, "ExchangeButton"));
        Net.Register("CS_UseCDKey", new Logic.DefineFactory<CS_UseCDKey>());
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        Refresh();
    }

    public override void OnClose()
    {
        mCdKeyCharCount = 0;
    }

    public override bool Refresh(object param = null)
    {
        // Refresh sets the required length here, and OnClose sets it back to 0.
        mCdKeyCharCount = 8;

        SetText("title_label", GameCommon.Translate("请输入要兑换的礼包码"));
        UIInput input = this.GetComponent<UIInput>("input");
        if (input != null)
        {
            input.defaultText = GameCommon.Translate("点击这里输入..");
            input.characterLimit = mCdKeyCharCount;
            // The placeholder is stored as the actual value, so ExchangeButton has to compare
            // against defaultText to detect an input that was never edited.
            input.value = input.defaultText;

            EventDelegate.Add(input.onChange, new EventDelegate(() =>
            {
                if (input.value.Length > mCdKeyCharCount)
                {
                    UI.ShowTopMessage(GameCommon.Translate("已达到最大字符限制"));
                }
            }));
        }
        
        return true;
    }

    public void ExchangeSuccess(object obj)
    {
        // Does nothing if the window was closed before the response arrived.
        if (IsOpen())
        {
            UI.ShowTopMessage(GameCommon.Translate("兑换成功,请到邮箱中查看"));
            Close();
        }
    }

    public void ExchangeButton(NiceData data)
    {
        UIInput input = this.GetComponent<UIInput>("input");
        if (null != input)
        {
            string strResult = input.value;

            if (strResult == input.defaultText || string.IsNullOrEmpty(strResult))
            {
                UI.ShowTopMessage(GameCommon.Translate("请先输入礼包码"));
                return;
            }

            // The code must be exactly mCdKeyCharCount characters long, which is 8 after Refresh.
            if (strResult.Length != mCdKeyCharCount)
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_INVALID_CDKEY);
                return;
            }

            tEvent e = Net.StartEvent("CS_UseCDKey");
            e.set("CDKEY", strResult);
            e.Start();
        }
    }    
}

//////////////////////////////////////////////////////////////////////////
//CS_UseCDKey

class CS_UseCDKey : tNetEvent
{
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        // RESULT is cast to ERROR_CODE, and only ERROR_NONE counts as success.
        ERROR_CODE r = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (ERROR_CODE.ERROR_NONE == r)
        {
            UI.RunActive("CdKeyWindow", "ExchangeSuccess", true);
        }
        else
        {
            UI.ShowTopMessage(r);
        }
    }
}
