/*
 * Drives the arena lobby window. Init registers the network and button handlers, and OnOpen
 * schedules UpdateRequestInfo every 10 seconds to fetch arena info. The search button toggles a
 * search state, shown through a timer that counts elapsed time. When the time runs out,
 * _OnTimeOver sends an enter request if still searching, and otherwise a cancel notice. A
 * search-result notification switches the window to a 3-second countdown drawn by Update. A
 * continue-search notification resets the search and explains why. Arena info replies that arrive
 * while this window is closed are passed on to the defense wait window.
 */
using System;
using UnityEngine;
using Logic;
using DataTable;

public class ArenaMainWindow : tWindow
{

	public override void Init()
	{
		Net.Register("CD_RequestArenaInfo", new WindowNetEventFactory(this, "OnNetResponseArenaInfo", 2, false));
		Net.Register("CD_NotifyCancelSearchArena", new DefineFactory<CEvent>(2, true));
		Net.Register("GC_NotifyArenaSearchResult", new WindowEventFactory(this, "OnNetNotifySearchResult"));
		Net.Register("CS_NotifyNeedContinueSearchArena", new WindowEventFactory(this, "OnNetNeedContinueSearch"));
		EventCenter.StaticRegister("Button_arena_search_button", new WindowEventFactory(this, "OnStartOrStopSearch"));
		EventCenter.StaticRegister("Button_arena_rule_button", new WindowEventFactory(this, "OnOpenRuleWindow"));
		EventCenter.StaticRegister("Button_arena_ranking_button", new WindowEventFactory(this, "OnOpenRankingWindow"));
		EventCenter.StaticRegister("Button_arena_report_button", new WindowEventFactory(this, "OnOpenReportWindow"));
		EventCenter.StaticRegister("Button_return_town_button", new WindowEventFactory(this, "OnReturnMainTown"));
	}

	public override void OnOpen()
	{
        // OnOpen resets all flags. SetSearchState(false, false) also stops any running search-time
        // updater.
        mbActivityStarted = false;
        SetSearchState(false, false);
        mbSearchSucceed = false;

        // The search button stays hidden until the first info reply reports that the activity has
        // started.
        SetVisible("arena_search_button", false);
        SetVisible("arena_start_time", false);
        SetVisible("last_wait_count_info", false);


        // The earlier poller is finished so that reopening the window does not leave two running.
        if (mUpdateRequestInfoEvent != null) {
            mUpdateRequestInfoEvent.Finish();
        }

        mUpdateRequestInfoEvent = EventCenter.WaitUpdate(this, "UpdateRequestInfo", null, 10f);
        // Requests the info at once instead of waiting for the first 10-second tick.
        UpdateRequestInfo(null);
	}

	public override void OnClose()
	{
		base.OnClose();
		// Stops polling so that no info requests go out while the window is closed.
		if(mUpdateRequestInfoEvent != null){
			mUpdateRequestInfoEvent.Finish();
			mUpdateRequestInfoEvent = null;
		}

        if (mUpdateSearchTimeEvent != null) {
            mUpdateSearchTimeEvent.Finish();
        }

		// A search still running when the window closes is cancelled on the server.
		if (mbSearching){
			tEvent ev = GetEventCenter().StartEvent("CD_NotifyCancelSearchArena");
			ev.Start ();
		}
        
        StopUpdate();
    }

    /// <summary>
    /// Called both by the scheduled updater and directly from OnOpen, where p is null.
    /// </summary>
    public bool UpdateRequestInfo(object p)
    {
        tEvent ev = Net.Start("CD_RequestArenaInfo");
        ev.Start();
        return true;
    }

    public void OnStartOrStopSearch(tNiceData p)
    {
        // Toggles the search, resetting the elapsed-time display when a new search starts.
        SetSearchState(!mbSearching,false);

        WaitTime(3f);
    }

    //查看规则
    public void OnOpenRuleWindow(tNiceData p)
    {
        UI.OpenWindow("ArenaRuleWindow");
    }

