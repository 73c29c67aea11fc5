/*
 * Confirms leaving the current guild. Refresh lays out the leave rules from global config, and the
 * OK button sends CS_LeaveGuild. A guild leader is stopped locally while other members remain. On
 * the server's reply, the local guild state is replaced with a fresh RoleGuildData and the player
 * is moved from the guild windows to MainWindow.
 */
using Logic;
using DataTable;
using UnityEngine;

public class GuildLeaveWindow : tWindow
{
    public GuildLeaveWindow() { }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_leave_ok_button", new WindowEventFactory(this, "GuildLeaveOkButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh();
    }

    public override bool Refresh(object param = null)
    {
        SetAllLabels(GetSub("guild_leave_ok_button"), GameCommon.Translate("确认退出"));

        // The rule layout is built only when no child named des_1 is found.
        bool tbGetDes = GetSub("des_1") != null;
        if (!tbGetDes)
        {
            GameObject go = GetSub("des");
            string tStr = string.Empty;
            UILabel tLabel = null;
            float tShiftY = 0f;
            int tYSpace = 15;
            // Reads up to ten config values, GUILD_SIGN_OUT_RULE_1 through _10. Slot 1 reuses the
            // des label; each later slot reuses des_N or clones des under the same parent.
            for (int i = 0; i < 10; ++i)
            {
                tStr = (string)DataCenter.mGlobalConfig.GetData(string.Format("GUILD_SIGN_OUT_RULE_{0}", i+1), "VALUE");
                if (i == 0)
                {
                    tLabel = go.GetComponent<UILabel>();
                }
                else
                {
                    tLabel = GetComponent<UILabel>(string.Format("des_{0}", i + 1));
                }
                if (!string.IsNullOrEmpty(tStr))
                {
                    if (tLabel == null)
                    {
                        tLabel = GameObject.Instantiate(go).GetComponent<UILabel>();
                        tLabel.transform.parent = go.transform.parent;
                        tLabel.transform.localScale = Vector3.one;
                        tLabel.transform.name = string.Format("des_{0}", i + 1);
                    }
                    
                    tLabel.text = tStr;
                    tLabel.transform.localPosition = new Vector3(0f, -tShiftY, 0f);
                    // Shown labels stack downward with a 15-unit gap, and empty entries take no
                    // space. Example: heights of 40 and 60 place the first two labels at y 0 and
                    // -55, and the next at -130.
                    tShiftY = tShiftY + tLabel.height + tYSpace;
                }
                else
                {
                    if (tLabel != null)
                    {
                        // An empty config value hides any label already present for that slot.
                        tLabel.gameObject.SetActiveBetter(false);
                    }
                }
            }
        }

        SetText("warning_des", GameCommon.Translate("警告：离开公会将不能参加丰富多彩的公会活动"));

        return true;
    }

    public void GuildLeaveOkButton(NiceData data)
    {
        bool tbIsFounder = CharacterGameData.Self.mRoleGuildData.IsLeader();
        // Blocks a leader only when more than one member remains, so a leader who is alone can
        // leave.
        if (CharacterGameData.Self.mRoleGuildData.mMemberCount > 1 && tbIsFounder)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_LEADER_CANNOT_LEAVE);
            return;
        }

        tNetEvent rEvt = Net.StartEvent("CS_LeaveGuild") as tNetEvent;
        rEvt.mOnResponseCallBack = ((tEvent response, tEvent request)=>
        {
            // Stamps the leave time from server time, then runs LeaveSuccess before the guild data
            // object is swapped for an empty one.
            CharacterGameData.Self.mRoleBaseData.mLastLeaveGuildTime = (int)CommonParam.NowServerTime();
            CharacterGameData.Self.mRoleGuildData.LeaveSuccess();

            CharacterGameData.Self.mRoleGuildData = null;
            CharacterGameData.Self.mRoleGuildData = new RoleGuildData();

            UI.ShowTopMessage(GameCommon.Translate("退出公会成功"));
            PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
            {
                Close();
            });

            UI.CloseWindow("MyGuildWindow");
            UI.CloseWindow("MyGuildMemberInfoWindow");
            UI.OpenWindow("MainWindow");
            
        });

        rEvt.Start();
    }
}
