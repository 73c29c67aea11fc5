/*
 * Shows the first-recharge reward tiers in a popup and lets the player claim a tier or go to
 * recharge. Opening the window requests cash data from the server, and the response calls
 * UpdateUI. UpdateUI finds the current tier, then fills the reward grid and the action button for
 * it. The shared field mStage is a 1-based tier number, and mStage - 1 indexes mWelfareActivities.
 * A click either opens the recharge window or sends a claim. After a claim the data is fetched
 * again, and the window closes or redraws depending on the next tier.
 */
using Logic;
using System;
using System.Collections.Generic;

public class FirstCashWindow : tWindow
{
    /// <summary>
    /// Holds 0 while closed and 1 or more while open.
    /// </summary>
    private int mStage = 0;

    public FirstCashWindow()
    {
    }

    public override void Init()
    {
        // Routes clicks on the named button to FirstCashBtn, passing the button's data, which
        // carries the PARAM set in SetFirstCashBtn.
        EventCenter.StaticRegister("Button_first_cash_btn", new WindowEventFactory(this, "FirstCashBtn"));
    }

    public override void OnClose()
    {
        Reset();
    }

    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenScaleAnim(mWinPrefabName);
        // This is a provisional stage; the data response recomputes it through UpdateUI.
        mStage = 1;
        RequestWelfareActivityData();
    }

    private void Reset()
    {
        mStage = 0;
    }

    private void UpdateUI()
    {
        // CheckStage must run first because SetReward and SetFirstCashBtn index the tier list with
        // the mStage it sets.
        CheckStage();

        SetReward();

        SetFirstCashBtn();
    }

    private void CheckStage()
    {
        // Counts the leading tiers that are both claimable and already claimed, stopping at the
        // first that is not. Example: claimed, unclaimed-but-claimable, unreached gives mStage =
        // 2.
        mStage = 1;
        foreach (WelfareActivity wa in CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities)
        {
            if (wa.CanGet && wa.HadGet)
            {
                mStage++;
            }
            else
            {
                break;
            }
        }
        ChangeStage(mStage);
    }

	private void ChangeStage(int stage)
	{
		// A stage above 3 hides all three descriptions.
		SetVisible("describe_1", stage == 1);
		SetVisible("describe_2", stage == 2);
		SetVisible("describe_3", stage == 3);		
	}

    private void SetFirstCashBtn()
    {
        WelfareActivity wa = CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities[mStage - 1];
        if (wa != null)
        {
            SetButtonEffectVisible(wa.CanGet);
            UnityEngine.GameObject firstCashBtn = GameCommon.FindObject(this.mGameObjUI, "first_cash_btn");
            if (firstCashBtn != null)
            {
                // The label depends only on CanGet. PARAM stores mParam1 so the click handler can
                // find this tier again.
                string btnName = wa.CanGet ? GameCommon.Translate("领取") : GameCommon.Translate("充值");
                GameCommon.SetAllLabelText(firstCashBtn, btnName);
                GameCommon.GetButtonData(firstCashBtn).set("PARAM", wa.mParam1);
            }
        }
    }

    private void SetButtonEffectVisible(bool canGet)
    {
        SetVisible("btn_effect", canGet);
    }

    private void SetReward()
    {
        List<ResourceReward> reward = CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities[mStage - 1].mResRewardList;
        List<bool> showEffectList = CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities[mStage - 1].mResRewardShowEffectList;
        UIGrid uiGrid = GetComponent<UIGrid>("reward_grid");
        if (uiGrid == null)
        {
            return;
        }
        // The grid is sized to the reward count. The loop then walks its children with one index
        // shared by reward and showEffectList.
        uiGrid.MaxCount = reward.Count;
        List<UnityEngine.Transform> list = uiGrid.GetChildList();
        int index = 0;
        foreach (var item in list)
        {
            UnityEngine.GameObject obj = item.gameObject;
            ResourceReward res = reward[index];
            UICommon.SetResFrameSprite(obj, "item_frame", res.mRewardType, res.mRewardID, res.mRewardCount);
            UICommon.SetResSprite(obj, "item_icon", res.mRewardType, res.mRewardID);
            UICommon.SetResName(obj, "item_name", res.mRewardType, res.mRewardID, res.mRewardCount);
            GameCommon.SetUIText(obj, "item_count", res.mRewardCount.ToString());
            GameCommon.SetUIVisiable(obj, "effect", showEffectList[index]);
            // Tags the tips button with the reward type and ID.
            NiceData data = GameCommon.FindComponent<UIButtonEvent>(obj, "small_tips_button").mData;
            if (data != null)
            {
                data.set("TYPE", res.mRewardType);
                data.set("INDEX", res.mRewardID);
            }
            ++index;
        }
        uiGrid.Reposition();
    }

    public void FirstCashBtn(NiceData n)
    {
        int param = (int)n.get("PARAM");
        // Looks up the tier by the button's PARAM rather than by mStage.
        WelfareActivity wa = CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities.Find(delegate(WelfareActivity x)
        {
            return x.mParam1 == param;
        });
        if (wa == null)
        {
            LOG.logError("welfare activity is null");
            return;
        }
        if (!wa.CanGet)
        {
            // For a tier that cannot be claimed yet, this window plays its closing scale animation
            // only if the recharge window actually opened.
            if (UICommon.OpenWindowByName("VIPRechargeWindow") != null)
            {
                PlayTweenScaleAnim(mWinPrefabName, false, null, () =>
                {
                    Close();
                });
            }
            return;
        }
        if (wa.HadGet)
        {
            LOG.logError("logic error 自相矛盾");
            return;
        }
        // Claim request for this tier, identified by its welfare ID and param.
        tNetEvent tempEvent = Net.Start("CS_GetCashReward") as tNetEvent;
        tempEvent.set("ACT_ID", wa.mWelfareID);
        tempEvent.set("TYPE", 4);
        tempEvent.set("INDEX", param);
        tempEvent.mOnResponseCallBack = (Logic.tEvent responseEvt, Logic.tEvent requestEvt) =>
        {
            // On success, GainRewardWindow is closed if already open, then reopened with this
            // tier's rewards and name.
            GainRewardWindow grw = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (grw != null)
            {
                if (grw.IsOpen())
                {
                    grw.Close();
                }
                grw.mRewardList = wa.mResRewardList;
                grw.mTitleName = wa.mName;
                grw.Open(true);
            }
            // Fetches fresh data so CheckStage sees the claim, and refreshes the main window's
            // first-cash button.
            tNetEvent tempEvent2 = Net.Start("CS_RequestCashData") as tNetEvent;
            tempEvent2.mOnResponseCallBack = (Logic.tEvent respEvent, Logic.tEvent requestEvent) =>
                {
                    MainWindow mwnd = UI.GetWindow("MainWindow") as MainWindow;
                    if (mwnd != null && mwnd.IsOpen())
                    {
                        mwnd.VisibleFirstCashBtn();
                    }
                    CheckStage();
                    // If mStage has moved past the last tier, or the next tier is null or already
                    // claimed, the window closes. Otherwise it redraws.
                    if (mStage <= CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities.Count)
                    {
                        WelfareActivity wa2 = CharacterGameData.Self.mWelfareData.mFirstCash.mWelfareActivities[mStage - 1];
                        if (wa2 == null || wa2.HadGet)
                        {
                            PlayTweenScaleAnim(mWinPrefabName, false, null, () =>
                            {
                                Close();
                            });
                        }
                        else
                        {
                            RequestDataSuccess(respEvent, requestEvent);
                        }
                    }
                    else
                    {
                        PlayTweenScaleAnim(mWinPrefabName, false, null, () =>
                        {
                            Close();
                        });
                    }
                };
            tempEvent2.Start();
        };
        tempEvent.Start();
    }

    public void RequestDataSuccess(Logic.tEvent respEvent, Logic.tEvent requestEvent)
    {
        // The response can arrive after the window has closed, so the UI update is skipped then.
        if (!IsOpen())
        {
            return;
        }
        UpdateUI();
    }

    /// <summary>
    /// The optional action runs before the UI refresh.
    /// </summary>
    public void RequestWelfareActivityData(Action action = null)
    {
        tNetEvent tempEvent = Net.Start("CS_RequestCashData") as tNetEvent;
        tempEvent.mOnResponseCallBack = (Logic.tEvent respEvent, Logic.tEvent requestEvent) =>
        {
            if (action != null)
            {
                action();
            }
            RequestDataSuccess(respEvent, requestEvent);
        };
        tempEvent.Start();
    }
}
