/*
 * Shows the player's own guild summary: leader, members, level and experience, capital,
 * fight-readiness state, notice and personal rank and contribution, plus a pop-up panel of
 * leader-only management functions. Refresh redraws every section from
 * CharacterGameData.Self.mRoleGuildData, while the public *Success methods redraw only the
 * sections that another window's completed action changed. Button events reach the handler methods
 * by name through EventCenter, and some handlers open child windows instead of acting here.
 * Signing in is the only action sent to the server from this class, and its reply is handled
 * asynchronously.
 */
using UnityEngine;
using Logic;
using DataTable;
using System.Collections;
using System.Collections.Generic;

public class MyGuildBaseInfoWindow : tWindow
{
    /// <summary>
    /// Values are written into button data under "TYPE" by ShowGovernInfo and cast back from it in
    /// GuildGovernDetailedButton, so the numbers must stay stable.
    /// </summary>
    enum eGuildGovernFunc
    {
        eMin = 0,
        eAutoApply = 1,
        eChangeIcon = 2,
        eEditNotice = 3,
        eLevelTitle = 4,
        eTransferLeader = 5,
        eWarZone = 6,
    }

	/// <summary>
	/// Each registration binds a UI button event name to the public handler method of this window
	/// whose name is given as a string, so renaming a handler breaks its button without a compile
	/// error.
	/// </summary>
	public override void Init()
	{
        EventCenter.StaticRegister("Button_guild_change_icon_button", new WindowEventFactory(this, "GuildChangeIconButton"));            
        EventCenter.StaticRegister("Button_guild_fight_state_button", new WindowEventFactory(this, "GuildFightStateButton"));
        EventCenter.StaticRegister("Button_guild_upgrate_button", new WindowEventFactory(this, "GuildUpgrateButton"));
        EventCenter.StaticRegister("Button_guild_edit_notice_button", new WindowEventFactory(this, "GuildEditNoticeButton"));
        EventCenter.StaticRegister("Button_guild_sign_button", new WindowEventFactory(this, "GuildSignButton"));
        EventCenter.StaticRegister("Button_guild_ranking_button", new WindowEventFactory(this, "GuildRankingButton"));
        EventCenter.StaticRegister("Button_guild_fight_button", new WindowEventFactory(this, "GuildFightStateButton"));
        EventCenter.StaticRegister("Button_guild_govern_button", new WindowEventFactory(this, "GuildGovernButton"));
        EventCenter.StaticRegister("Button_guild_govern_detailed_button", new WindowEventFactory(this, "GuildGovernDetailedButton"));
        EventCenter.StaticRegister("Button_close_guild_govern_info_button", new WindowEventFactory(this, "CloseGuildGovernInfoButton"));
        EventCenter.StaticRegister("Button_guild_fight_state_button", new WindowEventFactory(this, "GuildFightStateButton"));
	}

    public override void Open(object param)
    {
        base.Open(param);
        // Refresh casts param to bool, so Open must receive a boxed bool: true shows the panel at
        // once, false plays the intro animation.
        Refresh(param);
    }

    /// <summary>
    /// Draws every section in one pass and always leaves the governance panel closed; param is
    /// passed on to ShowTween and must be a bool.
    /// </summary>
    public override bool Refresh(object param)
    {
        ShowStaticLabel();
        ShowGuildIcon();        
        ShowMemberCount();        
        ShowLevelInfo();        
        ShowGuildCapital();        
        ShowFightState();                
        ShowNotice();        
        ShowPrivateInfo();
        ShowButtonInfo();
        ShowGovernInfo(false);
        ShowSignButtonNewIcon();
        ShowTween((bool)param);
        return true;
    }

