// Stands in for the game server's mail: each role's mailbox kept in memory; the other job families send a role a mail
// (an award, a friend's gift) with SendMail, and the client reads, takes the items of and deletes its mails
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public MailServer mMailServer = null;

    partial void RegisterMailServer()
    {
        mMailServer = new MailServer(this);
    }
}

// a mail in a role's mailbox: READ once opened or its items taken; at most 4 items (MailData.UpdateDataFromServer)
public class ServerMail
{
    public int mID;
    public string mTitle;
    public string mInfo;
    public string mSender;
    // 0: from the game (MailConfig), else from a player
    public int mType;
    public long mTime;
    public bool mRead;
    public List<ResourceReward> mItemList = new List<ResourceReward>();
}

public partial class ServerRole
{
    public List<ServerMail> mMailList = new List<ServerMail>();
    // the flowers its friends sent it (FriendServer)
    public int mFlowerPoint;
}

public class MailServer
{
    public const int MAX_MAIL_ITEM = 4;
    // MailConfig's mails: an award, a friend's flower ({0}: the friend's name)
    public const int AWARD_MAIL = 13001;
    public const int FLOWER_MAIL = 13002;
    static readonly string[] MAIL_FIELDS = { "ID", "TITLE", "INFO", "SENDER", "TYPE", "TIME", "READ" };

    GameServer mServer;
    int mLastMailID = 0;

