/*
 * Drives the cross-server world battle screen and its helper windows. Opening WorldBattleWindow
 * sends an enter request, and the reply fills the rank, star stage, season time and battle-count
 * widgets. The match button sends a CS_RequestSearchWorldPlayer request, which is kept in
 * mReqeustEvent and drives an elapsed-time label through Update. StopSearch cancels that request
 * on close, cancel, failure or timeout. A server notice carrying an address connects the client to
 * the battle game server and then starts UDP. ToWorldBattleLevel maps star totals to stage numbers
 * for every window here, and the award and result windows share the ShowAward grid filler.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldBattleWindow : tWindow
{

    /// <summary>
    /// Pending match search request. Non-null means a search is running, and Update, StopSearch and
    /// OnResponseWorldBattleInfo all check this.
    /// </summary>
    public Logic.tEvent mReqeustEvent;

    /// <summary>
    /// Server list buffer from the enter reply, passed on to WorldServerListWindow, which rewinds
    /// it before each read.
    /// </summary>
    public DataBuffer mGSListData = null;

    /// <summary>
    /// IS_START from the last enter reply. StopSearch restores the match button only when this is
    /// true.
    /// </summary>
    public bool mbStartBattle = false;

    /// <summary>
    /// Last server second written to the count-down label, so Update redraws the label at most once
    /// per second.
    /// </summary>
    private long mLastUpdateSecond;

    /// <summary>
    /// Static so WorldServerListWindow can use it as its title. It holds the translated placeholder
    /// until an enter reply arrives.
    /// </summary>
    public static string mWorldName = GameCommon.Translate("无");

    private RoleObject mUIRole = null;

    /// <summary>
    /// Server time when the current search began. Update shows the elapsed time measured from it.
    /// </summary>
    private long mSearchStartTime = 0;

    /// <summary>
    /// Walks the WorldBattle records from 1, subtracting each record's LEVEL_STAR from starCount
    /// until the remainder would go negative, then returns that record's number and the stars left
    /// over. Example with 5 stars per record and 12 stars: 12-5=7, 7-5=2, 2-5&lt;0, so it returns 3
    /// with levelStar 2. Exactly 5 stars returns 2 with 0, and 0 stars returns 1 with 0.
    /// </summary>
    public static int ToWorldBattleLevel(int starCount, out int levelStar)
    {
        DataTable.NiceTable table = DataCenter.mWorldBattleConfig;
        if (table == null)
        {
            LOG.logError("No config WorldBattle.csv");
            levelStar = 0;
            return 0;
        }

        int level = 1;
        while (true)
        {
            // level is incremented here, so level - 1 in both returns is the number of the record
            // just read.
            DataTable.DataRecord rec = table.GetRecord(level++);
            // A missing record or a zero LEVEL_STAR ends the walk. The remaining stars then count
            // toward that record's number, one past the last filled record.
            if (rec == null || (int)rec["LEVEL_STAR"] == 0) break;

            int res = starCount - (int)rec["LEVEL_STAR"];
            if (res < 0)
            {
                levelStar = starCount;
                return level - 1;
            }
            starCount = res;
        }
        levelStar = starCount;
        return level - 1;
    }

    /// <summary>
    /// Same mapping, plus the BATTLE_LEVEL text of the resulting record as the stage name. If the
    /// result points past the table, or the table is missing, the translated placeholder is used
    /// instead.
    /// </summary>
    public static int ToWorldBattleLevel(int starCount, out int levelStar, out string danName)
    {
        DataTable.NiceTable table = DataCenter.mWorldBattleConfig;
        if (table == null)
        {
            LOG.logError("No config WorldBattle.csv");
            levelStar = 0;
            danName = GameCommon.Translate("无");
            return 0;
        }
        int ret = ToWorldBattleLevel(starCount, out levelStar);
        DataTable.DataRecord rec = table.GetRecord(ret);
        if (rec != null)
        {
            danName = (string)rec["BATTLE_LEVEL"];
        }
        else
        {
            danName = GameCommon.Translate("无");
        }

        return ret;
    }

    /// <summary>
    /// Binds network replies, server notices and button clicks to this window. Each handler is
    /// given by a string that matches one of the public methods below.
    /// </summary>
    public override void Init()
    {
        // The enter reply goes to OnResponseWorldBattleInfo. The search reply is handled by the
        // CS_RequestSearchWorldPlayer event class itself.
        Net.Register("CS_RequestEnterWorldBattle", new WindowNetEventFactory(this, "OnResponseWorldBattleInfo", 0, true));
        Net.Register("CS_RequestSearchWorldPlayer", new Logic.DefineFactory<CS_RequestSearchWorldPlayer>(0, true));
        Net.Register("WG_NotifyPlayerConnectTargetWorldBattleGS", new WindowEventFactory(this, "OnConnectTargetGS"));
        Net.Register("CWG_ConnectWorldBattleGS", new WindowNetEventFactory(this, "OnResultConnectWorldGS", 0, true));
        Net.Register("SC_NotifyOpenWorldBattleWindow", new WindowEventFactory(this, "OnServerNotifyOpenWorldBattleWindow"));
        Net.Register("WG_NotifyWorldStart", new WindowEventFactory(this, "OnNotifyWorldStart"));
        Net.Register("WG_NotifyWorldStop", new WindowEventFactory(this, "OnNotifyWorldStop"));
        Logic.EventCenter.StaticRegister("Button_cross_server_war_match_button", new WindowEventFactory(this, "StartSearch"));
        Logic.EventCenter.StaticRegister("Button_cross_server_war_view_rewards_button", new WindowEventFactory(this, "OnOpenWorldBattleReward"));
        Logic.EventCenter.StaticRegister("Button_cross_server_war_info_button", new WindowEventFactory(this, "ClickWorldServerInfo"));
        Logic.EventCenter.StaticRegister("Button_cross_server_war_rule_button", new WindowEventFactory(this, "OpenRult"));
        Logic.EventCenter.StaticRegister("Button_cross_server_war_cancel_match_button", new WindowEventFactory(this, "OnStopSearch"));
    }   

    /// <summary>
    /// Opens only for a player at or above WORLD_BATTLE_LEVEL_LIMIT from the global config.
    /// Otherwise, or when there is no self character, it shows a message naming the required level
    /// and stays closed.
    /// </summary>
    public override void Open(object param)
    {
        int levelLimit = (int)DataCenter.mGlobalConfig.GetData("WORLD_BATTLE_LEVEL_LIMIT", "VALUE");
        if (Character.Self != null && Character.Self.GetLevel() >= levelLimit)
        {
            base.Open(param);
        }
        else
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("你等级不够跨服战要求{0}级"), levelLimit));
        }
    }

    public void OnStopSearch(object p)
    {
        StopSearch();
    }

    /// <summary>
    /// Cancels any leftover search first, hides every state-dependent widget, then asks for fresh
    /// state. OnResponseWorldBattleInfo decides which widgets come back.
    /// </summary>
    public override void OnOpen()
    {
        StopSearch();

        SetVisible("search_result", false);
        SetVisible("count_down_label",false);
        SetVisible("cross_server_war_match_button", false);
        SetVisible("next_start_time", false);
        SetVisible("cross_server_war_cancel_match_button", false);

        Logic.tEvent respondEvt = Net.StartEvent("CS_RequestEnterWorldBattle");
        respondEvt.Start();

        CreatRoleObject();
    }

    /// <summary>
    /// Refreshes the elapsed search time once per server second; for example, 75 seconds after
    /// StartSearch it passes 75 to FormatTime. The result is true only while the window is open and
    /// a search is pending.
    /// </summary>
    public override bool Update(float secondTime)
    {
        long time = CommonParam.NowServerTime();
        if (time != mLastUpdateSecond)
        {
            mLastUpdateSecond = time;
            SetText("count_down_label", GameCommon.FormatTime(time - mSearchStartTime, true));
        }
        return IsOpen() && mReqeustEvent != null;
    }

    public void OnNotifyWorldStart(object p)
    {
        UI.ShowTopMessage(GameCommon.Translate("世界跨服战开始"));
        UI.OpenWindow("WorldBattleStartNotifyWindow");

        // Rerunning OnOpen requests fresh state, so the match button follows the new start flag.
        if (IsOpen()) OnOpen();
    }

    public void OnNotifyWorldStop(object p)
    {
        UI.ShowTopMessage(GameCommon.Translate("世界跨服战结束"));
        
        // Same refresh as the start notice, so an open window hides the match controls once the
        // reply reports the battle stopped.
        if (IsOpen()) OnOpen();
    }

    public void OnServerNotifyOpenWorldBattleWindow(object p)
    {
        Open(null);
    }

    /// <summary>
    /// Server notice carrying the battle game server's IP, PORT and CHECK_CODE. The check code is
    /// copied into a CWG_ConnectWorldBattleGS event, which is handed to Net.StartConnect along with
    /// the close and connect-failure event names. Its reply is routed to OnResultConnectWorldGS.
    /// </summary>
    public void OnConnectTargetGS(tNiceData evtData)
    {
        evtData.dump("OnConnectTargetGS");

        Logic.tEvent respondEvt = Logic.EventCenter.Self.StartDefaultEvent("CWG_ConnectWorldBattleGS");
        respondEvt.set("CHECK_CODE", (ulong)evtData["CHECK_CODE"]);

        Net.StartConnect((string)evtData["IP"], (int)evtData["PORT"], false, respondEvt, "Net_CloseEvent", "Net_ConnectGSFailEvent", 2, 10.0f);
    }

    public void ClickWorldServerInfo(object d)
    {
        UI.OpenWindow("WorldServerListWindow", mGSListData);
    }

    public void OpenRult(object d)
    {
        UI.OpenWindow("WorldBattleRultWindow");
    }

    // 创建角色模型
    private void CreatRoleObject()
    {
        // Looks up a model with the fixed render ID. If one exists, it is renamed, rebuilt and set
        // idle rather than creating a second one. Otherwise a new model of the player's config is
        // created under role_point, scaled up and shown without a shadow.
        const int renderObjectID = -521;
        string name = "equip_role_button";
        this.mUIRole = ObjectManager.Self.GetObject(renderObjectID) as RoleObject;
        if (this.mUIRole != null)
        {
            this.mUIRole.mMainObject.name = name;
            this.mUIRole.StartChangeModelAllPart();
            this.mUIRole.PlayAnim(CommonParam.IdleAnimName, true);
            return;
        }

        this.mUIRole = UICommon.CreatUIRoleObject(Character.Self.mConfigIndex, renderObjectID, (RoleObject)Character.Self,
                                                                        this.GetSub("role_point"), 
                                                                        11);

        this.mUIRole.mMainObject.transform.localScale = Vector3.one * 160.0f;
        this.mUIRole.ShowShadow(false);
        this.mUIRole.mMainObject.name = name;
    }

    // 窗口被关闭
    public override void OnClose()
    {
        // Cancels a pending search so the server is told before the window goes away.
        StopSearch();

        // 删除角色模型
        if (this.mUIRole != null)
        {
            ObjectManager.Self.DeleteObject(this.mUIRole);
            this.mUIRole = null;
        }
    }

    /// <summary>
    /// Tells the server to stop searching, identifying the request by the pending event's ID, then
    /// drops the request. The cast relies on mReqeustEvent coming only from StartSearch, whose
    /// event type is registered in Init as CS_RequestSearchWorldPlayer, a tServerEvent. StopUpdate
    /// runs even with no pending search, which ends the per-second label refresh.
    /// </summary>
    private void StopSearch()
    {
        if (mReqeustEvent != null)
        {
            Logic.tServerEvent respondEvt = mReqeustEvent as Logic.tServerEvent;
            Logic.tEvent stopSearchEvt = Net.gNetEventCenter.StartDefaultEvent("CS_NotifyStopSearchWorldBattleTarget");
            stopSearchEvt.set("EVENT_ID", respondEvt.GetEventID());
            stopSearchEvt.Start();

            mReqeustEvent = null;
            // Before the battle starts the match button stays hidden, so the buttons are restored
            // only while the battle runs.
            if (mbStartBattle)
            {
                SetVisible("cross_server_war_match_button", true);
                SetVisible("count_down_label", false);
                SetVisible("cross_server_war_cancel_match_button", false);
            }
        }

        StopUpdate();
    }

    public void OnOpenWorldBattleReward(object butData)
    {
        UI.OpenWindow("WorldBattleAwardWindow");
    }

    /// <summary>
    /// Switches to the cancel button, shows 0 elapsed, records the start time and starts updates
    /// before sending the search. Storing the request keeps Update ticking and lets StopSearch
    /// cancel it.
    /// </summary>
    public void StartSearch(object butData)
    {
        SetVisible("count_down_label", true);
        SetVisible("cross_server_war_match_button", false);
        SetVisible("cross_server_war_cancel_match_button", true);
        SetText("count_down_label", GameCommon.FormatTime(0, true));
        mSearchStartTime = CommonParam.NowServerTime();
        StartUpdate();

        Logic.tEvent respondEvt = Logic.EventCenter.Self.StartEvent("CS_RequestSearchWorldPlayer");
        respondEvt.Start();

        mReqeustEvent = respondEvt;
    }

    /// <summary>
    /// Reply to the connect event built in OnConnectTargetGS. A true RESULT sets up the player UDP
    /// network and starts its connection. A false RESULT, or no reply at all, logs the error and
    /// restarts the game.
    /// </summary>
    public void OnResultConnectWorldGS(Logic.tEvent resp, Logic.tEvent re)
    {
        if (resp != null)
        {
            if ((bool)resp["RESULT"])
            {
                UDPMessageNet.Init(new PlayerUDPNet());
                SC_CreateMainCharacter.StartUDPConnect();
            }
            else
            {
                UI.ShowTopMessage((string)resp["ERROR"]);
                LOG.logError("Connect target world gs fail >" + ((string)resp["ERROR"]));
                GlobalModule.RestartGame();
            }
        }
        else
        {
            LOG.logError("Connect target world gs fail, resp is null");

            GlobalModule.RestartGame();
        }
    }

    /// <summary>
    /// Fills the whole screen from the enter reply. A FAIL reply shows its error and closes the
    /// window before any other field is read.
    /// </summary>
    public void OnResponseWorldBattleInfo(Logic.tEvent resp, Logic.tEvent request)
    {
        if ((bool)resp["FAIL"])
        {
            UI.ShowTopMessage((string)resp["ERROR"]);
            Close();
            return;
        }

        // Kept for the server-info button, which passes it to WorldServerListWindow.
        mGSListData = resp.getData("SERVER_LIST");

        mWorldName = (string)resp["WORLD_NAME"];

        mbStartBattle = (bool)resp["IS_START"];

        int seasonResidueTime = (int)resp["LAST_TIME"];

        SetVisible("next_start_time", !mbStartBattle);

        // While the battle runs, the match button is shown only if no search is pending, so a
        // refresh during a search keeps the cancel button.
        if (mbStartBattle)
        {
            if (mReqeustEvent == null)
            {
                SetVisible("cross_server_war_match_button", true);
            }
        }
        else
        {
            SetVisible("cross_server_war_match_button", false);
            SetVisible("count_down_label", false);
            SetText("next_start_time", (string)resp["NEXT_START_TIME"]);
        }

        SetText("war_zone_label", mWorldName);
        SetText("player_name", Character.Self.mName);
        SetText("player_level", Character.Self.GetLevel().ToString());
        SetText("server_name", string.Format(GameCommon.Translate("{0}区 {1}"), (int)resp["SERVER_ID"], (string)resp["SERVER_NAME"]));
        
        int worldBattleStar = (int)resp["BATTLE_STAR"];
        Character.Self.mWorldBattleStar = worldBattleStar;
        int levelStar;
        // Stars are split into a stage number, shown as sprite dw3_<stage>, and the stars within
        // that stage. For example, stage 3 with 2 stars shows dw3_3 and the text 2.
        int bigStage = ToWorldBattleLevel(worldBattleStar, out levelStar);
        SetText("small_stage", levelStar.ToString());
        SetUISprite("big_stage_icon", "CrossServerWarAtlas", string.Format("dw3_{0}", bigStage), false);
        
        int historyHighestStar = (int)resp["MAX_STAR"];
        int maxLevelStar;
        int maxBigStage = ToWorldBattleLevel(historyHighestStar, out maxLevelStar);
        SetText("max_small_stage", maxLevelStar.ToString());
        SetUISprite("max_big_stage_icon", "CrossServerWarAtlas", string.Format("dw3_{0}", maxBigStage), false);

        SetText("season_rank", (string)resp["RANKING"]);
        SetText("history_highest_rank", (string)resp["MAX_RANKING"]);
        SetText("win_rate", (string)resp["WIN_RATE"]);
        SetText("fight_num", Character.Self.mAttributeData.mFightPower.ToString());

        int residueTime = (int)resp["LAST_REFRESH_LAST_SECONDS"];
        // More than a day left shows whole days by integer division; for example, 200000 seconds
        // gives 2. A day or less becomes a live countdown to the end time.
        if (residueTime > 24 * 60 * 60) SetText("surpluse_time_label", (residueTime / (24 * 60 * 60)).ToString() + GameCommon.Translate("天"));
        else SetCountdownTime("surpluse_time_label", CommonParam.NowServerTime() + residueTime);

        // BATTLE_COUNT is clamped to the configured total, and the label shows total minus count
        // over total. For example, a total of 10 and a count of 3 shows 7/10, while a count of 12
        // is clamped and shows 0/10.
        int surplus = (int)resp["BATTLE_COUNT"];
        int count = (int)DataCenter.mGlobalConfig.GetData("WORLD_BATTLE_TIMES_REWARD_COUNT", "VALUE");
        if (surplus > count) surplus = count;
        SetText("battle_num", string.Format("{0}/{1}", count - surplus, count));
    }

    /// <summary>
    /// Shows the search result panel with a three-second countdown in place of the match controls.
    /// </summary>
    public void WaitEnterBattleScene()
    {
        SetVisible("count_down_label", false);
        SetVisible("cross_server_war_match_button", false);
        SetVisible("search_result", true);
        SetCountdownTime("count_down_text", CommonParam.NowServerTime() + 3);
    }

    /// <summary>
    /// Called by CS_RequestSearchWorldPlayer on an error reply or a timeout. It goes through
    /// StopSearch, so the server is still notified.
    /// </summary>
    public void OnSearchFail()
    {
        StopSearch();
    }
}

public class WorldBattleStartNotifyWindow : tWindow
{
    /// <summary>
    /// Closes itself through _OnTimeOver once the 4.0 wait started on open runs out.
    /// </summary>
    public override void OnOpen()
    {
        WaitTime(4.0f);
    }

    public override void _OnTimeOver()
    {
        Close();
    }
}

public class WorldBattleRultWindow : RuleWindow
{
    /// <summary>
    /// Supplies RuleWindow with the rule key pattern, which has a {0} slot.
    /// </summary>
    public override string GetConfigField()
    {
        return "WORLD_BATTLE_RULE_{0}";
    }
}

public class WorldServerListWindow : tWindow
{
    /// <summary>
    /// Titles the list with the current world name and fills the grid from the server-list buffer.
    /// The buffer holds an int count followed by that many strings, one per row.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);

        this.SetText("title", WorldBattleWindow.mWorldName);

        DataBuffer buffer = param as DataBuffer;
        if( buffer != null )
        {
            // Rewinds because the buffer passed in is the one WorldBattleWindow keeps, and it may
            // have been read on an earlier open.
            buffer.seek( 0 );
            int count = 0;
            buffer.read(out count);
            UIGrid grid = this.GetComponent<UIGrid>("rule_grid");
            if( grid != null )
            {
                // The grid is sized to count before rows 0 to count-1 are filled by index.
                grid.MaxCount = count;
                for(int i = 0; i < count; ++i)
                {
                    string worldName = string.Empty;
                    buffer.readString(out worldName);
                    GameCommon.SetUIText(grid.GetChild(i).gameObject, "text", string.Format("{0}", worldName));
                }
            }
        }
    }

    public override void OnOpen()
    {
        TweenWindowOpen("black_background");        
    }
}

public class WorldBattleAwardWindow : tWindow
{
    /// <summary>
    /// Lists season rewards from the WorldBattleSeasonAward table, one grid row per record.
    /// </summary>
    public override void OnOpen()
    {
        TweenWindowOpen("black_background");

        DataTable.NiceTable list = TableManager.GetTable("WorldBattleSeasonAward");
        if( list != null )
        {
            UIGrid grid = this.GetComponent<UIGrid>("grid");
            if( grid != null )
            {
                string RESOURCE_TYPE_KEY = "RESOURCE_TYPE_";
                string RESOURCE_ID_KEY = "RESOURCE_ID_";
                string RESOURCE_NUM_KEY = "RESOURCE_NUM_";

                grid.MaxCount = list.GetRecordCount();
                foreach (var iter in list.GetAllRecord())
                {
                    var rec = iter.Value;

                    // The first column is the stage number. Stage id fills row id - 1 with sprite
                    // dw3_<id>, so stage 3 fills row 2 with dw3_3. A record whose row is missing
                    // is logged and skipped.
                    int id = (int)rec[0];
                    var item = grid.GetChild(id - 1);
                    if( item == null )
                    {
                        LOG.logError("No exist item >" + (id - 1));
                        continue;
                    }

                    GameCommon.SetUISprite(item.gameObject, "stage_icon", "CrossServerWarAtlas", string.Format("dw3_{0}", id));

                    UIGrid creditGrid = GameCommon.FindComponent<UIGrid>(item.gameObject, "award_grid");
                    List<ResourceData> credit_item_list = new List<ResourceData>();
                    // Each record has four reward slots. A slot is kept only if both its type and
                    // its amount are positive, so empty slots leave no gap in the grid.
                    for (int i = 1; i <= 4; ++i)
                    {
                        ResourceData resData = new ResourceData();
                        resData.meType = (RESOURCE_TYPE)((int)rec[RESOURCE_TYPE_KEY + i.ToString()]);
                        resData.mIndex = (int)rec[RESOURCE_ID_KEY + i.ToString()];
                        resData.mNum = (int)rec[RESOURCE_NUM_KEY + i.ToString()];
                        if ((int)resData.meType > 0 && resData.mNum > 0)
                        {
                            credit_item_list.Add(resData);
                        }
                    }
                    // Reuses the result window's filler with the multiplier icon turned off.
                    WorldBattleResultWindow.ShowAward(creditGrid, credit_item_list, false);
                }
            }
        }
        else
        {
            LOG.logError("No exist config >WorldBattleSeasonAward.csv");
        }
    }
}

public class WorldBattleResultWindow : tWindow
{
    /// <summary>
    /// Listens for the battle result notice and for the return-to-town button.
    /// </summary>
    public override void Init()
    {
        Net.Register("SC_NotifyWorldBattleResult", new WindowEventFactory(this, "OnWorldBattleResult"));

        Logic.EventCenter.StaticRegister("Button_cross_server_war_goto_town_button", new WindowEventFactory(this, "OnExitButton"));
    }

    /// <summary>
    /// Scales the background, sets and slides in the portrait and shows the new stage. It then
    /// lists up to four rewards from the same data, dropping slots whose type or amount is not
    /// positive.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        // 自适应全身像
        SetWholeBodyTextureInfo();

        // 全身像移入屏幕
        ShowTweenIntoScreenFromLeft();

        
        ShowResult(param as tNiceData);

        tNiceData data = param as tNiceData;
        if (data == null)
        {
            LOG.logError("WorldBattleWinWindow open param is not tNiceData");
            return;
        }

        string RESOURCE_TYPE_KEY = "RESOURCE_TYPE_";
        string RESOURCE_ID_KEY = "RESOURCE_ID_";
        string RESOURCE_NUM_KEY = "RESOURCE_NUM_";
        List<ResourceData> reward_item_list = new List<ResourceData>();
        for (int i = 1; i <= 4; ++i)
        {
            ResourceData resData = new ResourceData();
            resData.meType = (RESOURCE_TYPE)((int)data[RESOURCE_TYPE_KEY + i.ToString()]);
            resData.mIndex = (int)data[RESOURCE_ID_KEY + i.ToString()];
            resData.mNum = (int)data[RESOURCE_NUM_KEY + i.ToString()];
            if ((int)resData.meType > 0 && resData.mNum > 0)
            {
                reward_item_list.Add(resData);
            }
        }

        UIGrid grid = this.GetComponent<UIGrid>("reward_grid");
        if ( grid != null )
        {
            // IS_REWARD_TIMES turns on the multiplier icon on every reward item shown.
            ShowAward(grid, reward_item_list, (bool)data["IS_REWARD_TIMES"]);
        }
    }

    /// <summary>
    /// Resizes the grid to the list length and fills each child in order with icon, frame, amount
    /// and tip-button data. The grid must supply at least that many children after resizing. The
    /// tip button's data gets INDEX and TYPE set from the resource.
    /// </summary>
    public static void ShowAward(UIGrid grid, List<ResourceData> itemList, bool bRewardTimes)
    {
        int resCount = itemList.Count;
        grid.MaxCount = resCount;

        List<Transform> orderList = grid.GetChildList();
        for (int i = 0; i < resCount; ++i)
        {
            GameObject item = orderList[i].gameObject;
            ResourceData resData = itemList[i];

            UICommon.SetResSprite(item, "item_icon", resData.meType, resData.mIndex);

            GameObject tips_but = GameCommon.FindObject(item, "small_tips_button");
            GameCommon.GetButtonData(tips_but).set("INDEX", resData.mIndex);
            GameCommon.GetButtonData(tips_but).set("TYPE", (int)resData.meType);

            UICommon.SetResFrameSprite(item, "frame_icon", resData.meType, resData.mIndex, resData.mNum);

            GameCommon.SetUIVisiable(item, "num", resData.mNum > 0);
            GameCommon.SetUIVisiable(item, "multiple_icon", bRewardTimes);

            if (resData.mNum > 0)
            {
                GameCommon.SetUIText(item, "num", resData.mNum .ToString());
            }
        }
    }

    /// <summary>
    /// Asks the server to return to the main town. The window does not close itself here.
    /// </summary>
    public void OnExitButton(object but)
    {
        Logic.tEvent evt = Net.gNetEventCenter.StartDefaultEvent("CS_RequestReturnMainTown");
        evt.Start();
    }

    /// <summary>
    /// Picks one of two portrait textures by occupation (1 versus any other value) and loads it
    /// from Resources. The texture goes on both the UI texture and the renderer of the frame
    /// effect. If loading fails, it logs and leaves both untouched.
    /// </summary>
    private void SetWholeBodyTextureInfo()
    {
        GameObject whole_body_texture_info = GetSub("whole_body_texture_info");

        string catName = "js3_6";
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
            catName = "js3_5";

        string texturePath = "Resources/UI/Texture/Settlement/" + catName;
        Texture wholeBodyTexture = GameCommon.LoadTexture(texturePath, LOAD_MODE.RESOURCE);
        if (wholeBodyTexture == null)
        {
            LOG.logError("LoadTexture fail >>> " + texturePath);
            return;
        }

        UITexture uiWholeBodyTexture = GameCommon.FindComponent<UITexture>(whole_body_texture_info, "whole_body_texture");
        if (uiWholeBodyTexture != null)
        {
            uiWholeBodyTexture.mainTexture = wholeBodyTexture;
        }

        GameObject texture_effect = GameCommon.FindObject(whole_body_texture_info, "whole_body_texture_effect");
        Renderer effectTexture = GameCommon.FindComponent<Renderer>(texture_effect, "kuang");
        if (effectTexture != null)
        {
            effectTexture.material.mainTexture = wholeBodyTexture;
        }
    }

    // 全身像从屏幕左边移近
    private void ShowTweenIntoScreenFromLeft()
    {
        // The effect object stays hidden while the portrait slides from x -800 to 0 over 0.2, and
        // it is shown again when the tween finishes.
        GameObject whole_body_texture_info = GetSub("whole_body_texture_info");
        if (whole_body_texture_info != null)
        {
            GameObject effectObj = GameCommon.FindObject(whole_body_texture_info, "whole_body_texture_effect");
            if (effectObj != null)
            {
                effectObj.SetActiveBetter(false);
            }

            TweenPosition tp = whole_body_texture_info.GetComponent<TweenPosition>();
            // The tween component is created on the first open and rewound on later opens, so each
            // open replays the slide.
            if (tp == null)
            {
                tp = TweenPosition.Begin(whole_body_texture_info, 0.2f, Vector3.zero);
                tp.from = new Vector3(-800.0f, 0.0f, 0.0f);
            }
            else
            {
                tp.ResetToBeginning();
            }

            // Clearing first keeps repeated opens from stacking callbacks on the same tween.
            tp.onFinished.Clear();
            tp.onFinished.Add(new EventDelegate(() =>
            {
                if (effectObj != null)
                {
                    effectObj.SetActiveBetter(true);
                }
            }));

            tp.PlayForward();
        }

        // The background fades from 0.2 to full alpha over the same 0.2, following the same
        // create-or-rewind rule.
        whole_body_texture_info = GetSub("background_texture");
        if (whole_body_texture_info != null)
        {
            TweenAlpha ta = whole_body_texture_info.GetComponent<TweenAlpha>();
            if (ta == null)
            {
                ta = TweenAlpha.Begin(whole_body_texture_info, 0.2f, 1.0f);
                ta.from = 0.2f;
            }
            else
            {
                ta.ResetToBeginning();
            }

            ta.PlayForward();
        }
    }

    /// <summary>
    /// Turns NOW_STAR into the stage sprite and the stars within the stage, using the same mapping
    /// as the main window.
    /// </summary>
    public void ShowResult(tNiceData resultData)
    {
        int nowStar = (int)resultData["NOW_STAR"];
        int smallStage;
        int bigStage = WorldBattleWindow.ToWorldBattleLevel(nowStar, out smallStage);
        SetUISprite("big_stage_icon", "CrossServerWarAtlas", string.Format("dw3_{0}", bigStage), false);
        SetText("small_stage", smallStage.ToString());
    }

    /// <summary>
    /// Opens the win or fail subclass with the same data. Both inherit Open, so they handle the
    /// data the same way.
    /// </summary>
    public void OnWorldBattleResult(tNiceData evtData)
    {
        if ((bool)evtData["WIN"])
        {
            UI.OpenWindow("WorldBattleWinWindow", evtData);
        }
        else
        {
            UI.OpenWindow("WorldBattleFailWindow", evtData);
        }
    }
}

public class WorldBattleWinWindow : WorldBattleResultWindow
{
    public override void Open(object param)
    {
        base.Open(param);
    }
}

public class WorldBattleFailWindow : WorldBattleResultWindow
{
}

public class CS_RequestSearchWorldPlayer : Logic.tServerEvent
{
    /// <summary>
    /// Arms a 2 * 60 wait when the search is sent. If it expires, _OnTimeOver shows a message and
    /// fails the search.
    /// </summary>
    public override bool _DoEvent()
    {
        WaitTime(2 * 60);
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {//  {"RESULT",false}{"ERROR",XXX}
        // Only a false RESULT is handled here. A successful reply leaves the window's search
        // running.
        if (!(bool)respEvent["RESULT"])
        {
            UI.ShowTopMessage((string)respEvent["ERROR"]);
            Fail();
        }
    }

    public override void _OnTimeOver()
    {
        UI.ShowTopMessage(GameCommon.Translate("服务器未回复结果, 请重新匹配"));
        Fail();
    }

    /// <summary>
    /// Routes the failure back to the WorldBattleWindow, if one exists, so the search is cancelled
    /// and its controls reset.
    /// </summary>
    public void Fail()
    {
        WorldBattleWindow world = UI.GetWindow("WorldBattleWindow") as WorldBattleWindow;
        if (world != null) world.OnSearchFail();
    }
}
