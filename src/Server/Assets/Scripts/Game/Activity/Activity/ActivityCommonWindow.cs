/*
 * Shows the detail popup for one activity and routes its buttons. Open reads the ACTIVITY_ID
 * window value and the one-shot IS_TIPS and GAIN_WAY flags. It then fetches the ActivityDataEntry,
 * either straight from CharacterGameData or after a server refresh, and SetContent fills every
 * panel from that entry's config record. The two flags decide which action button appears: start
 * battle in the normal view, the go-to button in gain-way mode, and neither in tips mode. The
 * handlers registered in Init check count and level before handing off to DailyActivity, the troop
 * window or the character's auto-move AI, and OnClose wipes all per-open state.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;
using Logic;

public class ActivityCommonWindow : tWindow
{
    //活动数据实例
    private ActivityDataEntry mActivityData;
    private bool mbIsTips;  //是否提示窗口
    private bool mbGainWay; //是否获得途径页面

    //临时数据
    private List<ActivityReward> mRewardList;

    public ActivityCommonWindow() { }

    /// <summary>
    /// 初始化窗口 >> 第0步
    /// </summary>
    public override void Init()
    {
        //事件注册
        EventCenter.StaticRegister("Button_start_battle_btn", new WindowEventFactory(this, "StartBattleBtn"));
        // Each button event name is bound to the public handler of the same name further down,
        // which receives that button's NiceData.
        EventCenter.StaticRegister("Button_make_team_btn", new WindowEventFactory(this, "MakeTeamBtn"));
        EventCenter.StaticRegister("Button_active_move_button", new WindowEventFactory(this, "ActiveMoveButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);
        //设置关闭按钮回调
        CloseWinButton();
        //窗口动画
        PlayTweenAlphaAnim("black_background", true, null, null);
        // Scales the prefab root in; the close button set up above plays the reverse scale before
        // the window closes.
        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        //判断是否是提示窗口
        if (this.get("IS_TIPS", out mbIsTips) && mbIsTips)
            set("IS_TIPS", false);

        // Both flags are written back as false after reading, so a later Open that does not set
        // them again shows the normal view, while the fields keep this open's values.
        if (this.get("GAIN_WAY", out mbGainWay) && mbGainWay)
            set("GAIN_WAY", false);

        //通过窗口传递参数传来的ID获取ActivityDataEntry
        int activityID = (int)this.get("ACTIVITY_ID");
        // When the flag is set, and StartBattleBtn sets it, the entry is read only inside the
        // server refresh callback, so SetContent can run after Open has returned. Otherwise the
        // cached entry is used at once.
        if (CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer)
        {
            CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(
                activityID,
                delegate()
                {
                    mActivityData = CharacterGameData.Self.mActivityData.GetActivityEntry(activityID);
                    if (mActivityData == null)
                    {
                        LOG.logError("ActivityDataEntry is null by id >>> " + activityID.ToString());
                        // A missing entry closes the window instead of filling it, because every
                        // Set method reads mActivityData without a null check.
                        Close();
                        return;
                    }
                    SetContent();
                });
        }
        else
        {
            mActivityData = CharacterGameData.Self.mActivityData.GetActivityEntry(activityID);
            if (mActivityData == null)
            {
                LOG.logError("ActivityDataEntry is null by id >>> " + activityID.ToString());
                Close();
                return;
            }

            SetContent();
        }
    }

    /// <summary>
    /// 设置关闭按钮的关闭动画回调
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose closeButton = GetComponent<UIButtonClose>("close_win_btn");
        if (closeButton != null)
        {
            // Replaces the close button's handler: the scale-out animation plays first and the
            // window closes in its completion callback.
            closeButton.mCloseHandle = delegate()
            {
                //窗口动画
                PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
                {
                    //回调
                    if (mClickCloseCallBack != null)
                    {
                        mClickCloseCallBack();
                        // Cleared after one call so the callback fires only for this close.
                        mClickCloseCallBack = null;
                    }
                    Close();
                });
            };
        }
    }
    #region Reset
    private void Reset()
    {
        mActivityData = null;
        mbIsTips = false;
        mbGainWay = false;
        mRewardList = null;
    }

    public override void OnClose()
    {
        // Drops all per-open state so the next Open starts from the defaults again.
        Reset();
    }
    #endregion

    #region SetContent
    private void SetContent()
    {
        SetName();
        SetInfo();
        SetOpenTime();
        SetLimitLevel();
        SetLastCount();
        // GetRewardList must run before SetReward, which reads the list it builds.
        GetRewardList();
        SetReward();
        SetButtonInfo();
        SetLimitTeam();
        SetStaminaCost();
        SetTexture();
    }

    /// <summary>
    /// 活动名称
    /// </summary>
    private void SetName()
    {
        SetText("name", (string)mActivityData.mActivityConfigRecord["NAME"]);
    }

    /// <summary>
    /// 活动介绍
    /// </summary>
    private void SetInfo()
    {
        SetText("describe", (string)mActivityData.mActivityConfigRecord["DESCRIP"]);
    }

    /// <summary>
    /// 体力征收
    /// </summary>
    private void SetStaminaCost()
    {
        SetUIText("power_limit", "code", (string)mActivityData.mActivityConfigRecord["STAMINA_COST"]);
    }

    /// <summary>
    /// 开放时间
    /// </summary>
    private void SetOpenTime()
    {
        // Default all-day text, kept when no hour window is configured.
        string openTime = GameCommon.Translate("全天");

        if (mActivityData.mType == (int)ACTIVITY_TYPE.WORLD_BOSS)
        {
            openTime = string.Empty;

            int recordCount = 0;

            //世界boss 读取配置ID
            foreach (DataRecord record in DataCenter.mWorldBoss.GetAllRecord().Values)
            {
                int beginHour = (int)record["HOUR"];
                int beginMin = (int)record["MINUTE"];
                int settleTime = (int)record["SETTLE_TIME"];
                // SETTLE_TIME is divided by 60 to get whole minutes. For example, HOUR 20, MINUTE
                // 30 and SETTLE_TIME 1800 give addMin 30, endMin (30+30)%60 = 0 and endHour 20 +
                // 60/60 = 21, shown as 20:30-21:00.
                int addMin = settleTime / 60;
                int endMin = (beginMin + addMin) % 60;
                endMin = Mathf.Clamp(endMin, 0, 59);
                int endHour = beginHour + (beginMin + addMin) / 60;
                // The end hour is clamped to 23 rather than wrapping past midnight.
                endHour = Mathf.Clamp(endHour, 0, 23);

                string beginMinStr = beginMin == 0 ? "00" : beginMin.ToString();
                string endMinStr = endMin == 0 ? "00" : endMin.ToString();

                // Every world boss record adds one time slot, with "; " placed before each slot
                // after the first.
                openTime += ((recordCount == 0 ? string.Empty : "; ") +
                    string.Format("{0}:{1}-{2}:{3}", beginHour, beginMinStr, endHour, endMinStr));

                recordCount++;
            }
        }
        else
        {
            int beginHour = (int)mActivityData.mActivityConfigRecord["BEGIN_HOUR"];
            int endHour = (int)mActivityData.mActivityConfigRecord["END_HOUR"];
            // The all-day text is replaced only when both hours are nonzero, so a window that
            // starts or ends at hour 0 still shows all-day.
            if (beginHour != 0 && endHour != 0)
            {
                int beginMin = (int)mActivityData.mActivityConfigRecord["BEGIN_MINUTE"];
                int endMin = (int)mActivityData.mActivityConfigRecord["END_MINUTE"];

                string beginMinStr = beginMin == 0 ? "00" : beginMin.ToString();
                string endMinStr = endMin == 0 ? "00" : endMin.ToString();

                openTime = string.Format("{0}:{1}-{2}:{3}", beginHour, beginMinStr, endHour, endMinStr);
            }
        }

        SetUIText("open_time", "code", openTime);
    }

    /// <summary>
    /// 等级限制
    /// </summary>
    private void SetLimitLevel()
    {
        SetUIText("level_limit", "code", string.Format(GameCommon.Translate("≥{0}级"), mActivityData.mActivityConfigRecord["LEVEL_OPEN"]));
    }

    /// <summary>
    /// 队伍限制
    /// </summary>
    private void SetLimitTeam()
    {
        int minNum = (int)mActivityData.mActivityConfigRecord["NUM_MIN"];
        int maxNum = (int)mActivityData.mActivityConfigRecord["NUM_MAX"];
        // Team size text: 1 and 1 gives the solo text, 1 and 4 gives the any-size text, and
        // anything else uses the minimum. For example, NUM_MIN 2 and NUM_MAX 4 format the "team of
        // at least" text with 2.
        if (minNum == 1 && maxNum == 1)
        {
            SetUIText("team_limit", "code", GameCommon.Translate("单人"));
        }
        else if (minNum == 1 && maxNum == 4)
            SetUIText("team_limit", "code", GameCommon.Translate("任意"));
        else
            SetUIText("team_limit", "code", string.Format(GameCommon.Translate("需要{0}人以上队伍"), minNum));
    }

    /// <summary>
    /// 剩余次数
    /// </summary>
    private void SetLastCount()
    {
        GameObject lastCountObj = GetSub("last_count");
        if (lastCountObj == null) return;

        int finishNum = (int)mActivityData.mActivityConfigRecord["NUM_FINISH"];
        // When NUM_FINISH is 0 or below, the count row is hidden and nothing else is set.
        if (finishNum <= 0)
        {
            lastCountObj.SetActiveBetter(false);
            return;
        }

        //这里从活动数据里面取得是为了世界boss无限大
        int totalCount = mActivityData.TotalCount;

        lastCountObj.SetActiveBetter(true);

        int showCount = mActivityData.mAccessCount;
        // COUNT_REVERSE 1 shows remaining uses instead of used ones. With a total of 3 and 1
        // access, the label reads 2/3 instead of 1/3.
        bool bCountGoDown = mActivityData.mActivityConfigRecord.getData("COUNT_REVERSE").Int() == 1;
        if (showCount > totalCount) showCount = totalCount; //世界boss特殊处理
        UILabel label = GameCommon.FindComponent<UILabel>(lastCountObj, "code");
        if (label != null)
        {
            label.text = string.Format("{0}/{1}", bCountGoDown ? (totalCount - showCount) : showCount, totalCount);

            bool complete = mActivityData.HaveAllComplete();
            // A completed activity gets a red label with a dark outline; otherwise the label is
            // white with a black drop shadow.
            if (complete)
            {
                label.effectStyle = UILabel.Effect.Outline;
                label.effectColor = new Color(50.0f / 255, 30.0f / 255, 65.0f / 255);
                label.effectDistance = new Vector2(2, 2);
                label.color = new Color(1, 0, 0);
            }
            else
            {
                label.effectStyle = UILabel.Effect.Shadow;
                label.effectColor = Color.black;
                label.effectDistance = new Vector2(0, 2);
                label.color = Color.white;
            }
        }
    }

    /// <summary>
    /// 得到大厅每个项的所有奖励信息
    /// </summary>
    private void GetRewardList()
    {
        // The list is reused between refreshes. Reset nulls it, so it is created again on the next
        // open.
        if (mRewardList == null)
            mRewardList = new List<ActivityReward>();
        else
            mRewardList.Clear();

        //4种奖励行
        for (int i = 1; i < 5; ++i)
        {
            string typeStr = "ITEM_TYPE_" + i.ToString();
            string itemStr = "ITEM_" + i.ToString();
            int type = (int)mActivityData.mActivityConfigRecord[typeStr];
            // Columns ITEM_TYPE_1..4 pair with ITEM_1..4. A type of 0 or below skips that pair, so
            // the list holds only configured rewards, in column order.
            if (type <= 0) continue;
            int index = (int)mActivityData.mActivityConfigRecord[itemStr];

            ActivityReward reward = new ActivityReward();
            reward.mType = type;
            reward.mID = index;

            mRewardList.Add(reward);
        }
    }

    /// <summary>
    /// 设置奖励
    /// </summary>
    private void SetReward()
    {
        if (mRewardList == null)
        {
            LOG.logError("RewardList is null");
            return;
        }

        //设置drop_parent位置
        GameObject dropParent = GetSub("drop_parent");
        if (dropParent == null)
        {
            LOG.logError("GameObject is null >>> drop_grid");
            return;
        }
        // Tips mode moves the reward row down by 30 units.
        dropParent.transform.localPosition = mbIsTips ? new Vector3(0, -30f, 0) : Vector3.zero;

        UIGrid dropGrid = GameCommon.FindComponent<UIGrid>(dropParent, "drop_grid");
        if (dropGrid == null)
        {
            LOG.logError("UIGrid is null >>> drop_grid");
            return;
        }

        int iMaxCount = 4;
        dropGrid.MaxCount = iMaxCount;

        // The loop below reads four children, so the grid must hold at least four after MaxCount
        // is set.
        List<Transform> children = dropGrid.GetChildList();

        for (int i = 0; i < iMaxCount; ++i)
        {
            Transform trans = children[i];
            GameObject go = children[i].gameObject;

            // Slot i shows reward i. Slots past the end of the list hide their tip button and get
            // no icon.
            bool bActive = i < mRewardList.Count;
            GameObject smallTipsButtonObj = GameCommon.FindObject(go, "small_tips_button");
            smallTipsButtonObj.SetActiveBetter(bActive);

            if (bActive)
            {
                ActivityReward reward = mRewardList[i];
                //Icon
                UICommon.SetResSprite(trans.gameObject, "icon", reward.mType, reward.mID);
                //边框
                UICommon.SetResFrameSprite(trans.gameObject, "frame_icon", reward.mType, reward.mID);
                //按钮事件参数
                NiceData btnData = smallTipsButtonObj.GetComponent<UIButtonEvent>().mData;
                // TYPE and INDEX ride along with the tip button's click, so the click identifies
                // which item it belongs to.
                btnData.set("TYPE", reward.mType);
                btnData.set("INDEX", reward.mID);
            }
        }
    }

    /// <summary>
    /// 按钮相关的信息
    /// </summary>
    private void SetButtonInfo()
    {
        //是否显示开始战斗按钮
        SetVisible(!mbIsTips && !mbGainWay, "start_battle");

        //创建队伍窗口是否显示
        DataRecord collectRecord;
        // collectRecord is the team-type record for this activity. It is stored on the button as
        // TEAM_RECORD, where MakeTeamBtn reads it.
        bool bHaveThisTypeTeam = UICommon.HaveThisTeamType(out collectRecord, eTroopType.eActivety, mActivityData.mActivityId);
        bool bCountOne = (int)mActivityData.mActivityConfigRecord["NUM_MAX"] <= 1;
        // The team button needs a max team size above 1, the normal view and a matching team type.
        bool bVisible = !bCountOne && !mbIsTips && !mbGainWay && bHaveThisTypeTeam;
        GameObject btn = GetSub("make_team_btn");
        btn.SetActiveBetter(bVisible);
        if (bVisible)
        {
            eButtonLabelOutlineColor teamUIType = eButtonLabelOutlineColor.eGray;
            // The button is gray while the troop feature is closed but stays visible; MakeTeamBtn
            // checks the feature again on click.
            if (OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop))
            {
                teamUIType = eButtonLabelOutlineColor.ePurple;
            }
            UICommon.SetButtonInfo(btn, teamUIType);
            GameCommon.GetButtonData(btn).set("TEAM_RECORD", collectRecord);
        }

        //前往
        btn = GetSub("active_move_button");
        // In gain-way mode only the go-to button gets a label. The start battle button was already
        // hidden by the SetVisible call above.
        btn.SetActiveBetter(mbGainWay);
        if (mbGainWay)
        {
            SetAllLabels(btn, GameCommon.Translate("前往"));
        }
        else
        {
            //开始战斗
            GameObject startBattleBtn = GetSub("start_battle_btn");
            string toStartText = (string)mActivityData.mActivityConfigRecord["UI_START_BTN"];
            // A non-empty UI_START_BTN replaces the default start label.
            if (string.IsNullOrEmpty(toStartText))
                SetAllLabels(startBattleBtn, GameCommon.Translate("开始战斗"));
            else
                SetAllLabels(startBattleBtn, toStartText);
        }
    }

    /// <summary>
    /// 图片纹理
    /// </summary>
    private void SetTexture()
    {
        UITexture texture = this.GetComponent<UITexture>("texture");
        if (texture != null)
        {
            string textureName = (string)mActivityData.mActivityConfigRecord["UI_TEXTURE"];
            texture.mainTexture = GameCommon.LoadTexture(textureName, LOAD_MODE.RESOURCE);
        }
    }
    #endregion

    #region Tools
    /// <summary>
    /// 进入活动的条件是否都满足
    /// </summary>
    private bool HaveEnoughConditionWithMessage()
    {
        // Count is checked before level, so a player who fails both sees only the count message.
        if (mActivityData.HaveAllComplete())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS);
            return false;
        }

        if (!mActivityData.HaveEnoughLevel())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL, mActivityData.mNeedLevel.ToString());
            return false;
        }

        return true;
    }
    #endregion

    #region 按钮事件
    /// <summary>
    /// 开始战斗
    /// </summary>
    public void StartBattleBtn(NiceData n)
    {
        if (mActivityData == null) return;

        // Once the checks pass, the entry goes to DailyActivity, the window closes, and the
        // activity data is marked stale so the next Open refetches from the server.
        if (!HaveEnoughConditionWithMessage())
        {
            return;
        }

        //动态替换按钮回调
        DailyActivity.OnCommonWinStartBattle(mActivityData.mActivityId, mActivityData);

        //关闭窗口
        Close();
        
        //下次打开需要重新请求服务器数据
        CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;
    }

    /// <summary>
    /// 创建队伍
    /// </summary>
    public void MakeTeamBtn(NiceData n)
    {
        // The troop feature must be open before the activity conditions are checked.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eTroop))
        {
            return;
        }

        if (!HaveEnoughConditionWithMessage())
        {
            return;
        }

        //有队伍
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(GameCommon.Translate("你已经在队伍中了"));
            return;
        }

        //创建队伍窗口
        DataRecord collectRecord = n.getObject("TEAM_RECORD") as DataRecord;

        // The popup closes before CreateTroopWindow opens with the TEAM_RECORD that SetButtonInfo
        // stored on this button.
        Close();

        tWindow win = UI.GetWindow("CreateTroopWindow");
        win.set("TEAM_RECORD", collectRecord);
        win.Open(true);
    }

    /// <summary>
    /// 活动前往按钮
    /// </summary>
    public void ActiveMoveButton(NiceData data)
    {
        //点击了大厅活动
        if (mActivityData == null) return;
        if (!HaveEnoughConditionWithMessage()) return;

        // NPC-guided activities walk the character to the configured NPC; all others run the
        // entry's own function.
        if (mActivityData.IsMoveNpc())
        {
            // Auto-following inside a troop blocks the move and shows a message instead.
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop() && CharacterGameData.Self.mRoleTroopData.mbIsFollowing)
            {
                UI.ShowTopMessage(GameCommon.Translate("自动跟随中...不能进行该操作"));
                return;
            }

            int npc_func_type = mActivityData.mActivityConfigRecord.getData("NPC_FUNC_GUIDE_TYPE").Int();
            string npc_task_name = mActivityData.mActivityConfigRecord.getData("NPC_TASK_GUIDE_NAME").String();
            int npcId = (int)mActivityData.mActivityConfigRecord["NPC_ID"];

            Close();
            // The window closes first. Then the Node_CharacterAuto AI node gets the NPC target and
            // guide values and is started.
            AINode node = Character.Self.StartAINode("Node_CharacterAuto");
            node.set("NPCID_TARGET", npcId);
            node.set("NPC_FUNC_GUIDE_TYPE", npc_func_type);
            node.set("NPC_TASK_GUIDE_NAME", npc_task_name);
            node.Run();
        }
        else
        {
            GameObject go = data.getObject("UI") as GameObject;
            // The callback shows the stamina tips on MainWindow, but only while that window is
            // open.
            mActivityData.OnFunctionCalled(delegate()
            {
                MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
                if (win != null && win.IsOpen())
                {
                    win.ShowDrawPhyPowerTips();
                }
            });
        }
    }
    #endregion 按钮事件
}
