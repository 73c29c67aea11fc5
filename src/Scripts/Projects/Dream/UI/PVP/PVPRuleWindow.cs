/*
 * Fills the PVP rules list. It plays the opening tweens and reads PVP_INFO_STRING_1 through
 * PVP_INFO_STRING_19 from the global config. It then sizes the grid to the number of non-empty
 * strings and writes one string into each row.
 */
using System.Collections.Generic;
using UnityEngine;
using DataTable;
using Logic;
using Utility; 
public class PVPRuleWindow : tWindow
{
    public override void OnOpen()
    {
        PlayTweenScaleAnim(mWinPrefabName, true);
        PlayTweenAlphaAnim("black_background", true);
        List<string> list = new List<string>();
        for (int i = 1; i < 20; i++)
        {
            string str = (string)DataCenter.mGlobalConfig.GetData("PVP_INFO_STRING_" + i.ToString(), "VALUE");
            // Empty entries are dropped, so gaps in the key numbering leave no blank rows.
            if (str != string.Empty)
            {
                list.Add(str);
            }
        }
        UIGrid grid = GetComponent<UIGrid>("rule_grid");
        if (grid != null)
        {
            grid.MaxCount = list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                Transform child = grid.GetChild(i);
                GameCommon.SetUIText(child.gameObject, "text", list[i]);
            }
        }
    }
}
