/*
 * Prompt whose checkbox starts ticked on each open; if it is still ticked when the window closes,
 * mSelectAction runs once. Refresh writes the param's string into the label and widens the
 * background to fit the text.
 */
using System;
using UnityEngine;

public class PromptMessageWindow : tWindow
{
    public Action mSelectAction;
    private bool mbSelect;
    public PromptMessageWindow()
    {

    }
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_prompt_select_button", new WindowEventFactory(this, "PromptSelectButton"));
    }
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenScaleAnim(mWinPrefabName, true);
        mbSelect = true;
        Refresh(param);
    }
    public override bool Refresh(object param)
    {
        UILabel text = GetComponent<UILabel>("text");
        text.text = param.ToString();

        UISprite background = GetComponent<UISprite>("background");
        // Width is 395 at least, otherwise the label width plus 60; a 400-wide label gives 460.
        background.width = Math.Max(395, text.width + 60);

        SetText("text1", GameCommon.Translate("无法再获得经验和掉落奖励"));

        SetAllLabels(GetSub("prompt_close_button"), GameCommon.Translate("确定"));
        ShowSelectButtonInfo();
        return true;
    }
    public override void OnClose()
    {
        // The action is cleared after running, and the flag reset so a later close does nothing.
        if (mbSelect && mSelectAction != null)
        {
            mSelectAction();
            mSelectAction = null;
        }
        mbSelect = false;
    }
    private void ShowSelectButtonInfo()
    {
        SetVisible(mbSelect, "select_icon");
    }
    public void PromptSelectButton(NiceData data)
    {
        mbSelect = !mbSelect;
        ShowSelectButtonInfo();
    }
}
