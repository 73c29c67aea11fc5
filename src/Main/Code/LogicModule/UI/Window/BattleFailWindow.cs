/*
 * Shows the battle-failure result screen and turns its buttons into return-to-town, retry or
 * go-to-upgrade actions. Init binds each button event name to a handler by method name. OnOpen
 * loads the countdown, art and labels, then either sets up a one-time guide retry layout or the
 * normal layout. The normal layout disables return buttons for non-leader team members and may
 * start a countdown coroutine that returns leaders to town automatically. Every route to town goes
 * through BackTown, which short-circuits in a guide scene and otherwise reports the settlement to
 * the server and closes the window.
 */
using System.Collections;
using UnityEngine;
using Logic;

public class BattleFailWindow : tWindow
{
    /// <summary>
    /// One-shot flag: OnOpen consumes it and clears it, so only the next opening uses the guide
    /// retry layout.
    /// </summary>
    public bool mGuideAgain = false;
    /// <summary>
    /// Overwritten in OnOpen from the global config and, on the normal path, again by
    /// CheckTeamAutoActivity, so this default is not what drives the countdown.
    /// </summary>
    public int mCountDown = 10;         //倒计时时间
    /// <summary>
    /// Cached and yielded once per tick so the countdown loop does not allocate a new waiter each
    /// second.
    /// </summary>
    private WaitForSeconds mOneSecondWaiter = new WaitForSeconds(1f);

    public override void Init()
    {
        // The second argument is a handler method name on this window, so renaming a handler below
        // breaks its button without a compile error.
        EventCenter.StaticRegister("Button_goto_cultivate_button", new WindowEventFactory(this, "GotoCultivateButton"));
        EventCenter.StaticRegister("Button_goto_skill_button", new WindowEventFactory(this, "GotoSkillButton"));
        EventCenter.StaticRegister("Button_goto_pet_button", new WindowEventFactory(this, "GotoPetButton"));
        EventCenter.StaticRegister("Button_goto_fashion_button", new WindowEventFactory(this, "GotoFashionButton"));
        EventCenter.StaticRegister("Button_goto_town_button", new WindowEventFactory(this, "BackTown"));
        EventCenter.StaticRegister("Button_fight_again_goto_town_button", new WindowEventFactory(this, "BackTown"));
        EventCenter.StaticRegister("Button_fight_again", new WindowEventFactory(this, "FightAgain"));
    }

    /// <summary>根据副本重置次数控制返回按钮状态</summary>
    public void EnableReturnButton(bool isEnable)
    {
        // Only one of these two return layouts is shown, chosen by the scene's retry count below.
        GameObject returnButton = GetSub("goto_town_button");
        GameObject returnButton2 = GetSub("fight_again_and_goto_town_button");
        eButtonLabelOutlineColor enableColor = isEnable?eButtonLabelOutlineColor.eYellow:eButtonLabelOutlineColor.eGray;
        
        // A retry count of 0 or less shows the single return button; any positive count shows the
        // combined retry-and-return group, whose two inner buttons both follow isEnable.
        int stageRetryNum = (int)GameScene.Self.mConfig["RETRY"];
        if (stageRetryNum <= 0)
        {
            if (returnButton2 != null)
            {
                returnButton2.SetActiveBetter(false);
            }
            if (returnButton != null) 
            {
                returnButton.SetActiveBetter(true);
                UICommon.SetButtonInfo(returnButton, enableColor, isEnable);
            }
        }
        else
        {
            if (returnButton != null) 
            {
                returnButton.SetActiveBetter(false);
            }
            if (returnButton2 != null)
            {
                returnButton2.SetActiveBetter(true);
                GameObject reFightBtn = GetSub("fight_again");
                if (reFightBtn != null)
                {
                    UICommon.SetButtonInfo(reFightBtn, enableColor, isEnable);
                }
                GameObject gotoTownBtn = GetSub("fight_again_goto_town_button");
                if (gotoTownBtn != null)
                {
                    UICommon.SetButtonInfo(gotoTownBtn, enableColor, isEnable);
                }
            }            
        }

        // Unlike the return buttons, these four are not null-checked, so each must exist in the
        // prefab.
        GameObject btnObj = GetSub("goto_cultivate_button");
        bool functionIsOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.eCultivate);
        btnObj.SetActiveBetter(true);
        // The outline colour is computed once from the cultivate function's state and reused for
        // the skill, pet and fashion buttons, while each button's enabled flag uses its own
        // function check.
        enableColor = functionIsOpen && isEnable ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;      
        UICommon.SetButtonInfo(btnObj, enableColor, functionIsOpen && isEnable);

