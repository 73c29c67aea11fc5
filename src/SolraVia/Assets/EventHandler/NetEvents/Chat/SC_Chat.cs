/*
 * Handles another player's chat message. It rewinds the MSG buffer and has Chatter build a
 * ChatMessage from the sender fields. Whispers get their target id and go to FriendChatWindow when
 * that window exists; other channels reach ChatWindow's GetMessageFromServer with this event. An
 * open ChatSmallWindow is then told to refresh.
 */
using Logic;

/// <summary>
/// 服务器转来的别人的聊天消息
/// ID NAME LEVEL VIP_LEVEL OCCUPATION HEAD 发送者, CHANNEL 频道, MSG 内容 (ChatMessage.SerializeTo 写的消息片段), TIME 发送时间, TARGET_ID 私聊对象
/// </summary>
public class SC_Chat : CEvent
{
    public override bool _DoEvent()
    {
        int senderID = (int)get("ID");
        int channel = (int)get("CHANNEL");

        DataBuffer buffer = getData("MSG");
        // Rewound so parsing reads the message from its first byte.
        buffer.seek(0);

        ChatMessage msg = Chatter.Instance.MessageReceive(senderID, (string)get("NAME"), (int)get("LEVEL"), (int)get("VIP_LEVEL"),
            channel, (int)get("OCCUPATION"), buffer, (ulong)get("TIME"), (int)get("HEAD"));

        if (msg.Channel == CHAT_CHANNEL.CHAT_WHISPER)
        {
            // TARGET_ID is read as int, then widened to ulong.
            msg.TargetDBID = (ulong)(int)get("TARGET_ID");
            // 好友窗口关着时也记下最近联系人
            FriendChatWindow friendChatWindow = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
            if (friendChatWindow != null)
            {
                friendChatWindow.GetMessageFromServer(msg);
            }
        }
        else
        {
            UI.RunActive("ChatWindow", "GetMessageFromServer", this);
        }

        ChatSmallWindow smallWindow = UI.GetWindow("ChatSmallWindow") as ChatSmallWindow;
        if (smallWindow != null && smallWindow.IsOpen())
        {
            smallWindow.GetMessageFromServer();
        }
        return true;
    }
}
