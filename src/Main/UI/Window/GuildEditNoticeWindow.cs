/*
 * Lets a guild officer replace the guild notice. Init binds the OK button to the handler below,
 * and OnOpen plays the entry tweens and calls Refresh, which resets the labels and the
 * 30-character input. The OK handler checks the input, sends CS_ModifyGuild, and on the response
 * caches the new notice, closes the window and tells an open MyGuildBaseInfoWindow.
 */
using System;

using UnityEngine;
using Logic;


public class GuildEditNoticeWindow: tWindow
{
    public GuildEditNoticeWindow()
    {
    }

    #region 
    public override void Init()
    {
        // The string passed here matches the name of GuildEditNoticeOkButton, so keep the two in
        // sync when renaming.
        EventCenter.StaticRegister("Button_guild_edit_notice_ok_button", new WindowEventFactory(this, "GuildEditNoticeOkButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        SetAllLabels(GetSub("guild_edit_notice_ok_button"), GameCommon.Translate("确定"));
        SetAllLabels(GetSub("guild_edit_notice_cancel_button"), GameCommon.Translate("取消"));

        SetText("title_label", GameCommon.Translate("请输入公会公告内容"));
        UIInput nftInput = this.GetComponent<UIInput>("notice_input");
        nftInput.defaultText = GameCommon.Translate("最多输入30字...");
        nftInput.characterLimit = 30;
        // The placeholder text is put in as the real value, so the OK handler treats an unchanged
        // input (value equal to defaultText) as empty.
        nftInput.value = nftInput.defaultText;

        return true;
    }

    public void GuildEditNoticeOkButton(NiceData data)
    {
        // verify
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或者副会长才能操作"));
            return;
        }

        UIInput nftInput = this.GetComponent<UIInput>("notice_input");
        string notice = nftInput.value;
        if (string.IsNullOrEmpty(notice) || notice == nftInput.defaultText)
        {
            UI.ShowTopMessage(GameCommon.Translate("清先输入公会宣言"));
            return;
        }

        // The check takes notice by ref; when it reports sensitive text, the possibly rewritten
        // text is shown back in the input before rejecting.
        if (UICommon.CheckSensitiveCharacter(ref notice))
        {
            nftInput.value = notice;
            UI.ShowTopMessage(GameCommon.Translate("公会宣言中包含敏感字,请重新输入"));
            return;
        }

        // Sending a notice identical to the cached one is refused without a request.
        if(string.Equals(notice,CharacterGameData.Self.mRoleGuildData.mNotice))
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入新的公会宣言"));
            return;
        }

        tNetEvent hd = Net.StartEvent("CS_ModifyGuild") as tNetEvent;
        hd.set("INFO", notice);
        // The local cache is updated only once the server responds, using the captured notice.
        hd.mOnResponseCallBack = delegate(tEvent response, tEvent request)
        {
            UI.ShowTopMessage(GameCommon.Translate("修改成功"));
            CharacterGameData.Self.mRoleGuildData.mNotice = notice;

            // Close runs only after the scale-out tween finishes.
            PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() => {
                Close();
            }));

            MyGuildBaseInfoWindow win = UI.GetWindow("MyGuildBaseInfoWindow") as MyGuildBaseInfoWindow;
            if (win != null && win.IsOpen()) {
                win.EditNoticeSuccess();
            }
        };
        hd.Start();
    }
    #endregion
}
