/*
 * Announces a new PVP season. Open takes the player's ranking as a boxed int, looks up its tier,
 * and shows the tier icon and the ranking number; nothing is filled if no tier record matches.
 */
using UnityEngine;
using Logic;
using Utility;
using DataTable;
/// <summary>
/// Pvp赛季更新通知面板
/// </summary>
public class PVPSeasonNoitfyWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        int curRanking = (int)param;
        int startLevel, endLevel;
        DataRecord rankRecord = PVPScene.GetPVPLevelByRanking(curRanking, out startLevel, out endLevel);
        if (rankRecord != null)
        {
            SetUISprite("pvp_level_icon", (string)rankRecord["RANK_ATLAS_NAME"], (string)rankRecord["RANK_SPRITE_NAME"], false);
            SetText("ranking_num", curRanking.ToString());
        }
    }
}
