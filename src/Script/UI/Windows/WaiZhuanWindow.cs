/*
 * Shows a browsable list of side-story entries built from the side-story config table, then a
 * detail view for the selected entry with its difficulty tiers, rewards, description and a troop
 * button. On open, activity data is fetched from the server first if it is flagged stale; then
 * Refresh groups the config records into mTotalDic and draws the count label and the grid.
 * Clicking an unlocked card stores its ID and slides the grid cards together; the tween callbacks
 * then swap to the detail panel. The static mBiographyID and meDifficultType keep the selection
 * and are what StartButton sends to the battle start. Init binds button event names to the public
 * handlers by method name.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using DataRecord = DataTable.DataRecord;

/// <summary>
/// Values start at 1, so a difficulty minus one indexes a biography's record list sorted by
/// DIFFICULTY, and difficulty button i maps to value i + 1.
/// </summary>
public enum eWaiZhuanDifficult
{
    eCommon = 1,
    eDifficult,
    eAbyss,
    ePurgatory,
    eMax,
}

public class WaiZhuanWindow : tWindow
{
    /// <summary>
    /// Static, so the selection survives Close and reopening. 0 means nothing is chosen;
    /// ShowTotalInfo then picks the lowest unlocked ID.
    /// </summary>
    public static int mBiographyID = 0;
    /// <summary>
    /// Static, but ShowSingleInfo sets it back to eCommon each time the detail view opens.
    /// </summary>
    public static eWaiZhuanDifficult meDifficultType = eWaiZhuanDifficult.eCommon;
    /// <summary>
    /// Maps biography ID to its records, sorted by ascending DIFFICULTY. Close sets it to null and
    /// InitTotalDicData rebuilds it, so Refresh must run before any view reads it.
    /// </summary>
    Dictionary<int /*mBiographyID*/, List<DataRecord> /*Order by DIFFICULTY*/> mTotalDic = new Dictionary<int, List<DataRecord>>();
    /// <summary>
    /// The difficulty button whose select_sprite is showing. ShowButtonSelectInfo hides it before
    /// highlighting another.
    /// </summary>
    GameObject mSelectButtonObj = null;

    public WaiZhuanWindow()
    { }

    /// <summary>
    /// The four difficulty buttons share DifficultButton and are told apart by the DIFFICULTY value
    /// that ShowSingleButtonInfo stores on each button.
    /// </summary>
    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_waizhuan_select_button", new WindowEventFactory(this, "SelectButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_back_button", new WindowEventFactory(this, "BackButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_common_button", new WindowEventFactory(this, "DifficultButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_difficult_button", new WindowEventFactory(this, "DifficultButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_abyss_button", new WindowEventFactory(this, "DifficultButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_purgatory_button", new WindowEventFactory(this, "DifficultButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_start_button", new WindowEventFactory(this, "StartButton"));
        Logic.EventCenter.StaticRegister("Button_waizhuan_troop_button", new WindowEventFactory(this, "TroopButton"));
    }

    public override void OnOpen()
    {
        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        // When the activity data is stale, Refresh runs in the server callback, so the count is
        // drawn from fresh data; otherwise it runs at once.
        if (CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer)
        {
            int activityId = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.WAIZHUAN);
            CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(activityId, () =>
            {
                Refresh(null);
            });
        }
        else
        {
            Refresh(null);
        }
    }

    public override void Close()
    {
        // total_info is made visible before the cards slide, and base.Close is the tween
        // completion callback. With duration Time.deltaTime the slide lasts about one frame.
        SetVisible(true, "total_info");
        TweenTotalInfo(true, base.Close, Time.deltaTime);

        mSelectButtonObj = null;

        // mTotalDic is left null, so InitTotalDicData must recreate it on the next Refresh.
        if (mTotalDic != null)
            mTotalDic.Clear();
        mTotalDic = null;
    }

    public override bool Refresh(object param)
    {
        // Order matters: ShowCount and ShowInfo read data, and ShowTotalInfo reads mTotalDic,
        // which must be built first.
        InitTotalDicData();

        ShowCount();

        ShowInfo(true);

        return true;
    }

    // 初始化总列表数据
    void InitTotalDicData()
    {
        // Reuse the dictionary, or recreate it after Close has set it to null.
        if (mTotalDic != null)
            mTotalDic.Clear();
        else
            mTotalDic = new Dictionary<int, List<DataRecord>>();

        // Groups every config record under its BIOGRAPHY_ID; the first record seen for an ID
        // creates that ID's list.
        foreach (DataRecord record in DataCenter.mWaiZhuanConfig.GetAllRecord().Values)
        {
            int biographyID = (int)record["BIOGRAPHY_ID"];

            if (mTotalDic.ContainsKey(biographyID))
                mTotalDic[biographyID].Add(record);
            else
                mTotalDic.Add(biographyID, new List<DataRecord>() { record });
        }

        foreach (List<DataRecord> recordList in mTotalDic.Values)
        {
            // Ascending sort, e.g. DIFFICULTY 3, 1, 2 becomes 1, 2, 3, so index 0 is the easiest
            // tier. Positions match tiers only if a biography's difficulties run 1, 2, 3… without
            // gaps.
            recordList.Sort((a, b) =>
            {
                int aTureID = (int)a["DIFFICULTY"];
                int bTureID = (int)b["DIFFICULTY"];
                return aTureID.CompareTo(bTureID);
            });
        }
    }

    // 显示剩余挑战次数
    void ShowCount()
    {
        ActivityDataEntry sActivityEntryData = null;
        List<ActivityDataEntry> activityList = new List<ActivityDataEntry>();
        // Only the first matching entry is used, and only when the call returns nonzero; otherwise
        // the label is left unchanged.
        int result = CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.WAIZHUAN, ref activityList);
        if (result != 0)
        {
            sActivityEntryData = activityList[0];
        }

        if (sActivityEntryData == null)
        {
            return;
        }

        // 是否是剩余次数
        bool bReverse = sActivityEntryData.mActivityConfigRecord.getData("COUNT_REVERSE").Int() == 1;
        // 总次数
        string countText = string.Empty;
        // A TotalCount of 0 leaves the text empty, and a negative one shows the unlimited text.
        // Example: TotalCount 5, mAccessCount 7 gives remaining max(0, -2) = 0 and consumed min(5,
        // 7) = 5, so the label reads 0/5 when COUNT_REVERSE is 1, else 5/5.
        if (sActivityEntryData.TotalCount != 0)
        {
            // 剩余次数
            int reverseCount = Mathf.Max(0, sActivityEntryData.TotalCount - sActivityEntryData.mAccessCount);
            // 消耗次数
            int cosumeCount = Mathf.Min(sActivityEntryData.TotalCount, sActivityEntryData.mAccessCount);
            // 文字信息
            countText = sActivityEntryData.TotalCount < 0 ? GameCommon.Translate("不限") : string.Format("{0}/{1}", bReverse ? reverseCount : cosumeCount, sActivityEntryData.TotalCount);
        }
        SetText("count_text", GameCommon.Translate("剩余奖励次数"));
        SetText("count", countText);
    }

    // 展示界面
    void ShowInfo(bool bTotal, bool bReset = true)
    {
        // Overview mode: show the grid, then play the card tween in reverse so the cards spread
        // from the stacked x = cellWidth back to their slots.
        if (bTotal)
        {
            SetVisible(true, "total_info");
            SetVisible(false, "single_info");

            // 总信息
            ShowTotalInfo(bReset);

            // 老的单个信息的动画View
            TweenTotalInfo(false, null);
        }
        else
        {
            // Detail mode: redraw the grid so the new selection is highlighted, slide the cards
            // together, and swap panels in the tween callback. The callback is attached to every
            // card's tween.
            ShowTotalInfo(bReset);

            // 从和总信息的动画View
            TweenTotalInfo(true, () =>
            {
                SetVisible(false, "total_info");
                SetVisible(true, "single_info");

                ShowSingleInfo();
            });
        }
    }

    // 判断解锁
    void JudgeUnlock(DataRecord record, ref string lockText, bool bSimpleText = false)
    {
        // Checks run in order: weekday, then stage, then level. The first failing check sets
        // lockText and the later ones are skipped. An empty result means unlocked. Any incoming
        // lockText value is discarded here.
        lockText = string.Empty;

        if (string.IsNullOrEmpty(lockText))
        {
            // OPEN_TIME is a list of weekday numbers separated by underscores, 1 to 7 with 7
            // meaning Sunday. .NET gives Sunday as 0, so it is mapped to 7. Example: "1_3_5" on a
            // Sunday gives iWeekDay 7, which is not in the list, so the text lists days 1, 3 and
            // 5. Parts that are not numbers are logged and skipped; if none parse, the entry is
            // always locked.
            string strWeek = record["OPEN_TIME"];
            string[] arrWeek = strWeek.Split('_');

            // 当前周日期
            DateTime time = GameCommon.NowServerDateTime();
            int iWeekDay = (int)time.DayOfWeek;
            if (iWeekDay == 0) iWeekDay = 7;

            List<int> weekDayList = new List<int>();
            for (int i = 0; i < arrWeek.Length; ++i)
            {
                try
                {
                    int openWeekDay = int.Parse(arrWeek[i]);
                    weekDayList.Add(openWeekDay);
                }
                catch
                {
                    LOG.logError("WaiChuangConfig DataRecord error >>> " + (string)record["ID"]);
                    continue;
                }
            }

            // 当前周不是开启周
            if (!weekDayList.Contains(iWeekDay))
            {
                lockText = GameCommon.Translate("周");
                for (int i = 0; i < weekDayList.Count; ++i)
                {
                    string weekDay = GetWeekDayDes(weekDayList[i]);
                    if (i == 0)
                        lockText += weekDay;
                    else
                        lockText += string.Format(GameCommon.Translate("、周{0}"), weekDay);
                }
                lockText += GameCommon.Translate("开启");
            }
        }

        // 解锁章节
        if (string.IsNullOrEmpty(lockText))
        {
            // MIN_STAGE 0 means no stage requirement. bSimpleText gives the shorter wording used
            // on the difficulty buttons.
            int stageIndex = (int)record["MIN_STAGE"];
            if (stageIndex != 0)
            {
                StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageIndex);
                if (!stageData.mbUnlock)
                {
                    int chapter = stageData.GetShowChapter();
                    string typeString = UICommon.GetStageTypeName(stageData.GetStageType());
                    if (bSimpleText)
                        lockText = string.Format(GameCommon.Translate("{0}关卡{1}-{2}解锁"), typeString, chapter, stageData.mStageOrder);
                    else
                        lockText = string.Format(GameCommon.Translate("通关{0}关卡{1}-{2}解锁"), typeString, chapter, stageData.mStageOrder);
                }
            }
        }

        // 解锁等级
        if (string.IsNullOrEmpty(lockText))
        {
            int needLevel = (int)record["MIN_LEVEL"];
            if (CharacterGameData.Self.mRoleBaseData.mLevel < needLevel)
            {
                if (bSimpleText)
                    lockText = string.Format(GameCommon.Translate("{0}级解锁"), needLevel);
                else
                    lockText = string.Format(GameCommon.Translate("角色达到{0}级解锁"), needLevel);
            }
        }
    }

    // 获取周几
    string GetWeekDayDes(int day)
    {
        // Any day outside 1..7 gives an empty string.
        string strResult = string.Empty;
        if (day == 1)
            strResult = GameCommon.Translate("一");
        else if (day == 2)
            strResult = GameCommon.Translate("二");
        else if (day == 3)
            strResult = GameCommon.Translate("三");
        else if (day == 4)
            strResult = GameCommon.Translate("四");
        else if (day == 5)
            strResult = GameCommon.Translate("五");
        else if (day == 6)
            strResult = GameCommon.Translate("六");
        else if (day == 7)
            strResult = GameCommon.Translate("日");

        return strResult;
    }

    // 展示总UI信息
    void ShowTotalInfo(bool bReset = true)
    {
        // IDs are sorted ascending because Dictionary order is not guaranteed. This fixes the grid
        // order and which ID becomes the default selection.
        List<int> biographyIDList = new List<int>();
        foreach (var item in mTotalDic)
            biographyIDList.Add(item.Key);
        biographyIDList.Sort((a, b) =>
        {
            return a.CompareTo(b);
        });

        bool _bSetBiographyID = false;
        int itemCount = mTotalDic.Count;
        UIGrid grid = GetComponent<UIGrid>("grid");
        // Setting MaxCount sizes the grid's children, so itemList[i] lines up with
        // biographyIDList[i].
        grid.MaxCount = itemCount;
        List<Transform> itemList = grid.GetChildList();
        DataRecord _record = null;
        for (int i = 0; i < itemCount; ++i)
        {
            int biographyID = biographyIDList[i];
            // An empty list is skipped and its grid card is left as it was. Otherwise the first,
            // lowest-difficulty record drives the card's art and lock state.
            if (mTotalDic[biographyID] == null || mTotalDic[biographyID].Count <= 0)
                continue;

            GameObject item = itemList[i].gameObject;

            _record = mTotalDic[biographyID][0];
            if (_record == null)
                continue;

            // 背景立绘
            UITexture texture = GameCommon.FindComponent<UITexture>(item, "texture");
            texture.mainTexture = GameCommon.LoadTexture(_record["TEXTURE_PATH"], LOAD_MODE.RESOURCE);
            // 名称icon
            GameCommon.SetUISprite(item, "name_icon", _record["ATLAS"], _record["NAME_ICON"]);
            // 解锁信息
            string lockText = String.Empty;
            JudgeUnlock(_record, ref lockText);
            bool bUnlock = string.IsNullOrEmpty(lockText);
            GameCommon.SetUIVisiable(item, !bUnlock, "lock_icon");
            GameCommon.SetUIText(item, "lock_text", lockText);
            // 灰度
            UICommon.SetUITextureGrayStage(texture, !bUnlock);
            // 点击事件
            GameObject selectButton = GameCommon.FindObject(item, "waizhuan_select_button");
            // SelectButton reads these two values: ID to select, or LOCK_TEXT to show a message
            // instead.
            GameCommon.GetButtonData(selectButton).set("ID", biographyID);
            GameCommon.GetButtonData(selectButton).set("LOCK_TEXT", lockText);

            // 是否是预设选中
            if (mBiographyID == 0 && bUnlock && !_bSetBiographyID)
            {
                mBiographyID = biographyID;
                _bSetBiographyID = true;
            }
            bool bSelect = mBiographyID == biographyID;

            // 选中图标
            GameCommon.SetUIVisiable(item, bSelect, "select_icon");

            // 整体 && 选中 置顶
            int baseDepth = (bSelect ? itemCount : i) * 10;
            UIWidget[] widgets = item.GetComponentsInChildren<UIWidget>(true);
            foreach (UIWidget widget in widgets)
            {
                if (widget.name == "select_icon")
                    widget.depth = baseDepth + 2;
                if (widget.name == "texture")
                    widget.depth = baseDepth + 0;
                if (widget.name == "name_icon")
                    widget.depth = baseDepth + 2;
                if (widget.name == "lock_icon")
                    widget.depth = baseDepth + 3;
                if (widget.name == "lock_text")
                    widget.depth = baseDepth + 4;
                if (widget.name == "bg")
                    widget.depth = baseDepth + 1;
            }
        }
    }

    // 显示总列表动效
    void TweenTotalInfo(bool bForward, System.Action callBack, float duration = 0.5f)
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        float width = grid.cellWidth;
        // Every card's end point is x = cellWidth, so a forward play stacks all cards on one spot,
        // and a reverse play spreads them back to i * cellWidth.
        Vector3 toPos = new Vector3(width, 0f, 0f);
        List<Transform> itemList = grid.GetChildList();
        for (int i = 0; i < itemList.Count; ++i)
        {
            GameObject item = itemList[i].gameObject;
            // Snaps each card to the start point for the chosen direction, so a tween interrupted
            // earlier does not leave a card off its path.
            item.transform.localPosition = new Vector3(bForward ? i * grid.cellWidth : width, 0f, 0f);

            // 初始值
            int biographyID = 0;
            GameObject selectButton = GameCommon.FindObject(item, "waizhuan_select_button");
            if (selectButton != null)
                biographyID = (int)GameCommon.GetButtonData(selectButton).get("ID");
            TweenPosition tp = item.GetComponent<TweenPosition>();
            // The tween is created once, with from set to the card's slot. Later calls reuse it
            // and only change the duration and callback.
            if (tp == null)
            {
                tp = TweenPosition.Begin(item, duration, toPos);
                tp.from = new Vector3(i * grid.cellWidth, 0f, 0f);
            }
            tp.duration = duration;
            // Cleared first so callbacks from an earlier call do not fire again.
            tp.onFinished.Clear();
            tp.onFinished.Add(new EventDelegate(() =>
            {
                if (callBack != null)
                    callBack();
            }));

            tp.Play(bForward);
        }
    }

    // 展示单个信息
    void ShowSingleInfo()
    {
        // 难度
        meDifficultType = eWaiZhuanDifficult.eCommon;

        // 显示单个难度类型的信息
        ShowSingleDifficultInfo();
        // 单个立绘动画
        TweenSingleTexture();
        // 单个描述动画
        TweenSingleDes();
        // 队伍按钮设置
        SetTeamButton();
    }

    // 展示单个难度类型的信息
    void ShowSingleDifficultInfo()
    {
        // 根据记录获取难度记录
        List<DataRecord> recordList = new List<DataRecord>();
        // Without a list for the current ID, nothing in the detail panel is updated.
        if(!mTotalDic.TryGetValue(mBiographyID, out recordList))
        {
            LOG.logError("data init error");
            return;
        }

        // 数据异常
        if (recordList == null || recordList.Count<= 0)
        {
            LOG.logError("data init error");
            return;
        }

        DataRecord record = null;
        // Clamped to at least 1. If the list is too short for the tier, the first record is used,
        // e.g. two records with eAbyss (3) falls back to recordList[0].
        int difficult = (int)meDifficultType;
        difficult = Mathf.Max(1, difficult);
        if (recordList.Count >= difficult)
            record = recordList[difficult - 1];
        if (record == null)
            record = recordList[0];

        // 数据异常
        if (record == null)
        {
            LOG.logError("data init error");
            return;
        }

        // 立绘
        ShowSingleTexture(record);

        // 奖励
        ShowSingleDropInfo(record);

        // 描述
        ShowSingleDesInfo(record);

        // 左侧按钮
        ShowSingleButtonInfo();
    }

    // 立绘
    void ShowSingleTexture(DataRecord record)
    {
        if (record == null)
            return;

        GameObject singleObj = GetSub("single_info");
        UITexture texture = GameCommon.FindComponent<UITexture>(singleObj, "texture");
        texture.mainTexture = GameCommon.LoadTexture(record["TEXTURE_PATH"], LOAD_MODE.RESOURCE);
        // 名称icon
        GameCommon.SetUISprite(texture.gameObject, "name_icon", record["ATLAS"], record["NAME_ICON"]);
    }

    // 显示单奖励信息
    void ShowSingleDropInfo(DataRecord record)
    {
        if (record == null)
            return;

        GameObject dropObj = GetSub("down_info");

        // 奖励名称title
        GameCommon.SetUISprite(dropObj, "down_name_icon", record["ATLAS"], record["NAME_ICON"]);

        // 该外传出现的职业
        int awardID = (int)record["FIGHTER_SHOW_AWARD_ID"];
        // Occupation 2 uses the wizard award list; any other value uses the fighter one.
        bool bWizard = (CharacterGameData.Self.mRoleBaseData.mOccupation == 2);
        if (bWizard)
            awardID = (int)record["WIZARD_SHOW_AWARD_ID"];

        // 可能出现的奖励记录
        List<int> list = new List<int>();
        DataRecord awardRecord = DataCenter.mAwardConfig.GetRecord(awardID); ;
        if (awardRecord != null)
        {
            // Scans award slots 1 to 9 and keeps those with a nonzero type; up to three are shown.
            // Example: types in slots 2, 5, 6 and 8 show slots 2, 5 and 6. If the award record is
            // null, the list is empty and the loop below does not run.
            for (int i = 1; i < 10; ++i)
                if ((int)awardRecord["AWARD_TYPE_" + i] != 0)
                    list.Add(i);
        }
        else
        {
            LOG.logError("AwardConfig DataRecord is null >>>" + awardID);
        }

        UIGrid grid = GetComponent<UIGrid>("drop_grid");
        int itemCount = Mathf.Min(3, list.Count);
        grid.MaxCount = itemCount;
        List<Transform> itemList = grid.GetChildList();
        for (int i = 0; i < itemCount; ++i)
        {
            GameObject item = itemList[i].gameObject;
            string index = list[i].ToString();
            // 类型、数量、id
            int type = (int)awardRecord["AWARD_TYPE_" + index];
            int num = (int)awardRecord["AWARD_NUM_" + index];
            int id = (int)awardRecord["AWARD_ID_" + index];

            // 图标
            UICommon.SetResSprite(item, "icon", type, id);

            // 点击事件
            GameCommon.GetButtonData(item, "small_tips_button").set("INDEX", id);
            GameCommon.GetButtonData(item, "small_tips_button").set("TYPE", type);

            // 边框
            UICommon.SetResFrameSprite(item, "frame_icon", type, id, num);

            // 数量
            GameCommon.SetUIVisiable(item, "num", num > 1);
            if (num > 1)
                GameCommon.SetUIText(item, "num", num.ToString());
        }
    }

    // 显示单描述信息
    void ShowSingleDesInfo(DataRecord record)
    {
        if (record == null)
            return;

        GameObject desObj = GetSub("des_info");

        GameCommon.SetUISprite(desObj, "name_icon", record["ATLAS"], record["NAME_ICON"]);

        GameCommon.SetUIText(desObj, "des", record["DES"]);

        UIScrollView scroll = GameCommon.FindComponent<UIScrollView>(desObj, "des_scroll_view");
        // Puts the new description back at the top of its scroll view.
        if (scroll != null)
            scroll.ResetPosition();
    }

    //显示单按钮信息
    void ShowSingleButtonInfo()
    {
        GameObject singleObj = GetSub("single_info");

        // 标题信息
        List<DataRecord> recordList = null;
        // If the ID is missing, an empty list is used so that every difficulty button is hidden.
        if (!mTotalDic.TryGetValue(mBiographyID, out recordList))
        {
            recordList = new List<DataRecord>();
            LOG.logError("data init error");
        }

        List<string> buttonNameList = new List<string>()
        {
            "waizhuan_common_button",
            "waizhuan_difficult_button",
            "waizhuan_abyss_button",
            "waizhuan_purgatory_button",
        };
        GameObject button = null;
        for (int i = 0; i < buttonNameList.Count; ++i)
        {
            button = GameCommon.FindObject(singleObj, buttonNameList[i]);
            if (button == null)
                continue;

            // Button i is active only if the biography has at least i + 1 records. Its DIFFICULTY
            // of i + 1 matches the sorted position that ShowSingleDifficultInfo indexes.
            bool bActive = recordList.Count > i;
            button.SetActiveBetter(bActive);

            if (bActive)
            {
                // 解锁
                string lockText = string.Empty;
                JudgeUnlock(recordList[i], ref lockText, true);
                bool bUnlock = string.IsNullOrEmpty(lockText);

                // 当前难度
                bool bSelect = (int)meDifficultType == i + 1;
                if (bSelect)
                    ShowButtonSelectInfo(button);

                // 锁 && 禁用
                GameCommon.SetUIVisiable(button, !bUnlock, "lock_icon");
                GameCommon.SetUIText(button, "lock_text", lockText);
                UICommon.SetUISpriteGrayState(button, "button_sprite", !bUnlock);
                UICommon.SetUISpriteGrayState(button, "name_sprite", !bUnlock);

                // 数据
                GameCommon.GetButtonData(button).set("LOCK_TEXT", lockText);
                GameCommon.GetButtonData(button).set("DIFFICULTY", i + 1);
            }
        }
    }

    // 显示选中按钮信息
    void ShowButtonSelectInfo(GameObject obj)
    {
        // Hides the previous highlight first. With a null obj, no highlight remains, but the old
        // reference is kept.
        if (mSelectButtonObj != null)
            GameCommon.SetUIVisiable(mSelectButtonObj, false, "select_sprite");

        // 选中
        if (obj != null)
        {
            mSelectButtonObj = obj;
            GameCommon.SetUIVisiable(mSelectButtonObj, true, "select_sprite");
        }
    }

    // 外传队伍信息
    void SetTeamButton()
    {
        DataRecord dataRecord = null;
        // The troop button is shown only when a team type exists for this biography. TEAM_RECORD
        // is attached only if the troop function is open; otherwise the button gets a gray
        // outline.
        bool bIsHaveThisLevel = UICommon.HaveThisTeamType(out dataRecord, eTroopType.eWaiZhuan, mBiographyID);
        GameObject teamObj = GetSub("waizhuan_troop_button");
        teamObj.SetActiveBetter(bIsHaveThisLevel);
        if (bIsHaveThisLevel)
        {
            eButtonLabelOutlineColor outlineColor = eButtonLabelOutlineColor.eGray;
            if (OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop))
            {
                GameCommon.GetButtonData(teamObj).set("TEAM_RECORD", dataRecord);
                outlineColor = eButtonLabelOutlineColor.ePurple;
            }
            UICommon.SetButtonInfo(teamObj, outlineColor);
        }
    }


    // 显示老的单窗口动效
    void TweenSingleTexture()
    {
        GameObject single = GetSub("single_info");
        GameObject subTexture = GameCommon.FindObject(single, "texture");
        if (subTexture == null)
        {
            LOG.logError("can not find >>> single_info/texture");
            return;
        }

        // 初始值
        float orginY = subTexture.transform.localPosition.y;
        // Resets x to 0 and keeps y. The first call builds a tween from there to x = -305; later
        // calls rewind the existing tween.
        subTexture.transform.localPosition = new Vector3(0f, orginY, 0f);
        TweenPosition tp = subTexture.GetComponent<TweenPosition>();
        if (tp == null)
            tp = TweenPosition.Begin(subTexture, 0.5f, new Vector3(-305f, orginY));
        else
            tp.ResetToBeginning();

        tp.PlayForward();
    }

    // 显示老的描述动效
    void TweenSingleDes()
    {
        GameObject single = GetSub("single_info");
        GameObject des = GameCommon.FindObject(single, "des_info");
        if (des == null)
        {
            LOG.logError("can not find >>> single_info/texture");
            return;
        }

        // 初始值
        UIWidget widget = des.GetComponent<UIWidget>();
        // A UIWidget is added if missing so there is an alpha to fade. The description starts
        // hidden and fades to 1 over 0.5 s.
        if (widget == null)
            widget = des.AddComponent<UIWidget>();
        widget.alpha = 0f;

        TweenAlpha tp = des.GetComponent<TweenAlpha>();
        if (tp == null)
            tp = TweenAlpha.Begin(des, 0.5f, 1f);
        else
            tp.ResetToBeginning();

        tp.PlayForward();
    }

    // 选择按钮
    public void SelectButton(NiceData data)
    {
        // A locked card only shows its unlock text. Otherwise the card is selected and the view
        // switches to detail mode.
        string lockText = (string)data.get("LOCK_TEXT");
        if (!string.IsNullOrEmpty(lockText))
        {
            UI.ShowTopMessage(lockText);
            return;
        }

        int biographyID = (int)data.get("ID");
        mBiographyID = biographyID;

        // 重新显示界面
        ShowInfo(false, false);
    }

    // 回退按钮
    public void BackButton(NiceData data)
    {
        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
        if (buttonObj == null)
            return;

        // Removes leftover tweeners so repeated clicks do not stack rotations.
        UITweener[] tps = buttonObj.gameObject.GetComponents<UITweener>();
        foreach (UITweener tp in tps)
            UnityEngine.Object.Destroy(tp);

        // Two 0.05 s rotations: to -30 degrees and, after a 0.05 s delay, back to 0. When the
        // second ends, the angle is reset to 0 and the overview is shown.
        TweenRotation tr = buttonObj.gameObject.AddComponent<TweenRotation>();
        tr.from = Vector3.zero;
        tr.to = new Vector3(0f, 0f, -30f);
        tr.duration = 0.05f;
        tr.PlayForward();

        tr = buttonObj.gameObject.AddComponent<TweenRotation>();
        tr.to = Vector3.zero;
        tr.from = new Vector3(0f, 0f, -30f);
        tr.delay = 0.05f;
        tr.duration = 0.05f;

        tr.onFinished.Add(new EventDelegate(() =>
        {
            buttonObj.gameObject.transform.localEulerAngles = Vector3.zero;
            this.ShowInfo(true, false);
        }));

        tr.PlayForward();
    }

    // 难度等级按钮
    public void DifficultButton(NiceData data)
    {
        string lockText = (string)data.get("LOCK_TEXT");
        if (!string.IsNullOrEmpty(lockText))
        {
            UI.ShowTopMessage(lockText);
            return;
        }

        int difficult = (int)data.get("DIFFICULTY");
        eWaiZhuanDifficult aimType = (eWaiZhuanDifficult)difficult;

        // 相同
        if (aimType == meDifficultType)
            return;

        meDifficultType = aimType;

        // 显示单难度信息
        ShowSingleDifficultInfo();

        // 点击按钮赋值
        GameObject obj = data.getObject("BUTTON") as GameObject;
        ShowButtonSelectInfo(obj);
    }

    // 队伍按钮
    public void TroopButton(NiceData data)
    {
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eTroop))
            return;

        // A player already in a troop is refused with an error message.
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_IS_TEAM_MEMBER);
            return;
        }

        DataRecord record = data.getObject("TEAM_RECORD") as DataRecord;

        tWindow outWindow = UI.GetWindow("CreateTroopWindow");
        outWindow.set("TEAM_RECORD", record);

        // 打开新窗口
        outWindow.Open(true);

        // This window closes only if the troop window actually opened.
        if (outWindow.IsOpen())
            Close();
    }

    // 开始按钮
    public void StartButton(NiceData data)
    {
        ActivityDataEntry sActivityEntryData = null;
        List<ActivityDataEntry> activityList = new List<ActivityDataEntry>();
        int result = CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.WAIZHUAN, ref activityList);
        if (result != 0)
        {
            sActivityEntryData = activityList[0];
        }


        // Without an activity entry the start is ignored. BIO_DIFFICULT is the 1-based tier value.
        if (sActivityEntryData == null)
            return;

        NiceData dataTemp = new ExNiceData();
        dataTemp.set("BIO_ID", mBiographyID);

        int biographyDifficult = (int)meDifficultType;
        dataTemp.set("BIO_DIFFICULT", biographyDifficult);

        DailyActivity.OnCommonWinStartBattle(sActivityEntryData.mActivityId, sActivityEntryData, dataTemp);

    }
}