        btnObj = GetSub("goto_skill_button");
        functionIsOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.eSkill);
        btnObj.SetActiveBetter(true);
        UICommon.SetButtonInfo(btnObj, enableColor, functionIsOpen && isEnable);

        btnObj = GetSub("goto_pet_button");
        functionIsOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.ePet);
        btnObj.SetActiveBetter(true);
        UICommon.SetButtonInfo(btnObj, enableColor, functionIsOpen && isEnable);

        btnObj = GetSub("goto_fashion_button");
        functionIsOpen = OpenFunction.FunctionIsOpen(eFunctionIndex.eFashion);
        btnObj.SetActiveBetter(true);
        UICommon.SetButtonInfo(btnObj, enableColor, functionIsOpen && isEnable);
    }

    public override void OnOpen()
    {
        mCountDown = (int)DataCenter.mGlobalConfig.GetData("SETTLEMENT_COUNT_DOWN", "VALUE");

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
        AdjustTopEffectPosition();
        SetWholeBodyTexture();

        GameObject btnObj = null;
        if (mGuideAgain) 
        {
            mGuideAgain = false;
            SetAllLabels(GetSub("goto_town_button"), GameCommon.Translate("再来一次"));
            SetText("text", GameCommon.Translate("胜败乃兵家常事"));
            // EnableReturnButton activates the four upgrade buttons, so they have to be hidden
            // after this call, not before.
            EnableReturnButton(true);
            btnObj = GetSub("goto_cultivate_button");
            btnObj.SetActiveBetter(false);
            btnObj = GetSub("goto_skill_button");
            btnObj.SetActiveBetter(false);
            btnObj = GetSub("goto_pet_button");
            btnObj.SetActiveBetter(false);
            btnObj = GetSub("goto_fashion_button");
            btnObj.SetActiveBetter(false);
        }
        else 
        {
            SetAllLabels(GetSub("goto_town_button"), GameCommon.Translate("返回城镇"));
            SetText("text", GameCommon.Translate("胜败乃兵家常事，快去提升实力吧!"));
			
            int musicId = (int)DataCenter.mGlobalConfig.GetData("FailStage", "VALUE");
            Sound.PlayAudioInMainCamera(musicId, "_FailStage", 0f, true);

            RoleTroopData roleTroopData = CharacterGameData.Self.mRoleTroopData;
            // Only a non-leader member of a troop gets disabled buttons; solo players and leaders
            // keep them enabled.
            bool isTeamMember = roleTroopData.HaveTroop() && !roleTroopData.mbIsLeader;

            EnableReturnButton(!isTeamMember);
            // Replaces the countdown read at the top of OnOpen, so SettlementCountDown sees the
            // team-based value.
            CheckTeamAutoActivity();

            SettlementCountDown();
        }
    }

    void SetButtonInfo(GameObject buttonObj, Color outlineColor, bool enabled)
    {
        // A disabled button always gets a gray outline, whatever colour was passed in.
        if (!enabled)
        {
            outlineColor = Color.gray;
        }
        buttonObj.GetComponent<Collider2D>().enabled = enabled;

        UISprite[] sprites = buttonObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite s in sprites)
        {
            UICommon.SetUISpriteGrayState(s, !enabled);
        }

        UILabel[] labels = buttonObj.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            label.effectColor = outlineColor;
        }
    }

    /// <summary>适配特效位置</summary>
    void AdjustTopEffectPosition()
    {
        GameObject topEffectInfo = GetSub("top_effect_info");
        if (topEffectInfo == null) { return; }

        UIRoot uiRoot = MainStart.msUIRoot;
        // NGUI's UIRoot reports an activeHeight different from manualHeight when the screen is
        // being scaled, and in that case the top effect is moved 30 units down.
        if (uiRoot.activeHeight != uiRoot.manualHeight)
        {
            topEffectInfo.transform.localPosition = new Vector3(0f, -30f, 0f);
        }
        else
        {
            topEffectInfo.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>根据职业设置对应的卡通图片</summary>
    void SetWholeBodyTexture()
    {
        const string boy = "js3_6";
        const string grilTexturePath = "js3_5";
        string postFix = boy;
        int occupation = CharacterGameData.Self.mRoleBaseData.mOccupation;
        // Occupation 1 selects grilTexturePath; every other value keeps the boy texture.
        if (occupation == 1)
        {
            postFix = grilTexturePath;
        }

        string texturePath = "Resources/UI/Texture/Settlement/" + postFix;
        Texture tex = GameCommon.LoadTexture(texturePath, LOAD_MODE.RESOURCE);
        UITexture wholeBodyTexture = GetComponent<UITexture>("whole_body_texture");
        if (wholeBodyTexture != null) 
        {
            wholeBodyTexture.mainTexture = tex;
        }
    }

    /// <summary>检查队伍活动</summary>
    void CheckTeamAutoActivity()
    {
        // Defaults to no countdown. A troop in an auto activity gets 2 seconds, a troop with more
        // than one member gets the configured value, and any other case, including no troop, stays
        // at 0.
        mCountDown = 0;
        RoleTroopData rtd = CharacterGameData.Self.mRoleTroopData;
        if (rtd == null) { return; }
        if (rtd.HaveTroop())
        {
            if (DailyActivity.IsAutoActivity())
            {
                mCountDown = 2;
            }
            else if (rtd.mTroopData != null && 
                rtd.mTroopData.mMemberCount > 1)
            {
                mCountDown = (int)DataCenter.mGlobalConfig.GetData("SETTLEMENT_COUNT_DOWN", "VALUE");
            }
        }
    }

    /// <summary>发起结算倒计时</summary>
    void SettlementCountDown()
    {
        if (mCountDown > 0)
        {
            this.StartCoroutine(_SettlementCountDown(mCountDown));
        }
    }

    //秒级别轮循
    /// <summary>结算倒计时</summary>
    IEnumerator _SettlementCountDown(float seconds)
    {
        // Keeps the button's original label so each tick can append the remaining seconds instead
        // of stacking numbers.
        string btnText = string.Empty;
        GameObject btnGObj = GetSub("goto_town_button");
        if (btnGObj != null)
        {
            UILabel uilabel = btnGObj.GetComponentInChildren<UILabel>();
            if (uilabel != null)
            {
                btnText = uilabel.text;
            }
        }
        // Decrement happens before display: starting at 3, the label shows (2), (1), then (0),
        // with a one-second wait after each, so the loop ends after 3 seconds.
        while (seconds >= 1f)
        {
            seconds -= 1;
            if (btnGObj != null)
            {
                GameCommon.SetAllLabelText(btnGObj, string.Format("{0}({1:D1})", btnText, (int)seconds));
            }
            yield return mOneSecondWaiter;
        }
        // Only a troop leader or a player with no troop data is sent to town automatically;
        // members wait for the leader.
        RoleTroopData rtd = CharacterGameData.Self.mRoleTroopData;
        if (rtd == null) //()操作过程中队伍未必不会被举报解散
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
        UI.CloseWindow("BattleWindow", true);
    }

    /// <summary>
    /// Each goto handler stores which town window to open after returning, then reuses BackTown.
    /// </summary>
    public void GotoCultivateButton(NiceData n)
    {
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eEquipStrengthen;
        BackTown(null);
    }

    public void GotoSkillButton(NiceData n)
    {
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eSKillUpgrate;
        BackTown(null);
    }

    public void GotoPetButton(NiceData n)
    {
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.ePet;
        BackTown(null);
    }

    public void GotoFashionButton(NiceData n)
    {
        CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eFashion;
        BackTown(null);
    }

    public void BackTown(NiceData n)
    {
        //返回引导副本的客户端跳步逻辑
        GuideScene guideScene = GameScene.Self as GuideScene;
        if (guideScene != null)
        {
            guideScene.ReturnToMainGame();
            return;
        }
        //S16A180优化，公会试练回城，直接挑进战盟页签
        if((int)GameScene.Self.mConfig["TYPE"]==116)
        {
            CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eGuildStage;
        }
        // Reports the finished settlement with a return request before the scale-out tween, which
        // closes the window when it completes, while the loading window opens immediately.
        var e = Net.StartEvent("CS_SceneSettlementDone");
        e.set("IS_RETURN", true);
        e.Start();
        PlayTweenScaleAnim(mWinPrefabName, false, null,
            ()=>{ Close(); });

        UI.OpenWindow("LoadingWindow");
    }

    public void FightAgain(NiceData n)
    {
        //返回引导副本的客户端跳步逻辑
        GuideScene guideScene = GameScene.Self as GuideScene;
        if (guideScene != null)
        {
            guideScene.ReturnToMainGame();
            return;
        }
        //!!!!!!!!!!!!!!自动化战斗功能2016年1月13日中提问过，可以直接根据配置id进格子是联机模式，这里体现在直接读当前配置id
        int activityId = (int)GameScene.Self.mConfig["ACTIVITY_ID"];
        if (activityId <= 0)
        {
            var e = Net.StartEvent("CS_RequestEnterStage");
            e.set("SCENE_INDEX", GameScene.Self.mConfigID);
            e.Start();
        }
    }
}
