/*
 * Presents a PVP victory. Open stores the tNiceData result, and UpdateUI hides every reward
 * element, fills the tier and ranking, and shows rank or season rewards and a reward box. It then
 * schedules the box name and the close button. When the static mShowLevelUpWindow flag is set, a
 * timer later replaces this window with PVPLevelUpWindow and passes it the same parameter. The
 * close button's handler, not OnClose, sets the town return window and sends CS_NotifyClosePVP.
 */
using UnityEngine;
using DataTable;
using Logic;
using Utility;

public class PVPWinWindow : tWindow
{    
    tNiceData mData;
    object mParam;
    /// <summary>
    /// The flag is static, so it can be set before the window opens. This class only reads it and
    /// clears it in _OnTimeOver.
    /// </summary>
    public static bool mShowLevelUpWindow = false;
    public override void OnClose()
	{	
	}

    public override void Open(object param)
    {
        base.Open(param);
        CloseWinButton();
        // The parameter is kept untyped so it can be handed on unchanged to PVPLevelUpWindow.
        mParam = param;
        tNiceData data = param as tNiceData;
        mData = data;
        if(data != null)
        {           
            UpdateUI();            
        }
        else
        {
            LOG.logError("error >  PVPWinWindow open param is null ");
        }
    }

	private void CloseWinButton()
	{
		UIButtonClose closeBtn = GetComponent<UIButtonClose>("pvp_win_window_close_button");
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

    private void UpdateUI() 
    {
        ResetUI();
        ShowInfo();
        RankUp();
        BoxAnim();
        // Timing: the box name appears at 0.6 s when REWARD is positive, the close button at 1.2
        // s, and the level-up swap at 2.2 s when the flag is set.
        float delayTime = 0.6f;
        if (mData != null)
        {            
            int boxId = (int)mData["REWARD"];
            if (boxId > 0)
            {
                EventCenter.WaitAction(this, "ShowBoxName", null, delayTime);
            }
            // The delay grows whether or not there is a box, so with data present the close button
            // appears at 1.2 s.
            delayTime += 0.6f;
        }

        EventCenter.WaitAction(this, "BtnAlphaAnim", null, delayTime);
        if(mShowLevelUpWindow)
        {
            WaitTime(delayTime + 1f);
        }
    }

    /// <summary>
    /// Opens the level-up window with the stored parameter, then clears the parameter and the flag
    /// so a later win does not repeat the level-up.
    /// </summary>
    public override void _OnTimeOver()
    {
        UI.OpenWindow("PVPLevelUpWindow", mParam);
        mParam = null;
        mShowLevelUpWindow = false;
        Close();
    }

    private void ResetUI()
    {
        SetVisible("box_anim", false);
        SetVisible("new_record", false);
        SetVisible("treasure_name", false);
        // The close button stays hidden until BtnAlphaAnim shows it.
        SetVisible("pvp_win_window_close_button", false);
        SetVisible("reward_rank", false);
        SetVisible("reward_rank_or_season",false);
        SetVisible("reward_season", false);
    }

    private void ShowInfo()
    {
        int curRanking = (int)mData["RANKING"];
        int startLevel = 0;
        int endLevel = 0;
        DataRecord rankRecord = PVPScene.GetPVPLevelByRanking(curRanking, out startLevel, out endLevel);
        if(rankRecord != null)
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
    }

    private void RankUp()
    {
        if (mData == null)
        {
            return;
        }
        int curRanking  = (int)mData["RANKING"];
        int lastRanking = (int)mData["LAST_RANKING"];
        // Records whether ShowDiamond has already run, so the reward panel is filled once even
        // when both rank and season rewards exist.
        bool playedPlayAnim = false;
        // Lower numbers are better ranks. With a last ranking of 120 and a current one of 95, the
        // label shows 25 places gained and the rising sprite. Otherwise it shows the current
        // ranking with the other sprite.
        if (curRanking < lastRanking)//名次上升
        {
            SetText("rank_num", (lastRanking - curRanking).ToString());
            SetUISprite("sprite (1)", "PvpAtlas", "jingjichang_60");
            int rankReward = (int)mData["REWARD_DIAMOND"];
            if (rankReward > 0)
            {               
                ShowDiamond(null);
                playedPlayAnim = true;
            }
        }
        else
        {
            SetText("rank_num", curRanking.ToString());
            SetUISprite("sprite (1)", "PvpAtlas", "jingjichang_61");
        }

        int seasonReward = (int)mData["SEASON_RONGYU"];
        if(seasonReward > 0 && !playedPlayAnim)
        {
            ShowDiamond(null);
        }       
    }

    private void BoxAnim()
    {
        // A positive REWARD is an item id; it sets the box sprite here and drives the name lookup
        // in ShowBoxName.
        int reward = (int)mData["REWARD"];
        if (reward > 0)
        {
            UICommon.SetResSprite(mGameObjUI, "baoxiang", RESOURCE_TYPE.RESOURCE_ITEM, reward);
            SetVisible("box_anim", true);
        }
    }

	public void ShowBoxName(object param)
    {		
        SetVisible("treasure_name", true);
        int reward = (int)mData["REWARD"];
        DataRecord itemData = DataCenter.mItemConfig.GetRecord(reward);
        if (itemData == null)
        {
            LOG.logError("get item config record is null");
        }
        else
        {
            SetText("treasure_name", (string)itemData["NAME"]);
        }        
	}	

	public void BtnAlphaAnim(object param)
	{	
		SetVisible("pvp_win_window_close_button", true);					
	}

    public void ShowDiamond(object param)
    {
        SetVisible("new_record", true);
        int rankReward = (int)mData["REWARD_DIAMOND"];
        int seasonReward = (int)mData["SEASON_RONGYU"];
        // Chooses one of three panels: both rewards, diamonds only, or season only. For example,
        // 50 diamonds and no season reward shows only reward_rank with "x50".
        if (rankReward > 0 && seasonReward > 0)
        {
            SetVisible("reward_rank_or_season", true);
            GameObject rankObj = GetSub("reward_rank_or_season");
            if(rankObj != null)
            {
                GameCommon.SetUIText(rankObj, "gain_count", "x" + rankReward);
                GameCommon.SetUIText(rankObj, "rongyu_count", "x" + seasonReward);
            }
        }
        else if (rankReward > 0)
        {
            SetVisible("reward_rank", true);
            GameObject rankObj = GetSub("reward_rank");
            if (rankObj != null)
            {
                GameCommon.SetUIText(rankObj, "gain_count", "x" + rankReward);
            }
        }
        else if(seasonReward > 0)
        {
            SetVisible("reward_season", true);
            GameObject rankObj = GetSub("reward_season");
            if (rankObj != null)
            {
                GameCommon.SetUIText(rankObj, "rongyu_count", "x" + seasonReward);
            }
        }
    }
}
