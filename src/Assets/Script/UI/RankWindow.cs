/*
 * Builds list rows and short-lived popup windows for social, mail and reward screens. The three
 * *ItemSlot classes each bind one data object to a prefab row, find children by name, and switch
 * label, texture and icon variants between selected, online and offline looks. FadeInOutWindow
 * drives the popups: Open sets full alpha, calls InitOperate and then SetWinContent, and starts a
 * timer. When the timer expires, the panel fades out and CloseWin runs Reset before Close. The
 * reward, mail-attachment and WaBao windows fill grids from ResourceReward lists, and TeamWindow
 * notifies the server when a team leader opens or closes a team-driven window.
 */
using System;
using System.Collections;
using Logic;
using System.Collections.Generic;

/// <summary>
/// Row view for a SingleRecentData entry. mObj and mRecent must both be set before SetInfo,
/// Selected or UnSelected, because every setter except ShowNewIcon dereferences them without a
/// check.
/// </summary>
public class RecentItemSlot
{
    public UnityEngine.GameObject mObj = null;
    public SingleRecentData mRecent = null;

    public RecentItemSlot()
    {

    }

    public void SetInfo()
    {
        // Draws only the unselected state; Selected redraws the same children with the selected
        // variants.
        UnSelected();
    }

    private void SetName(bool selected = false)
    {
        UnityEngine.GameObject name = GameCommon.FindObject(mObj, "slot_name");
        GameCommon.SetAllLabelText(name, mRecent.mPlayerInfo.mName);
        // Three-way visibility where exactly one child is shown for any input: label_dark when
        // offline and not selected, label_click when selected, label_noclick when online and not
        // selected. Selection overrides online status, and the other setters follow the same rule.
        GameCommon.SetUIVisiable(name, "label_dark", (!mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(name, "label_click", (selected));
        GameCommon.SetUIVisiable(name, "label_noclick", (mRecent.mPlayerInfo.mOnLine) && (!selected));
    }

    private void SetLevel(bool selected = false)
    {
        UnityEngine.GameObject level = GameCommon.FindObject(mObj, "slot_level");
        GameCommon.SetAllLabelText(level, string.Format("Lv.{0}", mRecent.mPlayerInfo.mLevel));
        GameCommon.SetUIVisiable(level, "label_dark", (!mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(level, "label_click", (selected));
        GameCommon.SetUIVisiable(level, "label_noclick", (mRecent.mPlayerInfo.mOnLine) && (!selected));
    }

    private void SetProfession(bool selected = false)
    {
        UnityEngine.GameObject profession = GameCommon.FindObject(mObj, "slot_profession");
        GameCommon.SetAllLabelText(profession, UICommon.GetProfessionNameByEnum(mRecent.mPlayerInfo.mProfession));
        GameCommon.SetUIVisiable(profession, "label_dark", (!mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(profession, "label_click", (selected));
        GameCommon.SetUIVisiable(profession, "label_noclick", (mRecent.mPlayerInfo.mOnLine) && (!selected));
    }

    private void SetIcon(bool selected = false)
    {
        UnityEngine.GameObject icon = GameCommon.FindObject(mObj, "recent_left_slot_icon_btn");
        // Both head sprites get the same profession and head and differ only in the last argument
        // (false for light, true for dark). The visibility lines below show light when selected or
        // online, and dark otherwise.
        UICommon.SetRoleHeadIcon(icon, "sprite_icon_light", mRecent.mPlayerInfo.mProfession, mRecent.mPlayerInfo.mHead, false);
        UICommon.SetRoleHeadIcon(icon, "sprite_icon_dark", mRecent.mPlayerInfo.mProfession, mRecent.mPlayerInfo.mHead, true);
        GameCommon.SetUIVisiable(icon, "dark", (!mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(icon, "light", (selected || mRecent.mPlayerInfo.mOnLine));
        // Attaches the player info to the icon button's NiceData under FRIEND_STRUCT. SetBg stores
        // the same record on the background button.
        GameCommon.GetButtonData(icon).set("FRIEND_STRUCT", mRecent.mPlayerInfo);
    }

    private void SetBg(bool selected = false)
    {
        UnityEngine.GameObject bg = GameCommon.FindObject(mObj, "recent_left_slot_bg");
        GameCommon.SetUIVisiable(bg, "texture_dark", (!mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(bg, "texture_click", (selected));
        GameCommon.SetUIVisiable(bg, "texture_noclick", (mRecent.mPlayerInfo.mOnLine) && (!selected));
        GameCommon.GetButtonData(bg).set("FRIEND_STRUCT", mRecent.mPlayerInfo);
    }

    private void ShowNewIcon()
    {
        // Unlike the other setters, this one tolerates a missing object or record and leaves the
        // marker untouched.
        if (mObj == null || mRecent == null)
        {
            return;
        }
        // The new-message marker depends only on mbNewMessage and not on selection, so Selected
        // and UnSelected draw it the same way.
        GameCommon.SetUIVisiable(mObj, "new_icon", mRecent.mbNewMessage);
    }

    public void Selected()
    {
        SetName(true);
        SetLevel(true);
        SetProfession(true);
        SetIcon(true);
        SetBg(true);
        ShowNewIcon();
    }

    public void UnSelected()
    {
        SetName(false);
        SetLevel(false);
        SetProfession(false);
        SetIcon(false);
        SetBg(false);
        ShowNewIcon();
    }
}


/// <summary>
/// Same row pattern as RecentItemSlot, but bound directly to a PlayerBasicInfo, with an extra
/// online/offline text column and no new-message marker.
/// </summary>
public class FriendItemSlot
{
    public UnityEngine.GameObject mObj = null;
    public PlayerBasicInfo mFriend = null;

    public FriendItemSlot()
    {

    }

    public void SetInfo()
    {
        UnSelected();
    }

    private void SetName(bool selected = false)
    {
        UnityEngine.GameObject name = GameCommon.FindObject(mObj, "slot_name");
        GameCommon.SetAllLabelText(name, mFriend.mName);
        GameCommon.SetUIVisiable(name, "label_dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(name, "label_click", (selected));
        GameCommon.SetUIVisiable(name, "label_noclick", (mFriend.mOnLine) && (!selected));
    }

    private void SetLevel(bool selected = false)
    {
        UnityEngine.GameObject level = GameCommon.FindObject(mObj, "slot_level");
        GameCommon.SetAllLabelText(level, string.Format("Lv.{0}", mFriend.mLevel));
        GameCommon.SetUIVisiable(level, "label_dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(level, "label_click", (selected));
        GameCommon.SetUIVisiable(level, "label_noclick", (mFriend.mOnLine) && (!selected));
    }

    private void SetOnline(bool selected = false)
    {
        UnityEngine.GameObject degree = GameCommon.FindObject(mObj, "slot_online_offline");
        // Picks one of two translated strings by mOnLine. The dark/click/noclick children here are
        // prefixed online_offline_ instead of label_.
        GameCommon.SetAllLabelText(degree, mFriend.mOnLine ? GameCommon.Translate("在线") : GameCommon.Translate("离线"));
        GameCommon.SetUIVisiable(degree, "online_offline_dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(degree, "online_offline_click", (selected));
        GameCommon.SetUIVisiable(degree, "online_offline_noclick", (mFriend.mOnLine) && (!selected));
    }

    private void SetProfession(bool selected = false)
    {
        UnityEngine.GameObject profession = GameCommon.FindObject(mObj, "slot_profession");
        GameCommon.SetAllLabelText(profession, UICommon.GetProfessionNameByEnum(mFriend.mProfession));
        GameCommon.SetUIVisiable(profession, "label_dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(profession, "label_click", (selected));
        GameCommon.SetUIVisiable(profession, "label_noclick", (mFriend.mOnLine) && (!selected));
    }

    private void SetIcon(bool selected = false)
    {
        UnityEngine.GameObject icon = GameCommon.FindObject(mObj, "friend_left_slot_icon_btn");
        UICommon.SetRoleHeadIcon(icon, "sprite_icon_light", mFriend.mProfession, mFriend.mHead, false);
        UICommon.SetRoleHeadIcon(icon, "sprite_icon_dark", mFriend.mProfession, mFriend.mHead, true);
        GameCommon.SetUIVisiable(icon, "dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(icon, "light", (selected || mFriend.mOnLine));
        GameCommon.GetButtonData(icon).set("FRIEND_STRUCT", mFriend);
    }

    private void SetBg(bool selected = false)
    {
        UnityEngine.GameObject bg = GameCommon.FindObject(mObj, "friend_left_slot_bg");
        GameCommon.SetUIVisiable(bg, "texture_dark", (!mFriend.mOnLine) && (!selected));
        GameCommon.SetUIVisiable(bg, "texture_click", (selected));
        GameCommon.SetUIVisiable(bg, "texture_noclick", (mFriend.mOnLine) && (!selected));
        GameCommon.GetButtonData(bg).set("FRIEND_STRUCT", mFriend);
    }

    public void Selected()
    {
        SetName(true);
        SetLevel(true);
        SetOnline(true);
        SetProfession(true);
        SetIcon(true);
        SetBg(true);
    }

    public void UnSelected()
    {
        SetName(false);
        SetLevel(false);
        SetOnline(false);
        SetProfession(false);
        SetIcon(false);
        SetBg(false);
    }
}

/// <summary>
/// Row view for a MailStruct. It has only two states, click and noclick, with no online dimming.
/// </summary>
public class MailItemSlot
{
    public UnityEngine.GameObject mObj = null;
    public MailStruct mMail = null;

    public MailItemSlot()
    {

    }

    public void SetInfo()
    {
        // The icon is set once here and is not redrawn by Selected or UnSelected, so a change to
        // mHaveRead only shows after another SetInfo.
        SetIcon();
        UnSelected();
    }

    private void SetIcon()
    {
        string spriteName = string.Empty;
        // Read state is checked first. A read mail with an attachment still gets the read sprite;
        // the attachment sprite is used only for unread mail.
        if (mMail.mHaveRead)
        {
            spriteName = "hy3_yx_9";
        }
        else if (mMail.mHaveAccessory)
        {
            spriteName = "hy3_yx_7";
        }
        else
        {
            spriteName = "hy3_yx_8";
        }
        UISprite sprite = GameCommon.FindComponent<UISprite>(mObj, "slot_icon");
        // MakePixelPerfect resizes the sprite to the native size of whichever sprite was just
        // chosen.
        if (sprite != null)
        {
            sprite.spriteName = spriteName;
            sprite.MakePixelPerfect();
        }
    }

    private void SetName(bool selected = false)
    {
        UnityEngine.GameObject name = GameCommon.FindObject(mObj, "slot_name");
        GameCommon.SetAllLabelText(name, mMail.mTitle);
        GameCommon.SetUIVisiable(name, "label_click", (selected));
        GameCommon.SetUIVisiable(name, "label_noclick", (!selected));
    }

    private void SetRecieveTime(bool selected = false)
    {
        UnityEngine.GameObject time = GameCommon.FindObject(mObj, "slot_recieve_time");
        // mReceiveTime is a seconds count converted by GameCommon. Only the minute is zero-padded,
        // so minute 5 becomes 05 while hour 9 stays 9; month and day are not padded either.
        DateTime recieveTime = GameCommon.TotalSeconds2DateTime(mMail.mReceiveTime);
        GameCommon.SetAllLabelText(time, string.Format("{0}/{1}/{2} {3}:{4:00}", recieveTime.Year, recieveTime.Month, recieveTime.Day, recieveTime.Hour, recieveTime.Minute));
        GameCommon.SetUIVisiable(time, "label_click", (selected));
        GameCommon.SetUIVisiable(time, "label_noclick", (!selected));
    }

    private void SetBg(bool selected = false)
    {
        UnityEngine.GameObject bg = GameCommon.FindObject(mObj, "mail_left_slot_bg");
        // Stores the MailStruct in the background button's NiceData under MAIL_STRUCT.
        GameCommon.GetButtonData(bg).set("MAIL_STRUCT", mMail);
        GameCommon.SetUIVisiable(bg, "texture_click", (selected));
        GameCommon.SetUIVisiable(bg, "texture_noclick", (!selected));
    }

    public void Selected()
    {
        SetName(true);
        SetRecieveTime(true);
        SetBg(true);
    }

    public void UnSelected()
    {
        SetName(false);
        SetRecieveTime(false);
        SetBg(false);
    }
}




/*
 * 邮件附件列表界面
 * */
public class MailAccessoryListWindow : FadeInOutWindow
{
    /// <summary>
    /// SetWinContent sorts this list in place, so the caller's list object is reordered as well.
    /// </summary>
    public List<ResourceReward> mMailAccessoryList = null;

    // 每一列高度（透明边除外）
    private int mStep = 92;

    // 滚动条下面背景最大高度（透明边除外）
    private int mMax = 368;

    // 滚动条下面背景高度透明边
    private int mStart = 65;
    /// <summary>
    /// The IsOpen check makes a mask click on a closed window do nothing, instead of running Reset
    /// and Close again.
    /// </summary>
    public void MailAccessoryListWinMask(NiceData nd)
    {
        if (!IsOpen())
        {
            return;
        }
        CloseWin();
    }
    /// <summary>
    /// Sorting must come first so that the rows AutoAdapt fills follow the sorted order.
    /// </summary>
    public override void SetWinContent()
    {
        Sort();
        UpdateUI();
    }

    private void UpdateUI()
    {
        AutoAdapt();
    }

    private void AutoAdapt()
    {
        // With no rewards, the scroll view is hidden and nothing else is laid out.
        bool isNormal = mMailAccessoryList != null && mMailAccessoryList.Count > 0;
        SetVisible("sroll_view", isNormal);
        if (!isNormal)
        {
            return;
        }
        UnityEngine.GameObject bgObj = GetSub("background");
        if (bgObj == null)
        {
            return;
        }
        // 调整背景尺寸及位置
        int contentLength = mMailAccessoryList.Count * mStep;
        // Height grows by mStep per item and stops at mMax, which is four rows. For example, 3
        // items give 276 and a background of 276 + 65 = 341, while 6 items are capped at 368 for a
        // background of 433.
        if (contentLength > mMax)
        {
            contentLength = mMax;
        }
        bgObj.GetComponent<UITexture>().height = contentLength + mStart;
        // 调整滚动区大小
        UIScrollView scrollViewScript = GameCommon.FindComponent<UIScrollView>(this.mGameObjUI, "sroll_view");
        if (scrollViewScript == null)
        {
            return;
        }
        // The clip region is as tall as the content and centred at -(contentLength / 2 - 46),
        // using integer division. For 276 the centre is -(138 - 46) = -92, so the top edge is -92
        // + 138 = 46; for 368 it is -138 + 184 = 46, so the top stays put for any height.
        scrollViewScript.panel.baseClipRegion = new UnityEngine.Vector4(0, -(contentLength / 2 - 46), 528, contentLength);
        scrollViewScript.panel.transform.localPosition = new UnityEngine.Vector3(0, 111, 0);
        UIGrid gridScript = GameCommon.FindComponent<UIGrid>(mGameObjUI, "grid");
        if (gridScript == null)
        {
            return;
        }
        
        // The loop below indexes transList once per reward, so the grid must hold at least Count
        // children after MaxCount is set.
        gridScript.MaxCount = mMailAccessoryList.Count;
        List<UnityEngine.Transform> transList = gridScript.GetChildList();
        int index = 0;
        foreach (var v in mMailAccessoryList)
        {
            UnityEngine.GameObject item = transList[index].gameObject;
            // (1 << index) & 1 equals 1 only when index is 0, so only the first row shows its bg
            // child. For index 2 it is 4 & 1 = 0.
            bool visible = ((1 << index) & 1) == 1;
            GameCommon.SetUIVisiable(item, "bg", visible);
            UICommon.SetResName(item, "name", v.mRewardType, v.mRewardID);
            UICommon.SetResSprite(item, "icon", v.mRewardType, v.mRewardID);
            UICommon.SetResFrameSprite(item, "frame_icon", v.mRewardType, v.mRewardID);
            GameCommon.SetUIText(item, "count", string.Format("X{0}", v.mRewardCount));
            index++;

        }
    }

    private void Sort()
    {
        if (mMailAccessoryList == null || mMailAccessoryList.Count <= 0)
        {
            return;
        }
        if (mMailAccessoryList.Count == 1)
        {
            return;
        }
        // List.Sort is not stable, so entries that ICompare reports as equal may come out in any
        // order.
        this.mMailAccessoryList.Sort(ICompare);
    }

    /// <summary>
    /// Orders by mRewardType ascending. Within pets, equipment or items it then orders by
    /// configured quality ascending, using QUALITY_LEVEL for pets and QUALITY otherwise; any other
    /// type compares equal. For example, two items of quality 3 and 1 come out with quality 1
    /// first.
    /// </summary>
    private int ICompare(ResourceReward reward1, ResourceReward reward2)
    {
        if (reward1.mRewardType != reward2.mRewardType)
        {
            return reward1.mRewardType.CompareTo(reward2.mRewardType);
        }
        if (reward1.mRewardType == (int)RESOURCE_TYPE.RESOURCE_PET)
        {
            int rewardPetLevel1 = (int)DataCenter.mPetConfig.GetData(reward1.mRewardID, "QUALITY_LEVEL");
            int rewardPetLevel2 = (int)DataCenter.mPetConfig.GetData(reward2.mRewardID, "QUALITY_LEVEL");
            return rewardPetLevel1.CompareTo(rewardPetLevel2);
        }
        if (reward1.mRewardType == (int)RESOURCE_TYPE.RESOURCE_EQUIP)
        {
            int rewardEquipLevel1 = (int)DataCenter.mEquipConfig.GetData(reward1.mRewardID, "QUALITY");
            int rewardEquipLevel2 = (int)DataCenter.mEquipConfig.GetData(reward2.mRewardID, "QUALITY");
            return rewardEquipLevel1.CompareTo(rewardEquipLevel2);
        }
        if (reward1.mRewardType == (int)RESOURCE_TYPE.RESOURCE_ITEM)
        {
            int rewardItemLevel1 = (int)DataCenter.mItemConfig.GetData(reward1.mRewardID, "QUALITY");
            int rewardItemLevel2 = (int)DataCenter.mItemConfig.GetData(reward2.mRewardID, "QUALITY");
            return rewardItemLevel1.CompareTo(rewardItemLevel2);
        }
        return 0;
    }
}
/*
 * 获得物品界面
 * */
public class GainRewardWindow : FadeInOutWindow
{
    /// <summary>
    /// Rewards are shown ten per page. The list must be non-empty for Open to proceed, and Reset
    /// clears it to null.
    /// </summary>
    public List<ResourceReward> mRewardList = null;
    public string mTitleName = string.Empty;
    private UISprite mMaskSprite = null;
    private UnityEngine.GameObject mPages = null;
    /// <summary>
    /// 1-based while open: InitOperate sets it to 1 and RightPageBtn caps it at GetTotalPage. Reset
    /// puts it back to 0.
    /// </summary>
    private int mCurPage = 0;
    private bool mbMutilRow = false; // 是否是多行

    public GainRewardWindow()
    {

    }
    public override void Init()
    {
        // The handlers are named by string, so these names must stay in step with LeftPageBtn and
        // RightPageBtn below.
        Logic.EventCenter.StaticRegister("Button_btn_left_page", new WindowEventFactory(this, "LeftPageBtn"));
        Logic.EventCenter.StaticRegister("Button_btn_right_page", new WindowEventFactory(this, "RightPageBtn"));
    }
    public override void Open(object param)
    {
        // This check comes before base.Open because base.Open runs InitOperate and SetWinContent,
        // which read mRewardList.Count.
        if (!CanOpen())
        {
            LOG.logError("GainRewardWindow Open Error");
            return;
        }
        base.Open(param);
        CloseWinButton();
        // base.Open has already requested a wait of mWinExistTime. With more than one page, the
        // wait is requested again with int.MaxValue.
        if (GetTotalPage() > 1)
        {
            WaitTime(int.MaxValue);
        }
    }
    /// <summary>
    /// Routes both the mask and the close button to CloseWin. The IsOpen guard makes a click after
    /// closing do nothing.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose closeBtn = this.GetComponent<UIButtonClose>("gain_reward_window_mask");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = delegate ()
            {
                if (!IsOpen())
                {
                    return;
                }
                CloseWin();
            };
        }
        closeBtn = this.GetComponent<UIButtonClose>("btn_close_win");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = delegate ()
            {
                if (!IsOpen())
                {
                    return;
                }
                CloseWin();
            };
        }
    }

    public override void InitOperate()
    {
        // Each opening starts on page 1, with the mask transparent, the title effect hidden until
        // SetPages finishes, and the page container back at the origin.
        mCurPage = 1;
        mPages = GetSub("pages");
        mMaskSprite = this.GetComponent<UISprite>("black_background");
        // More than five rewards selects the taller layout. For example, 6 rewards give a 376-high
        // background with a visible close button, while 5 give 246 without it.
        mbMutilRow = mRewardList.Count > 5;
        VisibleEffect(false);
        SetMaskSpriteAlpha(0f);
        SetPagesPosition(UnityEngine.Vector3.zero);
    }

    private bool CanOpen()
    {
        return mRewardList != null && mRewardList.Count > 0;
    }
    public override void Reset()
    {
        // Walks reward_page_1, reward_page_2 and onward until the first missing name, emptying
        // each grid. The cloned pages are kept, and InitPage reuses them when it finds them by
        // name.
        for (int i = 0;i < int.MaxValue;++i)
        {
            int pageIndex = i + 1;
            string pageName = string.Format("reward_page_{0}", pageIndex);
            UnityEngine.GameObject pageRoot = GetSub(pageName);
            if (pageRoot != null)
            {
                pageRoot.GetComponent<UIGrid>().MaxCount = 0;
                continue;
            }
            break;
        }
        mTitleName = string.Empty;
        mRewardList = null;
        mMaskSprite = null;
        if (mPages != null)
        {
            // The container is moved back before its reference is dropped, because InitOperate
            // looks it up again by name on the next open.
            mPages.transform.localPosition = UnityEngine.Vector3.zero;
        }
        mPages = null;
        mCurPage = 0;
        mbMutilRow = false;
    }
    public override void SetWinContent()
    {
        // Order matters: the page buttons read mCurPage and the page count, and InitPage must
        // create the page objects before the SetPages coroutine looks up their grids.
        SetName();
        AdaptWin();
        VisiblePageBtn();
        InitPage();
        tWindowExtend.StartCoroutine(this, SetPages());
    }
    private void VisibleEffect(bool visible)
    {
        SetVisible("title_effect", visible);
    }
    private void VisiblePageBtn()
    {
        int totalPage = this.GetTotalPage();
        bool visible = totalPage > 1;
        SetVisible("btn_pages", visible);
        if (visible)
        {
            // With 3 pages, page 1 shows only the right arrow, page 2 shows both arrows, and page
            // 3 shows only the left arrow.
            bool leftPageVisible = mCurPage > 1;
            SetVisible("btn_left_page", leftPageVisible);
            bool rightPageVisible = mCurPage < totalPage;
            SetVisible("btn_right_page", rightPageVisible);
        }
    }

    private void AdaptWin()
    {
        this.GetComponent<UITexture>("sprite_bg").height = mbMutilRow ? 376 : 246;
        SetVisible("btn_close_win", mbMutilRow);
    }
    private int GetTotalPage()
    {
        
        // Ten rewards per page, rounded up: 10 rewards give 1 page, 11 give 2 and 25 give 3. A
        // count of 0 would also give 1, since -1 / 10 truncates to 0, but CanOpen stops Open
        // before that.
        int count = mRewardList.Count;
        return (count - 1) / 10 + 1;
    }
    private void InitPage()
    {
        UnityEngine.GameObject pageZero = GetSub("reward_page_0");
        UnityEngine.GameObject pageN = null;
        // Pages 1 to total-1 are cloned from reward_page_0 under the same parent, but only if not
        // already present. Each clone sits 960 further left, so page 2 is at x = -1920.
        int totalPage = GetTotalPage() - 1; // 第0页已经有了，不用多此一举
        for (int i = 0; i < totalPage; ++i)
        {
            int pageIndex = i + 1;
            string pageName = string.Format("reward_page_{0}", pageIndex);
            pageN = GetSub(pageName);
            if (pageN == null)
            {
                pageN = NGUITools.AddChild(pageZero.transform.parent.gameObject, pageZero);
                pageN.name = pageName;
                pageN.transform.localPosition = new UnityEngine.Vector3(-960 * pageIndex, 0, 0);
            }
        }
    }
    /// <summary>
    /// Fills one slot per frame: the coroutine yields after each slot and after each page. The
    /// title effect appears only once every page has been filled.
    /// </summary>
    private IEnumerator SetPages()
    {
        int totalPage = GetTotalPage();
        int totalCount = mRewardList.Count;
        for (int i = 0; i < totalPage; ++i)
        {
            // Full pages get 10 and the last page gets the remainder. For 25 rewards, pages 0, 1
            // and 2 get 10, 10 and 25 - 20 = 5. For 20 rewards, page 1 tests 20 - 20 = 0, which is
            // not above 0, so it gets 20 - 10 = 10.
            int curPageCount = totalCount - 10 * (i + 1) > 0 ? 10 : totalCount - 10 * i;
            if (curPageCount > 0)
            {
                UIGrid grid = this.GetComponent<UIGrid>(string.Format("reward_page_{0}", i));
                if (grid != null)
                {
                    grid.MaxCount = curPageCount;
                    List<UnityEngine.Transform> transList = grid.GetChildList();
                    for (int j = 0; j < curPageCount; ++j)
                    {
                        UnityEngine.GameObject trans = transList[j].gameObject;
                        // Page i, slot j maps to reward i * 10 + j, the same ten-per-page split
                        // that GetTotalPage uses.
                        ResourceReward re = mRewardList[i * 10 + j];
                        GainRewardSlot slot = new GainRewardSlot();
                        slot.mObj = trans;
                        slot.mReward = re;
                        // Slot pages are 0-based here, and only page 0 slots play the entry
                        // animation in GainRewardSlot.Anim.
                        slot.mPage = i;
                        slot.mMutilLine = mbMutilRow;
                        slot.SetInfo();
                        yield return null;
                    }
                    grid.Reposition();
                }
            }
            yield return null;
        }
        VisibleEffect(true);
    }


    private void SetName()
    {
        SetText("task_name_label", mTitleName);
    }

    private void ChangePage(bool bLeft)
    {
        // Callers update mCurPage first, so the arrows already reflect the target page. The
        // container then slides 960 units over 0.3 seconds, matching InitPage's page spacing.
        VisiblePageBtn();
        UnityEngine.Vector3 deltaVec = new UnityEngine.Vector3(960f, 0f, 0f);
        UnityEngine.Vector3 beginVec = mPages.transform.localPosition;
        // Left moves the container toward negative x and right toward positive x. Each slide
        // starts from the current position, so a click during a running slide starts from a
        // midpoint.
        UnityEngine.Vector3 endVec = bLeft ? (beginVec - deltaVec) : (beginVec + deltaVec);
        tWindowExtend.StartCoroutine(this, PositionLerp(
            0.3f, beginVec, endVec, SetPagesPosition));

    }

    public void LeftPageBtn(NiceData n)
    {
        mCurPage--;
        // The decrement and clamp happen before ChangePage, so VisiblePageBtn sees the new page
        // number.
        mCurPage = System.Math.Max(0, mCurPage);
        ChangePage(true);
    }
    public void RightPageBtn(NiceData n)
    {
        mCurPage++;
        mCurPage = System.Math.Min(mCurPage, GetTotalPage());
        ChangePage(false);
    }
    private void SetPagesPosition(UnityEngine.Vector3 vec3)
    {
        if (mPages != null)
        {
            mPages.transform.localPosition = vec3;
        }
    }

    private void SetMaskSpriteAlpha(float alpha)
    {
        if (mMaskSprite != null)
        {
            mMaskSprite.alpha = alpha;
        }
    }

    private void MaskAlphaAnim()
    {
        // Fades the mask from alpha 0 to 0.5 over 0.3 seconds through AlphaLerp.
        tWindowExtend.StartCoroutine(this, AlphaLerp(0.3f, 0f, 0.5f, SetMaskSpriteAlpha));
    }

    private IEnumerator AlphaLerp(float time, float from, float to, Action<float> callBack)
    {
        float passTime = 0f;
        // bTime is the start time, because passTime is still 0 here. Each frame, passTime becomes
        // elapsed seconds and smooth becomes their fraction of time. Mathf.Lerp clamps that
        // fraction to 1, so the last callback receives exactly to.
        float bTime = UnityEngine.Time.time - passTime;
        float result = 0f;
        float smooth = 0f;
        while (passTime < time)
        {
            passTime = UnityEngine.Time.time - bTime;
            smooth = passTime / time;
            result = UnityEngine.Mathf.Lerp(from, to, smooth);
            callBack(result);
            yield return smooth;
        }
    }

    private IEnumerator PositionLerp(float time, UnityEngine.Vector3 from, UnityEngine.Vector3 to, Action<UnityEngine.Vector3> callBack)
    {
        float passTime = 0f;
        float bTime = UnityEngine.Time.time - passTime;
        UnityEngine.Vector3 result = UnityEngine.Vector3.zero;
        float smooth = 0f;
        while (passTime < time)
        {
            // Uses the same timing as AlphaLerp. Vector3.Lerp also clamps, so the final position
            // is exactly to even if the last frame overshoots the duration.
            passTime = UnityEngine.Time.time - bTime;
            smooth = passTime / time;
            result = UnityEngine.Vector3.Lerp(from, to, smooth);
            callBack(result);
            yield return smooth;
        }
    }
}
/*
 * 获得物品框slot
 * */
public class GainRewardSlot
{
    /// <summary>
    /// Binds one ResourceReward to a reward cell. mPage and mMutilLine must be set before SetInfo,
    /// because Anim reads them.
    /// </summary>
    public ResourceReward mReward = null;
    public UnityEngine.GameObject mObj = null;
    public int mPage;
    public bool mMutilLine; // 是否是多行
    public GainRewardSlot()
    {

    }
    public void SetInfo()
    {
        UICommon.SetResSprite(mObj, "reward_item_icon", mReward.mRewardType, mReward.mRewardID);
        UICommon.SetResFrameSprite(mObj, "reward_item_frame", mReward.mRewardType, mReward.mRewardID, mReward.mRewardCount);
        UICommon.SetResName(mObj, "reward_item_name", mReward.mRewardType, mReward.mRewardID, mReward.mRewardCount);
        GameCommon.SetUIText(mObj, "reward_item_count", mReward.mRewardCount.ToString());
        // The tips button carries the reward type and ID as TYPE and INDEX in its NiceData.
        NiceData data = GameCommon.GetButtonData(mObj, "small_tips_button");
        data.set("TYPE",mReward.mRewardType);
        data.set("INDEX", mReward.mRewardID);

        Anim();
    }
    public void Selected()
    {

    }
    public void UnSelected()
    {

    }

    private void Anim()
    {
        // Only first-page cells animate; cells on later pages leave reward_item_noanim as it was.
        if (mPage != 0)
        {
            return;
        }
        // The static copy is hidden while the animated one moves. It is shown again only by the
        // finish handler on the position tween below.
        GameCommon.SetUIVisiable(mObj, "reward_item_noanim", false);

        TweenRotation rotation = GameCommon.FindComponent<TweenRotation>(mObj, "reward_item_anim");
        if (rotation != null && rotation.duration > 0f)
        {
            // Each cell swings from -45 degrees around z to upright, while rising into place from
            // 300 below (multi-row) or 160 below. ResetToBeginning before PlayForward restarts a
            // tween that has already run.
            rotation.from = new UnityEngine.Vector3(0f, 0f, -45f);
            rotation.to = UnityEngine.Vector3.zero;
            rotation.enabled = true;
            rotation.ResetToBeginning();
            rotation.PlayForward();
        }

        TweenPosition position = GameCommon.FindComponent<TweenPosition>(mObj, "reward_item_anim");
        if (position != null && position.duration > 0f)
        {
            int top = mMutilLine ? -300 : -160;
            position.from = new UnityEngine.Vector3(0f, top, 0f);
            position.to = UnityEngine.Vector3.zero;
            // Clearing first stops a reused cell from collecting one more finish handler on every
            // SetInfo.
            position.onFinished.Clear();
            position.enabled = true;
            position.ResetToBeginning();
            position.PlayForward();

            position.AddOnFinished(delegate()
            {
                GameCommon.SetUIVisiable(mObj, "reward_item_noanim", true);
            });
        }

    }
}
/*
 * 得到属性奖励
 * */
public class ResourceReward
{
    /// <summary>
    /// The two-argument constructor leaves mRewardCount at 0, which WaBaoRewardWindow treats as a
    /// count to hide.
    /// </summary>
    public int mRewardID;
    public int mRewardType;
    public int mRewardCount;
    public ResourceReward(int id, int type, int count)
    {
        mRewardID = id;
        mRewardType = type;
        mRewardCount = count;
    }
    public ResourceReward(int id, int type)
    {
        mRewardID = id;
        mRewardType = type;
    }
    public ResourceReward()
    {

    }
}


public class FadeInOutWindow : tWindow
{
    /// <summary>
    /// Seconds the window stays fully visible before _OnTimeOver starts the fade; mFadeOutTime is
    /// the length of the fade.
    /// </summary>
    private float mWinExistTime = 2f;
    private float mFadeOutTime = 1.5f;

    public FadeInOutWindow()
    {

    }
    /// <summary>
    /// Alpha is reset to 1 first, so a window that was faded out reappears. Then InitOperate
    /// gathers state, SetWinContent draws it, and finally the timer starts.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);
        SetWinAlpha(1f);
        InitOperate();
        SetWinContent();
        WaitTime(mWinExistTime);
    }
    public virtual void InitOperate()
    {

    }
    public virtual void Reset()
    {

    }
    public virtual void SetWinContent()
    {

    }

    public override void _OnTimeOver()
    {
        // Only a window that is active in the hierarchy is faded. Otherwise the timeout neither
        // fades nor closes it.
        if (mGameObjUI != null && mGameObjUI.activeInHierarchy)
        {
            tWindowExtend.StartCoroutine(this, AlphaAnim(mFadeOutTime, 1f, 0f, this.SetWinAlpha));
        }
    }

    public void SetWinAlpha(float alpha)
    {
        if (mGameObjUI != null)
        {
            UIPanel panel = mGameObjUI.GetComponent<UIPanel>();
            if (panel == null)
            {
                return;
            }
            panel.alpha = alpha;
        }
    }

    public override void OnClose()
    {
        // Stops the fade and any subclass coroutines, such as GainRewardWindow's page filling,
        // when the window closes.
        tWindowExtend.StopAllCoroutine(this);
    }

    /// <summary>
    /// Reset runs before Close so subclass state is cleared. WaBaoMonsterWindow overrides this to
    /// add its NPC follow-up.
    /// </summary>
    public virtual void CloseWin()
    {
        Reset();
        Close();
    }

    /// <summary>
    /// Passes values from `from` to `to` to callBack over `time` seconds, then closes the window
    /// through CloseWin. With a time of 0 the loop body never runs and CloseWin runs at once.
    /// </summary>
    public IEnumerator AlphaAnim(float time, float from, float to, Action<float> callBack)
    {
        float passTime = 0f;
        float bTime = UnityEngine.Time.time - passTime;
        float result = 0f;
        float smooth = 0f;
        while (passTime < time)
        {
            passTime = UnityEngine.Time.time - bTime;
            smooth = passTime / time;
            result = UnityEngine.Mathf.Lerp(from, to, smooth);
            callBack(result);
            yield return smooth;
        }
        CloseWin();
    }
}
public class WaBaoRewardWindow : FadeInOutWindow
{
    public List<ResourceReward> rewardList = null;

    /// <summary>
    /// Set in InitOperate, which FadeInOutWindow.Open runs before SetWinContent. SetWinContent uses
    /// it without a null check.
    /// </summary>
    private UIGrid grid = null;

    public override void Reset()
    {
        rewardList = null;
        grid = null;
    }
    public override void InitOperate()
    {
        grid = this.GetComponent<UIGrid>("wabao_reward_grid");
    }
    public void SetDescribe(string describe)
    {
        SetText("describe", describe);
    }
    public override void SetWinContent()
    {
        if (rewardList == null)
        {
            return;
        }
        // MaxCount sets the number of cells before the children are read; reward i is drawn into
        // child i.
        grid.MaxCount = rewardList.Count;
        if (rewardList.Count > 0)
        {
            List<UnityEngine.Transform> transList = grid.GetChildList();
            for (int i = 0; i < rewardList.Count; ++i)
            {
                UnityEngine.GameObject go = transList[i].gameObject;
                ResourceReward re = rewardList[i];
                UnityEngine.GameObject item = GameCommon.FindObject(go, "small_tips_button");
                UICommon.SetResSprite(item, re.mRewardType, re.mRewardID);
                GameCommon.SetUIText(go, "count", re.mRewardCount.ToString());
                // The count label is hidden for a zero or negative count, such as a reward built
                // with the two-argument constructor.
                GameCommon.SetUIVisiable(go, "count", re.mRewardCount > 0);

                // The frame is drawn from the quality computed from type, ID and count, rather
                // than through SetResFrameSprite as in the mail attachment list.
                int rewardQuality = UICommon.GetResourceQuality(re.mRewardType, re.mRewardID, re.mRewardCount);
                UICommon.SetResFrameSpriteWithQuality(go, "frame", rewardQuality, false);

                UnityEngine.GameObject smallTips = GameCommon.FindObject(go, "small_tips_button");
                NiceData smallTipsData = smallTips.GetComponent<UIButtonEvent>().mData;
                smallTipsData.set("TYPE", re.mRewardType);
                smallTipsData.set("INDEX", re.mRewardID);
            }
            grid.Reposition();
        }
    }
}

public class WaBaoMonsterWindow : FadeInOutWindow
{
    private DataTable.DataRecord mConfigRecord = null;
    public int mNpcDBID = 0;
    public int mTreasureMapConfigIndex = 0;
    public string mMonsterName = string.Empty;

    public override void Reset()
    {
        mConfigRecord = null;
    }
    public override void InitOperate()
    {
        // Looks up the realm record by mTreasureMapConfigIndex. If it is missing, npcIndex stays
        // 0, the name stays empty, and the monster record is looked up with 0.
        DataTable.DataRecord treaseure = DataCenter.mTreasureMapRealm.GetRecord(mTreasureMapConfigIndex);
        int npcIndex = 0;
        mMonsterName = string.Empty;
        if (treaseure != null)
        {
            npcIndex = (int)treaseure.get("MODEL_ID");
            mMonsterName = (string)treaseure.get("NAME");
        }
        mConfigRecord = DataCenter.mMonsterConfigTable.GetRecord(npcIndex);
    }
    public override void SetWinContent()
    {
        // Without a monster record, nothing is drawn.
        if (mConfigRecord == null)
        {
            return;
        }
        SetText("monster_name", mMonsterName);

        string artAltas = (string)mConfigRecord["PORTRAIT_ATLAS"];
        string artSpriteName = (string)mConfigRecord["PORTRAIT_ID"];
        SetUISprite("monster_icon", artAltas, artSpriteName);
    }
    public override void CloseWin()
    {
        // After the base Reset and Close, the NPC with mNpcDBID is looked up. mNpcDBID survives
        // Reset, which only clears mConfigRecord.
        base.CloseWin();
        NpcObject npc = ObjectManager.Self.FindObjectByDBID(mNpcDBID) as NpcObject;
        if (npc != null)
        {
            // A troop member who is not the leader only resets the auto-task flag. A leader, or a
            // player without a troop, starts the NPC's Activity_Realm_Npc_Event AI with the guide
            // effect on and runs its event.
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop() && (!CharacterGameData.Self.mRoleTroopData.mbIsLeader))
            {
                AdjustAutoDoTask.ResetAutoDoTaskFlag();
            }
            else
            {
                Activity_Realm_Npc_Event do_event = npc.StartAI("Activity_Realm_Npc_Event") as Activity_Realm_Npc_Event;
                if (do_event != null)
                {
                    do_event.mShowGuideEffect = true;
                    do_event.DoEvent();
                }
            }
        }
    }

    /// <summary>
    /// This handler calls Reset and Close directly rather than CloseWin, so closing through
    /// bg_sprite skips the NPC follow-up that the timed fade-out runs.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose closeBtn = this.GetComponent<UIButtonClose>("bg_sprite");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = delegate ()
            {
                if (!IsOpen())
                {
                    return;
                }
                Reset();
                Close();
            };
        }
    }

    public override void Open(object param)
    {
        base.Open(param);
        // The handler is attached after base.Open, so after the content is drawn and the timer
        // started.
        CloseWinButton();
    }
}

/// <summary>
/// Base for windows whose opening and closing a team leader reports to the server.
/// </summary>
public class TeamWindow : tWindow
{
    public bool mIsLeader = false;
    public bool mIsOperateByTeam = false;

    public override void Open(object param)
    {
        base.Open(param);
        // CS_NotifyTeamWinOperate is sent only when both flags are set, with IS_OPEN true,
        // INBATTLE false and the subclass's window name.
        if (mIsOperateByTeam && mIsLeader)
        {
            tEvent e = Net.Start("CS_NotifyTeamWinOperate");
            e.set("IS_OPEN", true);
            e.set("INBATTLE", false);
            e.set("WIN_NAME", GetWinName());
            e.Start();
        }
    }

    public override void Close()
    {
        // The close notice is sent before base.Close and mirrors Open, with IS_OPEN false.
        if (mIsOperateByTeam && mIsLeader)
        {
            tEvent e = Net.Start("CS_NotifyTeamWinOperate");
            e.set("IS_OPEN", false);
            e.set("INBATTLE", false);
            e.set("WIN_NAME", GetWinName());
            e.Start();
        }
        base.Close();
    }

    /// <summary>
    /// Subclasses return the name sent as WIN_NAME; the base returns an empty string.
    /// </summary>
    public virtual string GetWinName()
    {
        return string.Empty;
    }
}

public class WaBaoWindow : TeamWindow
{
    /// <summary>
    /// Seconds the window stays before _OnTimeOver closes it. Unlike FadeInOutWindow, there is no
    /// fade.
    /// </summary>
    private float mWaitTime = 2f;
    public override string GetWinName()
    {
        return "WaBaoWindow";
    }
    public override void Open(object param)
    {
        base.Open(param);
        WaitTime(mWaitTime);
    }
    public override void _OnTimeOver()
    {
        // Goes through TeamWindow.Close, so a leader's close notice is also sent on timeout.
        Close();
    }
}
