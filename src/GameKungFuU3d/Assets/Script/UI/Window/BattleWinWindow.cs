/*
 * Shows the victory settlement screen after a stage is cleared. Open picks an auto-return
 * countdown from the troop state, sets the portrait and entry tweens, then passes the settlement
 * event to Refresh. Refresh builds one of two layouts: an activity or guild-stage description, or
 * up to three star results. It then fills the experience bar and the reward grid. The experience
 * bar animates from a level and exp snapshot that InitOldLevelAndExp must take before Open;
 * GetAndExp measures the gain and UpdateProgress steps toward the role's current values. BackTown
 * and FightAgain, registered in Init, leave the screen by sending network events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Data;
using Logic;

//战斗胜利窗口
public class BattleWinWindow : tWindow {

    /// <summary>
    /// Snapshot of level and exp taken by InitOldLevelAndExp; UpdateProgress then advances them as
    /// the animation cursor until they match the role's current data. OnClose resets both to 0.
    /// </summary>
    private int mOldLevel = 0;
    private int mOldExp = 0;

    /// <summary>
    /// Cached by Refresh for UpdateProgress; if either is null, UpdateProgress stops the animation.
    /// </summary>
    private UISlider mExpBar = null;
    private UILabel mSliderLabel = null;

    /// <summary>
    /// Reward entries for the main grid, rebuilt on each Refresh with first-clear rewards appended
    /// last.
    /// </summary>
    private List<ResourceData> mItemList = new List<ResourceData>();

    /// <summary>
    /// Seconds before the automatic return; 0 or less means no countdown is started.
    /// </summary>
    public int mCountDown = 10;

    /// <summary>
    /// Cached so the countdown loop reuses a single wait object every second.
    /// </summary>
    WaitForSeconds mOneSecondWaiter = new WaitForSeconds(1f);

    public BattleWinWindow()
    {

    }

    public override void Init()
    {
        // Both return buttons, the standalone one and the one in the retry panel, lead to the same
        // BackTown handler.
        EventCenter.StaticRegister("Button_win_goto_town_button", new WindowEventFactory(this, "BackTown"));
        EventCenter.StaticRegister("Button_fight_again_goto_town_button", new WindowEventFactory(this, "BackTown"));
        EventCenter.StaticRegister("Button_win_fight_again", new WindowEventFactory(this, "FightAgain"));
    }

    public override void Open(object param)
    {
        base.Open(param);

        //结算倒计时
        mCountDown = (int)DataCenter.mGlobalConfig.GetData("SETTLEMENT_COUNT_DOWN", "VALUE");

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
        AdjustTopEffectPosition();

        // Recomputes mCountDown from the troop state, replacing the value read just above; this is
        // the value SettlementCountDown uses.
        CheckTeamAutoActivity();

        SetWholeBodyTextureInfo();

        int sound = (int)DataCenter.mGlobalConfig.GetData("ClearStage", "VALUE");
        Sound.PlayAudioInMainCamera(sound, "_ClearStage");

        var okButton = GetSub("win_goto_town_button");
        SetAllLabels(okButton, GameCommon.Translate("返回城镇"));
        // The button's parent slides in from the right after a one-second delay.
        ShowTweenIntoScreenFromRight(okButton.transform.parent.gameObject, 1);

        // Refresh clears the list again; rewards never build up across repeated opens.
        mItemList.Clear();
        Refresh(param);

        ShowTweenIntoScreenFromLeft();

        // Runs after Refresh so the countdown label starts from the button text already set for
        // this round.
        SettlementCountDown();
    }

    /// <summary>
    /// 检查队伍自动活动
    /// </summary>
    void CheckTeamAutoActivity()
    {
        // Default is no countdown: a player without troop data, or without a troop, must leave by
        // pressing a button.
        mCountDown = 0;

        var rtd = CharacterGameData.Self.mRoleTroopData;
        if (rtd == null)
        {
            return;
        }

        if (rtd.HaveTroop())
        {
            if (DailyActivity.IsAutoActivity())
            {
                // Auto activity returns after only two seconds; a troop of one member outside auto
                // activity keeps 0 and gets no countdown.
                mCountDown = 2;
            }
            else if (rtd.mTroopData != null && rtd.mTroopData.mMemberCount > 1)
            {
                mCountDown = (int)DataCenter.mGlobalConfig.GetData("SETTLEMENT_COUNT_DOWN", "VALUE");
            }
        }
    }

    /// <summary>
    /// 结算倒计时
    /// </summary>
    void SettlementCountDown()
    {
        if (mCountDown > 0)
        {
            this.StartCoroutine( _SettlementCountDown(mCountDown));
        }
    }

    /// <summary>
    /// Decrements before displaying, so a start of 10 shows 9 down to 0, one per second, and exits
    /// after ten waits; a fractional start below 1 exits at once.
    /// </summary>
    IEnumerator _SettlementCountDown(float seconds)
    {
        //返回按钮的文本(如: 返回)
        var btnText = string.Empty;
        var btnGObj = GetSub("win_goto_town_button");
        if(btnGObj != null)
        {
            var label = btnGObj.GetComponentInChildren<UILabel>();
            if(label != null)
            {
                btnText = label.text;
            }
        }

        while(true)
        {
            if(seconds < 1f)
            {
                break;
            }
            --seconds;
            if (btnGObj != null)
            {
                GameCommon.SetAllLabelText(btnGObj, string.Format("{0}({1:D1})", btnText, (int)seconds));
            }

            yield return mOneSecondWaiter;
        }

        // Only the troop leader returns automatically, as does a player whose troop data is gone;
        // followers stay on the screen and wait for the leader.
        var rtd = CharacterGameData.Self.mRoleTroopData;
        if (rtd == null)
        {
            BackTown(null);
            yield break;
        }

        if (rtd.HaveTroop() && rtd.mbIsLeader)
        {
            BackTown(null);
        }
    }

    public override void OnClose()
    {
        mOldExp = 0;
        mOldLevel = 0;

        mExpBar = null;
        mSliderLabel = null;

        // Stops the countdown and the delayed reveal coroutines so none of them run against a
        // closed window.
        this.StopAllCoroutine();

        UI.CloseWindow("BattleWindow");
    }

    /// <summary>
    /// 刷新窗口
    /// </summary>
    public override bool Refresh(object param)
    {
        // The settlement event carries all results: EXP, ACT_COUNT, STAR_n, the AW_ and FW reward
        // slots, and the king ruins special award fields.
        tEvent settlementData = param as tEvent;

        GameObject activityObj = GetSub("activity_info");
        GameObject levelObj = GetSub("level_info");
        GameObjectExt.SetActiveBetter(levelObj, true);
        GameObject rewarObj = GetSub("reward_info");
        GameObject starObj = GetSub("star_info");

        int actId = (int)GameScene.Self.mConfig["ACTIVITY_ID"];
        // A positive ACTIVITY_ID marks an activity stage; stage TYPE 116 is the guild stage.
        // Either one replaces the star layout with the description layout.
        bool isActivity = actId > 0;

        int type = (int)GameScene.Self.mConfig["TYPE"];

        bool bGuildStage = (type == 116);

        var starData = DataCenter.mStageStar.GetRecord(GameScene.Self.mConfigID);
        // The star panel needs a star record for this stage and is never used for activity or
        // guild stages.
        if (starData == null || isActivity || bGuildStage)
        {
            GameObjectExt.SetActiveBetter(starObj, false);
            ShowStarEffect(false);
        }

        if(isActivity || bGuildStage)
        {
            GameObjectExt.SetActiveBetter(activityObj, true);

            bool bWaiZhuan = (GameScene.Self is WaiZhuanScene);

            GameCommon.SetUIVisiable(activityObj, bWaiZhuan, "wai_zhuan_icon");

            // descStr opens with this color tag; each later "[-]" closes the current NGUI color so
            // a new one can be pushed, then the base color is restored.
            string color = GameCommon.GetStrColorByRGB(250, 215, 15);

            var descStr = color;
            float descLabelY = 0f;
            if(bWaiZhuan)
            {
                //外传副本
                GameObjectExt.SetActiveBetter(levelObj, false);
                rewarObj.transform.localPosition = new Vector3(0f, 28f, 0f);
                descLabelY = 125f;

                int waiZhuanId = (int)GameScene.Self.mConfig["ACTIVITY_SMALL_ID"];
                // Integer division maps the small activity id to a biography id (for example 123
                // gives 12); the first config record with that BIOGRAPHY_ID supplies the name,
                // which stays empty if none matches.
                int biographyId = waiZhuanId / 10;
                string biographyName = string.Empty;
                foreach (var wde in DataCenter.mWaiZhuanConfig.GetAllRecord().Values)
                {
                    if ((int)wde["BIOGRAPHY_ID"] == biographyId)
                    {
                        biographyName = (string)wde["NAME"];
                        break;
                    }
                }
                descStr += string.Format(GameCommon.Translate("完成外传《{0}》"), biographyName);
            }
            else if(bGuildStage)
            {
                //公会副本
                descLabelY = 125f;
                string completedColor = GameCommon.GetStrColorByRGB(240, 30, 50);
                int circleType = CharacterGameData.Self.mPeriodQuotas.GetQuotaPeriod(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
                string dayType = (circleType == 2) ? GameCommon.Translate("本周") : GameCommon.Translate("今日");
                string actName = GameCommon.Translate("公会副本");
                descStr += string.Format(GameCommon.Translate("{0}已参加{1}"), dayType, actName);
                bool haveCompleted = false;//所有挑战次数完成
                int quota = CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
                int quotaAll = CharacterGameData.Self.mPeriodQuotas.GetQuotaTotalCount(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
                // Shows the total count minus GetQuota over the total; for example, a total of 3
                // and GetQuota 1 displays "2/3".
                quota = quotaAll - quota;
                int count = (int)settlementData.get("ACT_COUNT");
                if (haveCompleted)
                {
                    descStr += string.Format("[-]{0}", completedColor);
                }
                descStr += string.Format("{0}/{1}", quota, quotaAll);
                if (haveCompleted)
                {
                    descStr += string.Format("[-]{0}", color);
                }
                descStr += GameCommon.Translate("次");
            }
            else
            {
                //正常活动
                levelObj.transform.localPosition = new Vector3(0f, 32f, 0f);
                rewarObj.transform.localPosition = new Vector3(0f, 18f, 0f);
                descLabelY = 102f;

                if (type == 119)
                {
                    //试炼之塔
                    int towerId = (int)GameScene.Self.mConfig["ACTIVITY_SMALL_ID"];
                    string lightGreenColor = GameCommon.GetStrColorByRGB(103, 233, 92); //浅绿色
                    // Tower stages (TYPE 119) show the small activity id as the floor number,
                    // highlighted in light green.
                    descStr += string.Format(GameCommon.Translate("试炼之塔[-] {0}{1}[-]{2}层"), lightGreenColor, towerId, color);
                }
                else
                {
                    //处理活动
                    ActivityDataEntry entry = CharacterGameData.Self.mActivityData.GetActivityEntry(actId);
                    if (entry != null)
                    {
                        string completedColor = GameCommon.GetStrColorByRGB(240, 30, 50);
                        int circleType = (int)entry.mActivityConfigRecord["CIRCLE_TYPE"];
                        string dayType = (circleType == 2) ? GameCommon.Translate("本周") : GameCommon.Translate("今日");
                        string activityName = (string)entry.mActivityConfigRecord["NAME"];
                        descStr += string.Format(GameCommon.Translate("{0}已参加{1}"), dayType, activityName);
                        bool haveCompleted = entry.HaveAllComplete();
                        int count = (int)settlementData.get("ACT_COUNT");
                        if (haveCompleted)
                        {
                            descStr += string.Format("[-]{0}", completedColor);
                        }
                        // A TotalCount of 0 or less is shown as unlimited, with only the count
                        // used so far.
                        if (entry.TotalCount > 0)
                        {
                            descStr += string.Format("{0}/{1}", count, entry.TotalCount);
                        }
                        else
                        {
                            descStr += string.Format(GameCommon.Translate("{0}/不限"), count);
                        }

                        // When every run is done, the count is wrapped in red, the base color is
                        // restored, and a second line saying the activity is finished is appended.
                        if (haveCompleted)
                        {
                            descStr += string.Format("[-]{0}", color);
                        }
                        descStr += GameCommon.Translate("次");

                        if (haveCompleted)
                        {
                            descStr += string.Format(GameCommon.Translate("[-]\n{0}{1}已完成{2}"), completedColor, dayType, activityName);
                        }
                    }
                }
            }
            UILabel desLabel = GameCommon.FindComponent<UILabel>(activityObj, "activity_des");
            Vector3 pos = desLabel.transform.localPosition;
            desLabel.transform.localPosition = new Vector3(pos.x, descLabelY, 0f);

            desLabel.text = descStr;

            bool bKingRuins = false;
            if(isActivity)
            {
                var actRecord = DataCenter.mActivetyConfig.GetRecord(actId);
                if(actRecord != null)
                {
                    // Activity config TYPE 10 marks the king ruins activity, which replaces the
                    // level panel with a special award slot.
                    bKingRuins = (int)actRecord["TYPE"] == 10;//王者遗迹
                }
            }

            GameObject ta = GameCommon.FindObject(activityObj, "king_ruins_award");
            GameObjectExt.SetActiveBetter(ta, bKingRuins);
            if(bKingRuins)
            {
                GameObjectExt.SetActiveBetter(levelObj, false);

                int specAwardType = (int)settlementData["SPEC_AWARD_TYPE"];
                int specAwardID = (int)settlementData["SPEC_AWARD_ID"];
                int specAwardNum = (int)settlementData["SPEC_AWARD_NUM"];
                List<ResourceData> specList = new List<ResourceData>();
                // The special award is shown only when the event carries a positive type. The text
                // names the player as leader (green) or member (orange); otherwise the award block
                // is hidden and the grid is given an empty list.
                if (specAwardType > 0)
                {
                    var bLeader = (bool)settlementData["IS_LEADER"];
                    string role = bLeader ? GameCommon.Translate("队长") : GameCommon.Translate("队员");
                    string roleColor = bLeader ? GameCommon.GetStrColorByRGB(15, 255, 75) : GameCommon.GetStrColorByRGB(255, 120, 15);
                    string rewardTextColor = GameCommon.GetStrColorByRGB(255, 215, 15);
                    string str = string.Format(GameCommon.Translate("{0}{1}[-]{2}专属奖励"), roleColor, role, rewardTextColor);
                    GameCommon.SetUIText(ta, "king_suins_reward_text", str);
                    specList.Add(new ResourceData
                    {
                        meType = (RESOURCE_TYPE)specAwardType,
                        mIndex = specAwardID,
                        mNum = specAwardNum,
                    });
                }
                else
                {
                    GameObjectExt.SetActiveBetter(ta, false);
                }

                UIGrid kingRuinsGrid = GameCommon.FindComponent<UIGrid>(activityObj, "king_ruins_grid");
                ShowAward(kingRuinsGrid, specList);
            }
        }
        else
        {
            GameObjectExt.SetActiveBetter(levelObj, true);
            levelObj.transform.localPosition = Vector3.zero;
            rewarObj.transform.localPosition = Vector3.zero;
            int starCount = 0;
            if (starData != null)
            {
                GameObjectExt.SetActiveBetter(starObj, true);
                ShowStarEffect(true);
                string orangeColor = GameCommon.GetStrColorByRGB(250, 215, 15);
                Color orangeOut = new Color(0.2549019607843137f, 0.117647058823529f, 0.01960784313725490f);
                string lightGrayColor = GameCommon.GetStrColorByRGB(210, 210, 210);
                // Checks stars 1 to 3; each STAR_n flag grays or lights its icon, picks the text
                // colors and is counted into starCount. The rows slide in with delays of 0.3, 0.4
                // and 0.5 seconds.
                for (int i = 1; i < 4; ++i)
                {
                    var starItemObj = GameCommon.FindObject(starObj, "star_" + i);
                    if (starItemObj == null)
                    {
                        continue;
                    }
                    var reachText = (bool)settlementData.get("STAR_" + i);
                    if (reachText)
                    {
                        ++starCount;
                    }
                    UICommon.SetUISpriteGrayState(starItemObj, "star_icon", !reachText);
                    UILabel desLabel = GameCommon.FindComponent<UILabel>(starItemObj, "des");
                    desLabel.effectColor = reachText ? orangeOut : Color.black;

                    var desText = (string)starData["SHOW_TEXT_" + i];
                    desLabel.text = (reachText ? orangeColor : lightGrayColor) + desText;

                    ShowTweenIntoScreenFromRight(starItemObj, 0.2f + 0.1f * i);
                }
            }
            ShowStarEffect(starData != null, starCount);
            // In the star layout the activity panel is shown only when there is no star record,
            // with its king ruins and side-story parts hidden.
            GameObjectExt.SetActiveBetter(activityObj, starData == null);
            GameCommon.SetUIVisiable(activityObj, false, "wai_zhuan_icon", "king_ruins_award");
        }

        if (levelObj.activeSelf)
        {
            float changeNumTime = 1f;

            int addExp = (int)settlementData.get("EXP");

            GameCommon.SetUIText(levelObj, "level_label", string.Format("{0}", mOldLevel));
            mExpBar = GameCommon.FindComponent<UISlider>(levelObj, "exp_bar");
            mSliderLabel = GameCommon.FindComponent<UILabel>(levelObj, "slider_label");
            int levelExp = (int)DataCenter.mLevelExp.GetData(mOldLevel, "LEVEL_EXP");
            mSliderLabel.text = string.Format("{0}/{1}", mOldExp, levelExp);
            // Guards the division below for a level without an exp requirement; the label above
            // still shows the raw 0.
            if (levelExp == 0)
            {
                levelExp = 1;
            }

            float value = (float)mOldExp / levelExp;
            mExpBar.value = value;

            // After the level panel slides in, the full gain is measured and UpdateProgress is
            // scheduled. Each step is at least 1 and sized to finish in about changeNumTime
            // seconds: for a gain of 600 at a deltaTime of 0.016, each call adds 9.
            ShowTweenIntoScreenFromRight(levelObj, 0.7f, delegate()
            {
                int expAfterMerge;
                GetAndExp(out expAfterMerge);
                if (expAfterMerge > 0)
                {
                    float deltaTime = Time.deltaTime;
                    EventCenter.WaitUpdate(this, "UpdateProgress", Math.Max(1, (int)(expAfterMerge * deltaTime / changeNumTime)), deltaTime);
                }
            });
        }

        mItemList.Clear();

        int guildFunds = (int)settlementData.get("GUILD_FUNDS");
        if (guildFunds > 0)
        {
            mItemList.Add(new ResourceData
            {
                mIndex = 0,
                mNum = guildFunds,
                meType = RESOURCE_TYPE.RESOURCE_GUILD_FUNDS
            });
        }
        int guildExp = (int)settlementData.get("GUILD_EXP");
        if (guildExp > 0)
        {
            mItemList.Add(new ResourceData
            {
                mIndex = 0,
                mNum = guildExp,
                meType = RESOURCE_TYPE.RESOURCE_GUILD_EXP
            });
        }

        // Normal reward slots are read from AW_TYPE_1 to AW_TYPE_9; a type of 0 or less leaves the
        // slot empty.
        for (int i = 1; i < 10; i++)
        {
            int awardType = (int)settlementData.get("AW_TYPE_" + i);
            if (awardType > 0)
            {
                int id = (int)settlementData.get("AW_INDEX_" + i);
                int num = (int)settlementData.get("AW_NUM_" + i);
                mItemList.Add(new ResourceData
                {
                    mIndex = id,
                    mNum = num,
                    meType = (RESOURCE_TYPE)awardType,
                });
            }
        }

        int firstAwardCount = 0;
        // First-clear slots 1 and 2 use keys without an underscore and are appended last, so
        // ShowAward can flag the tail of the list.
        for(int i = 1; i < 3; ++i)
        {
            int firstAwardType = (int)settlementData.get("FW_TYPE" + i);
            if (firstAwardType > 0)
            {
                int id = (int)settlementData.get("FW_INDEX" + i);
                int num = (int)settlementData.get("FW_NUM" + i);
                ++firstAwardCount;
                mItemList.Add(new ResourceData
                {
                    mIndex = id,
                    mNum = num,
                    meType = (RESOURCE_TYPE)firstAwardType,
                });
            }
        }

        UIGrid grid = GetComponent<UIGrid>("reward_grid");

        ShowAward(grid, mItemList, firstAwardCount);

        //如果为队伍 && 不为队长 则设置不可点击左下角的按钮
        bool isTroopFollower = CharacterGameData.Self.mRoleTroopData != null && CharacterGameData.Self.mRoleTroopData.HaveTroop() && !CharacterGameData.Self.mRoleTroopData.mbIsLeader;
        EnableReturnButton(!isTroopFollower);

        return true;
    }

    /// <summary>
    /// 显示奖励
    /// </summary>
    /// <param name="grid"></param>
    /// <param name="itemList"></param>
    void ShowAward(UIGrid grid, List<ResourceData> itemList, int firstAwardCount = 0)
    {
        int count = itemList.Count;
        grid.MaxCount = count;
        List<Transform> itemTrans = grid.GetChildList();
        for (int i = 0; i < count; ++i)
        {
            GameObject iconObj = itemTrans[i].gameObject;
            var data = itemList[i];
            UICommon.SetResSprite(iconObj, "item_icon", data.meType, data.mIndex);
            GameObject go = GameCommon.FindObject(iconObj, "small_tips_button");
            GameCommon.GetButtonData(go).set("INDEX", data.mIndex);
            GameCommon.GetButtonData(go).set("TYPE", (int)data.meType);

            UICommon.SetResFrameSprite(iconObj, "frame_icon", data.meType, data.mIndex, data.mNum);

            // The quantity label is shown only for a positive amount.
            GameCommon.SetUIVisiable(iconObj, "num", data.mNum > 0);
            if(data.mNum > 0)
            {
                GameCommon.SetUIText(iconObj, "num", data.mNum.ToString());
            }

            GameCommon.SetUIVisiable(iconObj, i >= count - firstAwardCount, "first_clear_icon");

            GameObjectExt.SetActiveBetter(iconObj, false);

            this.StartCoroutine(WaitForSeconds(delegate
            {
                if (iconObj != null)
                {
                    GameObjectExt.SetActiveBetter(iconObj, true);
                    Anim(iconObj);
                }
            }, 0.1f * i));
        }

    }

    /// <summary>
    /// 调整顶部特效的位置
    /// </summary>
    void AdjustTopEffectPosition()
    {
        var topEffectInfo = GetSub("top_effect_info");
        if(topEffectInfo == null)
        {
            return;
        }
        UIRoot uiRoot = MainStart.msUIRoot;
        // When the UI root's active height differs from its manual height, the screen is being
        // scaled away from the design height and the top effect is lowered by 30 units.
        if(uiRoot.activeHeight != uiRoot.manualHeight)
        {
            topEffectInfo.transform.localPosition = new Vector3(0f, -30f, 0f);
        }
        else
        {
            topEffectInfo.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 设置全身像的贴图信息
    /// </summary>
    void SetWholeBodyTextureInfo()
    {
        var obj = GetSub("whole_body_texture_info");

        string name = "js3_6"; //狄青
        // Occupation 1 uses the "js3_5" portrait; every other occupation uses "js3_6".
        if(CharacterGameData.Self.mRoleBaseData.mOccupation == 1)//高漸離
        {
            name = "js3_5";
        }

        string path = "Resources/UI/Texture/Settlement/" + name;
        Texture texture = GameCommon.LoadTexture(path, LOAD_MODE.RESOURCE);
        // On a load failure the error is logged and both the UI texture and the frame renderer
        // keep their previous texture.
        if(texture == null)
        {
            LOG.logError("LoadTexture fail >>> " + path);
            return;
        }
        UITexture uiTexture = GameCommon.FindComponent<UITexture>(obj, "whole_body_texture");
        if(uiTexture != null)
        {
            uiTexture.mainTexture = texture;
        }
        GameObject effectObj = GameCommon.FindObject(obj, "whole_body_texture_effect");
        Renderer mesh = GameCommon.FindComponent<Renderer>(effectObj, "kuang");
        if(mesh != null)
        {
            // The same portrait texture is also applied to the "kuang" renderer inside the effect
            // object so the frame effect matches it.
            mesh.material.mainTexture = texture;
        }
    }

    /// <summary>
    /// 全身像进入动画
    /// </summary>
    void ShowTweenIntoScreenFromLeft()
    {
        GameObject obj = GetSub("whole_body_texture_info");

        if(obj != null)
        {
            GameObject effectObj = GameCommon.FindObject(obj, "whole_body_texture_effect");
            if(effectObj != null)
            {
                GameObjectExt.SetActiveBetter(effectObj, false);
            }

            // The first open creates a 0.2-second slide from x -800 to 0; later opens replay the
            // existing tween from its start. The frame effect stays hidden until the slide ends.
            TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
            if(tweenPos == null)
            {
                tweenPos = TweenPosition.Begin(obj, 0.2f, Vector3.zero);
                tweenPos.from = new Vector3(-800f, 0f, 0f);
            }
            else
            {
                tweenPos.ResetToBeginning();
            }

            tweenPos.onFinished.Clear();
            tweenPos.onFinished.Add(new EventDelegate(delegate
            {
                if (effectObj != null)
                {
                    GameObjectExt.SetActiveBetter(effectObj, true);
                }
            }));

            tweenPos.PlayForward();
        }
        obj = GetSub("background_texture");
        if(obj != null)
        {
            // The background fades from 0.2 to full alpha over 0.2 seconds, reusing the tween on
            // later opens.
            TweenAlpha tweenAlpha = obj.GetComponent<TweenAlpha>();
            if(tweenAlpha == null)
            {
                tweenAlpha = TweenAlpha.Begin(obj, 0.2f, 1f);
                tweenAlpha.from = 0.2f;
            }
            else
            {
                tweenAlpha.ResetToBeginning();
            }
            tweenAlpha.PlayForward();
     
        }
    }

    /// <summary>
    /// 展示星星特效
    /// </summary>
    /// <param name="starCount"></param>
    void ShowStarEffect(bool bVisible, int starCount = 0)
    {
        var starEffect = GetSub("star_effect");
        GameObjectExt.SetActiveBetter(starEffect, bVisible);
        if (!bVisible)
        {
            return;
        }
        // The sprite switches to "js3_25" once i passes starCount and is never switched back. With
        // starCount 2, stars 1 and 2 use "js3_11" and star 3 uses "js3_25". The stars appear at
        // 0.2, 0.3 and 0.4 seconds.
        string name1 = "js3_11";
        for (int i = 1; i < 4; ++i)
        {
            var effectObj = GameCommon.FindObject(starEffect, "star_effect_" + i);
            if(effectObj == null)
            {
                continue;
            }
            if (i > starCount)
            {
                name1 = "js3_25";
            }
            GameCommon.SetUISprite(effectObj, "star_icon", name1);

            GameObjectExt.SetActiveBetter(effectObj, false);

            this.StartCoroutine(WaitForSeconds(delegate
            {
                if (effectObj != null)
                {
                    GameObjectExt.SetActiveBetter(effectObj, true);
                }
            }, 0.1f + 0.1f * i));
        }
    }

    /// <summary>
    /// Tween进屏幕从右边
    /// </summary>
    /// <param name="tweenObj"></param>
    /// <param name="finishAction">Tween播放完后的回调</param>
    void ShowTweenIntoScreenFromRight(GameObject tweenObj, float waitTime, Action finishAction = null)
    {
        if(tweenObj == null)
        {
            return;
        }
        // Moves the object to x 500 at its current height, then tweens it to x 0 over 0.2 seconds
        // after waitTime. A tween that already exists is only replayed from its start.
        Vector3 pos = tweenObj.transform.localPosition;
        tweenObj.transform.localPosition = new Vector3(500f, pos.y, 0f);
        TweenPosition tweenPos = tweenObj.GetComponent<TweenPosition>();
        if (tweenPos == null)
        {
            tweenPos = TweenPosition.Begin(tweenObj, 0.2f, new Vector3(0f, pos.y, 0f));
        }
        else
        {
            tweenPos.ResetToBeginning();
        }
        if (finishAction != null)
        {
            // Earlier finish callbacks are replaced only when a new action is given; otherwise the
            // existing ones stay.
            tweenPos.onFinished.Clear();
            tweenPos.onFinished.Add(new EventDelegate(delegate
            {
                finishAction();
            }));
        }

        tweenPos.delay = waitTime;
        tweenPos.PlayForward();
    }

    /// <summary>
    /// 协程 等待一定时间后执行一个功能。避免使用uGUI的DelayExecution函数而调用本类的禁用方法
    /// </summary>
    /// <param name="action"></param>
    /// <param name="waitTime"></param>
    IEnumerator WaitForSeconds(System.Action action, float waitTime)
    {
        // Inside this method, the new expression refers to Unity's WaitForSeconds type, not to the
        // method itself.
        yield return new WaitForSeconds(waitTime);
        if(action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 执行美术制作的出现动画
    /// </summary>
    /// <param name="mObj"></param>
    void Anim(GameObject mObj)
    {
        // The "noanim" child stays hidden while the art animation runs. It reappears only when the
        // position tween finishes, so without that tween it stays hidden.
        GameCommon.SetUIVisiable(mObj, "noanim", false);
        TweenRotation tr = GameCommon.FindComponent<TweenRotation>(mObj, "anim");
        if (tr != null && tr.duration > 0)
        {
            // The icon swings from -45 degrees to upright while it drops from y 160 to its resting
            // place.
            tr.from = new Vector3(0f, 0f, -45f);
            tr.to = Vector3.zero;
            tr.enabled = true;
            tr.ResetToBeginning();
            tr.PlayForward();
        }

        TweenPosition pt = GameCommon.FindComponent<TweenPosition>(mObj, "anim");
        if (pt != null && pt.duration > 0)
        {
            pt.from = new Vector3(0f, 160f, 0f);
            pt.to = Vector3.zero;
            pt.onFinished.Clear();
            pt.enabled = true;
            pt.ResetToBeginning();
            pt.PlayForward();
            pt.AddOnFinished(delegate()
            {
                GameCommon.SetUIVisiable(mObj, "noanim", true);
            });
        }

    }

    /// <summary>
    ///设置战斗结算窗口底部按钮是否可以点击 
    /// </summary>
    /// <param name="isEnable"></param>
    public void EnableReturnButton(bool isEnable)
    {
        GameObject gotoTownButton = GetSub("win_goto_town_button");
        GameObject fightAgainAndGotoTownObj = GetSub("fight_again_and_goto_town_button");
        int retry = (int)GameScene.Self.mConfig["RETRY"];
        // A RETRY value of 0 or less shows only the single return button; otherwise the retry
        // panel is shown with its fight-again and return buttons. Every visible button gets the
        // same enabled state, with a yellow outline when enabled and gray when disabled.
        if (retry <= 0)
        {
            if (fightAgainAndGotoTownObj != null)
            {
                GameObjectExt.SetActiveBetter(fightAgainAndGotoTownObj, false);
            }
            if (gotoTownButton != null)
            {
                GameObjectExt.SetActiveBetter(gotoTownButton, true);
                eButtonLabelOutlineColor olc = isEnable ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
                UICommon.SetButtonInfo(gotoTownButton, olc, isEnable);
            }
        }
        else
        {
            if (gotoTownButton != null)
            {
                GameObjectExt.SetActiveBetter(gotoTownButton, false);
            }
            if (fightAgainAndGotoTownObj != null)
            {
                GameObjectExt.SetActiveBetter(fightAgainAndGotoTownObj, true);

                var okButton = GetSub("win_fight_again");
                if (okButton != null)
                {
                    eButtonLabelOutlineColor olc = isEnable ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
                    UICommon.SetButtonInfo(okButton, olc, isEnable);
                }

                var fightAgainGotoTownButton = GetSub("fight_again_goto_town_button");
                if (fightAgainGotoTownButton != null)
                {
                    eButtonLabelOutlineColor olc = isEnable ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
                    UICommon.SetButtonInfo(fightAgainGotoTownButton, olc, isEnable);
                }
            }
        }
    }

    /// <summary>
    /// Must run before Open: Refresh draws the starting bar from this snapshot, and the difference
    /// to the role's current data is what gets animated.
    /// </summary>
    public void InitOldLevelAndExp()
    {
        mOldLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        mOldExp = CharacterGameData.Self.mRoleBaseData.mLevelExp;
    }

    /// <summary>
    /// On the same level, the gain is the plain difference. Otherwise it is the current exp plus,
    /// for each level crossed, that level's requirement minus the exp already held, which applies
    /// only to the snapshot level. For example: old level 5 with 300 exp, requirement 1000 at level
    /// 5 and 1500 at level 6, and now level 7 with 200 exp gives 200 + 700 + 1500 = 2400.
    /// </summary>
    void GetAndExp(out int addExp)
    {
        int needAddLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        int needAddExp = CharacterGameData.Self.mRoleBaseData.mLevelExp;
        int level = mOldLevel;
        int exp = mOldExp;
        if (needAddLevel == mOldLevel)
        {
            addExp = needAddExp - mOldExp;

        }
        else
        {
            addExp = needAddExp;
            for (; needAddLevel > level; ++level)   //需要加的等级差N >= 1
            {
                if (level != mOldLevel)
                {
                    exp = 0;
                }
                int prevLevelExp = (int)DataCenter.mLevelExp.GetData(level, "LEVEL_EXP");
                addExp += prevLevelExp - exp;
            }
        }
    }

    /// <summary>
    /// One animation step, called with the step size. It returns false once the window has closed,
    /// the bar references are gone, or the displayed exp equals the role's exp; it returns true to
    /// keep going.
    /// </summary>
    public bool UpdateProgress(object obj)
    {
        if (!IsOpen())
        {
            return false;
        }
        int addExp = (int)obj;
        int levelExp = (int)DataCenter.mLevelExp.GetData(mOldLevel, "LEVEL_EXP");
        float value;
        value = (float)mOldExp / levelExp;
        // A full bar carries the excess exp into the next level and increments the level label.
        // For example, 1009 exp against a 1000 requirement becomes level +1 with 9 exp.
        if(value >= 1)
        {
            value = 1;
            mOldExp -= levelExp;
            ++mOldLevel;
            SetText("level_label", string.Format("{0}", mOldLevel));
        }
        if (mExpBar == null || mSliderLabel == null)
        {
            return false;
        }
        mExpBar.value = value;
        mSliderLabel.text = string.Format("{0}/{1}", mOldExp, levelExp);
        if (mOldExp == CharacterGameData.Self.mRoleBaseData.mLevelExp)
        {
            return false;
        }
        mOldExp += addExp;
        // On the final level the exp is clamped to the target. With a step of 9 and a target of
        // 200, the value 198 becomes 200, and the next call shows 200 and stops.
        if (mOldLevel == CharacterGameData.Self.mRoleBaseData.mLevel && mOldExp >= CharacterGameData.Self.mRoleBaseData.mLevelExp)
        {
            mOldExp = CharacterGameData.Self.mRoleBaseData.mLevelExp;
        }
        return true;
    }

    public void BackTown(NiceData n)
    {
        // The window scales out and closes no matter which path follows.
        PlayTweenScaleAnim(mWinPrefabName, false, null, Close);

        GuideScene guideScene = GameScene.Self as GuideScene;
        if (guideScene != null)
        {
            guideScene.ReturnToMainGame();
        }
        else
        {
            int type = (int)GameScene.Self.mConfig["TYPE"];
            bool bGuildStage = (type == 116);
            if(bGuildStage)
            {
                // A guild stage tells the town scene to open the guild stage window on arrival.
                CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eGuildStage;
            }

            // Reports that settlement is finished and asks to return to town, showing the loading
            // screen while that happens.
            var le = Net.StartEvent("CS_SceneSettlementDone");
            le.set("IS_RETURN", true);
            le.Start();

            UI.OpenWindow("LoadingWindow");
        }
    }

    public void FightAgain(NiceData n)
    {
        // The guide scene has no retry; both buttons just return to the main game there.
        GuideScene guideScene = GameScene.Self as GuideScene;
        if (guideScene != null)
        {
            guideScene.ReturnToMainGame();
            return;
        }
        // Asks the server to enter the same stage again, using the current scene's config id.
        var le = Net.StartEvent("CS_RequestEnterStage");
        le.set("SCENE_INDEX", GameScene.Self.mConfigID);
        le.Start();
    }

}
