/*
 * Lets the player enter a new name, checks it on the client, then sends a change-name request. On
 * a success result it updates the cached name, refreshes an open RoleEquipWindow, runs an optional
 * callback and closes the window. Init must register the OK button handler and the request type
 * before use. OnOpen calls Refresh, which binds the input field that ChangeOk reads.
 */
using UnityEngine;
using System;

using Logic;

public class ChangePlayerNameWindow : tWindow
{
    /// <summary>
    /// Bound in Refresh and cleared in OnClose, so ChangeOk does nothing while the window is not
    /// open.
    /// </summary>
    private UIInput mNameInput = null;

    /// <summary>
    /// Optional callback run by ChangeSuccess; OnClose clears it, so a caller has to set it again
    /// for each opening.
    /// </summary>
    public Action mSuccessAction = null;

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_change_player_name_ok_button", new WindowEventFactory(this, "ChangeOk"));

        Net.Register("CS_UseChangeNameItem", new DefineFactory<NetRequest>(0, true));
    }

    public override void OnOpen()
    {
        TweenWindowOpen("black_background");
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        SetText("title_label", GameCommon.Translate("请输入新的名字"));

        mNameInput = this.GetComponent<UIInput>("name_input");
        mNameInput.defaultText = GameCommon.Translate("点击这里输入");
        // Limits entry to 8 characters; the server may apply its own rules as well.
        mNameInput.characterLimit = 8;

        return true;
    }

    public override void OnClose()
    {
        mNameInput = null;

        if (mSuccessAction != null)
        {
            mSuccessAction = null;
        }
    }

    private void ChangeSuccess()
    {
        // The response can arrive after the player has closed the window, and then neither the
        // callback nor the close tween should run.
        if (!IsOpen())
        {
            return;
        }

        if (mSuccessAction != null)
        {
            mSuccessAction();
        }

        TweenWindowClose();
    }

    public void ChangeOk(NiceData data)
    {
        if (mNameInput == null) return;

        string newName = mNameInput.value;
        if (string.IsNullOrEmpty(newName))
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入新的名字"));
            return;
        }

        // A name equal to the current one is rejected with the same prompt used for an empty name.
        if (newName.Equals(CharacterGameData.Self.mRoleBaseData.mName))
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入新的名字"));
            return;
        }

        // newName is passed by ref, so the name sent below is whatever this call leaves in it.
        if (UICommon.CheckSensitiveCharacter(ref newName))
        {
            UI.ShowTopMessage(GameCommon.Translate("你的名字包含敏感字, 请重新输入"));
            return;
        }

        NetRequest request = (Net.StartEvent("CS_UseChangeNameItem") as NetRequest);
        request.set("NAME", newName);

        request.Start(delegate(tEvent resp)
        {
            // Any code other than ERROR_NONE is shown to the player, and the window stays open for
            // another try.
            ERROR_CODE ret = (ERROR_CODE)(int)resp.get("RESULT");
            if (ret == ERROR_CODE.ERROR_NONE)
            {
                CharacterGameData.Self.mRoleBaseData.mName = newName;

                Character.Self.mName = newName;
                Character.Self.SetLevel(Character.Self.GetLevel());

                RoleEquipWindow win = UI.GetWindow("RoleEquipWindow") as RoleEquipWindow;
                if (win != null && win.IsOpen())
                {
                    win.ShowPlayerNameInfo();
                }

                UI.ShowTopMessage(eUIMessageCode.UIM_MODIFY_SUCCESS);
                ChangeSuccess();
            }
            else
            {
                UI.ShowTopMessage(ret);
            }
        }, null, null);

    }
}
