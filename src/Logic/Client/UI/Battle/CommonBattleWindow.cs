/*
 * Runs the main battle HUD. It keeps five skill slots and shows the role's HP, experience and
 * level. It also switches auto battle and passes tutorial guide requests to FirstGuideWindow. Init
 * publishes the instance through Self and registers the button clicks. OnOpen looks up the
 * widgets, fills in the role info, rebuilds the skill slots and their cooldown helpers, and sets
 * which controls are visible. OnClose clears those cached widgets and any pending experience
 * animation. A skill press goes through StartSkill. StartSkill refuses the press while the role is
 * transformed or in auto battle, and starts the slot's cooldown only when the character accepts
 * the skill.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// 战斗主界面
/// </summary>
public class CommonBattleWindow : tWindow
{
    /// <summary>
    /// Set in Init, so it refers to the most recently initialised window.
    /// </summary>
    public static CommonBattleWindow Self = null;

    /// <summary>
    /// Slot index i matches the UI object "skill_button" + (i + 1); the last slot receives the
    /// ultra skill in SetSkillIcon.
    /// </summary>
    SKillSlot[] mSkillSlots = new SKillSlot[5];
    /// <summary>
    /// Holds -1 from OnOpen until the first HP is shown; that first value is written directly
    /// instead of animated.
    /// </summary>
    private int mRoleCurHp;
    private int mRoleMaxHp = 0;
    /// <summary>
    /// Static switch that makes SetSkillIcon show every slotted skill, whatever its stage unlock
    /// state.
    /// </summary>
    public static bool mbOpenAllSkill = false;

    UILabel mRoleCurHpLabel = null;
    UISlider mRoleHpSlider = null;
    UISlider mExpBar = null;
    /// <summary>
    /// Pending wait that restores the experience bar after its highlight; it is kept so a newer
    /// gain or closing the window can finish it early.
    /// </summary>
    Logic.tEvent mExpWaitEvt = null;
    //是否无法释放技能
    bool mbUnableDoSkill = false;

    public override void Init()
    {
        Self = this;
        InitSkillSlot();

        EventCenter.StaticRegister("Button_auto_battle", new WindowEventFactory(this, "OnClickAutoBattle"));
        // Registers "Button_skill_button1" through "Button_skill_button5", all handled by one
        // method that finds the slot from the clicked object.
        for (int slot = 1; slot <= mSkillSlots.Length; ++slot)
        {
            EventCenter.StaticRegister("Button_skill_button" + slot.ToString(), new WindowEventFactory(this, "OnClickSkillButton"));
        }
    }

    public void OnClickSkillButton(NiceData data)
    {
        // The clicked button object is compared with each slot's UI object, and the matching index
        // is passed to StartSkill.
        StartSkill(Array.FindIndex(mSkillSlots, slot => slot.mGOUIObject == data.getObject("BUTTON")));
    }

    public override void OnOpen()
    {
        mRoleCurHp = -1;
        mExpBar = GetComponent<UISlider>("role_exp_bar");
        mRoleCurHpLabel = GetComponent<UILabel>("role_cur_hp_label");
        mRoleHpSlider = GetComponent<UISlider>("role_hp_bar");

        // SetRoleInfos passes the max HP as the current value, so the window opens showing full
        // HP.
        SetRoleInfos(null);

        InitSkillSlot();

        // The cooldown helpers are attached before SetSkillIcon, because that call resets each
        // slot's cooldown through them.
        InitSkillCDHelpInfo();

        SetSkillIcon();

        UpdateAutoBattleButton();

        // 默认显示摇杆,攻击和大跳
        ShowYaoGan(true);
        ShowAttackSlot(true);
        ShowJumpSlot(true);
        ShowSkillSlot(true);

        // A config value of zero or less shows the auto battle button; any positive value hides
        // it.
        int mAutoBattle = (int)GameScene.Self.mConfig["DISABLE_AUTO_BATTLE"];
        ShowAutoBattleButton(mAutoBattle<=0);
    }

    public override void OnClose()
    {
        StopGuiding();

        mRoleCurHp = 0;
        mRoleMaxHp = 0;
        mRoleCurHpLabel = null;
        mRoleHpSlider = null;
        // SetRoleExpLabel may leave the experience foreground pulsing, so its alpha is restored
        // and its tween stopped before the bar reference is dropped.
        if (mExpBar.foregroundWidget != null)
        {
            mExpBar.foregroundWidget.alpha = 1;
            var tween = mExpBar.foregroundWidget.GetComponent<UITweener>();
            if (tween != null && tween.enabled)
            {
                tween.enabled = false;
            }
        }
        mExpBar = null;
        if (mExpWaitEvt != null)
        {
            // The pending wait is finished before being dropped; its callback checks mExpBar for
            // null, which is already cleared here.
            mExpWaitEvt.Finish();
            mExpWaitEvt = null;
        }

        mbUnableDoSkill = false;
    }

    public void ShowGuideText(string text,int showTime = 3)
    {
        // This and the next two helpers do nothing when FirstGuideWindow cannot be found.
        FirstGuideWindow win = UI.GetWindow("FirstGuideWindow") as FirstGuideWindow;
        if (null != win)
        {
            win.OpenGuideText(text , showTime);
        }
    }

    public void ShowGuideText(bool isShow)
    {
        FirstGuideWindow win = UI.GetWindow("FirstGuideWindow") as FirstGuideWindow;
        if (null != win)
        {
            win.ShowGuideText(isShow);
        }
    }

    public void ShowMask(bool isShow)
    {
        FirstGuideWindow win = UI.GetWindow("FirstGuideWindow") as FirstGuideWindow;
        if (null != win)
        {
            win.OpenGuideMask(isShow);
        }
    }

    public void ShowYaoGan(bool isShow)
    {
        if (IsOpen())
        {
            SetVisible(isShow, "yaogan");
        }
    }

    public void ShowAttackSlot(bool isShow)
    {
        if (IsOpen())
        {
            SetVisible(isShow, "attack_button");
        }
    }

    public void ShowJumpSlot(bool isShow)
    {
        if (IsOpen())
        {
            SetVisible(isShow, "jump_button");
        }
    }

    /// <summary>
    /// skillIndex is compared with each slot's skill id, not with its position; the default of -1
    /// matches every slot.
    /// </summary>
    public void ShowSkillSlot(bool isShow, int skillIndex = -1)
    {
        if (IsOpen())
        {
            SKillSlot slot = null;
            var Len = mSkillSlots.Length;
            for (var i = 0; i < Len; ++i)
            {
                slot = mSkillSlots[i];
                if (slot == null)
                {
                    continue;
                }
                if (slot.mGOUIObject == null)
                {
                    continue;
                }
                if (skillIndex < 0 || mSkillSlots[i].mSkillId == skillIndex)
                {
                    GameObjectExt.SetActiveBetter(slot.mGOUIObject, isShow);
                }
            }
        }
    }

    public void ShowAutoBattleButton(bool isShow)     
    {
        if (IsOpen())
        {
            SetVisible(isShow, "auto_battle");
        }
    }

    /// <summary>
    /// Each GuideOn method returns false when the window is closed or the target widget is missing.
    /// Only the joystick guide passes isYaoGan as true.
    /// </summary>
    public bool GuideOnYaoGan(System.Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOnce = true)
    {
        if (!IsOpen())
        {
            return false;
        }

        var guideTarget = GetSub("yao_button");
        if (guideTarget == null)
        {
            return false;
        }
        OpenFirstGuide(guideTarget, oGuideFinished, isForced, timeOut, bOnlyOnce,true);
        return true;
    }

    public bool GuideOnAttcak(System.Action<int> oGuideFinished, bool isForced = true, int timeOut = -1,bool bOnlyOne = true)
    {
        if (!IsOpen())
        {
            return false;
        }

        var guideTarget = GetSub("attack_button");
        if (guideTarget == null)
        {
            return false;
        }
        OpenFirstGuide(guideTarget, oGuideFinished, isForced, timeOut, bOnlyOne);

        return true;
    }

    public bool GuideOnJump(System.Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (!IsOpen())
        {
            return false;
        }

        var guideTarget = GetSub("jump_button");
        if (guideTarget == null)
        {
            return false;
        }
        OpenFirstGuide(guideTarget, oGuideFinished, isForced, timeOut, bOnlyOne);

        return true;
    }

    /// <summary>
    /// Guides on the first slot holding this skill id; it returns false when no slot has it or the
    /// slot has no UI object.
    /// </summary>
    public bool GuideOnSkill(int focusSkill, System.Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOnce = true)
    {
        if (!IsOpen())
        {
            return false;
        }

        int index = focusSkill;
        SKillSlot slot = null;

        foreach (var it in mSkillSlots)
        {
            if (it.mSkillId == index)
            {
                slot = it;
                break;
            }
        }
        if (slot == null)
        {
            return false;
        }
        if (slot.mGOUIObject == null)
        {
            return false;
        }

        OpenFirstGuide(slot.mGOUIObject, oGuideFinished, isForced, timeOut, bOnlyOnce);
        return true;
    }

    public bool GuideOnSkill(int[] focusSkills, System.Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOnce = true)
    {
        if (focusSkills == null || focusSkills.Length <= 0)
        {
            return false;
        }
        // Only the first id in the array is used.
        return GuideOnSkill(focusSkills[0], oGuideFinished, isForced, timeOut, bOnlyOnce);
    }

    /// <summary>
    /// True only when a slot holds the skill and its cooldown helper reports the cooldown as over;
    /// a slot without a helper gives false.
    /// </summary>
    public bool GuideCanStartSkill(int skillIndex)
    {
        SKillSlot slot = null;
        foreach (var it in mSkillSlots)
        {
            if (it.mSkillId == skillIndex)
            {
                slot = it;
                break;
            }
        }

        if (slot == null)
        {
            return false;
        }

        var skillCdHelp = slot.mGOUIObject.GetComponent<SkillCDHelp>();
        if (skillCdHelp != null && skillCdHelp.SkillCDIsOver())
        {
            return true;
        }

        return false;
    }

    public void StopGuiding()
    {
        FirstGuideWindow win = UI.GetWindow("FirstGuideWindow") as FirstGuideWindow;
        if (null != win)
        {
            win.StopGuiding();
        }
    }

    void OpenFirstGuide(GameObject targetObj, System.Action<int> guideAction, bool bMask = true, int timeOut = -1, bool bOnlyOnce = true,bool isYaoGan = false)
    {
        FirstGuideWindow win = UI.GetWindow("FirstGuideWindow") as FirstGuideWindow;
        if (null != win)
        {
            // isForced from the GuideOn methods arrives here as bMask.
            win.OpenGuideClick(guideAction, bMask, timeOut, targetObj, bOnlyOnce, isYaoGan);
        }
    }

    public void SetRoleMaxHp()
    {
        if (!IsOpen()) return;
        if (Character.Self != null)
        {
            mRoleMaxHp = Character.Self.GetMaxHp();
        }
    }

    /// <summary>
    /// param is not read; the method reloads max HP, current HP display, head icon, level and
    /// experience ratio.
    /// </summary>
    public void SetRoleInfos(object param)
    {
        if (!IsOpen()) return;

        SetRoleMaxHp();
        SetRoleCurHpLabel(mRoleMaxHp);

        UICommon.SetRoleSelfHeadIcon(GetSub("role_infos"), "role_icon", false);

        SetCurRoleLevel();

        // Experience ratio within the current level, in float so an integer division does not
        // round it down to zero.
        float value = CharacterGameData.Self.mRoleBaseData.mLevelExp / (float)(CharacterGameData.Self.mRoleBaseData.mCurNeedExp);
        if (mExpBar != null)
        {
            mExpBar.value = value;
        }
    }

    public void SetRoleCurHpLabel(object hp)
    {
        if (!IsOpen() || mRoleCurHpLabel == null || mRoleHpSlider == null) return;

        // hp arrives boxed and is unboxed as int; negative values show as 0.
        int value = (int)hp;
        if (value < 0)
        {
            value = 0;
        }

        // The first value, or an unchanged one, is written directly. Reaching max HP also stops
        // any running animation and fills the slider.
        if (mRoleCurHp < 0 ||
            value == mRoleCurHp)
        {
            mRoleCurHpLabel.text = value.ToString();
            if (value == mRoleMaxHp)
            {
                var changeHpHelp = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
                if (changeHpHelp != null)
                {
                    changeHpHelp.Stop();
                }
                mRoleHpSlider.value = 1;
            }
        }
        else
        {
            // Otherwise the change animates from the last shown HP to the new one, for example
            // from 500 to 300 of 1000, through a ChangeHpHelp added the first time it is needed.
            var helper = mRoleCurHpLabel.gameObject.GetComponent<ChangeHpHelp>();
            if (helper == null)
            {
                helper = mRoleCurHpLabel.gameObject.AddComponent<ChangeHpHelp>();
            }

            helper.StarChange(mRoleHpSlider.gameObject, mRoleMaxHp, mRoleCurHp, value, 1);
        }

        // Stored as the start point of the next animation.
        mRoleCurHp = value;
    }

    public void SetCurRoleLevel()
    {
        if (!IsOpen()) return;
        SetText("level_label", CharacterGameData.Self.mRoleBaseData.mLevel.ToString());
    }

    public void SetRoleExpLabel()
    {
        if (!IsOpen()) return;
        float originPercent = mExpBar.value;
        float percent = CharacterGameData.Self.mRoleBaseData.mLevelExp / (float)(CharacterGameData.Self.mRoleBaseData.mCurNeedExp);
        // If the new ratio is not higher, as after a level-up going from 0.8 to 0.2, the bar first
        // fills to 1. The wait below then drops it to 0.2.
        float tweenTo = percent > originPercent ? percent : 1f;
        mExpBar.value = tweenTo;//无渐变效果
        var tweenTarget = mExpBar.foregroundWidget.gameObject;

        var tween = tweenTarget.GetComponent<TweenAlpha>();
        if (tween == null)
        {
            // The pulse tween is created only once (alpha 0.5 over 0.2, ping-pong) and is only
            // re-enabled on later calls.
            tween = TweenAlpha.Begin(mExpBar.foregroundWidget.gameObject, 0.2f, 0.5f);
            tween.style = UITweener.Style.PingPong;
            tween.PlayForward();
        }
        tween.enabled = true;
        if (mExpWaitEvt != null)
        {
            // A newer gain replaces the pending restore, so only the latest ratio is applied when
            // the wait ends.
            mExpWaitEvt.Finish();
            mExpWaitEvt = null;
        }

        // After the wait of 3, the pulse stops and the bar shows the true ratio.
        mExpWaitEvt = EventCenter.WaitAction(()=>
        {
            if (tween != null)
            {
                tween.enabled = false;
            }
            if (mExpBar != null)
            {
                mExpBar.value = percent;
            }
        }, 3);
    }

    public void InitSkillSlot()
    {
        // Existing slot objects are kept. Only the id is cleared to -1, the 1-based slot number is
        // set, and the window root is set.
        for (int i = 0; i < mSkillSlots.Length; ++i)
        {
            if (null == mSkillSlots[i])
            {
                mSkillSlots[i] = new SKillSlot();
            }
            mSkillSlots[i].mSkillId = -1;
            mSkillSlots[i].mSlot = i + 1;
            mSkillSlots[i].mMainWin = mGameObjUI;
        }

    }

    public void SetSkillIcon()
    {
        // The first slot is null only before any InitSkillSlot. Otherwise each slot's icon is
        // cleared and its cooldown is reset.
        if (mSkillSlots[0] == null)
        {
            InitSkillSlot();
        }
        else
        {
            for (var i = 0; i < mSkillSlots.Length; ++i)
            {
                mSkillSlots[i].Reset();
                ResetSkillCD(i);
            }
        }

        foreach (KeyValuePair<int, SingleSkillDatas> item_pair in CharacterGameData.mPerOpenWinData)
        {
            SingleSkillDatas item = item_pair.Value;

            // Only learned skills are placed.
            if (!item.mLearned)
            {
                continue;
            }
            //职业一级暴击技能不需要显示
            if (item.mId == 3000 ||
               item.mId == 3001)
            {
                // Skills 3000 and 3001 continue to placement only when the occupation level is
                // above 1; otherwise they are skipped.
                if (CharacterGameData.Self.mRoleBaseData.mOccupationLevel > 1)
                {
                    
                }
                else
                {
                    continue;
                }
            }

            // A skill with no slot number is placed only if it is the ultra skill, which goes into
            // the last slot.
            if (item.mSlot < 1)
            {
                if (item.mSkillType == SKILL_TYPE.eULTRA_SKILL)
                {
                    mSkillSlots[mSkillSlots.Length - 1].SetSkill(item.mId);
                }
            }
            else
            {
                //这里计算槽，去掉高位（skill_screen 5 位的做高位）
                //技能格的低位
                int i = item.mSlot % 6 - 1;

                // Example of the index above: mSlot 13 gives 13 % 6 - 1 = 0, the first slot, and
                // mSlot 5 gives 4. Slots with no stage data stay visible through needShow.
                bool needShow = true;
                //检查是否需要开始技能格
                var len = CharacterGameData.Self.mRoleStageData.mSkillSlotStageData.Length;
                StageData stageData = null;
                if (i < len)
                {
                    stageData = CharacterGameData.Self.mRoleStageData.mSkillSlotStageData[i];
                    if (null != stageData)
                    {
                        // When the stage that unlocks this slot is the current scene and the slot
                        // has not been opened yet, the id is stored and GetNewSkillWindow opens.
                        // Closing that window marks the slot opened and sets its icon.
                        if (stageData.mIndex == GameScene.Self.mConfigID)
                        {//如果这个时已经开过了，没有显示出来
                            if (!CharacterGameData.Self.mRoleStageData.mHadOpenSkillSlot[i])
                            {
                                mSkillSlots[i].mSkillId = item.mId;
                                mSkillSlots[i]._InitUIObject(mSkillSlots[i].mSlot);

                                var win = UI.OpenWindow("GetNewSkillWindow", mSkillSlots[i]);
                                win.mClickCloseCallBack = () =>
                                    {
                                        CharacterGameData.Self.mRoleStageData.mHadOpenSkillSlot[i] = true;
                                        mSkillSlots[i].SetSkill(item.mId);
                                    };
                            }
                        }
                        // On the first unlock the flag is still false here, so the icon waits for
                        // the popup to close unless mbOpenAllSkill is set.
                        needShow = CharacterGameData.Self.mRoleStageData.mHadOpenSkillSlot[i];
                    }
                }

                //如果已经开了
                if(needShow || mbOpenAllSkill)
                {
                    mSkillSlots[i].SetSkill(item.mId);
                }
            }
        }
    }

    /// <summary>
    /// 初始化技能CD
    /// </summary>
    private void InitSkillCDHelpInfo()
    {
        for (int slot=1; slot <= mSkillSlots.Length; ++slot)
        {
            // Buttons that are missing are skipped, so slots without a UI object get no cooldown
            // helper.
            GameObject skillObject = GetSub("skill_button" + slot.ToString());
            if (skillObject == null)
            {
                continue;
            }

            UISprite cdIcon = GameCommon.FindComponent<UISprite>(skillObject, "skill_cd_icon");
            UILabel cdLabel = GameCommon.FindComponent<UILabel>(skillObject, "cd_Label");
            GameObject cdOverEffect = GameCommon.FindObject(skillObject, "cd_over_effect");

            var skillCDHelp = skillObject.GetComponent<SkillCDHelp>();
            if (skillCDHelp == null)
            {
                skillCDHelp = skillObject.AddComponent<SkillCDHelp>();
            }
            skillCDHelp.IninInfo(cdIcon,cdLabel,cdOverEffect);
        }
    }

    private void ResetSkillCD(int pos)
    {
        GameObject skillObject = GetSub("skill_button" + (pos + 1).ToString());
        if (skillObject != null)
        {
            SkillCDHelp skillCDHelp = skillObject.GetComponent<SkillCDHelp>();
            if (skillCDHelp != null)
            {
                // A cooldown of 0 is used to clear any running cooldown display.
                skillCDHelp.StartCD(0.0f);
            }
        }
    }

    public void StartSkill(object param)
    {
        if (!IsOpen()) return;

        if (mbUnableDoSkill)
        {
            UI.ShowTopMessage(GameCommon.Translate("变身中,无法使用技能"));
            return;
        }

        if (Character.msNowAutoBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("自动战斗中,无法使用技能"));
            return;
        }

        // param is the boxed slot index; only the upper bound is checked. The skill's cooldown
        // starts only when _StartSkill returns a result.
        int index = (int)param;
        if (index >= mSkillSlots.Length)
        {
            EditorLOG.logError("Skill error: index of " + index);
            return;
        }

        int id = mSkillSlots[index].mSkillId;
        // Empty slots hold -1, so they never start a skill.
        if (id > 0)
        {
            var result = Character.Self._StartSkill(id);
            if (result != null)
            {
                this.StartSkillCD(index);
            }
        }
    }

    /// <summary>
    /// When auto battle casts a skill, the first slot holding that skill id starts its cooldown
    /// display.
    /// </summary>
    public void OnAutoStartSkill(int skillConfig)
    {
        if (!IsOpen()) return;
        for (int i = 0; i < mSkillSlots.Length; ++i)
        {
            SKillSlot slot = mSkillSlots[i];
            if (null == slot)
            {
                continue;
            }

            if (skillConfig == slot.mSkillId)
            {
                StartSkillCD(i);
                break;
            }
        }
    }

    public void StartSkillCD(object param)
    {
        int index = (int)param;
        if (index >= mSkillSlots.Length)
        {
            return;
        }

        int id = mSkillSlots[index].mSkillId;
        GameObject skillObject = GetSub("skill_button" + (index + 1).ToString());
        float cd = Character.Self.GetSkillCD(id);

        // A skill with no cooldown hides the cooldown icon and stops here.
        GameCommon.SetUIVisiable(skillObject, (cd != 0.0f), "skill_cd_icon");
        if (cd == 0.0f)
        {
            return;
        }

        var skillCdHelp = skillObject.GetComponent<SkillCDHelp>();
        // A cooldown still running is not restarted, so repeated calls during it leave the
        // remaining time unchanged.
        if (skillCdHelp.SkillCDIsOver())
        {
            skillCdHelp.StartCD(cd);
        }
    }

    //刷新技能
    public void RefreshSkillSlots()
    {
        bool isbEnable = false;
        // Any unfinished ChangeModelBuffer on the character blocks skills; this state is stored
        // even while the window is closed.
        foreach (AffectBuffer buffer in Character.Self.mAffectList)
        {
            if (buffer is ChangeModelBuffer && !buffer.GetFinished())
            {
                isbEnable = true;
                break;
            }
        }

        mbUnableDoSkill = isbEnable;

        if (IsOpen())
        {
            ShowSkillIconGray();
        }
    }

    private void ShowSkillIconGray()
    {
        int skillButtonCount = mSkillSlots.Length;
        for (int i = 0; i < skillButtonCount; ++i)
        {
            GameObject skillButton = GetSub("skill_button" + (i + 1).ToString());
            if (skillButton != null)
            {
                // Icons turn gray while skills are blocked by transformation or by auto battle.
                UICommon.SetUISpriteGrayState(skillButton, "skill_icon", mbUnableDoSkill || Character.msNowAutoBattle);
            }
        }
    }

    public void UpdateAutoBattleButton()
    {
        if (!IsOpen()) return;
        var autoButton = GetSub("auto_battle");
        // Shows "stop" during auto battle and "start" otherwise, then refreshes the skill gray
        // state.
        GameCommon.SetUIVisiable(autoButton,  Character.msNowAutoBattle, "stop");
        GameCommon.SetUIVisiable(autoButton, !Character.msNowAutoBattle, "start");

        RefreshSkillSlots();

        var yaoganNode = GetSub("yaogan");
        var sprites = yaoganNode.GetComponentsInChildren<UISprite>(true);
        if(sprites != null)
        {
            foreach (var sprite in sprites)
            {
                UICommon.SetUISpriteGrayState(sprite,Character.msNowAutoBattle);
            }
        }
        var yaoganButton = GameCommon.FindComponent<UIYaoGanBattleButton>(yaoganNode, "yao_button");
        if(yaoganButton != null)
        {
            // During auto battle the joystick, attack and jump sprites are grayed, and the
            // joystick button component is disabled.
            yaoganButton.enabled = !Character.msNowAutoBattle;
        }


        GameObject attckButton = GetSub("attack_button");
        sprites = attckButton.GetComponentsInChildren<UISprite>(true);
        if (sprites != null)
        {
            foreach (var sprite in sprites)
            {
                UICommon.SetUISpriteGrayState(sprite, Character.msNowAutoBattle);
            }
        }

        GameObject jumpButton = GetSub("jump_button");
        sprites = jumpButton.GetComponentsInChildren<UISprite>(true);
        if (sprites != null)
        {
            foreach (var sprite in sprites)
            {
                UICommon.SetUISpriteGrayState(sprite, Character.msNowAutoBattle);
            }
        }
    }

    public void OnClickAutoBattle(NiceData data)
    {
        // Nothing changes while the auto battle function is not available.
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eAutoBattle))
        {
            return;
        }
        Character.msNowAutoBattle = !Character.msNowAutoBattle;
        UpdateAutoBattleButton();

        // The new auto battle state is sent out in the event's "AUTO" field after the HUD has been
        // updated.
        tEvent evt = EventCenter.Self.StartDefaultEvent("CS_NotifyAutoButtle");
        evt.set("AUTO", Character.msNowAutoBattle);
        evt.Start();
    }
}
