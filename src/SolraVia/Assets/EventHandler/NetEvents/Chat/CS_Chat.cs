/*
 * Handles the server's reply to a chat send. On success it adds the pending message to the local
 * chat store, stamps it with the server time, and refreshes the UI that matches the channel. The
 * caller must set mMessageToSend before the reply arrives. A ban code or any other error code
 * shows a top message instead.
 */
using UnityEngine;
using ChatInfo = SC_Chat;
using Logic;

public class CS_Chat : tNetEvent
{
    /// <summary>
    /// Passed to MessageAdd_Local on success; the returned message is the one that gets timestamped
    /// and displayed.
    /// </summary>
    public ChatMessage mMessageToSend;

    public CS_Chat()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mMessageToSend = null;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE recvResult = (ERROR_CODE)((int)respEvent.get("RESULT"));
        if (recvResult == ERROR_CODE.ERROR_NONE)
        {
            if (mMessageToSend == null)
            {
                LOG.logError("ChatMessage is null");
                return;
            }
            ChatMessage msgAdded = Chatter.Instance.MessageAdd_Local(mMessageToSend);
            msgAdded.SendTime = (ulong)respEvent.get("TIME");
            // The channel is read from this request's own fields, not from the response, so it
            // must be set when the event is sent.
            int tempChannel = (int)this.get("CHANNEL");
            CHAT_CHANNEL chatChannel = (CHAT_CHANNEL)tempChannel;
            if (chatChannel == CHAT_CHANNEL.CHAT_WHISPER)
            {
                UI.RunActive("FriendChatWindow", "SendMessageSuccess", msgAdded);
            }
            else if (chatChannel == CHAT_CHANNEL.CHAT_ENLIST)
            {
                UI.ShowTopMessage(GameCommon.Translate("喊人成功"));
                // Caps enlist history at 100 messages after each successful send.
                Chatter.Instance.TruncateMessageCountTo(CHAT_CHANNEL.CHAT_ENLIST, 100);
            }
            else if (chatChannel == CHAT_CHANNEL.CHAT_GUILD)
            {
                MyGuildChatInfoWindow mgciw = UI.GetWindow("MyGuildChatInfoWindow") as MyGuildChatInfoWindow;
                if (mgciw != null && mgciw.IsOpen())
                {
                    Chatter.Instance.TruncateMessageCountTo(CHAT_CHANNEL.CHAT_GUILD, 100);
                    mgciw.RefreshMessage();
                }
                else
                {
                    UI.RunActive("ChatWindow", "SendMessageSuccessResult", tempChannel);
                }
            }
                
            else
            {
                UI.RunActive("ChatWindow", "SendMessageSuccessResult", tempChannel);
            }
            
            // Enlist sends are not echoed by the player character; every other channel is spoken
            // via Say.
            if (tempChannel != (int)CHAT_CHANNEL.CHAT_ENLIST)
            {
                Character.Self.Say(msgAdded.ToString());
            }

            if (chatChannel == CHAT_CHANNEL.CHAT_WORLD)
            {
                // Only world-channel replies read WORLD_CHAT into the world chat count.
                Chatter.Instance.mWorldChatCount = (int)respEvent.get("WORLD_CHAT");
            }
        }
        else if (recvResult == ERROR_CODE.ERROR_CHAT_BAN)
        {
            UI.ShowTopMessage(GameCommon.Translate("你已被禁言"));
        }
        else
        {
            UI.ShowTopMessage(recvResult);
        }
    }
}
