/*
 * Shows the player's guild member title progress and the guild daily missions that earn title
 * points. Each mission row has a button that jumps to the window where that mission is done.
 * OnOpen requests the missions asynchronously, and its callback sorts them into mDailyMissions and
 * calls Refresh. Refresh draws the self info panel and then the mission rows. Each row's button
 * data carries its DataRecord, and MemberTitleGuideButton reads it back when the registered button
 * event fires. ShowGuideInfo reads mDailyMissions, so Refresh relies on the callback having filled
 * it; OnClose empties the list and drops it.
 */
using DataTable;
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildMemberTitleGuideWindow : tWindow
{
	/// <summary>
	/// Guild-tagged missions sorted by DefaultSort; null until the OnOpen callback runs and null
	/// again after OnClose.
	/// </summary>
	private List<DailyMissionDataItem> mDailyMissions;

	public GuildMemberTitleGuideWindow()
	{
	}

	public override void Init()
	{
		// Routes clicks on any button named member_title_guide_button to MemberTitleGuideButton on
		// this window.
		EventCenter.StaticRegister("Button_member_title_guide_button", new WindowEventFactory(this, "MemberTitleGuideButton"));
	}

	public override void OnOpen()
	{
		base.PlayTweenAlphaAnim("black_background", true, null, null);
		base.PlayTweenScaleAnim(this.mWinPrefabName, true, null, null);
		CharacterGameData.Self.mDailyMission.GetDailyMissions(eDailyMissionsTag.eGuild, (List<DailyMissionDataItem> missions) => {
			// The request is asynchronous, so a reply that arrives after the window closed is
			// dropped instead of drawn.
			if (!this.IsOpen())
			{
				return;
			}
			this.mDailyMissions = missions;
			this.mDailyMissions.Sort(new Comparison<DailyMissionDataItem>(this.DefaultSort));
			this.Refresh(null);
		});
	}

	public override void OnClose()
	{
		if (this.mDailyMissions != null)
		{
			this.mDailyMissions.Clear();
		}
		this.mDailyMissions = null;
	}

	public override bool Refresh(object param)
	{
		this.ShowSelfInfo();
		this.ShowGuideInfo();
		return true;
	}

	/// <summary>
	/// Passes completion state as the first key and mOrder as the second to UICommon.SortList,
	/// which produces the comparison result.
	/// </summary>
	private int DefaultSort(DailyMissionDataItem a, DailyMissionDataItem b)
	{
		SortListParam completeParam = new SortListParam(a.IsComplete(), b.IsComplete(), true);
		SortListParam orderParam = new SortListParam(a.mOrder, b.mOrder, true);
		return UICommon.SortList(new SortListParam[] { completeParam, orderParam });
	}

	private void ShowSelfInfo()
	{
		GameObject sub = this.GetSub("info");
		UICommon.SetRoleSelfHeadIcon(sub, "head_icon", false);
		GuildMemberData selfMemberData = CharacterGameData.Self.mRoleGuildData.mSelfMemberData;
		GameCommon.SetUIText(sub, "name", selfMemberData.mName);
		GameCommon.SetUIText(sub, "position", string.Format(GameCommon.Translate("职位: {0}"), selfMemberData.GetMemberPositionDes()));
		GameCommon.SetUIText(sub, "member_title", selfMemberData.mTitleLevel.ToString());
		int titleExp = selfMemberData.mTitleLevelExp;
		int needExp = this.GetNeedExp(selfMemberData.mTitleLevel);
		// Fraction of the current level's requirement, e.g. 30 exp of 120 needed gives 0.25. The
		// float cast avoids integer division, and clamping turns exp above the requirement into a
		// full bar.
		float progress = (float)titleExp / needExp;
		progress = Mathf.Clamp01(progress);
		UISlider expBar = GameCommon.FindComponent<UISlider>(sub, "exp_bar");
		expBar.value = progress;
		GameObject thumbObject = expBar.thumb.gameObject;
		// Hides the slider thumb while the bar is empty.
		thumbObject.SetActiveBetter(!(expBar.value == 0f));
		GameCommon.SetUIText(sub, "exp_count", string.Format("{0}/{1}", titleExp, needExp));
	}

	/// <summary>
	/// Returns the POINT column for the given title level. When no record exists, it logs an error
	/// and falls back to the largest POINT across all levels, never below 1; records with 100 and
	/// 250 give 250.
	/// </summary>
	private int GetNeedExp(int curLevel)
	{
		DataRecord dataRecord = DataCenter.mGuildMemberLevelConfig.GetRecord(curLevel);
		if (dataRecord == null)
		{
			int maxPoint = 1;
			foreach (DataRecord record in DataCenter.mGuildMemberLevelConfig.GetAllRecord().Values)
			{
				maxPoint = Mathf.Max(maxPoint, (int)record["POINT"]);
			}
			LOG.logError(string.Concat("GuildMemberLevelConfig DataRecord is null >>> ", curLevel.ToString()));
			return maxPoint;
		}
		return (int)dataRecord["POINT"];
	}

	private void ShowGuideInfo()
	{
		int count = this.mDailyMissions.Count;
		UIGrid grid = this.GetComponent<UIGrid>("grid");
		// Setting MaxCount sizes the grid to the mission count. The loop then indexes childList up
		// to count, so the grid needs at least that many children.
		grid.MaxCount = count;
		List<Transform> childList = grid.GetChildList();
		GameObject itemObject = null;
		DailyMissionDataItem dailyMissionDataItem = null;
		for (int i = 0; i < count; i++)
		{
			itemObject = childList[i].gameObject;
			dailyMissionDataItem = this.mDailyMissions[i];
			if (itemObject != null && dailyMissionDataItem != null)
			{
				string desText = (string)dailyMissionDataItem.mRecord["DES"];
				// Ordinary missions get a cap suffix showing points earned out of the maximum,
				// with progress capped at REPEAT_COUNT. For example, progress 5, REPEAT_COUNT 3
				// and MISSION_PARAM 10 give 30/30.
				if ((string)dailyMissionDataItem.mRecord["MISSION_TYPE"] != "GuildMemberGrowingPoint")
				{
					int repeatCount = (int)dailyMissionDataItem.mRecord["REPEAT_COUNT"];
					int missionParam = (int)dailyMissionDataItem.mRecord["MISSION_PARAM"];
					desText = string.Concat(desText, string.Format(GameCommon.Translate(" (上限{0}/{1}点)"), Mathf.Min(dailyMissionDataItem.mProgress, repeatCount) * missionParam, repeatCount * missionParam));
				}
				else
				{
					// For the growing-point mission, DES is a format string. {0} takes the
					// player's position description, and {1} takes the base point for the player's
					// title level, read from the column that matches the position: leader, elder,
					// or anyone else.
					string pointColumn = string.Empty;
					int position = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mPosition;
					if (position == (int)GUILD_POSTION.LEADER)
					{
						pointColumn = "LEADER_BASE_POINT";
					}
					else if (position != (int)GUILD_POSTION.ELDER)
					{
						pointColumn = "BASE_POINT";
					}
					else
					{
						pointColumn = "CO_LEADER_BASE_POINT";
					}
					// Kept when no level record matches the player's title level.
					int basePoint = 10;
					foreach (DataRecord record in DataCenter.mGuildMemberLevelConfig.GetAllRecord().Values)
					{
						if (record == null)
						{
							continue;
						}
						if ((int)record["LEVEL"] != CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mTitleLevel)
						{
							continue;
						}
						basePoint = (int)record[pointColumn];
						break;
					}
					string positionDes = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.GetMemberPositionDes();
					desText = string.Format(desText, positionDes, basePoint);
				}
				GameCommon.SetUIText(itemObject, "des", desText);
				GameCommon.SetUISprite(itemObject, "icon", (string)dailyMissionDataItem.mRecord["ATLAS"], (string)dailyMissionDataItem.mRecord["ICON"]);
				GameCommon.SetUISpriteEx(itemObject, "name_sprite", (string)dailyMissionDataItem.mRecord["NAME_ICON"], true);
				GameCommon.SetUIVisiable(itemObject, "already_receive_icon", dailyMissionDataItem.IsAlreadyReceive());
				// The guide button shows only when SHOW_TYTPE is false and the mission is not
				// complete. The record is stored on the button either way for
				// MemberTitleGuideButton.
				bool showType = (bool)dailyMissionDataItem.mRecord["SHOW_TYTPE"];
				GameObject guideButton = GameCommon.FindObject(itemObject, "member_title_guide_button");
				guideButton.SetActiveBetter(!showType && !dailyMissionDataItem.IsComplete());
				GameCommon.GetButtonData(guideButton).@set("RECORD", dailyMissionDataItem.mRecord);
			}
		}
	}

	private void TweenClose()
	{
		// Plays the closing scale tween and calls Close when it finishes.
		base.PlayTweenScaleAnim(this.mWinPrefabName, false, null, new EventDelegate.Callback(this.Close));
	}

	/// <summary>
	/// Opens the window given by the record's GOTO_WINDOW_INDEX. This window closes with a tween
	/// only when that window was found, so a failed jump leaves the guide open.
	/// </summary>
	public void MemberTitleGuideButton(NiceData data)
	{
		DataRecord sysData = data.getObject("RECORD") as DataRecord;
		if (sysData == null)
		{
			LOG.logError("DataRecord is null");
			return;
		}
		int windowIndex = (int)sysData["GOTO_WINDOW_INDEX"];
		tWindow window = UICommon.GotoWindow(windowIndex);
		if (window != null)
		{
			this.TweenClose();
		}
	}
}
