/*
 * Popup of actions for a clicked player. Init binds each button event to a handler by name. Open
 * clears FORCE_CHECK_INFO, and once the window is open, Refresh stores the PlayerBasicInfo and
 * shows only the buttons that apply: online-only whisper and troop invite, add friend versus
 * flower and delete, troop buttons for the leader's members, and guild buttons by rank. Each
 * handler sends one server request or opens a window, then closes the popup. Closing clears the
 * stored player and runs any close callback once.
 */
using Logic;
using UnityEngine;

/// <summary>
/// 点击玩家头像后弹出的操作列表: 查看信息 私聊 加为好友 邀请组队, 好友的 送花 删除好友, 队长对队员的 转让队长 请离队伍
/// (后两个按钮的事件在 MyTroopWindow), 公会会长对成员的 任免副会长 转让会长 和会长副会长的 踢出公会, 会长对公会外玩家的 邀请入会
/// 窗口数据 FORCE_CHECK_INFO: 不在线也可以查看信息
/// </summary>
public class ClickHeadPopupListWindow : tWindow
{
    /// <summary>
    /// The player the popup acts on. Refresh sets it, closing clears it, and every handler reads
    /// it.
    /// </summary>
    PlayerBasicInfo mPlayer = null;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_popup_check_info_button", new WindowEventFactory(this, "CheckInfoButton"));
        EventCenter.StaticRegister("Button_popup_whisper_button", new WindowEventFactory(this, "WhisperButton"));
        EventCenter.StaticRegister("Button_popup_add_friend_button", new WindowEventFactory(this, "AddFriendButton"));
        EventCenter.StaticRegister("Button_popup_invite_troop_button", new WindowEventFactory(this, "InviteTroopButton"));
        EventCenter.StaticRegister("Button_popup_send_flower_button", new WindowEventFactory(this, "SendFlowerButton"));
        EventCenter.StaticRegister("Button_popup_delete_friend_button", new WindowEventFactory(this, "DeleteFriendButton"));
        // The three rank buttons share one handler. The rank each one sends comes from the
        // POSITION data Refresh puts on it.
        EventCenter.StaticRegister("Button_popup_guild_elder_button", new WindowEventFactory(this, "GuildPositionButton"));
        EventCenter.StaticRegister("Button_popup_guild_normal_button", new WindowEventFactory(this, "GuildPositionButton"));
        EventCenter.StaticRegister("Button_popup_guild_leader_button", new WindowEventFactory(this, "GuildPositionButton"));
        EventCenter.StaticRegister("Button_popup_guild_kick_button", new WindowEventFactory(this, "GuildKickButton"));
        EventCenter.StaticRegister("Button_popup_guild_invite_button", new WindowEventFactory(this, "GuildInviteButton"));
    }

    public override void Open(object param)
    {
        set("FORCE_CHECK_INFO", false);
        // FORCE_CHECK_INFO is cleared on every opening, so offline info stays blocked unless it is
        // set again.
        base.Open(param);
        if (IsOpen())
        {
            // Refresh runs only when the window actually opened.
            Refresh(param);
        }
    }

    public override void OnClose()
    {
        mPlayer = null;
        // The callback is dropped after running, so one setting runs at most once.
        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }
    }

    public override bool Refresh(object param)
    {
        mPlayer = param as PlayerBasicInfo;
        if (mPlayer == null)
        {
            // A param that is not a PlayerBasicInfo closes the popup at once.
            Close();
            return false;
        }

        SetText("popup_name", mPlayer.mName);
        SetText("popup_level", "Lv." + mPlayer.mLevel.ToString());
        SetVisible(mPlayer.mOnLine, "popup_whisper_button", "popup_invite_troop_button");
        // Friendship decides add versus flower-and-delete, so exactly one side shows.
        bool isFriend = CharacterGameData.Self.mFriendData.IsFriend(mPlayer.mID);
        SetVisible("popup_add_friend_button", !isFriend);
        SetVisible(isFriend, "popup_send_flower_button", "popup_delete_friend_button");
        // Troop buttons show only when you lead a troop that contains this player.
        bool isMember = CharacterGameData.Self.mRoleTroopData.mbIsLeader && CharacterGameData.Self.mRoleTroopData.IsTroopMember((int)mPlayer.mID);
        SetVisible(isMember, "troop_transfer_captain_button", "troop_remove_button");
        // Their ID and name data are filled even while they are hidden.
        foreach (string buttonName in new string[] { "troop_transfer_captain_button", "troop_remove_button" })
        {
            SetButtonData(buttonName, "ID", (int)mPlayer.mID);
            SetButtonData(buttonName, "PLAYER_NAME", mPlayer.mName);
        }
        // 公会: 会长任免副会长 转让会长, 职位更高的可以踢出, 会长邀请公会外的玩家
        RoleGuildData guildData = CharacterGameData.Self.mRoleGuildData;
        GuildMemberData member = guildData.GetMemberData((int)mPlayer.mID);
        // Non-members are never lower. Rank compares the numeric mPosition, so the member's value
        // must be below yours.
        bool isLower = member != null && member.mPosition < guildData.mSelfMemberData.mPosition;
        // For a leader, a NORMAL member shows only the elder button and an ELDER member shows only
        // the normal one. The leader and kick buttons depend only on rank and leadership.
        SetVisible("popup_guild_elder_button", isLower && guildData.IsLeader() && member.mPosition == (int)GUILD_POSTION.NORMAL);
        SetVisible("popup_guild_normal_button", isLower && guildData.IsLeader() && member.mPosition == (int)GUILD_POSTION.ELDER);
        SetVisible(isLower && guildData.IsLeader(), "popup_guild_leader_button");
        SetVisible(isLower, "popup_guild_kick_button");
        // Invite needs you to lead, the player to be online, and the player to be absent from your
        // member data.
        SetVisible("popup_guild_invite_button", guildData.IsLeader() && member == null && mPlayer.mOnLine);
        // POSITION is the rank GuildPositionButton sends.
        SetButtonData("popup_guild_elder_button", "POSITION", (int)GUILD_POSTION.ELDER);
        SetButtonData("popup_guild_normal_button", "POSITION", (int)GUILD_POSTION.NORMAL);
        SetButtonData("popup_guild_leader_button", "POSITION", (int)GUILD_POSTION.LEADER);
        return true;
    }

    /// <summary>
    /// 列表放到点击的位置
    /// </summary>
    public void SetPosition(Vector3 worldPos)
    {
        mGameObjUI.transform.position = worldPos;
    }

    public void CheckInfoButton(NiceData data)
    {
        // Offline players open only when FORCE_CHECK_INFO was set true for this opening.
        if (!mPlayer.mOnLine && !(bool)get("FORCE_CHECK_INFO"))
        {
            UI.ShowTopMessage(GameCommon.Translate("该玩家不在线"));
            return;
        }
        UI.OpenWindow("SeePlayerWindow", (int)mPlayer.mID);
        Close();
    }

    public void WhisperButton(NiceData data)
    {
        FriendChatWindow chatWindow = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
        // Handed over before Close, because closing sets mPlayer to null.
        chatWindow.mStranger = mPlayer;
        Close();
        UI.OpenWindow("FriendChatWindow", 1); // 最近联系人
    }

    public void AddFriendButton(NiceData data)
    {
        // Every handler reads mPlayer before calling Close for the same reason.
        tEvent addFriendEvent = Net.StartEvent("CS_RequestAddFriend");
        addFriendEvent.set("FRIEND_ID", (int)mPlayer.mID);
        addFriendEvent.set("CLICK_NAME", mPlayer.mName);
        addFriendEvent.Start();
        Close();
    }

    public void SendFlowerButton(NiceData data)
    {
        tEvent flowerEvent = Net.StartEvent("CS_SendFlower");
        flowerEvent.set("FRIEND_ID", (int)mPlayer.mID);
        flowerEvent.set("FRIEND_NAME", mPlayer.mName);
        flowerEvent.set("DIAMOND", false);
        flowerEvent.Start();
        Close();
    }

    public void DeleteFriendButton(NiceData data)
    {
        tEvent deleteEvent = Net.StartEvent("CS_RequestDeleteFriend");
        deleteEvent.set("FRIEND_ID", (int)mPlayer.mID);
        deleteEvent.Start();
        Close();
    }

    public void GuildPositionButton(NiceData data)
    {
        tEvent evt = Net.StartEvent("CS_SetGuildPosition");
        evt.set("PLAYER_ID", (int)mPlayer.mID);
        // The rank is taken from the clicked button's data, not from mPlayer.
        evt.set("POSITION", (int)data.get("POSITION"));
        evt.Start();
        Close();
    }

    public void GuildKickButton(NiceData data)
    {
        tEvent evt = Net.StartEvent("CS_KickGuildMember");
        evt.set("PLAYER_ID", (int)mPlayer.mID);
        evt.Start();
        Close();
    }

    public void GuildInviteButton(NiceData data)
    {
        tEvent evt = Net.StartEvent("CS_GuildInviteMember");
        evt.set("PLAYER_ID", (int)mPlayer.mID);
        evt.Start();
        Close();
    }

    public void InviteTroopButton(NiceData data)
    {
        // A player already in your troop gets a message instead of a request.
        if (CharacterGameData.Self.mRoleTroopData.IsTroopMember((int)mPlayer.mID))
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家'{0}'已和您在同一队伍中"), mPlayer.mName));
            return;
        }
        tEvent evt = Net.StartEvent("CS_InviteMember");
        evt.set("PLAYER_ID", (int)mPlayer.mID);
        evt.set("PLAYER_NAME", mPlayer.mName);
        // TYPE is your troop's index when you have a troop, otherwise 10101.
        evt.set("TYPE", CharacterGameData.Self.mRoleTroopData.HaveTroop() ? CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex : 10101);
        evt.Start();
        Close();
    }
}
