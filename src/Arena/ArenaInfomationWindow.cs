/*
 * Lists the arena notice table in a wrap-content grid. Each record's arena ID goes in num, and its
 * notify-config text, formatted with player name, other name and arena ID, goes in des.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class ArenaReportWindow : tWindow
{
	List<DataTable.DataRecord> mNoticeList;

	public ArenaReportWindow()
	{
	}

	public override void OnOpen()
	{
		PlayTweenScaleAnim(this.mWinPrefabName);
		PlayTweenAlphaAnim("black_background");

		DataTable.NiceTable tab = DataCenter.GetArenaNoticeTable();

		// Copies the table's records into a list so rows can be reached by position from the item
		// callback.
		this.mNoticeList = new List<DataTable.DataRecord>(tab.GetAllRecord().Values);
		
		int maxCount = this.mNoticeList.Count;

		UIWrapContent grid = this.GetComponent<UIWrapContent>("wrap_content");
		
		grid.cullContent = false;
		// Wrap indices run from 1 - count to 0 and are negated. With 5 notices, realIndex 0 to -4
		// maps to list rows 0 to 4; any other slot is hidden.
		grid.minIndex = 1 - maxCount;
		grid.maxIndex = 0;
		grid.onInitializeItem = (obj, wrapIndex, realIndex) =>
		{
			int index = -realIndex;

			if (index >= 0 && index < maxCount)
			{
				obj.SetActiveBetter(true);

				SetShowInfo(obj, mNoticeList[index]);
			}
			else
            {
				obj.SetActiveBetter(false);
            }
		};

		grid.SortAlphabetically();
    }

	public void SetShowInfo(GameObject obj,DataTable.DataRecord r)
	{
		string arenaID = (string)r.get("ARENA_ID");
		string name = (string)r.get("PLAYER_NAME");
		string otherName = (string)r.get("OTHER_NAME");
		int noticeIndex = (int)r.get("NOTICE_INDEX");

		GameCommon.SetUIText(obj, "num", arenaID.ToString());

		DataTable.DataRecord record = DataCenter.mNotifyConfig.GetRecord(noticeIndex);

		// Without a matching config record for NOTICE_INDEX, des keeps whatever text it already
		// had.
		if (record != null)
		{
			string text = (string)record["TEXT"];

			string des = string.Format(text, name, otherName, arenaID);

			GameCommon.SetUIText(obj, "des", des);
		}
	}
}
