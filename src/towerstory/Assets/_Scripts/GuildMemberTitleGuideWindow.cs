using DataTable;
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildMemberTitleGuideWindow : tWindow
{
	private List<DailyMissionDataItem> mDailyMissions;

	public GuildMemberTitleGuideWindow()
	{
	}

	public override void Init()
	{
		EventCenter.StaticRegister("Button_member_title_guide_button", new WindowEventFactory(this, "MemberTitleGuideButton"));
	}

	public override void OnOpen()
	{
		base.PlayTweenAlphaAnim("black_background", true, null, null);
		base.PlayTweenScaleAnim(this.mWinPrefabName, true, null, null);
		CharacterGameData.Self.mDailyMission.GetDailyMissions(eDailyMissionsTag.eGuild, (List<DailyMissionDataItem> missions) => {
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

	private int DefaultSort(DailyMissionDataItem a, DailyMissionDataItem b)
	{
		SortListParam sortListParam = new SortListParam(a.IsComplete(), b.IsComplete(), true);
		SortListParam sortListParam1 = new SortListParam(a.mOrder, b.mOrder, true);
		return UICommon.SortList(new SortListParam[] { sortListParam, sortListParam1 });
	}

	private void ShowSelfInfo()
	{
		GameObject sub = this.GetSub("info");
		UICommon.SetRoleSelfHeadIcon(sub, "head_icon", false);
		GuildMemberData mSelfMemberData = CharacterGameData.Self.mRoleGuildData.mSelfMemberData;
		GameCommon.SetUIText(sub, "name", mSelfMemberData.mName);
		GameCommon.SetUIText(sub, "position", string.Format(GameCommon.Translate("职位: {0}"), mSelfMemberData.GetMemberPositionDes()));
		GameCommon.SetUIText(sub, "member_title", mSelfMemberData.mTitleLevel.ToString());
		int num = mSelfMemberData.mTitleLevelExp;
		int needExp = this.GetNeedExp(mSelfMemberData.mTitleLevel);
		float single = (float)num / (float)needExp;
		single = Mathf.Clamp01(single);
		UISlider component = GameCommon.FindComponent<UISlider>(sub, "exp_bar");
		component.value = single;
		GameObject gameObject = component.thumb.gameObject;
		gameObject.SetActiveBetter(!(component.value == 0f));
		GameCommon.SetUIText(sub, "exp_count", string.Format("{0}/{1}", num, needExp));
	}

	private int GetNeedExp(int curLevel)
	{
		DataRecord dataRecord = DataCenter.mGuildMemberLevelConfig.GetRecord(curLevel);
		if (dataRecord == null)
		{
			int num = 1;
			foreach (DataRecord value in DataCenter.mGuildMemberLevelConfig.GetAllRecord().Values)
			{
				num = Mathf.Max(num, (int)value["POINT"]);
			}
			LOG.logError(string.Concat("GuildMemberLevelConfig DataRecord is null >>> ", curLevel.ToString()));
			return num;
		}
		return (int)dataRecord["POINT"];
	}

	private void ShowGuideInfo()
	{
		int count = this.mDailyMissions.Count;
		UIGrid uIGrid = this.GetComponent<UIGrid>("grid");
		uIGrid.MaxCount = count;
		List<Transform> childList = uIGrid.GetChildList();
		GameObject gameObject = null;
		DailyMissionDataItem dailyMissionDataItem = null;
		for (int i = 0; i < count; i++)
		{
			gameObject = childList[i].gameObject;
			dailyMissionDataItem = this.mDailyMissions[i];
			if (gameObject != null && dailyMissionDataItem != null)
			{
				string str = (string)dailyMissionDataItem.mRecord["DES"];
				if ((string)dailyMissionDataItem.mRecord["MISSION_TYPE"] != "GuildMemberGrowingPoint")
				{
					int num = (int)dailyMissionDataItem.mRecord["REPEAT_COUNT"];
					int num1 = (int)dailyMissionDataItem.mRecord["MISSION_PARAM"];
					str = string.Concat(str, string.Format(GameCommon.Translate(" (上限{0}/{1}点)"), Mathf.Min(dailyMissionDataItem.mProgress, num) * num1, num * num1));
				}
				else
				{
					string str1 = string.Empty;
					int mPosition = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mPosition;
					if (mPosition == 2)
					{
						str1 = "LEADER_BASE_POINT";
					}
					else if (mPosition != 1)
					{
						str1 = "BASE_POINT";
					}
					else
					{
						str1 = "CO_LEADER_BASE_POINT";
					}
					int num2 = 10;
					foreach (DataRecord value in DataCenter.mGuildMemberLevelConfig.GetAllRecord().Values)
					{
						if (value == null)
						{
							continue;
						}
						if ((int)value["LEVEL"] != CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mTitleLevel)
						{
							continue;
						}
						num2 = (int)value[str1];
						break;
					}
					string str2 = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.GetMemberPositionDes();
					str = string.Format(str, str2, num2);
				}
				GameCommon.SetUIText(gameObject, "des", str);
				GameCommon.SetUISprite(gameObject, "icon", (string)dailyMissionDataItem.mRecord["ATLAS"], (string)dailyMissionDataItem.mRecord["ICON"]);
				GameCommon.SetUISpriteEx(gameObject, "name_sprite", (string)dailyMissionDataItem.mRecord["NAME_ICON"], true);
				GameCommon.SetUIVisiable(gameObject, "already_receive_icon", dailyMissionDataItem.IsAlreadyReceive());
				bool flag = (bool)dailyMissionDataItem.mRecord["SHOW_TYTPE"];
				GameObject obj = GameCommon.FindObject(gameObject, "member_title_guide_button");
				obj.SetActiveBetter(!flag && !dailyMissionDataItem.IsComplete());
				GameCommon.GetButtonData(obj).@set("RECORD", dailyMissionDataItem.mRecord);
			}
		}
	}

	private void TweenClose()
	{
		base.PlayTweenScaleAnim(this.mWinPrefabName, false, null, new EventDelegate.Callback(this.Close));
	}

	public void MemberTitleGuideButton(NiceData data)
	{
		DataRecord sysData = data.getObject("RECORD") as DataRecord;
		if (sysData == null)
		{
			LOG.logError("DataRecord is null");
			return;
		}
		int item = (int)sysData["GOTO_WINDOW_INDEX"];
		tWindow tWindow = UICommon.GotoWindow(item);
		if (tWindow != null)
		{
			this.TweenClose();
		}
	}
}
