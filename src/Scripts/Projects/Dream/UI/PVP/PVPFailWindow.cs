/*
 * Shows the player's ranking and arena tier after a lost PVP match, using the tNiceData passed to
 * Open. On close it sets the town scene to return to the PVP window and sends CS_NotifyClosePVP.
 */
using UnityEngine;
using DataTable;
using Logic;
using Utility;

public class PVPFailWindow : tWindow
{
	public override void OnClose()
	{        
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.ePVP;
        Logic.tEvent e = Net.gNetEventCenter.StartDefaultEvent("CS_NotifyClosePVP");
        e.Start();
	}

    public override void Open(object param)
    {
        base.Open(param);
        tNiceData data = param as tNiceData;
        if (data != null)
        {
            UpdateUI(data);
        }
        else
        {
            LOG.logError("error >  PVPFailWindow open param is null ");
        }
    }

    private void UpdateUI(tNiceData data)
    {
        int curRanking = (int)data["RANKING"];
        SetText("rank_num", curRanking.ToString());
        int startLevel = 0;
        int endLevel = 0;
        // An endLevel below zero means the tier has no next level. Otherwise endLevel is the
        // ranking needed to reach the next tier, and it appears in the description.
        DataRecord rankRecord = PVPScene.GetPVPLevelByRanking(curRanking, out startLevel, out endLevel);
        if (rankRecord != null)
        {
            SetUISprite("pvp_level_icon", (string)rankRecord["RANK_ATLAS_NAME"], (string)rankRecord["RANK_SPRITE_NAME"], false);
            if (endLevel < 0)
            {
                SetText("rank_describle", GameCommon.Translate("已达到最高等级"));
            }
            else
            {
                SetText("rank_describle", string.Format(GameCommon.Translate("名次提升到{0}即可进入下一阶竞技场"), endLevel));
            }
        }
        else
        {
            LOG.logError("PVP config error > PVPRankingConfig.csv");
        }
        // The close button is shown only after the rank fields are filled.
        SetVisible("pvp_fail_window_close_button", true);
    }
}
