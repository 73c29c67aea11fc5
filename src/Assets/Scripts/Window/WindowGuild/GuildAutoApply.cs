/*
 * Edits the guild's automatic approval of join applications, which is a minimum player level plus
 * an on/off flag. Refresh copies both from CharacterGameData.Self.mRoleGuildData into local fields
 * and raises the level to at least 1. The step buttons and the toggle change only these local
 * copies and redraw the level input and the check sprite. The OK handler compares the copies with
 * the stored values and sends CS_ModifyGuild only if one differs. The stored values are written
 * back only in the response callback.
 */
using Logic;
using System.Diagnostics.Contracts;
using UnityEngine;

public class GuildAutoApplyWindow : tWindow
{
    private int mCurLevel;
    private bool mbAutoApply;
    private UIInput mInput;
    private GameObject mSelectObj;

    public override void Init()
    {
        // Each handler is bound by a method name given as a string, so these strings must match
        // the public handler methods below.
        EventCenter.StaticRegister("Button_guild_auto_apply_reduce_button", new WindowEventFactory(this, "ReduceButton"));
        EventCenter.StaticRegister("Button_guild_auto_apply_reduce_ten_button", new WindowEventFactory(this, "ReduceTenButton"));
        EventCenter.StaticRegister("Button_guild_auto_apply_add_button", new WindowEventFactory(this, "AddButton"));
        EventCenter.StaticRegister("Button_guild_auto_apply_add_ten_button", new WindowEventFactory(this, "AddTenButton"));
        EventCenter.StaticRegister("Button_guild_auto_apply_button", new WindowEventFactory(this, "AutoApplyButton"));
        EventCenter.StaticRegister("Button_guild_auto_apply_ok_button", new WindowEventFactory(this, "AutoAgreeOkButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);
        // Every opening reloads the stored settings, so edits left unsaved when the window last
        // closed are dropped.
        Refresh(null);
    }

    public override void OnClose()
    {
        mCurLevel = 0;
        mbAutoApply = false;
        mInput = null;
        mSelectObj = null;
    }

    public override bool Refresh(object param)
    {
        SetText("des", GameCommon.Translate("玩家等级达到以下值时候,申请入会时自动批准(公会成员满员后不再批准)"));
        SetText("auto_apply_text", GameCommon.Translate("允许自动批准"));
        mCurLevel = CharacterGameData.Self.mRoleGuildData.mAutoApplyLevel;
        // A stored level of 0 shows as 1, so the OK check sees 1 != 0 and sends a request even if
        // the user changed nothing.
        mCurLevel = Mathf.Max(mCurLevel, 1);
        mbAutoApply = CharacterGameData.Self.mRoleGuildData.mbAutopApply;
        mInput = GetComponent<UIInput>("level_input");
        mInput.defaultText = GameCommon.Translate("1级");
        // ShowAutoApply uses mSelectObj without a null check, so it needs Refresh to have run
        // first.
        mSelectObj = GetSub("select_sprite");
        ShowCurLevel();
        ShowAutoApply();
        return true;
    }

    private void ShowCurLevel()
    {
        if (mInput != null)
        {
            mInput.value = string.Format(GameCommon.Translate("{0}级"), mCurLevel);
        }
    }

    private void ShowAutoApply()
    {
        mSelectObj.SetActiveBetter(mbAutoApply);
    }

    /// <summary>
    /// The result is clamped to the range from 1 to mMaxLevel. For example, with a max of 60, level
    /// 55 plus 10 gives 65, which is clamped to 60. Level 3 minus 10 gives -7, which becomes 1.
    /// </summary>
    private void ChangeLimitLevel(int changeNum, bool bAdd)
    {
        int preLevel = mCurLevel;
        if (bAdd)
        {
            mCurLevel += changeNum;
            mCurLevel = Mathf.Min(mCurLevel, CharacterGameData.Self.mRoleBaseData.mMaxLevel);
        }
        else
        {
            mCurLevel -= changeNum;
            mCurLevel = Mathf.Max(1, mCurLevel);
        }

        // Only a press that actually moves the level turns approval on; a press fully absorbed by
        // the clamp leaves the flag as it was.
        if (preLevel != mCurLevel && !mbAutoApply)
        {// 改变数值时开启
            mbAutoApply = true;
            ShowAutoApply();
        }
        ShowCurLevel();
    }

    public void ReduceButton(NiceData data)
    {
        ChangeLimitLevel(1, false);
    }
    public void ReduceTenButton(NiceData data)
    {
        ChangeLimitLevel(10, false);
    }
    public void AddButton(NiceData data)
    {
        ChangeLimitLevel(1, true);
    }
    public void AddTenButton(NiceData data)
    {
        ChangeLimitLevel(10, true);
    }

    public void AutoApplyButton(NiceData data)
    {
        mbAutoApply = !mbAutoApply;
        ShowAutoApply();
    }

    public void AutoAgreeOkButton(NiceData data)
    {
        if (mCurLevel != CharacterGameData.Self.mRoleGuildData.mAutoApplyLevel || mbAutoApply != CharacterGameData.Self.mRoleGuildData.mbAutopApply)
        {// 与原来数值对比看是否有修改
            tNetEvent request = Net.StartEvent("CS_ModifyGuild") as tNetEvent;
            request.set("AUTO_APPLY", mbAutoApply);
            request.set("APPLY_LEVEL", mCurLevel);
            // The window closes only after a response arrives, so it stays open while the request
            // is pending.
            request.mOnResponseCallBack = delegate(tEvent respEvent, tEvent requestEvent)
            {
                CharacterGameData.Self.mRoleGuildData.mbAutopApply = mbAutoApply;
                CharacterGameData.Self.mRoleGuildData.mAutoApplyLevel = mCurLevel;
                UI.ShowTopMessage(GameCommon.Translate("修改成功"));
                PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() => Close()));
            };
            request.Start();
        }
        else
        {
            // Nothing changed, so the window closes without a network request.
            PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() => Close()));
        }
    }
}
