/*
 * Lists the guild's members grouped under title-level headers in a recycled scroll view, with
 * buttons for titles, impeachment, applications and leaving. Opening sets a request flag on the
 * guild data and refreshes; Refresh asks the guild data for title names through a callback and,
 * once they arrive and the window is still open, rebuilds the flat display list and restarts the
 * coroutine that lays out the scroll view. Closing stops that coroutine and drops the list, so a
 * late callback or row update finds nothing to draw.
 */
using UnityEngine;
using Logic;
using System;
using System.Collections;
using System.Collections.Generic;

public class MyGuildMemberInfoWindow : tWindow
{
    /// <summary>
    /// The running layout coroutine is kept here so a new refresh or a close can stop it before
    /// another starts.
    /// </summary>
    Coroutine mRefreshMember = null;
    /// <summary>
    /// A flat list mixing header rows (mData null, mTitleLevel set) and member rows (mData set,
    /// mTitleLevel left at 0).
    /// </summary>
    List<ShowInfo> mShowList = null;
    /// <summary>
    /// Title names indexed by title level minus one.
    /// </summary>
    List<string> mLevelTitles = null;

    class ShowInfo
    {
        public int mTitleLevel = 0;
        public GuildMemberData mData = null;
    }

	public override void Init()
	{
        EventCenter.StaticRegister("Button_guild_level_title_button", new WindowEventFactory(this, "LevelTitleButton"));
        EventCenter.StaticRegister("Button_guild_impeachment_president_button", new WindowEventFactory(this, "ImpeachmentPresidentButton"));
        
        EventCenter.StaticRegister("Button_guild_apply_button", new WindowEventFactory(this, "GuildApplyButton"));
        EventCenter.StaticRegister("Button_guild_leave_button", new WindowEventFactory(this, "GuildLeaveButton"));
        
	}

    public override void OnOpen()
    {
        CharacterGameData.Self.mRoleGuildData.SetTitleListRequestFlag(true);
        Refresh(null);
    }

    public override void OnClose()
    {
        if (mRefreshMember != null)
        {
            this.StopCoroutine(mRefreshMember);
            mRefreshMember = null;
        }
        if (mShowList != null)
        {
            mShowList.Clear();
        }
        mShowList = null;
    }

    public override bool Refresh(object param)
    {
        ShowApplyButtonNewIcon();
        CharacterGameData.Self.mRoleGuildData.GetMemberTitleNameList(titles =>
        {
            mLevelTitles = titles;
            // A null result becomes an empty list, so header rows fall back to an empty name.
            if (mLevelTitles == null)
                mLevelTitles = new List<string>();
            // The callback can run after the window closes; the title names are still stored, but
            // nothing is rebuilt.
            if (!IsOpen())
                return;

            InitShowData();
            if (mRefreshMember != null)
            {
                this.StopCoroutine(mRefreshMember);
                mRefreshMember = null;
            }
            mRefreshMember = this.StartCoroutine(RefreshMmeber());
        });

        return true;
    }

    public void ShowApplyButtonNewIcon()
    {
        GameObject applyButton = GetSub("guild_apply_button");
        if (applyButton == null)
            return;
        // The "new" marker shows only when applications are pending and the player is not a normal
        // member.
        bool bCanShow = CharacterGameData.Self.mRoleGuildData.mApplyDic.Count > 0;
        bool bNormal = CharacterGameData.Self.mRoleGuildData.IsNormalMember();
        GameCommon.SetUIVisiable(applyButton, "new_icon", bCanShow && !bNormal);
    }

