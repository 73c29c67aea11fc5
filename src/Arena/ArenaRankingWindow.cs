/*
 * Shows the arena ranking in pages of 30 fetched with CD_RequestArenaRanking. Opening asks for
 * level 0 starting at ID 0. OnRequestResult draws up to ten level buttons, marks the selected
 * level and clears the list when the request ID was 0 or less. It then appends the parsed page
 * sorted by arena ID and resets the scroll view. As rows in the upper half of the last loaded page
 * are drawn, SetShowInfo requests the next page after the last arena ID, until the server reports
 * FINISH. Picking a level button restarts paging from ID 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArenaRankingWindow : tWindow
{
	/// <summary>
	/// Page size sent as REQUEST_COUNT; it is also used to split the list into pages when deciding
	/// whether to fetch more.
	/// </summary>
	private static int msOnceCount = 30;

	/// <summary>
	/// Number of pages already requested. It stops SetShowInfo from sending the same next-page
	/// request for every row it draws, and it is reset to 0 with each fresh request.
	/// </summary>
	private int mRequestIndex;

	/// <summary>
	/// Copied from the response's FINISH flag; while it is true, no further pages are requested.
	/// </summary>
	private bool mAllFinishReceived;

	public class Info : IComparable<Info>
	{
		public int mArenaID;

		public string mName;

		public short mLevel;

		public byte mFlameCount;

		public Info()
		{
		}

		/// <summary>
		/// Orders rows by ascending arena ID; a null other counts as smaller.
		/// </summary>
		public int CompareTo(ArenaRankingWindow.Info other)
		{
			if (other == null)
			{
				return 1;
			}
			return this.mArenaID - other.mArenaID;
		}
	}

	private int mSelectArenaLevel = 1;
	private List<ArenaRankingWindow.Info> mList = new List<ArenaRankingWindow.Info>();

	public ArenaRankingWindow()
	{
	}

	public override void Init()
	{
		// Responses go to OnRequestResult with both the response and the original request, whose
		// ID tells a first page from a follow-up.
		Net.Register("CD_RequestArenaRanking", new WindowNetEventFactory(this, "OnRequestResult", (long)2, true));
		Logic.EventCenter.StaticRegister("Button_arena_rank_type_button", new WindowEventFactory(this, "OnSelectArenaLevel"));
	}

	public override void OnOpen()
	{
		NiceScrollView scrollView = this.GetComponent<NiceScrollView>("right_scroll_view");

		scrollView.InitStart(12, 0, new NiceScrollView.ResetItem(this.ResetItem));

		this.mAllFinishReceived = false;

		Logic.tEvent evt = Net.Start("CD_RequestArenaRanking");

		evt.set("SELECT_LEVEL", 0);

		evt.set("REQUEST_COUNT", (int)ArenaRankingWindow.msOnceCount);

		evt.set("ID", 0);

		evt.Start();

		this.mRequestIndex = 0;

	}

	/// <summary>
	/// The level comes from the ARENA_LEVEL value that ShowButton stored on each button. Sending ID
	/// 0 makes the response clear the old list.
	/// </summary>
	public void OnSelectArenaLevel(tNiceData butData)
	{
		this.mSelectArenaLevel = (int)butData["ARENA_LEVEL"];

		this.ShowSelectButton(this.mSelectArenaLevel);

		this.mAllFinishReceived = false;

		Logic.tEvent evt = Net.Start("CD_RequestArenaRanking");

		evt.set("SELECT_LEVEL", this.mSelectArenaLevel);

		evt.set("ID", 0);

		evt.set("REQUEST_COUNT", (int)ArenaRankingWindow.msOnceCount);

		evt.Start();

		this.mRequestIndex = 0;
	}

	public void ShowButton(int count)
	{
		UIGrid grid = this.GetComponentInChildren<UIGrid>("arena_level_grid");

		if (grid != null)
		{
			grid.MaxCount = (count <= 10) ? count : 10;
		}

		var childList = grid.GetChildList();

		// The default case returns at i = 11, so at most ten buttons are labelled. Each button
		// stores its level as ARENA_LEVEL for OnSelectArenaLevel.
		for (int i = 1; i <= count; ++i)
		{
			string name;

			switch (i)
			{
			case 1: name = GameCommon.Translate("一阶斗兽场"); break;
			case 2: name = GameCommon.Translate("二阶斗兽场"); break;
			case 3: name = GameCommon.Translate("三阶斗兽场"); break;
			case 4: name = GameCommon.Translate("四阶斗兽场"); break;
			case 5: name = GameCommon.Translate("五阶斗兽场"); break;
			case 6: name = GameCommon.Translate("六阶斗兽场"); break;
			case 7: name = GameCommon.Translate("七阶斗兽场"); break;
			case 8: name = GameCommon.Translate("八阶斗兽场"); break;
			case 9: name = GameCommon.Translate("九阶斗兽场"); break;
			case 10: name = GameCommon.Translate("十阶斗兽场"); break;
			default:
				return;
			}

			GameObject obj = childList[i-1].gameObject;

			GameCommon.SetUIText(obj, "name_1", name);
			GameCommon.SetUIText(obj, "name_2", name);

			GameCommon.SetUIText(obj, "s_name_1", name);
			GameCommon.SetUIText(obj, "s_name_2", name);

			GameCommon.SetUIVisiable(obj, "but_name", true);
			GameCommon.SetUIVisiable(obj, "select_name", false);

			this.SetBtnData(obj, "arena_rank_type_button", "ARENA_LEVEL", i);
		}
	}

	private void ShowSelectButton(int i)
	{
		// Values outside 1 to 10 change nothing. Otherwise button i shows its selected label and
		// every other button shows its normal label.
		if (i < 1 || i > 10)
		{
			return;
		}

		UIGrid grid = this.GetComponentInChildren<UIGrid>("arena_level_grid");

		if (grid != null)
		{
			var childList = grid.GetChildList();

			for (int j=0; j < grid.MaxCount; ++j)
			{
				GameCommon.SetUIVisiable(childList[j].gameObject, "select_name", j == i-1);
				GameCommon.SetUIVisiable(childList[j].gameObject, "but_name", j != i-1);
			}
		}
	}
	

	public void OnRequestResult(Logic.tEvent resp, Logic.tEvent requestEvt)
	{
		int arenaLevel = (int)resp["RRENA_MAX_LEVEL"];

		// A positive max level rebuilds the buttons and adopts the server's selected level;
		// otherwise the buttons stay as they were.
		if (arenaLevel > 0)
		{
			this.ShowButton(arenaLevel);

			this.mSelectArenaLevel = (int)resp["SELECT_LEVEL"];
			
			this.ShowSelectButton(this.mSelectArenaLevel);
		}

		this.mAllFinishReceived = (bool)resp["FINISH"];

		// The ID sent with the request: 0 or less means a fresh list, anything else means a
		// follow-up page.
		int requestID = (int)requestEvt["ID"];

		if (requestID <= 0)
		{
			this.mList.Clear();
		}

		List<Info> tmpList = new List<Info>();
	
		int count = (int)resp["COUNT"];

		DataBuffer buffer = resp.getData("DATA");

		if (count > 0 && buffer != null)
		{
			// Each record is read in order as an int arena ID, a string name, a short level and a
			// byte flame count.
			buffer.seek(0);

			for (int i = 0; i < count; ++i)
			{
				Info r = new Info();

				buffer.read(out r.mArenaID);
				buffer.readString(out r.mName);
				buffer.read(out r.mLevel);
				buffer.read(out r.mFlameCount);

				tmpList.Add(r);
			}
		}

		// Only the new page is sorted before it is appended. Follow-up requests ask from the last
		// ID + 1, so each page's rows come after the ones already held.
		tmpList.Sort();

		for (int i = 0; i < tmpList.Count; ++i)
		{
			this.mList.Add(tmpList[i]);
		}

		int maxCount = this.mList.Count;

		NiceScrollView scrollView = this.GetComponent<NiceScrollView>("right_scroll_view");

        // A first page scrolls back to position 0; follow-up pages pass -1 instead.
        scrollView.Reset(requestID <= 0 ? 0 : -1, 12, this.mList.Count, false);
	}

	public void ResetItem(GameObject obj, int index)
	{
        if (index >= 0 && index < this.mList.Count)
        {
            SetShowInfo(obj, this.mList[index], index);
        }
        else
        {
            obj.SetActiveBetter(false);
        }
	}

	public void SetShowInfo(GameObject obj, ArenaRankingWindow.Info r, int index)
	{
		// The left page term equals (index + 30) / 30, the row's 1-based page, and the right term
		// is the number of loaded pages. The modulo reduces to index % 30. With 30 rows loaded,
		// row 16 is on page 1 of 1 and 16 > 15, so it triggers; row 15 does not.
		bool lastRowFirst = !this.mAllFinishReceived && ((index + 1 + msOnceCount - 1) / msOnceCount == (this.mList.Count + msOnceCount - 1) / msOnceCount)
			&& ((index + 1 + msOnceCount - 1) % msOnceCount > (int)(msOnceCount * 0.5f));

		if (lastRowFirst)
		{
			// The number of loaded pages. With 30 rows it is 1, so the first trigger sets
			// mRequestIndex to 1 and later rows of that page skip the request.
			int maxIndex = (mList.Count + msOnceCount - 1) / msOnceCount;

			if (this.mRequestIndex < maxIndex)
			{
				this.mRequestIndex = maxIndex;

				int requestIndex = this.mList[this.mList.Count - 1].mArenaID + 1;

				Logic.tEvent evt = Net.Start("CD_RequestArenaRanking");

				evt.set("SELECT_LEVEL", this.mSelectArenaLevel);

				evt.set("ID", requestIndex);

				evt.set("REQUEST_COUNT", (int)ArenaRankingWindow.msOnceCount);

				evt.Start();
			}
		}

		// Five or more flames show the success icon.
		GameCommon.SetUIVisiable(obj, "success_icon", r.mFlameCount >= 5);

		GameCommon.SetUIText(obj, "rank_num", r.mArenaID.ToString());

		// An empty name shows the empty placeholders and hides the name and fire background.
		if (r.mName == string.Empty)
		{
			GameCommon.SetUIVisiable(obj, "empty_name", true);
			GameCommon.SetUIVisiable(obj, "name", false);
			GameCommon.SetUIVisiable(obj, "empty", true);
			GameCommon.SetUIVisiable(obj, "fire_bg", false);
		}
		else
		{
			GameCommon.SetUIVisiable(obj, "empty_name", false);
			GameCommon.SetUIVisiable(obj, "name", true);
			GameCommon.SetUIText(obj, "name", r.mName);
			GameCommon.SetUIVisiable(obj, "empty", false);
			GameCommon.SetUIVisiable(obj, "fire_bg", true);
		}

		// A level of 0 or less leaves the level text blank.
		if (r.mLevel > 0)
		{
			GameCommon.SetUIText(obj, "level", r.mLevel.ToString());
		}
		else
		{
			GameCommon.SetUIText(obj, "level", string.Empty);
		}

		UIGrid grid = GameCommon.FindComponent<UIGrid>(obj, "light_grid");

		if (grid != null)
		{
			// At most five lights are shown, even if the flame count is higher.
			grid.MaxCount = r.mFlameCount <= 5 ? r.mFlameCount : 5;
		}
    }
}
