/*
 * Shows the guild impeachment rules and starts an impeachment request. Refresh builds up to ten
 * stacked rule labels from the global config keys GUILD_IMPEACH_RULE_1 to GUILD_IMPEACH_RULE_10,
 * cloning the "des" label as needed. GuildImpeachStartButton checks the player's position before
 * sending CS_ImpeachGuild. ImpeachVoteSuccess closes this window with a tween and opens
 * GuildImpeachWindow.
 */
using Logic;
using DataTable;
using UnityEngine;

public class GuildImpeachRuleWindow : tWindow
{
    public GuildImpeachRuleWindow() { }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_impeach_start_button", new WindowEventFactory(this, "GuildImpeachStartButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh();
    }

    public override bool Refresh(object param = null)
    {
        // If a des_1 child exists, labels were built on an earlier open and the layout is skipped;
        // with only one rule, no des_1 is created, so the loop runs on every refresh.
        bool tbGetDes = GetSub("des_1") != null;
        if (!tbGetDes)
        {
            GameObject go = GetSub("des");
            string tStr = string.Empty;
            UILabel tLabel = null;
            float tShiftY = 0f;
            int tYSpace = 15;
            for (int i = 0; i < 10; ++i)
            {
                // Index i reads key i+1, so rule 1 goes into "des" itself and later rules go into
                // labels named des_1 to des_9.
                tStr = (string)DataCenter.mGlobalConfig.GetData(string.Format("GUILD_IMPEACH_RULE_{0}", i+1), "VALUE");
                if (i == 0)
                {
                    tLabel = go.GetComponent<UILabel>();
                }
                else
                {
                    tLabel = GetComponent<UILabel>(string.Format("des_{0}", i));
                }
                if (!string.IsNullOrEmpty(tStr))
                {
                    if (tLabel == null)
                    {
                        // A clone is placed under the same parent as "des", with its scale reset
                        // to one and its name set so later refreshes can find it.
                        tLabel = GameObject.Instantiate(go).GetComponent<UILabel>();
                        tLabel.transform.parent = go.transform.parent;
                        tLabel.transform.localScale = Vector3.one;
                        tLabel.transform.name = string.Format("des_{0}", i);
                    }

                    tLabel.text = tStr;
                    tLabel.transform.localPosition = new Vector3(0f, -tShiftY, 0f);
                    // Each shown label sits below the previous one with a 15-unit gap; for
                    // example, heights 40 and 60 give y positions 0, -55 and -130.
                    tShiftY = tShiftY + tLabel.height + tYSpace;
                }
                else
                {
                    if (tLabel != null)
                    {
                        // An empty rule hides an existing label instead of removing it.
                        tLabel.gameObject.SetActiveBetter(false);
                    }
                }
            }
        }

        SetAllLabels(GetSub("guild_impeach_ok_button"), GameCommon.Translate("发起弹劾"));

        return true;
    }

    public void ImpeachVoteSuccess()
    {
        PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
        {
            Close();
        });
        UI.OpenWindow("GuildImpeachWindow");
    }

    public void GuildImpeachStartButton(NiceData data)
    {
        // Only a member whose position is 1 may start an impeachment; others get an error code
        // message.
        bool tbIsLeader = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mPosition == 1;
        if (!tbIsLeader)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_IMPEACH_POSITION);
            return;
        }

        GuildMemberData tLeaderMemberData = null;
        foreach (GuildMemberData data1 in CharacterGameData.Self.mRoleGuildData.mMemberDic.Values)
        {
            if (data1.mPosition == 2)
            {
                tLeaderMemberData = data1;
                break;
            }
        }

        tNetEvent rEvt = Net.StartEvent("CS_ImpeachGuild") as tNetEvent;
        // The request is sent with no fields set.
        rEvt.Start();
    }
}
