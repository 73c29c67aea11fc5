/*
 * Drives the gold mine digging panel. OnOpen takes the daily dig limit from the VIP config row for
 * the player's VIP level, caps it by the number of dig-count config rows, fills the labels, calls
 * Refresh, and starts a ping-pong tween of the mine cart plus the update loop. Refresh reads
 * level, experience and dig count from the role data and stores ENOUGH_COUNT and ENOUGH_DIAMOND on
 * the dig button's data, and GoldMineButton reads those flags on click. mbCanDigGoldMine blocks
 * further digs from the moment CS_GetGoldReward is sent until GoldMineSuccess or GoldMineFail sets
 * it again.
 */
using UnityEngine;
using DataTable;
using Logic;

public class GoldMineWindow : tWindow {

    /// <summary>
    /// Daily dig limit: the VIP row's COIN_BUY capped by ConfigTotalCount.
    /// </summary>
    private int mTotalCount = 0;
    /// <summary>
    /// Cleared when a dig request is sent and set again by GoldMineSuccess or GoldMineFail, so only
    /// one request is pending at a time.
    /// </summary>
    private bool mbCanDigGoldMine = false;
    /// <summary>
    /// Ping-pong tween of the cart parent; Update reads its tweenFactor to pick the cart animation.
    /// </summary>
    TweenPosition mTweenPosition = null;
    SkeletonAnimation mMineCarSkeletonAnim = null;

    public override void Init()
    {
        // Clicks on gold_mine_button reach GoldMineButton, which receives the button's NiceData
        // filled in by Refresh.
        EventCenter.StaticRegister("Button_gold_mine_button", new WindowEventFactory(this, "GoldMineButton"));

        Net.Register("CS_GetGoldReward", new DefineFactory<CS_GetGoldReward>());
    }

    public override void OnOpen()
    {      
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // Lets the first click of this opening through; GoldMineButton clears it again before each
        // request.
        mbCanDigGoldMine = true;
        mMineCarSkeletonAnim = GetComponent<SkeletonAnimation>("dragon");

        // Takes COIN_BUY from the first VIP row whose VIP_LEVEL equals the player's level; with no
        // match mTotalCount keeps its previous value, which is 0 after OnClose.
        int vipLevel = CharacterGameData.Self.mRoleBaseData.mVipLevel;
        var records = DataCenter.mVIPConfig.GetAllRecord();
        foreach (var kvp in records)
        {
            var record = kvp.Value;
            if ((int)record["VIP_LEVEL"] == vipLevel)
            {
                mTotalCount = (int)record["COIN_BUY"];
                break;
            }
        }

        // Keeps the limit inside the dig-count table so Refresh's row lookup stays in range, e.g.
        // COIN_BUY 20 with 15 rows gives 15.
        mTotalCount = Mathf.Min(mTotalCount, ConfigTotalCount());

        SetText("cost_text", GameCommon.Translate("消耗："));
        SetAllLabels(GetSub("gold_mine_button"), GameCommon.Translate("挖矿"));
        SetText("produce_text", GameCommon.Translate("产出："));
        SetText("add_text", GameCommon.Translate("加成："));
        SetText("crit_text", GameCommon.Translate("暴击："));
        SetText("count_text", GameCommon.Translate("次数："));

        SetVisible(false, "UI_jiemian_0065", "UI_jiemian_0066", "UI_jiemian_0067");

        Refresh(null);


        var empty = GetSub("empty_move_parent");

        // Moves the cart from x=-340 to x=150 over 3 seconds; PingPong then runs it back and
        // forth.
        empty.transform.localPosition = new Vector3(-340, -100, 0);
        mTweenPosition = TweenPosition.Begin(empty, 3, new Vector3(150, -100, 0));
        mTweenPosition.style = UITweener.Style.PingPong;


        StartUpdate();
    }

    /// <summary>
    /// Counts consecutive dig-count rows from id 1 up to the first missing id, e.g. ids 1..10
    /// present and 11 absent returns 10; a gap ends the count early.
    /// </summary>
    int ConfigTotalCount()
    {
        int totalCount = 0;
        for (int i = 1; i < int.MaxValue; i++)
        {
            var record = DataCenter.mGoldMineCountConfig.GetRecord(i);
            if (record == null)
            {
                totalCount = i-1;
                return totalCount;
            }
        }
        return totalCount;
    }