    //查看擂台排行
    public void OnOpenRankingWindow(tNiceData p)
    {
        UI.OpenWindow("ArenaRankingWindow");
    }

    //查看战报
    public void OnOpenReportWindow(tNiceData p)
    {
        UI.OpenWindow("ArenaReportWindow");
    }

    //返回主城
    public void OnReturnMainTown(tNiceData p)
    {
        tEvent ev = GetEventCenter().StartDefaultEvent("CS_RequestReturnMainTown");
        ev.Start();
    }

    public void OnNetNotifySearchResult(tNiceData p)
    {
        DateTime t = GameCommon.NowServerDateTime();
        // Stores the server time as HH:mm in the static field; for example, 9:05 gives "09:05".
        msStartEnterArenaTime = string.Format("{0:D2}:{1:D2}", t.Hour, t.Minute);
        msFlame = 0;
        // SetSearchState calls StopUpdate here, so StartUpdate must come after it or the countdown
        // would not run.
        SetSearchState(false,true);
        mbSearchSucceed = true;
        SetVisible("arena_search_button", false);
        mWaitEnterStartTime = CommonParam.NowServerTime();
        StartUpdate();
        // Draws the first countdown frame right away.
        Update(0);
    }

    public override bool Update(float secondTime)
    {
        // With 1 unit of server time elapsed, this shows 2. From 3 units on, it clamps to 0 and
        // returns false.
        long wait = CommonParam.NowServerTime() - mWaitEnterStartTime;
        int leftWait = 3 - (int)wait;
        if (leftWait < 0) {
            leftWait = 0;
        }
        SetText("count_down_text", leftWait.ToString() + GameCommon.Translate("秒钟后进入..."));
        return leftWait > 0;
    }

    public void OnNetNeedContinueSearch(tNiceData p)
    {
        mbSearchSucceed = false;
        SetVisible("arena_search_button", true);
        SetSearchState(false, false);
        // Any result other than the two known codes falls through to the generic "keep searching"
        // prompt.
        int result = (int)p["RESUTL"];
        if (result == (int)ARENA_REQUEST_RESUTL.ARENA_NO_START) {
            UI.ShowTopMessage(GameCommon.Translate("斗兽场活动还未开始"));
        } else if (result == (int)ARENA_REQUEST_RESUTL.ARENA_ALREADY_SUCCEED) {
            UI.ShowTopMessage(GameCommon.Translate("您本次已经占领过一个擂台，请给其他玩家留个机会吧"));
        } else {
            UI.ShowTopMessage(GameCommon.Translate("请继续搜索挑战"));
        }
    }

    public void OnNetResponseArenaInfo(tEvent respEvt, tEvent requestEvt)
    {
        if (!IsOpen()) //非本窗口，说明是防守的请求
        {
            // The reply is passed on only if the defense wait window exists and is open; otherwise
            // it is dropped.
            ArenaDefenseWaitWindow waitWindow = UI.GetWindow("ArenaDefenseWaitWindow") as ArenaDefenseWaitWindow;
            if (waitWindow != null && waitWindow.IsOpen())
            {
                waitWindow.OnNetResponseArenaInfo(respEvt, requestEvt);
            }

            return;
        }

        // STARTED controls the closed description, the start-time line and the search button.
        bool bStart = (bool)respEvt["STARTED"];
        GameObject arenaInfo = GetSub("arena_info");
        if (arenaInfo != null)
        {
            GameCommon.SetUIText(arenaInfo, "level", (string)respEvt["ARENA_LEVEL"] + GameCommon.Translate("阶"));
            GameCommon.SetUIText(arenaInfo, "count", (string)respEvt["ARENA_COUNT"]);
            GameCommon.SetUIText(arenaInfo, "last_count", (string)respEvt["LAST_COUNT"]);

            string minlevel = (string)respEvt["MIN_LEVEL"];
            string maxlevel = (string)respEvt["MAX_LEVEL"];
            GameCommon.SetUIText(arenaInfo, "level_limit", string.Format("Lv{0}~Lv{1}", minlevel, maxlevel));
            GameCommon.SetUIVisiable(arenaInfo, "close_des", !bStart);
            // LAST_TIME is read as an int, while the other info fields are read as strings.
            SetOverTime(arenaInfo, "time", (int)respEvt["LAST_TIME"]);
        }

        SetVisible("arena_start_time", !bStart);
        if (!bStart)
        {
            SetText("arena_start_time_text", (string)respEvt["START_TIME"]);
        }
        else
        {
            // A negative WAIT_COUNT hides the queue line. A count of 0 still shows it.
            int waitCount = (int)respEvt["WAIT_COUNT"];
            if (waitCount >= 0)
            {
                SetVisible("last_wait_count_info", true);
                SetText("last_wait_count_info", string.Format(GameCommon.Translate("前面有{0}位挑战者"), waitCount.ToString()));
            }
            else
            {
                SetVisible("last_wait_count_info", false);
            }
        }

        ResetArenaStarted(bStart);
    }

