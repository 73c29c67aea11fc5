#region Header
//  Description: 申请好友
#endregion

using System;
using System.Collections;
using System.Collections.Generic;
using Logic;
using UnityEngine;

/// <summary>
/// Window listing incoming friend requests. The list lives in
/// CharacterGameData.Self.mFriendApplierData; after each CS_RequestFriendRequestData reply, the
/// window redraws its rows from that shared list. mProcessSucess acts as a one-at-a-time gate. It
/// is false while a CS_AcceptFriend request is in flight, which blocks the item buttons and makes
/// the one-key coroutine wait.
/// </summary>
public class FriendApplyListWindow : tWindow 
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_friend_apply_list_window_buttons_onekey_refuse", new WindowEventFactory(this, "OneKeyRefuseBtn"));
        EventCenter.StaticRegister("Button_friend_apply_list_window_buttons_onekey_agree", new WindowEventFactory(this, "OneKeyAgreeBtn"));
        EventCenter.StaticRegister("Button_friend_apply_list_window_item_agree_button", new WindowEventFactory(this, "ItemAgreeBtn"));
        EventCenter.StaticRegister("Button_friend_apply_list_window_item_refuse_button", new WindowEventFactory(this, "ItemRefuseBtn"));
        EventCenter.StaticRegister("Button_friend_apply_list_window_item_icon_btn", new WindowEventFactory(this, "ItemHeadBtn"));
    }

    /// <summary>
    /// Unlike AddFriendWindow, a failed CanOpen closes the window immediately, without the close
    /// animation.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);
        if (!CanOpen())
        {
            Close();
            return;
        }
        
        CloseWinButton();

        PlayTweenAlphaAnim("mask_sprite", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        RequestApplyList();
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose btnClose = GetComponent<UIButtonClose>("friend_apply_list_window_buttons_close_window");
        if (btnClose != null)
        {
            btnClose.mCloseHandle = delegate()
            {
                CloseWinBtn(null);
            };
        }
    }

    private bool CanOpen()
    {
        mGrid = GetComponent<UIGrid>("friend_apply_list_window_contents_grid");
        if (mGrid == null)
        {
            return false;
        }

        return true;
    }

    private void Reset()
    {
        // Reopens the gate, so a request still pending at close cannot leave the next session's
        // buttons blocked.
        mProcessSucess = true;
        mGrid = null;
        mPlayerApplierSlot.Clear();
    }
    
    /// <summary>
    /// 设置界面稀奇
    /// </summary>
    public void SetContent()
    {
        // Reads the shared applier list directly. When the list is empty, the whole contents node
        // is hidden.
        bool bood = CharacterGameData.Self.mFriendApplierData.mApplierList.Count > 0;
        SetVisible("friend_apply_list_window_contents", bood);
        if (!bood)
        {
            return;
        }
        
        // There is no cap here: the grid grows to the full number of applicants.
        mGrid.MaxCount = CharacterGameData.Self.mFriendApplierData.mApplierList.Count;
        List<Transform> childs = mGrid.GetChildList();

        mPlayerApplierSlot.Clear();
        
        int index = 0;
        foreach (Transform child in childs)
        {
            GameObject go = child.gameObject;
            PlayerBasicInfo pbi = CharacterGameData.Self.mFriendApplierData.mApplierList[index];
            
            FriendApplierSlot friendApplierSlot = new FriendApplierSlot();
            friendApplierSlot.mObj = go;
            friendApplierSlot.mPbi = pbi;
            friendApplierSlot.SetInfo();
            // Uses indexer assignment, so a repeated player object overwrites its earlier entry
            // instead of throwing as Dictionary.Add would.
            mPlayerApplierSlot[pbi] = friendApplierSlot;
            
            index++;
        }
        mGrid.Reposition();
    }
    
    /// <summary>
    /// 关闭UI
    /// </summary>
    /// <param name="n"></param>
    public void CloseWinBtn(NiceData n)
    {
        // After closing, an open FriendChatWindow is asked to reload its friend list so that
        // accepted requests appear there.
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
        {
            Close();
            Reset();
            FriendChatWindow wnd = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
            if (wnd != null)
            {
                wnd.RequestFriendList();
            }
        });
    }
    
    /// <summary>
    /// 一键拒绝
    /// </summary>
    /// <param name="n"></param>
    public void OneKeyRefuseBtn(NiceData n)
    {
        // With no applicants, the one-key buttons only close the window.
        if (CharacterGameData.Self.mFriendApplierData.mApplierList.Count <= 0)
        {
            CloseWinBtn(null);
        }
        else
        {
            this.StartCoroutine(_SendApply(true));
        }
    }
    
    /// <summary>
    /// 一键同意
    /// </summary>
    /// <param name="n"></param>
    public void OneKeyAgreeBtn(NiceData n)
    {
        if (CharacterGameData.Self.mFriendApplierData.mApplierList.Count <= 0)
        {
            CloseWinBtn(null);
        }
        else
        {
            this.StartCoroutine(_SendApply(false));
        }
    }
    
    /// <summary>
    /// 同意申请
    /// </summary>
    /// <param name="n"></param>
    public void ItemAgreeBtn(NiceData n)
    {
        PlayerBasicInfo pbi = n.getObject("FRIEND_CUR") as PlayerBasicInfo;

        // A click that comes while another request is still pending is dropped, not queued.
        if (mProcessSucess)
        {
            StartProcessOne(pbi, false);    
        }
    }
    
    /// <summary>
    /// 拒绝申请
    /// </summary>
    /// <param name="n"></param>
    public void ItemRefuseBtn(NiceData n)
    {
        PlayerBasicInfo pbi = n.getObject("FRIEND_CUR") as PlayerBasicInfo;
      
        if (mProcessSucess)
        {
            StartProcessOne(pbi, true);    
        }
    }
    
    /// <summary>
    /// 点击头像
    /// </summary>
    /// <param name="n"></param>
    public void ItemHeadBtn(NiceData n)
    {
        PlayerBasicInfo pbi = n.getObject("FRIEND_CUR") as PlayerBasicInfo;
        if (pbi == null)
        {
            return;
        }
        GameObject headerBtn = n.getObject("BUTTON") as GameObject;
        UICommon.OpenClickHeadPopupListWindow(pbi, headerBtn.transform.position);
    }
    
    #region Server
    
    /// <summary>
    /// 请求申请列表
    /// </summary>
    private void RequestApplyList()
    {
        tNetEvent cs = Net.StartEvent("CS_RequestFriendRequestData") as tNetEvent;
        // The reply only triggers a redraw, and only while the window is open; SetContent reads
        // the shared list again.
        cs.mOnResponseCallBack = delegate(tEvent x, tEvent y)
        {
            if (IsOpen())
            {
                SetContent();
            }
        };
        cs.Start();
    }
    
    /// <summary>
    /// 请求处理申请
    /// </summary>
    private void StartProcessOne(PlayerBasicInfo pbi, bool isRefuse)
    {
        if (pbi == null)
        {
            return;
        }

        // The gate closes here and reopens only in the response callback. A request that never
        // gets a reply keeps the gate shut until Reset runs.
        mProcessSucess = false;

        tNetEvent cs = Net.StartEvent("CS_AcceptFriend") as tNetEvent;
        cs.set("FRIEND_ID", pbi.mID);
        cs.set("IS_REFUSE", isRefuse);
        cs.mOnResponseCallBack = delegate(tEvent x, tEvent y)
        {
            mProcessSucess = true;
            // Each handled request fetches the apply list again and redraws the rows.
            RequestApplyList();
        };
        cs.Start();
    }
    
    /// <summary>
    /// 请求处理列表
    /// </summary>
    /// <returns></returns>
    private IEnumerator _SendApply(bool isRefuse)
    {
        // Handles applicants one after another. Each request is sent, then the coroutine yields
        // one frame at a time until its reply reopens the gate. StartProcessOne skips a null entry
        // without closing the gate, so the loop moves straight on.
        foreach (PlayerBasicInfo pbi in CharacterGameData.Self.mFriendApplierData.mApplierList)
        {
            StartProcessOne(pbi, isRefuse);

            while (!mProcessSucess)
            {
                yield return null;
            }
        }
    }
    #endregion

    private UIGrid mGrid;
    private bool mProcessSucess = true;
    private Dictionary<PlayerBasicInfo, FriendApplierSlot> mPlayerApplierSlot = new Dictionary<PlayerBasicInfo, FriendApplierSlot>();
}
