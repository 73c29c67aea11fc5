/*
 * Shows a running guild impeachment vote and lets the player cast one agree or oppose vote.
 * Refresh derives the tallies from the shared CharacterGameData.Self.mRoleGuildData and stores an
 * AGREE flag and a MESSAGE on each button's data. GuildImpeachButton reads those values to choose
 * the vote, or to refuse it. After a successful vote, the guild data is reloaded from the server
 * and Refresh runs again.
 */
using System;
using Logic;
using UnityEngine;

public class GuildImpeachWindow : tWindow
{
    public GuildImpeachWindow() { }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_impeach_agree_button", new WindowEventFactory(this, "GuildImpeachButton"));
        EventCenter.StaticRegister("Button_guild_impeach_opposition_button", new WindowEventFactory(this, "GuildImpeachButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh();
    }

    public override bool Refresh(object param = null)
    {
        RoleGuildData tRoleGuildData = CharacterGameData.Self.mRoleGuildData;
        string tColor = GameCommon.GetStrColorByRGB(0xE1, 0xC8, 0xF0);
        SetText("top_des", string.Format(GameCommon.Translate("{0}本次弹劾由[-] {1} {2} 发起"), tColor, tRoleGuildData.mImpeachName, tColor));

        int nAgreeCount = 0;
        bool tbSelfIsVote = false;
        bool tbSelfIsAgree = false;
        // Counts agree votes across all entries in mImpeachDic, and checks whether the local
        // player's DBID is among them so their choice can be recorded.
        foreach (GuildImpeachStruct data in tRoleGuildData.mImpeachDic.Values)
        {
            if (data.mbIsAgree)
            {
                nAgreeCount++;
            }
            if (data.mID == CharacterGameData.Self.mRoleBaseData.mDBID)
            {
                tbSelfIsVote = true;
                tbSelfIsAgree = data.mbIsAgree;
            }
        }
        int tTotalVoteCount = tRoleGuildData.mImpeachDic.Count;
        // Each entry counts as a cast vote, so opposition is whatever is left. Example: 3 agrees
        // out of 4 entries puts 0.75 on the agree bar and 0.25 on the opposition bar, with an
        // opposition count of 1; with mMemberCount 10, it shows 6 members still to vote.
        float tFloatAgreeProgress = (float)nAgreeCount / (float)tTotalVoteCount;
        UISlider tSlideAgree = GetComponent<UISlider>("agree_bar");
        tSlideAgree.value = tFloatAgreeProgress;
        UISlider tSlideOppostition = GetComponent<UISlider>("opposition_bar");
        tSlideOppostition.value = 1 - tFloatAgreeProgress;
        SetText("agree_count", nAgreeCount.ToString());
        SetText("opposition_count", (tTotalVoteCount - nAgreeCount).ToString());
        SetText("surplus_des", String.Format(GameCommon.Translate("尚有{0}人未投票"), tRoleGuildData.mMemberCount - tTotalVoteCount));

        SetText("count_down_text", GameCommon.Translate("倒计时:"));
        // The deadline is mImpeachTime plus 86400 seconds (24 hours). Reaching it calls
        // ImpeachTimeOver, which scales the window out and closes it.
        SetCountdownTime("count_down", tRoleGuildData.mImpeachTime + 3600 * 24, new CallBack(this, "ImpeachTimeOver"));

        // button
        string tErrorMessage = tbSelfIsVote ? GameCommon.Translate("你已经投过票了,不可重复投票") : String.Empty;
        // Once the player appears in mImpeachDic, both buttons carry a non-empty message, which
        // the handler shows instead of sending a vote. The label of the option they chose is
        // marked as already picked.
        string tAgreeStr = tbSelfIsVote && tbSelfIsAgree ? GameCommon.Translate("已同意") : GameCommon.Translate("同意");
        string tOppoStr = tbSelfIsVote && !tbSelfIsAgree ? GameCommon.Translate("已反对") : GameCommon.Translate("反对");

        GameObject tButtonOpp = GetSub("guild_impeach_opposition_button");
        UILabel[] tLabels = tButtonOpp.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in tLabels)
        {
            label.text = tOppoStr;
            // Labels longer than two characters get no letter spacing; shorter ones get a spacing
            // of 10.
            label.spacingX = (label.text.Length > 2) ? 0 : 10;
        }
        GameCommon.GetButtonData(tButtonOpp).set("AGREE", false);
        GameCommon.GetButtonData(tButtonOpp).set("MESSAGE", tErrorMessage);

        tButtonOpp = GetSub("guild_impeach_agree_button");
        tLabels = tButtonOpp.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in tLabels)
        {
            label.text = tAgreeStr;
            label.spacingX = (label.text.Length > 2) ? 0 : 10;
        }
        GameCommon.GetButtonData(tButtonOpp).set("AGREE", true);
        GameCommon.GetButtonData(tButtonOpp).set("MESSAGE", tErrorMessage);
       
        return true;
    }

    public void ImpeachTimeOver(object obj)
    {
        PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
        {
            Close();
        });
    }

    public void GuildImpeachButton(NiceData data)
    {
        string tMessage = (string)data.get("MESSAGE");
        if (!String.IsNullOrEmpty(tMessage))
        {
            UI.ShowTopMessage(tMessage);
            return;
        }

        bool tbAgree = (bool)data.get("AGREE");

        tNetEvent rEvt = Net.StartEvent("CS_AcceptImpeach") as tNetEvent;
        rEvt.set("IS_AGREE", tbAgree);
        rEvt.mOnResponseCallBack = ((tEvent response, tEvent request)=>
        {
            // The reply is not read directly. Success is announced only after the guild data has
            // been reloaded, so Refresh redraws from the server's new tallies.
            CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent respEvt, tEvent requestEvt)=>
            {
                UI.ShowTopMessage(GameCommon.Translate("投票成功"));
                Refresh();
            });
        });
        rEvt.Start();
    }
}