    public MailServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestRoleData", MailCount);
        server.Register("CS_RequestMailList", MailList);
        server.Register("CS_ReadedMail", ReadMail);
        server.Register("CS_SaveItemFromMail", SaveItemFromMail);
        server.Register("CS_DeleteMail", DeleteMail);
    }

    // the game's mail of MailConfig's row (TITLE, INFO, SENDER), with the items: RESOURCE_TYPE, index, count, ...
    public ServerMail SendMail(ServerRole role, int mailIndex, params int[] items)
    {
        DataRecord config = DataCenter.mMailConfig.GetRecord(mailIndex);
        return SendMail(role, (string)config["TITLE"], (string)config["INFO"], (string)config["SENDER"], 0, items);
    }

    // puts the mail in the role's mailbox and tells its client how many mails it has not read (SC_NotifyMailNum)
    public ServerMail SendMail(ServerRole role, string title, string info, string sender, int type, params int[] items)
    {
        ServerMail mail = new ServerMail();
        mail.mID = ++mLastMailID;
        mail.mTitle = title;
        mail.mInfo = info;
        mail.mSender = sender;
        mail.mType = type;
        mail.mTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        for (int i = 0; i + 2 < items.Length && mail.mItemList.Count < MAX_MAIL_ITEM; i += 3)
        {
            mail.mItemList.Add(new ResourceReward(items[i + 1], items[i], items[i + 2]));
        }
        role.mMailList.Add(mail);
        LOG.log("Mail sent > " + role.mName + ": " + title);

        tEvent notify = mServer.mEventCenter.StartDefaultEvent("SC_NotifyMailNum");
        notify.set("NUM", role.mMailList.FindAll(x => !x.mRead).Count);
        mServer.mRoleServer.Send(role, notify);
        return mail;
    }

    // the role gets the resource: gold, diamonds and experience (SC_CharSelf), flowers, or items to its bag (SC_AddItem)
    public void AddResource(ServerRole role, ResourceReward reward)
    {
        switch ((RESOURCE_TYPE)reward.mRewardType)
        {
            case RESOURCE_TYPE.RESOURCE_GOLD:
                role.mGold += reward.mRewardCount;
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                role.mDiamond += reward.mRewardCount;
                break;
            case RESOURCE_TYPE.RESOURCE_EXP:
                mServer.mRoleServer.AddExp(role, reward.mRewardCount);
                break;
            case RESOURCE_TYPE.RESOURCE_FLOWER:
                role.mFlowerPoint += reward.mRewardCount;
                return;
            default:
                mServer.mRoleServer.AddItem(role, reward.mRewardID, reward.mRewardCount);
                return;
        }
        mServer.mRoleServer.SendRoleChanged(role);
    }

    // PUBLIC_DATA's MAIL_COUNT and UNREAD_MAIL_COUNT of the role entering the game
    void MailCount(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceData publicData = resp.getNice("PUBLIC_DATA");
        if (role != null && publicData != null)
        {
            publicData.set("MAIL_COUNT", role.mMailList.Count);
            publicData.set("UNREAD_MAIL_COUNT", role.mMailList.FindAll(x => !x.mRead).Count);
        }
    }

    ServerMail FindMail(ServerRole role, int id)
    {
        return role == null ? null : role.mMailList.Find(x => x.mID == id);
    }

    // the mail ids of a request's int array (DataBuffer.writeIntArray)
    static int[] ReadMailIDs(tEvent request, string key)
    {
        int[] ids;
        DataBuffer data = request.getData(key);
        if (data == null || !data.seek(0) || !data.readIntArray(out ids))
        {
            return new int[0];
        }
        return ids;
    }

    // RESULT and MAIL_LIST: a record per mail, with ITEM_TYPE_i, ITEM_ID_i and ITEM_COUNT_i of its items
    void MailList(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_ROLE_NOTEXIST);
            return;
        }
        NiceTable mailTable = new NiceTable();
        int field = 0;
        foreach (string name in MAIL_FIELDS)
        {
            mailTable.SetField(name, name == "TITLE" || name == "INFO" || name == "SENDER" ? FIELD_TYPE.FIELD_STRING : FIELD_TYPE.FIELD_INT, field++);
        }
        for (int i = 1; i <= MAX_MAIL_ITEM; i++)
        {
            mailTable.SetField("ITEM_TYPE_" + i, FIELD_TYPE.FIELD_INT, field++);
            mailTable.SetField("ITEM_ID_" + i, FIELD_TYPE.FIELD_INT, field++);
            mailTable.SetField("ITEM_COUNT_" + i, FIELD_TYPE.FIELD_INT, field++);
        }
        foreach (ServerMail mail in role.mMailList)
        {
            DataRecord record = mailTable.CreateRecord(mail.mID);
            record.set("TITLE", mail.mTitle);
            record.set("INFO", mail.mInfo);
            record.set("SENDER", mail.mSender);
            record.set("TYPE", mail.mType);
            record.set("TIME", (int)mail.mTime);
            record.set("READ", mail.mRead ? 1 : 0);
            for (int i = 0; i < mail.mItemList.Count; i++)
            {
                record.set("ITEM_TYPE_" + (i + 1), mail.mItemList[i].mRewardType);
                record.set("ITEM_ID_" + (i + 1), mail.mItemList[i].mRewardID);
                record.set("ITEM_COUNT_" + (i + 1), mail.mItemList[i].mRewardCount);
            }
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("MAIL_LIST", mailTable);
    }

    // MAIL_ID: a mail of the role, read
    void ReadMail(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerMail mail = FindMail(mServer.mRoleServer.GetPlayingRole(client), (int)request["MAIL_ID"]);
        if (mail == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MAIL_NO_MAIL);
            return;
        }
        mail.mRead = true;
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
    }

    // MAIL_LIST: the mails whose items the role takes; each is read after; RESULT_TABLE: RESOURCE_TYPE, RESOURCE_ID
    // and RESOURCE_COUNT of each item taken
    void SaveItemFromMail(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        NiceTable resultTable = new NiceTable();
        resultTable.SetField("RESOURCE_TYPE", FIELD_TYPE.FIELD_INT, 0);
        resultTable.SetField("RESOURCE_ID", FIELD_TYPE.FIELD_INT, 1);
        resultTable.SetField("RESOURCE_COUNT", FIELD_TYPE.FIELD_INT, 2);
        foreach (int id in ReadMailIDs(request, "MAIL_LIST"))
        {
            ServerMail mail = FindMail(role, id);
            if (mail == null || mail.mRead)
            {
                continue;
            }
            foreach (ResourceReward item in mail.mItemList)
            {
                AddResource(role, item);
                DataRecord record = resultTable.CreateRecord(resultTable.GetRecordCount() + 1);
                record.set("RESOURCE_TYPE", item.mRewardType);
                record.set("RESOURCE_ID", item.mRewardID);
                record.set("RESOURCE_COUNT", item.mRewardCount);
            }
            mail.mRead = true;
        }
        if (resultTable.GetRecordCount() == 0)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_MAIL_NO_MAIL);
            return;
        }
        resp.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        resp.set("RESULT_TABLE", resultTable);
    }

    // DELETE_LIST: the mails the role deletes; one whose items are still there stays
    void DeleteMail(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        int deleted = 0;
        foreach (int id in ReadMailIDs(request, "DELETE_LIST"))
        {
            ServerMail mail = FindMail(role, id);
            if (mail != null && (mail.mRead || mail.mItemList.Count == 0))
            {
                role.mMailList.Remove(mail);
                ++deleted;
            }
        }
        resp.set("RESULT", (int)(deleted > 0 ? ERROR_CODE.ERROR_NONE : ERROR_CODE.ERROR_MAIL_NO_MAIL));
    }
}
