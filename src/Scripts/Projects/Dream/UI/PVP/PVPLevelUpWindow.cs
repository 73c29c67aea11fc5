/*
 * Plays a tier-promotion sequence after a PVP win. Open shows the tier icon for LAST_RANKING with
 * position and scale tweens. Timed actions at 0.5, 1.5 and 2.5 seconds then hide the icon behind
 * an effect, reveal the icon and name for RANKING, and finally show the close button. mData keeps
 * the open parameter for these delayed steps, and the close button's handler sends
 * CS_NotifyClosePVP before closing.
 */
using System;
using UnityEngine;
using DataTable;
using Logic;
using Utility;

public class PVPLevelUpWindow : tWindow
{
    tNiceData mData;  
    public override void Open(object param)
	{
		base.Open(param);
        // The handler is attached on every open, before the data check, so the button can close
        // the window even when no data arrived.
        CloseWinButton();
        tNiceData data = param as tNiceData;
        // Nothing is scheduled without data, so the delayed steps set up here run only with mData
        // already stored.
        if (data != null)
        {
            mData = data;
            int lastRanking  = (int)mData["LAST_RANKING"];
            int endLevel = 0;
            DataRecord rankRecord = PVPScene.GetPVPLevelByRanking(lastRanking,out endLevel);
            if (rankRecord != null)
            {
                SetUISprite("pvp_level_icon", (string)rankRecord["RANK_ATLAS_NAME"], (string)rankRecord["RANK_SPRITE_NAME"], false);
            }
            else
            {
                LOG.logError("PVP config error > PVPRankingConfig.csv");
            }
            TweenPosition tp = GetComponent<TweenPosition>("pvp_level_icon");
            if (tp != null)
            {
                // A tween is enabled and played only when it is currently disabled, so a tween
                // that is already running is not restarted.
                if (!tp.enabled)
                {
                    tp.enabled = true;
                    tp.PlayForward();
                }
            }
            TweenScale ts = GetComponent<TweenScale>("pvp_level_icon");
            if (ts != null)
            {
                if (!ts.enabled)
                {
                    ts.enabled = true;
                    ts.PlayForward();
                }
            }
            EventCenter.WaitAction(this, "Show_0035", null, 0.5f);
            EventCenter.WaitAction(this, "Show_0027", null, 1.5f);
            EventCenter.WaitAction(this, "BtnAlphaAnim", null, 2.5f);
            
        }
    
	}
    private void CloseWinButton()
    {
        UIButtonClose closeBtn = GetComponent<UIButtonClose>("pvp_level_up_window_close_button");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = () =>
            {
                CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.ePVP;
                Logic.tEvent e = Net.gNetEventCenter.StartDefaultEvent("CS_NotifyClosePVP");
                e.Start();
                Close();
            };
        }
    }

    public void Show_0035(object param)
    {
        SetVisible("pvp_level_icon", false);
        SetVisible("pvp_level_icon", false);
        SetVisible("UI_jiemian_0035", true);
    }

    public void Show_0027(object param)
    {        
        SetVisible("UI_jiemian_0035", false);
        SetVisible("UI_jiemian_0027", true);
        SetVisible("UI_jiemian_0026", true);
        SetVisible("pvp_level_icon", true);
        SetVisible("pvp_level_name", true);        
        // This step uses the new ranking, unlike Open, so the icon switches from the old tier to
        // the new one.
        int curRanking = (int)mData["RANKING"];
        int endLevel = 0;
        DataRecord rankRecord = PVPScene.GetPVPLevelByRanking(curRanking, out endLevel);
        if (rankRecord != null)
        {
            SetUISprite("pvp_level_icon", (string)rankRecord["RANK_ATLAS_NAME"], (string)rankRecord["RANK_SPRITE_NAME"], false);
            SetText("pvp_level_name", rankRecord["RANK_NAME"].String());  
        }
        else
        {
            LOG.logError("PVP config error > PVPRankingConfig.csv");
        }        
    }

    public void BtnAlphaAnim(object param)
    {
        SetVisible("pvp_level_up_window_close_button", true);
    }

  
}
