/*
 * Main PVP screen, holding static state shared with PVPPlayerWindow and PVPStartWindow: the
 * player's own PlayerInfo, the ticket counts and the pending opponent-list request. OnOpen asks
 * for the opponent list (only if none is pending) and the ticket count. OnResponsePVPPlayer fills
 * in the player's own stats and opens PVPPlayerWindow with that response. The window also handles
 * ticket buying and navigation to the ranking, record and shop screens. When a fight ends in
 * PVPScene, a win slows time and then opens PVPWinWindow, and a loss opens PVPFailWindow.
 */
using UnityEngine;
using DataTable;
using Logic;

public class PVPWindow : tWindow
{
	/// <summary>
	/// Filled by OnResponsePVPPlayer and read by PVPStartWindow for the player's own side.
	/// </summary>
	public static PlayerInfo mMyPlayerData = new PlayerInfo();
    /// <summary>
    /// If set when a ticket purchase succeeds, PVPStartWindow opens with this player and the field
    /// is cleared.
    /// </summary>
    public static PlayerInfo mClickedPlayerData = null;

    /// <summary>
    /// Set from the server's TICKET value and raised by one locally after each successful purchase.
    /// </summary>
    public static int msPVPTicket = 0;   // 该次数可重复使用
    /// <summary>
    /// Number of tickets bought; BuyTicket uses it to set the next purchase's price.
    /// </summary>
    public static int msPVPBuyTicket = 0;
   
    /// <summary>
    /// Non-null while CS_RequestPVPPlayer is in flight. Both OnOpen and
    /// PVPPlayerWindow.OnChangeOnce check it, and OnResponsePVPPlayer clears it.
    /// </summary>
    public static Logic.tEvent msRequestFindPlayerEvent = null;

    /// <summary>
    /// When positive at OnOpen, the season notice is shown once with this value and the field is
    /// reset to 0.
    /// </summary>
    public static int msPvpRefreshRanking = 0;

    // 播放特效等待事件
    Logic.tEvent mWaitResetTimeScaleEvt = null;

    /// <summary>
    /// Latest NOW_RANK from the opponent-list response.
    /// </summary>
    public static int msPlayerRanking = 0;

    public override void Init()
    {
        Net.Register("CS_RequestStartPVP", new Logic.DefineFactory<CS_RequestStartPVP>(0, true));
        Net.Register("CS_RequestPVPPlayer", new WindowNetEventFactory(this, "OnResponsePVPPlayer", 2, true));
        Net.Register("CS_BuyPVPTicket", new WindowNetEventFactory(this, "OnResponseButPVPTicket", 0, true));
        Net.Register("CS_RequestTicketCount",new WindowNetEventFactory(this,"OnResponseTicketCount",0,true));

        Net.Register("SC_PVPFinish", new WindowEventFactory(this, "OnPVPFinishMsg"));

        EventCenter.StaticRegister("Button_pvp_rank_button", new WindowEventFactory(this, "OpenRanking"));
        EventCenter.StaticRegister("Button_pvp_record_button", new WindowEventFactory(this, "OpenRecord"));
        EventCenter.StaticRegister("Button_pvp_rule_button", new WindowEventFactory(this, "OpenCuleWin"));
        EventCenter.StaticRegister("Button_pvp_shop_button", new WindowEventFactory(this, "OpenPVPShop"));
        EventCenter.StaticRegister("Button_pvp_return_player_button", new WindowEventFactory(this, "OnReturnPlayerWindow"));
        EventCenter.StaticRegister("Button_pvp_add_fight_count_button", new WindowEventFactory(this, "BuyTicket"));
	}
    
    /// <summary>
    /// Opens the property window, hooks the close button, then requests the opponent list (only if
    /// none is pending) and always requests the ticket count.
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();
        VisibleButton(true);

        OpenPropertyWin();

        CloseWindowButton();

        if (msRequestFindPlayerEvent == null)
        {
            tEvent evt = EventCenter.Self.StartDefaultEvent("CS_RequestPVPPlayer");
            evt.Start();
            msRequestFindPlayerEvent = evt;
        }

       tEvent req = EventCenter.Self.StartDefaultEvent("CS_RequestTicketCount");
       req.Start();

