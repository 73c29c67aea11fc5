/*
 * Builds the mail list from the server's MAIL_LIST table, newest first by receive time, and keeps
 * HaveUnReadMail true while any mail is unread. The UI can replace the list through WriteBack.
 */
using System.Collections.Generic;

/// <summary>
/// 玩家的邮件数据
/// </summary>
public class MailData : object
{
	private List<MailStruct> mMailList = new List<MailStruct>();

	//是否有未读邮件
	public bool HaveUnReadMail = false;

	public MailData()
	{
	}

	/// <summary>
	/// 按服务器数据更新邮件
	/// </summary>
	public void UpdateDataFromServer(Logic.tEvent evt)
	{
		// Built aside and swapped in whole, so a missing table leaves an empty list.
		List<MailStruct> tempList = new List<MailStruct>();
		DataTable.NiceTable serverDataTable = evt.getTable("MAIL_LIST");
		if (serverDataTable != null)
		{
			foreach (KeyValuePair<int, DataTable.DataRecord> kvp in serverDataTable.GetAllRecord())
			{
				DataTable.DataRecord record = kvp.Value;
				if (record == null)
					continue;

				MailStruct mail = new MailStruct();
				mail.mID = record.getInt("ID");
				mail.mTitle = record.getString("TITLE");
				mail.mInfo = record.getString("INFO");
				mail.mPlayerName = record.getString("SENDER");
				mail.mType = record.getInt("TYPE");
				mail.mReceiveTime = record.getInt("TIME");
				mail.mHaveRead = record.getInt("READ") != 0;

				//附件 最多4个
				mail.mAccessoryList = new List<ResourceReward>();
				// There are four attachment columns. A slot with a count of 0 or below is skipped,
				// so counts 0, 3, 0, 1 give two attachments.
				for (int i = 1; i <= 4; i++)
				{
					int count = record.getInt("ITEM_COUNT_" + i.ToString());
					if (count > 0)
					{
						mail.mAccessoryList.Add(new ResourceReward(record.getInt("ITEM_ID_" + i.ToString()), record.getInt("ITEM_TYPE_" + i.ToString()), count));
					}
				}
				mail.mHaveAccessory = mail.mAccessoryList.Count > 0;
				tempList.Add(mail);
			}
		}

		//新邮件在前
		tempList.Sort((MailStruct a, MailStruct b) => { return b.mReceiveTime.CompareTo(a.mReceiveTime); });
		mMailList = tempList;
		HaveUnReadMail = mMailList.Exists((x) => { return !x.mHaveRead; });
	}

	/// <summary>
	/// 邮件列表
	/// </summary>
	public List<MailStruct> MailList
	{
		get { return mMailList; }
	}

	/// <summary>
	/// 附件还没收取的邮件数
	/// </summary>
	public int UnRecieveMailCount()
	{
		// Counts mails that have attachments and are still unread.
		return mMailList.FindAll((x) => { return x.mHaveAccessory && !x.mHaveRead; }).Count;
	}

	/// <summary>
	/// 回写界面上的邮件数据
	/// </summary>
	public void WriteBack(List<MailStruct> mailList)
	{
		// Takes a new list, so later changes to the caller's list don't change which mails are
		// held. The order is kept as given and is not sorted again.
		mMailList = new List<MailStruct>(mailList);
		HaveUnReadMail = mMailList.Exists((x) => { return !x.mHaveRead; });
	}
}
