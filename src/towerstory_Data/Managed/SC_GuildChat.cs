/*
 * Turns an incoming guild chat line into a message stored by Chatter, updates the unread badges
 * and refreshes the open chat views. It also shows the text above the sender's character when that
 * character is in the scene. A message is dropped when the player has no guild or the sender is
 * not a known member.
 */
using Logic;
using System;
using UnityEngine;

internal class SC_GuildChat : CEvent
{
	public SC_GuildChat()
	{
	}

	public override bool _DoEvent()
	{
		if (!CharacterGameData.Self.mRoleGuildData.HaveGuild())
		{
			return false;
		}
		int senderId = (int)base.get("ID");
		GuildMemberData memberData = CharacterGameData.Self.mRoleGuildData.GetMemberData(senderId);
		if (memberData == null)
		{
			return false;
		}
		string content = (string)base.get("CONTEXT");
		// Sender details come from local member data, not from the event. The gender value is 1
		// when the profession's hundreds digit is 1 (e.g. 101) and 2 otherwise (e.g. 205).
		ChatMessage chatMessage = new ChatMessage(CHAT_CHANNEL.CHAT_GUILD, (ulong)senderId)
		{
			SenderName = memberData.mName,
			SenderLevel = memberData.mLevel,
			SenderVipLevel = memberData.mVipLevel,
			SenderProfession = (CHAR_PROFESSION)memberData.mProfession,
			SenderGender = (CHAR_GENDER)((memberData.mProfession / 100 == 1 ? 1 : 2)),
			FashionHeadIndex = memberData.mHeadIconIndex
		};
		chatMessage.AddText(content);
		DataBuffer dataBuffer = new DataBuffer();
		try
		{
			chatMessage.SerializeTo(dataBuffer);
			// Rewinds the buffer so MessageReceive reads the serialized message from its start. If
			// serialization throws, the error is logged and nothing is stored or shown.
			dataBuffer.seek(0);
		}
		catch (Exception exception)
		{
			LOG.logError(string.Concat("Error message data serialization : ", exception.Message));
			return false;
		}
		ulong serverTime = (ulong)CommonParam.NowServerTime();
		ChatMessage receivedMessage = Chatter.Instance.MessageReceive(senderId, memberData.mName, memberData.mLevel, memberData.mVipLevel, (int)CHAT_CHANNEL.CHAT_GUILD, memberData.mProfession, dataBuffer, serverTime, memberData.mHeadIconIndex);
		bool hasNewUnread = CharacterGameData.Self.mRoleGuildData.AddUnreadMessageCount();
		if (hasNewUnread)
		{
			MainWindow window = UI.GetWindow("MainWindow") as MainWindow;
			if (window != null && window.IsOpen())
			{
				window.GuildNewIcon();
			}
			MyGuildWindow myGuildWindow = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
			if (myGuildWindow != null && myGuildWindow.IsOpen())
			{
				myGuildWindow.ShowChatButtonNewIcon();
			}
		}
		MyGuildChatInfoWindow myGuildChatInfoWindow = UI.GetWindow("MyGuildChatInfoWindow") as MyGuildChatInfoWindow;
		// Without the guild chat info window, the event itself goes to ChatWindow with CHANNEL
		// set. Otherwise the guild channel is cut to 100 messages before that window redraws.
		if (myGuildChatInfoWindow == null || !myGuildChatInfoWindow.IsOpen())
		{
			base.set("CHANNEL", (int)CHAT_CHANNEL.CHAT_GUILD);
			UI.RunActive("ChatWindow", "GetMessageFromServer", this);
		}
		else
		{
			Chatter.Instance.TruncateMessageCountTo(CHAT_CHANNEL.CHAT_GUILD, 100);
			myGuildChatInfoWindow.RefreshMessage();
		}
		// In town, the small chat window is opened through ChatWindow when it is closed and
		// refreshed when it is open.
		if (GameScene.Self is TownScene)
		{
			ChatSmallWindow chatSmallWindow = UI.GetWindow("ChatSmallWindow") as ChatSmallWindow;
			if (!chatSmallWindow.IsOpen())
			{
				UI.RunActive("ChatWindow", "JudgeOpenChatSmallWindow", true);
			}
			else
			{
				chatSmallWindow.GetMessageFromServer();
			}
		}
		BaseObject baseObject = ObjectManager.Self.FindObjectByDBID(senderId);
		if (baseObject != null && baseObject is RoleObject)
		{
			RoleObject roleObject = baseObject as RoleObject;
			string sayText = receivedMessage.ToString();
			UICommon.CheckSensitiveCharacter(ref sayText);
			roleObject.Say(sayText);
		}
		return true;
	}
}