       if (msPvpRefreshRanking > 0)
       {
           UI.OpenWindow("PVPSeasonNoitfyWindow", msPvpRefreshRanking);
           msPvpRefreshRanking = 0;
       }
    }

    /// <summary>
    /// Closes the property window first if it is open, so the new attack and max-HP list takes
    /// effect on reopen. It is opened with this window as its partner, and OnClose closes it
    /// through ClosePartnerWindow.
    /// </summary>
    void OpenPropertyWin()
    {
        RolePropertyWindow win = (UI.GetWindow("RolePropertyWindow")) as RolePropertyWindow;
        if (win != null)
        {
            if (win.IsOpen())
            {
                win.Close();
            }
            win.SetPropertyDataList(new int[] {(int)CHAR_ATTR_INDEX.ATTR_ATT,(int)CHAR_ATTR_INDEX.ATTR_MAX_HP});
            win.Open(true,this);
        }
    }
    /// <summary>
    /// Returns to MainWindow only when it exists, is closed, and the current scene is a TownScene.
    /// </summary>
    void ClosePvpWindow()
    {
        this.Close();
        MainWindow mWin = (UI.GetWindow("MainWindow")) as MainWindow;
        if (mWin != null && !mWin.IsOpen() && GameScene.Self is TownScene)
        {
            mWin.Open(null);
        }
    }

    void CloseWindowButton()
    {
        UIButtonClose button = this.GetComponent<UIButtonClose>("close_pvp_window_button");
        if (button != null)
        {
            button.mCloseHandle = ClosePvpWindow;
        }
    }

	/// <summary>
	/// Closing the hub also closes its child windows and the partner property window.
	/// </summary>
	public override void OnClose()
	{
		base.OnClose();      
        UI.CloseWindow("PVPPlayerWindow",true);
        UI.CloseWindow("PVPRecordWindow", true);

        UI.ClosePartnerWindow("RolePropertyWindow", this);
	}

    public void OnResponseTicketCount(tEvent resp, tEvent request)
    {
        msPVPTicket = (int)resp["TICKET"];
        msPVPBuyTicket = (int)resp["PVP_BUY_TICKET"];

        SetText("pvp_fight_count", msPVPTicket.ToString());
    }

    /// <summary>
    /// On success, both counts are raised locally instead of being requested again, and a player
    /// who was waiting on a ticket gets the start window.
    /// </summary>
    public void OnResponseButPVPTicket(tEvent resp, tEvent request)
    {
        bool result = (bool)resp["RESULT"];
        if (result)
        {
            msPVPBuyTicket++;
            msPVPTicket++;

            UI.ShowTopMessage(GameCommon.Translate("购买PVP入场卷成功"));

            SetText("pvp_fight_count", msPVPTicket.ToString());

            if (mClickedPlayerData != null)
            {
                UI.OpenWindow("PVPStartWindow", mClickedPlayerData);
                mClickedPlayerData = null;
            }
        }
        else
        { 
            UI.ShowTopMessage(GameCommon.Translate("购买PVP入场卷失败"));
        }

    }

    /// <summary>
    /// The hub closes only when the shop function is open. Either way, closing the shop reopens
    /// PVPWindow through the callback.
    /// </summary>
    public void OpenPVPShop(object p)
    {
        if(OpenFunction.FunctionIsOpen(eFunctionIndex.eShop)){
            this.Close();
        }
        ShopWindow win = UICommon.OpenWindowByName("ShopWindow",1000,50002) as ShopWindow;
        if(win != null){
            win.mClickCloseCallBack = delegate(){
                UI.OpenWindow("PVPWindow");
            };
        }
    }

    public void OpenCuleWin(object p) {
        UI.OpenWindow("PVPRuleWindow");
    }

    /// <summary>
    /// The close callback is set before RankingWindow opens, so leaving the ranking returns to this
    /// hub.
    /// </summary>
    public bool OpenRanking(object p)
    {
        this.Close();
        RankingWindow rankingWindow =( UI.GetWindow("RankingWindow")) as RankingWindow;
        if(rankingWindow != null){
            rankingWindow.mClickCloseCallBack = delegate(){
                UI.OpenWindow("PVPWindow");
            };
        }
        UI.OpenWindow("RankingWindow", (int)RankingWindow.eRankType.ePVP);
        return true;
    }

    /// <summary>
    /// The record view replaces the opponent list, and VisibleButton(false) swaps the record button
    /// for the return button.
    /// </summary>
    public bool OpenRecord(object p)
    {
        UI.CloseWindow("RankingWindow", true);
        UI.CloseWindow("PVPPlayerWindow", true);

        UI.OpenWindow("PVPRecordWindow");

        VisibleButton(false);
        return true;
    }

    public void VisibleButton(bool visible)
    {
        SetVisible("pvp_record_button", visible);
        SetVisible("pvp_return_player_button", !visible);
    }

    public void OnReturnPlayerWindow(object p)
    {
        VisibleButton(true);

        UI.CloseWindow("PVPRecordWindow", true);
        UI.OpenWindow("PVPPlayerWindow");
    }

    /// <summary>
    /// Buying is allowed only when no tickets are left. The price is (bought + 1) * 20, so after
    /// two purchases the third costs 60. The diamond check runs locally before the request, and the
    /// server's answer arrives in OnResponseButPVPTicket.
    /// </summary>
    public void BuyTicket(object p)
    {
        if (msPVPTicket <= 0)
        {
            int cost = (msPVPBuyTicket + 1) * 20;
            string content = string.Format(GameCommon.Translate("今日第{0}次购买挑战次数,需要消耗"), msPVPBuyTicket + 1);
            UI.OpenMessageWithSpriteWindow(content, 1, 0, cost, delegate(bool isOk)
            { 
                if(isOk)
                {
                    
                    if (CharacterGameData.Self.mRoleBaseData.mDiamond < cost)
                    {
                        UI.ShowTopMessage(GameCommon.Translate("钻石不足"));
                        return;
                    }

                    tEvent evt = Net.StartEvent("CS_BuyPVPTicket");
                    evt.Start();
                }
            });
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("消耗完当前所有次数后才可购买"));
        }
    }

    /// <summary>
    /// Handled only inside PVPScene. On a win, time slows to 1 / SlowingDown, and a repeat message
    /// is ignored if that scale is already set. The wait is RestoreTime times the new scale, so
    /// SlowingDown 4 and RestoreTime 2 give a scale of 0.25 and a wait of 0.5.
    /// </summary>
    public void OnPVPFinishMsg(object p)
    {
        
        if (GameScene.Self as PVPScene != null)
        {
              tNiceData data = p as tNiceData;
              if (data != null)
              {
                  if ((bool)data["RESULT"])
                  {
                      if (Time.timeScale == 1.0f / (float)DataCenter.mGlobalConfig.GetData("SlowingDown", "VALUE"))
                          return;
                       
                      Time.timeScale = 1.0f / (float)DataCenter.mGlobalConfig.GetData("SlowingDown", "VALUE");
                      float time = (float)DataCenter.mGlobalConfig.GetData("RestoreTime", "VALUE")*Time.timeScale;                          
                      mWaitResetTimeScaleEvt = EventCenter.WaitAction(this, "RestoreTimeScale", p, time);
                  }
                  else
                  {
                      UI.OpenWindow("PVPFailWindow", p);
                  }
              }          
        }
    }

    /// <summary>
    /// Finishes and drops the pending restore wait, so it cannot fire again.
    /// </summary>
    public void ReleaseWaitEvt(object obj)
    {
        if (mWaitResetTimeScaleEvt != null)
        {
            mWaitResetTimeScaleEvt.Finish();
            mWaitResetTimeScaleEvt = null;
        }
       
    }

    /// <summary>
    /// Restores normal time, then compares the current and last ranking so PVPWinWindow knows
    /// whether to show a level-up before it opens with the same finish data.
    /// </summary>
    public void RestoreTimeScale(object obj)
    {
        ReleaseWaitEvt(null);

        Time.timeScale = 1.0f; 

        tNiceData data = obj as tNiceData;
        int ranking_last = (int)data["LAST_RANKING"];        
        int rankingnow = (int)data["RANKING"];
        bool isLevelUp = PVPScene.IsPVPLevelUpByRanking(rankingnow, ranking_last);
        if (isLevelUp)
        {
            PVPWinWindow.mShowLevelUpWindow = true;
        }
        UI.OpenWindow("PVPWinWindow", obj);
    }

   
    /// <summary>
    /// The pending flag is cleared first so the list can be requested again. MAX_RANK 0 falls back
    /// to the current rank, so NOW_RANK 15 with MAX_RANK 0 shows 15 as the highest rank.
    /// </summary>
    public void OnResponsePVPPlayer(tEvent resp, tEvent request)
    {
        msRequestFindPlayerEvent = null;

        int rank = (int)resp["NOW_RANK"];
        int maxRank = (int)resp["MAX_RANK"];
        if (maxRank == 0) maxRank = rank;

        msPlayerRanking = rank;

        mMyPlayerData.ranking = rank;
        mMyPlayerData.maxRanking = maxRank;
        mMyPlayerData.fightPower = Character.Self.mAttributeData.mFightPower;
        mMyPlayerData.occupation = (short)CharacterGameData.Self.mRoleBaseData.mProfession;
        mMyPlayerData.name = CharacterGameData.Self.mRoleBaseData.mName;
        mMyPlayerData.level = CharacterGameData.Self.mRoleBaseData.mLevel;
        mMyPlayerData.gender = (byte)CharacterGameData.Self.mRoleBaseData.mGender;

        SetText("highest_rank", maxRank.ToString());
        SetText("level", Character.Self.mLevel.ToString());
        SetText("name", Character.Self.mName.ToString());
        SetText("pvp_rank_num", rank.ToString());
        SetText("fighting_num", Character.Self.mAttributeData.mFightPower.ToString());

        int point = (int)resp["HORNOR_POINT"];
        SetText("honor_point_num", point.ToString());

        UICommon.SetRoleSelfHeadIcon(mGameObjUI, "head_icon", false);

        // 当前等级
        int id = 0; int lv = 0;
        // This overload also returns the level id that is shown in pvp_level.
        DataRecord rd = PVPScene.GetPVPLevelByRanking(rank, out id, out lv);
        if (rd != null)
        {
            SetUISprite("pvp_level_icon", (string)rd["RANK_ATLAS_NAME"], (string)rd["RANK_SPRITE_NAME"], false);
            SetText("pvp_level", id.ToString());
            SetText("pvp_level_name", (string)rd["RANK_NAME"]);
        }
        else
        {
            LOG.logError("PVP config error > PVPRankingConfig.csv");
        }

        // Passes the whole response on; PVPPlayerWindow.Refresh reads PLAYER_DATA and COUNT from
        // it.
        tWindow win = UI.OpenWindow("PVPPlayerWindow", resp);
    }
}