    public override void OnClose()
    {
        mTotalCount = 0;
        mbCanOpwnGuide = false;
        mTweenPosition = null;
        mMineCarSkeletonAnim = null;
        // Cancels the timer that ClickGoldMineAnim may have started, so _OnTimeOver does not fire
        // on a closed window.
        StopWaitTime();
    }

    public override bool Refresh(object param)
    {
        int goldMineLevel = (int)CharacterGameData.Self.mRoleBaseData.mGoldMineLevel;
        int goldMineExp = (int)CharacterGameData.Self.mRoleBaseData.mGoldMineExp;
        int digCount = (int)CharacterGameData.Self.mRoleBaseData.mGoldMineCount;

        var mineLevelRecord = DataCenter.mGoldMineLevelConfig.GetRecord(goldMineLevel);
        if (mineLevelRecord == null)
        {
            LOG.logError("GoldMineLevelConfig DataRecord is null >>> " + goldMineLevel);
            return false;
        }

        SetText("level", string.Format("Lv.{0}", goldMineLevel));
        int requireExp = (int)mineLevelRecord["EXP"];
        int addPercent = (int)mineLevelRecord["ADD_PERCENT"];
        int critPercent = (int)mineLevelRecord["CRIT_PERCENT"];
        UISlider slider = GetComponent<UISlider>("exp_bar");
        // Fill ratio for the experience bar, clamped so overflow shows a full bar, e.g. 150/100
        // gives 1.
        float exp = (float)goldMineExp / (float)requireExp;
        exp = Mathf.Clamp01(exp);
        slider.value = exp;
        SetText("exp", string.Format("{0}/{1}", goldMineExp, requireExp));
        SetText("add_percent", string.Format("{0}%", addPercent));
        SetText("crit_percent", string.Format("{0}%", critPercent));


        // Shows remaining/total, e.g. total 10 with 3 digs gives "7/10"; Max stops the count going
        // below zero.
        SetText("count", string.Format("{0}/{1}", Mathf.Max(0, mTotalCount - digCount), mTotalCount));

        // Row for the next dig (digCount+1), capped at the limit so that after the last dig the
        // final row's cost and output are still shown, e.g. total 10 and 10 digs reads row 10.
        var digCountRecord = DataCenter.mGoldMineCountConfig.GetRecord(Mathf.Min(mTotalCount, digCount + 1));
        int costCount = (int)digCountRecord["COST"];
        int baseCount = (int)digCountRecord["BASE_COUNT"];

        SetText("cost_count", costCount.ToString());
        SetText("produce_count", baseCount.ToString());

        // Both checks are stored on the button so that GoldMineButton decides from the state of
        // the last Refresh instead of checking again.
        bool bEnoughCount = digCount < mTotalCount;
        bool bEnoughDiamond = UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, costCount, false);
        eButtonLabelOutlineColor btnLabelOutlinecolor = bEnoughCount && bEnoughDiamond ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
        GameObject goldMineButton = GetSub("gold_mine_button");
        UICommon.SetButtonInfo(goldMineButton, btnLabelOutlinecolor);    
        GameCommon.GetButtonData(goldMineButton).set("ENOUGH_COUNT", bEnoughCount);
        GameCommon.GetButtonData(goldMineButton).set("ENOUGH_DIAMOND", bEnoughDiamond);


