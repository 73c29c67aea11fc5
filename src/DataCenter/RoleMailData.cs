/*
 * Holds the data for one mail: text fields, type, receive time, read flag, rank and optional
 * attachment rewards with extra data.
 */
using System.Collections.Generic;

public class MailStruct
{
	public int mID = 0;
	public string mTitle = "";
	public string mInfo = "";
	public string mPlayerName = "";
	public int mType = 0;
	public int mReceiveTime = 0;
	public bool mHaveRead = false;
	public int rank = 0;
	public bool mHaveAccessory = false;
	public List<ResourceReward> mAccessoryList = null;
	public NiceData mExtraData = null;
}
