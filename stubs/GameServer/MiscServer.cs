// Stands in for the game server's answers to the small windows: the announcements sent with the partition list
// (AnnouncementWindow), the gift keys (CdKeyWindow) and the renaming of a role (ChangePlayerNameWindow)
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public MiscServer mMiscServer = null;

    partial void RegisterMiscServer()
    {
        mMiscServer = new MiscServer(this);
    }
}

public class MiscServer
{
    // ItemConfig's rename card (ITEM_TYPE.ITEM_CHANGE_NAME_CARD): a new role carries one (GameServer.txt)
    public const int CHANGE_NAME_CARD_INDEX = 1001;

    GameServer mServer;
    // the announcements that the login server hands out with the partition list
    NiceTable mAnnouncementTable = new NiceTable();
    // the gift keys that the server holds, each to be used once: key -> used, and the gift of each, mailed to the role
    // that uses it (RESOURCE_TYPE, index, count, ...)
    Dictionary<string, bool> mCdKeyMap = new Dictionary<string, bool>();
    Dictionary<string, int[]> mCdKeyGiftMap = new Dictionary<string, int[]>();

    public MiscServer(GameServer server)
    {
        mServer = server;
        string[] fields = { "INDEX", "HEAD_TITLE", "ANOUNCE_DATE", "ANOUNCE_TIME", "END_DATE", "END_TIME", "CONTENT" };
        for (int i = 0; i < fields.Length; i++)
        {
            mAnnouncementTable.SetField(fields[i], i == 0 ? FIELD_TYPE.FIELD_INT : FIELD_TYPE.FIELD_STRING, i);
        }
        // the client weighs an announcement's dates against its server clock, which counts from 1970 until the game
        // server's login sets it (CommonParam.NowServerTime): a standing announcement runs from then
        AddAnnouncement(1, "欢迎来到游戏", "1970-01-01", "00:00:00", "2099-12-31", "23:59:59", "欢迎来到本地服务器\\n祝您游戏愉快");
        mCdKeyMap["GIFT2026"] = false;
        mCdKeyMap["WELCOME8"] = false;
        mCdKeyGiftMap["GIFT2026"] = new int[] { (int)RESOURCE_TYPE.RESOURCE_DIAMOND, 0, 100, (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, 20000 };
        mCdKeyGiftMap["WELCOME8"] = new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, 8888, (int)RESOURCE_TYPE.RESOURCE_ITEM, PetServer.APPLE_INDEX, 8 };

        server.Register("CL_RequestServerInfo", SendAnnouncements);
        server.Register("CS_UseCDKey", UseCdKey);
        server.Register("CS_UseChangeNameItem", UseChangeNameItem);
    }

    void AddAnnouncement(int index, string title, string date, string time, string endDate, string endTime, string content)
    {
        DataRecord record = mAnnouncementTable.CreateRecord(index);
        record.set("HEAD_TITLE", title);
        record.set("ANOUNCE_DATE", date);
        record.set("ANOUNCE_TIME", time);
        record.set("END_DATE", endDate);
        record.set("END_TIME", endTime);
        record.set("CONTENT", content);
    }

    // ANNO_DATA: the announcement table, beside the partition list
    void SendAnnouncements(GameClientNet client, tEvent request, tEvent resp)
    {
        if (mAnnouncementTable.GetRecordCount() > 0)
        {
            DataBuffer data = new DataBuffer(1024);
            mAnnouncementTable.serialize(ref data);
            resp.set("ANNO_DATA", data);
        }
    }

    // CDKEY: a key the server holds and nobody used yet; its gift comes to the playing role by mail
    void UseCdKey(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        string key = (string)request.get("CDKEY");
        bool used;
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (key == null || !mCdKeyMap.TryGetValue(key, out used))
        {
            result = ERROR_CODE.ERROR_INVALID_CDKEY;
        }
        else if (used)
        {
            result = ERROR_CODE.ERROR_CDKEY_ALREADY_USED;
        }
        else
        {
            mCdKeyMap[key] = true;
            LOG.log("Cd key used > " + key);
            mServer.mMailServer.SendMail(role, MailServer.AWARD_MAIL, mCdKeyGiftMap[key]);
        }
        resp.set("RESULT", (int)result);
    }

    // NAME: the playing role, with a rename card, takes a name that no role has; the card is used up (SC_RemoveItem)
    void UseChangeNameItem(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        string name = (string)request["NAME"];
        DataRecord card = role == null ? null : role.mItemTable.GetRecord(CHANGE_NAME_CARD_INDEX);
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null)
        {
            result = ERROR_CODE.ERROR_ROLE_NOTEXIST;
        }
        else if (mServer.mRoleServer.FindRole(name) != null)
        {
            result = ERROR_CODE.ERROR_NAME_EXIST;
        }
        else if (card == null || (int)card["ITEM_NUM"] <= 0)
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
        }
        else
        {
            LOG.log("Role renamed > " + role.mName + " -> " + name);
            role.mName = name;
            card.set("ITEM_NUM", (int)card["ITEM_NUM"] - 1);
            tEvent remove = mServer.mEventCenter.StartDefaultEvent("SC_RemoveItem");
            remove.set("ITEM_INDEX", CHANGE_NAME_CARD_INDEX);
            remove.set("NUM", 1);
            client.mAfterAnswerList.Add(remove);
        }
        resp.set("RESULT", (int)result);
    }
}