        return true;
    }

    /// <summary>
    /// Turning the effect off and then on restarts it even if it is still playing, then starts a
    /// one-second timer.
    /// </summary>
    void ClickGoldMineAnim ()
    {
         GameObject lizi = GetSub("click_effect");
         if (lizi != null) 
         {
             lizi.SetActiveBetter(false);
             lizi.SetActiveBetter(true);
         }

        WaitTime(1);
    }

    /// <summary>
    /// Runs when the timer from ClickGoldMineAnim expires and hides UI_jiemian_0065, which OnOpen
    /// also hides.
    /// </summary>
    public override void _OnTimeOver()
    {
        GameObject lizi = GetSub("UI_jiemian_0065");
        if (lizi != null)
        {
            lizi.SetActiveBetter(false);
        }
    }

    /// <summary>
    /// Both results are hidden before one is shown, so exactly one is visible and it restarts even
    /// when the same kind of result repeats.
    /// </summary>
    void GoldMineEffect(bool isCrit = false)
    {
        if(isCrit)
        {
            SetVisible("result_effect", false);
            SetVisible("result_crit_effect", false);

            SetVisible("result_crit_effect", true);
        }
        else
        {
            SetVisible("result_crit_effect", false);
            SetVisible("result_effect", false);

            SetVisible("result_effect", true);
        }
    }

    /// <summary>
    /// Returns false once the window is closed. While open, it switches the cart to idle_2 near the
    /// right end of the tween (factor above 0.9) and to idle_1 near the left end (below 0.1);
    /// between those points the last animation keeps looping.
    /// </summary>
    public override bool Update(float secondTime)
    {
        if(!IsOpen())
        {
            return false;
        }

        // mTweenPosition is a Unity object, so this check also fails after it has been destroyed.
        if(mTweenPosition && mMineCarSkeletonAnim != null)
        {
            if(mTweenPosition.tweenFactor > 0.9)
            {
                mMineCarSkeletonAnim.loop = true;
                mMineCarSkeletonAnim.AnimationName = "idle_2";
            }
            if(mTweenPosition.tweenFactor < 0.1)
            {
                mMineCarSkeletonAnim.loop = true;
                mMineCarSkeletonAnim.AnimationName = "idle_1";
            }
        }
        return true;
    }

    /// <summary>
    /// Re-enables digging, plays the normal or crit effect, and redraws counts and costs from the
    /// updated role data.
    /// </summary>
    public void GoldMineSuccess(bool isCrit)
    {
        mbCanDigGoldMine = true;

        GoldMineEffect(isCrit);
        Refresh(null);
    }

    public void GoldMineFail()
    {
        mbCanDigGoldMine = true;
        Refresh(null);
    }

    /// <summary>
    /// Checks run in order: a pending request, then digs left, then diamonds. Only when all pass is
    /// the request sent.
    /// </summary>
    public void GoldMineButton(NiceData data)
    {
        if (!mbCanDigGoldMine)
        {
            UI.ShowTopMessage(GameCommon.Translate("您挖的太快了"));            
            return;
        }

        bool bEnoughCount = (bool)data.get("ENOUGH_COUNT");
        if (!bEnoughCount)
        {
            // Below the top VIP level a dialog offers the recharge window, otherwise a top message
            // is shown; neither path spends a dig.
            if (CharacterGameData.Self.mRoleBaseData.IsNotMaxVipLevel())
            {
                string info = GameCommon.Translate("升级VIP可以获得更多的挖矿次数,快来提升VIP等级吧!");
                UI.OpenMessageWindow(info, GameCommon.Translate("去充值"), GameCommon.Translate("取消"), (bool isOk) =>
                {
                    if (isOk)
                    {
                        tWindow window = UICommon.OpenWindowByName("VIPRechargeWindow");

                        if (window != null)
                        {
                            // The recharge window can outlive this one, so the callback redraws
                            // only if this window is still open.
                            window.mClickCloseCallBack = () =>
                                {
                                    if (this.IsOpen())
                                    {
                                        Refresh(null);
                                    }
                                };
                        }
                    }

                });               
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("今日次数已用完"));
            }
            return;
        }

        bool bEnoughDiamond = (bool)data.get("ENOUGH_DIAMOND");
        if (!bEnoughDiamond)
        {
            // After the diamond shortage message, the callback redraws only if the window is still
            // open, since diamonds may have changed.
            UI.ShowUnenoughDiamondMessage(() =>
            {
                if (this.IsOpen())
                {
                    Refresh(null);
                }
            });
            return;
        }

        // Cleared before sending so that clicks made while waiting show the too-fast message.
        mbCanDigGoldMine = false;
        var evt = Net.StartEvent("CS_GetGoldReward");
        evt.Start();

        ClickGoldMineAnim();
    }
}
