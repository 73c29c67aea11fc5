/*
 * Drives a three-tab social window (recent contacts, friends, mailbox). It copies data from
 * CharacterGameData into local lists, draws them into NGUI grids, and sends whisper chat plus mail
 * read, collect and delete requests. Opening the window or switching tabs sets mBarType and calls
 * GetDataList. The recent tab rebuilds at once; the friend and mail tabs first request a list from
 * the server and rebuild in the response callback. The rebuild in UpdateDataAndUI clears state,
 * keeps the current selections, refills the list for the active tab, then UpdateUI draws the left
 * list and the selected item's right panel. Chat and login callbacks edit the recent list and
 * write it back, and closing the window saves up to ten recent contacts to a per-account binary
 * file.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DataTable;

/// <summary>
/// Init registers each handler by its method name as a string, so a public handler renamed here no
/// longer receives its button event.
/// </summary>
public class FriendChatWindow : tWindow
{
    /// <summary>
    /// The numeric values match the int passed to Open, so Open(2) lands on the friend tab.
    /// </summary>
    private enum FRIEND_WIN_BAR
    {
        eRECENTLY = 1,
        eFRIEND = 2,
        eMAIL = 3,
    }
    
    /// <summary>
    /// These three lists are the window's working copies. They are cleared by Reset, refilled by
    /// _GetDataList for the active tab only, and written back to CharacterGameData.
    /// </summary>
    List<PlayerBasicInfo> mFriendList = new List<PlayerBasicInfo>();
    List<SingleRecentData> mRecentList = new List<SingleRecentData>();
    List<MailStruct> mMailList = new List<MailStruct>();
    FRIEND_WIN_BAR mBarType = FRIEND_WIN_BAR.eRECENTLY;
    /// <summary>
    /// These hold the selected friend, recent contact and mail. UpdateDataAndUI saves and restores
    /// them around Reset, and the GetCur methods re-resolve them by ID against the fresh lists.
    /// </summary>
    PlayerBasicInfo mCurF = null;
    PlayerBasicInfo mCurR = null;
    MailStruct mCurM = null;
    /// <summary>
    /// Scratch list of distinct player IDs, used only to size the recent grid in UpdateRecentLeft.
    /// </summary>
    List<ulong> curPlayerList = new List<ulong>();
    /// <summary>
    /// These maps link each data item to its row widget. They are refilled whenever a left list is
    /// redrawn and are scanned by the Selected methods to highlight one row and unhighlight the
    /// rest.
    /// </summary>
    Dictionary<SingleRecentData, RecentItemSlot> mRecentItemSlotMap = new Dictionary<SingleRecentData, RecentItemSlot>();
    Dictionary<PlayerBasicInfo, FriendItemSlot> mFriendItemSlotMap = new Dictionary<PlayerBasicInfo, FriendItemSlot>();
    Dictionary<MailStruct, MailItemSlot> mMailItemSlotMap = new Dictionary<MailStruct, MailItemSlot>();
    /// <summary>
    /// When set, the next recent-tab rebuild moves this player to the top of the recent list,
    /// selects them, and then clears the field, so it takes effect once.
    /// </summary>
    public PlayerBasicInfo mStranger = null;
    /// <summary>
    /// Snapshot of the whisper channel taken by GetWhisperChatRecord. Reset sets it to null, so it
    /// must be fetched again before a right panel is drawn.
    /// </summary>
    LinkedList<ChatMessage> mWhisperChatRecord;
    /// <summary>
    /// Set only when the mail tab is entered from another tab. CheckUnRecieveMail clears it after
    /// prompting, so the prompt shows once per entry.
    /// </summary>
    bool mNeedCheckUnRecieveMail;

    /// <summary>
    /// The notification time, the last request time and mThrottle together limit how often new-mail
    /// notifications turn into CS_RequestMailList calls.
    /// </summary>
    DateTime mLastNewMailNotifyTime;
    DateTime mLastReqeustMailListTime;
    int mThrottle = 0;
    bool mHaveNewMail;

    /// <summary>
    /// These yield instructions are created once and reused by the mail-request coroutine, so no
    /// new wait object is allocated on each loop.
    /// </summary>
    WaitForEndOfFrame mTeamp_WaitForEndOfFrame = new WaitForEndOfFrame();
    WaitForSeconds mTemp_WaforOneSeconds = new WaitForSeconds(1f);

    public FriendChatWindow()
        : base()
    {

    }

    public override void Init()
    {
        // Each event name is tied to a handler; the three toggle events switch tabs.
        Logic.EventCenter.StaticRegister("Button_friend_chat_window_toggle_recently_contact", new WindowEventFactory(this, "ToggleRecentlyContactBtn"));
        Logic.EventCenter.StaticRegister("Button_friend_chat_window_toggle_friend", new WindowEventFactory(this, "ToggleFriendBtn"));
        Logic.EventCenter.StaticRegister("Button_friend_chat_window_toggle_mailbox", new WindowEventFactory(this, "ToggleMailBtn"));

        Logic.EventCenter.StaticRegister("Button_common_down_add_friend", new WindowEventFactory(this, "AddFriendBtn"));
        Logic.EventCenter.StaticRegister("Button_common_down_apply_list", new WindowEventFactory(this, "ApplyListBtn"));
        Logic.EventCenter.StaticRegister("Button_common_down_voice", new WindowEventFactory(this, "VoiceBtn"));
        Logic.EventCenter.StaticRegister("Button_common_down_send", new WindowEventFactory(this, "SendBtn"));

        Logic.EventCenter.StaticRegister("Button_recent_left_slot_bg", new WindowEventFactory(this, "RItemClick"));
        Logic.EventCenter.StaticRegister("Button_friend_left_slot_bg", new WindowEventFactory(this, "FItemClick"));
        Logic.EventCenter.StaticRegister("Button_mail_left_slot_bg", new WindowEventFactory(this, "MItemClick"));

        Logic.EventCenter.StaticRegister("Button_friend_left_slot_icon_btn", new WindowEventFactory(this, "ClickHeadFriend"));
        Logic.EventCenter.StaticRegister("Button_recent_left_slot_icon_btn", new WindowEventFactory(this, "ClickHeadRecent"));

        Logic.EventCenter.StaticRegister("Button_mail_left_recieve_btn", new WindowEventFactory(this, "OneKeyReceiveAccessory"));
        Logic.EventCenter.StaticRegister("Button_mail_left_delete_btn", new WindowEventFactory(this, "DeleteHaveRead"));

        Logic.EventCenter.StaticRegister("Button_mail_right_recieve_btn", new WindowEventFactory(this, "ReceiveMailAccessory"));
        Logic.EventCenter.StaticRegister("Button_mail_right_delete_btn", new WindowEventFactory(this, "DeleteMail"));
    }

    /// <summary>
    /// The param must be a boxed int holding the tab number; a value of zero or less keeps the tab
    /// last used.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);

        // Makes the close button go through CloseWinBtn, so the data write-back and save also run
        // when the window is closed that way.
        CloseWinButton();

        PlayTweenAlphaAnim("win_mask");
        PlayTweenScaleAnim(mWinPrefabName);

        try
        {
            // The unboxing cast throws for null or a non-int param. The catch then logs the error
            // and closes the window instead of showing stale data.
            int toTab = (int)param;
            if (toTab > 0)
                mBarType = (FRIEND_WIN_BAR)toTab;
        }
        catch (Exception e)
        {
            LOG.logError("Error message data received : " + e.Message);
            CloseWinBtn(null);
            return;
        }

        // Loading is deferred to GetDataList, so the friend and mail tabs draw only after their
        // server response arrives.
        GetDataList();
    }

    private void CloseWinButton()
    {
        UIButtonClose ubC = GetComponent<UIButtonClose>("close_friend_chat_window_btn");
        if (ubC != null)
        {
            ubC.mCloseHandle = () =>
            {
                CloseWinBtn(null);
            };
        }
    }

    /// <summary>
    /// The recent tab uses data already held on the client and redraws at once. The friend and mail
    /// tabs send a request, and their callbacks call UpdateDataAndUI if the window is still open.
    /// </summary>
    void GetDataList()
    {
        if (mBarType == FRIEND_WIN_BAR.eRECENTLY)
        {
            UpdateDataAndUI();
        }
        else if (mBarType == FRIEND_WIN_BAR.eFRIEND)
        {
            RequestFriendList();
        }
        else if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            RequestMailList();
        }
    }

    /// <summary>
    /// Reset clears the selections along with the lists. They are copied first and put back, so the
    /// GetCur methods can keep the same contact or mail selected when its ID is still present.
    /// </summary>
    public void UpdateDataAndUI()
    {
        PlayerBasicInfo lastF = mCurF;
        PlayerBasicInfo lastR = mCurR;
        MailStruct lastM = mCurM;
        Reset();
        mCurF = lastF;
        mCurR = lastR;
        mCurM = lastM;
        _GetDataList();
        UpdateUI();
    }

    /// <summary>
    /// Does nothing when the window is closed, which lets network callbacks call it at any time.
    /// Otherwise it refreshes the red points, friend count and tab highlight, then draws the active
    /// tab.
    /// </summary>
    void UpdateUI()
    {
        if (!IsOpen())
        {
            return;
        }

        HaveApplyCharRedPoint();
        HaveUnReadMailRedPoint();
        SetFriendCount();
        SetToggleTrue();

        if (mBarType == FRIEND_WIN_BAR.eRECENTLY)
        {
            // The whisper snapshot must be taken before the right panel is drawn, because
            // CheckHaveRecord filters it for the selected player.
            GetWhisperChatRecord();

            UpdateRecentLeft();
            SelectedOneRecent(mCurR);
        }
        else if (mBarType == FRIEND_WIN_BAR.eFRIEND)
        {
            GetWhisperChatRecord();

            UpdateFriendLeft();
            SelectedOneFriend(mCurF);
        }
        else if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            // The unreceived-mail prompt and the auto-delete run before drawing, using the mail
            // list that _GetDataList just filled.
            CheckUnRecieveMail();

            UpdateMailLeft();
            SelectedOneMail(mCurM);
        }
    }

    /// <summary>
    /// Fills only the list for the active tab and resolves that tab's selection; the other two
    /// lists stay empty after Reset.
    /// </summary>
    void _GetDataList()
    {
        if (mBarType == FRIEND_WIN_BAR.eFRIEND)
        {
            // Friends are copied from the shared friend set in its own order, with no sorting.
            foreach (var f in CharacterGameData.Self.mFriendData.FriendDataSet)
            {
                mFriendList.Add(f);
            }

            GetCurFriend();

            //写回
            CharacterGameData.Self.mFriendData.WriteBack(mFriendList);
        }
        else if (mBarType == FRIEND_WIN_BAR.eRECENTLY)
        {
            // Order of merging: first the cached recent entries, then file entries not already
            // present (cached ones win), then any entry matching a friend is replaced with the
            // friend's current info, and finally the list is sorted.
            foreach(var x in CharacterGameData.Self.mRecentData.mRecentDataList)
            {
                mRecentList.Add(x);
            }

            LoadLocalData();

            foreach (var friend in CharacterGameData.Self.mFriendData.FriendDataSet)
            {
                SingleRecentData singleRecent = mRecentList.Find((SingleRecentData x) => 
                { return x.mPlayerInfo.mID == friend.mID; });
                if (singleRecent != null)
                {
                    // The replacement carries the friend's live data but is created with the
                    // new-message flag false. Its position does not matter because the sort below
                    // reorders the list.
                    mRecentList.Remove(singleRecent);
                    mRecentList.Add(new SingleRecentData(friend, false));
                }
            }
            mRecentList.Sort(SortRecentData);
            // GetCurRecent runs after the sort, so a pending stranger inserted at index 0 stays
            // first.
            GetCurRecent();
        }
        else if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            // At most 50 mails are copied, in the order of the shared mail list; later ones are
            // not shown.
            int indexCount = 0;
            foreach (var x in CharacterGameData.Self.mMailData.MailList)
            {
                if (indexCount == 50)
                    break;

                mMailList.Add(x);
                indexCount++;
            }

            GetCurMail();

            //写回
            CharacterGameData.Self.mMailData.WriteBack(mMailList);
        }
    }

    /// <summary>
    /// Hands UICommon.SortList four keys in priority order: new-message flag, online state, level,
    /// then player ID cast to int. The ID key is passed a different flag from the other three.
    /// </summary>
    int SortRecentData(SingleRecentData a, SingleRecentData b)
    {
        return UICommon.SortList(new SortListParam(a.mbNewMessage, b.mbNewMessage, false), //新信息状态
        new SortListParam(a.mPlayerInfo.mOnLine, b.mPlayerInfo.mOnLine, false), //是否在线
        new SortListParam(a.mPlayerInfo.mLevel, b.mPlayerInfo.mLevel, false), //等级
        new SortListParam((int)a.mPlayerInfo.mID, (int)b.mPlayerInfo.mID, true));//玩家ID
    }

    /// <summary>
    /// Rules: an empty list gives null; no prior selection gives the first mail; otherwise the mail
    /// with the same ID is used, or the first mail if it is gone. Matching by ID matters because
    /// the list holds fresh objects after every rebuild.
    /// </summary>
    void GetCurMail()
    {
        if (mMailList.Count <= 0)
        {
            mCurM = null;
        } 
        else if(mCurM == null)
        {
            mCurM = mMailList[0];
        }
        else
        {
            MailStruct findMail = mMailList.Find((MailStruct x) => { return x.mID == mCurM.mID; });
            if (findMail == null)
            {
                mCurM = mMailList[0];
            }
            else
            {
                mCurM = findMail;
            }
        }

        // The slot map is still empty at this point, so this call mainly updates the right panel
        // and may send a read request. UpdateUI calls it again after the rows exist.
        SelectedOneMail(mCurM);
    }

    /// <summary>
    /// Resolves mCurR in this priority: a pending stranger, then empty list, then no selection,
    /// then a lookup by ID with fallback to the first entry.
    /// </summary>
    void GetCurRecent()
    {
        if (mStranger != null)
        {
            SingleRecentData singleData = mRecentList.Find((SingleRecentData x) => 
            {return x.mPlayerInfo.mID == mStranger.mID;});

            if (singleData != null)
            {
                // Any existing entry for the stranger is removed first, so the player appears only
                // once, at the top.
                mRecentList.Remove(singleData);
            }
            mRecentList.Insert(0, new SingleRecentData(mStranger, false));
            mCurR = mRecentList[0].mPlayerInfo;
            mStranger = null;
        }
        else if (mRecentList.Count <= 0)
        {
            mCurR = null;
        }
        else if (mCurR == null)
        {
            mCurR = mRecentList[0].mPlayerInfo;
        }
        else
        {
            SingleRecentData findRecent = mRecentList.Find((SingleRecentData x) =>
            { return x.mPlayerInfo.mID == mCurR.mID; });
            if (findRecent == null)
            {
                mCurR = mRecentList[0].mPlayerInfo;
            }
            else
            {
                mCurR = findRecent .mPlayerInfo;
            }
        }

        SelectedOneRecent(mCurR);
    }

    /// <summary>
    /// Same rules as GetCurMail, applied to the friend list.
    /// </summary>
    void GetCurFriend()
    {
        if (mFriendList.Count <= 0)
        {
            mCurF = null;
        }
        else if (mCurF == null)
        {
            mCurF = mFriendList[0];
        }
        else
        {
            PlayerBasicInfo findFriend = mFriendList.Find((PlayerBasicInfo x) => { return x.mID == mCurF.mID; });
            if (findFriend == null)
            {
                mCurF = mFriendList[0];
            }
            else
            {
                mCurF = findFriend;
            }
        }

        SelectedOneFriend(mCurF);
    }

    /// <summary>
    /// Saves only the first ten entries of the shared recent list (indexes 0 to 9). The seven
    /// columns must match what LoadLocalData reads back. The file is named by account and login id,
    /// so each login keeps its own record.
    /// </summary>
    void Save2Local()
    {
        if (!CharacterGameData.Self.mRecentData.HaveData())
            return;

        DataTable.NiceTable nt = new DataTable.NiceTable();
        nt.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        nt.SetField("ID", FIELD_TYPE.FIELD_INT, 1);
        nt.SetField("NAME", FIELD_TYPE.FIELD_STRING, 2);
        nt.SetField("LEVEL", FIELD_TYPE.FIELD_INT, 3);
        nt.SetField("GENDER", FIELD_TYPE.FIELD_INT, 4);
        nt.SetField("PROF", FIELD_TYPE.FIELD_INT, 5);
        nt.SetField("HEAD", FIELD_TYPE.FIELD_INT, 6);

        // If the account cannot be read, nothing is saved and nothing is trimmed, because
        // removeList is filled only inside the block below.
        string acount;
        string password;
        int logId;
        List<SingleRecentData> removeList = new List<SingleRecentData>();

        if (LoginGameServerEvent.ReadAccountPassword(out acount, out password, out logId))
        {
            int index = 0;
            foreach (var data in CharacterGameData.Self.mRecentData.mRecentDataList)
            {
                // From the eleventh entry on, entries are collected for removal instead of saved,
                // so the in-memory list is cut down to what the file holds.
                if (index > 9)
                {
                    removeList.Add(data);
                    continue;
                }

                // The record key and the INDEX column both use the running index, so LoadLocalData
                // can fetch the records by index 0 to 9.
                DataTable.DataRecord r = nt.CreateRecord(index);
                r.set("INDEX", index);
                // The ID is stored as an int column; LoadLocalData widens it back to ulong.
                r.set("ID", (int)data.mPlayerInfo.mID);
                r.set("NAME", data.mPlayerInfo.mName);
                r.set("LEVEL", data.mPlayerInfo.mLevel);
                r.set("GENDER", (int)data.mPlayerInfo.mGender);
                r.set("PROF", (int)data.mPlayerInfo.mProfession);
                r.set("HEAD", data.mPlayerInfo.mHead);

                index++;
            }

            string file_name = String.Format("friend_record_{0}_{1}.bytes", acount, logId);
            string fullName = GameCommon.MakeGamePathFileName(file_name);

            if (!nt.SaveBinary(fullName))
            {
                LOG.logError("保存好友记录失败 >" + fullName);
            }
        }

        // Removal happens after the loop, because changing the list inside its own foreach would
        // throw.
        foreach (var data in removeList)
        {
            CharacterGameData.Self.mRecentData.Remove(data);
        }
    }

    /// <summary>
    /// Adds up to ten saved contacts to mRecentList and stops at the first missing record. A
    /// contact is marked online only if ObjectManager currently finds an object with that database
    /// ID.
    /// </summary>
    void LoadLocalData()
    {
        string acount;
        string password;
        int logId;
        if (LoginGameServerEvent.ReadAccountPassword(out acount, out password, out logId))
        {
            DataTable.NiceTable nt = new DataTable.NiceTable();

            string file_name = String.Format("friend_record_{0}_{1}.bytes", acount, logId);
            string fullName = GameCommon.MakeGamePathFileName(file_name);
            // A missing or unreadable file only logs a warning, so a first login simply shows no
            // saved contacts.
            if (!nt.LoadBinary(fullName))
            {
                LOG.logWarn("调取好友记录失败 >" + fullName);
                return;
            }

            for(int i=0;i<10;i++)
            {
                DataTable.DataRecord r = nt.GetRecord(i);
                if (r == null)
                {
                    return;
                }

                // These casts expect the column types set in Save2Local; a file with other types
                // would throw here.
                int id = (int)r["ID"];
                string name = (string)r["NAME"];
                int level = (int)r["LEVEL"];
                int gender = (int)r["GENDER"];
                int prof = (int)r["PROF"];
                int head = (int)r["HEAD"];

                PlayerBasicInfo palyerInfo = new PlayerBasicInfo();
                palyerInfo.mID = (ulong)id;
                palyerInfo.mName = name;
                palyerInfo.mLevel = level;
                palyerInfo.mGender = (CHAR_GENDER)gender;
                palyerInfo.mProfession = (CHAR_PROFESSION)prof;
                palyerInfo.mHead = head;

                if (ObjectManager.Self.FindObjectByDBID((Int32)palyerInfo.mID) != null)
                {
                    palyerInfo.mOnLine = true;
                }

                if (mRecentList == null)
                {
                    mRecentList = new List<SingleRecentData>();
                }

                // Entries already in the list, such as those from the cached recent data, take
                // precedence over the file's copy.
                if (!mRecentList.Exists((SingleRecentData x) => { return x.mPlayerInfo.mID == palyerInfo.mID; }))
                {
                    mRecentList.Add(new SingleRecentData(palyerInfo, false));
                }       
            }
        }
    }

    /// <summary>
    /// The write-backs and local save run before the close tween starts, and Close runs in the
    /// tween's completion callback, so the data is stored even while the animation plays.
    /// </summary>
    public void CloseWinBtn(NiceData n)
    {
        //写回当前数据
        CharacterGameData.Self.mFriendData.WriteBack(mFriendList);

        //写回当前数据
        CharacterGameData.Self.mMailData.WriteBack(mMailList);

        //写回数据到本地
        Save2Local();

        PlayTweenScaleAnim(mWinPrefabName, false, null, () =>
        {
            Close();
        });
    }

    public void ToggleRecentlyContactBtn(NiceData n)
    {
        mBarType = FRIEND_WIN_BAR.eRECENTLY;
        GetDataList();
    }

    public void ToggleFriendBtn(NiceData n)
    {
        mBarType = FRIEND_WIN_BAR.eFRIEND;
        GetDataList();
    }

    public void ToggleMailBtn(NiceData n)
    {
        // The flag is set only when the tab actually changes, so pressing the mail tab again does
        // not repeat the unreceived-mail prompt.
        if (mBarType != FRIEND_WIN_BAR.eMAIL)
        {
            mNeedCheckUnRecieveMail = true;
        }

        mBarType = FRIEND_WIN_BAR.eMAIL;
        GetDataList();
    }

    public void AddFriendBtn(NiceData n)
    {
        UI.OpenWindow("AddFriendWindow");
    }

    public void ApplyListBtn(NiceData n)
    {
        UI.OpenWindow("FriendApplyListWindow");
    }

    public void VoiceBtn(NiceData n)
    {

    }

    public void ExpressionBtn(NiceData n)
    {
    }

    /// <summary>
    /// Empty input is rejected. On the recent and friend tabs the selected player must exist and be
    /// online, and each rejection clears the input box. On success the recent list is updated
    /// later, by SendMessageSuccess.
    /// </summary>
    public void SendBtn(NiceData n)
    {
        UIInput ui = GetComponent<UIInput>("common_down_input");
        if (ui.value == String.Empty)
        {
            UI.ShowTopMessage(GameCommon.Translate("无效的输入"));
            return;
        }

        UInt64 targetID = 0;
        if (mBarType == FRIEND_WIN_BAR.eRECENTLY)
        {
            if (mCurR == null)
            {
                UI.ShowTopMessage(GameCommon.Translate("必须选中一位联系人"));
                ui.value = String.Empty;
                return;
            }

            if (!mCurR.mOnLine)
            {
                UI.ShowTopMessage(GameCommon.Translate("该玩家已离线"));
                ui.value = String.Empty;
                return;
            }

            targetID = mCurR.mID;
        }

        if (mBarType == FRIEND_WIN_BAR.eFRIEND)
        {
            if (mCurF == null)
            {
                UI.ShowTopMessage(GameCommon.Translate("必须选中一位好友"));
                ui.value = String.Empty;
                return;
            }

            if (!mCurF.mOnLine)
            {
                UI.ShowTopMessage(GameCommon.Translate("该玩家已离线"));
                ui.value = String.Empty;
                return;
            }

            targetID = mCurF.mID;
        }

        // The message is built on the whisper channel with this role's database ID as sender and
        // the chosen player as target.
        ChatMessage msg = new ChatMessage(CHAT_CHANNEL.CHAT_WHISPER, (ulong)CharacterGameData.Self.mRoleBaseData.mDBID, targetID);
        msg.SetSelfBaseInfo();
        msg.TargetDBID = targetID;
        msg.AddText(ui.value);
        // The input is cleared only after its text has been copied into the message.
        ui.value = String.Empty;

        // The event carries both the message object and its serialized form from Chatter, plus the
        // channel and target as int fields.
        CS_Chat sendEvent = Net.StartEvent("CS_Chat") as CS_Chat;
        sendEvent.mMessageToSend = msg;
        sendEvent.set("MSG", Chatter.Instance.MessageSend(msg));
        sendEvent.set("CHANNEL", (int)CHAT_CHANNEL.CHAT_WHISPER);
        sendEvent.set("TARGET", (int)targetID);
        sendEvent.Start();
    }

    /// <summary>
    /// Clears the toggle state and highlight of all three tabs, then sets the one matching
    /// mBarType, so exactly one tab shows highlighted.
    /// </summary>
    private void SetToggleTrue()
    {
        GameObject tog1 = GetSub("friend_chat_window_toggle_recently_contact");
        GameObject tog2 = GetSub("friend_chat_window_toggle_friend");
        GameObject tog3 = GetSub("friend_chat_window_toggle_mailbox");

        GameCommon.ToggleFalse(tog1);
        GameCommon.ToggleFalse(tog2);
        GameCommon.ToggleFalse(tog3);

        GameCommon.SetUIVisiable(tog1, false, "sprite_highlight");
        GameCommon.SetUIVisiable(tog2, false, "sprite_highlight");
        GameCommon.SetUIVisiable(tog3, false, "sprite_highlight");

        GameCommon.SetUIVisiable(tog1, true,  "sprite_bg");
        GameCommon.SetUIVisiable(tog2, true,  "sprite_bg");
        GameCommon.SetUIVisiable(tog3, true,  "sprite_bg");

        switch (mBarType)
        {
            case FRIEND_WIN_BAR.eRECENTLY:
                GameCommon.ToggleTrue(tog1);
                GameCommon.SetUIVisiable(tog1, false, "sprite_bg");
                GameCommon.SetUIVisiable(tog1, true, "sprite_highlight");
                break;
            case FRIEND_WIN_BAR.eFRIEND:
                GameCommon.ToggleTrue(tog2);
                GameCommon.SetUIVisiable(tog2, false, "sprite_bg");
                GameCommon.SetUIVisiable(tog2, true, "sprite_highlight");
                break;
            case FRIEND_WIN_BAR.eMAIL:
                GameCommon.ToggleTrue(tog3);
                GameCommon.SetUIVisiable(tog3, false, "sprite_bg");
                GameCommon.SetUIVisiable(tog3, true, "sprite_highlight");
                break;
        }
    }

    /// <summary>
    /// Clears selections, lists, slot maps and the whisper snapshot. The caller restores the
    /// selections itself.
    /// </summary>
    private void Reset()
    {
        mCurF = null;
        mCurR = null;
        mCurM = null;
        mFriendList.Clear();
        mRecentList.Clear();
        mMailList.Clear();
        mRecentItemSlotMap.Clear();
        mFriendItemSlotMap.Clear();
        mMailItemSlotMap.Clear();
        mWhisperChatRecord = null;
    }

    /// <summary>
    /// On the mail tab the label is left unchanged, not hidden. Elsewhere it shows the size of the
    /// shared friend set against the fixed figure of 40 in the translated text.
    /// </summary>
    void SetFriendCount()
    {
        if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            return;
        }

        SetText("common_bg_label_friend_count", String.Format(GameCommon.Translate("当前好友：{0}/40"), CharacterGameData.Self.mFriendData.FriendDataSet.Count));
    }

    /// <summary>
    /// Runs only after entering the mail tab. It returns before clearing the flag when nothing is
    /// unreceived, so later refreshes of the mail tab check again.
    /// </summary>
    void CheckUnRecieveMail()
    {
        if (!mNeedCheckUnRecieveMail)
        {
            return;
        }

        // Once attachments are pending, the prompt shows the count and read mails with attachments
        // are deleted in one request; the flag is then cleared.
        if (CharacterGameData.Self.mMailData.UnRecieveMailCount() <= 0)
        {
            return;
        }

        UI.ShowTopMessage(string.Format(GameCommon.Translate("还有{0}封邮件等待收取，请尽快清空邮箱"), CharacterGameData.Self.mMailData.UnRecieveMailCount()));

        //将已读附件自动删除
        List<MailStruct> deleteList = mMailList.FindAll((x) =>{ return x.mHaveAccessory && x.mHaveRead;});
        if (deleteList != null && deleteList.Count > 0)
        {
            // The IDs are copied into an array because DeleteMailList serializes an int array.
            int[] deleteingArray = new int[deleteList.Count];
            int i = 0;
            foreach (MailStruct mail in deleteList)
            {
                deleteingArray[i] = mail.mID;
                i++;
            }
            DeleteMailList(deleteingArray);
        }

        mNeedCheckUnRecieveMail = false;
    }

    void GetWhisperChatRecord()
    {
        // The whisper channel is trimmed to 100 messages before the snapshot, which bounds how
        // many rows a right panel can build.
        Chatter.Instance.TruncateMessageCountTo(CHAT_CHANNEL.CHAT_WHISPER, 100);
        mWhisperChatRecord = Chatter.Instance.GetMessageListOfChannel(CHAT_CHANNEL.CHAT_WHISPER);
    }

    /// <summary>
    /// Returns null when there is no whisper history at all. Otherwise it returns a new list,
    /// possibly empty, of messages sent between this role and playerID in either direction, in
    /// channel order.
    /// </summary>
    LinkedList<ChatMessage> CheckHaveRecord(ulong playerID)
    {
        if (mWhisperChatRecord == null || mWhisperChatRecord.Count <= 0)
        {
            return null;
        }

        LinkedList<ChatMessage> ChatRecord = new LinkedList<ChatMessage>();

        foreach ( ChatMessage msg in mWhisperChatRecord)
        {
            // The sender ID is cast to long to compare with the role's database ID; the second
            // test checks the opposite direction.
            bool isSelfToTarget = (long)msg.SenderDBId == CharacterGameData.Self.mRoleBaseData.mDBID
                && msg.TargetDBID == playerID;

            bool isTargetToSelf = msg.SenderDBId == playerID
                && (long)msg.TargetDBID == CharacterGameData.Self.mRoleBaseData.mDBID;

            if (isSelfToTarget || isTargetToSelf)
            {   
                ChatRecord.AddLast(msg);
            }
        }

        return ChatRecord;
    }

    /// <summary>
    /// Moves the sender to the top of the recent list with info taken from the message and marks
    /// them online. The result is written back even while the window is closed, so the next opening
    /// sees it.
    /// </summary>
    public void GetMessageFromServer(object obj)
    {
        ChatMessage msg = obj as ChatMessage;
        if (msg == null)
        {
            return;
        }

        if (mRecentList == null)
        {
            mRecentList = new List<SingleRecentData>();
        }

        SingleRecentData findRecent = mRecentList.Find((SingleRecentData x) => { return x.mPlayerInfo.mID == msg.SenderDBId; });
        if (findRecent != null)
        {
            mRecentList.Remove(findRecent);
        }

        PlayerBasicInfo playerInfo = new PlayerBasicInfo();
        playerInfo.mID = msg.SenderDBId;
        playerInfo.mName = msg.SenderName;
        playerInfo.mLevel = msg.SenderLevel;
        playerInfo.mHead = msg.FashionHeadIndex;
        playerInfo.mProfession = msg.SenderProfession;
        playerInfo.mGender = msg.SenderGender;
        playerInfo.mOnLine = true;

        bool recentNewMsg = true;
        // The new-message flag stays off only when the window is open and this sender is already
        // the selected recent contact.
        if (IsOpen() && mCurR != null && mCurR.mID == msg.SenderDBId)
        {
            recentNewMsg = false;
        }

        findRecent = new SingleRecentData(playerInfo, recentNewMsg);
        mRecentList.Insert(0, findRecent);

        //写回数据
        CharacterGameData.Self.mRecentData.WriteBack(mRecentList);

        if (!IsOpen())
        {
            return;
        }

        // On the mail tab the list is only stored; it is drawn when the user switches back.
        if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            return;
        }

        UpdateDataAndUI();
    }

    /// <summary>
    /// Called after a whisper is sent. It adds the target to the recent list from the friend list
    /// when they are missing, and marks them online when present.
    /// </summary>
    public void SendMessageSuccess(object obj)
    {
        ChatMessage msg = obj as ChatMessage;
        if (msg == null)
        {
            return;
        }

        if (mRecentList == null)
        {
            mRecentList = new List<SingleRecentData>();
        }

        SingleRecentData findRecent = mRecentList.Find((SingleRecentData x) => 
        {return x.mPlayerInfo.mID == msg.TargetDBID;});

        if (findRecent == null)
        {
            // The target is added only if they are in mFriendList, which is filled only while the
            // friend tab is active. A non-friend missing from the recent list is not added.
            foreach (PlayerBasicInfo player in mFriendList)
            {
                if (player.mID == msg.TargetDBID)
                {
                    mRecentList.Insert(0, new SingleRecentData(player, false));
                    break;
                }
            }
        }
        else
        {
            findRecent.mPlayerInfo.mOnLine = true;          //如果已经给对方说话，说明对方一定在线
        }

        //写回数据
        CharacterGameData.Self.mRecentData.WriteBack(mRecentList);

        if (!IsOpen())
        {
            return;
        }
        if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            return;
        }
            // Only redraws from the current lists; unlike GetMessageFromServer, it does not
            // rebuild them.
            UpdateUI();
    }

    /// <summary>
    /// Ignored while closed or on the mail tab. inOrOut equal to 1 means online, and any other
    /// value means offline.
    /// </summary>
    public void FriendLoginOrLogout(int playerid, int inOrOut)
    {
        if (!IsOpen())
        {
            return;
        }

        if (mBarType == FRIEND_WIN_BAR.eMAIL)
        {
            return;
        }

        if (mFriendList != null && mFriendList.Count > 0)
        {
            // The friend is looked up by ID cast to int, to match the int playerid argument.
            PlayerBasicInfo player = mFriendList.Find((PlayerBasicInfo x) => { return (int)x.mID == playerid; });
            if (player != null)
            {
                player.mOnLine = inOrOut == 1 ? true : false;
            }
        }

        UpdateUI();
    }

    public void HaveApplyCharRedPoint()
    {
        // One flag drives two red points, the one on the friend tab and the one on the apply-list
        // button.
        SetVisible(CharacterGameData.Self.mFriendApplierData.HaveApplyChar, "friend_chat_window_toggle_friend_red_point", "apply_list_red_point");
    }

    public void HaveUnReadMailRedPoint()
    {
        SetVisible("friend_chat_window_toggle_mailbox_red_point", CharacterGameData.Self.mMailData.HaveUnReadMail);
    }

    /// <summary>
    /// The clicked row supplies its player under FRIEND_STRUCT. Selecting it also clears that
    /// contact's new-message flag and redraws the chat.
    /// </summary>
    public void RItemClick(NiceData n)
    {
        mCurR = n.getObject("FRIEND_STRUCT") as PlayerBasicInfo;
        SelectedOneRecent(mCurR);
    }

    /// <summary>
    /// Sets the selection without redrawing the right panel, then opens the head popup at the
    /// button's world position. The button object is assumed present whenever the player is.
    /// </summary>
    public void ClickHeadRecent(NiceData n)
    {
        PlayerBasicInfo playerInfo = n.getObject("RECENT_STRUCT") as PlayerBasicInfo;
        GameObject buttnonObj = n.getObject("BUTTON") as GameObject;
        if (playerInfo != null)
        {
            mCurR = playerInfo;
            UICommon.OpenClickHeadPopupListWindow(playerInfo, buttnonObj.transform.position);
        }
    }

    /// <summary>
    /// Draws one row per distinct player. The first pass counts distinct IDs to size the grid, and
    /// the second pass skips players already in the slot map. For example, a list of A, B, A gives
    /// MaxCount 2 and rows A and B, in list order.
    /// </summary>
    void UpdateRecentLeft()
    {
        bool haveInfo = (mRecentList != null && mRecentList.Count > 0);
        SetVisible("recent_left_notnull", haveInfo);
        SetVisible("recent_left_null", !haveInfo);

        if (!haveInfo)
        {
            return;
        }

        UIScrollView ui_scrollView = GetSub("recent_left_scroll_view").GetComponent<UIScrollView>();
        if (ui_scrollView == null)
        {
            return;
        }

        UIGrid ui_grid = GetComponent<UIGrid>("recent_left_grid");
        if (ui_grid == null)
        {
            return;
        }

        curPlayerList.Clear();

        foreach (SingleRecentData recentData in mRecentList)
        {
            ulong curPlayerID = recentData.mPlayerInfo.mID;

            // Find returns 0 when the ID is absent, so only a zero result counts as a new ID.
            ulong findPlayerID = curPlayerList.Find((ulong o) =>
            {
                return o == curPlayerID;
            }
            );

            if (findPlayerID <= 0)
            {
                curPlayerList.Add(curPlayerID);
            }
        }

        ui_grid.MaxCount = curPlayerList.Count;
        List<Transform> childList = ui_grid.GetChildList();

        // The map is cleared before filling because CheckInChatList uses it to detect repeats
        // during this pass.
        mRecentItemSlotMap.Clear();
        int index = 0;

        foreach (SingleRecentData recentData in mRecentList)
        {
            ulong curPlayerID = recentData.mPlayerInfo.mID;

            if (CheckInChatList(curPlayerID))
                continue;
          
            // index counts rows actually filled, not list positions, so skipped repeats leave no
            // gaps in the grid.
            GameObject slot = childList[index].gameObject;
            RecentItemSlot itemSlot = new RecentItemSlot();
            itemSlot.mObj = slot;
            itemSlot.mRecent = recentData;
            itemSlot.SetInfo();

            mRecentItemSlotMap[recentData] = itemSlot;
            index++;
        }

        ui_grid.Reposition();
        ui_scrollView.ResetPosition();
    }

    /// <summary>
    /// Linear scan of the slot map by player ID; the map holds at most one entry per shown player.
    /// </summary>
    private bool CheckInChatList(ulong playerID)
    {
        foreach (KeyValuePair<SingleRecentData, RecentItemSlot> slot in mRecentItemSlotMap)
        {
            ulong perID = slot.Key.mPlayerInfo.mID;
            if (perID == playerID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the empty state when no contact is selected, and hides the scroll view when there is
    /// no shared history. Otherwise it fills one table row per message and scrolls to the newest.
    /// </summary>
    void UpdateRecentRight()
    {
        bool haveTarget = (mCurR != null);
        SetVisible("recent_right_notnull", haveTarget);
        SetVisible("recent_right_null", !haveTarget);

        if (!haveTarget)
        {
            return;
        }
  
        LinkedList<ChatMessage> chatRecord = CheckHaveRecord(mCurR.mID);
        bool haveRecord = (chatRecord != null && chatRecord.Count > 0);
        SetVisible("recent_right_scroll_view", haveRecord);

        if (!haveRecord)
        {
            return;
        }

        UIScrollView ui_scrollView = GetComponent<UIScrollView>("recent_right_scroll_view");
        if (ui_scrollView == null)
        {
            return;
        }

        UITable ui_table = GetComponent<UITable>("recent_right_table");
        if (ui_table == null)
        {
            return;
        }

        //显示聊天记录
        ui_table.MaxCount = chatRecord.Count;
        List<Transform> childListT = ui_table.GetChildList();
        int i = 0;

        foreach (ChatMessage chatItem in chatRecord)
        {
            GameObject col = childListT[i].gameObject;

            // Both IDs are cast to int for comparison. Each row shows the self half or the other
            // half depending on direction.
            bool isSelf = (int)chatItem.SenderDBId == CharacterGameData.Self.mRoleBaseData.mDBID;
            bool isOther = (int)chatItem.TargetDBID == CharacterGameData.Self.mRoleBaseData.mDBID;

            GameCommon.SetUIVisiable(col, "self", isSelf);
            GameCommon.SetUIVisiable(col, "other", isOther);

            string itemInfo = string.Empty;
            // Only text fragments are joined into the label; other fragment types are left out of
            // this view.
            foreach (tMsgFragment msgFrag in chatItem.MsgFragments)
            {
                MsgFragmentType txtMsg = msgFrag.GetMsgFragmentType();
                if (txtMsg == MsgFragmentType.Text)
                {
                    itemInfo += msgFrag.ToString();
                }
            }

            GameObject chatInfo = GameCommon.FindObject(col, isSelf ? "self" : "other");
            UILabel lb_text = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_text" : "other_text");
            UILabel lb_name = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_name" : "other_name");
            UILabel lb_level = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_level" : "other_level");
            // Our own rows take the name and level from Character.Self, not from the message.
            lb_name.text = isSelf ? Character.Self.mName : chatItem.SenderName;
            lb_level.text = String.Format("Lv.{0}", isSelf ? Character.Self.mLevel : chatItem.SenderLevel);

            if (isSelf)
            {
                UICommon.SetRoleSelfHeadIcon(col, "self_icon", false);
            }
            else
            {
                UICommon.SetRoleHeadIcon(col, "other_icon", chatItem.SenderProfession, chatItem.FashionHeadIndex, false);
            }

            // SendTime is converted from total seconds and shown as [HH:MM:SS] with two digits
            // each; for example, 9:05:03 becomes [09:05:03].
            DateTime dt = GameCommon.TotalSeconds2DateTime((long)chatItem.SendTime);
            string chat_time = string.Format("[{0:00}:{1:00}:{2:00}]", dt.Hour, dt.Minute, dt.Second);
            GameCommon.SetUIText(col, isSelf ? "self_time" : "other_time", chat_time);

            lb_text.text = itemInfo;
            i++;
        }

        ui_table.Reposition();
        ui_scrollView.ResetPosition();

        // When the table is taller than the panel's clip height, the view jumps to the end so the
        // latest message is visible. Shorter content keeps the reset position.
        if (NGUIMath.CalculateRelativeWidgetBounds(ui_table.transform).size.y > ui_scrollView.panel.baseClipRegion.w)
            ui_scrollView.SetDragAmount(0, 1, false);
    }

    /// <summary>
    /// Tells the shared recent data which contact is selected, highlights the row with the same ID,
    /// and clears the new-message flag. The flag is cleared on the entry holding this exact object,
    /// matched by reference rather than by ID.
    /// </summary>
    void SelectedOneRecent(PlayerBasicInfo playerInfo)
    {
        CharacterGameData.Self.mRecentData.SelectOneRecentData(playerInfo);

        foreach (KeyValuePair<SingleRecentData, RecentItemSlot> slot in mRecentItemSlotMap)
        {
            if (slot.Key.mPlayerInfo.mID == playerInfo.mID)
            {
                slot.Value.Selected();
            }
            else
            {
                slot.Value.UnSelected();
            }
        }

        foreach (var x in mRecentList)
        {
            if (x.mPlayerInfo == playerInfo)
            {
                x.mbNewMessage = false;
                break;
            }
        }

        UpdateRecentRight();
    }

    /// <summary>
    /// Sets the selected friend and redraws their chat panel.
    /// </summary>
    public void FItemClick(NiceData n)
    {
        mCurF = n.getObject("FRIEND_STRUCT") as PlayerBasicInfo;
        SelectedOneFriend(mCurF);
    }

    /// <summary>
    /// Like ClickHeadRecent, it changes the selection without redrawing and opens the popup at the
    /// head button.
    /// </summary>
    public void ClickHeadFriend(NiceData n)
    {
        PlayerBasicInfo playerInfo =  n.getObject("FRIEND_STRUCT") as PlayerBasicInfo;
        GameObject buttnonObj = n.getObject("BUTTON") as GameObject;
        if (playerInfo != null)
        {
            mCurF = playerInfo;
            UICommon.OpenClickHeadPopupListWindow(playerInfo, buttnonObj.transform.position);
        }
    }

    /// <summary>
    /// The callback does not read the response; it rebuilds from CharacterGameData through
    /// UpdateDataAndUI.
    /// </summary>
    public void RequestFriendList()
    {
        tNetEvent sendEvent = Net.StartEvent("CS_RequestFriendList") as tNetEvent;
        sendEvent.mOnResponseCallBack = RequestFriendListCallBack;
        sendEvent.Start();
    }

    /// <summary>
    /// A response that arrives after the window has closed is ignored.
    /// </summary>
    public void RequestFriendListCallBack(Logic.tEvent respEvent, Logic.tEvent requestEvent)
    {
        if (!IsOpen())
        {
            return;
        }

        UpdateDataAndUI();
    }

    /// <summary>
    /// One row per friend in list order; the grid is sized to the list first, so childList has a
    /// row for each index.
    /// </summary>
    void UpdateFriendLeft()
    {
        bool haveInfo = (mFriendList != null && mFriendList.Count > 0);
        SetVisible("friend_left_notnull", haveInfo);
        SetVisible("friend_left_null", !haveInfo);

        if (!haveInfo)
        {
            return;
        }

        UIScrollView ui_scrollView = GetSub("friend_left_scroll_view").GetComponent<UIScrollView>();
        if (ui_scrollView == null)
        {
            return;
        }

        UIGrid ui_grid = GetSub("friend_left_grid").GetComponent<UIGrid>();
        if (ui_grid == null)
        {
            return;
        }

        ui_grid.MaxCount = mFriendList.Count;
        // This reads the grid's children the same way as the other lists, fetched through the
        // component again.
        List<Transform> childList = ((Component)ui_grid).GetComponent<UIGrid>().GetChildList();

        mFriendItemSlotMap.Clear();
        int index = 0;
        foreach (PlayerBasicInfo frind in mFriendList)
        {
            GameObject slot = childList[index].gameObject;
            FriendItemSlot itemSlot = new FriendItemSlot();
            itemSlot.mObj = slot;
            itemSlot.mFriend = frind;
            itemSlot.SetInfo();

            mFriendItemSlotMap[frind] = itemSlot;
            index++;
        }

        ui_grid.Reposition();
        ui_scrollView.ResetPosition();
    }

    /// <summary>
    /// When the friend has no chat history, the whole right panel is hidden. In the recent tab only
    /// the scroll view is hidden in that case.
    /// </summary>
    void UpdateFriendRight()
    {
        bool haveTarget = (mCurF != null);
        SetVisible("friend_right_notnull", haveTarget);
        SetVisible("friend_right_null", !haveTarget);

        if (!haveTarget)
        {
            return;
        }

        LinkedList<ChatMessage> chatRecord = CheckHaveRecord(mCurF.mID);
        bool haveRecord = (chatRecord != null && chatRecord.Count > 0);

        if (!haveRecord)
        {
            SetVisible("friend_right_notnull", false);
            return;
        }

        UIScrollView ui_scrollView = GetComponent<UIScrollView>("friend_right_scroll_view");
        if (ui_scrollView == null)
        {
            return;
        }

        UITable ui_table = GetComponent<UITable>("friend_right_table");
        if (ui_table == null)
        {
            return;
        }

        //显示聊天记录
        ui_table.MaxCount = chatRecord.Count;
        List<Transform> childList = ui_table.GetChildList();
        int i = 0;

        foreach (ChatMessage chatItem in chatRecord)
        {
            GameObject col = childList[i].gameObject;
            // Each row is activated explicitly before it is filled.
            col.SetActive(true);

            bool isSelf = (int)chatItem.SenderDBId == CharacterGameData.Self.mRoleBaseData.mDBID;
            bool isOther = (int)chatItem.TargetDBID == CharacterGameData.Self.mRoleBaseData.mDBID;

            GameCommon.SetUIVisiable(col, "self", isSelf);
            GameCommon.SetUIVisiable(col, "other", isOther);

            string itemInfo = string.Empty;
            foreach (tMsgFragment msgFrag in chatItem.MsgFragments)
            {
                MsgFragmentType txtMsg = msgFrag.GetMsgFragmentType();
                if (txtMsg == MsgFragmentType.Text)
                {
                    itemInfo += msgFrag.ToString();
                }
            }

            GameObject chatInfo = GameCommon.FindObject(col, isSelf ?  "self" : "other");  
            UILabel lb_text = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_text" : "other_text");
            UILabel lb_name = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_name" : "other_name");
            UILabel lb_level = GameCommon.FindComponent<UILabel>(chatInfo, isSelf ? "self_level" : "other_level");

            //设置聊天发送时间
            DateTime dt = GameCommon.TotalSeconds2DateTime((long)chatItem.SendTime);
            string chat_time = string.Format("[{0:00}:{1:00}:{2:00}]", dt.Hour, dt.Minute, dt.Second);
            GameCommon.SetUIText(col, isSelf ? "self_time" : "other_time", chat_time);

            lb_name.text = isSelf ? Character.Self.mName : chatItem.SenderName;
            lb_level.text = String.Format("Lv.{0}", isSelf ? Character.Self.mLevel : chatItem.SenderLevel);

            if (isSelf)
            {
                UICommon.SetRoleSelfHeadIcon(col, "self_icon", false);
            }
            else
            {
                UICommon.SetRoleHeadIcon(col, "other_icon", chatItem.SenderProfession, chatItem.FashionHeadIndex, false);
            }

            lb_text.text = itemInfo;
            i++;
        }

        ui_table.Reposition();
        ui_scrollView.ResetPosition();

        /*  SetDragAmount方法参数同Unity Inspector中的ScrollView组件一样，其中
         *  0表示顶端加滚动条可视域的第一个UI元素，1表示末尾UI元素加滚动条可视域的最后一个UI元素，[0,1]是它们中间的间隔值
         */
        if (NGUIMath.CalculateRelativeWidgetBounds(ui_table.transform).size.y > ui_scrollView.panel.baseClipRegion.w)
            ui_scrollView.SetDragAmount(0, 1, false);
    }

    /// <summary>
    /// A null friend skips the highlighting but still redraws the right panel, which then shows the
    /// empty state.
    /// </summary>
    void SelectedOneFriend(PlayerBasicInfo pbi)
    {
        if (pbi != null)
        {
            foreach (KeyValuePair<PlayerBasicInfo, FriendItemSlot> slot in mFriendItemSlotMap)
            {
                if (slot.Key.mID == pbi.mID)
                {
                    slot.Value.Selected();
                }
                else
                {
                    slot.Value.UnSelected();
                }
            }
        }

        UpdateFriendRight();
    }

    /// <summary>
    /// Every notification records its time and sets mHaveNewMail. The first one starts the request
    /// coroutine, a second one only raises mThrottle to 2, and later ones change nothing more until
    /// the coroutine sets mThrottle back to 0.
    /// </summary>
    public void OnNewMailNotified(Logic.CEvent notify)
    {
        mLastNewMailNotifyTime = DateTime.Now;

        mHaveNewMail = true;

        //一次会话内最多重试两次
        if (mThrottle < 2)
        {
            if (mThrottle == 0)
            {
                mThrottle++;
                this.StartCoroutine(_DefferedToRquestMailList());
            }
            else
            {
                mThrottle++;
            }
        }       
    }

    /// <summary>
    /// Sends one or two mail list requests per run. TimeSpan.Seconds is the whole-seconds part of
    /// the span (0 to 59). If the last request was under 5 seconds before, it requests once and
    /// ends. Otherwise it requests, waits one second, and on the next pass sees about 1 second
    /// since that request, so it requests again and ends.
    /// </summary>
    System.Collections.IEnumerator _DefferedToRquestMailList()
    {
        if (!mHaveNewMail)
            yield break;

        while (true)
        {
            DateTime now = System.DateTime.Now;
            System.TimeSpan diff = now - mLastNewMailNotifyTime;
            System.TimeSpan diff1 = now - mLastReqeustMailListTime;

            // When both gaps are small, the loop waits only one frame and then continues to the
            // request below.
            if (diff.Seconds < mThrottle && diff1.Seconds < 5)
            {
                yield return mTeamp_WaitForEndOfFrame;
            }

            mLastReqeustMailListTime = now;

            RequestMailList();

            mHaveNewMail = false;

            if (diff1.Seconds < 5)
            {
                // Resetting mThrottle to 0 lets the next notification start a new coroutine.
                mThrottle = 0;
                break;
            }

            yield return mTemp_WaforOneSeconds;
        }
    }

    /// <summary>
    /// Collects every listed mail that has an attachment not yet collected and sends them in one
    /// request. For attachment mails the read flag marks the attachment as taken, as the checks in
    /// ReceiveMailAccessory show.
    /// </summary>
    public void OneKeyReceiveAccessory(NiceData n)
    {
        if (mMailList == null || mMailList.Count <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("你没有邮件"));
            return;
        }

        List<int> oneKeyReceiveList = new List<int>();

        foreach (MailStruct mail in mMailList)
        {
            if (!mail.mHaveAccessory || mail.mHaveRead)
            {
                continue;
            }
            oneKeyReceiveList.Add(mail.mID);
        }

        if (oneKeyReceiveList.Count <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("你没有未收取的附件"));
            return;
        }

        // Copied into an array because ReceiveMailList serializes an int array by ref.
        int[] receivingArray = new int[oneKeyReceiveList.Count];
        for (int i = 0; i < oneKeyReceiveList.Count; i++)
        {
            receivingArray[i] = oneKeyReceiveList[i];
        }

        ReceiveMailList(receivingArray);
    }

    /// <summary>
    /// Deletes every read mail in the list. Attachment mails whose items are still uncollected are
    /// unread, so they are kept.
    /// </summary>
    public void DeleteHaveRead(NiceData n)
    {
        if (mMailList == null || mMailList.Count <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("你没有邮件"));
            return;
        }

        List<int> deletingList = new List<int>();

        foreach (MailStruct mail in mMailList)
        {
            if (!mail.mHaveRead)
            {
                continue;
            }
            deletingList.Add(mail.mID);
        }

        if (deletingList.Count <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("你没有已读取的邮件"));
            return;
        }

        int[] deleteingArray = new int[deletingList.Count];
        for (int i = 0; i < deletingList.Count; i++)
        {
            deleteingArray[i] = deletingList[i];
        }

        DeleteMailList(deleteingArray);
    }

    /// <summary>
    /// Checks in order: a mail is selected, it has an attachment, and the attachment is not yet
    /// collected. Each failed check shows its own message.
    /// </summary>
    public void ReceiveMailAccessory(NiceData n)
    {
        if (mCurM == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("请选择一封邮件"));
            return;
        }

        if (!mCurM.mHaveAccessory)
        {
            UI.ShowTopMessage(GameCommon.Translate("该邮件没有附件"));
            return;
        }

        if (mCurM.mHaveRead)
        {
            UI.ShowTopMessage(GameCommon.Translate("该邮件的附件已收取"));
            return;
        }

        int[] receivingArray = new int[1];
        receivingArray[0] = mCurM.mID;
        ReceiveMailList(receivingArray);
    }

    /// <summary>
    /// A mail with an uncollected attachment is refused with a message. Any other selected mail is
    /// deleted on its own.
    /// </summary>
    public void DeleteMail(NiceData n)
    {
        if (mCurM == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("请选择一封邮件"));
            return;
        }

        int[] deleteingArray = new int[1];
        deleteingArray[0] = mCurM.mID;

        if (mCurM.mHaveAccessory && !mCurM.mHaveRead)
        {
            UI.ShowTopMessage(GameCommon.Translate("邮件内包含附件，请领取后删除"));
        }
        else
        {
            DeleteMailList(deleteingArray);
        }
    }

    /// <summary>
    /// The IDs are written into a DataBuffer under DELETE_LIST; a successful reply reloads the mail
    /// list.
    /// </summary>
    public void DeleteMailList(int[] deleteingArray)
    {
        DataBuffer writer = new DataBuffer();
        writer.writeIntArray(ref deleteingArray);

        tNetEvent sendEvent = Net.StartEvent("CS_DeleteMail") as tNetEvent;
        sendEvent.set("DELETE_LIST", writer);
        sendEvent.mOnResponseCallBack = DeleteMailCallBack;
        sendEvent.Start();
    }

    /// <summary>
    /// The mail tab is drawn only when the reply arrives, via RequestMailListCallBack.
    /// </summary>
    public void RequestMailList()
    {
        tNetEvent sendEvent = Net.StartEvent("CS_RequestMailList") as tNetEvent;
        sendEvent.mOnResponseCallBack = RequestMailListCallBack;
        sendEvent.Start();
    }

    /// <summary>
    /// Like the friend callback, it rebuilds from CharacterGameData only while the window is open.
    /// </summary>
    public void RequestMailListCallBack(Logic.tEvent responeEvt, Logic.tEvent requestEvt)
    {
        if (!IsOpen())
        {
            return;
        }

        UpdateDataAndUI();
    }

    public void DeleteMailCallBack(Logic.tEvent respEvent, Logic.tEvent requestEvent)
    {
        // RESULT holds an int error code. Only ERROR_NONE reloads the list; any other code is
        // shown to the player.
        ERROR_CODE retChannel = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (retChannel == ERROR_CODE.ERROR_NONE)
        {
            RequestMailList();
        }
        else
        {
            UI.ShowTopMessage(retChannel);
        }
    }

    /// <summary>
    /// On success it merges the returned items by type and ID into one reward list. For example,
    /// two records of type 1, ID 5 with counts 10 and 20 become one entry of 30. It then opens the
    /// attachment window and always reloads the mail list.
    /// </summary>
    public void SaveItemFromMailCallBack(Logic.tEvent respEvent, Logic.tEvent requestEvent)
    {
        ERROR_CODE retChannel = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (retChannel != ERROR_CODE.ERROR_NONE)
        {
            UI.ShowTopMessage(retChannel);
            return;
        }

        UI.ShowTopMessage(GameCommon.Translate("收取附件成功"));

        //打开附件领取成功界面
        DataTable.NiceTable tblAccessory = respEvent.getTable("RESULT_TABLE");

        if (tblAccessory != null)
        {
            Dictionary<int, DataTable.DataRecord> outLine = tblAccessory.GetAllRecord();
            if (outLine != null)
            {
                List<ResourceReward> accessoryList = new List<ResourceReward>();

                foreach (KeyValuePair<int, DataTable.DataRecord> kvp in outLine)
                {
                    DataTable.DataRecord record = kvp.Value;
                    if (record == null)
                        continue;

                    ResourceReward reward = new ResourceReward();
                    reward.mRewardType = record.getInt("RESOURCE_TYPE");
                    reward.mRewardID = record.getInt("RESOURCE_ID");
                    reward.mRewardCount = record.getInt("RESOURCE_COUNT");
                    if (reward.mRewardType == 6) //特殊处理积分类型，在服务器统一设置为加1分，前端做展示
                        reward.mRewardCount = 1;

                    // The lookup matches on type and ID only, so counts of equal rewards are added
                    // together.
                    ResourceReward sameReward = accessoryList.Find((x) => { return x.mRewardType == reward.mRewardType && x.mRewardID == reward.mRewardID; });
                    if (sameReward != null)
                    {
                        sameReward.mRewardCount += reward.mRewardCount;
                    }
                    else
                    {
                        accessoryList.Add(reward);
                    }
                }

                // The accessory list is handed over before Open, so the window has it when it
                // draws.
                MailAccessoryListWindow ui = UI.GetWindow("MailAccessoryListWindow") as MailAccessoryListWindow;
                if (ui != null)
                {
                    ui.mMailAccessoryList = accessoryList;
                    ui.Open(null);
                }
            }
        }

        RequestMailList();
    }

    public void ReadMailCallBack(Logic.tEvent respEvent, Logic.tEvent requestEvent)
    {
        // Same handling as DeleteMailCallBack: success reloads the list, failure shows the code.
        ERROR_CODE retChannel = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (retChannel == ERROR_CODE.ERROR_NONE)
        {
            RequestMailList();
        }
        else
        {
            UI.ShowTopMessage(retChannel);
        }
    }

    /// <summary>
    /// Same as DeleteMailList but under MAIL_LIST, with SaveItemFromMailCallBack handling the
    /// reply.
    /// </summary>
    public void ReceiveMailList(int[] receivingArray)
    {
        DataBuffer writer = new DataBuffer();
        writer.writeIntArray(ref receivingArray);

        tNetEvent sendEvent = Net.StartEvent("CS_SaveItemFromMail") as tNetEvent;
        sendEvent.set("MAIL_LIST", writer);
        sendEvent.mOnResponseCallBack = SaveItemFromMailCallBack;
        sendEvent.Start();
    }

    /// <summary>
    /// Selecting an unread mail without attachments sends CS_ReadedMail. Attachment mails become
    /// read only by collecting their items. A null mail skips both steps and shows the empty state.
    /// </summary>
    void SelectedOneMail(MailStruct ms)
    {
        if (ms != null)
        {
            if (!ms.mHaveAccessory && !ms.mHaveRead)
            {
                tNetEvent sendEvent = Net.StartEvent("CS_ReadedMail") as tNetEvent;
                sendEvent.set("MAIL_ID", ms.mID);
                sendEvent.mOnResponseCallBack = ReadMailCallBack;
                sendEvent.Start();
            }

            foreach (KeyValuePair<MailStruct, MailItemSlot> slot in mMailItemSlotMap)
            {
                if (slot.Key.mID == ms.mID)
                {
                    slot.Value.Selected();
                }
                else
                {
                    slot.Value.UnSelected();
                }
            }
        }

        UpdateMailRight();
    }

    public void MItemClick(NiceData n)
    {
        // The clicked row supplies its mail under MAIL_STRUCT, which may cause a read request.
        mCurM = n.getObject("MAIL_STRUCT") as MailStruct;
        SelectedOneMail(mCurM);
    }

    /// <summary>
    /// Draws one row per listed mail (at most 50), sizing the grid first so each index has a row.
    /// </summary>
    void UpdateMailLeft()
    {
        bool haveInfo = (mMailList != null && mMailList.Count > 0);
        SetVisible("mail_left_null", !haveInfo);
        SetVisible("mail_left_notnull", haveInfo);

        if (!haveInfo)
        {
            return;
        }

        // These look-ups search below mGameObjUI, unlike the other tabs, which use GetSub or
        // GetComponent.
        UIScrollView ui_scrollView = GameCommon.FindComponent<UIScrollView>(mGameObjUI, "mail_left_scroll_view");
        if (ui_scrollView == null)
        {
            return;
        }

        UIGrid ui_grid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "mail_left_grid");
        if (ui_grid == null)
        {
            return;
        }

        ui_grid.MaxCount = mMailList.Count;
        List<Transform> childList = ui_grid.GetChildList();

        mMailItemSlotMap.Clear();
        int index = 0;
        foreach (MailStruct mail in mMailList)
        {
            GameObject slot = childList[index].gameObject;
            MailItemSlot itemSlot = new MailItemSlot();
            itemSlot.mObj = slot;
            itemSlot.mMail = mail;
            itemSlot.SetInfo();

            mMailItemSlotMap[mail] = itemSlot;
            index++;
        }

        ui_grid.Reposition();
        ui_scrollView.ResetPosition();
    }

    /// <summary>
    /// Fills the title and shows the logo when the mail type is 0. The body is split on the word
    /// "paragraph", case-insensitive, into separate lines with empty pieces skipped. For example,
    /// "AparagraphB" becomes two lines, A and B.
    /// </summary>
    void UpdateMailRight()
    {
        bool haveMail = (mCurM != null);
        SetVisible("mail_right_notnull", haveMail);
        SetVisible("mail_right_null", !haveMail);

        if (!haveMail)
        {
            return;
        }

        SetText("mail_right_title_label", mCurM.mTitle);
        SetVisible("mail_right_info_logo", mCurM.mType == 0);

        string[] params_info = Regex.Split(mCurM.mInfo, "paragraph", RegexOptions.IgnoreCase);

        UITextList ui_text_info = GetComponent<UITextList>("mail_right_info_area");
        ui_text_info.Clear();
        foreach (string info in params_info)
        {
            if (string.IsNullOrEmpty(info))
                continue;

            ui_text_info.Add(info + "\n");
        }

        // Attachments and the collect button show only while the attachment is not yet taken.
        bool haveAccessory = (mCurM != null && mCurM.mHaveAccessory && !mCurM.mHaveRead);
        SetVisible("mail_right_accessory", haveAccessory);
        SetVisible("mail_right_recieve_btn", haveAccessory);
        if (!haveAccessory)
        {
            return;
        }

        UIGrid ui_accessory = GetSub("mail_right_accessory_table").GetComponent<UIGrid>();
        if (ui_accessory == null)
        {
            return;
        }

        //显示附件
        ui_accessory.MaxCount = mCurM.mAccessoryList.Count;
        List<Transform> childListT = ui_accessory.GetChildList();
        int i = 0;
        foreach (ResourceReward reward in mCurM.mAccessoryList)
        {
            GameObject accessory = childListT[i].gameObject;

            UICommon.SetResSprite(accessory, "icon", reward.mRewardType, reward.mRewardID);
            UICommon.SetResFrameSprite(accessory, "frame", reward.mRewardType, reward.mRewardID, reward.mRewardCount);
            // Counts of 100000 or more are shown in units of 10000 through the translated format,
            // using integer division. For example, 125000 gives 12.
            string rewardCount = (reward.mRewardCount >= 100000)
            ? string.Format(GameCommon.Translate("{0}万"), reward.mRewardCount / 10000)
            : reward.mRewardCount.ToString();

            GameCommon.SetUIText(accessory, "num", rewardCount);

            GameObject smallTipsTrigger = GameCommon.FindObject(accessory, "small_tips_button");
            // The tip button's event data is given the reward's type and ID, so pressing it shows
            // this item's tip.
            NiceData tipsData = smallTipsTrigger.GetComponent<UIButtonEvent>().mData;
            tipsData.set("TYPE", reward.mRewardType);
            tipsData.set("INDEX", reward.mRewardID);
            i++;
        }
    }

}
