#region Header
//  Description: 添加好友
#endregion

using System;
using System.Collections.Generic;
using DataTable;
using Logic;
using UnityEngine;

/// <summary>
/// Window for finding and adding friends. It fills up to six slots from either the server's
/// recommendation list or a name search, and it sends add requests for one slot or for all shown
/// players. Both server callbacks refill mCurrentList and rebuild the slots through SetContent, so
/// the grid shows whichever response arrived last.
/// </summary>
public class AddFriendWindow : tWindow 
{
    /// <summary>
    /// Binds each button event name to a handler of this window; the string given to
    /// WindowEventFactory names one of the public methods below.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_add_friend_window_search_btn", new WindowEventFactory(this, "ClickSearchBtn"));
        EventCenter.StaticRegister("Button_add_friend_window_add_all_btn", new WindowEventFactory(this, "ClickAddAllBtn"));
        EventCenter.StaticRegister("Button_add_friend_window_change_batch_btn", new WindowEventFactory(this, "ClickChangeBatchBtn"));

        EventCenter.StaticRegister("Button_add_friend_window_item_add_button", new WindowEventFactory(this, "ClickItemAddBtn"));
        EventCenter.StaticRegister("Button_add_friend_window_item_icon", new WindowEventFactory(this, "ClickItemHeadBtn"));
    }

    /// <summary>
    /// The order of steps matters here. CanOpen caches the input and grid that later handlers use,
    /// and the recommendation request is sent only after both are found. If either is missing, the
    /// window closes at once.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);
        if (!CanOpen())
        {
            ClickCloseWinBtn(null);
            return;
        }

        CloseWinButton();

        PlayTweenAlphaAnim("mask_sprite", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        RequestRecommendFriend();
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose btnClose = GetComponent<UIButtonClose>("add_friend_window_close_win_btn");
        if (btnClose != null)
        {
            btnClose.mCloseHandle = delegate()
            {
                ClickCloseWinBtn(null);
            };
        }
    }
    
    /// <summary>
    /// Caches the search input and the recommendation grid, and returns false if either lookup
    /// yields null. It also writes the prompt text into the input as its value, so the field starts
    /// with that text rather than empty.
    /// </summary>
    private bool CanOpen()
    {
        mSearchInput = GetComponent<UIInput>("add_friend_window_search_input");
        if (mSearchInput == null)
        {
            return false;
        }
        
        mSearchInput.value = GameCommon.Translate("点此输入玩家昵称或ID...");

        mGrid = GetComponent<UIGrid>("add_friend_window_recommend_grid");
        if (mGrid == null)
        {
            return false;
        }

        return true;
    }

    // 清除数据
    private void Reset()
    {
        // Runs after Close, so no list, widget or slot from this session carries over to the next
        // Open.
        mCurrentList = null;
        mSearchInput = null;
        mGrid = null;
        mPlayerSlotMap.Clear();
    }

    /// <summary>
    /// 设置界面稀奇
    /// </summary>
    private void SetContent()
    {
        // A server reply can arrive after the window has closed, and by then Reset has cleared
        // mGrid; skipping here avoids touching it.
        if (!IsOpen())
        {
            return;
        }

        // The grid is hidden when there is nothing to show, for example when a search returns no
        // rows.
        bool bood = mCurrentList != null && mCurrentList.Count > 0;
        SetVisible("add_friend_window_recommend_grid", bood);
        if (!bood)
        {
            return;
        }
        
        // 固定列表长度
        if (mCurrentList.Count > 6)
        {
            // Trims the shared list in place, so ClickAddAllBtn also sends requests only for the
            // six players shown. For example, with 10 results, RemoveRange(6, 4) keeps indexes 0
            // to 5.
            mCurrentList.RemoveRange(6, mCurrentList.Count - 6);
        }
        
        // MaxCount sizes the grid to the list length, so that GetChildList yields one child per
        // player; the index walk below depends on this.
        mGrid.MaxCount = mCurrentList.Count;
        List<Transform> childs = mGrid.GetChildList();

        // Slots are rebuilt from scratch on every call. The map lets AddOneFriend find a player's
        // slot and mark it as applied.
        mPlayerSlotMap.Clear();

        int index = 0;
        foreach (Transform child in childs)
        {
            GameObject go = child.gameObject;
            PlayerBasicInfo pbi = mCurrentList[index];
            
            RecommendFriendSlot slot = new RecommendFriendSlot();
            slot.mObj = go;
            slot.mPbi = pbi;
            mPlayerSlotMap.Add(pbi, slot);
            slot.SetInfo();
            
            index++;
        }
        mGrid.Reposition();
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    /// <param name="n"></param>
    public void ClickCloseWinBtn(NiceData n)
    {
        // Close and Reset run only when the shrink animation finishes, so the window stays visible
        // until then.
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate(){
            Close();
            Reset();
        });
    }

    /// <summary>
    /// 搜索
    /// </summary>
    /// <param name="n"></param>
    public void ClickSearchBtn(NiceData n)
    {
        // Length counts characters, so the limit of 7 allows seven characters of any kind. An
        // empty string is rejected before any request is sent.
        string name = mSearchInput.value;
        if (name == string.Empty)
        {
            UI.ShowTopMessage(GameCommon.Translate("输入类容为空!->请输入要搜索的角色名字"));
        }
        else if(name.Length > 7)
        {
            UI.ShowTopMessage(GameCommon.Translate("输入类容错误!->角色名字最长为7个汉字"));
        }
        else
        {
            RequestSearchFriend(name);
        }
    }
    
    /// <summary>
    /// 添加所有
    /// </summary>
    /// <param name="n"></param>
    public void ClickAddAllBtn(NiceData n)
    {
        // Sends one add request per listed player without waiting between them; each request marks
        // its own slot as applied.
        foreach (PlayerBasicInfo playerInfo in mCurrentList)
        {
            AddOneFriend(playerInfo);
        }
    }
    
    /// <summary>
    /// 换一批
    /// </summary>
    /// <param name="n"></param>
    public void ClickChangeBatchBtn(NiceData n)
    {
        RequestRecommendFriend();
    }
    
    /// <summary>
    /// 添加好友
    /// </summary>
    /// <param name="n"></param>
    public void ClickItemAddBtn(NiceData n)
    {
        // RecommendFriendSlot stored the player on the button under FRIEND_STRUCT. A missing
        // value, or one of another type, is ignored.
        PlayerBasicInfo pb = n.getObject("FRIEND_STRUCT") as PlayerBasicInfo;
        if (pb != null)
        {
            AddOneFriend(pb);
        }
    }

    /// <summary>
    /// 点击头像
    /// </summary>
    /// <param name="n"></param>
    public void ClickItemHeadBtn(NiceData n)
    {
        PlayerBasicInfo pb = n.getObject("FRIEND_STRUCT") as PlayerBasicInfo;
        GameObject headerBtn = n.getObject("BUTTON") as GameObject;
        if (pb != null)
        {
            UICommon.OpenClickHeadPopupListWindow(pb, headerBtn.transform.position);
        }
    }

    #region Server
    
    /// <summary>
    /// Sends the add request and marks the slot as applied immediately, without waiting for the
    /// reply. The reply only asks an open FriendChatWindow to refresh its friend list. A player who
    /// is not in mPlayerSlotMap still gets the request, but no slot changes.
    /// </summary>
    private void AddOneFriend(PlayerBasicInfo cpi)
    {
        if (cpi != null)
        {
            tNetEvent cs = Net.StartEvent("CS_RequestAddFriend") as tNetEvent;
            cs.set("FRIEND_ID", cpi.mID);
            cs.set("CLICK_NAME", cpi.mName);
            cs.mOnResponseCallBack = (x, y) =>
            {
                FriendChatWindow wnd = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
                if (wnd != null)
                {
                    wnd.RequestFriendList();
                }
            };
            cs.Start();

            RecommendFriendSlot slot;
            if (mPlayerSlotMap.TryGetValue(cpi, out slot))
            {
                slot.HaveApplied(true);
            }
        }
    }

    /// <summary>
    /// 搜索好友
    /// </summary>
    private void RequestSearchFriend(string name)
    {
        tNetEvent cs = Net.StartEvent("CS_RequestSearchFriend") as tNetEvent;
        cs.set("KEY", name);
        cs.mOnResponseCallBack = SearchFriendCallBack;
        cs.Start();
    }

    /// <summary>
    /// 请求推荐好友
    /// </summary>
    private void RequestRecommendFriend()
    {
        tNetEvent cs =
            Net.StartEvent("CS_RequestRecommendFriend") as tNetEvent;
        cs.mOnResponseCallBack = RecommendFriendCallBack;
        cs.Start();
    }
    
    /// <summary>
    /// 请求推荐好友回调
    /// </summary>
    /// <param name="respEvent"></param>
    /// <param name="requestEvent"></param>
    public void RecommendFriendCallBack(tEvent respEvent, tEvent requestEvent)
    {
        // Replies that arrive after the window has closed are ignored.
        if (!IsOpen())
        {
            return;
        }

        // The list is reused and cleared rather than replaced. A missing RESULT_TABLE leaves the
        // list empty, and SetContent then hides the grid.
        if (mCurrentList == null)
        {
            mCurrentList = new List<PlayerBasicInfo>();
        }
        
        mCurrentList.Clear();
        
        NiceTable table = respEvent.getTable("RESULT_TABLE");
        if (table != null)
        {
            Dictionary<int, DataRecord> dic = table.GetAllRecord();
            foreach (KeyValuePair<int, DataRecord> pair in dic)
            {
                DataRecord record = pair.Value;
                if (record == null)
                {
                    continue;
                }

                PlayerBasicInfo playerInfo = new PlayerBasicInfo();
                // Each row maps onto a PlayerBasicInfo. ONLINE arrives as an int, and any non-zero
                // value becomes true. OCCUPATION and GENDER are cast straight to their enums.
                playerInfo.mID = (ulong)record.get("ID");
                playerInfo.mLevel = record.getInt("LEVEL");
                playerInfo.mName = record.getString("NAME");
                playerInfo.mOnLine = Convert.ToBoolean(record.getInt("ONLINE"));
                playerInfo.mProfession = (CHAR_PROFESSION)record.getInt("OCCUPATION");
                playerInfo.mGender = (CHAR_GENDER)record.getInt("GENDER");
                playerInfo.mHead = record.getInt("HEAD");
                mCurrentList.Add(playerInfo);
            }
        }
        
        SetContent();
    }

    /// <summary>
    /// 搜索好友回调
    /// </summary>
    /// <param name="respEvent"></param>
    /// <param name="requestEvent"></param>
    public void SearchFriendCallBack(tEvent respEvent, tEvent requestEvent)
    {
        if(!IsOpen())
        {
            return;
        }
        if(mCurrentList == null)
        {
            mCurrentList = new List<PlayerBasicInfo>();
        }
        mCurrentList.Clear();
        // Uses the same row mapping as the recommendation callback, but reads from FRIEND_LIST.
        // Only a missing table shows the not-found message; a table that is present but empty just
        // hides the grid.
        NiceTable table = respEvent.getTable("FRIEND_LIST");
        if(table != null)
        {
            Dictionary<int, DataRecord> dic = table.GetAllRecord();
            foreach(KeyValuePair<int, DataRecord> pair in dic)
            {
                DataRecord record = pair.Value;
                if(record == null)
                {
                    continue;
                }
                PlayerBasicInfo playerInfo = new PlayerBasicInfo();
                playerInfo.mID = (ulong)record.get("ID");
                playerInfo.mLevel = record.getInt("LEVEL");
                playerInfo.mName = record.getString("NAME");
                playerInfo.mOnLine = Convert.ToBoolean(record.getInt("ONLINE"));
                playerInfo.mProfession = (CHAR_PROFESSION)record.getInt("OCCUPATION");
                playerInfo.mGender = (CHAR_GENDER)record.getInt("GENDER");
                playerInfo.mHead = record.getInt("HEAD");
                mCurrentList.Add(playerInfo);
            }
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("不存在该角色"));
        }
        SetContent();
    }
    #endregion

    /// <summary>
    /// The players currently shown. Each server reply refills it, and SetContent trims it to six.
    /// </summary>
    private List<PlayerBasicInfo> mCurrentList;
    private UIInput mSearchInput;
    private UIGrid mGrid;
    /// <summary>
    /// Maps each shown player to its slot, so an add request can update that slot's buttons.
    /// SetContent rebuilds it on every call.
    /// </summary>
    private Dictionary<PlayerBasicInfo, RecommendFriendSlot> mPlayerSlotMap = new Dictionary<PlayerBasicInfo, RecommendFriendSlot>();
}
