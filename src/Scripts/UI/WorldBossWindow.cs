/*
 * Drives a world boss window that shows the boss's remaining HP and leave countdown, the player's
 * own rank and damage, a ranked damage list, a rank reward table and a fight button. Open finds
 * the boss NPC from the id passed in, fills the fixed labels and the reward grids, then asks the
 * server for the damage list. The response handler calls Refresh, which fills the left panel,
 * requests fresh activity data and starts a coroutine that lays out the list rows. The activity
 * data callback fills the cooldown and cost fields that GetSurplusCd, GetSurplusCost and
 * FightButton read, so those values are only meaningful after that callback has run. OnClose
 * clears all of this state and stops any running layout coroutine.
 */
using UnityEngine;
using System.Collections;
using ClientLocalMessages;
using Logic;
using System.Collections.Generic;

public class WorldBossWindow : tWindow
{
    /// <summary>
    /// Set only when the object found by id is exactly an NpcObject; RequespFight does nothing
    /// while this is null.
    /// </summary>
    NpcObject mWorldBossNpc = null;
    int mActivityID = 0;
    int mTotalCost = 0; // 世界bOss总共需要消耗的钻石
    int mTotalTime = 0;  // 世界boss总共需要的时间
    /// <summary>
    /// Start of the current cooldown in server seconds; the cooldown ends at mLastTime +
    /// mTotalTime.
    /// </summary>
    int mLastTime = 0;  // 这次世界boss进入的时间
	/// <summary>
	/// Handle of the running list-layout coroutine, kept so a newer response or closing the window
	/// can stop it before it keeps moving rows.
	/// </summary>
	UnityEngine.Coroutine mRereshDamageList; 

	/// <summary>
	/// Cached only while the paid-skip cost is on screen; UpdateCdCost returns false once these are
	/// null.
	/// </summary>
	UILabel mCostShadowLabel = null;
	UILabel mCostOutlineLabel = null;
	
    public WorldBossWindow()
    { }

    public override void Init()
    {
        // The second argument matches the name of a public handler method below, so renaming
        // FightButton, DamageRankButton or AwardButton also means changing these strings.
        EventCenter.StaticRegister("Button_world_boss_fight_button", new WindowEventFactory(this, "FightButton"));
		EventCenter.StaticRegister("Button_world_boss_damage_rank_button", new WindowEventFactory(this, "DamageRankButton"));
		EventCenter.StaticRegister("Button_world_boss_rank_award_button", new WindowEventFactory(this, "AwardButton"));
        Net.Register("CS_RequestDamageList", new DefineFactory<CS_RequestDamageList>(2, true));
    } 
 
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // The open parameter must convert to an int object id; Convert.ToInt32 throws if it can't
        // be converted.
        int npcID = System.Convert.ToInt32(param);
        InitWorldBossNpc(npcID);
        InitActivityID();

		InitDamageList();
        InitAwardInfo();
        InitLeftInfo();

        // Starting state is an enabled fight button and a hidden reward panel; the damage list is
        // only made visible when Refresh runs.
        SetFightButtonActive(true);
        ShowAwardInfo(false);

