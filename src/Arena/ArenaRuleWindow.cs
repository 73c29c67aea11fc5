/*
 * Lists the non-empty config values ARENA_INFO_STRING_1 to ARENA_INFO_STRING_29 in a grid. After a
 * delay of one frame's duration, it restacks the rows so that taller labels push later rows down.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaRuleWindow : tWindow
{
	public ArenaRuleWindow()
	{
	}

	public override void OnOpen()
	{
		PlayTweenScaleAnim(this.mWinPrefabName);
		PlayTweenAlphaAnim("black_background");

		List<string> strList = new List<string>();

		for (int i = 1; i < 30; ++i)
		{
			string strValue = (string)DataCenter.mGlobalConfig.GetData("ARENA_INFO_STRING_" + i.ToString(), "VALUE");

			if (strValue != string.Empty)
			{
				strList.Add(strValue);
			}
		}

		UIGrid grid = this.GetComponent<UIGrid>("rule_grid");

		if (grid != null)
		{
			grid.MaxCount = strList.Count;

			for (int i= 0; i < strList.Count; ++i)
			{
				GameCommon.SetUIText(grid.GetChild(i).gameObject, "text", strList[i]);
			}
		}

		// Defers layout to _OnTimeOver, which reads label heights after their texts were set.
		WaitTime(UnityEngine.Time.deltaTime);
	}

    public override void _OnTimeOver()
    {
		UIGrid grid = this.GetComponent<UIGrid>("rule_grid");

		if (grid != null)
		{
			var childList = grid.GetChildList();

			float height = 0;

			GameObject child = null;

			for (int i = 0; i < childList.Count; i++)
			{
				child = childList[i].gameObject;

				// Each row sits one cellHeight per index below the first, plus the extra height of
				// all earlier labels beyond one line. For example, with cellHeight 40 and a first
				// label of height 60, fontSize 20 and spacingY 4, the second row lands at -76.
				child.transform.localPosition = new UnityEngine.Vector3(0, -grid.cellHeight * i - height, 0);

				UILabel lab = GameCommon.FindComponent<UILabel>(child, "text");

				if (lab != null)
				{
					height += (lab.height - lab.fontSize - lab.spacingY);
				}
			}
		}

    }
}
