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
		int num = (int)base.get("ID");
		GuildMemberData memberData = CharacterGameData.Self.mRoleGuildData.GetMemberData(num);
		if (memberData == null)
		{
			return false;
		}
		string str = (string)base.get("CONTEXT");
		ChatMessage chatMessage = new ChatMessage(CHAT_CHANNEL.CHAT_GUILD, (ulong)num)
		{
			SenderName = memberData.mName,
			SenderLevel = memberData.mLevel,
			SenderVipLevel = memberData.mVipLevel,
			SenderProfession = (CHAR_PROFESSION)memberData.mProfession,
			SenderGender = (CHAR_GENDER)((memberData.mProfession / 100 == 1 ? 1 : 2)),
			FashionHeadIndex = memberData.mHeadIconIndex
		};
		chatMessage.AddText(str);
		DataBuffer dataBuffer = new DataBuffer();
		try
		{
			chatMessage.SerializeTo(dataBuffer);
			dataBuffer.seek(0);
		}
		catch (Exception exception)
		{
			LOG.logError(string.Concat("Error message data serialization : ", exception.Message));
			return false;
		}
		ulong num1 = (ulong)CommonParam.NowServerTime();
		ChatMessage chatMessage1 = Chatter.Instance.MessageReceive(num, memberData.mName, memberData.mLevel, memberData.mVipLevel, (int)CHAT_CHANNEL.CHAT_GUILD, memberData.mProfession, dataBuffer, num1, memberData.mHeadIconIndex);
		bool flag = CharacterGameData.Self.mRoleGuildData.AddUnreadMessageCount();
		if (flag)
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
		if (GameScene.Self is TownScene)
		{
			ChatSmallWindow window1 = UI.GetWindow("ChatSmallWindow") as ChatSmallWindow;
			if (!window1.IsOpen())
			{
				UI.RunActive("ChatWindow", "JudgeOpenChatSmallWindow", true);
			}
			else
			{
				window1.GetMessageFromServer();
			}
		}
		BaseObject baseObject = ObjectManager.Self.FindObjectByDBID(num);
		if (baseObject != null && baseObject is RoleObject)
		{
			RoleObject roleObject = baseObject as RoleObject;
			string str1 = chatMessage1.ToString();
			UICommon.CheckSensitiveCharacter(ref str1);
			roleObject.Say(str1);
		}
		return true;
	}
}