    /// <summary>
    /// Builds one header per distinct title level, highest first, each followed by that level's
    /// members in DefaultSort order; members at levels 2, 5 and 2 give header 5, one member, header
    /// 2, two members.
    /// </summary>
    void InitShowData()
    {
        if (mShowList != null)
        {
            mShowList.Clear();
        }
        if (mShowList == null)
            mShowList = new List<ShowInfo>();

        List<int> titleList = new List<int>();
        List<GuildMemberData> tmpList = new List<GuildMemberData>();
        var iter = CharacterGameData.Self.mRoleGuildData.mMemberDic.Values.GetEnumerator();
        while (iter.MoveNext())
        {
            GuildMemberData data = iter.Current;
            tmpList.Add(data);
            if (!titleList.Contains(data.mTitleLevel))
                titleList.Add(data.mTitleLevel);
        }
        tmpList.Sort(DefaultSort);
        titleList.Sort((lhs1, lhs2) =>
            {
                return lhs2.CompareTo(lhs1);
            });
        for (int j = 0; j < titleList.Count; j++)
        {
            int nTitleLevel = titleList[j];
            mShowList.Add(new ShowInfo() 
            { 
                mTitleLevel = nTitleLevel,
                mData = null
            });
            for (int i = 0; i < tmpList.Count; i++)
            {
                if (tmpList[i].mTitleLevel == nTitleLevel)
                {
                    mShowList.Add(new ShowInfo()
                    {
                        mData = tmpList[i]
                    });
                }
            }
        }
    }

    IEnumerator RefreshMmeber()
    {
        yield return new WaitForEndOfFrame();
        NiceScrollView view = this.GetComponent<NiceScrollView>("member_scroll_view");
        view.mHideInactive = true;
        // Binds the display list to the scroll view with SetMemberInfo filling each row, after
        // waiting a frame.
        view.InitStart(10, mShowList.Count, SetMemberInfo);
        view.ResetPosition();
        UITable table = view.GetComponentInChildren<UITable>(true);
        Transform tran = table.transform;
        for (int i = 0; i < tran.childCount; i++)
        {
            if (tran.GetChild(i).gameObject.activeSelf)
            {
                // Active rows are moved back to the origin, then the table is repositioned after
                // 0.1 seconds.
                tran.GetChild(i).localPosition = Vector3.zero;
            }
        }
        yield return new WaitForSeconds(0.1f);
        table.Reposition();       
    }

