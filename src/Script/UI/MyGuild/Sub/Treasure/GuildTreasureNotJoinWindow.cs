/*
 * Shows the guild treasure hunts the player can join, fetched from the server on each OnOpen.
 * Refresh sorts the list and fills a wrap content through a coroutine kept in mTweenWrapContent,
 * so a later Refresh or OnClose can stop the previous fill. Each row's join button carries its
 * GuildTreasureData. Joining checks the period quota, the time left and whether the group is full
 * before asking the server. On success it stores the returned data and switches to the
 * already-joined window, while a row's countdown reaching its end fetches the list again.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;
using Logic;
using System;

public class GuildTreasureNotJoinWindow : tWindow
{
    /// <summary>
    /// Holds the fill coroutine currently running, if any; at most one is kept.
    /// </summary>
    private Coroutine mTweenWrapContent = null;

    public GuildTreasureNotJoinWindow()
    {
    }

	public override void Init ()
    {
        EventCenter.StaticRegister("Button_guild_treasure_not_join_back_button", new WindowEventFactory(this, "GuildTreasureBackButton")); 
        EventCenter.StaticRegister("Button_guild_treasure_join_button", new WindowEventFactory(this, "GuildTreasureJoinButton")); 
        EventCenter.StaticRegister("Button_guild_treasure_start_button", new WindowEventFactory(this, "GuildTreasureStartButton")); 
	}

    /// <summary>
    /// Stops any fill still in progress so it does not keep writing into a closed window.
    /// </summary>
    public override void OnClose()
    {
        if(mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
    }

    public override void OnOpen()
    {
        MyGuildWindow window = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if(window != null)
        {
            window.VisibleGuildTreasureInfo(true);
        }
        // 请求一次数据
        RoleGuildData.RequestTreasureListToJoin((error, list) =>
        {
            if (error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }
            Refresh(list);
        });
    }

    public override bool Refresh(object param)
    {
        List<GuildTreasureData> list = new List<GuildTreasureData>();
        // A null param leaves an empty list, so the wrap is filled with zero rows.
        if (param != null)
        {
            list = param as List<GuildTreasureData>;
        }

        // Sorts the list object it was given in place; the renderer below indexes that same sorted
        // list.
        list.Sort(DefaultSort);

        UIWrapContent warp = GetComponent<UIWrapContent>("wrap");

        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }

        // The renderer is called with a wrap item and a list index, and it draws the entry at that
        // index.
        mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(warp, list.Count, (obj, index) =>
        {
            // warp content renderer
            ShowSingleTreasureInfo(obj, list[index]);
        }));

        return true;
    }

    /// <summary>
    /// Compares first on whether each group is full, then on mEndTime, using UICommon.SortList.
    /// </summary>
    int DefaultSort(GuildTreasureData a, GuildTreasureData b)
    {
        SortListParam p0 = new SortListParam(a.IsFullStarffed(), b.IsFullStarffed(), false);
        SortListParam p1 = new SortListParam(a.mEndTime, b.mEndTime, false);
        return UICommon.SortList(p0, p1);
    }

    void ShowSingleTreasureInfo(GameObject obj, GuildTreasureData data)
    {
        DataRecord treasureRecord = data.mRecord;
        if (treasureRecord == null)
        {
            return;
        }

        int treasureType = (int)treasureRecord["TREASURE_TYPE"];
        int treasureIndex = (int)treasureRecord["TREASURE_INDEX"];

        // Stores the reward's TYPE and INDEX on the small tips button as well as drawing its icon
        // and frame.
        GameObject icon = GameCommon.FindObject(obj, "small_tips_button");
        GameCommon.GetButtonData(icon).set("TYPE", treasureType);
        GameCommon.GetButtonData(icon).set("INDEX", treasureIndex);

        UICommon.SetResSprite(icon, "icon", treasureType, treasureIndex);
        UICommon.SetResFrameSprite(icon, "frame_icon", treasureType, treasureIndex);
        // The name is wrapped in a colour tag that "[-]" closes, so only the owner's name is
        // tinted.
        string coloredString = GameCommon.GetStrColorByRGB(175, 255, 114);
        GameCommon.SetUIText(obj, "name", string.Format(GameCommon.Translate("{0}{1}[-]的寻宝团"), coloredString, data.mSuonerName));

        int type = (int)treasureRecord["TREASURE_TOKEN_TYPE"];
        int index = (int)treasureRecord["TREASURE_TOKEN_ID"];
        UICommon.SetResSprite(obj, "treasure_map_icon", type, index);
        UICommon.SetResName(obj, "treasure_map_name", type, index);

        UILabel averageIncome = GameCommon.FindComponent<UILabel>(obj, "average_income");
        if (averageIncome != null)
        {
            averageIncome.text = string.Format(GameCommon.Translate("{0}/分"), treasureRecord["SPEED"]);
            UICommon.SetResSprite(averageIncome.gameObject, "income_icon", treasureType, treasureIndex);
        }

        // When this row's countdown reaches mEndTime, TreasureTimeOver runs and the whole list is
        // fetched again.
        SetCountdown(obj, "time", data.mEndTime, new CallBack(this, "TreasureTimeOver"));

        // The member count turns red once the group is full and is green otherwise.
        string memberCountColor = data.IsFullStarffed() ? GameCommon.GetStrColorByRGB(255, 90, 90) : GameCommon.GetStrColorByRGB(140, 240, 110);
        GameCommon.SetUIText(obj, "member_count", string.Format(GameCommon.Translate("{0}成员: {1}/{2}"), memberCountColor, data.mMemberCount, data.GetMaxMemberCount()));
        GameCommon.GetButtonData(obj, "guild_treasure_join_button").set("DATA", data);
    }

    /// <summary>
    /// Re-runs OnOpen, which sends a new list request and refreshes the rows when it answers.
    /// </summary>
    public void TreasureTimeOver(object obj)
    {
        OnOpen();
    }

    /// <summary>
    /// Closes this window and hides MyGuildWindow's treasure info only if the function info window
    /// actually opened.
    /// </summary>
    public void GuildTreasureBackButton(NiceData data)
    {
        if(UI.OpenWindow("MyGuildFunctionInfoWindow") != null)
        {
            Close();
            MyGuildWindow window = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (window != null)
            {
                window.VisibleGuildTreasureInfo(false);
            }
        }
        
    }

    public void GuildTreasureJoinButton(NiceData data)
    {
        // The GUILD_TREASURE quota must be above zero; the same check guards the start button.
        if (CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_TREASURE) <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日次数已用完"));
            return;
        }

        GuildTreasureData dataSelected = data.getObject("DATA") as GuildTreasureData;
        if (dataSelected == null)
        {
            return;
        }

        // Rejects a group whose end time is less than 3600 ahead of the server clock. For example,
        // an end of 10000 at a time of 7000 leaves 3000, so joining is refused.
        if((dataSelected.mEndTime - CommonParam.NowServerTime()) < 3600L)
        {
            UI.ShowTopMessage(GameCommon.Translate("该寻宝团即将结束,无法加入了"));
            return;
        }

        if(dataSelected.IsFullStarffed())
        {
            UI.ShowTopMessage(GameCommon.Translate("寻宝团已经满员了,请选择其它寻宝团"));
            return;
        }
        // Only after the server accepts the join is its treasure data stored on the role's guild
        // data. This window then closes only if GuildTreasureAlreadyJoinWindow opened.
        RoleGuildData.RequestJoinTreasure(dataSelected.mID, (error, serverTreasureData) =>
        {
            if (error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }
            // 加入正常
            // 存储 serverTreasureData
            CharacterGameData.Self.mRoleGuildData.InitTreasureData(serverTreasureData);
            // 打开下一个窗口
            if (UI.OpenWindow("GuildTreasureAlreadyJoinWindow") != null)
            {
                // 关闭自己
                Close();
            }
        });
    }

    /// <summary>
    /// Shares the join button's quota check, then opens the create window with no parameter.
    /// </summary>
    public void GuildTreasureStartButton(NiceData data)
    {
        if (CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_TREASURE) <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日次数已用完"));
            return;
        }

        UI.OpenWindow("GuildCreateTreasureWindow");
    }
}