		// The reply arrives later, and its handler calls Refresh only if the window is still open.
		RequestDamagetList();
    }

    public override bool Refresh(object param)
    { 
		// Expects the damage list response event; every field read below comes from it.
		Logic.tEvent respEvt = param as Logic.tEvent;	
		
		bool bAwary = false;
		ShowLeftInfo(respEvt, out bAwary);

        // A dead boss here means HP at or below zero, while ShowLeftInfo treats only an HP of
        // exactly zero as dead.
        float hp = (float)respEvt.get("HP");
        // Activity data is fetched again on every refresh, so the cooldown and remaining count
        // track the server.
        RequestActivetyData(hp <= 0, bAwary);
		ShowDamageList(true, respEvt);
		return true;
    }

    public override void OnClose()
    {
        mWorldBossNpc = null;
        mActivityID = 0;
        mTotalCost = 0;
        mTotalTime = 0;
        mLastTime = 0;
            
		mCostShadowLabel = null;
		mCostOutlineLabel = null;

		// Stops the layout coroutine so it can't keep moving rows after the window closes.
		if( mRereshDamageList != null )
		{
			this.StopCoroutine(mRereshDamageList);
			mRereshDamageList = null;
		} 
    }

    private void InitWorldBossNpc(int id)
    {
        ObjectManager mgr = ObjectManager.Self;
        BaseObject obj = mgr.GetObject(id);
        // Compares exact runtime types, so an object whose class derives from NpcObject is not
        // accepted.
        if (obj != null && obj.GetType() == typeof(NpcObject))
        {
            mWorldBossNpc = obj as NpcObject;
        }
        if (mWorldBossNpc == null )
        {  LOG.logError("can not find world boss npc"); }
    }

    void InitActivityID()
    {
        mActivityID = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.WORLD_BOSS);
    }

    void InitLeftInfo()
    {
        string npcName = string.Empty;
        if (mWorldBossNpc != null)
        {
            npcName = mWorldBossNpc.mName;
        }
        GameObject boss = GetSub("boss_info");
        GameCommon.SetUIText(boss, "boss_name", npcName);
        GameCommon.SetUIText(boss, "leave_time_text", GameCommon.Translate("离开时间"));
        GameCommon.SetUIText(boss, "surplus_hp_text", GameCommon.Translate("剩余血量"));

        GameObject self = GetSub("self_info");
        GameCommon.SetUIText(self, "ranking_text", GameCommon.Translate("您的排名"));
        GameCommon.SetUIText(self, "damage_text", GameCommon.Translate("伤害"));
        GameCommon.SetUIText(self, "damage_percent_text", GameCommon.Translate("伤害比例"));
    }

    void RequestActivetyData(bool bBossDie, bool bAwary)
    {
        // Copied to a local so the callback uses the id from request time, even if OnClose has
        // reset the field to 0 by then.
        int activityId = mActivityID;

        CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(activityId, () =>
        {
            ActivityDataEntry entry = CharacterGameData.Self.mActivityData.GetActivityEntry(activityId);
            // These three fields feed GetSurplusCd and GetSurplusCost, so they must be set before
            // ShowFightButtonInfo runs.
            mLastTime = entry.mLastTime;
            mTotalCost = (int)entry.mActivityConfigRecord["MAX_COST"];
            mTotalTime = (int)entry.mActivityConfigRecord["CD_TIME"];
            ShowFightButtonInfo(entry, bBossDie, bAwary);
        });
    }

    // 返回结果以秒为单位
    int GetSurplusCd()
    {
        // Example: mLastTime 1000, mTotalTime 600 and server time 1300 give 300; the result turns
        // negative once the cooldown is over.
        return (int)(mLastTime + mTotalTime - CommonParam.NowServerTime());
    }

    // 返回结果以钻石为单位
    int GetSurplusCost()
    {
        // Cost scales with the share of cooldown left. Example: 300 s left of 600 with a full cost
        // of 100 gives a ratio of 0.5 and a cost of 50.
        float cd = GetSurplusCd();
        float cdRatio = 0f;
        // With a zero total time the ratio stays 0, so the cost is 0 and there is no division by
        // zero.
        if (mTotalTime > 0)
        {
            cdRatio = cd / mTotalTime;
        } 
        // The cast truncates, so a nearly finished cooldown can cost 0. For example, 1 s of 600 at
        // full cost 100 gives 0.16, which becomes 0.
        int cost = (int)(cdRatio * mTotalCost);
        // A negative cost only comes from a cooldown that has passed; it becomes 1, while an exact
        // 0 stays 0.
        if (cost < 0)
        { cost = 1; }

        return cost;
    }
	
	void RequestDamagetList()
	{
		CS_RequestDamageList start = Net.Start("CS_RequestDamageList") as CS_RequestDamageList;
		// Asks for at most 50 rows of the damage ranking.
		start.set("MAX_NUM", 50);
		
		start.Start(resp  => {
                    ERROR_CODE errorCode = (ERROR_CODE)((int)resp.get("RESULT"));
                    if (errorCode == ERROR_CODE.ERROR_NONE)
                    { 
					    // The reply can arrive after the window has closed, so the UI is only
					    // refreshed while it is open.
					    if (IsOpen())
					    {
						    Refresh(resp);
					    }
				    }
				    else
				    {
					    UI.ShowTopMessage(errorCode);
				    } 
                });
	}
	
	/// <summary>
	/// Fills the boss panel (HP percent and leave countdown) and the player's panel (rank, damage,
	/// damage share), and reports through bAwary whether the boss has left.
	/// </summary>
	void ShowLeftInfo(Logic.tEvent respEvt, out bool bAwary)
	{
		float hp = (float)respEvt.get("HP");
        float maxHP = (float)respEvt.get("MAX_HP");
		GameObject boss = GetSub("boss_info");
		
		// A whole percent is shown without decimals, anything else with two. For example,
		// 2500/10000 gives "25%" and 1234/10000 gives "12.34%".
		float percent = hp / maxHP * 100;  
        int wholePercent = (int)percent;
        string percentText = wholePercent == percent ? percent.ToString() : percent.ToString("f2");
        percentText += "%";
        GameCommon.SetUIText(boss, "surplus_hp", percentText);

        long serverTime = CommonParam.NowServerTime();
        // serverTime is passed by reference, and the value it holds after the call is the time the
        // leave countdown targets.
        bAwary = UICommon.IsWorldBossAwary(ref serverTime);
        bool bBossDie = (hp == 0);
        if (bAwary == false && bBossDie == false)
        {
            // When the countdown ends it calls WorldBossLeave with the boss panel as its argument,
            // which marks the fight as ended.
            SetCountdownTime(boss, "leave_time", serverTime, new CallBack(this, "WorldBossLeave", boss));
        }
        else
        {
            WorldBossLeave(boss);
        }

        int selfRank = 0;
        // Each field keeps 0 when the response doesn't have it; if it is present it is read again
        // and cast to int.
        bool bRet = respEvt.get("SELF_RANK", out selfRank);
        if (bRet)
        { selfRank = (int)respEvt.get("SELF_RANK"); }

        int selfHP = 0;
        bRet = respEvt.get("SELF_HP", out selfHP);  
        if (bRet)
        { selfHP = (int)respEvt.get("SELF_HP"); }

        GameObject self = GetSub("self_info");

        // A missing rank (0) and any rank above 500 both show as ">500".
        string strRank = (selfRank == 0 || selfRank > 500) ? ">500" : selfRank.ToString();
		GameCommon.SetUIText(self, "ranking_num", strRank);
		GameCommon.SetUIText(self, "damage_num", selfHP.ToString());
		
		// selfHP is an int but maxHP is a float, so this is float division and doesn't truncate to
		// 0.
		percent = selfHP / maxHP * 100; 
        wholePercent = (int)percent;
        percentText = wholePercent == percent ? percent.ToString() : percent.ToString("f2");
        percentText += "%";
        GameCommon.SetUIText(self, "damage_percent_num", percentText);
	}
	
	void ResetPositionView()
	{
		UIScrollView scroll = GetComponent<UIScrollView>("right_scrool_view");
		if(scroll != null)
		{
			scroll.ResetPosition();
		}
	}

    void SetFightButtonActive(bool bActive)
    {
        GameObject buttonRoot = GetSub("world_boss_fight_button");
        // Yellow outline means enabled and gray means disabled; this only changes the look,
        // because clicks are still checked in FightButton.
        eButtonLabelOutlineColor color = bActive ? 
            eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(buttonRoot, color);
    }

    private void ShowFightButtonInfo(ActivityDataEntry data, bool bDie, bool bAwary)
    { 
        // Having used every daily entry greys the button, but the flags below are still written so
        // a click shows the right message.
        bool bComplete = data.HaveAllComplete();
        if (bComplete)
        { SetFightButtonActive(false); }

        int cd = GetSurplusCd();
        bool bNoCd = (cd <= 0);
        // The diamond-cost panel appears only while a cooldown remains and nothing else blocks
        // entry; in every other case the remaining-count panel is shown.
        bool bHaveCost = (bComplete == false && bNoCd == false && bDie == false && bAwary == false);
        GameObject parent = GetSub("world_boss_fight_button");
        // These flags are stored on the button itself and read back by FightButton when it is
        // clicked.
        NiceData niceButton = GameCommon.GetButtonData(parent);
        niceButton.set("COMPLETE", bComplete);
        niceButton.set("DIE", bDie);
        niceButton.set("LEAVE", bAwary);
        niceButton.set("NEED_LEVEL", data.mNeedLevel);

        //////有CD
        GameObject cdObj = GameCommon.FindObject(parent, "info");
		cdObj.SetActiveBetter( bHaveCost);

        //////没CD
        GameObject commonObj = GameCommon.FindObject(parent, "common_info");
		commonObj.SetActiveBetter( !bHaveCost );
        if (bHaveCost == false)
        {
            int surplus = data.mTotalCount - data.mAccessCount;
            // Clamped so the count never shows below zero when the access count is higher than the
            // total.
            surplus = System.Math.Max(0, surplus);
            GameCommon.SetUIText(commonObj, "count", string.Format(GameCommon.Translate("剩余次数({0}/{1})"), surplus, data.mTotalCount));
        }
        else
        {
			mCostShadowLabel = GameCommon.FindComponent<UILabel>(cdObj, "cost_shadow_num");
			// Shows the full cost at first; UpdateCdCost then replaces it with the falling cost.
			mCostShadowLabel.text = mTotalCost.ToString();
        
			mCostOutlineLabel = GameCommon.FindComponent<UILabel>(cdObj, "cost_outline_num");
			mCostOutlineLabel.text = mTotalCost.ToString();
        
            // Schedules UpdateCdCost with a 0.5 s interval argument; it returns false once the
            // window closes, the labels are cleared or the cooldown is over.
            Logic.EventCenter.WaitUpdate(this, "UpdateCdCost", null, 0.5f);

			// The countdown targets now plus the remaining seconds, and when it ends
			// FightButtonCDOver switches back to the free-entry panel.
			SetCountdownTime(cdObj, "count_down", CommonParam.NowServerTime() + cd, new CallBack(this, "FightButtonCDOver", 0));
        }
    }

	/// <summary>
	/// Called when the cooldown countdown ends: hides the cost panel and shows the normal entry
	/// panel, like the free-entry branch of ShowFightButtonInfo.
	/// </summary>
	public void FightButtonCDOver(object   obj)
	{
		GameObject parent = GetSub("world_boss_fight_button");
		
		GameObject cdObj = GameCommon.FindObject(parent, "info");
		cdObj.SetActiveBetter( false );
		
		GameObject commonObj = GameCommon.FindObject(parent, "common_info");
		commonObj.SetActiveBetter( true );
	}

    public bool UpdateCdCost(object obj)
    {
        // Returning false here stops the cost updates from changing anything once they no longer
        // apply.
        if (IsOpen() == false || mCostShadowLabel == null || mCostOutlineLabel == null || GetSurplusCd() <= 0)
        { return false; }

        int cost = GetSurplusCost();
        mCostShadowLabel.text = cost.ToString();
        mCostOutlineLabel.text = cost.ToString();
        return true;
    }

    /// <summary>
    /// Receives the boss panel as an object; if it isn't a GameObject, only the fight button is
    /// greyed.
    /// </summary>
    public void WorldBossLeave(object obj)
    {
        GameObject go = obj as GameObject;
        if (go != null)
        {
            GameCommon.SetUIText(go, "leave_time", GameCommon.Translate("已结束"));
        }
        SetFightButtonActive(false);
    }

    /// <summary>
    /// Sets the fixed texts for the reward button, both fight-button panels and the damage list
    /// header; the data itself is filled later.
    /// </summary>
    void InitDamageList()
    {
        SetAllLabels(GetSub("world_boss_rank_award_button"), GameCommon.Translate("排行奖励")); 

        GameObject parent = GetSub("world_boss_fight_button");
        GameObject content = GameCommon.FindObject(parent, "common_info");
        GameCommon.SetAllLabelText(content, GameCommon.Translate("立即挑战")); 
        content = GameCommon.FindObject(parent, "info");
        GameCommon.SetAllLabels(content, "button_label", GameCommon.Translate("挑战"));
        UICommon.SetResSprite(content, "cost_icon", RESOURCE_TYPE.RESOURCE_DIAMOND);

        content = GetSub("damage_title_info");
        GameCommon.SetUIText(content, "title_rank", GameCommon.Translate("排名"));
        GameCommon.SetUIText(content, "title_name", GameCommon.Translate("玩家名"));
        GameCommon.SetUIText(content, "title_damage", GameCommon.Translate("伤害"));
        GameCommon.SetUIText(content, "title_damge_percent", GameCommon.Translate("伤害比例"));
    } 
	
	void ShowDamageList(bool bVisible, Logic.tEvent respEvt)
	{   
		// The damage list and the reward panel each hide the other's toggle button, so only the
		// button for the hidden view is shown.
		SetVisible(bVisible, new string[]{ "world_boss_rank_award_button"}); 
		
		GameObject content = GetSub("content");
		GameCommon.SetUIVisiable(content, bVisible, new string[]{ "damage_title_info", "rank_wrap" }); 

		if( bVisible )
		{	
			// Stops an earlier layout before starting a new one, so two coroutines don't move the
			// same rows at once.
			if( mRereshDamageList != null )
			{
				this.StopCoroutine(mRereshDamageList);
				mRereshDamageList = null;
			}
			mRereshDamageList = this.StartCoroutine(RereshDamageList(respEvt));
		}
	} 
	
	/// <summary>
	/// Builds the ranking from the response, sorts it, binds it to the wrap content, then places
	/// rows over several frames.
	/// </summary>
	IEnumerator RereshDamageList(Logic.tEvent respEvt)
	{
		// 使用 一个coroutine 来确保排列正确
		List<DamageInfo> dataList = new List<DamageInfo>();
		DataTable.NiceTable table = respEvt.getTable("DAMAGE_LIST");
		foreach( DataTable.DataRecord record in table.GetAllRecord().Values )
		{
			DamageInfo info = new DamageInfo();
			info.mDBID = (int)(record["ID"]);
			info.mLevel = (int)(record["LEVEL"]);
			info.mName = (string)(record["NAME"]);
			info.mOccupation = (int)(record["OCCUPATION"]);
			info.mHP = (int)(record["HP"]);
			info.mbSelf = (info.mDBID == CharacterGameData.Self.mRoleBaseData.mDBID);
			dataList.Add(info);
		}
		// The order comes from UICommon's comparer, and row position in the sorted list is the
		// rank that is shown.
		dataList.Sort(UICommon.SordWorldBossDamageList);
		
		float bossMaxHp = (float)respEvt.get("MAX_HP");
		
		int maxCount = dataList.Count; 
	
		UIWrapContent wrapContent = GetComponent<UIWrapContent>("rank_wrap");
		wrapContent.cullContent = false; 
		// Wrap indices run from 1-maxCount up to 0, so realIndex is zero or negative and
		// -realIndex is the list position. For example, with 3 entries realIndex 0, -1 and -2 map
		// to rows 0, 1 and 2.
		wrapContent.minIndex = 1 - maxCount;
		wrapContent.maxIndex = 0;
		wrapContent.onInitializeItem = delegate(GameObject item, int wrapIndex, int realIndex) 
		{   
			// Items outside the data range, including every item when the list is empty, are
			// hidden.
			if( -realIndex >= 0 && -realIndex < maxCount )
			{
				item.SetActiveBetter(true);
				SetDamageInfo(item, dataList[-realIndex], -realIndex, bossMaxHp); 
			}
			else
			{
				item.SetActiveBetter(false);
			}
		};
		wrapContent.SortAlphabetically();
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrapContent.gameObject);
		if( scrollView != null ) scrollView.ResetPosition();
		 
		Transform gridTransform = wrapContent.transform; 
		//need the all position to be cleared to (0,0,0); 
		for (int  i = 0; i < gridTransform.childCount; i++)
		{
			// Active rows are moved to the origin before the wait, which clears earlier
			// placements.
			if( gridTransform.GetChild(i).gameObject.activeSelf )
			{
				gridTransform.GetChild(i).localPosition = Vector3.zero; 
			}
		}
		// The short wait lets the wrap content and scroll view settle before the rows are placed
		// by hand.
		yield return new WaitForSeconds(0.1f); 
		
		List<Transform> childTrans = new List<Transform>();  
		for (int  i = 0; i < wrapContent.transform.childCount; i++)
		{
			childTrans.Add( wrapContent.transform.GetChild(i) ); 
		} 
		// Rows are ordered by object name and then stacked down by itemSize. For example, with
		// itemSize 100 the y positions are 0, -100, -200.
		childTrans.Sort(UIGrid.SortByName); 
		for( int i =0, imax = childTrans.Count; i < imax; ++i )
		{  
			// Moves one row per frame.
			yield return new WaitForEndOfFrame();
			Transform t = childTrans[i]; 
			t.localPosition = new Vector3(0f, -i * wrapContent.itemSize, 0f);
		} 
	}
	
	void SetDamageInfo(GameObject obj, DamageInfo info, int pos, float bossMaxHp)
	{
		// Converts the zero-based position to a one-based rank; ranks 1 to 3 get icons, and later
		// ranks show a number, styled separately for the player's own row.
		++pos;
		GameCommon.SetUIVisiable(obj, pos == 1, new string[]{"first_icon"});
		GameCommon.SetUIVisiable(obj, pos == 2, new string[]{"second_icon"});
		GameCommon.SetUIVisiable(obj, pos == 3, new string[]{"third_icon"}); 
		GameCommon.SetUIVisiable(obj, info.mbSelf, new string[]{"self_bg"}); 
		GameObject rankObj = GameCommon.FindObject(obj, "rank_num");
		rankObj.SetActiveBetter(!info.mbSelf && pos > 3);
		if(!info.mbSelf && pos > 3)
		{ 			
			GameCommon.SetUIText(rankObj, string.Format("{0}",pos));
		}
		
		GameObject selfObj = GameCommon.FindObject(obj, "self_rank_num");		
		selfObj.SetActiveBetter(info.mbSelf && pos > 3);
		if(info.mbSelf && pos > 3)
		{			
			GameCommon.SetUIText(selfObj, string.Format("{0}",pos));	
		}
	
	
		GameCommon.SetUIText(obj, "name", info.mName);
		GameCommon.SetUIText(obj, "damage", info.mHP.ToString());
		// Uses the same whole-or-two-decimals percent format as ShowLeftInfo.
		float percent = info.mHP / bossMaxHp * 100;  
        int wholePercent = (int)percent;
        string percentText = wholePercent == percent ? percent.ToString() : percent.ToString("f2"); 
        percentText += "%";
        GameCommon.SetUIText(obj, "damage_percent", percentText);
	}
	
	/// <summary>
	/// Orders reward rows by MIN_RANK in ascending order.
	/// </summary>
	int SortRank(DataTable.DataRecord a, DataTable.DataRecord b)
	{
		int min_a = (int)(a["MIN_RANK"]);
		int min_b = (int)(b["MIN_RANK"]);
		return min_a.CompareTo(min_b);
	}
	
    void InitAwardInfo()
    {
        GameObject content = GetSub("content");

        // 先处理排名奖励的
        List<DataTable.DataRecord> records = new List<DataTable.DataRecord>();
        DataTable.DataRecord lastBlow = null;
        // Splits the rewards into rank tiers and the last-attack reward; if several records are
        // flagged as last attack, the last one seen is used.
        foreach (DataTable.DataRecord normalRecord in DataCenter.mWorldBossAward.GetAllRecord().Values)
        { 
            bool bLastBlow = (bool)normalRecord["LAST_ATTACK"]; 
            if (bLastBlow == false)
            {
				records.Add(normalRecord);
            }
            else
            {
				lastBlow = normalRecord; 
            }
        } 
        
		records.Sort(SortRank);
		
		int count = records.Count;
        UIGrid rankingGrid = GameCommon.FindComponent<UIGrid >(content, "ranking_award_grid");
        // MaxCount is set before GetChildList, and the loop indexes one child per tier.
        rankingGrid.MaxCount = count;
        List<Transform> childs = rankingGrid.GetChildList();
		
        for ( int normalIndex = 0; normalIndex < count; ++normalIndex )
        {
            GameObject go = childs[ normalIndex ].gameObject;
			DataTable.DataRecord normalRecord = records[normalIndex];
		
            int min_rank = (int)(normalRecord["MIN_RANK"]);
            int max_rank = (int)(normalRecord["MAX_RANK"]);
            bool bSingle = (min_rank == max_rank);
            // A single rank shows as "#N%" with wider letter spacing, and a range shows as
            // "min-max%". For example, 1/1 gives "#1%" and 2/5 gives "2-5%".
            string rankText = bSingle == true ? string.Format("#{0}%", min_rank) : string.Format("{0}-{1}%", min_rank, max_rank);
            UILabel rankLabel = GameCommon.FindComponent<UILabel>(go, "ranking_num");
            rankLabel.text = rankText;
            rankLabel.spacingX = bSingle ? 10 : 0;
            InitSingleAwardInfo(go, normalRecord);
        }
        GameCommon.SetUIText(content, "ranking_award_text", GameCommon.Translate("排名奖励"));

        GameObject parent = GameCommon.FindObject(content, "last_attack_info");
        // Places the last-attack block just under the grid. For example, a cellHeight of 80 with 5
        // tiers gives y -400.
        parent.transform.localPosition = new Vector3(0f, -(rankingGrid.cellHeight * count), 0f);
        GameCommon.SetUIText(parent, "last_attack_text", GameCommon.Translate("最后一击"));
        InitSingleAwardInfo(parent, lastBlow);

        SetAllLabels(GetSub("world_boss_damage_rank_button"), GameCommon.Translate("伤害排行")); 
    }

    void InitSingleAwardInfo(GameObject parentObj, DataTable.DataRecord record)
    {
        // A missing record, such as when no last-attack reward exists, logs an error and leaves
        // the slots as they are.
        if (record == null)
        {
            LOG.logError("WroldBossAward DataRecord is null");
            return;
        }

        UIGrid awardGrid = GameCommon.FindComponent<UIGrid >(parentObj, "award_grid");
        // Each record has four reward columns, AWARD_TYPE_1..4 with matching ID and NUM columns.
        awardGrid.MaxCount = 4;
		
        List<Transform> childs = awardGrid.GetChildList();
        for ( int i = 0; i < 4; ++i )
        {
            GameObject parent = childs[i].gameObject;
            int type = (int)record["AWARD_TYPE_" + (i + 1).ToString()];
            // A type of 0 marks an empty slot, whose info is hidden and skipped.
            bool bHave = (type == 0) == false; 
			GameCommon.SetUIVisiable(parent, bHave, new string[]{ "info" });

            if (bHave == false)
            { continue; }

            int index = (int)record["AWARD_ID_" + (i + 1).ToString()];
            int num = (int)record["AWARD_NUM_" + (i + 1).ToString()];
            UICommon.SetResSprite(parent, "item_icon", type, index);
            UICommon.SetResFrameSprite(parent, "frame_icon", type, index, num);
            GameCommon.SetUIText(parent, "num", num.ToString());

            // Type and index are stored on the tips button so a click can show that item's
            // details.
            NiceData niceButton = GameCommon.GetButtonData(parent, "small_tips_button");
            niceButton.set("TYPE", type);
            niceButton.set("INDEX", index);
        } 
    }
	
	/// <summary>
	/// Shows or hides the reward section and resets the scroll view to its start.
	/// </summary>
	void ShowAwardInfo(bool bVisible)
	{
		SetVisible(bVisible, new string[]{ "world_boss_damage_rank_button"});  
		
		GameObject content = GetSub("content");
		GameCommon.SetUIVisiable(content, bVisible, new string[]{ "ranking_award_text", "award_info"}); 
		
		ResetPositionView();
	}

    public void FightButton(NiceData data)
    {
        // The checks run in order, and only the first failing one shows its message.
        bool bComplete = (bool)data.get("COMPLETE");
        if (bComplete)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日次数已经用完"));
            return;
        }

        bool bDie = (bool)data.get("DIE");
        if (bDie)
        {
            UI.ShowTopMessage(GameCommon.Translate("世界领主已经被击杀,活动结束"));
            return;
        }

        bool bLeave = (bool)data.get("LEAVE");
        if (bLeave)
        {
            UI.ShowTopMessage(GameCommon.Translate("世界领主已经离开,活动结束"));
            return;
        }

        int needLevel = (int)data.get("NEED_LEVEL");
        if (CharacterGameData.Self.mRoleBaseData.mLevel < needLevel)
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("需要等级{0}级才能进入"), needLevel));
            return;
        }


        // During a cooldown the player is offered a paid skip, and entry without paying happens
        // only when no cooldown is left.
        bool bNoCd = (GetSurplusCd() <= 0);
        if (bNoCd == false )
        {
            int cost = GetSurplusCost();          
            string strCont = GameCommon.Translate("清除CD直接进入世界boss需要花费");
            UI.OpenMessageWithSpriteWindow(strCont, 1, 0, cost, (bool isOk) =>
            {
                if (isOk)
                {
                    // 重新计算一遍费用
                    cost = GetSurplusCost();
                    // The dialog can stay open while the cooldown runs, so the recomputed price is
                    // the one checked against the diamond balance.
                    if (CharacterGameData.Self.mRoleBaseData.mDiamond < cost)
                    {
                        UI.ShowTopMessage(ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
                        return;
                    }
                    RequespFight();
                }
            });                       
        }
        else
        {
            RequespFight();
        } 
    }

    void RequespFight()
    {
        // Without a boss NPC or a known activity id, no join request is sent.
        if ( mWorldBossNpc == null || mActivityID == 0)
        { return; }

        // Copied so the response callback uses the id the request was sent with.
        int activityID = mActivityID;
        CS_RequestJoinDailyActive request = Net.Start("CS_RequestJoinDailyActive") as CS_RequestJoinDailyActive;
        request.set("ACTIVITY_ID", activityID);
        request.set("NPC_INDEX", mWorldBossNpc.mTreasureMapConfigIndex);
        request.Start(resp =>
        {
            int result = (int)resp["RESULT"];
            // Only a result of 1 counts as success; anything else shows the request's error.
            if (result != 1)
            { request.ShowError(resp); return; }

			// On success, the start of the activity is sent to local listeners with the activity
			// id.
			DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_DID_STARTED, activityID, null);			
        }); 
    }
 
	/// <summary>
	/// Hides the rewards and asks the server again; the list becomes visible when the reply reaches
	/// Refresh.
	/// </summary>
	public void DamageRankButton(NiceData data)
	{
		ShowAwardInfo(false);
		
		RequestDamagetList();
	}
	
	/// <summary>
	/// Passes null because ShowDamageList only reads the response when making the list visible.
	/// </summary>
	public void AwardButton(NiceData data)
	{
		ShowDamageList(false, null);
		
		ShowAwardInfo(true);
	} 
}


/// <summary>
/// Request type registered in Init under the same name and created through Net.Start for the damage
/// list query.
/// </summary>
class CS_RequestDamageList : NetRequest
{
	public  CS_RequestDamageList()
	{ }
}
