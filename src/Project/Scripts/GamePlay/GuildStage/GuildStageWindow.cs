/*
 * Shows the guild dungeon one chapter at a time. On open it fetches the guild's stage progress,
 * groups the stages into chapters by their scene config act, and works out how far the arrow
 * buttons may page. It then draws the current chapter. The button handlers registered in Init page
 * between chapters, buy extra entry quota, claim a finished stage's award or pass the stage to
 * GuildEnterStageWindow. mChapterDic, mCurShowChapter and mShowMaxChapter are shared by all the
 * drawing methods and are set up in the OnOpen callback, so Refresh needs that progress data to
 * have arrived first.
 */
using UnityEngine;
using System.Collections.Generic;
using ClientLocalMessages;
using Logic;

public class GuildStageWindow : tWindow
{
    /// <summary>
    /// Progress snapshot returned by RoleGuildData.GetStageWarProgress. Its items are also what the
    /// stage buttons carry as "DATA".
    /// </summary>
    private GuildStageInfo      mGuildStageInfo;
    /// <summary>
    /// Chapter number (scene ACT minus 500) mapped to that chapter's stages, in the order they were
    /// enumerated from mGuildStageInfo.
    /// </summary>
    private Dictionary<int, List<GuildStageInfoItem>>   mChapterDic;
    /// <summary>
    /// One-based chapter now on screen. It is kept between 1 and mShowMaxChapter by the arrow
    /// handlers.
    /// </summary>
    private int                 mCurShowChapter;
    /// <summary>
    /// Highest chapter the right arrow may reach. It is raised by InitMaxChapter when a chapter is
    /// fully cleared.
    /// </summary>
    private int                 mShowMaxChapter;

    #region tWindow 接口

    public GuildStageWindow()
        :base()
    {
    }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_stage_back_button", new WindowEventFactory(this, "StageBackButton"));
        EventCenter.StaticRegister("Button_guild_stage_left_button", new WindowEventFactory(this, "StageLeftButton"));
        EventCenter.StaticRegister("Button_guild_stage_right_button", new WindowEventFactory(this, "StageRightButton"));
        EventCenter.StaticRegister("Button_guild_stage_rule_button", new WindowEventFactory(this, "StageRuleButton"));
        EventCenter.StaticRegister("Button_guild_stage_rank_button", new WindowEventFactory(this, "StageRankButton"));
        EventCenter.StaticRegister("Button_guild_stage_add_button", new WindowEventFactory(this, "StageAddCountButton"));
        EventCenter.StaticRegister("Button_guild_stage_button", new WindowEventFactory(this, "GuildStageButton"));

        // Registers the quota purchase request used by StageAddCountButton.
        Net.Register("CS_RequestBuyQuota", new DefineFactory<NetRequest>(0, true));