    /// <summary>
    /// With bNotTween true the left panel is simply made fully visible; otherwise the dragon
    /// animation restarts, the panel is hidden, and after 1.5 seconds it fades in.
    /// </summary>
    void ShowTween(bool bNotTween)
    {
        UIWidget lefWidget = GetComponent<UIWidget>("left_info");
        if (lefWidget == null)
            return;
        lefWidget.alpha = 1.0f;
        if (bNotTween)
            return;
        GameObject tmpGameObj = GetSub("left_bg");
        SkeletonAnimation skeletonAnim = GameCommon.FindComponent<SkeletonAnimation>(tmpGameObj, "dragon");
        if (skeletonAnim != null)
        {
            skeletonAnim.loop = false;
            // The name is cleared first so that the next assignment is a change of value even when
            // "animation" was already set.
            skeletonAnim.AnimationName = string.Empty;
            skeletonAnim.AnimationName = "animation";
            // The panel is hidden only when the dragon exists, so with no animation it stays at
            // the alpha of 1 set above.
            lefWidget.alpha = 0.0f;
            this.StartCoroutine(WaitForSeconds(() =>
                {
                    TweenAlpha tween = lefWidget.GetComponent<TweenAlpha>();
                    if (tween == null)
                    {
                        // Starts a one-second fade to alpha 1; an existing tween is rewound and
                        // replayed instead, so repeated opens fade in again.
                        tween = TweenAlpha.Begin(lefWidget.gameObject, 1, 1);
                    }
                    else
                    {
                        tween.ResetToBeginning();
                    }
                    tween.PlayForward();
                }, 1.5f));
        }
    }

    /// <summary>
    /// Delays the given action by waitTime seconds on this window's coroutine runner; a null action
    /// just ends after the wait.
    /// </summary>
    IEnumerator WaitForSeconds(System.Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
            action();
    }

    void ShowStaticLabel()
    {
        RoleGuildData roleGuildData = CharacterGameData.Self.mRoleGuildData;
        SetText("president_text", GameCommon.Translate("会长:"));
        SetText("president_name", roleGuildData.mLeaderName);
        SetText("camp_text", GameCommon.Translate("阵营:"));
        SetText("member_text", GameCommon.Translate("成员:"));
        SetText("camp_name", GameCommon.Translate("暂未开放"));
        SetText("guild_ranking_text", GameCommon.Translate("公会排行："));
        SetText("ranking_text", roleGuildData.mRanking.ToString());
        SetText("guild_capital_text", GameCommon.Translate("公会资金："));
        SetText("week_profit_text", GameCommon.Translate("本周收益："));
        SetText("fight_state_text", GameCommon.Translate("战备状态："));        
        SetText("war_zone_text", GameCommon.Translate("所属战区："));
        SetText("week_profit_count", GameCommon.Translate("暂未开放"));
        // The per-day cost comes from the guild data, so this label needs a full Refresh to show a
        // changed cost.
        SetText("fight_state_des", string.Format(GameCommon.Translate("需消耗{0}公会资金/天"), roleGuildData.GetOpenFightCost()));
        SetText("war_zone_name", GameCommon.Translate("暂未开放"));
        SetText("notice_text", GameCommon.Translate("公告"));
        SetText("private_info_text", GameCommon.Translate("个人信息"));
        SetText("guild_position_text", GameCommon.Translate("公会职位"));
        SetText("member_title_text", GameCommon.Translate("成员等级:"));
        SetText("contribution_text", GameCommon.Translate("贡献:"));
        SetText("week_dividend_text", GameCommon.Translate("本周红利:"));
    }

    void ShowGuildIcon()
    {
        int guildIconIndex = CharacterGameData.Self.mRoleGuildData.mIconIndex;
        GameCommon.SetUISprite(mGameObjUI, "guild_icon", guildIconIndex.ToString());
    }

    void ShowMemberCount()
    {
        int memberCount = CharacterGameData.Self.mRoleGuildData.mMemberCount;
        int maxMemberCount = CharacterGameData.Self.mRoleGuildData.mMaxMemberCount;
        SetText("member_count", string.Format("{0}/{1}", memberCount, maxMemberCount));
    }

