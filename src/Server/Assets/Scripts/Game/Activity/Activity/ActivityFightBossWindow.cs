/*
 * Shows the team boss stage activity. The window has a left list of stages for the current
 * difficulty, the selected stage's boss model, lock state, count, cost and drops, plus enter,
 * quick-team and difficulty buttons. Open finds the activity ID in the config table and always
 * asks the server for a refresh. In the callback it loads the entry, groups this activity's scene
 * records by difficulty into mStageDic and calls Refresh. Refresh picks a default stage, rebuilds
 * the list and shows that stage. List buttons show other stages, and the difficulty button toggles
 * between common and hero before refreshing again. The highlighted row and boss model persist
 * across these calls until OnClose clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;
using Logic;

public class ActivityFightBossWindow : tWindow
{
    private MonsterBoss mBoss;                              // 血色堡垒boss
    /// <summary>
    /// The current difficulty, used as the key into mStageDic by the list, the stage choice and the
    /// button states.
    /// </summary>
    private eFightBossModel meType;                         // 默认是普通难度
    private GameObject mSelectTypeButton;                   // 选中的类型按钮
    /// <summary>
    /// Entry for the team boss activity. InitActivityData sets it after the server refresh, and it
    /// is null until then.
    /// </summary>
    private ActivityDataEntry mActivityData;

    private float mSelectRation;                            // 选中的位置滚动的百分比(用于定位选中的区域的位置)
    private Dictionary<int, List<DataRecord>> mStageDic = new Dictionary<int, List<DataRecord>>();         // 一个难度对应的章节

    public ActivityFightBossWindow()
    { }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_fight_boss_type_button", new WindowEventFactory(this, "TypeButton"));
        EventCenter.StaticRegister("Button_fight_boss_start_button", new WindowEventFactory(this, "FightBossStartButton"));
        EventCenter.StaticRegister("Button_fight_boss_fast_troop_button", new WindowEventFactory(this, "FightBossFastTroopButton"));
        EventCenter.StaticRegister("Button_fight_boss_difficult_button", new WindowEventFactory(this, "FightBossDifficultButton"));
    }

    public override void OnClose()
    {
        mStageDic.Clear();

        mSelectTypeButton = null;
        mActivityData = null;
        mSelectRation = 0;

        if (mBoss != null)
        {
            // The boss model is destroyed here so it does not outlive the window.
            mBoss.Destroy();
        }
        mBoss = null;
    }

    public override void Open(object param)
    {
        base.Open(param);
        TweenWindowOpen("black_background");

        // An ID of 0 means no config record has the team boss type, so the window closes without
        // any server request.
        int activityID = GetFightBossActivityID();
        if (activityID <= 0)
        {
            LOG.logError("activityID <= 0");
            TweenWindowClose();
            return;
        }

        //这里必须请求服务器数据,因为可能是活动配置的结束时间改变了，所以后台重开了活动
        CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(activityID,
            delegate()
            {
                // Everything in this callback waits for the server refresh; Refresh runs only once
                // the data is in.
                InitActivityData();
                if (mActivityData == null)
                {
                    LOG.logError("ActivityData is null");
                    TweenWindowClose();
                    return;
                }

                //填充本地难度和章节数据
                InitStageDic();

                meType = eFightBossModel.eCommon;
                // An int param above 0 selects that difficulty directly; any other param starts in
                // common mode.
                if (param is int)
                {
                    int iTag = (int)param;
                    if (iTag > 0)
                    {
                        meType = (eFightBossModel)iTag;
                    }
                }

                Refresh(null);
            });

        // MainWindow is opened right away, without waiting for the refresh.
        MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
        if (win != null && !win.IsOpen())
        {
            win.Open(true);
        }
    }

    //得到血色堡垒活动ID
    private int GetFightBossActivityID()
    {
        // Returns the ID of the first TEAM_BOSS_STAGE record in the table's enumeration order, or
        // 0 if none has that type.
        foreach (DataRecord record in DataCenter.mActivetyConfig.GetAllRecord().Values)
        {
            int type = (int)record["TYPE"];
            if (type == (int)ACTIVITY_TYPE.TEAM_BOSS_STAGE)
            {
                return (int)record["ID"];
            }
        }

        return 0;
    }

    private void InitActivityData()
    {
        List<ActivityDataEntry> list = new List<ActivityDataEntry>();
        // Takes the first entry of that type. If there is none, mActivityData is left unchanged,
        // which is null after OnClose, and Open then closes.
        int count = CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.TEAM_BOSS_STAGE, ref list);
        if (count != 0)
        {
            mActivityData = list[0];
        }
    }

    /// <summary>
    /// 初始化章节数据
    /// </summary>
    private void InitStageDic()
    {
        mStageDic.Clear();
        foreach (DataRecord record in DataCenter.mSceneConfig.GetAllRecord().Values)
        {
            // Keeps only scene records of this activity. Each difficulty list follows the table's
            // enumeration order, which also sets the order of the left list.
            int activityID = (int)record["ACTIVITY_ID"];
            if (activityID == mActivityData.mActivityId)
            {
                //使用难度类型为key值,scene表配置的是难度类型
                int type = (int)record["ACTIVITY_SMALL_ID"];
                if (mStageDic.ContainsKey(type))
                {
                    mStageDic[type].Add(record);
                }
                else
                {
                    mStageDic.Add(type, new List<DataRecord>() { record });
                }
            }
        }
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public override bool Refresh(object param)
    {
        // The record is null when the difficulty has no stages. In that case the list is built
        // empty and only an error is logged.
        DataRecord firstSelectRecord = GetFirstSelectRecord();

        //显示左侧类型内容
        ShowLeftTypeContent(firstSelectRecord);

        //显示boss的内容
        if (firstSelectRecord != null)
            ShowBossInfo(firstSelectRecord);
        else
            LOG.logError("数据初始错误");

        return true;
    }

    /// <summary>
    /// 得到第一个选中的记录
    /// </summary>
    private DataRecord GetFirstSelectRecord()
    {
        DataRecord record = null;

        List<DataRecord> meRecords = new List<DataRecord>();
        // A difficulty without any stage list returns null.
        if (mStageDic.TryGetValue((int)meType, out meRecords))
        {
            DataRecord temp = null;

            for (int i = 0; i < meRecords.Count; ++i)
            {
                temp = meRecords[i];
                //解锁关卡
                int preStage = (int)temp["PRE_SCENE"];
                bool unlockStage = true;
                // A missing prerequisite entry counts as unlocked; only a known prerequisite stage
                // without a star locks this one.
                if (preStage != 0)
                {
                    StageData preStageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(preStage);
                    if (preStageData != null && preStageData.mStar < 1)
                    {
                        unlockStage = false;
                    }
                }

                //解锁等级
                int openLevel = (int)temp["OPEN_LEVEL"];
                bool unlockLevel = CharacterGameData.Self.mRoleBaseData.mLevel >= openLevel;
                // Later matches overwrite earlier ones, so the result is the last unlocked stage
                // in list order. With A and B unlocked and C locked, B is chosen.
                if (unlockStage && unlockLevel)
                {
                    record = temp;
                }
            }

            // If nothing is unlocked, the first stage is shown so the view still has a record.
            if (record == null && meRecords.Count > 0)
                record = meRecords[0];
        }
        return record;
    }

    /// <summary>
    /// 显示左侧章节类型
    /// </summary>
    private void ShowLeftTypeContent(DataRecord selectRecord)
    {
        int iCount = 0;
        List<DataRecord> stageRecords = new List<DataRecord>();
        if (mStageDic.TryGetValue((int)meType, out stageRecords))
        {
            iCount = stageRecords.Count;
        }

        UIGrid leftGrid = GetComponent<UIGrid>("left_grid");
        // MaxCount follows the stage count, and the loop reads exactly that many children.
        leftGrid.MaxCount = iCount;

        List<Transform> children = leftGrid.GetChildList();
        int iTemp = 0;//滚动范围总数量
        for (int i = 0; i < iCount; ++i)
        {
            GameObject go = children[i].gameObject;
            DataRecord stageRecord = stageRecords[i];
            GameObject typeBtn = GameCommon.FindObject(go, "fight_boss_type_button");

            //设置章节名称
            string ChapterName = (string)stageRecord["REMARK"];
            int stageId = (int)stageRecord["ID"];
            // select_info is shown while the name is written and hidden again afterwards, leaving
            // highlighting to VisibleTypeButtonHighLight.
            GameCommon.SetUIVisiable(typeBtn, true, "select_info");
            GameCommon.SetAllLabelText(typeBtn, ChapterName);
            GameCommon.SetUIVisiable(typeBtn, false, "select_info");

            //设置按钮数据
            NiceData btnData = typeBtn.GetComponent<UIButtonEvent>().mData;
            // TypeButton reads RECORD to show this stage.
            btnData.set("RECORD", stageRecord);

            if (selectRecord != null)
            {
                if ((int)selectRecord["ID"] == stageId)
                {
                    VisibleTypeButtonHighLight(go);
                    // iTemp becomes index+1 for a selected row other than the first, and stays 0
                    // for the first.
                    if (i != 0)
                        iTemp = i + 1;
                }
            }
            else if (i == 0)
            {
                VisibleTypeButtonHighLight(go);
                iTemp = 0;
            }
        }

        if (iCount > 0)
        {
            // For example, 5 stages with the third selected give iTemp 3 and a ratio of 0.6, while
            // the last one gives 5/5 = 1. The scroll itself happens in _OnTimeOver, after a wait
            // of two frame durations.
            mSelectRation = iTemp / (float)iCount;
            WaitTime(Time.deltaTime * 2);
        }
    }

    public override void _OnTimeOver()
    {
        UIScrollView scrollView = GetComponent<UIScrollView>("left_scroll_view");
        if (scrollView != null)
        {
            // Only the vertical drag amount is set, from the ratio computed in
            // ShowLeftTypeContent.
            scrollView.SetDragAmount(0, mSelectRation, false);
        }
    }

    /// <summary>
    /// 显示选中按钮的高亮状态
    /// </summary>
    private void VisibleTypeButtonHighLight(GameObject obj)
    {
        //让原先选中的按钮失去高亮
        if (mSelectTypeButton != null)
        {
            GameCommon.SetUIVisiable(mSelectTypeButton, "select_info", false);
        }

        // A null obj only removes the old highlight and keeps the old reference.
        if (obj != null)
        {
            mSelectTypeButton = obj;
            GameCommon.SetUIVisiable(mSelectTypeButton, "select_info", true);
        }
    }

    private void ShowCommonInfo(DataRecord stageRecord)
    {
        if (stageRecord == null)
            return;

        GameObject commomObj = GetSub("common_info");

        //可挑战次数
        int totalCount = mActivityData.TotalCount;
        bool bCountGoDown = mActivityData.mActivityConfigRecord.getData("COUNT_REVERSE").Int() == 1;
        // A negative total shows the unlimited text. Otherwise the COUNT_REVERSE rule applies: a
        // total of 5 with 2 accesses shows 3/5 when reversed and 2/5 when not.
        string accessCount = totalCount < 0 ? GameCommon.Translate("不限") : string.Format("{0}/{1}", bCountGoDown ? (totalCount - mActivityData.mAccessCount) : mActivityData.mAccessCount, totalCount);
        GameCommon.SetUIText(commomObj, "count_text", string.Format("{0}:", GameCommon.Translate("挑战次数")));
        GameCommon.SetUIText(commomObj, "count_info", accessCount);

        //消耗体力
        GameCommon.SetUIText(commomObj, "phy_cost_text", string.Format("{0}:", GameCommon.Translate("消耗体力")));
        GameCommon.SetUIText(commomObj, "phy_cost", ((int)stageRecord["COST_POWER"]).ToString());
    }

    /// <summary>
    /// 底部掉落信息
    /// </summary>
    private void ShowDropInfo(DataRecord stageRecord)
    {
        if (stageRecord == null)
            return;

        UIGrid dropGrid = GetComponent<UIGrid>("drop_grid");

        // Occupation 2 reads the WIZARD_ drop columns instead of the common ones.
        string sType = (CharacterGameData.Self.mRoleBaseData.mOccupation == 2) ? "WIZARD_ITEM_TYPE_" : "ITEM_TYPE_";
        string sIndex = (CharacterGameData.Self.mRoleBaseData.mOccupation == 2) ? "WIZARD_ITEM_" : "ITEM_";

        int iMaxCount = 4;
        dropGrid.MaxCount = iMaxCount;

        List<Transform> children = dropGrid.GetChildList();

        for (int i = 0; i < iMaxCount; ++i)
        {
            GameObject go = children[i].gameObject;

            // Reads column i+1, for example ITEM_TYPE_3 when i is 2. A type of 0 hides the tip
            // button and skips the icon setup for that slot.
            int iType = (int)stageRecord[sType + (i + 1)];
            GameCommon.SetUIVisiable(go, "small_tips_button", !(iType == 0));
            //设置icon
            if (iType != 0)
            {
                int iIndex = (int)stageRecord[sIndex + (i + 1)];

                UICommon.SetResSprite(go, "icon", iType, iIndex);
                //设置边框
                UICommon.SetResFrameSprite(go, "frame_icon", iType, iIndex);
                //设置按钮数据
                GameCommon.GetButtonData(go, "small_tips_button").set("TYPE", iType);
                GameCommon.GetButtonData(go, "small_tips_button").set("INDEX", iIndex);
            }
        }
    }

    private void ShowBossInfo(DataRecord stageRecord)
    {
        if (stageRecord == null)
        {
            LOG.logError("stageReocrd is null");
            return;
        }

        // The boss stage is drawn first, then the shared count and cost panel, then the drops.
        ShowBossStage(stageRecord);
        //显示中间的公用内容
        ShowCommonInfo(stageRecord);
        //显示底部掉落
        ShowDropInfo(stageRecord);
    }

    private void ShowBossStage(DataRecord stageRecord)
    {
        GameObject bossStage = GetSub("boss_stage");

        GameCommon.SetUIText(bossStage, "fighting_num", (string)stageRecord["POINT"]);
        GameCommon.SetUIVisiable(bossStage, meType == eFightBossModel.eHero, "hero_model_sprite");
        //boss
        int modelID = (int)stageRecord["BOSS_CONFIG"];
        if (modelID != 0)
        {
            // Every boss model uses the fixed object ID -620. The previous model is therefore
            // destroyed and removed from ObjectManager before a new one takes the same ID.
            int bossObjectId = -620;
            if (mBoss != null)
            {
                GameObject.Destroy(mBoss.mMainObject);
                ObjectManager.Self.RemoveObject(bossObjectId);
            }

            //英雄试炼就有模型放缩
            if (modelID == 2080)
                modelID = 2081;

            // Config 2080 has already been swapped for 2081, and 2081 gets a scale of 45 instead
            // of the usual 60.
            mBoss = UICommon.CreatUIMonsterBossObject(modelID, bossObjectId, GameCommon.FindObject(bossStage, "boss_point"), 6);
            mBoss.mMainObject.transform.localScale = Vector3.one * 60.0f;

            if (modelID == 2081)
            {
                mBoss.mMainObject.transform.localScale = Vector3.one * 45.0f;
            }
        }

        //解锁
        string lockText = string.Empty;

        bool unlockStage = true;
        int preStage = (int)stageRecord["PRE_SCENE"];
        if (preStage != 0)
        {
            StageData preStageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(preStage);
            if (preStageData != null)
            {
                // The stage lock needs at least one star on the known prerequisite stage.
                unlockStage = preStageData.mStar >= 1;
                if (!unlockStage)
                {
                    //通关[主线15-2]后解锁
                    lockText = string.Format(GameCommon.Translate("通关[{0}关卡{1}-{2}]后解锁"),
                        UICommon.GetStageTypeName(preStageData.GetStageType()), preStageData.mChapter, preStageData.mStageOrder);
                }
            }
        }

        int openLevel = (int)stageRecord["OPEN_LEVEL"];
        bool unlockLevel = CharacterGameData.Self.mRoleBaseData.mLevel >= openLevel;
        // The level message overwrites the stage message, so when both checks fail the level text
        // is shown.
        if (!unlockLevel)
        {
            lockText = string.Format(GameCommon.Translate("达到{0}级后解锁"), openLevel);
        }

        bool bLockVisible = !unlockStage || !unlockLevel;

        UILabel lockLabel = GameCommon.FindComponent<UILabel>(bossStage, "lock_text");
        lockLabel.gameObject.SetActiveBetter(bLockVisible);
        if (bLockVisible)
        {
            lockLabel.text = lockText;
            UISprite bg = GameCommon.FindComponent<UISprite>(lockLabel.gameObject, "lock_bg");
            if (bg != null)
            {
                // The lock background is sized to the label width plus 130.
                bg.width = lockLabel.width + 130;
            }
        }

        // The same lock flag disables the start button and grays the stage background texture.
        SetButtonData(bLockVisible, stageRecord);

        //修改Texture的shader
        UICommon.SetUITextureGrayStage(bossStage, "background_texture", bLockVisible);
    }

    private void SetButtonData(bool bLockVisible, DataRecord stageRecord)
    {
        //开始战斗按钮
        GameObject startBtn = GetSub("fight_boss_start_button");
        SetAllLabels(startBtn, GameCommon.Translate("进入副本"));
        UICommon.SetButtonInfo(startBtn, bLockVisible ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.eRed);
        // A locked stage disables the click component, not just the color. RECORD feeds
        // FightBossStartButton.
        startBtn.GetComponent<UIButtonEvent>().enabled = !bLockVisible;
        GameCommon.GetButtonData(startBtn).set("RECORD", stageRecord);

        //快速组队
        DataRecord collectRecord;
        bool bHaveThisTypeTeam = UICommon.HaveThisTeamType(out collectRecord, eTroopType.eActivety, mActivityData.mActivityId);
        bool bCountOne = (int)mActivityData.mActivityConfigRecord["NUM_MAX"] <= 1;
        // Quick team appears only when the max team size is above 1 and a matching team type
        // exists.
        bool bVisible = !bCountOne && bHaveThisTypeTeam;

        startBtn = GetSub("fight_boss_fast_troop_button");
        startBtn.SetActiveBetter(bVisible);
        if (bVisible)
        {
            SetAllLabels(startBtn, GameCommon.Translate("快速组队"));
            // The button is also gray when the troop feature is closed, yet it stays enabled
            // unless the stage is locked; FightBossFastTroopButton checks the feature on click.
            bool bGray = bLockVisible || !OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop);

            UICommon.SetButtonInfo(startBtn,
                                   bGray ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.ePurple);

            startBtn.GetComponent<UIButtonEvent>().enabled = !bLockVisible;
            GameCommon.GetButtonData(startBtn).set("TEAM_RECORD", collectRecord);
        }

        //难度切换
        startBtn = GetSub("fight_boss_difficult_button");
        UISprite lockSprite = GameCommon.FindComponent<UISprite>(startBtn, "open_sprite");

        if (lockSprite != null)
        {
            // In common mode the open sprite is shown, grayed while the hero feature is closed. In
            // hero mode the close sprite is shown instead.
            lockSprite.gameObject.SetActiveBetter(meType == eFightBossModel.eCommon);
            if (meType == eFightBossModel.eCommon)
                UICommon.SetUISpriteGrayState(lockSprite, !OpenFunction.FunctionIsOpen(eFunctionIndex.eFightBossHero));
        }

        GameCommon.SetUIVisiable(startBtn, meType == eFightBossModel.eHero, "close_sprite");
    }

    /// <summary>
    /// 类型按钮
    /// </summary>
    public void TypeButton(NiceData data)
    {
        GameObject typeButtonObj = data.getObject("BUTTON") as GameObject;
        // Clicking the row that is already highlighted does nothing.
        if (mSelectTypeButton != null && typeButtonObj == mSelectTypeButton)
            return;

        VisibleTypeButtonHighLight(typeButtonObj);

        DataRecord stageRecord = data.getObject("RECORD") as DataRecord;
        ShowBossInfo(stageRecord);
    }

    /// <summary>
    /// 进入副本按钮
    /// </summary>
    public void FightBossStartButton(NiceData data)
    {
        // Count is checked before level, as in the common activity window.
        if (mActivityData.HaveAllComplete())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS);
            return;
        }

        if (!mActivityData.HaveEnoughLevel())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL, mActivityData.mNeedLevel.ToString());
            return;
        }

        DataRecord stageRecord = data.getObject("RECORD") as DataRecord;
        if (stageRecord == null)
            return;

        // The activity ID and scene ID go to DailyActivity in a NiceData. This window is not
        // closed here.
        int sceneID = (int)stageRecord["ID"];

        //动态替换按钮回调
        NiceData param = new NiceData();
        param.set("ACTIVITY_ID", mActivityData.mActivityId);
        param.set("SCENE_ID", sceneID);
        DailyActivity.OnCommonWinStartBattle(mActivityData.mActivityId, mActivityData, param);
    }

    /// <summary>
    /// 快速组队
    /// </summary>
    public void FightBossFastTroopButton(NiceData data)
    {
        // The troop feature must be open before any activity condition is checked.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eTroop))
        {
            return;
        }

        if (mActivityData.HaveAllComplete())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_ACCESS_COUNT_EXCESS);
            return;
        }

        if (!mActivityData.HaveEnoughLevel())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL, mActivityData.mNeedLevel.ToString());
            return;
        }

        //有队伍
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(GameCommon.Translate("你已经在队伍中了"));
            return;
        }

        //创建队伍窗口
        DataRecord collectRecord = data.getObject("TEAM_RECORD") as DataRecord;

        // The window starts closing before CreateTroopWindow opens with the stored TEAM_RECORD.
        TweenWindowClose();

        tWindow win = UI.GetWindow("CreateTroopWindow");
        win.set("TEAM_RECORD", collectRecord);
        win.Open(true);
    }

    /// <summary>
    /// 难度切换按钮
    /// </summary>
    public void FightBossDifficultButton(NiceData data)
    {
        // Moving to hero mode needs the hero feature to be open; going back to common always
        // works.
        if (meType == eFightBossModel.eCommon && !OpenFunction.FunctionMessage(eFunctionIndex.eFightBossHero))
        {
            return;
        }

        if (meType == eFightBossModel.eCommon)
            meType = eFightBossModel.eHero;
        else
            meType = eFightBossModel.eCommon;

        // Refresh picks the default stage and rebuilds the list for the new difficulty.
        Refresh(null);
    }
}