        // A quota change, such as a purchase or an entry, reaches the static OnGameLogicEvent,
        // which only redraws the remaining-count text.
        LocalEventMessage.SubscribeOnLocalEvent(LocalEventType.CHAR_QUOTA_CHANGED,OnGameLogicEvent);
    }

    /// <summary>
    /// Static, so it looks the window up by name. It does nothing while the window is not open,
    /// because the labels it writes belong to the open window.
    /// </summary>
    public static void OnGameLogicEvent(LocalEventMsgEntry eventMsg)
    {
        GuildStageWindow wnd = UI.GetWindow("GuildStageWindow") as GuildStageWindow;
        if (wnd == null)
        {
            return;
        }

        if (wnd.IsOpen())
        {
            wnd.ShowSurplusCount();
        }
    }

    public override void OnOpen()
    {
        // Tells the parent guild window to show its guild stage panel. StageBackButton hides that
        // panel again.
        MyGuildWindow myGuildWnd = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if (myGuildWnd != null)
        {
            myGuildWnd.VisibleGuildStageInfo(true);
        }

        // The progress request is asynchronous. Nothing is drawn until it answers, and an error
        // just shows a message and leaves the window without data.
        RoleGuildData.GetStageWarProgress((error, stageInfo)=>
            {
                // The window may have been closed while the request was pending, and OnClose has
                // already cleared the state.
                if (!IsOpen())
                {
                    return;
                }

                if (error != ERROR_CODE.ERROR_NONE)
                {
                    UI.ShowTopMessage(error);
                    return;
                }

                // 初始化
                mCurShowChapter = 1;
                // Chapter 1 is always reachable. InitMaxChapter can only raise this value.
                mShowMaxChapter = 1;

                // 数据
                mGuildStageInfo = stageInfo;
                
                // The chapter map must be built before InitMaxChapter and Refresh, which both read
                // it.
                InitChapterDic();
                InitMaxChapter();

                Refresh();
        });
    }

    /// <summary>
    /// Rebuilds mChapterDic from the current progress data. On the way it copies each stage's
    /// claimed-award flag from the player's own stage data into the guild item.
    /// </summary>
    private void InitChapterDic()
    {
        if (mChapterDic != null)
        {
            mChapterDic.Clear();
        }
        mChapterDic = new Dictionary<int, List<GuildStageInfoItem>>();

        int chapterID = 0;
        foreach (GuildStageInfoItem stageItem in mGuildStageInfo.mStageInfoItems.Values)
        {
            // A stage with no matching player stage data keeps whatever claimed flag the server
            // item already had.
            StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageItem.mIndex);
            if (stageData != null)
                stageItem.mbHaveGetAward = stageData.mbAcceptedReward;

            // Chapters are numbered from the scene's ACT value: for example, ACT 501 gives chapter
            // 1 and ACT 503 gives chapter 3.
            chapterID = (int)stageItem.mSceneConfig["ACT"];
            chapterID -= 500;
            // Stages with an ACT of 500 or below have no chapter and are left out of the map
            // entirely.
            if (chapterID <= 0)
            {
                continue;
            }

            if (mChapterDic.ContainsKey(chapterID))
            {
                mChapterDic[chapterID].Add(stageItem);
            }
            else
            {
                List<GuildStageInfoItem> list = new List<GuildStageInfoItem>();
                list.Add(stageItem);

                mChapterDic.Add(chapterID,list);
            }
        }
    }

    /// <summary>
    /// A chapter counts as finished only when every stage in it has a nonzero clear count that has
    /// reached its goal. Each finished chapter unlocks the next one, capped at the number of
    /// chapters. Example with 3 chapters: if chapters 1 and 2 are finished, the values are min(3,
    /// 2) = 2 and min(3, 3) = 3, so mShowMaxChapter becomes 3. Because Max is used, the
    /// dictionary's iteration order does not matter.
    /// </summary>
    private void InitMaxChapter()
    {
        int maxChapter = mChapterDic.Count;
        foreach (var chapter in mChapterDic)
        {
            bool bFinish = true;
            foreach (var stageItem in chapter.Value)
            {
                // The zero test means a stage with a goal of 0 still counts as unfinished until it
                // has been cleared at least once.
                if (stageItem.mClearCount == 0 || stageItem.mClearCount < stageItem.mGoalCount)
                {
                    bFinish = false;
                    break;
                }
            }

            if (bFinish)
            {
                mShowMaxChapter = Mathf.Max(mShowMaxChapter,Mathf.Min(maxChapter,chapter.Key+1));
            }
        }
    }

    /// <summary>
    /// Redraws the whole window from mGuildStageInfo and mChapterDic. The second claim path and the
    /// OnOpen callback both call it after the data is in place.
    /// </summary>
    public override bool Refresh(object param = null)
    {
        SetAllLabels(GetSub("guild_stage_back_button"), GameCommon.Translate("返回"));
        SetAllLabels(GetSub("guild_stage_rank_button"), GameCommon.Translate("排行榜"));
        SetAllLabels(GetSub("guild_stage_rule_button"), GameCommon.Translate("规则"));

        // The daily bar compares the guild's participation today with the STAGE_DAILY_COUNT limit
        // from the guild record. For example, 3 of 10 gives a bar value of 0.3 and the text
        // "3/10".
        float todayTotal = (float)CharacterGameData.Self.mRoleGuildData.mRecord["STAGE_DAILY_COUNT"];
        float nowProgress = (float)mGuildStageInfo.mTodayParticipate;
        float percent = nowProgress / todayTotal;
        percent = Mathf.Clamp01(percent);
        UISlider barSprite = GetComponent<UISlider>("percent_bar");
        barSprite.value = percent;

        SetText("percent_text", string.Format("{0}/{1}", nowProgress, todayTotal));

        SetText("total_progress", mGuildStageInfo.mNowProgress.ToString());

        // Hides every chapter container, including clones made by ShowChapterInfo, so that only
        // the current chapter is shown again below.
        int maxChapter = mChapterDic.Count;
        for (int i=1;i<=maxChapter;i++)
        {
            SetVisible(false, "stages_chapter_" + i.ToString());
        }

        ShowChapterName();
        ShowAddButton();
        ShowSurplusCount();
        VisibleTurnButton();
        ShowChapterInfo();

        return true;
    }

    /// <summary>
    /// The chapter title is a sprite whose name ends in the chapter number, so chapter 2 uses
    /// "gq3_tt_zj_2".
    /// </summary>
    private void ShowChapterName()
    {
        UISprite sprite = GetComponent<UISprite>("chapter_icon");
        sprite.spriteName = "gq3_tt_zj_" + mCurShowChapter.ToString();
        sprite.MakePixelPerfect();
    }
    
    /// <summary>
    /// The buy button appears only if quota config record 1 allows at least one purchase. A missing
    /// record also hides it.
    /// </summary>
    private void ShowAddButton()
    {
        int maxCount = 0 ;
        DataTable.DataRecord record = DataCenter.mPeriodQuotasConfig.GetRecord(1);
        if (record != null)
        {
            maxCount = (int)record["MAX_BUY_COUNT"];
        }

        SetVisible(maxCount > 0, "guild_stage_add_button");
    }

    /// <summary>
    /// Shows "remaining/total" for today's guild stage entries.
    /// </summary>
    private void ShowSurplusCount()
    {
        int count = CharacterGameData.Self.mPeriodQuotas.GetQuotaTotalCount(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        int leftTime = CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        SetText("surplus_count", string.Format("{0}/{1}", leftTime, count));
    }

    /// <summary>
    /// Draws the current chapter's stages onto its container. It does nothing for a chapter number
    /// that has no entry in mChapterDic.
    /// </summary>
    private void ShowChapterInfo()
    {
        if (!mChapterDic.ContainsKey(mCurShowChapter))
        {
            return;
        }

        List<GuildStageInfoItem> lst = mChapterDic[mCurShowChapter];
        const string prefix = "stages_chapter_";
        GameObject temple_stage_info = GetSub("stage_info_model");
        GameObject chapter = GetSub(prefix + mCurShowChapter.ToString());
        // Chapters without their own container reuse chapter 1's layout: it is cloned at the same
        // position and renamed so that later GetSub calls find the clone.
        if (chapter == null)
        {
            GameObject temple_chapter = GetSub("stages_chapter_1");
            chapter = NGUITools.AddChild(temple_chapter.transform.parent.gameObject,temple_chapter);
            chapter.name = prefix + mCurShowChapter.ToString();
            chapter.transform.localPosition = temple_chapter.transform.localPosition;
        }
        chapter.SetActiveBetter(true);

        // Stage slots are named by chapter then list position, so stage 0 of chapter 2 is
        // "point_20".
        string prefixname = "point_" + mCurShowChapter.ToString();
        for (int i = 0, maxCount = lst.Count; i < maxCount; ++i )
        {
            GuildStageInfoItem info = lst[i];
            GameObject point_item = GameCommon.FindObject(chapter, prefixname + i.ToString());
            if (point_item == null)
            {
                LOG.logError(string.Format("can not find gameObject >>> stages_chapter_{0} / {1}", mCurShowChapter, prefixname+i.ToString()));
                continue;
            }

            // The stage info widget is cloned from the hidden model on first use and found by name
            // afterwards.
            GameObject stageobj = GameCommon.FindObject(point_item, "stage_info");
            if (stageobj == null)
            {
                stageobj = NGUITools.AddChild(point_item, temple_stage_info);
                stageobj.SetActiveBetter(true);
                stageobj.name = "stage_info";
            }
            
            DataTable.DataRecord SceneConfigRec = info.mSceneConfig;
            if (SceneConfigRec == null)
            {
                LOG.logError("SceneConfig DataRecord is null >>>" + info.mIndex);
                continue;
            }

            int iBossMoncterID = (int)SceneConfigRec["UI_MONSTER"];
            int bossid = (int)SceneConfigRec["BOSS_CONFIG"];
            // A nonzero BOSS_CONFIG means UI_MONSTER is read as a boss id rather than a monster
            // id, which decides which table supplies the face icon.
            bool isBoss = (bossid != 0);
            DataTable.DataRecord monsterCfgRec = (isBoss) ? DataCenter.mBossConfigTable.GetRecord(iBossMoncterID)
                                                          : DataCenter.mMonsterConfigTable.GetRecord(iBossMoncterID);
            if (monsterCfgRec != null)
            {
                UISprite headicon = GameCommon.FindComponent<UISprite>(point_item, "head_icon");
                if (headicon != null)
                {
                    headicon.gameObject.SetActiveBetter(true);
                    GameCommon.SetSprite(headicon.gameObject, (string)monsterCfgRec["FACE_ATLAS"], (string)monsterCfgRec["FACE_ID"]);
                }
            }

            UISprite property_icon = GameCommon.FindComponent<UISprite>(stageobj, "property_icon");
            if (property_icon != null)
            {
                eProperty mProperty = (eProperty)(int)SceneConfigRec["PROPERTY"];
                property_icon.spriteName = UICommon.GetPropertySpriteName(mProperty);
            }

            int count = info.mClearCount;
            // The goal is floored at 1 to avoid dividing by zero. The percentage is clamped and
            // truncated: for example, 3 clears of 4 gives 75 and 5 clears of 4 gives 100.
            int total = Mathf.Max(1,info.mGoalCount);
            float percent = ((float)count) / ((float)total);
            percent = Mathf.Clamp01(percent);
            int percentNum = (int)(percent * 100.0);

            // The award icon shows only for a full stage whose reward is unclaimed, the same
            // condition GuildStageButton uses to claim instead of entering.
            GameCommon.SetUIVisiable(stageobj, "award_icon", percent >= 1.0f && !info.mbHaveGetAward);
            GameCommon.SetUIText(stageobj, "percent", string.Format("{0}%", percentNum));
            // Attaches the stage item to its button for GuildStageButton to read back.
            GameCommon.GetButtonData(stageobj, "guild_stage_button").set("DATA", info);
        }
    }

    /// <summary>
    /// The left arrow hides on chapter 1 and the right arrow hides on the last unlocked chapter.
    /// </summary>
    private void VisibleTurnButton()
    {
        SetVisible(mCurShowChapter > 1,"guild_stage_left_button");
        SetVisible(mCurShowChapter < mShowMaxChapter,"guild_stage_right_button");
    }

    /// <summary>
    /// Must run before mCurShowChapter changes, because it addresses the container of the chapter
    /// being left.
    /// </summary>
    private void VisiblePreviousStageParent(bool visible)
    {
        const string prefix = "stages_chapter_";
        SetVisible(visible, prefix+mCurShowChapter.ToString());
    }

    /// <summary>
    /// Clears the chapter state. The next OnOpen rebuilds it from fresh server data.
    /// </summary>
    public override void OnClose()
    {
        // 清理
        mCurShowChapter = 0;
        mShowMaxChapter = 0;

        if (mChapterDic != null)
        {
            mChapterDic.Clear();
        }

        mChapterDic = null;
    }

    #endregion

    #region 点击

    public void StageBackButton(NiceData data)
    {
        // The window closes only if the guild function window actually opened, so a failed open
        // leaves the player here.
        if (UI.OpenWindow("MyGuildFunctionInfoWindow")!=null)
        {
            this.Close();
            MyGuildWindow p = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (p != null)
            {
                p.VisibleGuildStageInfo(false);
            }

        }            
    }

    public void StageLeftButton(NiceData data)
    {
        VisiblePreviousStageParent(false);

        // The arrow buttons are already hidden at the limits, and the clamp keeps a stray click
        // within the range.
        mCurShowChapter--;
        mCurShowChapter = Mathf.Max(mCurShowChapter,1);

        VisibleTurnButton();
        ShowChapterName();
        ShowChapterInfo();
    }

    public void StageRightButton(NiceData data)
    {
        VisiblePreviousStageParent(false);

        mCurShowChapter++;
        mCurShowChapter = Mathf.Min(mCurShowChapter, mShowMaxChapter);

        VisibleTurnButton();
        ShowChapterName();
        ShowChapterInfo();
    }

    public void StageRuleButton(NiceData data)
    {
        UI.OpenWindow("GuildStageRuleWindow");
    }

    /// <summary>
    /// Leaves the guild screens for the ranking window. Its close callback swaps the main window
    /// back out and reopens the guild window with the values set below.
    /// </summary>
    public void StageRankButton(NiceData data)
    {
        // 打开排行榜
        tWindow rankWnd = UI.GetWindow("RankingWindow");
        if (rankWnd != null)
        {
            rankWnd.mClickCloseCallBack = () =>
            {
                UI.CloseWindow("MainWindow", true);
                tWindow winow = UI.GetWindow("MyGuildWindow");
                if (winow != null)
                {
                    winow.set("NOT_NEED_REFRESH", true);
                    winow.set("SECOND_TYPE", 6206);
                    winow.Open(3);
                }
            };
            rankWnd.Open(5);
            UI.OpenWindow("MainWindow");
            UI.CloseWindow("MyGuildWindow", true);
        }
    }

    /// <summary>
    /// Buying is allowed only when no entries are left and today's purchases are below the cap. The
    /// price rises with each purchase.
    /// </summary>
    public void StageAddCountButton(NiceData data)
    {
        if (CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_STAGE_QUOTA)>0)
        {
            UI.ShowTopMessage(GameCommon.Translate("你还有剩余次数,暂时不能购买"));
            return;
        }
        
        int needVip = 0;
        int cost = 0;
        DataTable.DataRecord record = DataCenter.mPeriodQuotasConfig.GetRecord(1);
        if (record != null)
        {
            // If record 1 is missing, both values stay 0, so the cap check below always reports
            // the daily limit.
            needVip = (int)record["MAX_BUY_COUNT"];
            cost = (int)record["DIAMOND_COST"];
        }
        else
        {
            LOG.logError("PeriodQuotaConfig DataRecord is null >>> " + 1);
        }

        int buy_count = CharacterGameData.Self.mPeriodQuotas.GetQuotaExtraCount(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
        if (buy_count >= needVip)
        {
            UI.ShowTopMessage(GameCommon.Translate("今日已达到购买上限,请明日再来"));
            return;
        }

        string strLog = GameCommon.Translate("购买一次公会副本进入机会需要消耗");

        // The price rises linearly: with a cost of 20 and 2 purchases already made, the third
        // costs 20 × 3 = 60.
        int price = cost * (buy_count + 1);
        UI.OpenMessageWithSpriteWindow(strLog, 1, 0, price, (isOK) =>
        {
            if (!isOK)
            {
                return;
            }

            // Diamonds are checked only after the player confirms, and the server makes the actual
            // purchase.
            if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND,0,price,true))
            {
                return;
            }

            NetRequest req = Net.Start("CS_RequestBuyQuota") as NetRequest;
            req.set("QUOTA_ID", 1);
            req.Start((buyResp) =>
            {
                int result = (int)buyResp["RESULT"];
                if (result == 1)
                {
                    // A RESULT of 1 means success. The count text is redrawn here as well as by
                    // the quota-change event.
                    ShowSurplusCount();
                }
                else
                {
                    UI.ShowTopMessage((ERROR_CODE)result);
                }
            });
        });
    }

    /// <summary>
    /// The same button claims a cleared stage's progress award or, in every other case, opens the
    /// entry window for that stage.
    /// </summary>
    public void GuildStageButton(NiceData data)
    {
        GuildStageInfoItem stageInfo = data.getObject("DATA") as GuildStageInfoItem;
        if (stageInfo == null)
        {
            return;
        }

        // 副本奖励
        if (stageInfo.mClearCount != 0 && 
            stageInfo.mClearCount >= stageInfo.mGoalCount &&
            !stageInfo.mbHaveGetAward)
        {
                NetRequest req = Net.StartEvent("CS_RequestGuildProgressAward") as NetRequest;
                req.set("STAGE_INDEX",stageInfo.mIndex);
                req.Start((rsp) =>
                    {
                        int result = (int)rsp.get("RESULT");
                        if (result != 1)
                        {
                            UI.ShowTopMessage((ERROR_CODE)result);
                            return;
                        }

                        // Marks the award claimed in the player's stage data as well, so that
                        // InitChapterDic keeps the flag on the next open.
                        StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(stageInfo.mIndex);
                        if (stageData != null)
                        {
                            stageData.mbAcceptedReward = true;
                        }
                        stageInfo.mbHaveGetAward = true;

                        // 获得奖励
                        int count = (int)rsp.get("COUNT");
                        if (count > 0)
                        {
                            List<ResourceReward> rewardList =new List<ResourceReward>();
                            for (int i = 0; i < count; ++i)
                            {
                                int type = (int)rsp.get("RES_TYPE" + (1 + i));
                                int index = (int)rsp.get("RES_INDEX" + (1 + i));
                                int num = (int)rsp.get("RES_COUNT" + (1 + i));

                                rewardList.Add(new ResourceReward
                                                   {
                                                       mRewardType = type,
                                                       mRewardID = index,
                                                       mRewardCount = num
                                                   });
                            }

                            GainRewardWindow wnd = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                            if (wnd != null)
                            {
                                // Closing first makes the reward window open again with the new
                                // title and list rather than keep an earlier one.
                                if (wnd.IsOpen())
                                {
                                    wnd.Close();
                                }

                                wnd.mTitleName = GameCommon.Translate("进度奖励");
                                wnd.mRewardList = rewardList;
                                wnd.Open(null);
                            }
                        }

                        // Redraws only if still open, which hides the award icon just claimed.
                        if (IsOpen())
                        {
                            Refresh();
                        }
                    });
        }
        else
        {
            UI.OpenWindow("GuildEnterStageWindow", stageInfo);
        }
    }

    #endregion
}