    void ShowLevelInfo()
    {
        int level = CharacterGameData.Self.mRoleGuildData.mLevel;
        int exp = CharacterGameData.Self.mRoleGuildData.mExp;
        int needExp = CharacterGameData.Self.mRoleGuildData.GetNeedExp();
        SetText("guild_level_small", level.ToString());
        SetText("exp_text", string.Format("{0}/{1}", exp, needExp));
        // The fill ratio is clamped to 0..1; for example exp 300 with needExp 200 gives 1.5, which
        // is clamped to 1 and fills the bar.
        float expPercent = (float)exp / needExp;
        expPercent = Mathf.Clamp01(expPercent);
        
        UISlider slider = GetComponent<UISlider>("exp_bar");
        if (slider != null)
            slider.value = expPercent;

        // At max level the text becomes "MAX" and the bar is forced full, whatever the exp numbers
        // say.
        bool bMaxLevel = CharacterGameData.Self.mRoleGuildData.IsMaxLevel();
        if (bMaxLevel)
        {
            SetText("exp_text", "MAX");
            if (slider != null)
                slider.value = 1.0f;
        }

        // Upgrade is offered only when the bar is full, the guild is below max level and the
        // player is not a normal member.
        bool bShowUpgrate = expPercent >= 1.0f && !bMaxLevel && !CharacterGameData.Self.mRoleGuildData.IsNormalMember();
        GameObject tmpObj = GetSub("guild_upgrate_button");
        tmpObj.SetActiveBetter(bShowUpgrate);
        if (bShowUpgrate)
        {            
            SetAllLabels(tmpObj, GameCommon.Translate("升级"));
            eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eYellow;
            // The button stays visible when the cost cannot be paid, but its label outline turns
            // gray instead of yellow.
            if (!CharacterGameData.Self.mRoleGuildData.IsEnoughUpgrateCost())
            {
                color = eButtonLabelOutlineColor.eGray;
            }
            UICommon.SetButtonInfo(tmpObj, color);
        }
    }

    void ShowGuildCapital()
    {
        SetText("capital_count", CharacterGameData.Self.mRoleGuildData.mCapitalCount.ToString());
    }

    void ShowFightState()
    {
        bool fightStateOpen = CharacterGameData.Self.mRoleGuildData.mbFightStateOpen;
        bool fightStateShutDown = CharacterGameData.Self.mRoleGuildData.mbFightStateShutDown;
        GameObject openFightBtn = GetSub("guild_fight_state_button");
        ButtonHelper helper = openFightBtn.GetComponent<ButtonHelper>();
        if (helper)
        {
            // A shut-down fight state disables the button, but its label still changes with the
            // open flag.
            helper.Enable(!fightStateShutDown);
        }
        SetAllLabels(openFightBtn, fightStateOpen ? GameCommon.Translate("关闭") : GameCommon.Translate("激活"));
        SetText("fight_state", fightStateOpen ? GameCommon.Translate("已激活") : GameCommon.Translate("未激活"));
    }

    void ShowNotice()
    {
        string notice = CharacterGameData.Self.mRoleGuildData.mNotice;
        if (string.IsNullOrEmpty(notice))
        {
            // An empty or null notice shows placeholder text instead of a blank label.
            notice = GameCommon.Translate("帮主很懒,什么都没写。");
        }
        SetText("notice_des", notice);
    }

    void ShowPrivateInfo()
    {
        GuildMemberData selfData = CharacterGameData.Self.mRoleGuildData.mSelfMemberData;
        SetText("guild_position", selfData.GetMemberPositionDes());
        SetText("member_title", string.Format("Lv.{0}", selfData.mTitleLevel));        
        string colorStr = GameCommon.GetStrColorByRGB(0xff, 0xd7, 0x50);
        string colorStr2 = GameCommon.GetStrColorByRGB(0xcd, 0xcd, 0xff);
        int totalContribution = CharacterGameData.Self.mRoleBaseData.mGuildTotalContribution;
        // Renders two numbers in two colors: the role's total guild contribution first, then the
        // member record's contribution; "[-]" ends the first color.
        SetText("contribution_count", string.Format("{0}{1}[-]/{2}{3}", colorStr, totalContribution, colorStr2, selfData.mContribution));
        SetText("week_dividend_count", GameCommon.Translate("暂未开放"));
    }

    /// <summary>
    /// Notice editing and the governance entry are hidden from normal members; the handlers repeat
    /// the same check for the actions they open.
    /// </summary>
    public void ShowButtonInfo()
    {
        GameObject tmpObj = GetSub("guild_edit_notice_button");
        bool bNormalMember = CharacterGameData.Self.mRoleGuildData.IsNormalMember();
        tmpObj.SetActiveBetter(!bNormalMember);
        if (!bNormalMember)
        {
            SetAllLabels(tmpObj, GameCommon.Translate("修改"));
        }

        tmpObj = GetSub("guild_govern_button");
        tmpObj.SetActiveBetter(!bNormalMember);
    }

