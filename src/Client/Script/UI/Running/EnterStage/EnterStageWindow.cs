/*
 * Shows a popup for one stage, chosen by its stage table ID, and handles the actions that start
 * from it. Open reads the scene config record, and Refresh fills in the name, drops, first-clear
 * reward, star conditions, team button and sweep buttons from that record and the player's stage
 * data. Each button handler runs a chain of checks. When a check can be met by a purchase, it
 * takes a retry closure that calls the same handler again once the purchase succeeds. Network
 * responses then update the local stage data and refresh the labels and buttons. OnClose clears
 * the cached state so the next Open starts fresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;

// 进入关卡弹出窗口
public class EnterStageWindow : tWindow
{
    /// <summary>
    /// Set in Open from the boxed int parameter, and used as the key for every table lookup and
    /// network request in this window.
    /// </summary>
    int                 mCurStageIndex;                     // 当前打开的关卡表数据ID
    DataTable.DataRecord    mRecord;                            // 当前打开的关卡表数据
    /// <summary>
    /// Looked up in Refresh by stage ID and chapter. Many checks treat null as "skip this check"
    /// rather than failing.
    /// </summary>
    StageData           mStageData;                         // 当前玩家打开的关卡数据

    /// <summary>
    /// Read from global config on every Refresh. It is the item counted by HaveEnoughSweepCoupon.
    /// </summary>
    int                 mSweepCouponID;                     // 扫荡券的物品ID
    /// <summary>
    /// Diamond cost per coupon, so buying n coupons costs n times this value.
    /// </summary>
    int                 mSweepPrice;                        // 每张扫荡券的价格
    /// <summary>
    /// True only while a retry runs inside the power purchase callback. HaveEnoughPower skips its
    /// check during that time, and SweepsStageButton raises a zero power-based count to 5.
    /// </summary>
    bool                mbBuyPower;                         // 是否已经购买了体力
    /// <summary>
    /// The star count the player's current VIP level needs before sweeping is allowed. It comes
    /// from GetSweepNeedStar.
    /// </summary>
    int                 mSweepNeedStar;                     // 进行扫荡需要的星星数目
    //==================================================================
    // 窗口接口
    //==================================================================
    public override void Init()
    {
        // Each event name is tied to a handler by the method name as a string. Renaming a public
        // handler below without changing its string here breaks that button.
        Logic.EventCenter.StaticRegister("Button_enter_stage_button", new WindowEventFactory(this, "EnterStageButton"));
        Logic.EventCenter.StaticRegister("Button_join_troop_button", new WindowEventFactory(this, "JoinTroopButton"));
        Logic.EventCenter.StaticRegister("Button_add_surplus_count_button", new WindowEventFactory(this, "AddSurplusCountButton"));
        Logic.EventCenter.StaticRegister("Button_sweep_stage_button", new WindowEventFactory(this, "SweepStageButton"));
        Logic.EventCenter.StaticRegister("Button_sweeps_stage_button", new WindowEventFactory(this, "SweepsStageButton"));
        Logic.EventCenter.StaticRegister("Button_sweep_again_button", new WindowEventFactory(this, "SweepAgainButton"));
        Logic.EventCenter.StaticRegister("Button_sweeps_again_button", new WindowEventFactory(this, "SweepsAgainButton"));
    }   
    /// <summary>
    /// The param must be a boxed int stage ID, because the cast below throws for any other type.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("enter_stage_black_bg", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
        // Rebinds the close button on every Open, so the handler below always refers to this
        // window's current callback field.
        CloseWinButton();
        mCurStageIndex = (int)param;
        mRecord = DataCenter.mSceneConfig.GetRecord(mCurStageIndex);
        if (mRecord == null)
        {
            LOG.logError("SceneConfig DataRecord is null >>>" + mCurStageIndex);
            return;
        }
        
        // Refresh only runs when the scene record exists. A missing record leaves the window open
        // but unfilled.
        Refresh(param);
    }

    void CloseWinButton()
    { 
        UIButtonClose btnClose = GetComponent<UIButtonClose>("close_enter_stage_window");
        if (btnClose != null)
        { 
            // The close callback runs at most once and is cleared before Close. A later close does
            // not fire it again until some other window sets it anew.
            btnClose.mCloseHandle = () =>
            {
                if (mClickCloseCallBack != null)
                {
                    mClickCloseCallBack();
                    mClickCloseCallBack = null;
                }
                Close();
            };
        }
    }
    /// <summary>
    /// Resets every cached field and the TARGET_TYPE and TARGET_INDEX values. A stale target would
    /// otherwise be passed to SweepResultWindow by SweepSuccess after reopening.
    /// </summary>
    public override void OnClose()
    {
        mCurStageIndex = 0;
        mRecord = null;
        mStageData = null;

        mSweepCouponID = 0;
        mSweepPrice = 0;
        mbBuyPower = false;
        mSweepNeedStar = 0;

        set("TARGET_TYPE", 0);
        set("TARGET_INDEX",0);
    }
    /// <summary>
    /// Rebuilds every part of the window from mRecord and the player's data. It returns false
    /// without drawing the rest when the player has no stage data for this ID. mRecord must already
    /// be set by Open.
    /// </summary>
    public override bool Refresh(object param)
    {
        GameObject btnsObj = GetSub("buttons");
        SetAllLabels(GameCommon.FindObject(btnsObj, "sweep_stage_button"), GameCommon.Translate("扫荡"));
        SetAllLabels(GameCommon.FindObject(btnsObj, "sweeps_stage_button"), GameCommon.Translate("扫荡5次"));
        SetAllLabels(GameCommon.FindObject(btnsObj, "join_troop_button"), GameCommon.Translate("快速组队"));
        SetAllLabels(GameCommon.FindObject(btnsObj, "enter_stage_button"), GameCommon.Translate("开始战斗"));

        mSweepCouponID = (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_INDEX", "VALUE");
        mSweepPrice    = (int)DataCenter.mGlobalConfig.GetData("SAODANG_JUAN_BUY", "VALUE");
        // Must run before ShowSweepButtonState at the end, because HaveEnoughStar compares against
        // this value.
        mSweepNeedStar = GetSweepNeedStar();

        // 得到关卡数据相关的成员
        int chapter = (int)mRecord["ACT"];
        int stageOrder = (int)mRecord["STAGE_ORDER"];
        int stageNameIndex = (int)mRecord["NAME_INDEX"];
        // Looked up by ID together with chapter. The later checks and labels all read this object,
        // so it is replaced on every Refresh.
        mStageData = CharacterGameData.Self.mRoleStageData.GetDataByChapterAndIndex(mCurStageIndex, chapter);
        if (mStageData == null)
        {
            LOG.logError("mStageData is null >>>" + mCurStageIndex);
            return false;
        }
        

        // 显示关卡名字
        SetText("stage_name",
            string.Format("{0}-{1}  ",mStageData.GetShowChapter(),stageOrder) 
            + (string)DataCenter.mStringList.GetData(stageNameIndex, "DESCRIBE"));

        // 是否有掉落图标
        string dropResourceName = (string)mRecord["DES"];
        // The drop icon shows only while today's attempts remain and the record names a sprite in
        // DES. An empty DES hides it even when attempts remain.
        bool haveDropRes = mStageData.HaveSurplusCountToday() && !string.IsNullOrEmpty(dropResourceName);
        GameObject dorpIcon = GetSub("drop_icon");
        GameObjectExt.SetActiveBetter(dorpIcon, haveDropRes);

        if ( haveDropRes )
        {
            dorpIcon.GetComponent<UISprite>().spriteName = (string)mRecord["DES"];
        }

        // 需要的体力
        SetText("cost_vitality_text", GameCommon.Translate("消耗体力:"));
        SetText("cost_vitality", mStageData.mCostPower.ToString());

        // 显示限制等级
        SetText("limit_level_text", GameCommon.Translate("进入等级:"));
        SetText("limit_level", mRecord["OPEN_LEVEL"].ToString());

        // 显示剩余挑战次数
        SetText("surplus_count_text", GameCommon.Translate("剩余次数:"));
        // Writes "remaining/total" into surplus_count. This is done through a method so purchases
        // and sweeps can update just this label later.
        RefreshSurplusTimes();

        // 取得背景图的名字
        DataTable.DataRecord mapRecord = null;
        // Linear scan for the first stage map whose MAP_ID equals the chapter. Its INFO_BACKGROUND
        // texture becomes the center background.
        foreach (DataTable.DataRecord row in DataCenter.mStageMaps.GetAllRecord().Values)
        {
            if ((int)row["MAP_ID"] == chapter)
            {
                mapRecord = row;
                break;
            }
        }
        GetComponent<UITexture>("center_background").mainTexture = GameCommon.LoadTexture((string)mapRecord[ "INFO_BACKGROUND"], LOAD_MODE.RESOURCE);

        // 显示掉落奖励
        SetText("drop_text", GameCommon.Translate("关卡掉落"));
        // The grid shows exactly four drop slots, read from columns ITEM_TYPE_1..4 and ITEM_1..4.
        int maxSize = 4;
        string itemTypeBeginString = "ITEM_TYPE_";
        string itemBeginString = "ITEM_";
        string firstAwardTypeKey = "FIRSTAW_TYPE_F_1";
        string firstAwardIndexKey = "FIRSTAW_INDEX_F_1";
        string firstAwardNumKey = "FIRSTAW_NUM_F_1";
        // Occupation 2 reads the WIZARD_ item columns and the _W_ first-award columns, and every
        // other occupation reads the plain and _F_ columns. For example, slot 2 reads
        // WIZARD_ITEM_TYPE_2 for occupation 2 and ITEM_TYPE_2 otherwise.
        if ( CharacterGameData.Self.mRoleBaseData.mOccupation == 2 )
        {
            itemTypeBeginString = "WIZARD_ITEM_TYPE_";
            itemBeginString = "WIZARD_ITEM_";
            firstAwardTypeKey = "FIRSTAW_TYPE_W_1";
            firstAwardIndexKey = "FIRSTAW_INDEX_W_1";
            firstAwardNumKey = "FIRSTAW_NUM_W_1";
        }
        
        UIGrid gridDrop = GetComponent<UIGrid>("drop_grid");
        gridDrop.MaxCount = maxSize;
        // Indexes the child list directly up to maxSize, so the drop_grid prefab must hold at
        // least four children.
        List<Transform> dropList = gridDrop.GetChildList();
        for (int dropIndex = 0; dropIndex < maxSize; ++dropIndex)
        {
            GameObject dropObj = dropList[dropIndex].gameObject;
            int dropType = (int)mRecord[itemTypeBeginString + (dropIndex + 1).ToString()];
            GameCommon.SetUIVisiable(dropObj, "info", dropType != 0);
            // A type of 0 marks an empty slot. Its "info" child is hidden and the icon and tips
            // data keep whatever the slot held before.
            if (dropType == 0)
            {
                continue;
            }
            int dropIndexx = (int)mRecord[itemBeginString + (dropIndex + 1).ToString()];
            UICommon.SetResSprite(dropObj, "item_icon", dropType, dropIndexx);
            // The tips button stores TYPE and INDEX so that tapping it can show the item's
            // details.
            GameCommon.GetButtonData(dropObj, "small_tips_button").set("TYPE", dropType);
            GameCommon.GetButtonData(dropObj, "small_tips_button").set("INDEX", dropIndexx);

            // Drop slots pass -1 as the count, while the first-award slot passes its real count.
            UICommon.SetResFrameSprite(dropObj, "frame_icon", dropType, dropIndexx, -1);
        }

        // 显示是否有首胜奖励
        GameObject firstAwardObj = GetSub("first_award_info");
        int firstAwardType = (int)mRecord[firstAwardTypeKey];
        // The first-clear reward shows only while the stage has no stars, meaning it was never
        // cleared, and the record defines a reward type.
        bool noStar = mStageData.mStar == 0;
        GameCommon.SetUIVisiable(firstAwardObj, noStar && firstAwardType != 0, "info");
        if (noStar && firstAwardType != 0)
        {
            int firstAwardIndex = (int)mRecord[firstAwardIndexKey];
            int firstAwardNum = (int)mRecord[firstAwardNumKey];
            UICommon.SetResSprite(firstAwardObj, "item_icon", firstAwardType, firstAwardIndex);
            GameCommon.GetButtonData(firstAwardObj, "small_tips_button").set("TYPE", firstAwardType);
            GameCommon.GetButtonData(firstAwardObj, "small_tips_button").set("INDEX", firstAwardIndex);
            GameCommon.SetUIText(firstAwardObj, "num", firstAwardNum.ToString());

            UICommon.SetResFrameSprite(firstAwardObj, "frame_icon", firstAwardType, firstAwardIndex, firstAwardNum);
        }
        
        // 显示 通关条件
        SetText("condition_text", GameCommon.Translate("通关条件"));
        int stageType = (int)mRecord["TYPE"];
        int maxStarNum = 3;
        string showTextKeyName = "SHOW_TEXT_";
        // A missing star record is only logged. The loop then shows empty condition text but still
        // draws the star states.
        DataTable.DataRecord stageStarConditonRecord = DataCenter.mStageStar.GetRecord(mCurStageIndex);
        if (stageStarConditonRecord == null)
        {
            LOG.logError("StageStar DataRecord is null >>>" + mCurStageIndex);
        }

        UIGrid gridCondition = GetComponent<UIGrid>("condition_grid");
        gridCondition.MaxCount = maxStarNum;
        List<Transform> conditionList = gridCondition.GetChildList();
        // Rows are filled in reverse order. With three stars, row 0 shows SHOW_TEXT_3 and
        // mHadStarList[2], and row 2 shows SHOW_TEXT_1 and mHadStarList[0]. An index past the end
        // of mHadStarList counts as not earned.
        for (int ConditionIndex = 0; ConditionIndex < maxStarNum; ++ConditionIndex)
        {
            GameObject dropObj = conditionList[ConditionIndex].gameObject;
            string showText = string.Empty;
            if (stageStarConditonRecord != null)
            {
                showText = (string)stageStarConditonRecord[showTextKeyName + (maxStarNum - ConditionIndex).ToString()];
            }
            bool haveGetStar = false;
            if (maxStarNum - 1 - ConditionIndex < mStageData.mHadStarList.Count)
            {
                haveGetStar = mStageData.mHadStarList[maxStarNum - 1 - ConditionIndex];
            }
            
            GameCommon.SetUIVisiable(dropObj, haveGetStar, "had_star");
            GameCommon.SetUIVisiable(dropObj, !haveGetStar, "no_had_star");
            // The color prefix is prepended to the condition text, so earned conditions read in
            // the first color and unearned ones in the second.
            string textValue = haveGetStar ? GameCommon.GetStrColorByRGB(250, 195, 60) : GameCommon.GetStrColorByRGB(210, 210, 255);        // 这是yellow 和 奶白的颜色
            GameCommon.SetUIText(dropObj, "text", textValue + showText);
        }

        // 查看需要的队伍,是否有队伍 的话添加界面
        eStageType sType = mStageData.GetStageType();
        // The troop type follows the stage type: elite and hero stages map to their own types, and
        // everything else uses the normal stage type.
        eTroopType troopType = eTroopType.eStage;
        if (sType == eStageType.eElite)
        {
            troopType = eTroopType.eEliteStage;
        }
        else if (sType == eStageType.eHero)
        {
            troopType = eTroopType.eHeroStage;
        }
        DataTable.DataRecord teamRecordCanJoin;
        // The join button shows only when a matching team record exists. That record is stored on
        // the button only while the troop function is open, and the button is purple then, gray
        // otherwise.
        bool foundTeamRecord = UICommon.HaveThisTeamType(out teamRecordCanJoin,troopType,mCurStageIndex);
        GameObject buttonJoinTroop  = GetSub("join_troop_button");
        GameObjectExt.SetActiveBetter(buttonJoinTroop, foundTeamRecord);
        if ( foundTeamRecord)
        {
            eButtonLabelOutlineColor buttonType = eButtonLabelOutlineColor.eGray;
            if (OpenFunction.FunctionIsOpen(eFunctionIndex.eTroop))
            {
                GameCommon.GetButtonData(buttonJoinTroop).set("TEAM_RECORD", teamRecordCanJoin);
                buttonType = eButtonLabelOutlineColor.ePurple;
            }

            UICommon.SetButtonInfo(buttonJoinTroop, buttonType);
        }

        // Runs last because it needs mStageData and mSweepNeedStar, which are both set above.
        ShowSweepButtonState();
        return true;
    }

    /// <summary>
    /// Called when a function-gated button's color is applied. For the two sweep buttons it turns a
    /// non-gray color gray when the stage cannot be swept, stars are short, or the VIP level is
    /// below the single or five-sweep minimum.
    /// </summary>
    public override void OpenFuncSetButtonInfo(GameObject buttonObj, eButtonLabelOutlineColor type)
    {
        if (type != eButtonLabelOutlineColor.eGray)
        {
            if (buttonObj.name == "sweep_stage_button" || buttonObj.name == "sweeps_stage_button")
            {
                // With mStageData null the star check is skipped, so only the VIP conditions can
                // gray the button.
                if (mStageData != null && (!CanSweep() || !HaveEnoughStar()))
                {
                    type = eButtonLabelOutlineColor.eGray;
                }
                else if (buttonObj.name == "sweeps_stage_button" && CharacterGameData.Self.mRoleBaseData.mVipLevel < GetMinVipForFiveSweep())
                {
                    type = eButtonLabelOutlineColor.eGray;
                }
                else if (buttonObj.name == "sweep_stage_button" && CharacterGameData.Self.mRoleBaseData.mVipLevel < GetMinVipForSingleSweep())
                {
                    type = eButtonLabelOutlineColor.eGray;
                }
            }
        }
        base.OpenFuncSetButtonInfo(buttonObj, type);
    }

    /// <summary>
    /// Returns SWEEP_STAR from the first VIP record whose VIP_LEVEL equals the player's level, or 1
    /// when no record matches.
    /// </summary>
    int GetSweepNeedStar()
    {
        foreach (DataTable.DataRecord  VIPRecord in DataCenter.mVIPConfig.GetAllRecord().Values )
        {
            if ((int)VIPRecord["VIP_LEVEL"] == CharacterGameData.Self.mRoleBaseData.mVipLevel )
            {
                return (int)VIPRecord["SWEEP_STAR"];
            }
        }
        return 1;
    }

    bool HaveEnoughStar()
    { 
        return mStageData.mStar >= mSweepNeedStar;
    }

    /// <summary>
    /// Returns the lowest VIP_LEVEL whose record enables CONTINUOUS_SWEEP. It starts from the
    /// player's max VIP level, so that level is returned when no record enables it. For example, if
    /// only levels 4 and 6 enable it, the result is 4.
    /// </summary>
    int GetMinVipForFiveSweep()
    { 
        int minVip = CharacterGameData.Self.mRoleBaseData.mVipMaxLevel;
        foreach (DataTable.DataRecord VipRecord in DataCenter.mVIPConfig.GetAllRecord().Values )
        { 
            if ( (bool)VipRecord[ "CONTINUOUS_SWEEP" ] )
            {
                minVip = Math.Min(minVip, (int)VipRecord[ "VIP_LEVEL" ] );
            }
        
        }
        return minVip;
    }

    /// <summary>
    /// Returns -1 when there is no record or the stage is neither final nor mysterious. A VIP level
    /// of zero or more then passes the later comparisons, so plain stages have no VIP gate.
    /// </summary>
    int GetMinVipForSingleSweep()
    {
        if ( mRecord == null  )
        { 
            return -1;
        }

        bool isFinal = (bool)mRecord[ "IS_FINAL" ];
        bool isMysterious = mStageData.mbMysterious;
        if (!isFinal && !isMysterious )
        { 
            return -1;
        }

        int minVip = CharacterGameData.Self.mRoleBaseData.mVipMaxLevel;
        foreach (DataTable.DataRecord VipRecord in DataCenter.mVIPConfig.GetAllRecord().Values)
        {
            bool VipFinal = (bool)VipRecord["SWEEP_FINAL"];
            bool VipMysterious = (bool)VipRecord["SWEEP_MYSTERIOUS"];
            // A VIP record qualifies when it unlocks sweeping for a kind the stage actually has. A
            // stage that is both final and mysterious qualifies on either flag.
            if ((VipFinal && isFinal) || (VipMysterious && isMysterious))
            { 
                minVip = Math.Min(minVip, (int)VipRecord[ "VIP_LEVEL" ] );
            }
        
        }

        return minVip;
    }

    bool CanSweep()
    {
        if ( mRecord != null)
        {
            bool canSweep = (bool)mRecord["SWEEP_ABLE"];
            return canSweep;
        }
        return false;
    }

    /// <summary>
    /// Sets the colors of both sweep buttons. Each turns yellow only when its function is open, the
    /// stage is sweepable, enough stars are held and the VIP level is high enough. The lock icon
    /// shows whenever the stage itself is not sweepable.
    /// </summary>
    void ShowSweepButtonState()
    {
        bool canSweep = CanSweep();
        // With no stage data both buttons stay gray, because HaveEnoughStar would read mStageData.
        bool canBtnClick = mStageData != null ? canSweep && HaveEnoughStar() : false;

        eButtonLabelOutlineColor type = eButtonLabelOutlineColor.eGray;
        if (OpenFunction.FunctionIsOpen(eFunctionIndex.eStageSweep) &&
            canBtnClick )
        {
            type = eButtonLabelOutlineColor.eYellow;
        }

        GameObject sweepButtonObj = GetSub("sweep_stage_button");
        bool okVip = CharacterGameData.Self.mRoleBaseData.mVipLevel >= GetMinVipForSingleSweep();
        if (!okVip)
        {
            type = eButtonLabelOutlineColor.eGray;
        }
        UICommon.SetButtonInfo(sweepButtonObj, type);
        GameCommon.SetUIVisiable(sweepButtonObj, !canSweep, "lock_icon");
        // Reset to gray before the five-sweep button is evaluated, so the single button's result
        // does not carry over.
        type = eButtonLabelOutlineColor.eGray;
        okVip = CharacterGameData.Self.mRoleBaseData.mVipLevel >= GetMinVipForFiveSweep();
        if (OpenFunction.FunctionIsOpen(eFunctionIndex.eStageSweeps) &&
            canBtnClick && okVip )
        {
            type = eButtonLabelOutlineColor.eYellow;
        }
        sweepButtonObj = GetSub("sweeps_stage_button");
        UICommon.SetButtonInfo(sweepButtonObj, type);
        GameCommon.SetUIVisiable(sweepButtonObj, !canSweep, "lock_icon");
    }

    /// <summary>
    /// Checks the rules that no purchase can fix and shows a message for the first one that fails.
    /// Sweeps check sweepability, stars and VIP level, while entering checks team size and
    /// leadership. Both paths end with the level check.
    /// </summary>
    bool CanEnterStageWithMessage(bool isSweep,bool bFive = false)
    {
        if (isSweep)
        {
            if (!CanSweep())
            {
                UI.ShowTopMessage(GameCommon.Translate("特殊关卡不能扫荡"));
                return false;
            }

            if (!HaveEnoughStar())
            {
                UI.ShowTopMessage(string.Format(GameCommon.Translate("关卡{0}星后才可以扫荡"), mSweepNeedStar));
                return false;
            }

            if (bFive)
            {
                int vip = GetMinVipForFiveSweep();
                if (CharacterGameData.Self.mRoleBaseData.mVipLevel < vip)
                {
                    string str = string.Format(GameCommon.Translate("VIP{0}即可开启五连扫功能,还有专属时装赠送。快来提升VIP等级吧！"), vip);
                    // "Recharge" opens the VIP recharge window. When that window closes, the sweep
                    // buttons are re-evaluated if this window is still open, since the VIP level
                    // may have risen.
                    UI.OpenMessageWindow(str, GameCommon.Translate("去充值"), GameCommon.Translate("取消"), (bool isOk) =>
                    {
                        if (isOk)
                        {
                            tWindow window = UICommon.OpenWindowByName("VIPRechargeWindow");
                            if (window != null)
                            {
                                window.mClickCloseCallBack = () =>
                                {
                                    if (IsOpen())
                                        ShowSweepButtonState();
                                };
                            }
                        }
                    });
                    return false;
                }
            }
            else
            { 
                int vip = GetMinVipForSingleSweep();
                if ( CharacterGameData.Self.mRoleBaseData.mVipLevel < vip)
                { 
                    string type = string.Empty;
                    if (mStageData != null && mStageData.mbMysterious)
                    {
                        type = GameCommon.Translate("神秘关卡");
                    }
                    else if ( mRecord != null && (bool)mRecord[ "IS_FINAL" ]  )
                    {
                        type = GameCommon.Translate("BOSS关卡");
                    }

                    string str = string.Format(GameCommon.Translate("VIP{0}即可开启{1}扫荡功能。快来提升VIP等级吧！"), vip, type);
                    UI.OpenMessageWindow(str, GameCommon.Translate("去充值"), GameCommon.Translate("取消"), (bool isOk) =>
                    {
                        if (isOk)
                        {
                            tWindow window = UICommon.OpenWindowByName("VIPRechargeWindow");
                            if (window != null)
                            {
                                window.mClickCloseCallBack = () =>
                                {
                                    if (IsOpen())
                                        ShowSweepButtonState();
                                };
                            }
                        }
                    });
                    return false;
                }
            }
        }
        else
        {
            // Team rules apply only when the player is in a troop. A solo player skips straight to
            // the level check.
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop()&& mRecord!= null)
            {
                int teamCountMin = (int)mRecord["TEAM_NUM_MIN"];
                int teamCountMax = (int)mRecord["TEAM_NUM_MAX"];
                int thisTeamCount = CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
                if (thisTeamCount > teamCountMax)
                {
                    // A stage whose maximum team size is 1 gets the "not a team stage" message
                    // instead of "too many people".
                    if (teamCountMax == 1)
                    {
                        UI.ShowTopMessage(ERROR_CODE.ERROR_NOT_TEAM_STAGE);
                    }
                    else
                    {
                        UI.ShowTopMessage(ERROR_CODE.ERROR_PEPOLE_COUNT_TOO_BIG);
                    }
                    return false;
                }
                else if (thisTeamCount < teamCountMin)
                {
                    UI.ShowTopMessage(ERROR_CODE.ERROR_PEPOLE_COUNT_TOO_SMALL);
                    return false;
                }

                // Only the troop leader may start a stage for the team.
                if (!CharacterGameData.Self.mRoleTroopData.mbIsLeader)
                {
                    UI.ShowTopMessage(ERROR_CODE.ERROR_SCENE_LEADER_ONLY);
                    return false;
                }
            }
        }

        // Shared by both paths. It is skipped when stage data is missing.
        if (mStageData != null && !mStageData.HaveEnoughLevel())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows the remaining count out of NUM_CLEAR, for example "2/5". It only logs when the record
    /// or stage data is missing.
    /// </summary>
    void RefreshSurplusTimes()
    {
        if (mRecord == null)
        {
            LOG.logError("DataRecord is null");
            return;
        }

        if (mStageData == null)
        {
            LOG.logError("StageData is null");
            return;
        }
        
        int testCount = (int)mRecord["NUM_CLEAR"];
        SetText("surplus_count", string.Format("{0}/{1}", mStageData.GetSurplusCount(), testCount)); 
    }

    /// <summary>
    /// Asks for confirmation at the configured price and checks diamonds locally before sending the
    /// request. On RESULT 1 it stores the returned EXTRA_CLEAR_COUNT in local stage data, updates
    /// the label and then runs the success action.
    /// </summary>
    void RequestBuySurplusCount(string text, Action successAciton)
    {   
        int price = (int)DataCenter.mGlobalConfig.GetData("STAGE_PURPLUS_COUNT_PRICE", "VALUE");
        UI.OpenMessageWithSpriteWindow(text, 1, 0, price, (bool isOk) =>
        {
            if (!isOk)
            {
                return;
            }
            if ( CharacterGameData.Self.mRoleBaseData.mDiamond >= price)
            {
                NetRequest buyReq = Net.Start("CS_RequestBuyExtraClearCount") as NetRequest;
                buyReq["SCENE_INDEX"] = mCurStageIndex;
                buyReq.Start(delegate(tEvent buyResp)
                {
                    int retcode = (int)buyResp["RESULT"];
                    if (retcode == 1)
                    {
                        int extraClearCount = (int)buyResp.get("EXTRA_CLEAR_COUNT");
                        CharacterGameData.Self.mRoleStageData.BuyPurplusCountSuccess(mCurStageIndex, extraClearCount);
                        RefreshSurplusTimes();
                        if (successAciton != null)
                        {
                            successAciton();
                        }
                    }
                    else
                    {
                        // Any result other than 1 is shown as an error code, and the success
                        // action is not run.
                        UI.ShowTopMessage((ERROR_CODE)retcode);
                    }
                });
            }
            else
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
                return;
            }
        });
    }

    /// <summary>
    /// Returns false whenever today's attempts are used up, even while a purchase is being offered.
    /// The purchase's success action is what continues the original action.
    /// </summary>
    bool HaveEnoughCountWithMessage(Action successAciton)
    {
        if (mStageData != null && !mStageData.HaveSurplusCountToday())
        {
            if (!(bool)mRecord["CAN_BUY_ACCESS_QUOTA"])
            {
                UI.ShowTopMessage(GameCommon.Translate("今日次数已用完,且此关卡不能购买次数"));
            }
            else if (mStageData.CanBuyClearCount())
            {
                string text = GameCommon.Translate("没有足够的关卡通关次数,购买该关卡5次通关次数需要消耗");
                RequestBuySurplusCount(text, successAciton);
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("今日次数已用完, 且购买次数也已用完"));
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when power covers the stage cost, when the cost is 0, or when mbBuyPower is
    /// set. When power is short it returns false, and the purchase is offered only if
    /// StageInfoWindow is open.
    /// </summary>
    bool HaveEnoughPower(Action successAction)
    {
        if (mbBuyPower)
        {
            return true;
        }

        int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower();
        if (mStageData != null && mStageData.mCostPower != 0 && nowPower < mStageData.mCostPower)
        {
            // Today's purchase number is the count bought so far plus one, and it also sets the
            // amount of power named in the prompt.
            int buyTimes = CharacterGameData.Self.mRoleBaseData.mPowerBuyCount + 1;
            string text = string.Format(GameCommon.Translate("体力不足,今天第{0}次购买体力,购买{1}体力需要消耗"), buyTimes, GameCommon.GetPhyPowerBuyInBuyCount(buyTimes));
            string wouldText = GameCommon.Translate("体力不足,且今日购买次数已用完。");

            StageInfoWindow win = UI.GetWindow("StageInfoWindow") as StageInfoWindow;
            if (win != null && win.IsOpen())
            {
                // Sets the flag around the retry so the retried handler passes this check once.
                // The flag is cleared right after, so later clicks check power again.
                Action noAction = () =>
                {
                    mbBuyPower = true;
                    if (successAction != null)
                    {
                        successAction();
                    }
                    mbBuyPower = false;
                };
                win.RequestBuyPhyPower(text, wouldText, noAction);
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Buys exactly needCount coupons at mSweepPrice each. For example, 3 coupons at 20 cost 60
    /// diamonds. The success action runs only after the server confirms with RESULT 1.
    /// </summary>
    void RequsetBuySweepCoupon(int needCount,Action successAction)
    {
        string text = string.Format(GameCommon.Translate("完成本次扫荡还缺少{0}张扫荡券是否直接购买?"), needCount);
        UI.OpenMessageWithSpriteWindow(text, 1, 0, needCount * mSweepPrice, (bool isOk) =>
        {
            if (!isOk)
            {
                return;
            }
            if (CharacterGameData.Self.mRoleBaseData.mDiamond >= needCount * mSweepPrice)
            {
                NetRequest req = Net.Start("CS_RequestBuySaoDangJuan") as NetRequest;
                req.set("NUM", needCount);
                req.Start(delegate(tEvent buyResp)
                {
                    int retcodeBuy = (int)buyResp["RESULT"];
                    if (retcodeBuy == 1)
                    {
                        if (successAction != null)
                        {
                            successAction();
                        }
                    }
                    else
                    {
                        UI.ShowTopMessage((ERROR_CODE)retcodeBuy);
                    }
                });
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("钻石不足"));
            }
        });
    }

    /// <summary>
    /// Buys only the shortfall. Holding 2 when 5 are needed asks to buy 3, and this returns false
    /// so the caller stops until the purchase's retry runs.
    /// </summary>
    bool HaveEnoughSweepCoupon(int count,Action successAction)
    {
        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(mSweepCouponID);
        if (haveCount < count)
        {
            RequsetBuySweepCoupon(count - haveCount,successAction);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when the response is a failure and has been handled. For result code 221 it
    /// buys the NEED count of coupons and then resends the same sweep request. Any other code is
    /// shown with NEED as its parameter.
    /// </summary>
    bool SweepFail(Logic.tEvent resp,bool bFive)
    { 
        int retcode = (int)resp["RESULT"];
        if (retcode != 1)
        {
            int needCount = (int)resp["NEED"];
            if (retcode == 221 )
            {
                RequsetBuySweepCoupon(needCount,() =>
                {
                    NetRequest req = Net.Start("CS_RequestSaoDang") as NetRequest;
                    req.set("IS_FIVE", bFive ? 1 : 0);
                    req.set("SCENE_ID", mCurStageIndex);
                    req.Start(delegate(tEvent lhs)
                    {
                        if (SweepFail(lhs, false))
                        {
                            return;
                        }

                        // A five-sweep takes its count from COUNT in the response, and a single
                        // sweep counts as 1.
                        int times = bFive ? (int)lhs["COUNT"] : 1;
                        SweepSuccess(times, lhs);
                    });
                });
            }
            else
            {
                UI.ShowTopMessage((ERROR_CODE)retcode, needCount.ToString());
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Records the sweeps in local stage data, refreshes the count label and the sweep buttons,
    /// then opens SweepResultWindow with the response and CUR_SCENE added.
    /// </summary>
    void SweepSuccess(int times, Logic.tEvent resp)
    { 
        CharacterGameData.Self.mRoleStageData.SweepStageSuccess(mCurStageIndex, times);

        RefreshSurplusTimes();
        ShowSweepButtonState();

        tWindow win = UI.GetWindow("SweepResultWindow");
        if (win != null)
        {
            int nowTargetType;
            int nowTargetIndex;
            // The target is forwarded only when both values can be read and both are nonzero.
            // OnClose resets them to 0, which counts as no target.
            if ( get("TARGET_TYPE",out nowTargetType) &&  get("TARGET_INDEX",out nowTargetIndex) && nowTargetType != 0 && nowTargetIndex != 0 )
            { 
                win.set("TARGET_TYPE", nowTargetType);
                win.set("TARGET_INDEX", nowTargetIndex);
            }
            resp.set("CUR_SCENE", mCurStageIndex);
            win.Open(resp);
        }
    }
    //==================================================================
    // 窗口响应事件
    //==================================================================
    public void EnterStageButton(NiceData data)
    {
        // The checks run from cheapest to costliest. Each retry closure calls this handler again
        // with null, which works because the handler never reads data.
        if ( !CanEnterStageWithMessage(false,false))
        {
            return;
        }
        if (!HaveEnoughCountWithMessage(() =>
            {
                EnterStageButton(null);
            }))
        {
            return;
        }
        if (!HaveEnoughPower(() =>
        {
            EnterStageButton(null);
        }))
        {
            return;
        }
        PlaySound();
        // The loading window opens before the enter request is sent, and the request has no
        // response callback here.
        UI.OpenWindow("LoadingWindow", mCurStageIndex);

        tEvent req = Net.StartEvent("CS_RequestEnterStage");
        req["SCENE_INDEX"] = mCurStageIndex;
        req.Start();
    }


    void PlaySound()
    {
        // The sound ID comes from the StartBattle entry in global config.
        int buttonEffID = (int)DataCenter.mGlobalConfig.GetData("StartBattle", "VALUE");
        Sound.PlayAudioInMainCamera(buttonEffID, "_StartBattle", 0f, true);
    }
    /// <summary>
    /// Needs the TEAM_RECORD that Refresh stores on the button, and that is set only while the
    /// troop function is open. Players already in a troop are refused.
    /// </summary>
    public void JoinTroopButton(NiceData data)
    {
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eTroop))
        { 
            return;
        }

        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_IS_TEAM_MEMBER);
            return;
        }
        DataTable.DataRecord stageRecord = data.getObject("TEAM_RECORD") as DataTable.DataRecord;
        
        // The close, the StageInfoWindow close and the CreateTroopWindow open all wait until the
        // scale-out animation finishes.
        PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(() =>
        {
            Close();
            UI.CloseWindow("StageInfoWindow", true);
            tWindow win = UI.GetWindow("CreateTroopWindow");
            win.set("TEAM_RECORD", stageRecord);
            win.Open(true);
        }));
    }
    
    /// <summary>
    /// Sends a single sweep once the function, rule, count, power and coupon checks pass. Each
    /// check that offers a purchase retries this handler after it succeeds.
    /// </summary>
    public void SweepStageButton(NiceData data)
    {
        // 没有扫荡功能
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eStageSweep))
        {
            return;
        }
        
        if (!CanEnterStageWithMessage(true,false))
        {
            return;
        }
        if (!HaveEnoughCountWithMessage(() =>
        {
            SweepStageButton(null);
        }))
        {
            return;
        }
        if (!HaveEnoughPower(() =>
        {
            SweepStageButton(null);
        }))
        {
            return;
        }
        if (!HaveEnoughSweepCoupon(1, () =>
        {
            SweepStageButton(null);
        }))
        {
            return;
        }

        // 扫荡一次
        NetRequest req = Net.Start("CS_RequestSaoDang") as NetRequest;
        req.set("IS_FIVE", 0);
        req.set("SCENE_ID",mCurStageIndex);
        req.Start(delegate(tEvent resp)
        {
            if (SweepFail(resp, false))
            {
                return;
            }

            SweepSuccess(1, resp);
        });
    }

    public void SweepsStageButton(NiceData data)
    {
        // 没有扫荡5次的功能
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eStageSweeps))
        {
            return;
        }
        
        if (!CanEnterStageWithMessage(true,true))
        {
            return;
        }
        if (!HaveEnoughCountWithMessage(() =>
        {
            SweepsStageButton(null);
        }))
        {
            return;
        }
        if (!HaveEnoughPower(() =>
        {
            SweepsStageButton(null);
        }))
        {
            return;
        }
        if (mStageData == null)
        {
            LOG.logError("StageData is null");
            return;
        }

        // 计算最多能扫几次
        int stageSurplusCount = mStageData.GetSurplusCount();          //每天的总次数 一个关卡次数,并不是体力,当日体力用完再购买体力还可以继续消费
        int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower();
        int stagePowerCount = int.MaxValue;
        if (mStageData.mCostPower != 0)
        {
            // Integer division. For example, 40 power at a cost of 12 allows 3 runs.
            stagePowerCount = nowPower / mStageData.mCostPower;         //当前体力下可以推几次该关卡
        }
        else
        {
            LOG.logError("StageData CostPower is 0 >>>> " + mStageData.mIndex);
        }

        // During a retry after buying power, a count of 0 becomes 5 so the purchase does not end
        // up in a zero-coupon sweep.
        if (mbBuyPower && stagePowerCount == 0)
        {
            stagePowerCount = 5;
        }
        // For example, with 3 attempts left and power for 3 runs, this is min(5, 3, 3) = 3, so 3
        // coupons are needed. The server still reports the actual number done in COUNT.
        int sweepCount = Mathf.Min(5, stageSurplusCount, stagePowerCount);    //当前体力下可扫荡的次数 这三者中最少的一个值
        if (!HaveEnoughSweepCoupon(sweepCount, () =>
        {
            SweepsStageButton(null);
        }))
        {
            return;
        }

        // 扫荡5次
        NetRequest req = Net.Start("CS_RequestSaoDang") as NetRequest;
        req.set("IS_FIVE", 1);
        req.set("SCENE_ID", mCurStageIndex);
        req.Start(delegate(tEvent resp)
        {
            if (SweepFail(resp, true))
            {
                return;
            }

            
            int times = (int)resp["COUNT"];
            SweepSuccess(times, resp);
        });
    }

    /// <summary>
    /// Closes the result window first, then runs the normal single-sweep handler with all its
    /// checks.
    /// </summary>
    public void SweepAgainButton(NiceData data)
    {
        UI.CloseWindow("SweepResultWindow", true);

        SweepStageButton(data);
    }

    /// <summary>
    /// Closes the result window first, then runs the normal five-sweep handler with all its checks.
    /// </summary>
    public  void SweepsAgainButton(NiceData data)
    {
        UI.CloseWindow("SweepResultWindow", true);

        SweepsStageButton(data);
    }


    /// <summary>
    /// Buys extra attempts directly, for stages whose record allows it and only while the stage
    /// data still allows a purchase. Success is shown as a message after the count label updates.
    /// </summary>
    public void AddSurplusCountButton(NiceData data)
    {
        if (mStageData == null)
        {
            return;
        }

        if ( !(bool)mRecord["CAN_BUY_ACCESS_QUOTA"] )
        {
            UI.ShowTopMessage(GameCommon.Translate("此关卡不能购买次数"));
            return;
        }

        if (!mStageData.CanBuyClearCount())
        {
            UI.ShowTopMessage(GameCommon.Translate("每个角色每日每个关卡仅可购买一次,你已购买过了"));
            return;
        }
        string text = GameCommon.Translate("购买该关卡5次通关次数需要消耗");
        RequestBuySurplusCount(text, () =>
        {
            UI.ShowTopMessage(GameCommon.Translate("购买成功"));
        });
    }
}
