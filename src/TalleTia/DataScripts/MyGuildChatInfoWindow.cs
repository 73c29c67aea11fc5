/*
 * Guild chat window that shows the guild member list and the chat history, and sends new guild
 * chat messages at a throttled rate. OnOpen reads the send interval from global config, clears the
 * unread count, and sets up the input box and chat scroll view (with ShowSingleItem as its row
 * renderer), then calls Refresh. Refresh restarts the member-list coroutine and redraws the
 * messages. OnClose drops the cached components and stops that coroutine. Team fragments inside
 * messages become clickable links that run EnlistCallBack, which checks several conditions before
 * sending CS_ApplyTeam.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Logic;

public class MyGuildChatInfoWindow : tWindow
{
    UIInput mInput;

    float mSpaceTime = 0;   /// 发送消息时间间隔
    /// <summary>
    /// Holds the earliest Time.time at which the next send is accepted: the moment of the last send
    /// plus mSpaceTime.
    /// </summary>
    float mSendTime = 0;    /// 发送最后一条消息的时间

    SpecialScrollViewGuild mChatScrollView;

    /// <summary>
    /// Handle to the running RefreshMmeber coroutine, kept so that Refresh and OnClose can stop it.
    /// </summary>
    private Coroutine mRefreshMember;

    public override void Init()
    {
        // Ties the send button's event to this window, naming GuildChatSendButton as the handler.
        EventCenter.StaticRegister("Button_guild_chat_send_button", new WindowEventFactory(this, "GuildChatSendButton"));
    }

    public override void OnOpen()
    {
        // The value is compared against Time.time in GuildChatSendButton, so it is a number of
        // seconds.
        mSpaceTime = (float)DataCenter.mGlobalConfig.GetData("ChatGuild", "VALUE");

        this.ClearUnreadMessageCount();

        InitInput();

        // OnClose sets this field to null, so the lookup runs again on every open.
        if (mChatScrollView == null)
        {
            mChatScrollView = this.GetComponent<SpecialScrollViewGuild>("chat_scroll_view");
        }

        if (mChatScrollView != null)
        {
            // Hooks ShowSingleItem in as the renderer for chat rows before the view is started.
            mChatScrollView.mShowSingleItem = this.ShowSingleItem;
            mChatScrollView.InitStart();
        }

        this.Refresh(null);
    }

    public override void OnClose()
    {
        mInput = null;
        mSpaceTime = 0;
        mSendTime = 0;
        mChatScrollView = null;

        // Stopping the coroutine here keeps it from repositioning member rows after the window has
        // closed.
        if (mRefreshMember != null)
        {
            this.StopCoroutine(mRefreshMember);
            mRefreshMember = null;
        }
    }

    /// <summary>
    /// 重设页面
    /// </summary>
    /// <param name="param">【传入的参数】</param>
    /// <returns>【这次设定成功了吗?】</returns>
    public override bool Refresh(object param)
    {
        // Any earlier run is stopped first, so two coroutines never lay out the same wrap children
        // at once.
        if (mRefreshMember != null)
        {
            this.StopCoroutine(mRefreshMember);
            mRefreshMember = null;
        }

        mRefreshMember = this.StartCoroutine(this.RefreshMmeber());
        // Messages are redrawn right away, while the member list fills in over the following
        // frames.
        RefreshMessage();

        return true;
    }

    private void ClearUnreadMessageCount()
    {
        //清空未读消息数量
        bool bClear = CharacterGameData.Self.mRoleGuildData.ClearUnreadMessageCount();
        // The MyGuildWindow chat button is updated only when something was actually cleared, and
        // only if that window is open.
        if (bClear)
        {
            MyGuildWindow win = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (win != null && win.IsOpen())
            {
                win.ShowChatButtonNewIcon();
            }
        }
    }

    /// <summary>
    /// 初始化聊天输入框
    /// </summary>
    private void InitInput()
    {
        if (mInput == null)
        {
            mInput = this.GetComponent<UIInput>("input");
        }

        if (mInput != null)
        {
            mInput.defaultText = GameCommon.Translate("点击输入要说的文字");
        }
    }

    /// <summary>
    /// 填充军团成员信息列表
    /// </summary>
    /// <returns></returns>
    IEnumerator RefreshMmeber()
    {
        // Building the list is put off until the end of the current frame.
        yield return new WaitForEndOfFrame();

        // The dictionary values are copied into a list so they can be sorted.
        List<GuildMemberData> memberList = new List<GuildMemberData>();
        foreach (GuildMemberData data in CharacterGameData.Self.mRoleGuildData.mMemberDic.Values)
        {
            memberList.Add(data);
        }

        memberList.Sort(DefaultSort);

        int maxCount = memberList.Count;

        UIWrapContent wrap = GetComponent<UIWrapContent>("member_wrap");
        wrap.cullContent = false;
        // The wrap uses indices from 1-maxCount up to 0, so realIndex is zero or negative and
        // -realIndex is the list position. With 5 members, minIndex is -4, and realIndex -3 shows
        // memberList[3]. Rows outside that range are hidden.
        wrap.minIndex = 1 - maxCount;
        wrap.maxIndex = 0;
        wrap.onInitializeItem = delegate(GameObject obj, int wrapIndex, int realIndex)
        {
            if (-realIndex >= 0 && -realIndex < maxCount)
            {
                GameObjectExt.SetActiveBetter(obj, true);
                this.SetMemberInfo(obj, memberList[-realIndex]);
            }
            else
            {
                GameObjectExt.SetActiveBetter(obj, false);
            }
        };
        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }

        // Active children are first moved to the origin. After a 0.1 second wait, every child is
        // placed again in name order below.
        Transform tran = wrap.transform;

        for (int i = 0; i < tran.childCount; i++)
        {
            if (tran.GetChild(i).gameObject.activeSelf)
            {
                tran.GetChild(i).localPosition = Vector3.zero;
            }
        }

        yield return new WaitForSeconds(0.1f);

        List<Transform> childTrans = new List<Transform>();

        for (int i = 0; i < wrap.transform.childCount; i++)
        {
            childTrans.Add(wrap.transform.GetChild(i));
        }

        childTrans.Sort(UIGrid.SortByName);

        int imax = childTrans.Count;

        for (int i = 0; i < imax; i++)
        {
            // One child is placed per frame. Child i goes to y = -i * itemSize, so with an
            // itemSize of 100 the third child (i=2) lands at y=-200.
            yield return new WaitForEndOfFrame();

            Transform t = childTrans[i];

            t.localPosition = new Vector3(0, -i * wrap.itemSize, 0);
        }
    }

    /// <summary>
    /// 成员列表排序
    /// (在线的排在前面,同是在线的则权力大的排在前面)
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    int DefaultSort(GuildMemberData a, GuildMemberData b)
    {
        // The online flag is passed before the position to UICommon.SortList, matching the
        // priority stated in the summary.
        SortListParam onLineParam = new SortListParam(a.mbOnLine, b.mbOnLine);
        SortListParam positionParam = new SortListParam(a.mPosition, b.mPosition);
        return UICommon.SortList(onLineParam, positionParam);
    }

    void SetMemberInfo(GameObject obj, GuildMemberData data)
    {
        // Offline members get gray text, a gray outline and gray head sprites. Online members get
        // a dark purple outline, and their position is shown in gold.
        bool gray = !data.mbOnLine;

        string grayColorStr = GameCommon.GetStrColorByRGB(190, 190, 190);
        Color grayColor = new Color(60f / 255f, 60f / 255f, 60f / 255f);
        Color lightColor = new Color(50f / 255f, 10f / 255f, 70f / 255f);

        UILabel label = GameCommon.FindComponent<UILabel>(obj, "name");

        if (label != null)
        {
            // For offline members, grayColorStr is a color prefix placed in front of the label
            // text. Online names get no prefix.
            label.text = (gray ? grayColorStr : string.Empty) + data.mName;
            label.effectColor = gray ? grayColor : lightColor;
        }

        label = GameCommon.FindComponent<UILabel>(obj, "position");

        if (label != null)
        {
            label.text = (gray ? grayColorStr : GameCommon.GetStrColorByRGB(255, 210, 55)) + data.GetMemberPositionDes();
            label.effectColor = gray ? grayColor : lightColor;
        }

        // Stores the member's info on the head icon button under the keys ID, LEVEL, PLAYER_NAME,
        // PROFESSION, HEAD_INDEX and ON_LINE. ShowSingleItem fills the same keys for chat rows.
        NiceData buttonData = GameCommon.GetButtonData(obj, "player_head_icon_button");
        buttonData.set("ID", data.mID);
        buttonData.set("LEVEL", data.mLevel);
        buttonData.set("PLAYER_NAME", data.mName);
        buttonData.set("PROFESSION", data.mProfession);
        buttonData.set("HEAD_INDEX", data.mHeadIconIndex);     /// 玩家头像
        buttonData.set("ON_LINE", data.mbOnLine);

        UICommon.SetRoleHeadIcon(obj, "head_icon", (CHAR_PROFESSION)data.mProfession, data.mHeadIconIndex, false);
        UICommon.SetUISpriteGrayState(obj, "head_icon", gray);
        UICommon.SetUISpriteGrayState(obj, "head_icon_bg", gray);
        GameCommon.SetUIVisiable(obj, data.mbOnLine, "online_text");
        GameCommon.SetUIVisiable(obj, !data.mbOnLine, "offline_bg");
    }

    public void ShowSingleItem(GameObject obj, ChatMessage msg)
    {
        // The sender id is cast to int before being compared with the player's own DBID.
        bool bSelf = (int)msg.SenderDBId == CharacterGameData.Self.mRoleBaseData.mDBID;

        // 根据发送者通过左右两边显示
        GameObject objSelf = GameCommon.FindObject(obj, "self");
        GameObject objOther = GameCommon.FindObject(obj, "other");
        GameObjectExt.SetActiveBetter(objSelf, (bSelf));
        GameObjectExt.SetActiveBetter(objOther, !bSelf);
        obj = bSelf ? objSelf : objOther;

        // The player's own messages always count as online. Another sender counts as offline when
        // they cannot be found in the guild member data.
        bool bOnLine = true;
        if (!bSelf)
        {
            GuildMemberData roleData = CharacterGameData.Self.mRoleGuildData.GetMemberData((int)msg.SenderDBId);
            if (roleData != null)
            {
                bOnLine = roleData.mbOnLine;
            }
            else
            {
                bOnLine = false;
            }
        }

        // 显示玩家头像
        GameObject iconObj = GameCommon.FindObject(obj, "player_head_icon_button");
        UICommon.SetRoleHeadIcon(iconObj, "head_icon", msg.SenderProfession, msg.FashionHeadIndex);
        NiceData btnData = GameCommon.GetButtonData(iconObj);
        btnData.set("ID", msg.SenderDBId);                   /// 角色id
        btnData.set("LEVEL", msg.SenderLevel);                /// 等级
        btnData.set("PLAYER_NAME", msg.SenderName);           /// 角色名称
        btnData.set("PROFESSION", (int)msg.SenderProfession);     /// 职业
        btnData.set("HEAD_INDEX", msg.FashionHeadIndex);      /// 玩家头像
        btnData.set("ON_LINE", bOnLine);                       /// 是否在线  

        // 显示消息发送时间
        DateTime time = GameCommon.TotalSeconds2DateTime((long)msg.SendTime); /// 取得本地时间
        // The hour and minute are formatted without padding, so 9:05 shows as "[ 9:5 ]".
        GameCommon.SetUIText(obj, "time", string.Format("[ {0}:{1} ]", time.Hour, time.Minute));

        /// 角色信息
        UILabel nameLabel = GameCommon.FindComponent<UILabel>(obj, "name");
        UILabel levelLabel = GameCommon.FindComponent<UILabel>(obj, "level");
        UILabel vipLabel = GameCommon.FindComponent<UILabel>(obj, "vip_level");
        nameLabel.text = msg.SenderName;
        levelLabel.text = string.Format("Lv.{0}", msg.SenderLevel);
        string strVip = msg.SenderVipLevel > 0 ? string.Format("V{0}", msg.SenderVipLevel) :
                                                 string.Empty;
        vipLabel.text = strVip;

        // For the player's own messages, the labels run leftward from the name: level sits at
        // name.x - name.width - 15, and vip sits left of level by the same rule. For a name at
        // x=200 with width 80, level goes to x=105. For other senders, they run rightward from
        // vip: level first, then name.
        if (bSelf)
        {
            Vector3 inNamePosition = nameLabel.transform.localPosition;
            Vector3 levelPositon = levelLabel.transform.localPosition;
            Vector3 vipPosition = vipLabel.transform.localPosition;
            levelLabel.transform.localPosition = new Vector3(inNamePosition.x - nameLabel.width - 15, levelPositon.y, levelPositon.z);
            levelPositon = levelLabel.transform.localPosition;
            vipLabel.transform.localPosition = new Vector3(levelPositon.x - levelLabel.width - 15, vipPosition.y, vipPosition.z);
        }
        else
        {
            Vector3 inNamePosition = nameLabel.transform.localPosition;
            Vector3 levelPositon = levelLabel.transform.localPosition;
            Vector3 vipPosition = vipLabel.transform.localPosition;
            levelLabel.transform.localPosition = new Vector3(vipPosition.x + vipLabel.width + 15, levelPositon.y, levelPositon.z);
            levelPositon = levelLabel.transform.localPosition;
            nameLabel.transform.localPosition = new Vector3(levelPositon.x + levelLabel.width + 15, inNamePosition.y, inNamePosition.z);
        }

        UILabel chatText = GameCommon.FindComponent<UILabel>(obj, "text");
        UILabelEvent label = chatText.gameObject.GetComponent<UILabelEvent>();
        // Events left over from the row's earlier content are removed before new link events are
        // added.
        label.ClearEvent();

        string strText = string.Empty;

        // Only Text and Team fragments add to the shown text. Every other fragment type is
        // skipped.
        for (int i = 0; i < msg.MsgFragments.Count; ++i)
        {
            tMsgFragment fragment = msg.MsgFragments[i];
            MsgFragmentType type = fragment.GetMsgFragmentType();
            switch (type)
            {
                case MsgFragmentType.Text:
                    {
                        String strTemp = fragment.ToString();
                        // Sensitive words are filtered in text fragments only. The team fragment's
                        // own text is added as it is.
                        UICommon.CheckSensitiveCharacter(ref strTemp);
                        strText += strTemp;
                        break;
                    }
                case MsgFragmentType.Emoji:
                    {
                        break;
                    }
                case MsgFragmentType.ResourceObject:
                    {
                        break;
                    }
                case MsgFragmentType.Guild:
                    {
                        break;
                    }
                case MsgFragmentType.Team: // 组队
                    {
                        strText += fragment.ToString();
                        // iStart and iEnd mark the character range of the appended link text.
                        // Clicking inside that range calls EnlistCallBack.
                        int iStart = strText.Length;
                        strText += GameCommon.Translate("[b][u][点此申请入队!][-]");
                        int iEnd = strText.Length;
                        // fragment is declared inside the loop, so each link captures its own
                        // fragment.
                        label.AddEvent(iStart, iEnd, delegate() { this.EnlistCallBack(fragment); });
                        break;
                    }
                case MsgFragmentType.Sound:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        chatText.text = strText;
    }

    /// <summary>
    /// 申请队伍消息回调
    /// </summary>
    /// <param name="msgFragmentTeam">队伍id</param>
    private void EnlistCallBack(tMsgFragment msgFragmentTeam)
    {
        // Applying is only allowed while the current scene is a TownScene.
        if (GameScene.Self as TownScene == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("只有在主城中才能申请加入队伍"));
            return;
        }
        MsgFragmentTeam team = msgFragmentTeam as MsgFragmentTeam;
        if (team != null)
        {
            // The checks run in order: already in this team, in any team, already applied, then
            // level. The first one that fails shows a message and stops.
            if((long)(team.TeamId) == CharacterGameData.Self.mRoleTroopData.mTeamID)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经在此队伍中了"));
                return;
            }
            
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
            {
                UI.ShowTopMessage(GameCommon.Translate("请先退出当前队伍"));
                return;
            }

            if (team.bHaveApply)
            {
                UI.ShowTopMessage(GameCommon.Translate("你已经申请过了"));
                return;
            }

            // The level bounds are inclusive: a level equal to MinLevel or MaxLevel is accepted.
            if (CharacterGameData.Self.mRoleBaseData.mLevel < team.MinLevel || CharacterGameData.Self.mRoleBaseData.mLevel > team.MaxLevel)
            {
                UI.ShowTopMessage(GameCommon.Translate("等级不符"));
                return;
            }

            CS_ApplyTeam cs = (CS_ApplyTeam)Net.StartEvent("CS_ApplyTeam");
            cs.MsgFragmentTeam = team;
            cs.set("TEAM_ID", team.TeamId);
            cs.Start();
        }
    }

    public void RefreshMessage()
    {
        mChatScrollView.UpdateTable(true);
    }

    public void GuildChatSendButton(NiceData data)
    {
        if (mInput == null)
        {
            return;
        }

        if (mInput.value == string.Empty)
        {
            UI.ShowTopMessage(GameCommon.Translate("无效的输入"));
            return;
        }

        // With mSpaceTime at 3 and a send at Time.time 10, mSendTime becomes 13, so any send
        // before 13 is rejected.
        if (Time.time < mSendTime)
        {
            UI.ShowTopMessage(GameCommon.Translate("你说的太快了"));
            return;
        }

        // The cooldown starts before the request is sent, so it applies whatever the network
        // result.
        mSendTime = Time.time + mSpaceTime;

        ChatMessage msg = new ChatMessage(CHAT_CHANNEL.CHAT_GUILD, (ulong)CharacterGameData.Self.mRoleBaseData.mDBID);

        msg.SetSelfBaseInfo();

        string msginput = mInput.value;
        // The filtered text is what gets sent as CONTEXT.
        UICommon.CheckSensitiveCharacter(ref msginput);
        msg.AddText(msginput);

        // The input is cleared as soon as the message is queued.
        mInput.value = string.Empty;

        CS_GuildChat cs = (CS_GuildChat)Net.StartEvent("CS_GuildChat");
        cs.set("CONTEXT", msginput);
        cs.Start();
    }
}