    /// <summary>
    /// Closing only hides the panel; opening rebuilds its grid items from the function list each
    /// time.
    /// </summary>
    void ShowGovernInfo(bool bVisible)
    {
        GameObject tmpObj = GetSub("govern_info");
        tmpObj.SetActiveBetter(bVisible);
        if (!bVisible)
            return;
        List<eGuildGovernFunc> tmpList = new List<eGuildGovernFunc>() { eGuildGovernFunc.eAutoApply, eGuildGovernFunc.eChangeIcon, eGuildGovernFunc.eEditNotice };
        if (CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mPosition == (int)GUILD_POSTION.ELDER)
            tmpList.Remove(eGuildGovernFunc.eTransferLeader);
        int showCount = tmpList.Count;
        // MaxCount limits the grid to as many items as there are functions, and the loop expects
        // at least that many children.
        UIGrid tmpGrid = GameCommon.FindComponent<UIGrid>(tmpObj, "govern_grid");
        tmpGrid.MaxCount = showCount;
        List<Transform> childList = tmpGrid.GetChildList();
        for (int i = 0; i < showCount; i++)
        {
            GameObject itemObj =     childList[i].gameObject;
            eGuildGovernFunc eType = tmpList[i];
            string nameSprite = string.Empty;
            string icon = string.Empty;
            GetNameSpriteAndSpriteName(eType, ref nameSprite, ref icon);            
            GameCommon.SetUISpriteEx(itemObj, "name_sprite", nameSprite, true);
            GameCommon.SetUISprite(itemObj, "button_sprite", icon);

            GameObject tmpBtn = GameCommon.FindObject(itemObj, "guild_govern_detailed_button");
            // The function stored here is what GuildGovernDetailedButton reads back to choose
            // which window to open.
            GameCommon.GetButtonData(tmpBtn).set("TYPE",(int)eType);
        }

        UISprite bg = GetComponent<UISprite>("govern_bg");
        // The background is sized to the items plus a 30-pixel margin; three items in 100-pixel
        // cells give 330.
        bg.width = tmpGrid.MaxCount * (int)tmpGrid.cellWidth + 30;
    }

    /// <summary>
    /// Maps a governance function to its label sprite and button icon; types without a branch leave
    /// both values as passed in.
    /// </summary>
    void GetNameSpriteAndSpriteName(eGuildGovernFunc eType, ref string nameSprite, ref string icon)
    {
        if (eType == eGuildGovernFunc.eAutoApply)
        {
            nameSprite = "gh_zjm_9";
            icon = "106";
        }
        else if (eType == eGuildGovernFunc.eChangeIcon)
        {
            nameSprite = "gh_zjm_10";
            icon = "101";
        }
        else if (eType == eGuildGovernFunc.eEditNotice)
        {
            nameSprite = "gh_zjm_11";
            icon = "102";
        }
        else if (eType == eGuildGovernFunc.eTransferLeader)
        {
            nameSprite = "gh_zjm_14";
            icon = "105";
        }
    }

    /// <summary>
    /// Before signing in today the button shows a "new" marker; after signing, the marker hides and
    /// both sprites turn gray.
    /// </summary>
    void ShowSignButtonNewIcon()
    {
        GameObject obj = GetSub("guild_sign_button");
        if (obj == null)
            return;
        bool bSign = CharacterGameData.Self.mRoleBaseData.mbGuildSign;
        GameCommon.SetUIVisiable(obj, "new_icon", !bSign);
        UICommon.SetUISpriteGrayState(obj, "name_sprite", bSign);
        UICommon.SetUISpriteGrayState(obj, "button_sprite", bSign);
    }

    /// <summary>
    /// Called after an upgrade elsewhere; capital is redrawn too because upgrading and switching
    /// the fight state both change it.
    /// </summary>
    public void UpgrateSuccess()
    {
        ShowLevelInfo();
        ShowGuildCapital();
    }

    public void ChangeFightStateSuccess()
    {
        ShowFightState();
        ShowGuildCapital();
    }

    public void EditNoticeSuccess()
    {
        ShowNotice();
    }

    public void ChangeGuildIconSuccess()
    {
        ShowGuildIcon();
    }

