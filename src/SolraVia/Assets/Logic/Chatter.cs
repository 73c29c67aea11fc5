/*
 * Models chat messages as lists of typed fragments (text, team, guild, hero, sound and so on) and
 * holds the local message store. A message leaves the client through MessageSend, which calls
 * SerializeTo, and a received one is rebuilt by MessageReceive, which calls RestoreFrom, so the
 * two must read and write fields in the same order. Chatter is a lazily created singleton that
 * keeps each channel's messages in a list, plus the ten newest received messages for the small
 * window. AfterLogin or Clear must run before any lookup or trim, since those read mDicMessages
 * without checking for null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// The numeric values are sent as the CHANNEL field, and ChatWindow loops over values 0 to 5, so
/// existing numbers must not change.
/// </summary>
public enum CHAT_CHANNEL
{
	CHAT_SYSTEM	= 0,
	CHAT_NEARBY = 1,
	CHAT_WORLD =2,

	CHAT_TEAM = 3,
	CHAT_GUILD = 4,
	CHAT_WHISPER = 5,
	CHAT_ENLIST = 6,
    CHAT_CHAT_ROOM = 7, // 动物聊天室
    /// <summary>
    /// Marks the number of channels; it is not a real channel.
    /// </summary>
    CHAT_MAX = 8
}

public class ChatRecord
{
	int mChat_Index;		// 消息记录序号
	string mContent;		// 消息记录
	
	CHAT_CHANNEL mChannel;	// 聊天频道
	int mPlayerID;			// 玩家ID
	
	public ChatRecord () 
	{
	}
}

/// <summary>
/// One chat message: who sent it, which channel and when, and its ordered list of fragments.
/// </summary>
public class ChatMessage
{
    /// <summary>
    /// A sender DB id of 0 is shown as "System" by ToString.
    /// </summary>
    public ulong SenderDBId;
    public string SenderName;
    public CHAR_PROFESSION SenderProfession;
    public int FashionHeadIndex;
    public int SenderLevel;
    public int SenderVipLevel;
    public CHAT_CHANNEL Channel;
    /// <summary>
    /// ChatWindow passes this to TotalSeconds2DateTime, which it treats as seconds.
    /// </summary>
    public ulong SendTime;
    public List<tMsgFragment> MsgFragments;
    public CHAR_GENDER SenderGender;
    public ulong TargetDBID;
    public ChatMessage(CHAT_CHANNEL channel, ulong senderDBId)
    {
        SenderDBId = senderDBId;
        Channel = channel;
        MsgFragments = new List<tMsgFragment>();
    }
    public ChatMessage(CHAT_CHANNEL channel, ulong senderDBId, ulong targetDBId)
        : this(channel, senderDBId)
    {
        TargetDBID = targetDBId;
    }
    public void AddText(string text)
    {
        MsgFragmentText frag = new MsgFragmentText();
        frag.Load(text);
        MsgFragments.Add(frag);
    }
    public void AddSound(ulong dbid, string voice)
    {

    }
    public void AddGuild(int id, string name, int level)
    {
        MsgFragmentGuild frag = new MsgFragmentGuild();
        frag.Load(id, name, level);
        MsgFragments.Add(frag);
    }
    public void AddTeam(int id, string leader, int memberCount, int minlevel, int maxLevel, int conferType, bool haveApply)
    {
        MsgFragmentTeam frag = new MsgFragmentTeam();
        frag.Load(id, leader, memberCount, minlevel, maxLevel, conferType, haveApply);
        MsgFragments.Add(frag);
    }
    /// <summary>
    /// Adds a label and then a team link for the local player's own troop. The leader name is taken
    /// from SenderName, so SetSelfBaseInfo must run first. An auto-accept troop maps to ConferType
    /// 0, any other to 1.
    /// </summary>
    public void AddTeam(string typeDes, int id, int minlevel, int maxLevel)
    {
        TroopData troop = CharacterGameData.Self.mRoleTroopData.mTroopData;
        AddText(typeDes);
        AddTeam(id, SenderName, troop.mMemberCount, minlevel, maxLevel, troop.mbAutoAccept ? 0 : 1, false);
    }
    public void AddHero(int monsterID, string name)
    {
        MsgFragmentHero frag = new MsgFragmentHero();
        frag.Load(monsterID, name);
        MsgFragments.Add(frag);
    }
    public void AddResourceObject(ulong dbid, int type, int index)
    {
    }
    public void AddEmoji(int emojiIndex)
    {
    }
    /// <summary>
    /// Copies the local player's id, profession, name, level, VIP level and head index into the
    /// sender fields.
    /// </summary>
    public void SetSelfBaseInfo()
    {
        SenderDBId = (ulong)CharacterGameData.Self.mRoleBaseData.mDBID;
        SenderProfession = (CHAR_PROFESSION)CharacterGameData.Self.mRoleBaseData.mProfession;
        SenderName = CharacterGameData.Self.mRoleBaseData.mName;
        SenderLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        SenderVipLevel = CharacterGameData.Self.mRoleBaseData.mVipLevel;
        FashionHeadIndex = PlayerInfoWindow.GetUsedHead(CharacterGameData.Self.mFashionHeadList);
    }

    // 消息片段写入数据: 片段数, 每段 类型 和 内容
    public void SerializeTo(DataBuffer buffer)
    {
        buffer.write(MsgFragments.Count);
        foreach (tMsgFragment frag in MsgFragments)
        {
            // The enum value is written as a single byte, so MsgFragmentType's member order
            // defines the codes used on the wire.
            buffer.write((byte)frag.GetMsgFragmentType());
            switch (frag.GetMsgFragmentType())
            {
                case MsgFragmentType.Text:
                    buffer.writeString(((MsgFragmentText)frag).Text);
                    break;
                case MsgFragmentType.Sound:
                    buffer.writeString(((MsgFragmentSound)frag).Voice);
                    break;
                case MsgFragmentType.Team:
                    // Field order must match the read order in RestoreFrom exactly: id, leader,
                    // member count, min level, max level, confer type, apply flag.
                    MsgFragmentTeam team = (MsgFragmentTeam)frag;
                    buffer.write(team.TeamId);
                    buffer.writeString(team.Leader);
                    buffer.write(team.MemberCount);
                    buffer.write(team.MinLevel);
                    buffer.write(team.MaxLevel);
                    buffer.write(team.ConferType);
                    buffer.write(team.bHaveApply);
                    break;
                case MsgFragmentType.Guild:
                    MsgFragmentGuild guild = (MsgFragmentGuild)frag;
                    buffer.write(guild.Id);
                    buffer.writeString(guild.Name);
                    buffer.write(guild.Level);
                    break;
                case MsgFragmentType.Hero:
                    MsgFragmentHero hero = (MsgFragmentHero)frag;
                    buffer.write(hero.HeroID);
                    buffer.writeString(hero.Name);
                    break;
            }
        }
    }

    // 从 SerializeTo 写的数据读出消息片段
    public bool RestoreFrom(DataBuffer buffer)
    {
        int count;
        if (!buffer.read(out count))
            return false;
        for (int i = 0; i < count; ++i)
        {
            byte type;
            if (!buffer.read(out type))
                return false;
            string text;
            int id, memberCount, minLevel, maxLevel, conferType, level;
            bool haveApply;
            switch ((MsgFragmentType)type)
            {
                case MsgFragmentType.Text:
                    if (!buffer.readString(out text))
                        return false;
                    AddText(text);
                    break;
                case MsgFragmentType.Sound:
                    if (!buffer.readString(out text))
                        return false;
                    MsgFragmentSound sound = new MsgFragmentSound();
                    sound.Load(text);
                    MsgFragments.Add(sound);
                    break;
                case MsgFragmentType.Team:
                    if (!buffer.read(out id) || !buffer.readString(out text) || !buffer.read(out memberCount)
                        || !buffer.read(out minLevel) || !buffer.read(out maxLevel) || !buffer.read(out conferType)
                        || !buffer.read(out haveApply))
                        return false;
                    AddTeam(id, text, memberCount, minLevel, maxLevel, conferType, haveApply);
                    break;
                case MsgFragmentType.Guild:
                    if (!buffer.read(out id) || !buffer.readString(out text) || !buffer.read(out level))
                        return false;
                    AddGuild(id, text, level);
                    break;
                case MsgFragmentType.Hero:
                    if (!buffer.read(out id) || !buffer.readString(out text))
                        return false;
                    AddHero(id, text);
                    break;
                // Emoji and resource-object entries carry no payload, matching SerializeTo, which
                // writes nothing after their type byte.
                case MsgFragmentType.Emoji:
                    MsgFragments.Add(new MsgFragmentEmoji());
                    break;
                case MsgFragmentType.ResourceObject:
                    MsgFragments.Add(new MsgFragmentResourceObject());
                    break;
                default:
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Joins each fragment's text, appending its indicator char only when it is not a space. Every
    /// fragment shown here returns a space, so nothing is appended. The result is prefixed with the
    /// sender name, "System" for id 0, or a fallback when the name is empty.
    /// </summary>
    public override string ToString()
    {
        string tempString = "";
        char[] indicatorChar = new char[1];
        foreach (tMsgFragment frag in MsgFragments)
        {
            tempString += frag.ToString();
            indicatorChar[0] = frag.GetIndicatorChar();
            if (indicatorChar[0] != ' ')
            {
                tempString += new string(indicatorChar);
            }
        }
        string senderName = (SenderDBId == 0) ? "System" : (string.IsNullOrEmpty(SenderName) ? "未知玩家" : SenderName);
        return string.Format("[{0}] : {1}", senderName, tempString);
    }
}

/// <summary>
/// The order here fixes the byte codes used by SerializeTo and RestoreFrom (Text = 0 up to Hero =
/// 6), so members must not be reordered.
/// </summary>
public enum MsgFragmentType
{
    Text,
    Team,
    ResourceObject,
    Guild,
    Emoji,
    Sound,
    Hero,
    MAX
}

/// <summary>
/// Base for every fragment kind. Each reports its type for serialization and layout, and an
/// indicator char used by ChatMessage.ToString.
/// </summary>
public abstract class tMsgFragment
{
    public abstract MsgFragmentType GetMsgFragmentType();
    public abstract char GetIndicatorChar();
}

public class MsgFragmentText : tMsgFragment
{
    public string Text;
    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.Text;
    }
    public override char GetIndicatorChar()
    {
        return ' ';
    }
    public override string ToString()
    {
        return Text;
    }
    public void Load(string text)
    {
        Text = text;
    }
}

public class MsgFragmentSound : tMsgFragment
{
    public string Voice;
    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.Sound;
    }
    public override char GetIndicatorChar()
    {
        return ' ';
    }
    public override string ToString()
    {
        return Voice;
    }
    public void Load(string voice)
    {
        Voice = voice;
    }
}

/// <summary>
/// Invitation to join a team. ChatWindow shows it as text plus a clickable apply link and checks
/// the player's level against MinLevel and MaxLevel.
/// </summary>
public class MsgFragmentTeam : tMsgFragment
{
    public int TeamId;
    public string Leader;
    public int MemberCount;
    public int MinLevel;
    public int MaxLevel;
    public int ConferType;
    public bool bHaveApply;

    public override MsgFragmentType GetMsgFragmentType()
    { 
        return MsgFragmentType.Team; 
    }
    public override char GetIndicatorChar()
    { 
        return ' '; 
    }
    public void Load(int id, string leader, int memberCount, int minlevel, int maxLevel, int conferType, bool haveApply)
    {
        TeamId = id;
        Leader = leader;
        MemberCount = memberCount;
        MinLevel = minlevel;
        MaxLevel = maxLevel;
        ConferType = conferType;
        bHaveApply = haveApply;
    }

    public override string ToString()
    {
        return string.Format(GameCommon.Translate("队长[u][b]{0}[-][/u]正在喊人，队伍有{1}人，需要等级[u][b]{2}~{3}[-][/u]级的玩家，需要审核入队"), Leader, MemberCount, MinLevel, MaxLevel);
    }
}

public class MsgFragmentResourceObject : tMsgFragment
{
    public RESOURCE_TYPE ResourceType;
    public int ResourceIndex;

    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.ResourceObject;
    }
    public override char GetIndicatorChar()
    {
        return ' ';
    }
    public override string ToString()
    {
        return "resource object";
    }
    public void Load(int id, int index, int count)
    {
    }
}

public class MsgFragmentGuild : tMsgFragment
{
    public int Id;
    public string Name;
    public int Level;
    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.Guild;
    }
    public override char GetIndicatorChar()
    {
        return ' ';
    }
    public void Load(int id, string name, int level)
    {
        Id = id;
        Name = name;
        Level = level;
    }
    public override string ToString()
    {
        return string.Format(GameCommon.Translate("快来加入[u][b]{0}({1})[-][/u]战队"), Name, Level);
    }
}

public class MsgFragmentEmoji : tMsgFragment
{
    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.Emoji;
    }
    public override char GetIndicatorChar()
    {
        return ' ';
    }
    public override string ToString()
    {
        return "emoji";
    }
}

public class MsgFragmentHero : tMsgFragment
{
    public int HeroID;
    public string Name;

    public override MsgFragmentType GetMsgFragmentType()
    {
        return MsgFragmentType.Hero;
    }

    public override char GetIndicatorChar()
    {
        return ' ';
    }

    public void Load(int monsterID, string name)
    {
        HeroID = monsterID;
        Name = name;
    }

    public override string ToString()
    {
        return string.Format(GameCommon.Translate("召唤勇士[u][b]{0}[-][/u]"), Name);
    }
}

/// <summary>
/// Client-side message store shared between the chat windows and the network layer.
/// </summary>
public class Chatter
{
	private static Chatter mInstance;
    /// <summary>
    /// Created on first access. The setter lets callers replace or reset the shared instance.
    /// </summary>
    public static Chatter Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Chatter();
            }
            return mInstance;
        }
        set { mInstance = value; }
    }

	/// <summary>
	/// Per-channel message lists. This stays null until Refresh or MessageAdd_Local creates it.
	/// </summary>
	public Dictionary<CHAT_CHANNEL, List<ChatMessage>> mDicMessages;

    // 最近收到的消息 (聊天小窗显示最新的)
    public LinkedList<ChatMessage> TopMessageList = new LinkedList<ChatMessage>();
    /// <summary>
    /// Cap on TopMessageList; when exceeded, the oldest entries are dropped first.
    /// </summary>
    const int MAX_TOP_MESSAGE_COUNT = 10;

    private Dictionary<ulong, int> mDicUnreadWhisperCount;
    /// <summary>
    /// Number of world-channel messages sent today, set from the login value. ChatWindow adds 1 to
    /// pick the cost tier.
    /// </summary>
    public int mWorldChatCount;
    /// <summary>
    /// When true, ChatWindow shows the cost confirmation before a paid world-channel send. Refresh
    /// sets it back to true.
    /// </summary>
    public bool mbNeedPrompt;

    /// <summary>
    /// Replaces the channel store and unread counts, and resets the world count and prompt flag. It
    /// does not touch TopMessageList.
    /// </summary>
    private void Refresh()
    {
        mDicMessages = new Dictionary<CHAT_CHANNEL, List<ChatMessage>>();
        mDicUnreadWhisperCount = new Dictionary<ulong, int>();
        mWorldChatCount = 0;
        ResetPromptWhenPopUpBox();
    }

    public void ResetPromptWhenPopUpBox()
    {
        mbNeedPrompt = true;
    }

    /// <summary>
    /// Resets the store, then takes the server's world-chat count for today.
    /// </summary>
    public void AfterLogin(int worldchat)
    {
        Refresh();
        mWorldChatCount = worldchat;
    }

	void Awake()
	{
		mInstance = this;
	}
    /// <summary>
    /// Creates the store and the channel's list on demand, then adds the message at the end, so
    /// each list runs oldest to newest.
    /// </summary>
    public ChatMessage MessageAdd_Local(ChatMessage message)
    {
        ChatMessage msg = message;
        CHAT_CHANNEL ch = msg.Channel;
        List<ChatMessage> list;
        if (mDicMessages == null)
        {
            mDicMessages = new Dictionary<CHAT_CHANNEL, List<ChatMessage>>();
        }
        if (!mDicMessages.TryGetValue(ch, out list))
        {
            list = new List<ChatMessage>();
            mDicMessages[ch] = list;
        }
        list.Add(msg);
        return msg;
    }
    // 收到别人的消息: 按发送者信息和 SerializeTo 写的数据建立消息, 放进它的频道
    public ChatMessage MessageReceive(int senderDBID, string senderName, int level, int vipLevel, int channel, int profession, DataBuffer msgData, ulong time, int headIconIndex)
    {
        ChatMessage msg = new ChatMessage((CHAT_CHANNEL)channel, (ulong)senderDBID);
        msg.SenderName = senderName;
        msg.SenderLevel = level;
        msg.SenderVipLevel = vipLevel;
        msg.SenderProfession = (CHAR_PROFESSION)profession;
        msg.SenderGender = UICommon.GetGenderTypeByPrfession(msg.SenderProfession);
        msg.SendTime = time;
        msg.FashionHeadIndex = headIconIndex;
        // If the restore fails, the error is logged but the message is still stored with whatever
        // fragments were read.
        if (!msg.RestoreFrom(msgData))
        {
            LOG.logError("Chat message data restore fail >" + senderName);
        }
        MessageAdd_Local(msg);

        // The newest message goes at the end; the oldest are removed until at most 10 remain.
        TopMessageList.AddLast(msg);
        while (TopMessageList.Count > MAX_TOP_MESSAGE_COUNT)
        {
            TopMessageList.RemoveFirst();
        }
        return msg;
    }

    /// <summary>
    /// Returns a linked-list copy of the channel's messages, or null when the channel has none.
    /// </summary>
    public LinkedList<ChatMessage> GetMessageListOfChannel(CHAT_CHANNEL channel)
    {
        List<ChatMessage> list = GetMessageList(channel);
        return list == null ? null : new LinkedList<ChatMessage>(list);
    }

    // 重新开始游戏时清空
    public void Clear()
    {
        Refresh();
        TopMessageList.Clear();
    }

    /// <summary>
    /// Keeps only the newest count messages by removing from the front. For example, with 130
    /// messages and a count of 100, the first 30 are removed. A channel with no list is left alone.
    /// </summary>
    public void TruncateMessageCountTo(CHAT_CHANNEL channel, int count)
    {
        List<ChatMessage> list;
        if (!mDicMessages.TryGetValue(channel, out list))
        {
            return;
        }

        if (list.Count > count)
        {
            list.RemoveRange(0, list.Count - count);
        }
    }

    public void ClearUnreadCountByDBID(ulong dbid)
    {
        mDicUnreadWhisperCount.Remove(dbid);
    }

    public int GetMessageCount(CHAT_CHANNEL channel)
    {
        List<ChatMessage> messageList = GetMessageList(channel);
        if (messageList != null)
        {
            return messageList.Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns null for a missing channel or an index outside 0 to Count - 1.
    /// </summary>
    public ChatMessage GetMessage(CHAT_CHANNEL channel, int index)
    {
        List<ChatMessage> messageList = GetMessageList(channel);
        if (messageList != null)
        {
            if (index >= 0 && index < messageList.Count)
            {
                return messageList[index];
            }
        }
        return null;
    }

    public List<ChatMessage> GetMessageList(CHAT_CHANNEL channel)
    {
        List<ChatMessage> result;
        mDicMessages.TryGetValue(channel, out result);
        return result;
    }

    // 要发送的消息数据: SerializeTo 写的消息片段
    public DataBuffer MessageSend(ChatMessage message)
    {
        if (message == null)
        {
            return null;
        }
        DataBuffer buffer = new DataBuffer();
        message.SerializeTo(buffer);
        return buffer;
    }

    /// <summary>
    /// Returns the translated display name. System, chat-room and any other channel return an empty
    /// string.
    /// </summary>
    public string ChannelToName(CHAT_CHANNEL channel)
    {
        string text = string.Empty;
        switch (channel)
        {
            case CHAT_CHANNEL.CHAT_NEARBY:
                text = GameCommon.Translate("附近频道");
                break;
            case CHAT_CHANNEL.CHAT_WORLD:
                text = GameCommon.Translate("世界频道");
                break;
            case CHAT_CHANNEL.CHAT_ENLIST:
                text = GameCommon.Translate("喊人频道");
                break;
            case CHAT_CHANNEL.CHAT_GUILD:
                text = GameCommon.Translate("战队频道");
                break;
            case CHAT_CHANNEL.CHAT_TEAM:
                text = GameCommon.Translate("队伍频道");
                break;
            case CHAT_CHANNEL.CHAT_WHISPER:
                text = GameCommon.Translate("私聊");
                break;
            default:
                break;
        }
        return text;
    }
}