    void SetMemberInfo(GameObject obj, int index)
    {
        // Out-of-range indices hide the row instead of throwing.
        if (index < 0 || index >= mShowList.Count)
        {
            obj.SetActiveBetter(false);
            return;
        }
        ShowInfo showInfo = mShowList[index];
        GuildMemberData data = showInfo.mData;
        GameCommon.SetUIVisiable(obj, "member_info", !(data == null));
        GameCommon.SetUIVisiable(obj, "title_info", data == null);
        if (data == null)
        {
            int nTitleLevel = showInfo.mTitleLevel;
            string titleName = string.Empty;
            // A title level outside 1..count shows only the level number; for example level 3 with
            // five names uses mLevelTitles[2].
            if (nTitleLevel > 0 && nTitleLevel <= mLevelTitles.Count)
            {
                titleName = mLevelTitles[nTitleLevel - 1];
            }
            GameCommon.SetUIText(obj, "title_name", string.Format("{0}(Lv.{1})", titleName, nTitleLevel));
        }
        else
        {
            string vipLevelStr = data.mVipLevel > 0 ? string.Format("V{0}", data.mVipLevel) : string.Empty;
            GameCommon.SetUIText(obj, "vip_level", vipLevelStr);
            GameCommon.SetUIText(obj, "name", data.mName);
            GameCommon.SetUIText(obj, "level", string.Format("Lv.{0}", data.mLevel));
            string professionStr = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)data.mProfession);
            GameCommon.SetUIText(obj, "profession", professionStr);
            GameCommon.SetUIText(obj, "fight_num", data.mFightPower.ToString());
            NiceData niceData = GameCommon.GetButtonData(obj, "player_head_icon_button");
            // The head icon button carries the member's identity so its click handler can use it
            // without looking the member up.
            niceData.set("ID", data.mID);
			niceData.set("LEVEL", data.mLevel);
            niceData.set("PLAYER_NAME", data.mName);
            niceData.set("PROFESSION", data.mProfession);
            niceData.set("HEAD_INDEX", data.mHeadIconIndex);
            niceData.set("ON_LINE", data.mbOnLine);
            UICommon.SetRoleHeadIcon(obj, "head_icon", (CHAR_PROFESSION)data.mProfession, data.mHeadIconIndex, false);
            bool bPosition = (data.mPosition != 0);
            UISprite sprite = GameCommon.FindComponent<UISprite>(obj, "position_icon");
            sprite.gameObject.SetActiveBetter(bPosition);
            if (bPosition)
            {
                // Any nonzero position shows an icon: position 2 gets one sprite and every other
                // nonzero value gets the other.
                bool bLeader = (data.mPosition == 2);
                sprite.spriteName = bLeader ? "gh_cy_13" : "gh_cy_14";
                sprite.MakePixelPerfect();
            }
            GameCommon.SetUIVisiable(obj, data.mbOnLine, new string[] { "online_des"});
            GameCommon.SetUIVisiable(obj, !data.mbOnLine, new string[] { "offline_des" });
            if (data.mbOnLine)
            {
                GameCommon.SetUIText(obj, "online_des", GameCommon.Translate("在线"));
            }
            else
            {
                // Seconds since the member's last login time are bucketed: over 365 days reads one
                // year, over 31 days one month, then whole days, hours or minutes, and anything
                // under a minute keeps the one-minute text; 90000 seconds is 1 day 1 hour and
                // shows one day.
                long offNowSeconds = CommonParam.NowServerTime() - data.mLoginTime;
                TimeSpan span = TimeSpan.FromSeconds(offNowSeconds);
                string strTime = GameCommon.Translate("1分钟前");
                if (span.Days > 365)
                {
                    strTime = GameCommon.Translate("1年前");
                }
                else if (span.Days > 31)
                {
                    strTime = GameCommon.Translate("1月前");
                }
                else if (span.Days > 0)
                {
                    strTime = string.Format(GameCommon.Translate("{0}天前"), span.Days);
                }
                else if (span.Hours > 0)
                {
                    strTime = string.Format(GameCommon.Translate("{0}小时前"), span.Hours);
                }
                else if (span.Minutes > 0)
                {
                    strTime = string.Format(GameCommon.Translate("{0}分钟前"), span.Minutes);
                }
                GameCommon.SetUIText(obj, "offline_des", strTime);
            }
        }
    }

    int DefaultSort(GuildMemberData a, GuildMemberData b)
    {
        SortListParam sortData1 = new SortListParam(a.mTitleLevel, b.mTitleLevel, false);
        SortListParam sortData2 = new SortListParam(a.mPosition, b.mPosition, false);
        SortListParam sortData3 = new SortListParam(a.mbOnLine, b.mbOnLine, false);
        SortListParam sortData4 = new SortListParam(a.mLevel, b.mLevel, false);

        // Keys are compared in the order title level, online state, position, then level, not the
        // order they were declared above.
        return UICommon.SortList(sortData1, sortData3, sortData2, sortData4);
    }

    public void ChangeMemberTitleSuccess(int titleLevel)
    {
        // Ignored while closed or before any list is built.
        if (!IsOpen() || mShowList == null || mShowList.Count == 0)
        {
            return;
        }

        bool needRefreshUI = false;
        foreach (ShowInfo showInfo in mShowList)
        {
            // Member rows keep mTitleLevel at 0, so apart from a title level of 0 this only
            // matches header rows, and the list is rebuilt only when the changed level is shown.
            if (showInfo.mTitleLevel == titleLevel)
            {
                needRefreshUI = true;
                break;
            }
        }
        if (needRefreshUI)
        {
            Refresh(null);
        }
    }

    public void LevelTitleButton(NiceData data)
    {
        UI.OpenWindow("GuildMemberTitleWindow");
    }

    public void ImpeachmentPresidentButton(NiceData data)
    {
        // A positive impeach id opens the impeachment window; otherwise the rules window opens.
        bool inImpeachment = CharacterGameData.Self.mRoleGuildData.mImpeachID > 0;
        if (inImpeachment)
        {
            UI.OpenWindow("GuildImpeachWindow");
        }
        else
        {
            UI.OpenWindow("GuildImpeachRuleWindow");
        }
    }

    public void GuildApplyButton(NiceData data)
    {
        UI.OpenWindow("GuildApplyWindow");
    }

    public void GuildLeaveButton(NiceData data)
    {
        UI.OpenWindow("GuildLeaveWindow");
    }
}
