using System;
using System.Collections.Generic;
using System.Linq;
using Logic;
using UnityEngine;

/// <summary>
/// Makes a monster speak a line picked at random from the chat group the server names.
/// </summary>
public class SC_SyncSay : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("ID");
        int chatId = get("CHAT_ID");
        BaseObject obj = ObjectManager.Self.GetObject(i_id);

        if (obj != null && (obj as GameMonster) != null)
        {
            GameMonster m = obj as GameMonster;
            var configId = GetRandCofigIdFromChatId(chatId);
            string chat = (string)DataCenter.mMonsterChat.GetData(configId, "CHAT_TEXT");
            if (chat != string.Empty)
                m.Say(chat);
        }
        return true;
    }
    /// <summary>
    /// Returns 0 for an unknown or empty group. With one entry it returns that entry; otherwise
    /// Random.Range picks an index from 0 up to count minus 1, since its int upper bound is
    /// exclusive. Example: three ids give index 0, 1 or 2.
    /// </summary>
    private int GetRandCofigIdFromChatId(int chatId)
    {
        if (!DataCenter.mMonsterChatGroups.ContainsKey(chatId))
            return 0;

        List<int> mGroupChatIds = DataCenter.mMonsterChatGroups[chatId];

        if (mGroupChatIds == null || mGroupChatIds.Count <= 0)
            return 0;

        int count = mGroupChatIds.Count;
        if (count > 1)
            count = UnityEngine.Random.Range(0, count);
        else
            count = 0;

        return mGroupChatIds[count];
    }
};
