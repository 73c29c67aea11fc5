/*
 * Shows the newest top chat message in a small popup that closes itself after a configured
 * interval. JudgeOpen opens the window only when the last message in Chatter's TopMessageList is
 * younger than that interval. OnOpen reloads the interval and calls Refresh, which restarts the
 * timer and lays out the message through RefreshMessage, and _OnTimeOver closes the window when
 * the timer runs out. GetMessageFromServer runs Refresh again, which restarts the countdown. Team
 * fragments get a clickable link whose callback checks the scene, team, earlier application and
 * level before sending a team application request.
 */
using UnityEngine;

public class ChatSmallWindow : tWindow
{
    ///////////////////////////////////////
    //View
    ///////////////////////////////////////
    float mChatMessagetSpaceTime; // chat message space time
    public override void OnOpen()
    {
        mChatMessagetSpaceTime = (float)DataCenter.mGlobalConfig.GetData("ChatMessageSpace", "VALUE");
        Refresh(null);

    }
    public override bool Refresh(object param)
    {
        // Restarting the wait on every refresh keeps the window open for a full interval from now,
        // and _OnTimeOver closes it when that ends.
        WaitTime(mChatMessagetSpaceTime);
        ChatMessage msg1 = null;
        ChatMessage msg2 = null;
        int maxShowNum = Chatter.Instance.TopMessageList.Count;
        if (maxShowNum > 0)
        {
            // The Last node of the linked list is taken as the message to show; with an empty list
            // msg1 stays null and its slot is hidden.
            msg1 = Chatter.Instance.TopMessageList.Last.Value;
        }
        GameObject sub1 = GetSub("message_1");
        GameObject sub2 = GetSub("message_2");
        sub1.SetActiveBetter(msg1 != null);
        sub2.SetActiveBetter(msg2 != null);
        if (msg1 != null)
        {
            // RefreshMessage returns the y just below the first message's background, where the
            // second slot is placed.
            float y = RefreshMessage(sub1, msg1);
            if (msg2 != null)
            {
                RefreshMessage(sub2, msg2);
                Vector3 vec = sub2.transform.localPosition;
                sub2.transform.localPosition = new Vector3(vec.x, y, vec.z);
            }
        }
        return true;
    }
    float RefreshMessage(GameObject obj, ChatMessage msg)
    {
        GameCommon.SetUIText(obj, "channel_text", GetStringByChannelType(msg.Channel));

        // The prefix is a translated self label when the sender's database id matches the local
        // role's, otherwise the sender name, followed by a full-width colon.
        string text = ((long)msg.SenderDBId == CharacterGameData.Self.mRoleBaseData.mDBID ? GameCommon.Translate("我") : msg.SenderName) + "：";
        int start, end;

        // construct text and event;
        UILabelEvent comLabel = GameCommon.FindComponent<UILabelEvent>(obj, "text");
        // The label is reused between refreshes, so old click ranges are cleared before new ones
        // are added for the new text.
        comLabel.ClearEvent();
        foreach (tMsgFragment tbase in msg.MsgFragments)
        {
            MsgFragmentType type = tbase.GetMsgFragmentType();

            text += tbase.ToString();
            switch (type)
            {
                case MsgFragmentType.Team:
                    // start and end are character offsets into the whole string, markup included,
                    // so the event covers just the appended link; with 20 characters before it and
                    // a 12-character link, the range is 20 to 32.
                    start = text.Length;
                    text += GameCommon.Translate("[5ae1ff][b][u][点此申请入队][-]");
                    end = text.Length;
                    tMsgFragment msgFragmentTeam = tbase;
                    comLabel.AddEvent(start, end, () => EnlistCallBack(msgFragmentTeam));
                    break;
                case MsgFragmentType.Text:
                case MsgFragmentType.Emoji:
                case MsgFragmentType.ResourceObject:
                case MsgFragmentType.Guild:
                case MsgFragmentType.Sound:
                    break;
            }
        }

        UILabel lbl_text = GameCommon.FindComponent<UILabel>(obj, "text");
        lbl_text.text = text;
        // printedSize is read after the text is set, so it gives the laid-out size of the new
        // string.
        float width = lbl_text.printedSize.x;
        float height = lbl_text.printedSize.y;


        UISprite name_bg = GameCommon.FindComponent<UISprite>(obj, "text_bg");
        // The background pads the printed text by 65 in width and 8 in height, so a 200x24 text
        // gives a 265x32 background.
        name_bg.width = (int)width + 65;
        name_bg.height = (int)height + 8;
        // The slot's local y minus the background height minus a 2-unit gap; y 0 and height 32
        // give -34.
        return /*return value*/obj.transform.localPosition.y - name_bg.height - 2;
    }
    string GetStringByChannelType(CHAT_CHANNEL type)
    {
        // Channels not listed below get an empty label.
        string text = string.Empty;
        switch (type)
        {
            case CHAT_CHANNEL.CHAT_SYSTEM:
                text = GameCommon.Translate("[fffa00][系统]");
                break;
            case CHAT_CHANNEL.CHAT_WORLD:
                text = GameCommon.Translate("[ffbe00][世界]");
                break;
            case CHAT_CHANNEL.CHAT_TEAM:
                text = GameCommon.Translate("[1ec3ff][组队]");
                break;
            case CHAT_CHANNEL.CHAT_GUILD:
                text = GameCommon.Translate("[cc0a91][公会]");
                break;
            case CHAT_CHANNEL.CHAT_NEARBY:
                text = GameCommon.Translate("[ffffff][附近]");
                break;
            case CHAT_CHANNEL.CHAT_ENLIST:
                text = GameCommon.Translate("[28cd23][招募]");
                break;
        }
        return text;
    }
    public void GetMessageFromServer()
    {
        Refresh(null);
    }
    //timer
    public override void _OnTimeOver()
    {
        if (IsOpen())
        {
            Close();
        }
    }
    //outer call
    public void JudgeOpen()
    {
        ChatMessage msg1 = null;
        int maxShowNum = Chatter.Instance.TopMessageList.Count;
        if (maxShowNum > 0)
        {
            msg1 = Chatter.Instance.TopMessageList.Last.Value;
        }
        if (msg1 == null)
        {
            return;
        }
        // An open window is not opened again; only Refresh restarts its timer.
        if (IsOpen()) return;
        mChatMessagetSpaceTime = (float)DataCenter.mGlobalConfig.GetData("ChatMessageSpace", "VALUE");
        // The message's age is server time minus send time and is compared directly with the
        // configured interval.
        float nowtime = (float)(ulong)(CommonParam.NowServerTime() - (long)msg1.SendTime);
        if (nowtime < mChatMessagetSpaceTime)
            Open(true);
    }
    void EnlistCallBack(tMsgFragment msgFragmentTeam)
    {
        // Applying is allowed only in the town scene; anywhere else a notice is shown and nothing
        // is sent.
        if (!(GameScene.Self is TownScene))
        {
            UI.ShowTopMessage(GameCommon.Translate("只有在主城中才能申请加入队伍"));
            return;
        }

        MsgFragmentTeam teamInfo = (MsgFragmentTeam)msgFragmentTeam;

        if (teamInfo != null)
        {
            // The checks run in order: already in this team, in another team, already applied,
            // level outside MinLevel to MaxLevel inclusive; the first that fails shows a notice
            // and returns.
            if ((long)teamInfo.TeamId == CharacterGameData.Self.mRoleTroopData.mTeamID)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经在此队伍中了"));
                return;
            }
            else if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
            {
                UI.ShowTopMessage(GameCommon.Translate("请先退出当前队伍"));
                return;
            }

            if(teamInfo.bHaveApply)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经申请过了"));
                return;
            }

            //检查等级（前端用后端数据）
            if(CharacterGameData.Self.mRoleBaseData.mLevel < teamInfo.MinLevel || CharacterGameData.Self.mRoleBaseData.mLevel > teamInfo.MaxLevel)
            {
                UI.ShowTopMessage(GameCommon.Translate("等级不符"));
                return;
            }

            // The request carries both the fragment and its team id, and Start sends it.
            CS_ApplyTeam req = Net.StartEvent("CS_ApplyTeam") as CS_ApplyTeam;
            req.MsgFragmentTeam = teamInfo;
            req.set("TEAM_ID", teamInfo.TeamId);
            req.Start();
        }
    }
}
