/*
 * Shows the tower-climbing screen and the result list of a sweep. ClimbTowerWindow asks the server
 * for today's cleared floor and the best-ever floor. It rebuilds a sorted list of the tower's
 * floor records from the scene config and maps both floors to indices in that list. From those
 * indices it picks up to five floors to draw, plus a detail panel for the next floor to challenge.
 * Its button handlers start a battle, run a sweep after a cost check, or open rankings; a
 * successful sweep clears state, reopens this window to reload server data and passes the reply to
 * ClimbTowerSweepResultWindow, which decodes per-floor awards and reveals them row by row in a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 闯塔界面
public class ClimbTowerWindow : tWindow
{
    // 今日已通关层数
    private int mTodayClearNum = 0;
    // 今日已通关层在配置文件中对应索引
    private int mTodayClearPos = 0;
    // 闯塔历史层数
    private int mHighestHistory = 0;
    // 闯塔历史层在配置文件中对应索引
    private int mHighestHistoryPos = 0;
    // 从配置文件信息中获得的闯塔记录列表
    private List<DataTable.DataRecord> mRrecordList = new List<DataTable.DataRecord>();
    // 将要显示的层列表
    private List<DataTable.DataRecord> mShowRecordList = new List<DataTable.DataRecord>();
    // 将要显示的层对应的mRecordList中的索引列表。以便对应进行显示“完成”、“当前”、“未开启”的显示状态
    private List<int> mShowRecordPosList = new List<int>();

    public ClimbTowerWindow()
    {

    }

    /// <summary>
    /// The second argument of each WindowEventFactory matches the name of a public handler below
    /// (FightButton, SweepButton, RankingButton), so the strings and the method names must stay in
    /// step.
    /// </summary>
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_climb_tower_fight_button", new WindowEventFactory(this, "FightButton"));
        Logic.EventCenter.StaticRegister("Button_climb_tower_sweep_button", new WindowEventFactory(this, "SweepButton"));
        Logic.EventCenter.StaticRegister("Button_climb_tower_ranking_button", new WindowEventFactory(this, "RankingButton"));

        // 请求闯塔界面数据
        Net.Register("CS_RequestProvingStage", new Logic.DefineFactory<NetRequest>());
        // 扫荡闯塔层
        Net.Register("CS_RequestMopupProvingStages", new Logic.DefineFactory<NetRequest>());
    }

    /// <summary>
    /// Closing drops every floor list and resets the four level and index fields, so the next Open
    /// rebuilds everything from a fresh server reply.
    /// </summary>
    public override void OnClose()
    {
        Release();
    }

    // 释放
    private void Release()
    {
        if (mRrecordList != null)
        {
            mRrecordList.Clear();
        }

        if (mShowRecordList != null)
        {
            mShowRecordList.Clear();
        }

        if (mShowRecordPosList != null)
        {
            mShowRecordPosList.Clear();
        }

        // The index fields go back to 0 here rather than -1; Refresh recomputes them before they
        // are read again.
        mTodayClearNum = 0;
        mHighestHistory = 0;

        mTodayClearPos = 0;
        mHighestHistoryPos = 0;
    }

    /// <summary>
    /// The window is only opened through base.Open after the server answers with ERROR_NONE; on any
    /// other code the message is shown and the window stays closed.
    /// </summary>
    public override void Open(object param)
    {
	    NetRequest request = Net.StartEvent("CS_RequestProvingStage") as NetRequest;
	    request.Start(delegate(Logic.tEvent resp)
	    {
	        ERROR_CODE result = (ERROR_CODE)(int)resp.get("RESULT");
	        if (result != ERROR_CODE.ERROR_NONE)
	        {
	            UI.ShowTopMessage(result);
	            return;
	        }

            base.Open(param);
            
	        CloseWinButton();
	        // The reply event itself is handed to Refresh, which reads the two level fields from
	        // it.
	        Refresh(resp);
	    });
	}
    
    /// <summary>
    /// The steps must run in this order: the record list first, then the two positions that index
    /// into it, then the chosen floors, then drawing, which reads all of them. A parameter that is
    /// not a tEvent closes the window and returns false.
    /// </summary>
    public override bool Refresh(object param)
    {
        Logic.tEvent resp = param as Logic.tEvent;
        if (resp == null)
        {
            Close();
            return false;
        }

        // Both values are floor numbers compared against ACTIVITY_SMALL_ID, not list indices; 0
        // means no floor cleared.
        mTodayClearNum = (int)resp.get("TODAY_PROVED_LEVEL");
        mHighestHistory = (int)resp.get("PROVED_LEVEL");

        InitRecordListFromConfig();

        InitTodayClearPos();
        InitHighestHistoryPos();

        // InitShowRecordList appends to mShowRecordList and mShowRecordPosList without clearing
        // them; only Release empties them, which is why the sweep callback calls Release before
        // reopening.
        InitShowRecordList();
        ShowTowers();
        ShowDeatil();

        return true;
    }

    /// <summary>
    /// Replaces the close button's handler so that closing this window also opens the window
    /// registered as MainWindow, passing true, when it is not already open.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose close_button = GetComponent<UIButtonClose>("close_button");
        if (close_button != null)
        {
            close_button.mCloseHandle = delegate()
            {
                Close();
                tWindow climb_tower_window = UI.GetWindow("MainWindow");
                if (climb_tower_window != null && !climb_tower_window.IsOpen())
                {
                    climb_tower_window.Open(true);
                }
            };
        }
    }

    // 从配置表中初始化当前显示的塔层信息
    private void InitRecordListFromConfig()
    {
        // Only the first activity with TYPE PROVING_TOWER is used; if none exists active_id stays
        // 0 and scenes whose ACTIVITY_ID is 0 are gathered instead.
        int active_id = 0;
        foreach (DataTable.DataRecord activitty_record in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            int type = (int)activitty_record["TYPE"];
            if (type == (int)ACTIVITY_TYPE.PROVING_TOWER)
            {
                active_id = (int)activitty_record["ID"];
                break;
            }
        }

        // Cleared before refilling so that a repeated Refresh does not duplicate floors.
        mRrecordList.Clear();

        foreach (DataTable.DataRecord scene_record in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            int tempId = (int)scene_record["ACTIVITY_ID"];
            if (tempId != active_id)
            {
                continue;
            }

            mRrecordList.Add(scene_record);
        }

        // Sorting ascending by ACTIVITY_SMALL_ID makes list order equal floor order, and every
        // later index (mTodayClearPos, mHighestHistoryPos, mShowRecordPosList) is a position in
        // this sorted list. For example, small ids 3, 1, 2 become 1, 2, 3, and floor 3 sits at
        // index 2.
        mRrecordList.Sort(delegate(DataTable.DataRecord a, DataTable.DataRecord b)
        {
            Data activity_small_id_a = a["ACTIVITY_SMALL_ID"];
            int small_id_a = activity_small_id_a.Int();
            return small_id_a.CompareTo(b["ACTIVITY_SMALL_ID"].Int());
        });
    }
    /// <summary>
    /// Leaves -1 when nothing was cleared today or when no record has that ACTIVITY_SMALL_ID; with
    /// -1, InitShowRecordList starts at the first floor, and ShowTowers and ShowDeatil treat index
    /// 0 as current.
    /// </summary>
    private void InitTodayClearPos()
    {
        mTodayClearPos = -1;
        if (mTodayClearNum > 0)
        {
            // 找到今日已通关层在配置文件中对应索引
            for (int i = 0; i < mRrecordList.Count; i ++)
            {
                int id = (int)mRrecordList[i]["ACTIVITY_SMALL_ID"];
                if (id == mTodayClearNum)
                {
                    mTodayClearPos = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same search for the best-ever floor; -1 greys the sweep button in ShowDeatil and makes
    /// SweepButton refuse.
    /// </summary>
    private void InitHighestHistoryPos()
    {
        mHighestHistoryPos = -1;
        if (mHighestHistory > 0)
        {
            // 找到历史最高层在配置文件中对应索引
            for (int i = 0; i < mRrecordList.Count; i++)
            {
                int id = (int)mRrecordList[i]["ACTIVITY_SMALL_ID"];
                if (id == mHighestHistory)
                {
                    mHighestHistoryPos = i;
                    break;
                }
            }
        }        
    }

    /// <summary>
    /// With 10 floors: nothing cleared today (position -1) shows indices 0 to 4. The last floor
    /// cleared (position 9) shows 7 to 9, the final three. Otherwise the range starts at the
    /// cleared floor and runs for up to five floors, so position 3 shows 3 to 7 and position 8
    /// shows 8 to 9. Each chosen index is stored beside its record so ShowTowers can compare it
    /// with the current position.
    /// </summary>
    private void InitShowRecordList()
    {
        int needMaxLevelNum = 5;
        int left_extend_num = 3;
        if (mTodayClearPos == -1)
        {
            for (int i = 0; i < Mathf.Min(needMaxLevelNum, mRrecordList.Count); i ++)
            {
                mShowRecordList.Add(mRrecordList[i]);
                mShowRecordPosList.Add(i);
            }
        }
        else if (mTodayClearPos == mRrecordList.Count - 1)
        {
            // Max keeps the start at 0 when the tower has fewer than three floors.
            for (int i = Mathf.Max(0, mRrecordList.Count - left_extend_num); i < mRrecordList.Count; i++)
            {
                mShowRecordList.Add(mRrecordList[i]);
                mShowRecordPosList.Add(i);
            }
        }
        else
        {
            for (int i = mTodayClearPos; i < Mathf.Min(mTodayClearPos + needMaxLevelNum, mRrecordList.Count); i++)
            {
                mShowRecordList.Add(mRrecordList[i]);
                mShowRecordPosList.Add(i);
            }
        }
    }

    /// <summary>
    /// Slots tower_1 to tower_5 are looked up in order; the first N found, where N is the number of
    /// chosen floors, are shown and the rest hidden, and chosen floor i is drawn in the i-th shown
    /// slot.
    /// </summary>
    private void ShowTowers()
    {
        GameObject towers = GetSub("towers");

        int show_level_num = mShowRecordList.Count;

        List<GameObject> child_list = new List<GameObject>();

        int max_tower_num = 5;
        for (int i = 1; i < max_tower_num + 1; i ++)
        {
            GameObject child = GameCommon.FindObject(towers, string.Format("tower_{0}", i));
            if (child == null)
            {
                continue;
            }
            child.SetActiveBetter(i <= show_level_num);
            if (i <= show_level_num)
            {
                child_list.Add(child);
            }
        }

        for (int i = 0; i < mShowRecordList.Count; i ++)
        {
            GameObject child = child_list[i];
            DataTable.DataRecord record = mShowRecordList[i];
            int pos = mShowRecordPosList[i];

            // The floor to challenge next is the one after today's cleared floor, clamped to the
            // last index. Example: cleared position 3 gives current 4, so position 3 is complete,
            // 4 is current and 5 to 7 are not yet open. Position -1 gives current 0. With the last
            // floor cleared, current equals that last index, so it is drawn as current rather than
            // complete.
            int current_pos = Mathf.Min(mRrecordList.Count - 1, mTodayClearPos + 1);

            bool is_current = current_pos == pos;
            bool is_complete = current_pos > pos;
            bool is_not_complete = current_pos < pos;

            GameCommon.SetUIVisiable(child, is_current, "current_sprite");
            GameCommon.SetUIVisiable(child, is_complete, "complete_sprite");
            GameCommon.SetUIVisiable(child, is_not_complete, "not_complete_sprite");

            string layer_name = string.Empty;
            // BOSS_CONFIG only chooses the table: a non-zero value looks UI_MONSTER up in the boss
            // table, and zero looks it up in the monster table.
            int monster_id = (int)record["UI_MONSTER"];
            int boss_id = (int)record["BOSS_CONFIG"];
            bool is_boss = boss_id != 0;
            DataTable.DataRecord monster_record = is_boss ? DataCenter.mBossConfigTable.GetRecord(monster_id) : DataCenter.mMonsterConfigTable.GetRecord(monster_id);
            if (monster_record != null)
            {
                // 怪物头像
                UISprite spMonster = GameCommon.FindComponent<UISprite>(child, "monster_icon");
                if (spMonster != null)
                {
                    GameCommon.SetSprite(spMonster.gameObject, (string)monster_record["FACE_ATLAS"], (string)monster_record["FACE_ID"]);
                    // Locked floors (is_not_complete) grey the portrait and every sprite found
                    // under it.
                    UICommon.SetUISpriteGrayState(spMonster, is_not_complete);
                    UISprite[] sprites = spMonster.GetComponentsInChildren<UISprite>();
                    for (int j = 0; j < sprites.Length; j ++)
                    {
                        UICommon.SetUISpriteGrayState(sprites[j], is_not_complete);
                    }
                }
                layer_name = (string)monster_record["NAME"];                
            }

            // 层名
            UILabel lbLayerName = GameCommon.FindComponent<UILabel>(child, "monster_name");
            if (lbLayerName != null)
            {
                lbLayerName.effectColor = is_not_complete ? new Color(45.0f / 255.0f, 45.0f / 255.0f, 45.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 70.0f / 255.0f);
                // Locked floors get a light grey colour-code prefix before the name; the other
                // states get no prefix.
                lbLayerName.text = (is_not_complete ? GameCommon.GetStrColorByRGB(195, 195, 195) : string.Empty) + layer_name;
            }

            // 第几层
            lbLayerName = GameCommon.FindComponent<UILabel>(child, "num");
            if (lbLayerName != null)
            {
                lbLayerName.effectColor = is_complete ? new Color(30.0f / 255.0f, 20.0f / 255.0f, 35.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 70.0f / 255.0f);
                string str_color = is_complete ? GameCommon.GetStrColorByRGB(250, 190, 40) : GameCommon.GetStrColorByRGB(195, 195, 195);
                // The colour code is the first format argument, so it comes before the floor
                // number: gold for cleared floors, grey for current and locked ones.
                lbLayerName.text = string.Format(GameCommon.Translate("{0}{1}层"), str_color, record["ACTIVITY_SMALL_ID"]);
            }

            UISprite spCenterBg = GameCommon.FindComponent<UISprite>(child, "center_bg");
            if (spCenterBg != null)
            {
                UICommon.SetUISpriteGrayState(spCenterBg, is_not_complete);
            }
        }
    }
    /// <summary>
    /// Fills the detail panel for the same current position ShowTowers uses: floor number, monster,
    /// recommended against own fight power, first-clear rewards, button states and sweep and
    /// vitality costs.
    /// </summary>
    private void ShowDeatil()
    {
        int current_pos = Mathf.Min(mRrecordList.Count - 1, mTodayClearPos + 1);
        DataTable.DataRecord record = mRrecordList[current_pos];
        if (record == null)
        {
            return;
        }
        int level = (int)record["ACTIVITY_SMALL_ID"];
        GameObject detaid_info = GetSub("detail_info");

        // 闯塔名称
        GameCommon.SetUIText(detaid_info, "num", string.Format(GameCommon.Translate("{0}层"), level));

        string layer_name = string.Empty;
        int monster_id = (int)record["UI_MONSTER"];
        int boss_id = (int)record["BOSS_CONFIG"];
        bool is_boss = boss_id != 0;
        DataTable.DataRecord monster_record = is_boss ? DataCenter.mBossConfigTable.GetRecord(monster_id) : DataCenter.mMonsterConfigTable.GetRecord(monster_id);
        if (monster_record != null)
        {
            // 怪物头像
            UISprite spMonster = GameCommon.FindComponent<UISprite>(detaid_info, "monster_icon");
            if (spMonster != null)
            {
                GameCommon.SetSprite(spMonster.gameObject, (string)monster_record["FACE_ATLAS"], (string)monster_record["FACE_ID"]);
            }
            layer_name = (string)monster_record["NAME"];
        }

        // 怪物名称
        GameCommon.SetUIText(detaid_info, "monster_name", layer_name);

        // 挑战第N层建议战力、当前战力
        int target_fight_power = (int)record["POINT"];
        int my_fight_power = Character.Self.mAttributeData.mFightPower;

        // Own power is shown in red when it is below the floor's POINT value, and in green when it
        // is equal or higher.
        string my_fight_power_color = target_fight_power > my_fight_power ? GameCommon.GetStrColorByRGB(255, 0, 0) : GameCommon.GetStrColorByRGB(110, 240, 90);

        GameCommon.SetUIText(detaid_info, "target_fight_power", target_fight_power.ToString());
        GameCommon.SetUIText(detaid_info, "my_fight_power", string.Format("{0}{1}", my_fight_power_color, my_fight_power));
        
        // 初次通关奖励
        string award_key_1 = "FIRSTAW_TYPE_F";
        string award_item_id = "FIRSTAW_INDEX_F";
        string award_item_num = "FIRSTAW_NUM_F";
        // Occupation 2 reads the _W columns and any other occupation reads the _F columns; the
        // columns carry suffixes 1 to 4, e.g. FIRSTAW_TYPE_W3.
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 2)
        {
            award_key_1 = "FIRSTAW_TYPE_W";
            award_item_id = "FIRSTAW_INDEX_W";
            award_item_num = "FIRSTAW_NUM_W";
        }
        List<ResourceData> award_resource_data = new List<ResourceData>();
        for (int i = 1; i < 5; i ++)
        {
            int award_item_type = (int)record[award_key_1 + i.ToString()];
            // A type of 0 or less marks an empty slot and is skipped, so the list holds only real
            // rewards, in column order.
            if (award_item_type > 0)
            {
                award_resource_data.Add(new ResourceData() { meType = (RESOURCE_TYPE)award_item_type, mIndex = (int)record[award_item_id + i.ToString()], mNum = (int)record[award_item_num + i.ToString()] });
            }
        }
        UIGrid awards_grid = GameCommon.FindComponent<UIGrid>(detaid_info, "first_award_grid");
        // The grid is sized to one slot per reward before its children are fetched; the children
        // are then indexed in step with award_resource_data.
        awards_grid.MaxCount = award_resource_data.Count;
        List<Transform> child_list = awards_grid.GetChildList();
        for (int i = 0; i < award_resource_data.Count; i ++)
        {
            GameObject obj = child_list[i].gameObject;
            ResourceData resource_data = award_resource_data[i];
            int award_type = (int)resource_data.meType;
            int award_id = resource_data.mIndex;
            int award_num = resource_data.mNum;
            UICommon.SetResSprite(obj, "res_icon", award_type, award_id);

            GameCommon.GetButtonData(obj, "small_tips_button").set("TYPE", award_type);
            GameCommon.GetButtonData(obj, "small_tips_button").set("INDEX", award_id);

            GameCommon.SetUIText(obj, "res_num", award_num.ToString());
            UICommon.SetResFrameSprite(obj, "frame_icon", award_type, award_id, award_num);

            // The first-clear reward is marked as already gained when the best-ever floor is at or
            // above this floor, e.g. best 12 and floor 10.
            GameCommon.SetUIVisiable(obj, mHighestHistory >= level, "already_gain_icon");
        }

        GameCommon.SetUIText(detaid_info, "highest_history_num", mHighestHistory.ToString());

        // 闯塔按钮
        GameObject fight_button = GameCommon.FindObject(detaid_info, "climb_tower_fight_button");
        if (fight_button != null)
        {
            // 当前闯塔的层都通关后的闯塔按钮显示为禁用状态
            bool finish_climb_tower = current_pos == mTodayClearPos;

            // finish_climb_tower is true only when today's cleared floor is the last one, because
            // only then does the clamp make current_pos equal mTodayClearPos. The flag greys the
            // button and is stored as HIGHEST for FightButton to read.
            eButtonLabelOutlineColor button_text_enable_outline = eButtonLabelOutlineColor.eYellow;
            if (finish_climb_tower)
            {
                button_text_enable_outline = eButtonLabelOutlineColor.eGray;
            }
            UICommon.SetButtonInfo(fight_button, button_text_enable_outline);
            GameCommon.GetButtonData(fight_button).set("HIGHEST", finish_climb_tower);
        }
        
        // 扫荡按钮
        fight_button = GameCommon.FindObject(detaid_info, "climb_tower_sweep_button");
        if (fight_button != null)
        {
            // 如果未开始扫荡或是已经当前闯塔的层已经通关大于等于历史最高层，则扫荡按置为禁用状态
            bool is_disable = (mHighestHistory <= 0) || (mTodayClearPos >= mHighestHistoryPos);

            // Disabled means there is no best-ever floor, or today's progress is already at or
            // past it; a best floor missing from config gives index -1, which also disables. The
            // button is only greyed here, and SweepButton repeats the same checks.
            eButtonLabelOutlineColor button_text_enable_outline = eButtonLabelOutlineColor.eYellow;
            if (is_disable)
            {
                button_text_enable_outline = eButtonLabelOutlineColor.eGray;
            }
            UICommon.SetButtonInfo(fight_button, button_text_enable_outline);
        }

        // 扫荡花费贴表
        int cost_type = (int)DataCenter.mGlobalConfig.GetData("CLIMB_TOWER_SWEEP_COST_TYPE", "VALUE");
        int cost_id = (int)DataCenter.mGlobalConfig.GetData("CLIMB_TOWER_SWEEP_COST_INDEX", "VALUE");

        // The cost shown covers every floor from today's progress up to the best floor, as
        // computed by GetNeedCostNum.
        GameObject gold_cost_all = GameCommon.FindObject(detaid_info, "cost_all");
        UICommon.SetResSprite(gold_cost_all, "gold_cost_icon", cost_type, cost_id);
        GameCommon.SetUIText(gold_cost_all, "gold_cost_num", GetNeedCostNum().ToString());

        // The current floor's COST_POWER is shown as the vitality cost.
        int cost_num = (int)record["COST_POWER"];        
        GameObject vitality_cost = GameCommon.FindObject(detaid_info, "vitality_cost");
        GameCommon.SetUIText(vitality_cost, "vitality_cost_num", cost_num.ToString());
    }

    /// <summary>
    /// The cost is the number of floors between today's cleared index and the best-ever index,
    /// times the configured per-floor cost. Example: best index 7, today index 3 and cost 20 give 4
    /// × 20 = 80; with nothing cleared today (index -1) the same best index counts 8 floors.
    /// SweepButton calls this only after checking that today's index is below the best index, so
    /// the count there is at least 1.
    /// </summary>
    private int GetNeedCostNum()
    {
        int once_cost_num = (int)DataCenter.mGlobalConfig.GetData("CLIMB_TOWER_SWEEP_COST_NUM", "VALUE");

        int count = mHighestHistoryPos - mTodayClearPos;
        int total_cost_num = count * once_cost_num;

        return total_cost_num;
    }
    // 闯塔
    public void FightButton(NiceData data)
    {
        // HIGHEST is the key ShowDeatil stores on the fight button's data; true means the last
        // floor is already cleared today.
        bool is_highest = (bool)data.get("HIGHEST");
        if (is_highest)
        {
            UI.ShowTopMessage(GameCommon.Translate("已达到最高等级"));
            return;
        }

        // The entry is looked up from the activity type, not from the id found in
        // InitRecordListFromConfig. A missing entry logs an error and closes the window.
        int id = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.PROVING_TOWER);
        ActivityDataEntry data_entry = CharacterGameData.Self.mActivityData.GetActivityEntry(id);
        if (data_entry == null)
        {
            LOG.logError("ActivityDataEntry is null by id >>> " + id.ToString());
            Close();
            return;
        }

        // The incoming button data is passed on unchanged to the battle start.
        DailyActivity.OnCommonWinStartBattle(id, data_entry, data);
    }

    public void SweepButton(NiceData data)
    {
        // These are the same conditions that grey the sweep button in ShowDeatil, checked again so
        // that tapping the grey button only shows a message.
        if (mHighestHistoryPos < 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先至少通关一层"));
            return;
        }
        if (mTodayClearPos >= mHighestHistoryPos)
        {
            UI.ShowTopMessage(GameCommon.Translate("没有可以扫荡的关卡"));
            return;
        }        

        int cost_type = (int)DataCenter.mGlobalConfig.GetData("CLIMB_TOWER_SWEEP_COST_TYPE", "VALUE");
        int cost_id = (int)DataCenter.mGlobalConfig.GetData("CLIMB_TOWER_SWEEP_COST_INDEX", "VALUE");
        int cost_total = GetNeedCostNum();
        // If the resource check fails nothing is sent; the amount checked is the same total shown
        // on the panel.
        if (!UICommon.EnoughResource((RESOURCE_TYPE)cost_type, cost_id, cost_total, true))
        {
            return;
        }

        NetRequest request = Net.StartEvent("CS_RequestMopupProvingStages") as NetRequest;
        request.Start(delegate(Logic.tEvent resp)
        {
            ERROR_CODE result = (ERROR_CODE)(int)resp.get("RESULT");
            if (result != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(result);
                return;
            }

            // Release empties the lists and Open(true) asks the server again, so the tower view
            // redraws from the new progress. The result window then receives the sweep reply,
            // which carries LEVEL_START, LEVEL_END and the award buffer.
            Release();
            Open(true);

            UI.OpenWindow("ClimbTowerSweepResultWindow", resp);
        });
    }

    public void RankingButton(NiceData data)
    {
        // Opens the ranking window with the climb-tower rank type as its parameter.
        UI.OpenWindow("RankingWindow", (int)RankingWindow.eRankType.eClimbTower);
    }
}

/// <summary>
/// Lists one row per swept floor with that floor's rewards, revealing up to five rows at a time.
/// </summary>
public class ClimbTowerSweepResultWindow : tWindow
{
    /// <summary>
    /// mFrom and mTo are the first and last swept floor numbers, both inclusive; mAwards holds one
    /// entry per floor in that range, and index 0 is floor mFrom.
    /// </summary>
    private int mFrom = 0;
    private int mTo = 0;
    private List<List<ResourceData>> mAwards;

    /// <summary>
    /// Handle of the running reveal coroutine, kept so that a new ShowAwards or OnClose can stop
    /// it.
    /// </summary>
    private Coroutine mTweenShowAwards;

    public ClimbTowerSweepResultWindow()
    {

    }

    public override void Open(object param)    
    {
        base.Open(param);

        // The fade and scale tweens start before Refresh fills the rows.
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);

        Refresh(param);
    }

    /// <summary>
    /// Resets both floor numbers, drops the award lists and stops any reveal still running.
    /// </summary>
    public override void OnClose()
    {
        mFrom = 0;
        mTo = 0;
        if (mAwards != null)
        {
            mAwards.Clear();
            mAwards = null;
        }
        if (mTweenShowAwards != null)
        {
            this.StopCoroutine(mTweenShowAwards);
            mTweenShowAwards = null;
        }
    }

    /// <summary>
    /// A parameter that is not a tEvent closes the window with its tween and logs an error;
    /// otherwise the awards are decoded and the reveal animation restarts.
    /// </summary>
    public override bool Refresh(object param)
    {
        Logic.tEvent resp = param as Logic.tEvent;
        if (resp == null)
        {
            TweenWindowClose();
            LOG.logError("param error");

            return false;
        }

        InitAwardsDataFromServer(resp);        
        ShowAwards();

        return true;
    }

    private void InitAwardsDataFromServer(Logic.tEvent resp)
    {
        if (mAwards != null)
        {
            mAwards.Clear();
        }
        else
        {
            mAwards = new List<List<ResourceData>>();
        }
        mFrom = (int)resp["LEVEL_START"];
        mTo = (int)resp["LEVEL_END"];

        // The key is read exactly as AWAWRDS. With no buffer, mAwards stays empty and no row is
        // shown.
        DataBuffer awards_buffer = resp.getObject("AWAWRDS") as DataBuffer;
        if (awards_buffer != null)
        {
            // Reading starts at offset 0, so the buffer is decoded from its start even if its read
            // position has moved.
            awards_buffer.seek(0);

            // There is one entry per floor from mFrom to mTo inclusive: LEVEL_START 4 and
            // LEVEL_END 7 run i from 3 to 6, giving four entries. Each entry is an int count
            // followed by that many triples of type, id and amount, read in that order.
            for (int i = mFrom - 1; i < mTo; i ++)
            {
                int award_item_num = 0;
                awards_buffer.read(out award_item_num);
                
                if (award_item_num > 0)
                {
                    List<ResourceData> award_item = new List<ResourceData>();
                    for (int j = 0; j < award_item_num; j ++)
                    {
                        int award_item_type = 0;
                        awards_buffer.read(out award_item_type);
                        int award_item_id = 0;
                        awards_buffer.read(out award_item_id);
                        int award_item_count = 0;
                        awards_buffer.read(out award_item_count);
                        award_item.Add(new ResourceData() { meType = (RESOURCE_TYPE)award_item_type, mIndex = award_item_id, mNum = award_item_count });
                    }
                    mAwards.Add(award_item);
                }
                else
                {
                    // A floor with no rewards stores null, which keeps index k tied to floor mFrom
                    // + k; ShowSingleAward then hides every slot for that floor.
                    mAwards.Add(null);
                }
            }
        }
    }

    private void ShowAwards()
    {
        // Stopping any earlier coroutine first keeps two animations from writing to the same rows.
        if (mTweenShowAwards != null)
        {
            this.StopCoroutine(mTweenShowAwards);
            mTweenShowAwards = null;
        }
        mTweenShowAwards = this.StartCoroutine(TweenShowAwards());
    }

    IEnumerator TweenShowAwards()
    {
        // Rows are named 1 to 5 under results; each one found is hidden and moved to y -1000
        // before the animation.
        int showMaxCount = 5;

        GameObject parentObj = GetSub("results");

        List<GameObject> childList = new List<GameObject>();
        for (int i = 1; i <= showMaxCount; i ++)
        {
            GameObject child = GameCommon.FindObject(parentObj, i.ToString());
            if (child != null)
            {
                child.SetActiveBetter(false);
                child.transform.localPosition = new Vector3(0, -1000, 0);
                childList.Add(child);
            }
        }

        int maxCount = mAwards.Count;
        for (int i = 0; i < maxCount; i ++)
        {
            // For the first five floors, the next row appears every 0.1 s at y = -88 × index, so
            // row 0 sits at 0 and row 4 at -352.
            if (i < showMaxCount)
            {
                yield return new WaitForSeconds(0.1f);
                GameObject obj = childList[i];
                obj.SetActiveBetter(true);
                obj.transform.localPosition = new Vector3(0, i * -88, 0);
                ShowSingleAward(obj, i);
            }
            else
            {
                // After five floors the rows stop moving and the content scrolls instead: every
                // 0.1 s all five rows are rewritten so that row j shows entry i + j - 4, the last
                // five floors up to i. Example: at i 5 the rows show entries 1 to 5, and at i 7
                // entries 3 to 7.
                yield return new WaitForSeconds(0.1f);

                for (int j = 0; j < showMaxCount; j++)
                {
                    GameObject obj = childList[j];
                    ShowSingleAward(obj, i + j - (showMaxCount - 1));
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range positions are ignored. The floor number is mFrom + pos, so mFrom 4 and pos 2
    /// give floor 6. The grid always has five slots: slot i shows the i-th reward if there is one
    /// and hides its info otherwise, so rewards past the fifth are not shown.
    /// </summary>
    private void ShowSingleAward(GameObject parentObj, int pos)
    {
        if (pos >= 0 && pos < mAwards.Count)
        {
            int level = (mFrom + pos);
            List<ResourceData> awards = mAwards[pos];

            GameCommon.SetUIText(parentObj, "sweep_times_text", string.Format(GameCommon.Translate("第{0}层"), level));
            UIGrid awardsGrid = GameCommon.FindComponent<UIGrid>(parentObj, "sweep_gain_grid");
            awardsGrid.MaxCount = 5;
            List<Transform> childList = awardsGrid.GetChildList();
            for (int i = 0; i < 5; i ++)
            {
                GameObject child = childList[i].gameObject;
                bool measure = awards != null && i < awards.Count;
                GameCommon.SetUIVisiable(child, measure, "info");
                if (measure)
                {
                    ResourceData resource = awards[i];
                    if (resource == null)
                    {
                        continue;
                    }
                    int resource_type = (int)resource.meType;
                    int resource_index = resource.mIndex;
                    int resource_num = resource.mNum;

                    GameObject icon_button = GameCommon.FindObject(child, "small_tips_button");
                    UICommon.SetResSprite(icon_button, "res_icon", resource.meType, resource_index);

                    // TYPE and INDEX on the tip button data use the same keys ShowDeatil sets on
                    // its reward buttons.
                    NiceData button_data = GameCommon.GetButtonData(icon_button);
                    button_data.set("TYPE", resource_type);
                    button_data.set("INDEX", resource_index);
                    // The frame sprite is set with amount -1 here, while ShowDeatil passes the
                    // real amount.
                    UICommon.SetResFrameSprite(child, "frame_icon", resource.meType, resource_index, -1);

                    GameCommon.SetUIText(child, "num", resource_num.ToString());
                }
            }
        }
    }
}