    /// <summary>
    /// Normal members get a top message instead of the icon window.
    /// </summary>
    public void GuildChangeIconButton(NiceData data)
    {
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或者副会长才能操作"));
            return;
        }
        UI.OpenWindow("GuildSelectIconWindow");
    }

    public void GuildFightStateButton(NiceData data)
    {
        UI.OpenWindow("GuildFightWindow");
    }

    public void GuildUpgrateButton(NiceData data)
    {
        UI.OpenWindow("GuildUpgrateWindow");
    }

    public void GuildEditNoticeButton(NiceData data)
    {
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或者副会长才能操作"));
            return;
        }
        UI.OpenWindow("GuildEditNoticeWindow");
    }

    public void GuildSignButton(NiceData data)
    {
        // The local sign flag blocks a repeat request and shows a message instead.
        if (CharacterGameData.Self.mRoleBaseData.mbGuildSign)
        {
            UI.ShowTopMessage(GameCommon.Translate("今天已经签过到,请明天再来"));
            return;
        }
        tNetEvent netEvent = Net.StartEvent("CS_RequestGuildSign") as tNetEvent;                
        netEvent.mOnResponseCallBack = (response, request) =>
        {
            // The flag is set as soon as any reply arrives, before the reward config is looked up.
            CharacterGameData.Self.mRoleBaseData.mbGuildSign = true;
            UI.ShowTopMessage(GameCommon.Translate("签到成功"));
            int guildLevel = CharacterGameData.Self.mRoleGuildData.mLevel;
            // The guild level from the reply replaces the cached one and selects the config record
            // whose LEVEL matches it.
            guildLevel = (int)response.get("GUILD_LEVEL");
            DataTable.DataRecord guildRecord = null;
            foreach(DataTable.DataRecord record in DataCenter.mGuildBaseConfig.GetAllRecord().Values)
            {
                if ((int)record["LEVEL"] == guildLevel)
                {
                    guildRecord = record;
                    break;
                }
            }
            // With no record for that level, the sign flag stays set but no reward window opens.
            if (guildRecord == null)
            {
                LOG.logError("guildRecord is null");
                return;
            }
            List<ResourceReward> rewardList = new List<ResourceReward>();
            // Reads reward slots 1 to 9 from the SIGN_RES_TYPE, SIGN_RES_ID and SIGN_RES_NUM
            // columns, skipping slots whose type is zero or negative.
            for (int i = 1; i < 10; i++)
            {                
                int resType = (int)guildRecord["SIGN_RES_TYPE" + i];
                if (resType <= 0)
                    continue;
                int resID = (int)guildRecord["SIGN_RES_ID" + i];
                int resCount = (int)guildRecord["SIGN_RES_NUM" + i];
                rewardList.Add(new ResourceReward(resID, resType, resCount));
            }
            GainRewardWindow window = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
            if (window != null)
            {
                // An open reward window is closed first so that reopening it shows the new list
                // and title.
                if (window.IsOpen())
                {
                    window.Close();
                }
                window.mRewardList = rewardList;
                window.mTitleName = GameCommon.Translate("签到奖励");
                window.Open(true);
            }

            // The reply may arrive after this window closes, so the sign button is only redrawn
            // while it is open.
            if (IsOpen())
                ShowSignButtonNewIcon();
        };
        netEvent.Start();
    }

    public void GuildRankingButton(NiceData data)
    {
        // Without a ranking window nothing happens; otherwise the close callback is set before
        // opening, so closing the ranking window reverses the swap of MainWindow and MyGuildWindow
        // made below.
        tWindow window = UI.GetWindow("RankingWindow");
        if (window != null)
        {
            window.mClickCloseCallBack = () =>
            {
                UI.CloseWindow("MainWindow", true);
                UI.OpenWindow("MyGuildWindow");
            };
            window.Open(4);
            UI.OpenWindow("MainWindow");
            UI.CloseWindow("MyGuildWindow", true);
        }
        
    }

    public void GuildGovernButton(NiceData data)
    {
        ShowGovernInfo(true);
    }

    public void GuildGovernDetailedButton(NiceData data)
    {
        // TYPE was stored on the clicked item by ShowGovernInfo.
        int nType = (int)data.get("TYPE");
        eGuildGovernFunc eType = (eGuildGovernFunc)nType;
        if (eType == eGuildGovernFunc.eAutoApply)
        {
            UI.OpenWindow("GuildAutoApplyWindow");
        }
        else if (eType == eGuildGovernFunc.eEditNotice)
        {
            // Goes through the edit-notice handler so the same permission check and message apply.
            GuildEditNoticeButton(null);
        }
        else if (eType == eGuildGovernFunc.eChangeIcon)
        {
            UI.OpenWindow("GuildSelectIconWindow");
        }

        // The panel closes after any choice, including a type with no matching branch.
        ShowGovernInfo(false);
    }

    public void CloseGuildGovernInfoButton(NiceData data)
    {
        ShowGovernInfo(false);
    }    

}
