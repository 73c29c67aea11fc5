/*
 * Confirms a skill reset that costs 2000 gold. Open shows the labels and the gold cost.
 * SureResetBtn checks the gold locally and sends CS_RequestSkillReset. Its response closes this
 * window and asks the server for the skill list again. When that list arrives, the role skill
 * window is refreshed only if it is open.
 */
using Logic;
using UnityEngine;

/// <summary>
/// 洗点界面
/// </summary>
public class ResetSkillWindow : tWindow
{
    //洗点界面构造函数
    public ResetSkillWindow()
        : base()
    {
    }

    /// <summary>
    /// Init
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_reset_skill_sure_button", new WindowEventFactory(this, "SureResetBtn"));
    }


    //@Overwrite
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
        SetAllLabels(GetSub("reset_skill_sure_button"), GameCommon.Translate("确认"));
        SetAllLabels(GetSub("reset_skill_cancle_button"), GameCommon.Translate("取消"));

        UICommon.SetResSprite(mGameObjUI, "cost_icon", RESOURCE_TYPE.RESOURCE_GOLD);
        // This shown cost and the amount checked in SureResetBtn are separate literals, so both
        // must be changed together.
        SetText("cost_num", "2000");
    }

    /// <summary>
    /// 确认洗点
    /// </summary>
    public void SureResetBtn(NiceData nd)
    {
        // The gold check comes before any request, so a short balance shows a message and sends
        // nothing to the server.
        if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_GOLD, 0, 2000, false))
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_NO_ENOUGH_GOLD);
            return;
        }
        tNetEvent netEvent = Net.StartEvent("CS_RequestSkillReset") as tNetEvent;
        netEvent.mOnResponseCallBack = ResetSkillCallBack;
        netEvent.Start();
    }

    /// <summary>
    /// 洗点回调
    /// </summary>
    public void ResetSkillCallBack(tEvent responseEvt, tEvent requestEvt)
    {
        // The close animation starts at once, and the list request below goes out without waiting
        // for it to finish.
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
        {
            this.Close();
        });

        //请求技能列表
        tNetEvent netEvent = Net.StartEvent("CS_RequestSkillList") as tNetEvent;
        // The skill window is refreshed only after the new skill list has come back.
        netEvent.mOnResponseCallBack = delegate(tEvent resp, tEvent req)
        {
            if (RoleSkillWindow.Self.IsOpen())
            {
                RoleSkillWindow.Self.UpdateUI(true);
            }
        };
        netEvent.Start();
    }
}
