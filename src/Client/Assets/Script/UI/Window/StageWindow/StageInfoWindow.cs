/*
 * Shows a stage-selection map one chapter at a time for three stage types (common, elite, hero),
 * lets the player move between chapters, and handles clicks on stages, stage chests, chapter star
 * rewards and stamina buying. OnOpen resets the per-open fields and calls Refresh, which picks the
 * chapter from a pending task stage, a target stage, the player's current stage or the highest
 * unlocked chapter, then runs SetPosChapter, ShowChapterInfo and ShowTreasureAwardInfo in that
 * order. ShowChapterInfo ends in ResetAnimationAndTween, which starts a repeating
 * UIPanelClipOffset update that slides the panel in and calls ShowStageInfo once the slide
 * finishes. ShowStageInfo builds the stage nodes of the chapter container and plays an unlock
 * animation for stages queued through AddNewUnlock. mCurChapter, mPosChapter and meStageType are
 * shared by all of these and must stay consistent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DataTable;
using Logic;

public class StageInfoWindow : tWindow
{
    /// <summary>
    /// Absolute chapter id, used as the MAP_ID in the stage map table, for GetStageListByChapter
    /// and in comparisons against the StageDefine begin indices.
    /// </summary>
    int mCurChapter;
    /// <summary>
    /// One-based position of mCurChapter within its stage type. It picks the "stages_chapter_N"
    /// container and the "point_N" node prefix.
    /// </summary>
    int mPosChapter;
    /// <summary>
    /// Stage id taken from a task request. ShowStageInfo shows the task prompt effect on the node
    /// with this index.
    /// </summary>
    int mCurTaskStage;
    /// <summary>
    /// Length of the panel slide-in in seconds. UIPanelClipOffset divides by it to get the per-step
    /// distance.
    /// </summary>
    float mAnimationTime;
    string mStageParentName = string.Empty;
    GameObject mReelObj;
    UIPanel mCenterPanel;
    /// <summary>
    /// Handle of the repeating slide update. It is finished when the slide reaches zero or the
    /// window closes.
    /// </summary>
    Logic.tEvent mUpdateEvent;
    /// <summary>
    /// Set through UnlockNewChapter. While true, Refresh skips the current-stage chapter and opens
    /// the highest unlocked chapter. Only OnClose clears it.
    /// </summary>
    bool mbUnlockNewChapter;
    /// <summary>
    /// Stages queued by AddNewUnlock. ShowStageInfo animates each one on its next pass and removes
    /// it when that animation ends.
    /// </summary>
    List<StageData> mNewUnlockStageList = new List<StageData>();

    /// <summary>
    /// Current stage type. OnOpen and OnClose leave it alone, which lets the type buttons set it
    /// first and then call OnOpen to rebuild under the new type.
    /// </summary>
    eStageType meStageType = eStageType.eCommon;

    /// <summary>
    /// Pairs each button event name with the name of a handler method on this window. The names
    /// given here match the public handlers further down, so renaming a handler means changing its
    /// string here too.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_stage_head_background_button", new WindowEventFactory(this, "StageHeadBackgroundButton"));
        EventCenter.StaticRegister("Button_left_chapter_button", new WindowEventFactory(this, "LeftRightChapterButton"));
        EventCenter.StaticRegister("Button_right_chapter_button", new WindowEventFactory(this, "LeftRightChapterButton"));
        EventCenter.StaticRegister("Button_chapter_treasure_button", new WindowEventFactory(this, "ChapterTreasureButton"));
        EventCenter.StaticRegister("Button_ui_stage_monster", new WindowEventFactory(this, "StageMonsterPlay"));
        EventCenter.StaticRegister("Button_stage_treasure_button", new WindowEventFactory(this, "StageTreasureButton"));
        EventCenter.StaticRegister("Button_add_vitality_button", new WindowEventFactory(this, "AddVitalityButton"));
        EventCenter.StaticRegister("Button_common_stage_button", new WindowEventFactory(this, "CommonStageButton"));
        EventCenter.StaticRegister("Button_elite_stage_button", new WindowEventFactory(this, "EliteStageButton"));
        EventCenter.StaticRegister("Button_hero_stage_button", new WindowEventFactory(this, "HeroStageButton"));
    }

    /// <summary>
    /// Also called again by the stage-type buttons after meStageType changes, so every chapter
    /// field it sets must be set fully here and not only on first open.
    /// </summary>
    public override void OnOpen()
    {
        CloseWinButton();
        // Without role stage data no chapter can be worked out, so the window is left unpopulated
        // and an error is logged.
        if (CharacterGameData.Self.mRoleStageData == null)
        {
            LOG.logError("mRoleStageData is null");
            return;
        }

        GameCommon.SelfAdaptiveScale(GetSub("background"));
        GameCommon.SelfAdaptiveScale(GetSub("scale_parent"));

        // These are starting values only. Refresh always overwrites mCurChapter, and SetPosChapter
        // recomputes mPosChapter from it.
        mCurChapter = 1;
        mPosChapter = 1;
        mStageParentName = "stages_chapter_";
        mAnimationTime = 0.28f;
        mReelObj = GetSub("reel");
        mCenterPanel = GetComponent<UIPanel>("center_background_panel");
        // The field is declared further down next to VisibleMysteriousTextParentObj, which reads
        // it.
        mMysteriousTextParentObj = GetSub("mysterious_text_parent_panel");
        Refresh(null);
    }

    /// <summary>
    /// Replaces the close button's handler so that closing this window also reopens MainWindow when
    /// it is not already open.
    /// </summary>
    void CloseWinButton()
    {
        UIButtonClose closeBtn = GetComponent<UIButtonClose>("close_stage_info_window");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = () =>
            {
                this.Close();
                MainWindow wnd = UI.GetWindow("MainWindow") as MainWindow;
                if (wnd != null && !wnd.IsOpen())
                {
                    wnd.Open(true);
                }
            };
        }
    }

    /// <summary>
    /// Chooses the chapter in priority order: a task stage (IS_TASK plus STAGE), then TARGET_STAGE,
    /// then the chapter of the player's current stage, and finally the highest unlocked chapter of
    /// the current type. It always returns true.
    /// </summary>
    public override bool Refresh(object param)
    {
        // LeftRightChapterButton reads IS_LEFT from the button data to decide whether to step back
        // or forward.
        SetButtonData("right_chapter_button", "IS_LEFT", false);
        SetButtonData("left_chapter_button", "IS_LEFT", true);

        GameObject stageParent = null;
        // Hides the chapter containers stages_chapter_1, stages_chapter_2 and so on, up to 100,
        // and stops at the first index with no object. Only one container is visible at a time
        // after ShowStageInfo.
        for (int k = 1; k <= 100; k++)
        {
            stageParent = this.GetSub(mStageParentName + k);

            if (stageParent != null)
            {
                stageParent.SetActiveBetter(false);
            }
            else
            {
                break;
            }
        }
        // 体力              
        CharacterGameData.Self.mPhysicalPower.BindPowerView(RefreshPowerView);
        RefreshPowerView();

        //任务关卡
        int taskStage = 0;
        bool bIsTask;
        string sTaskStage;
        // Task parameters are cleared as soon as they are read, so a later Refresh from a type
        // button does not jump to the task stage again.
        if (@get("IS_TASK", out bIsTask) && @get("STAGE", out sTaskStage))
        {
            @set("IS_TASK", false);
            @set("STAGE", "0");
            try
            {
                // If STAGE is not a number, taskStage stays 0 and the code falls through to the
                // target or current-stage branch.
                taskStage = Convert.ToInt32(sTaskStage);
            }
            catch
            {
                LOG.logError(sTaskStage.ToString() + " is not int");
            }
        }

        if (taskStage != 0 && bIsTask)
        {
            // The ACT column of the scene config gives the chapter a stage belongs to. The stage
            // type is then derived from the chapter's range.
            mCurChapter = (int)DataCenter.mSceneConfig.GetData(taskStage, "ACT");
            SetStageTypeByCurChapter();
            mCurTaskStage = taskStage;
        }
        else
        {
            int targetStage = 0;
            // TARGET_STAGE is consumed here for the same reason as the task parameters above.
            if (@get("TARGET_STAGE", out targetStage))
            {
                @set("TARGET_STAGE", 0);
            }
            if (targetStage != 0)
            {
                // Jumps to the target stage's chapter and opens EnterStageWindow directly on that
                // stage. TARGET_TYPE and TARGET_INDEX are passed on only when both are nonzero.
                mCurChapter = (int)DataCenter.mSceneConfig.GetData(targetStage, "ACT");
                SetStageTypeByCurChapter();
                tWindow stageWin = UI.GetWindow("EnterStageWindow");
                if (stageWin != null)
                {
                    int targetType = 0;
                    int targetIndex = 0;
                    if (@get("TARGET_TYPE", out targetType) && @get("TARGET_INDEX", out targetIndex))
                    {
                        if (targetIndex != 0 && targetType != 0)
                        {
                            stageWin.@set("TARGET_TYPE", targetType);
                            stageWin.@set("TARGET_INDEX", targetIndex);
                        }
                    }
                    // When a close callback is set on this window, EnterStageWindow's close
                    // callback runs it once, clears it, and closes this window as well.
                    if (mClickCloseCallBack != null)
                    {
                        stageWin.mClickCloseCallBack = () =>
                        {
                            if (mClickCloseCallBack != null)
                            {
                                mClickCloseCallBack();
                                mClickCloseCallBack = null;
                            }
                            this.Close();
                        };
                    }
                    
                    stageWin.Open(targetStage);
                }
            }
            else
            {
                //打开之前Current关卡
                int stageId = CharacterGameData.Self.mRoleStageData.mCurStageIndex;
                DataRecord stageRecord = DataCenter.mSceneConfig.GetRecord(stageId);
                bool bOpenTargetChapter = false;
                // The current stage's chapter is used only when no new chapter was just unlocked,
                // the id is nonzero, its record exists with ACTIVITY_ID 0, and the stage is
                // unlocked and of the current type. In every other case the highest unlocked
                // chapter of the type is shown.
                if (!mbUnlockNewChapter && stageId != 0 && stageRecord != null && (int)stageRecord["ACTIVITY_ID"] == 0)
                {
                    StageData sd = CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageId);
                    bOpenTargetChapter = sd.mbUnlock && sd.GetStageType() == meStageType;
                }
                if (bOpenTargetChapter)
                {
                    mCurChapter = (int)stageRecord["ACT"];
                }
                else
                {
                    mCurChapter = CharacterGameData.Self.mRoleStageData.GetServerMaxStageChpater(meStageType);
                } 
            }
        }

        // The elite companion window is kept open only while the elite type is selected.
        if (IsElite())
        {
            UI.OpenWindow("EliteStageInfoWindow");
        }
        else
        {
            UI.CloseWindow("EliteStageInfoWindow");
        }

        // SetPosChapter must run before ShowChapterInfo, because ResetAnimationAndTween looks up
        // the chapter container by mPosChapter.
        VisibelButtonSelectSprite();
        SetPosChapter();
        ShowChapterInfo();
        ShowTreasureAwardInfo();
        return true;
    }

    /// <summary>
    /// Derives the stage type from mCurChapter using the StageDefine begin indices. The hero test
    /// runs first, so a chapter that passes both thresholds is classed as hero.
    /// </summary>
    void SetStageTypeByCurChapter()
    {
        meStageType = eStageType.eCommon;
        if (mCurChapter >= StageDefine.HeroChapterBeginIndex)
        {
            meStageType = eStageType.eHero;
        }
        else if(mCurChapter >= StageDefine.EliteChapterBeginIndex)
        {
            meStageType = eStageType.eElite;
        }
    }

    /// <summary>
    /// Clears the per-open state, ends the slide update and the queued delayed callbacks, and
    /// unbinds the stamina view. mNewUnlockStageList and meStageType are kept across a close.
    /// </summary>
    public override void OnClose()
    {
        mCurChapter = 0;
        mPosChapter = 0;
        mCurTaskStage = 0;
        mStageParentName = string.Empty;
        mAnimationTime = 0;
        mReelObj = null;
        mCenterPanel = null;
        if (mUpdateEvent != null)
        {
            mUpdateEvent.Finish();
            mUpdateEvent = null;
        }
        mbUnlockNewChapter = false;
        mMysteriousTextParentObj = null;
        mShakeRange = 0.0f;
        mShakeTotalTime = 0.0f;

        // Stops the coroutines started by this window, so delayed node reveals and unlock steps do
        // not run after the window has closed.
        this.StopAllCoroutine();
        UI.CloseWindow("EliteStageInfoWindow");
        
        //体力      
        CharacterGameData.Self.mPhysicalPower.UnBindPowerView(RefreshPowerView);

        // Target type and index are cleared so the next open does not forward stale values to
        // EnterStageWindow.
        @set("TARGET_TYPE", 0);
        @set("TARGET_INDEX", 0);
    }

    /// <summary>
    /// Stamina-change callback bound in Refresh. It can fire at any time, so it does nothing while
    /// the window is closed.
    /// </summary>
    public void RefreshPowerView()
    {
        if (!IsOpen())
        {
            return;
        }
        int nowPower = CharacterGameData.Self.mPhysicalPower.GetNowPower();
        GameObject btnObj = GetSub("add_vitality_button");
        GameCommon.SetUIText(btnObj, "vitality_num", nowPower.ToString());
        UICommon.SetResSprite(btnObj, "icon", RESOURCE_TYPE.RESOURCE_POWER, 0);
    }
    
    /// <summary>
    /// Converts the absolute chapter to a position within its type. For example, with a type begin
    /// index of 101, chapter 101 becomes position 1 and chapter 103 becomes position 3.
    /// </summary>
    private void SetPosChapter()
    {
        if (IsCommon())
        {
            mPosChapter = mCurChapter - StageDefine.CommonChapterBeginIndex + 1;
        }
        else if (IsElite())
        {
            mPosChapter = mCurChapter - StageDefine.EliteChapterBeginIndex + 1;
        }
        else if (IsHero())
        {
            mPosChapter = mCurChapter - StageDefine.HeroChapterBeginIndex + 1;
        }
    }

    //显示boss图片等关卡章节信息
    void ShowChapterInfo()
    {
        // For each chapter, the ORDER_ID 3 stage map record holds the background, the two name
        // sprites and the star total. ShowTreasureAwardInfo reads ORDER_ID 1 to 3 as reward
        // thresholds.
        int eOrderID = 3;
        DataRecord curChapterInfoRecord = null;
        foreach (var item in DataCenter.mStageMaps.GetAllRecord().Values)
        {
            if ((int)item["MAP_ID"] == mCurChapter && (int)item["ORDER_ID"] == eOrderID)
            {
                curChapterInfoRecord = item;
                break;
            }
        }

        // With no record, the method returns before ResetAnimationAndTween, so no slide runs and
        // no stage nodes are built for this chapter.
        if (curChapterInfoRecord == null)
        {
            LOG.logError("StageMaps DataRecord is null >>> " + mCurChapter);
            return;
        }

        GetComponent<UITexture>("center_background").mainTexture = GameCommon.LoadTexture(curChapterInfoRecord["BACKGROUND"].str);
        UISprite nameIcon1 = GetComponent<UISprite>("chapter_name_icon_1");
        nameIcon1.spriteName = curChapterInfoRecord["MAP_SPRITE_NAME_1"].str;
        nameIcon1.MakePixelPerfect();
        UISprite nameIcon2 = GetComponent<UISprite>("chapter_name_icon_2");
        nameIcon2.spriteName = curChapterInfoRecord["MAP_SPRITE_NAME_2"].str;
        nameIcon2.MakePixelPerfect();
        float icon1Width = nameIcon1.width;
        float icon2Width = nameIcon2.width;
        // Places the two name sprites side by side, centred on zero, when they are pivoted on
        // their left edge. With widths 100 and 60, icon 1 starts at -80 and icon 2 at 20, so the
        // pair spans -80 to 80.
        nameIcon1.transform.localPosition = new UnityEngine.Vector3(-(icon1Width + icon2Width) / 2, 0, 0);
        nameIcon2.transform.localPosition = new UnityEngine.Vector3((icon1Width - icon2Width) / 2, 0, 0);
        int maxChapter = CharacterGameData.Self.mRoleStageData.GetServerMaxStageChpater(meStageType);
        int chapterBeginIndex = 1;
        if(meStageType == eStageType.eElite)
        {
            chapterBeginIndex = StageDefine.EliteChapterBeginIndex;
        }
        else if (meStageType == eStageType.eHero)
        {
            chapterBeginIndex = StageDefine.HeroChapterBeginIndex;
        }
        // The left arrow is hidden on the first chapter of the type and the right arrow on the
        // highest unlocked chapter. These are the only bounds for LeftRightChapterButton.
        SetVisible(mCurChapter != chapterBeginIndex, "left_chapter_button");
        SetVisible(mCurChapter < maxChapter, "right_chapter_button");

        // The star counter shows stars gained in the chapter against the chapter total from the
        // ORDER_ID 3 record, for example "12/15".
        int maxStar = (int)curChapterInfoRecord["STAR"];
        int gainStar = CharacterGameData.Self.mRoleStageData.GetGainStarCountByChapter(mCurChapter);
        SetText("treasure_percent", String.Format("{0}/{1}", gainStar, maxStar));
        
        //Reset动画
        ResetAnimationAndTween();
    }

    /// <summary>
    /// Runs when the slide-in ends. It builds a node per stage of the chapter, named pointName plus
    /// the list index with no separator: position 1 gives "point_10", "point_11" and so on. The
    /// bridge leading to each node is named "bridge_" plus the same index.
    /// </summary>
    void ShowStageInfo()
    {
        VisibleMysteriousTextParentObj(false);
        VisibleTaskPromptEffect(false, false, null);
        string pointName = "point_" + mPosChapter.ToString();
        string bridgeName = "bridge_";
        GameObject stageInfoModel = GetSub("stage_info_model");
        GameObject stagesParentObj = GetSub(mStageParentName + mPosChapter);
        // A missing chapter container is cloned from stages_chapter_1 at the same position, so all
        // chapters share one node layout.
        if (stagesParentObj == null)
        {
            GameObject originStagesParentObj = GetSub("stages_chapter_1");
            stagesParentObj = originStagesParentObj.transform.parent.gameObject.AddChild(originStagesParentObj);
            stagesParentObj.name = mStageParentName + mPosChapter.ToString();
            stagesParentObj.transform.localPosition = originStagesParentObj.transform.localPosition;
        }
        stagesParentObj.SetActiveBetter(true);

        //根据章节去获取关卡数据
        List<StageData> stageDataesByChapter = CharacterGameData.Self.mRoleStageData.GetStageListByChapter(mCurChapter);
        if (stageDataesByChapter == null)
        {
            return;
        }
        for (int k = 0; k < stageDataesByChapter.Count; k++)
        {
            StageData stageData = stageDataesByChapter[k];
            bool bIsUnlock = stageData.mbUnlock;
            // A locked mysterious stage is still shown when its prerequisite stage is unlocked.
            // Its icons are greyed later because mbUnlock stays false.
            if(!bIsUnlock && stageData.mbMysterious)
            {
                StageData preStageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageData.mPreStageIndex);
                if (preStageData != null && preStageData.mbUnlock)
                {
                    bIsUnlock = true;
                }
            }
            GameObject stageInfoParentObj = GameCommon.FindObject(stagesParentObj, pointName + k.ToString());
            if (stageInfoParentObj == null)
            {
                LOG.logError(string.Format("can not find gameObject >>> stages_chapter_{0} / {1}",mPosChapter,pointName + k.ToString()));
                continue;
            }
            stageInfoParentObj.SetActiveBetter(bIsUnlock);
            //设置关卡之间连接
            GameObject bridgeObj = GameCommon.FindObject(stagesParentObj, bridgeName + k.ToString());
            if (bridgeObj != null)
            {
                bridgeObj.SetActiveBetter(bIsUnlock);
                // Bridge dots are child objects named "1" to "19". They are all shown here, and
                // the unlock animation below hides and reveals them one by one.
                for (int i = 1; i < 20; i++ )
                {
                    GameObject obj = GameCommon.FindObject(bridgeObj, i.ToString());
                    if (obj != null)
                    {
                        obj.SetActiveBetter(true);
                    }
                }
            }

            if (bIsUnlock == false)
            {
                continue;
            }

            
            GameObject stageInfoObj = GameCommon.FindObject(stageInfoParentObj, "stage_info");
            // The stage_info child is cloned from the template once per node and reused on later
            // visits.
            if (stageInfoObj == null)
            {
                stageInfoObj = stageInfoParentObj.AddChild(stageInfoModel);
                stageInfoObj.SetActiveBetter(true);
                stageInfoObj.name = "stage_info";
            }
            
            DataRecord stageRecord = DataCenter.mSceneConfig.GetRecord(stageData.mIndex);
            if (stageRecord == null)
            {
                LOG.logError("SceneConfig DataRecord is null >>>" + stageData.mIndex);
                continue;
            }
            
            UISprite stageHeadIcon = GameCommon.FindComponent<UISprite>(stageInfoParentObj, "stage_head_background");
            if (stageHeadIcon != null)
            {
                GameCommon.SetSprite(stageHeadIcon.gameObject, stageRecord["UI_ATLAS"].str, stageRecord["UI_ICON"].str);
                // The grey state marks stages that are visible but not yet unlocked, which are the
                // mysterious ones.
                UICommon.SetUISpriteGrayState(stageHeadIcon, !stageData.mbUnlock);
            }

            GameObject headBgButtonObj = GameCommon.FindObject(stageInfoParentObj, "stage_head_background_button");
            headBgButtonObj.SetActiveBetter(true);
            //设置headIcon状态
            UIButtonEvent buttonEvent = headBgButtonObj.GetComponent<UIButtonEvent>();
            if (buttonEvent != null)
            {
                buttonEvent.enabled = true;
                // DATA is read by StageHeadBackgroundButton. For a locked stage whose prerequisite
                // is in this chapter, CHAPTER_OBJ and STAGE_NAME point at the prerequisite's node
                // so the star hint can be placed there.
                buttonEvent.mData.@set("DATA", stageData);
                if (!stageData.mbUnlock)
                {
                    for (int index = 0; index < stageDataesByChapter.Count; index++)
                    {
                        if (stageData.mPreStageIndex == stageDataesByChapter[index].mIndex)
                        {
                            buttonEvent.mData.@set("CHAPTER_OBJ", stagesParentObj);
                            buttonEvent.mData.@set("STAGE_NAME", pointName + index);
                            break;
                        }
                    }
                }
                
            }
            
            //掉落物品
            int numClear = (int)stageRecord["NUM_CLEAR"];
            //掉落图标
            string dropIconAtlas = stageRecord["ATLAS"].str;
            bool visibleDropIcon = false;
            // The drop icon appears only when the stage still has attempts left today and an ATLAS
            // is configured for it.
            if (stageData.HaveSurplusCountToday() && !String.IsNullOrEmpty(dropIconAtlas))
            {
                visibleDropIcon = true;
            }
            GameObject iconObj = GameCommon.FindObject(stageInfoParentObj, "drop_icon");
            iconObj.SetActiveBetter(visibleDropIcon);
            if (visibleDropIcon)
            {
                GameCommon.SetSprite(iconObj, dropIconAtlas, stageRecord["ICON"].str, false);
            }
            

            //怪物头像
            int headIconId = (int)stageRecord["UI_MONSTER"];
            int bossId = (int)stageRecord["BOSS_CONFIG"];
            // A nonzero BOSS_CONFIG makes UI_MONSTER an id in the boss table and selects the boss
            // head sprite. Otherwise the monster table and the plain head sprite are used. Both
            // are hidden first so only one can end up visible.
            bool bBoss = !(bossId == 0);
            GameCommon.SetUIVisiable(stageInfoParentObj, false, "head_icon", "boss_head_icon");
            
            DataRecord headRecord = bBoss ? DataCenter.mBossConfigTable.GetRecord(headIconId) : DataCenter.mMonsterConfigTable.GetRecord(headIconId);
            if (headRecord != null)
            {
                string headIconName = bBoss ? "boss_head_icon" : "head_icon";
                UISprite headIcon = GameCommon.FindComponent<UISprite>(stageInfoParentObj, headIconName);
                if (headIcon != null)
                {
                    headIcon.gameObject.SetActiveBetter(true);
                    GameCommon.SetSprite(headIcon.gameObject, headRecord["FACE_ATLAS"].str, headRecord["FACE_ID"].str, false);
                    UICommon.SetUISpriteGrayState(headIcon, !stageData.mbUnlock);
                }
            }
            GameCommon.SetUIVisiable(stageInfoParentObj, true, "shadow");

            //星星
            UIGrid starGrid = GameCommon.FindComponent<UIGrid>(stageInfoParentObj,"star_grid");
            List<Transform> starTransformList = starGrid.GetChildList();
            // Lights the first mStar stars. With three star children and mStar 2, children 0 and 1
            // are lit and child 2 stays dark. The dark sprite differs for boss stages.
            for (int j = 0; j < starTransformList.Count; j++)
            {
                GameObject starObj = starTransformList[j].gameObject;
                string atlasName = bBoss ? "guanqia_12" : "guanqia_10";
                GameCommon.FindComponent<UISprite>(starObj, "dark").spriteName = atlasName;
                GameCommon.SetUIVisiable(starObj, "light", j < stageData.mStar);                
            }
            //根据是否为boss改变位置
            starGrid.transform.parent.localPosition = new Vector3(0, bBoss ? -74 : -60, 0);
            
            // This 0.2 second duration is shared by the pop-in tween, the delayed task and
            // mysterious effects, the chest reveal and the base of the unlock timeline.
            float duration = 0.2f;
            TweenScale ts = stageInfoObj.GetComponent<TweenScale>();
            // The first visit creates a tween from 1.4 times size down to normal. Later visits
            // replay the same tween from its start.
            if(ts == null)
            {
                ts = TweenScale.Begin(stageInfoObj, duration, Vector3.one);
                ts.from = Vector3.one * 1.4f;
            }
            else
            {
                ts.ResetToBeginning();
            }

            ts.PlayForward();
            
            GameObject effectMysteriousObj = GameCommon.FindObject(stageInfoParentObj, "effect_mysterious");
            effectMysteriousObj.SetActiveBetter(false);
            //动画播放完毕做的回调
            TweenScale scale = headBgButtonObj.GetComponent<TweenScale>();
            if(scale != null)
            {
                scale.enabled = false;
            }
            this.StartCoroutine(WaitForSeconds(() =>
            {
                // After the pop-in, the mysterious effect turns on only for stages flagged
                // IS_MYSTERIOUS that are unlocked, and the task prompt moves onto the task stage's
                // node.
                bool isMysterious = (bool)stageRecord["IS_MYSTERIOUS"];
                if (isMysterious)
                {
                    effectMysteriousObj.SetActiveBetter(isMysterious && stageData.mbUnlock);
                }
                if (stageData.mIndex == mCurTaskStage)
                {
                    VisibleTaskPromptEffect(true, bBoss, stageInfoParentObj);
                    if (scale != null)
                    {
                        scale.enabled = true;
                    }
                }
            }, duration));
            //宝箱
            string common_treasure_name = "common_stage_treasure_model";
            string elite_treasure_name = "elite_stage_treasure_model";
            string hero_treasure_name = "hero_stage_treasure_model";
            // All three chest variants on this bridge are hidden first, and then only the one for
            // the current type is shown again.
            GameCommon.SetUIVisiable(bridgeObj, false, common_treasure_name, elite_treasure_name, hero_treasure_name);
            //是否物品已经领取
            GameObject stageTreasureObj = null;
            // A chest is shown only on a bridge whose stage reward is not yet accepted and whose
            // STAGE_AWARD_TYPE is above zero. The model is taken from stage_treasure_model_ plus
            // that type and named after the current stage type.
            if (bridgeObj != null && stageData.mbAcceptedReward == false)
            {
                int treasureType = (int)stageRecord["STAGE_AWARD_TYPE"];
                if (treasureType > 0)
                {
                    if (IsCommon())
                    {
                        stageTreasureObj = GameCommon.FindObject(bridgeObj, common_treasure_name);
                    }
                    else if (IsElite())
                    {
                        stageTreasureObj = GameCommon.FindObject(bridgeObj, elite_treasure_name);
                    }
                    else if (IsHero())
                    {
                        stageTreasureObj = GameCommon.FindObject(bridgeObj, hero_treasure_name);
                    }
                    if (stageTreasureObj == null)
                    {
                        GameObject treasureParentObj = GameCommon.FindObject(bridgeObj, "treasure_point");
                        if (treasureParentObj == null)
                        {
                            treasureParentObj = bridgeObj.AddChild();
                            treasureParentObj.name = "treasure_point";
                        }

                        GameObject treasureModelObj = GetSub("stage_treasure_model_" + treasureType);
                        stageTreasureObj = treasureParentObj.AddChild(treasureModelObj);
                        stageTreasureObj.SetActiveBetter(false);
                        if (IsCommon())
                        {
                            stageTreasureObj.name = common_treasure_name;
                        }
                        else if (IsElite())
                        {
                            stageTreasureObj.name = elite_treasure_name;
                        }
                        else if (IsHero())
                        {
                            stageTreasureObj.name = hero_treasure_name;
                        }
                    }
                    // StageTreasureButton reads STAGE_INDEX to know which stage's reward to claim.
                    NiceData buttonData = GameCommon.GetButtonData(stageTreasureObj, "stage_treasure_button");
                    if (buttonData != null)
                    {
                        buttonData.@set("STAGE_INDEX", stageData.mIndex);
                    }
                    // Stages in the unlock queue reveal their chest within the unlock animation
                    // instead of after the plain pop-in delay.
                    if (!mNewUnlockStageList.Contains(stageData))
                    {
                        this.StartCoroutine(WaitForSeconds(()=>
                        {
                            stageTreasureObj.SetActiveBetter(true);
                        }, duration));
                        
                    } 
                }
                
            }

            GameCommon.SetUIVisiable(stageInfoParentObj, false, "effect_ring", "drop_effect");
            //动画已经解锁的关卡
            foreach (StageData item in mNewUnlockStageList)
            {
                if (stageData.mIndex == item.mIndex)
                {
                    int dianCount = 0;
                    float time = 0.2f;
                    // The node stays hidden until roundTime, so it appears only after the bridge
                    // dots have been drawn.
                    stageInfoParentObj.SetActiveBetter(false);

                    if (bridgeObj != null)
                    {
                        for (int i = 1; i < 20; i++)
                        {
                            GameObject dianObj = GameCommon.FindObject(bridgeObj, i.ToString());
                            if (dianObj != null)
                            {
                                dianCount++;
                                dianObj.SetActiveBetter(false);
                                this.StartCoroutine(WaitForSeconds(() =>
                                {
                                    dianObj.SetActiveBetter(true);
                                }, duration + time * i));
                            }
                        }
                    }
                    if (dianCount == 0)
                    {
                        dianCount = 8;
                    }
                    //宝箱
                    if(stageTreasureObj != null)
                    {
                        stageTreasureObj.SetActiveBetter(false);
                        this.StartCoroutine(WaitForSeconds(() =>
                        {
                            stageTreasureObj.SetActiveBetter(true);
                            TweenScale ts2 = TweenScale.Begin(stageTreasureObj, 0.2f, Vector3.one);
                            ts2.from = Vector3.one * 2.0f;
                            ts2.PlayForward();
                        }, duration + time * (int)(dianCount / 2)));
                    }

                    float loopTime = 0.6f;
                    float roundTime = duration + time * (dianCount + 1);
                    this.StartCoroutine(WaitForSeconds(() => 
                    {
                        stageInfoParentObj.SetActiveBetter(true);
                        GameCommon.SetUIVisiable(stageInfoParentObj, false, "shadow");
                        GameCommon.SetUIVisiable(stageInfoParentObj, true, "effect_ring");                        
                        
                        string headIconName = stageRecord["UI_ICON"].str;

                        GameObject dropEffectObj = GameCommon.FindObject(stageInfoParentObj, "drop_effect");
                        // The drop effect is cloned once from stage_drop_effect. The template's
                        // own texture is set to this stage's icon before cloning, so the clone
                        // carries that icon.
                        if (dropEffectObj == null)
                        {
                            GameObject originDropEffectObj = GetSub("stage_drop_effect");
                            GameObject iconerTexture = GameCommon.FindObject(originDropEffectObj, "Texture");
                            if (iconerTexture != null)
                            {
                                GameCommon.SetSprite(iconerTexture, stageRecord["UI_ATLAS"].str, stageRecord["UI_ICON"].str, false);
                                iconerTexture.GetComponent<UISprite>().MakePixelPerfect();
                            }
                            
                            dropEffectObj = headBgButtonObj.transform.parent.gameObject.AddChild(originDropEffectObj);
                            dropEffectObj.SetActiveBetter(true);
                            dropEffectObj.name = "drop_effect";
                            dropEffectObj.transform.localPosition = headBgButtonObj.transform.localPosition;
                        }

                        // The head button is hidden while the drop effect plays over its position,
                        // and the last callback shows it again.
                        headBgButtonObj.SetActiveBetter(false);
                    }, roundTime));

                    this.StartCoroutine(WaitForSeconds(() =>
                    {
                        headBgButtonObj.SetActiveBetter(true);
                        GameCommon.SetUIVisiable(stageInfoParentObj, true, "shadow");
                        GameCommon.SetUIVisiable(stageInfoParentObj, false, "drop_effect", "effect_ring");
                        StartShakeCamera(1.0f);
                        mNewUnlockStageList.Remove(stageData);
                    }, roundTime + loopTime));
                    // Each stage matches at most one queue entry, so the loop stops at the first
                    // match.
                    break;
                }
            }
        }
    }

    float mShakeRange = 0f;
    float mShakeTotalTime = 0f;
    /// <summary>
    /// Sets a shake of up to 5 units. The time is halved because ShakeCamera subtracts twice the
    /// frame time per step, so a total of 1.0 is used up after about 15 steps at 60 frames per
    /// second.
    /// </summary>
    void StartShakeCamera(float totatlTime)
    {
        mShakeRange = 5f;
        mShakeTotalTime = totatlTime / 2f;
        EventCenter.WaitUpdate(this, "ShakeCamera", true,Time.deltaTime * 2);
    }

    /// <summary>
    /// Moves this window's root object to a random offset between -mShakeRange and +mShakeRange on
    /// x and y. When the time runs out it puts the root back at zero, and it returns false to end
    /// the update.
    /// </summary>
    public bool ShakeCamera(object param)
    {
        mGameObjUI.transform.localPosition = new Vector3(mShakeRange * (-1f + 2f * UnityEngine.Random.value), mShakeRange * (-1f + 2f * UnityEngine.Random.value), 0f);
        mShakeTotalTime -= Time.deltaTime * 2;
        if (mShakeTotalTime <= 0)
        {
            mGameObjUI.transform.localPosition = UnityEngine.Vector3.zero;
        }
        return mShakeTotalTime > 0;
    }

    /// <summary>
    /// Prepares the chapter's entry: the container fades in after 0.4 seconds and its bridges after
    /// 0.6. The panel is clipped one full width to the left and the reel is pushed back to (-920,
    /// about 64.3). The step update then brings both to zero.
    /// </summary>
    private void ResetAnimationAndTween()
    {
        GameObject stagesParentObj = GetSub(mStageParentName + mPosChapter);

        TweenAlpha alphaBridge = GameCommon.FindComponent<TweenAlpha>(stagesParentObj, "bridge_parent");
        if (alphaBridge == null)
        {
            alphaBridge = GameCommon.FindObject(stagesParentObj, "bridge_parent").AddComponent<TweenAlpha>();
        }
        alphaBridge.delay = 0.60f;
        alphaBridge.duration = 0.2f;
        alphaBridge.from = 0.0f;
        alphaBridge.ResetToBeginning();
        alphaBridge.PlayForward();

        TweenAlpha alps = stagesParentObj.GetComponent<TweenAlpha>();
        if (alps == null)
        {
            alps = stagesParentObj.AddComponent<TweenAlpha>();
        }
        alps.delay = 0.4f;
        alps.duration = 0.01f;
        alps.from = 0;
        alps.ResetToBeginning();
        alps.PlayForward();

        if (mCenterPanel != null)
        {
            mCenterPanel.clipOffset = new Vector2(-mCenterPanel.width, 0);
        }

        if (mReelObj != null)
        {
            // The reel moves along a 4 degree slope: 920 × tan 4° ≈ 64.3, so it starts up-left and
            // slides down-right to the origin.
            mReelObj.transform.localPosition = new Vector3(-GetReelMoveLength(), GetReelMoveLength() * GetReelTan(), 0);
        }

        // UIPanelClipOffset casts its argument to a float and uses it as the time per step.
        mUpdateEvent = EventCenter.WaitUpdate(this, "UIPanelClipOffset", 0.02f, 0.02f);
    }

    float GetReelTan()
    {
        return (float)Math.Tan(4 * Math.PI / 180);
    }

    float GetReelMoveLength()
    {
        return 920f;
    }

    /// <summary>
    /// Each step moves the clip offset right by width / mAnimationTime × offset. With 0.02 and 0.28
    /// that is one fourteenth of the width, so the slide takes about 14 steps, and the reel moves
    /// 920 / 14 ≈ 65.7 per step along its slope. Both are clamped at zero.
    /// </summary>
    public bool UIPanelClipOffset(object obj)
    {
        if (mCenterPanel == null)
        {
            LOG.logError("mCenterPanel is null");
            return false;
        }

        float offset = (float)obj;
        if (mCenterPanel.clipOffset.x != 0)
        {
            mCenterPanel.clipOffset += new Vector2(mCenterPanel.width / mAnimationTime * offset, 0);
            if (mCenterPanel.clipOffset.x > 0)
            {
                mCenterPanel.clipOffset = Vector2.zero;
            }

            float reelMoveOffset = GetReelMoveLength() / mAnimationTime * offset;
            if (mReelObj != null)
            {
                mReelObj.transform.localPosition += new Vector3(reelMoveOffset, -reelMoveOffset * GetReelTan());
                if (mReelObj.transform.localPosition.x > 0)
                {
                    mReelObj.transform.localPosition = Vector3.zero;
                }
            }
        }

        // Once the offset reaches zero, the update is finished and the stage nodes are built. If
        // the offset was already zero, this happens on the first call.
        if (mCenterPanel.clipOffset.x == 0)
        {
            if (mUpdateEvent != null)
            {
                mUpdateEvent.Finish();
                mUpdateEvent = null;
            }
            ShowStageInfo();
        }

        return mCenterPanel.clipOffset.x != 0;
    }

    /// <summary>
    /// Hides the container of the current position before mCurChapter changes, so the old chapter
    /// does not stay visible under the new one.
    /// </summary>
    void VisiblePreviousStageParent(bool visible)
    {
        SetVisible(visible, mStageParentName + mPosChapter);
    }

    GameObject mMysteriousTextParentObj;
    /// <summary>
    /// The return value tells callers whether the hint object exists. StageHeadBackgroundButton
    /// relies on this before positioning the hint.
    /// </summary>
    bool VisibleMysteriousTextParentObj(bool visible)
    {
        if (mMysteriousTextParentObj != null)
        {
            mMysteriousTextParentObj.SetActiveBetter(visible);
        }
        return mMysteriousTextParentObj != null;
    }

    /// <summary>
    /// A right drag steps back one chapter and stops at the type's first chapter. A left drag steps
    /// forward and stops at the highest unlocked chapter. The sound plays even when the step is
    /// refused.
    /// </summary>
    public void Drag(bool bIsRight)
    {
        if (!IsOpen())
        {
            return;
        }

        PlaySound();
        if (bIsRight)
        {
            if (IsCommon() && mCurChapter == StageDefine.CommonChapterBeginIndex)
            {
                return;
            }
            else if(IsElite() && mCurChapter == StageDefine.EliteChapterBeginIndex)
            {
                return;
            }
            else if(IsHero() && mCurChapter == StageDefine.HeroChapterBeginIndex)
            {
                return;
            }
            VisiblePreviousStageParent(false);
            mCurChapter--;
        }
        else
        {
            if (mCurChapter == CharacterGameData.Self.mRoleStageData.GetServerMaxStageChpater(meStageType))
            {
                return;
            }
            VisiblePreviousStageParent(false);
            mCurChapter++;
        }
        SetPosChapter();
        ShowChapterInfo();
        ShowTreasureAwardInfo();
    }

    void PlaySound()
    {
        // The chapter-change sound id comes from the ChangeChapter row of the global config.
        int id = (int)DataCenter.mGlobalConfig.GetData("ChangeChapter", "VALUE");
        Sound.PlayAudioInMainCamera(id, "_ChangeChapter");
    }

    bool IsCommon()
    {
        return meStageType == eStageType.eCommon;
    }

    bool IsElite()
    {
        return meStageType == eStageType.eElite;
    }

    bool IsHero()
    {
        return meStageType == eStageType.eHero;
    }

    /// <summary>
    /// For each of the three type buttons, shows the selected sprite when its type is current and
    /// the normal sprite otherwise.
    /// </summary>
    void VisibelButtonSelectSprite()
    {
        GameObject parentObj = GetSub("common_stage_button");
        if(parentObj != null)
        {
            GameCommon.SetUIVisiable(parentObj, IsCommon(), "select_sprite");
            GameCommon.SetUIVisiable(parentObj, !IsCommon(), "common_sprite");
        }

        parentObj = GetSub("elite_stage_button");
        if (parentObj != null)
        {
            GameCommon.SetUIVisiable(parentObj, IsElite(), "select_sprite");
            GameCommon.SetUIVisiable(parentObj, !IsElite(), "common_sprite");
        }

        parentObj = GetSub("hero_stage_button");
        if (parentObj != null)
        {
            GameCommon.SetUIVisiable(parentObj, IsHero(), "select_sprite");
            GameCommon.SetUIVisiable(parentObj, !IsHero(), "common_sprite");
        }
    }

    /// <summary>
    /// Moves the single task prompt object onto the given node and shows its boss or common effect.
    /// parentObj must be set whenever visible is true.
    /// </summary>
    void VisibleTaskPromptEffect(bool visible, bool bBoss, GameObject parentObj)
    {
        GameObject taskPromptObj = GetSub("task_prompt_animator");
        if (taskPromptObj != null)
        {
            taskPromptObj.SetActiveBetter(visible);
            if (visible)
            {
                taskPromptObj.transform.parent = parentObj.transform;
                taskPromptObj.transform.localPosition = Vector3.zero;
                GameCommon.SetUIVisiable(taskPromptObj, bBoss,"boss_effect");
                GameCommon.SetUIVisiable(taskPromptObj, !bBoss,"common_effect");
            }
        }
        else
        {
            LOG.logError("can not find GameObject >>>> task_prompt_animator");
        }
    }
    //等一帧，UI层级改变
    IEnumerator WaitForEndOfFrame(Action callBack)
    {
        yield return new WaitForEndOfFrame();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Coroutine helper behind every delayed step in this window. A null callback is ignored.
    /// </summary>
    IEnumerator WaitForSeconds(Action callBack, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (callBack != null)
        {
            callBack();
        }
        
    }

    /// <summary>
    /// Queues a stage for the unlock animation. The animation plays on the next ShowStageInfo pass
    /// that contains the stage.
    /// </summary>
    public void AddNewUnlock(object obj)
    {
        StageData stageData = obj as StageData;
        if(stageData != null && mNewUnlockStageList != null)
        {
            mNewUnlockStageList.Add(stageData);
        }
    }

    /// <summary>
    /// Accepts only a boxed bool. Any other type leaves mbUnlockNewChapter unchanged.
    /// </summary>
    public void UnlockNewChapter(object obj)
    {
        if (obj.GetType() == typeof(bool))
        {
            mbUnlockNewChapter = (bool)obj;
        }
    }

    #region 购买体力

    /// <summary>
    /// The daily purchase limit is ENERGY_BUY from the VIP record keyed by VIP level plus one. A
    /// missing record gives a limit of 0, which always leads to the limit-reached branch.
    /// </summary>
    public void RequestBuyPhyPower(string enoughText, string unenoughText, Action onOK)
    {
        DataRecord vipRecord = DataCenter.mVIPConfig.GetRecord(CharacterGameData.Self.mRoleBaseData.mVipLevel + 1);
        int totalBuyPowerCount = 0;
        if (vipRecord != null)
        {
            totalBuyPowerCount = (int)vipRecord["ENERGY_BUY"];
        }

        int maxBuyPowerGroupIndex = 0;
        foreach (var item in DataCenter.mPhyPowerBuy.GetAllRecord().Values)
        {
            int buyCountConfig = (int)item["COUNT"];
            maxBuyPowerGroupIndex = Mathf.Max(buyCountConfig, maxBuyPowerGroupIndex);
        }

        // tempCount is the number of the next purchase. With 2 purchases made and a limit of 5, it
        // is 3, which is within the limit, so the price of the third purchase is shown.
        int tempCount = CharacterGameData.Self.mRoleBaseData.mPowerBuyCount + 1;
        if (tempCount <= totalBuyPowerCount)
        {
            int tempGroupIndex = Mathf.Min(tempCount, maxBuyPowerGroupIndex);
            int price = GameCommon.GetPhyPowerBuyCostInBuyCount(tempCount);
            //如果没有定义提示文字，使用099中文表中的提示文字。
            if (string.IsNullOrEmpty(enoughText))
            {
                enoughText = string.Format(GameCommon.Translate("今天第{0}次购买体力,购买{1}体力需要消耗"), tempCount, GameCommon.GetPhyPowerBuyInBuyCount(tempCount));
            }
            // The confirm dialog shows the diamond price. On OK it checks diamonds, then sends
            // CS_RequestBuyPhyPower, and onOK runs only when the server reports success.
            UI.OpenMessageWithSpriteWindow(enoughText, (int)RESOURCE_TYPE.RESOURCE_DIAMOND, 0, price, (bool isOk) =>
            {
                if (!isOk)
                {
                    return;
                }

                if (UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, price, true) == false)
                {
                    return;
                }
                NetRequest reqPowerEvent = Net.Start("CS_RequestBuyPhyPower") as NetRequest;
                reqPowerEvent.Start((Logic.tEvent buyResp) =>
                {
                    int answer = (int)buyResp["RESULT"];
                    if (answer == (int)ERROR_CODE.ERR_SUCCEED)
                    {
                        // The local count goes up, so the next request prices the following
                        // purchase without waiting for a server refresh.
                        CharacterGameData.Self.mRoleBaseData.mPowerBuyCount++;

                        if (onOK != null)
                        {
                            onOK();
                        }
                        
                    }
                    else
                    {
                        UI.ShowTopMessage((ERROR_CODE)answer);
                    }
                }, null, null);
            });
        }
        else
        {
            //如果没有定义提示文字，使用099中文表中的提示文字。
            if (string.IsNullOrEmpty(unenoughText))
            {
                unenoughText = string.Format(GameCommon.Translate("每天最多购买{0}次体力。"), totalBuyPowerCount);
            }
            // When the limit is reached, players below the top VIP level get a prompt to recharge.
            // Others see only the limit text.
            if (CharacterGameData.Self.mRoleBaseData.IsNotMaxVipLevel())
            {
                string content = unenoughText + GameCommon.Translate("升级VIP可以获得更多的体力购买次数,快来提升VIP等级吧!");
                UI.OpenMessageWindow(content, GameCommon.Translate("去充值"), GameCommon.Translate("取消"), (bool isOk) =>
                {
                    if (isOk)
                    {
                        UICommon.OpenWindowByName("VIPRechargeWindow");
                    }
                });
            }
            else
            {
                UI.ShowTopMessage(unenoughText);
            }
        }
    }
    #endregion

    #region 界面点击事件

    /// <summary>
    /// Plays the dragon's idle_2 animation and opens the star reward window for the current
    /// chapter. When the reward window closes, it plays idle_3 and refreshes the reward indicator
    /// after 0.4 seconds.
    /// </summary>
    public void ShowStarAwardWindow(bool bVisible)
    {
        GameObject emptyObj = GameCommon.FindObject(GetSub("chapter_treasure_button"), "dragon");
        SkeletonAnimation skeletonAnim = emptyObj.GetComponent<SkeletonAnimation>();
        skeletonAnim.loop = false;
        skeletonAnim.AnimationName = bVisible ? "idle_2" : "idle_3";
        if (!bVisible)
        {
            this.StartCoroutine(WaitForSeconds(()=>
            {
                ShowTreasureAwardInfo();
            }, 0.4f));
        }
        else
        {
            UI.OpenWindow("StageStarAwardWindow", mCurChapter);
        }
    }

    /// <summary>
    /// Checks the ORDER_ID 1 to 3 stage map records of the chapter. For example, with 12 stars,
    /// thresholds of 5, 10 and 15, and reward 1 already taken, reward 2 qualifies, so the tip text
    /// shows and idle_1 loops. Otherwise the animation name is cleared.
    /// </summary>
    void ShowTreasureAwardInfo()
    {
        bool bHasAward = false;
        int gainStarCount = CharacterGameData.Self.mRoleStageData.GetGainStarCountByChapter(mCurChapter);
        List<int> acceptedAwardChapterList = CharacterGameData.Self.mRoleStageData.GetChapterGainAwardList(mCurChapter);
        
        for (int i = 1; i < 4; ++i)
        {
            DataRecord mapAwardInfo = null;
            foreach (var item in DataCenter.mStageMaps.GetAllRecord().Values)
            {
                if ((int)item["MAP_ID"] == mCurChapter && (int)item["ORDER_ID"] == i)
                {
                    mapAwardInfo = item;
                    break;
                }
            }

            if(mapAwardInfo == null)
            {
                continue;
            }

            int reqStar = (int)mapAwardInfo["STAR"];
            bool bPassCondition = gainStarCount >= reqStar;
            // A null accepted list counts as no rewards taken.
            bool bNotRecivedAward = acceptedAwardChapterList == null || !acceptedAwardChapterList.Contains(i);
            if(bPassCondition && bNotRecivedAward)
            {
                bHasAward = true;
                break;
            }
        }

        GameObject parentObj = GetSub("treasure_parent");
        GameObject chapterBtnObj = GameCommon.FindObject(parentObj, "chapter_treasure_button");
        GameObject skeletonObj = GameCommon.FindObject(chapterBtnObj, "dragon");
        GameCommon.SetUIVisiable(parentObj, bHasAward, "friendship_tip_text");
        SkeletonAnimation aniManager = skeletonObj.GetComponent<SkeletonAnimation>();
        aniManager.loop = bHasAward;
        if (bHasAward)
        {
            GameCommon.SetUIText(parentObj, "friendship_tip_text", GameCommon.Translate("有奖励可以领取"));
            aniManager.AnimationName = "idle_1";
            aniManager.Reset();
        }
        else
        {
            aniManager.AnimationName = string.Empty;
        }
    }

    //关卡图标点击事件
    public void StageHeadBackgroundButton(NiceData data)
    {
        // Handles a click on a stage. An unlocked stage opens EnterStageWindow if the player's
        // level is high enough. A locked mysterious stage shows, for 3 seconds, a hint with the
        // prerequisite's required stars above the prerequisite's node, and the button is disabled
        // meanwhile so the hint is not restarted.
        StageData stageData = data.getObject("DATA") as StageData;
        if (stageData != null)
        {
            if (stageData.mbUnlock)
            {
                int stageId = stageData.mIndex;
                if(CharacterGameData.Self.mRoleBaseData.mLevel < stageData.mNeedLevel)
                {
                    UI.ShowTopMessage(String.Format(GameCommon.Translate("{0}级开放"), stageData.mNeedLevel));
                }
                else
                {
                    UI.OpenWindow("EnterStageWindow", stageId);
                }
            }
            else
            {
                //神秘关卡缤纷提示
                GameObject chapterParentObj = data.getObject("CHAPTER_OBJ") as GameObject;
                // CHAPTER_OBJ is set only for locked stages whose prerequisite is in the same
                // chapter list, so other locked clicks do nothing.
                if(chapterParentObj != null)
                {
                    string stageName = (string)data.@get("STAGE_NAME");
                    chapterParentObj = GameCommon.FindObject(chapterParentObj, stageName);
                    if (chapterParentObj != null && VisibleMysteriousTextParentObj(true))
                    {
                        GameObject headBgButtonObj = data.getObject("BUTTON") as GameObject;
                        UIButtonEvent buttonEvent = headBgButtonObj.GetComponent<UIButtonEvent>();
                        if(buttonEvent != null)
                        {
                            buttonEvent.enabled = false;
                        }
                        if (mMysteriousTextParentObj != null)
                        {
                            string textString = GameCommon.Translate("需要此关卡{0}星");
                            textString = String.Format(textString, stageData.mPreStageNeedStarCount);
                            GameCommon.SetUIText(mMysteriousTextParentObj, "mysterious_text", textString);
                            mMysteriousTextParentObj.transform.parent = chapterParentObj.transform;
                            mMysteriousTextParentObj.transform.localPosition = new Vector3(0, 90, 0);
                        }
                        this.StartCoroutine(WaitForSeconds(()=>
                        {
                            VisibleMysteriousTextParentObj(false);
                            if (buttonEvent != null)
                            {
                                buttonEvent.enabled = true;
                            }
                        }, 3f));
                        
                    }
                }                
            }
        }

        
    }

    /// <summary>
    /// Steps one chapter without a bounds check. The ends are guarded only by ShowChapterInfo
    /// hiding the arrows.
    /// </summary>
    public void LeftRightChapterButton(NiceData data)
    {
        PlaySound();
        VisiblePreviousStageParent(false);
        bool isLeft = (bool)data.@get("IS_LEFT");
        if (isLeft)
        {
            mCurChapter--;
        } 
        else
        {
            mCurChapter++;
        } 
        SetPosChapter();
        ShowChapterInfo();
        ShowTreasureAwardInfo();
    }

    public void ChapterTreasureButton(NiceData data)
    {
        ShowStarAwardWindow(true);
    }

    /// <summary>
    /// Hides the object passed as PARENT_OBJ in the button data.
    /// </summary>
    public void CloseSmallWindow(NiceData data)
    {
        GameObject parentObj = data.getObject("PARENT_OBJ") as GameObject;       
        parentObj.SetActiveBetter(false);
    }

    /// <summary>
    /// Claims a stage chest. The chapter is captured before the request, so the local record uses
    /// the chapter the player was on when clicking even if they move on while the reply is pending.
    /// </summary>
    public void StageTreasureButton(NiceData data)
    {
        int chapter = mCurChapter;
        int stageIndex = (int)data.@get("STAGE_INDEX");
        NetRequest reqChapter = Net.StartEvent("CS_RequestStateOpenReward") as NetRequest;
        reqChapter.@set("STAGE_ID", stageIndex);
        reqChapter.Start((Logic.tEvent resp) =>
        {
            int answer = (int)resp["RESULT"];
            if(answer == (int)ERROR_CODE.ERR_SUCCEED)
            {
                CharacterGameData.Self.mRoleStageData.GetStageTreasureSuccess(chapter, stageIndex);
                GameObject obj = data.getObject("BUTTON") as GameObject;
                UnityEngine.Object.Destroy(obj);

                int awardIndex = (int)DataCenter.mSceneConfig.GetData(stageIndex, "STAGE_AWARD_INDEX");
                DataRecord awardRecord = DataCenter.mAwardConfig.GetRecord(awardIndex);
                if(awardRecord == null)
                {
                    LOG.logError("AwardConfig DataRecord is null >>> " + awardIndex);
                    return;
                }
                // The award record has up to ten slots, AWARD_TYPE_1 to AWARD_TYPE_10. Each slot
                // with a nonzero type shows one top message with its id and count.
                for (int i = 1; i < 11; i++)
                {
                    int itemType = (int)awardRecord["AWARD_TYPE_" + i];
                    if (itemType != 0)
                    {
                        int itemId = (int)awardRecord["AWARD_ID_" + i];
                        int itemCount = (int)awardRecord["AWARD_NUM_" + i];
                        UI.ShowTopMessageWithSprite(GameCommon.Translate("获得"), string.Format("x{0}", itemCount), itemType, itemId);
                    }
                }
            }
            else
            {
                UI.ShowTopMessage((ERROR_CODE)answer);
            }
        });
    }

    /// <summary>
    /// Passing null texts makes RequestBuyPhyPower build its default translated messages.
    /// </summary>
    public void AddVitalityButton(NiceData data)
    {
        RequestBuyPhyPower(null, null, ()=>
        {
            UI.ShowTopMessage(GameCommon.Translate("购买成功"));
        });
    }

    /// <summary>
    /// Switches only when the type actually changes. Pending coroutines of the old type are
    /// stopped, and OnOpen rebuilds the whole view for the new type.
    /// </summary>
    public void CommonStageButton(NiceData data)
    {
        if(IsCommon() == false)
        {
            meStageType = eStageType.eCommon;
            this.StopAllCoroutine();
            OnOpen();         
        }
    }

    public void EliteStageButton(NiceData data)
    {
        // Returns without switching when OpenFunction.FunctionMessage reports elite stages as not
        // available.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eStageElite))
        {
            return;
        }
        if (IsElite() == false)
        {
            meStageType = eStageType.eElite;
            this.StopAllCoroutine();
            OnOpen();
        }
    }

    public void HeroStageButton(NiceData data)
    {
        // Same gate as the elite button, applied to hero stages.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eStageHero))
        {
            return;
        }
        if (IsHero() == false)
        {
            meStageType = eStageType.eHero;
            this.StopAllCoroutine();
            OnOpen();
        }
    }

	#endregion
}