    public void ResetArenaStarted(bool bStart)
    {
        // This acts only when the started state changes. So once a search result has hidden the
        // button, later replies with the same state leave it hidden. OnOpen clears the flag, so
        // the first reply after opening always applies.
        if (mbActivityStarted != bStart)
        {
            mbActivityStarted = bStart;
            SetVisible("arena_search_button", bStart && !mbSearchSucceed);
        }
    }

    public override void _OnTimeOver()
    {
        // The branch is picked by the search state at the moment the time runs out, not when the
        // wait began.
        if (mbSearching) {
            tEvent ev = GetEventCenter().StartEvent("CS_RequestEnterArena");
            ev.set("SEARCH", mbSearching);
            ev.Start();
        } else {
            tEvent ev = GetEventCenter().StartEvent("CD_NotifyCancelSearchArena");
            ev.Start();
        }
    }

    public void SetSearchState(bool bSearching,bool bShowResult)
    {
        mbSearching = bSearching;
        SetVisible("search_time", mbSearching);
        SetVisible("search_icon", !mbSearching);
        SetVisible("cancel_icon", mbSearching);
        // The result panel shows only when the search is stopped because a result arrived.
        SetVisible("search_result", !bSearching && bShowResult);
        if (!bSearching && bShowResult) {
            StopUpdate();
        }

        if (mbSearching) {
            // Records when the search started, for the elapsed-time display.
            mServerStartSearchTime = CommonParam.NowServerTime();
            // Finishes the previous updater before starting a new one, so that only one
            // half-second ticker writes search_time.
            if (mUpdateSearchTimeEvent != null) {
                mUpdateSearchTimeEvent.Finish();
            }

            mUpdateSearchTimeEvent = EventCenter.WaitUpdate(this, "UpdateWaitTime", null, 0.5f);
            SetText("search_time", "00:00");
        } else {
            if (mUpdateSearchTimeEvent != null) {
                mUpdateSearchTimeEvent.Finish();
                
            }
        }

    }

    public bool UpdateWaitTime(object p)
    {
        // Shows the server time elapsed since the search started.
        SetText("search_time", GameCommon.FormatTime(CommonParam.NowServerTime() - mServerStartSearchTime,true));
        return true;
    }

    /// <summary>
    /// These static fields are shared by all instances and keep their values after the window
    /// closes.
    /// </summary>
    public static int msFlame = 0;
    public static string msStartEnterArenaTime = "00:00";
    bool mbSearching = false;
    bool mbActivityStarted = false;
    bool mbSearchSucceed = false;
    long mServerStartSearchTime = 0;
    
    Logic.tEvent mUpdateRequestInfoEvent;
    Logic.tEvent mUpdateSearchTimeEvent;

    long mWaitEnterStartTime = 0;
}
