/*
 * Creates and runs monsters in battle: a base monster, elite, boss and world-boss variants, a
 * factory for each variant with its config table, a component that shows an AI state marker, and
 * an AI that plays random animations. A factory creates the object, Init builds its skill list
 * from the config record, and Start plays the birth animation, effect, start buffer, start skill
 * and voices. HP changes, hits and death then drive the animations, sounds and timed events.
 * OnDead queues OnDeadHide by name after a delay, and OnDeadHide starts the fade-out. The
 * hit-effect, fade-out and say events live in fields and are reused, so CloseModelEffect,
 * OnHitDamage and StartFadeOut each check the others' state before acting.
 */
using System;
using System.Collections.Generic;
using DataTable;
using Logic;
using UnityEngine;

/*
 * 怪物 普通怪 精英怪 BOSS ...
 */

public class GameMonster : ActiveObject
{
    /// <summary>
    /// Empty until an HP-based idle animation is chosen in _CheckIdleAnimateOnHpChanged. While
    /// empty, GetIdleAnim falls back to the shared idle name and PlayIdleAnim always loops.
    /// </summary>
    private string mDefaultIdleAnim = string.Empty;
    /// <summary>
    /// Loop flag for the HP-based idle animation, read from HP_IDLE_LOOP. PlayIdleAnim uses it only
    /// when mDefaultIdleAnim is set.
    /// </summary>
    private bool mbLoop = false;
    /// <summary>
    /// The -100 default is a sentinel. ShowHp does nothing with values of -100 or lower, treats 0
    /// as "always sync HP", and treats any other value as an attacker id.
    /// </summary>
    public int mAttackID = -100;
    public bool mbPausingAnim = true;
    /// <summary>
    /// ShowHp compares this with mDamageHitNum so that, for the player's own attacks, HP is synced
    /// only on the last hit.
    /// </summary>
    public int mHitNum = 0;
    public int mDamageHitNum = 0;

    /// <summary>
    /// One reusable hit-reaction event, created lazily by OnHitDamage and finished on death,
    /// destroy or CloseModelEffect.
    /// </summary>
    private Logic.tEvent mHitEffectEvent = null;
    public bool mDeadGracefully = false; // 优雅的死亡 不会 有倒地动作 一般用于设置 镜头锁在怪物上的情况

    private List<SoundRate> mHitSoundArr = null;
    private string[] mIdleAnimates;
    /// <summary>
    /// Skills the monster's AI may pick from. Init fills it with at most two entries, and their
    /// order sets the priority in GetAttackSkill.
    /// </summary>
    protected List<SkillInfo> mSkillList = new List<SkillInfo>();

    public GameMonster()
        : base()
    {
        SetCamp(2000);
    }

    public override bool Init(int configIndex, int level)
    {
        // Skills are built only if the base Init succeeded, so a failed Init leaves the list as it
        // was.
        bool ret = base.Init(configIndex, level);

        if (ret)
        {
            // Clearing first keeps a repeated Init from adding duplicate skills.
            mSkillList.Clear();
            SkillInfo skill = new SkillInfo();
            // The special skill from SKILL_EX is added first, so GetAttackSkill prefers it over
            // the normal attack whenever both are off cooldown. An id of 0 or less means no such
            // skill.
            skill.mSkillID = (int)mConfigRecord["SKILL_EX"];
            if (skill.mSkillID > 0)
            {
                // A start time of 0 makes the skill ready as soon as game time passes its CD_TIME.
                skill.mStartTime = 0;
                skill.mCDTime = (float)DataCenter.mSkillConfigTable.GetData(skill.mSkillID, "CD_TIME");
                skill.mAttackRange = (float)DataCenter.mSkillConfigTable.GetData(skill.mSkillID, "ATTACK_DISTANCE");
                mSkillList.Add(skill);
            }

            SkillInfo skill2 = new SkillInfo();
            // The normal attack skill set up by the base class is added second, with its cooldown
            // and range read from the same skill table.
            skill2.mSkillID = mAttackSkill;
            if (skill2.mSkillID > 0)
            {
                skill2.mStartTime = 0;
                skill2.mCDTime = (float)DataCenter.mSkillConfigTable.GetData(skill2.mSkillID, "CD_TIME");
                skill2.mAttackRange = (float)DataCenter.mSkillConfigTable.GetData(skill2.mSkillID, "ATTACK_DISTANCE");
                mSkillList.Add(skill2);
            }
        }
        return ret;
    }

    // 模型读取完成 OnInitModelObject
    public override void OnInitModelObject()
    {
        base.OnInitModelObject();

        // Plays the birth animation, if configured, and then freezes it at speed 0 until Start or
        // ReStartAtTransform runs.
        string birth_anim = (string)GetConfig("BIRTH_ANIM", true);
        if (birth_anim != string.Empty)
            mAnim.Play(birth_anim, false);

        mAnim.SetSpeed(0);

        // The object is made visible for a moment so the Spine skeleton can be updated to its
        // first pose. The old hidden state is put back afterwards.
        bool bv = mbVisible;
        if (!bv)
            SetVisible(true);
        SkeletonAnimation spine = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainObject, true);
        if (spine != null)
        {
            spine.UpdateSkeleton();
            spine._LateUpdate();
        }
        if (!bv)
            SetVisible(false);
    }

    public override int GetFightpower()
    {
        // FIGHT_POWER holds a formula that is evaluated with the monster's level. An empty
        // formula, or one that gives 0, yields 1, so the result is never 0.
        string fightPowerConfig = (string)mConfigRecord["FIGHT_POWER"];
        if (string.IsNullOrEmpty(fightPowerConfig))
        {
            return 1;
        }

        int result = (int)UICommon.CaculateValue(fightPowerConfig, mLevel);
        if (0 == result)
        {
            result = 1;
        }

        return result;
    }

    public override void ShowTitleAndName()
    {
        int isShowName = (int)mConfigRecord["IS_SHOW_NAME"];
        // A name plate is shown if IS_SHOW_NAME is positive, or for bosses, elites, protected NPCs
        // and world bosses, whatever the flag says.
        if (isShowName > 0 || GetObjectType() == OBJECT_TYPE.eMONSTER_BOSS || GetObjectType() == OBJECT_TYPE.eMONSTER_ELITE || GetObjectType() == OBJECT_TYPE.ePROTECTEDNPC || GetObjectType() == OBJECT_TYPE.eWORLDBOSS)
        {
            if (!String.IsNullOrEmpty(mName))
            {
                // The plate is replaced only after a new one has been created. If StartEvent
                // fails, any existing plate is kept.
                UITitleAndName utan = Logic.EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
                if (utan != null)
                {
                    if (mTitleAndName != null)
                    {
                        mTitleAndName.Finish();
                        mTitleAndName = null;
                    }

                    mTitleAndName = utan;

                    utan.mOutLineColor = new Color(0f, 0f, 0f);

                    // Each type gets its own text and colour. Bosses get a translated prefix,
                    // world bosses get their level and a logo, elites get blue, and all others get
                    // green with no logo.
                    if (GetObjectType() == OBJECT_TYPE.eMONSTER_BOSS)
                    {
                        utan.mName = GameCommon.Translate("领主-") + mName;
                       utan.mStrNameColor = GameCommon.GetStrColorByRGB(235, 60, 250);
                    }
                    else if (GetObjectType() == OBJECT_TYPE.eWORLDBOSS)
                    {
                        utan.mName = String.Format("Lv.{0} {1}", mLevel, mName);
                        utan.mStrNameColor = GameCommon.GetStrColorByRGB(250, 45, 15);
                        utan.mNameLogo = "P3_xtb_6";
                    }
                    else if (IsEliteMonster())
                    {
                        utan.mName = mName;
                        utan.mStrNameColor = GameCommon.GetStrColorByRGB(35, 180, 255);
                    }
                    else
                    {
                        utan.mName = mName;
                        utan.mStrNameColor = GameCommon.GetStrColorByRGB(35, 255, 35);
                        utan.mNameLogo = string.Empty;
                    }

                    utan.Start(this);
                }

                // Silent mode hides the plate even though it was just created.
                if (mTitleAndName != null)
                {
                    if (mIsInSilentMode)
                    {
                        mTitleAndName.SetVisible(false);
                    }
                    else
                    {
                        mTitleAndName.SetVisible(true);
                    }
                }

            }
        }

    }

    public override bool SetRangeVisible(bool bv)
    {
        bool ret = base.SetRangeVisible(bv);
        // The name plate follows range visibility only when the base call reports that it applied
        // the change.
        if (ret && mTitleAndName != null)
            mTitleAndName.SetVisible(bv);

        return ret;
    }

    public virtual bool IsEliteMonster()
    {
        return false;
    }

    public override void OnStartSkill(int skillIndex)
    {
        if (mSayEvent != null)
            mSayEvent.OnSkillStarted(skillIndex);

        // The incoming value is matched against skill ids, not list positions. Only the first
        // matching entry gets its cooldown start reset to now.
        foreach (SkillInfo info in mSkillList)
        {
            if (info.mSkillID == skillIndex)
            {
                info.mStartTime = Time.time;
                break;
            }
        }
    }

    public override SkillInfo GetAttackSkill()
    {
        // Returns the first skill in list order whose cooldown has run out. For example, with CD 5
        // started at time 10, the skill is ready once time passes 15. If none is ready, an empty
        // SkillInfo is returned.
        foreach (SkillInfo info in mSkillList)
        {
            if (Time.time - info.mStartTime > info.mCDTime)
            {
                return info;
            }
        }

        return new SkillInfo();
    }

    public override int HitFlyFinishSkill()
    {
        if (mConfigRecord != null)
        {
            return (int)mConfigRecord["STAND_SKILL"];
        }

        return 0;
    }

    public virtual void PlayDeadVoice()
    {
        // DEAD_SOUND_RATE is a percent chance from 0 to 100. Values outside that range are logged
        // and play nothing, and 0 never plays.
        float random_rate = (float)mConfigRecord["DEAD_SOUND_RATE"];
        if (random_rate < 0f || random_rate > 100f)
        {
            LOG.logError(string.Format("error: 'dead sound rate ' field value is not in range 0-100 at index {0}", mConfigIndex));
            return;
        }
        if (random_rate == 0)
            return;

        // The sound is skipped when the roll is above the rate. With a rate of 30, a roll of 45 is
        // silent and a roll of 20 plays DEAD_SOUND.
        int rate = UICommon.GenerateRandomNum(0, 100);
        if (rate > random_rate)
            return;

        int sound_index = (int)mConfigRecord["DEAD_SOUND"];
        Sound.PlayAudioOnModel(this, sound_index);
    }

    public virtual void PlayBirthVoice()
    {
        // Same percent-chance rule as PlayDeadVoice, using the BIRTH_SOUND fields.
        float random_rate = (float)mConfigRecord["BIRTH_SOUND_RATE"];
        if (random_rate < 0f || random_rate > 100f)
        {
            LOG.logError(string.Format("error: 'birth sound rate ' field value is not in range 0-100 at index {0}", mConfigIndex));
            return;
        }
        if (random_rate == 0)
            return;

        int rate = UICommon.GenerateRandomNum(0, 100);
        if (rate > random_rate)
            return;

        int sound_index = (int)mConfigRecord["BIRTH_SOUND"];
        Sound.PlayAudioOnModel(this, sound_index);
    }

    private void InitHitSoundArr()
    {
        if (null == mHitSoundArr)
        {
            mHitSoundArr = new List<SoundRate>();
        }

        mHitSoundArr.Clear();
        if (null != mConfigRecord)
        {
            // Reads five weighted entries, HIT_SOUND_1..5 with HIT_SOUND_RATE_1..5. Without a
            // config record the list stays empty but not null.
            for (int i = 1; i < 6; i++)
            {
                mHitSoundArr.Add(new SoundRate((int)mConfigRecord[string.Format("HIT_SOUND_{0}", i)], (int)mConfigRecord[string.Format("HIT_SOUND_RATE_{0}", i)]));
            }
        }
    }

    public override void PlayHitSound()
    {
        // Stays silent until InitHitSoundArr has run, which happens only at the end of a Start
        // that found a config record.
        if (null != mHitSoundArr)
        {
            int rate = UICommon.GenerateRandomNum(0, 100);

            int curSum = 0;
            int SoundIndex = 0;

            SoundRate tmpHitSound = null;

            // Walks the cumulative weights. With rates 20 and 30 and a roll of 35, the first entry
            // fails (35 < 20 is false, sum becomes 20) and the second matches (35 < 50).
            foreach (SoundRate iter in mHitSoundArr)
            {
                tmpHitSound = iter;
                if (null == tmpHitSound)
                {
                    continue;
                }
                if (rate < curSum + tmpHitSound.mSoundRate)
                {
                    SoundIndex = tmpHitSound.mSoundCfgIndex;
                    break;
                }

                curSum += tmpHitSound.mSoundRate;
            }

            // If no weight range holds the roll, SoundIndex stays 0 and index 0 is passed on.
            Sound.PlayAudioOnModel(this, SoundIndex);
        }
    }

    public override void PlayMissSound()
    {
        int sound_index = (int)mConfigRecord["MISS_SOUND"];
        Sound.PlayAudioOnModel(this, sound_index);
    }

    public override void Start()
    {
        // The layer is set before base.Start so the base setup runs with the monster layer already
        // in place.
        SetLayer(CommonParam.MonsterLayer);

        base.Start();

        string birthAnim = (string)GetConfig("BIRTH_ANIM", true);
        // The birth animation plays once, with the looping idle queued after it. Without one, idle
        // starts at once.
        if (birthAnim != string.Empty)
        {
            mAnim.Play(birthAnim, false);
            mAnim.PlayNextAnim(GetIdleAnim(), true);
        }
        else
        {
            mAnim.Play(GetIdleAnim(), true);
        }

        // With no config record, the birth effect, buffer, skill, guide notice and sounds are all
        // skipped. InitHitSoundArr is skipped too, so later hit sounds stay silent.
        if (mConfigRecord == null)
        {
            LOG.logError("Config record is null>" + mConfigIndex.ToString());
            return;
        }

        // 出生特效
        int birthEffectIndex = (int)mConfigRecord["BIRTH_EFFECT"];
        if (birthEffectIndex > 0)
        {
            BaseEffect be = PlayEffect(birthEffectIndex);
            if (be != null && be.IsOk())
            {
                // The global EffectScale is applied only when it is above 0.01, so a missing or
                // zero value keeps the effect's own scale.
                float scale = (float)DataCenter.mGlobalConfig.GetData("EffectScale", "VALUE");
                if (scale > 0.01f)
                    be.Scale(scale);
            }
        }

        // 起始 Buffer
        int starBuffer = (int)mConfigRecord["START_BUFFER"];
        if (starBuffer > 0)
        {
            // The buffer is stored in mStartBuffer, and the start skill's event is fired right
            // away.
            mStartBuffer = GameBuffer.Append(this, starBuffer);
        }

        int starSkill = (int)mConfigRecord["START_SKILL"];
        if (starSkill > 0)
        {
            Skill skill = DoSkill(starSkill);
            if (skill != null)
                skill.DoEvent();
        }

        // Starts a new monster speech controller, finishing any earlier one.
        SayEvent();

        // 怪物新生引导
        if (BattleGuide.NeedGuideNotify)
        {
            ClientLocalMessages.LocalEventMsgEntry leme = BattleGuide.PrepairBattleEventEntry();
            leme.mEventType = ClientLocalMessages.LocalEventType.MONSTER_BORN;
            leme.mEventParam.set("MON_ID", mConfigIndex);
            leme.mEventParam.set("MON_TYPE", (int)GetObjectType());
            BattleGuide.NotifyBattleEvent(leme);
        }

        // 出生 声音
        PlayBirthVoice();

        // 打到声音
        InitHitSoundArr();
    }

    // 变形的时候要用
    public void ReStartAtTransform()
    {
        // Re-runs start-up after a model change. Unlike Start, it restores animation speed 1
        // (frozen by OnInitModelObject), forces the object visible and refreshes the Spine pose.
        // It plays no birth effect or voice and does not set up hit sounds again.
        SetLayer(CommonParam.MonsterLayer);

        base.Start();

        SetVisible(true);

        mAnim.SetSpeed(1);

        string anim = (string)GetConfig("BIRTH_ANIM", true);
        if (anim != string.Empty)
        {
            mAnim.Play(anim, false);
            mAnim.PlayNextAnim(GetIdleAnim(), true);
        }

        SkeletonAnimation spine = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainObject, true);
        if (spine != null)
        {
            spine.UpdateSkeleton();
            spine._LateUpdate();
        }

        if (mConfigRecord == null)
        {
            LOG.logError("Config record is null>" + mConfigIndex.ToString());
            return;
        }

        int starBuffer = (int)mConfigRecord["START_BUFFER"];
        if (starBuffer > 0)
        {
            mStartBuffer = GameBuffer.Append(this, starBuffer);
        }

        int starSkill = (int)mConfigRecord["START_SKILL"];
        if (starSkill > 0)
        {
            Skill skill = DoSkill(starSkill);
            if (skill != null)
                skill.DoEvent();
        }

        // Shows the name plate again after the transform, tells the speech controller about it,
        // and re-syncs this monster's HP with the player character.
        ShowTitleAndName();

        SayEvent();
        if (mSayEvent != null)
        {
            mSayEvent.OnTransform();
        }

        if (Character.Self != null)
        {
            Character.Self.ValidateMonsterHp(this, GetHp());
        }
    }

    public override void SetReceievedData(NiceData data)
    {
        base.SetReceievedData(data);
    }

    public override void SetPosition(Vector3 pos)
    {
        base.SetPosition(pos);
    }

    protected override AINode StartAI()
    {
        // Any running AI is stopped before the monster AI node is started and run, so only one
        // node is active.
        StopAI();

        AINode ai = StartAINode("Node_MonsterAINode");
        ai.Run();

        return ai;
    }

    public override bool IsEnemy(BaseObject other)
    {
        // Stage objects are never enemies, whatever the base camp check would decide.
        if (other is StageObject)
            return false;

        return base.IsEnemy(other);
    }

    public override string GetIdleAnim()
    {
        if (mDefaultIdleAnim != string.Empty)
            return mDefaultIdleAnim;

        return CommonParam.IdleAnimName;
    }

    public override void PlayIdleAnim(bool bNext)
    {
        // Nothing happens while the animation is held or idle is already playing, so a running
        // idle is not restarted.
        if (HoldAnim())
        {
            return;
        }

        if (GetCurrentAnimName() == GetIdleAnim())
            return;

        bool isLoop = true;

        // Only an HP-based idle uses the configured loop flag. The default idle always loops.
        if (mDefaultIdleAnim != string.Empty)
        {
            isLoop = mbLoop;
        }

        if (bNext)
            PlayNextAnim(GetIdleAnim(), isLoop);
        else
            PlayAnim(GetIdleAnim(), isLoop);
    }

    public override bool ApplySkillHit(SkillPart skillPart)
    {
        // Records the skill owner as mAttacker for OnDead's knockback direction and the kill
        // notice, and always reports the hit as applied.
        mAttacker = skillPart.mOwnerSkill.mOwner;
        return true;
    }

    public override void PlayHitAnim(bool bGeDang, bool bImm, bool bNextIdleAnim)
    {
        if (HoldAnim())
        {
            return;
        }

        // A non-immediate hit is ignored while the monster is moving.
        if (!bImm && IsMoving())
            return;

        string anim_name = string.Empty;
        // A blocked hit uses BLOCK_HIT if it is configured. Otherwise the flag flips on every
        // call, so the two hit animations take turns.
        if (bGeDang)
        {
            anim_name = (string)GetConfig("BLOCK_HIT", true);
        }
        if (anim_name == string.Empty)
        {
            mbNowFristHitAnim = !mbNowFristHitAnim;

            if (mbNowFristHitAnim)
                anim_name = CommonParam.HitAnim;		// 受击一
            else
                anim_name = CommonParam.HitAnim_2;	// 受击二
        }

        if (anim_name != string.Empty)
        {
            // A running AI can veto a non-immediate hit animation. Immediate hits ignore the veto.
            if (!bImm && mCurrentAI != null && !mCurrentAI.GetFinished() && !mCurrentAI.AllowPlayAnimation(anim_name))
                return;

            mAnim.Play(anim_name, false);

            if (bNextIdleAnim)
            {
                // Queues the shared idle name, not GetIdleAnim, so an HP-based idle is not used
                // here.
                PlayNextAnim(CommonParam.IdleAnimName, true);
            }
        }

    }

    private void _CheckIdleAnimateOnHpChanged(int oldHp)
    {
        // HP_IDLE_ANIM is split on ';' once and cached. While the config value is empty, nothing
        // is cached and it is read again on each HP change.
        if (mIdleAnimates == null && mConfigRecord != null)
        {
            string cfg_value = (string)mConfigRecord["HP_IDLE_ANIM"];
            if (string.IsNullOrEmpty(cfg_value))
                return;

            GameCommon.SplitToString(cfg_value, ';', out mIdleAnimates);
        }

        if (mIdleAnimates == null || mIdleAnimates.Length <= 0)
            return;

        // Integer percent of HP left. For example, 37 of 80 HP gives 3700 / 80 = 46.
        int percent = GetHp() * 100 / GetMaxHp();
        // Each entry is "percent*anim", and the first entry whose threshold is at or below the
        // current percent wins. With "70*a;30*b" and 46 percent, "a" fails (46 >= 70 is false) and
        // "b" is chosen. Entries must therefore be listed from high to low threshold.
        foreach (string _cfg in mIdleAnimates)
        {
            string[] section;
            int count = GameCommon.SplitToString(_cfg, '*', out section);
            if (count == 2)
            {
                int cfg_percent = (int)new Data(section[0]);
                string idle_anim = section[1];
                if (idle_anim != string.Empty && percent >= cfg_percent)
                {
                    // The chosen animation and its loop flag become the default idle, and
                    // ResetAnim applies it.
                    mbLoop = (bool)mConfigRecord["HP_IDLE_LOOP"];
                    mDefaultIdleAnim = idle_anim;
                    ResetAnim();
                    break;
                }
            }
        }
    }

    public override void OnHpChanged(int oldHp)
    {
        _CheckIdleAnimateOnHpChanged(oldHp);
    }

    public override bool NeedDeadBeat()
    {
        return !mDeadGracefully;
    }

    public override void OnDestroy()
    {
        // Finishes the reused hit and speech events before the base teardown.
        if (mHitEffectEvent != null)
        {
            mHitEffectEvent.Finish();
        }

        if (mSayEvent != null)
        {
            mSayEvent.Finish();
            mSayEvent = null;
        }

        base.OnDestroy();

    }

    // 野外世界怪物跳飞
    public virtual void MonsterSkillJumpFly(float jumpFlyTime,
                                         float jumpDelayTime,
                                         float allTime,
                                         float moveOffX,
                                         float moveOffHeight,
                                         float dropSpeed,
                                         bool bDead,
                                         bool bCanBreak)
    {

        Vector3 startPos = GetPosition();

        // A total time under 0.001 is treated as no jump. Without an AI node the jump cannot run
        // either.
        if (allTime < 0.001f)
            return;

        if (mAINode == null)
            return;

        AI_HitFlyStiff currentHitFlyAI = mCurrentAI as AI_HitFlyStiff;
        // A dying hit-fly that cannot be interrupted is left to finish, so a new jump does not cut
        // off a death knockback.
        if (currentHitFlyAI != null && currentHitFlyAI.mbDead && !currentHitFlyAI.mbCanBreak)
            return;

        if (mCurrentAI != null && !mCurrentAI.GetFinished())
            StopAI();

        // Every timing and offset parameter is copied onto a fresh AI_HitFlyStiff, with the drop
        // position reset and the hit not treated as a block.
        AI_HitFlyStiff ai = mAINode.StartAI("AI_HitFlyStiff") as AI_HitFlyStiff;
        if (ai != null)
        {
            ai.mbCanBreak = bCanBreak;
            ai.mbResetDropPos = true;
            ai.mHeight = moveOffHeight;
            ai.mBeatTime = jumpFlyTime;
            ai.mStiffTime = allTime;
            ai.mDelayTime = jumpDelayTime;
            ai.mDropSpeed = dropSpeed;
            ai.mbIsGeDangHit = false;
            ai.mOffsetX = moveOffX;
            ai.mbDead = bDead;
            ai.DoEvent();
        }
    }

    public override void OnDead()
    {
        // Forces the monster visible and rendered so the death effect and animation can be seen
        // even if it was hidden.
        SetVisible(true);
        SetVisibleRender(true);

        base.OnDead();

        if (mHitEffectEvent != null)
        {
            mHitEffectEvent.Finish();
        }

        // The death effect is raised 60 units above the monster's position.
        BaseEffect be = PlayEffect(20000);
        if (be != null)
        {
            Vector3 effectPos = GetPosition();
            effectPos.y += 60f;
            be.SetPosition(effectPos);
        }


        ClearAllBuffers();

        // The death knockback runs only if the monster does not die gracefully, is not already in
        // a dying hit-fly, and its current AI is absent, finished or asks for it.
        if (NeedDeadBeat())
        {
            AI_HitFlyStiff currentHitFlyAI = mCurrentAI as AI_HitFlyStiff;
            if (currentHitFlyAI == null || !currentHitFlyAI.mbDead)
            {
                if (mCurrentAI == null ||
                    mCurrentAI.GetFinished() ||
                    mCurrentAI.NeedBeatOnDead()				// 如果 需要倒地
                    )
                {
                    // Vehicles, escort carts and monsters with LOCK_MOVE set never get knocked
                    // back, and neither does a monster with no recorded attacker.
                    if (mAttacker != null &&
                        GetObjectType() != OBJECT_TYPE.eCARR_VEHICLE &&
                        GetObjectType() != OBJECT_TYPE.eYaBiaoChe &&
                        !(bool)mConfigRecord["LOCK_MOVE"])
                    {
                        float beat_time = DataCenter.msGlobalData.mDeadBeatTime;
                        float len = DataCenter.msGlobalData.mDeadBeatLength;
                        float height = DataCenter.msGlobalData.mDeadBeatHeight;
                        float speed = DataCenter.msGlobalData.mDeadDropSpeed;
                        // The knockback goes away from the attacker. A monster at x=10 hit from
                        // x=4 gets sign(+6) = +1 and moves len units to the right. The fly phase
                        // takes half the beat time.
                        MonsterSkillJumpFly(beat_time * 0.5f, 0f, beat_time,
                            Mathf.Sign(GetPosition().x - mAttacker.GetPosition().x) * len,
                            height, speed, true, false);
                    }
                }
            }
        }

        // Falls back to 2 seconds when the configured delay is missing or below 0.001. The string
        // "OnDeadHide" must match the method name below, which the delay calls.
        float dead_wait_time = (float)DataCenter.mGlobalConfig.GetData("DEAD_WAIT_DESTORY_TIME", "VALUE");
        if (dead_wait_time < 0.001f)
            dead_wait_time = 2f;

        EventCenter.WaitAction(this, "OnDeadHide", null, dead_wait_time);

        // The battle window hears about the kill only when the last attacker still exists and is
        // the player's role or character.
        if (mLastAttackerId > 0)
        {
            ActiveObject killer = ObjectManager.Self.GetObject(mLastAttackerId) as ActiveObject;
            if (killer != null)
            {
                if (killer.GetObjectType() == OBJECT_TYPE.eROLE || killer.GetObjectType() == OBJECT_TYPE.eCHARACTER)
                {
                    BattleWindow bw = UI.GetWindow("BattleWindow") as BattleWindow;
                    if (bw != null)
                    {
                        bw.OnMonsterKilled(mConfigIndex, this);
                    }
                }
            }
        }

        if (mSayEvent != null)
        {
            mSayEvent.Finish();
            mSayEvent = null;
        }

        if (mSayTextEvent != null)
        {
            // The text event is finished and its owner cleared, which is exactly what SayTextPool
            // looks for when Say reuses a pooled event.
            mSayTextEvent.Finish();
            mSayTextEvent.SetOwner(null);
        }

        //战斗数据统计
        Character.Self.SetAttackMonster(this, GetMaxHp());

        // 怪物 死亡 引导
        if (BattleGuide.NeedGuideNotify && mAttacker != null)
        {
            ClientLocalMessages.LocalEventMsgEntry leme = BattleGuide.PrepairBattleEventEntry();
            leme.mEventType = ClientLocalMessages.LocalEventType.KILL_MONSTER;
            leme.mEventParam.set("MON_ID", mConfigIndex);
            leme.mEventParam.set("MON_TYPE", (int)GetObjectType());
            leme.mEventParam.set("KILLER_DBID", mAttacker.mDBID);
            BattleGuide.NotifyBattleEvent(leme);
        }

        // 怪物 死亡 声音
        PlayDeadVoice();
    }


    public virtual void Drop()
    {

    }

    public virtual void AddCharactorAttribute()
    {

    }

    /// <summary>
    /// Runs after OnDead's delay. It finishes the effects queued for death, empties their list and
    /// starts the fade-out.
    /// </summary>
    public void OnDeadHide(object p)
    {
        // 去除 特效
        if (mDelayEffectOnDie.Count > 0)
        {
            foreach (var id in mDelayEffectOnDie)
            {
                id.Finish();
            }
            mDelayEffectOnDie.Clear();
        }

        StartFadeOut();
    }

    // 关闭模型特效
    public override bool CloseModelEffect(bool bAll = false)
    {
        // Returns false, leaving things unchanged, when the base refuses or a fade-out is still
        // running. Callers such as OnHitDamage treat false as "do not start a hit reaction".
        if (!base.CloseModelEffect(bAll))
            return false;


        if (mFadeoutEvent != null && !mFadeoutEvent.GetFinished())
        {
            // 怪物消失转换
            return false;
        }

        // 如果 受击 上下砸击的动作 正在 进行中
        if (mHitEffectEvent != null)
        {
            mHitEffectEvent.Finish();
        }
        return true;
    }

    public tEvent mFadeoutEvent = null;
    public override void StartFadeOut()
    {
        // CloseModelEffect(true) must succeed first, so a second fade-out cannot start while one
        // is running.
        if (!CloseModelEffect(true))
            return;

        TM_ObjectFadeout e = Logic.EventCenter.Start("TM_ObjectFadeout") as TM_ObjectFadeout;
        e.mOwner = this;
        e.DoEvent();
        // Stored so that CloseModelEffect can see the fade is still in progress.
        mFadeoutEvent = e;
    }

    /// <summary>
    /// Hit effects cached per attacker id and then per effect index, so each pair reuses a single
    /// event.
    /// </summary>
    private Dictionary<int, Dictionary<int, tEvent>> mHitEffectList = new Dictionary<int, Dictionary<int, tEvent>>();
    public override void ApplyHitEffect(int attackerID, int skillID, int effectIndex, float s, BoundBox damageRange)
    {
        if (effectIndex <= 0)
            return;

        Dictionary<int, tEvent> subEffectList;
        if (!mHitEffectList.TryGetValue(attackerID, out subEffectList))
        {
            subEffectList = new Dictionary<int, tEvent>();
            mHitEffectList.Add(attackerID, subEffectList);
        }

        tEvent e;
        // A new event is marked finished so the block below fires it at once.
        if (!subEffectList.TryGetValue(effectIndex, out e))
        {
            e = Logic.EventCenter.Start("TM_HitEffectEvent");
            TM_HitEffectEvent hee = e as TM_HitEffectEvent;
            hee.mOwner = this;
            subEffectList.Add(effectIndex, e);
            e.SetFinished(true);
        }

        // An effect fires again only after its last run finished, so repeated hits from one
        // attacker with one effect do not stack.
        if (e.GetFinished())
        {
            e.SetFinished(false);
            TM_HitEffectEvent hee = e as TM_HitEffectEvent;
            hee.mEffectIndex = effectIndex;
            hee.mEffectScale = s;

            hee.mEffectPos = GetBodyCenter();

            hee.mAttackID = attackerID;

            // The body-centre position may be moved by the damage box before the effect is placed.
            if (damageRange != null)
                damageRange.ModifyInPosition(ref hee.mEffectPos);

            hee.DoEvent();
        }

    }

    // (游戏内:动作内核)怪物受击动作 上砸 下落的 事件 模拟
    public override void OnHitDamage()
    {
        // The hit reaction is skipped for dead monsters, while one is already running, or when
        // CloseModelEffect says the model is busy.
        if (IsDead())
            return;

        // 正在 受击中
        if (mHitEffectEvent != null && !mHitEffectEvent.GetFinished())
            return;

        // 正在转换或者释放技能,或者创建模型时 不 处理
        if (!CloseModelEffect())
            return;

        // The event is created once and then reset and re-run on each later hit.
        if (mHitEffectEvent == null)
            mHitEffectEvent = Logic.EventCenter.Self.StartEvent("TM_ApplyHitEffect");

        TM_ApplyHitEffect haeve = mHitEffectEvent as TM_ApplyHitEffect;
        haeve.mOwner = this;
        mHitEffectEvent.SetFinished(false);
        mHitEffectEvent.DoEvent();
    }

    public TM_MonsterSay mSayEvent = null;
    public MonsterSayTextEvent mSayTextEvent = null;

    public void SayEvent()
    {
        // Only one speech controller per monster. The previous one is finished before the new one
        // starts.
        if (mSayEvent != null)
            mSayEvent.Finish();

        mSayEvent = Logic.EventCenter.Start("TM_MonsterSay") as TM_MonsterSay;
        mSayEvent.SetOwner(this);
        mSayEvent.DoEvent();
    }

    public override void Update(float onceTime)
    {
        base.Update(onceTime);
    }

    public override void OnPositionChanged()
    {
        base.OnPositionChanged();
    }

    protected override bool NeedAutoMove()
    {
        return true;
    }
    
    public override void InitShadow()
    {

        // Traps get no shadow. Other monsters use the configured material and size with a fixed
        // 0.4 value.
        if (
            mConfigRecord != null &&
            !(bool)mConfigRecord["IS_TRAP"]
            )
        {
            CreateShadow((string)mConfigRecord["SHADOW_MAT_PATH"],
                (float)mConfigRecord["SHADOW_SIZE"],
                0.4f);
        }
    }

    public override void ShowHp()
    {
        base.ShowHp();

        // Values of -100 or lower skip the sync. For the player's own attacks, HP is synced only
        // when the damage hit count equals the total hit count, meaning the last hit. For other
        // attackers it is synced every time.
        if (mAttackID != 0 && mAttackID > -100)
        {
            if (mAttackID == Character.Self.mID)
            {
                // 最后一下伤害显示
                if (mDamageHitNum != 0 && mDamageHitNum == mHitNum)
                {
                    Character.Self.ValidateMonsterHp(this, GetHp());
                }
            }
            else
            {
                Character.Self.ValidateMonsterHp(this, GetHp());
            }
        }

        // An attacker id of 0 always syncs HP.
        if (mAttackID == 0)
        {
            Character.Self.ValidateMonsterHp(this, GetHp());
        }
    }

    public void OnBattleStart()
    {
        if (mSayEvent != null)
            mSayEvent.OnBattleStart();
    }

    public virtual void Say(string sayText)
    {
        // The first call reuses a pooled text event that is finished and has no owner, or else
        // creates one and adds it to the pool. Later calls just reset the text on the event
        // already held.
        if (mSayTextEvent == null)
        {
            mSayTextEvent = SayTextPool.FindFinishAndOwnerIsNullEvent(SAY_CHAT_TYPE.eMonsterSay);
            if (mSayTextEvent != null)
            {
                mSayTextEvent.SetOwner(this);
                mSayTextEvent.Reset(sayText);
            }
            else
            {
                mSayTextEvent = Logic.EventCenter.Self.StartEvent("MonsterSayText") as MonsterSayTextEvent;
                if (mSayTextEvent != null)
                {
                    mSayTextEvent.Start(this, sayText);
                    SayTextPool.OnCreatEvent(SAY_CHAT_TYPE.eMonsterSay, mSayTextEvent);
                }
            }
        }
        else
        {
            mSayTextEvent.Reset(sayText);
        }
    }

}

/// <summary>
/// Elite variant. It reports itself as elite for name colouring and adds a buffer when it stands up
/// after a hit.
/// </summary>
public class ELiteMonster : GameMonster // 精英怪物
{
    public ELiteMonster()
        : base()
    {

    }

    public override bool IsEliteMonster()
    {
        return true;
    }

    public override void OnStandUpByHit()
    {
        // The buffer is kept for the MAX_CONTINUE_TIME from its own config.
        GameBuffer be = AppendBuffer(2206, 1.0f);
        if (be != null)
        {
            be.WaitTime((float)be.mConfig["MAX_CONTINUE_TIME"]);
        }
    }
}

/// <summary>
/// Builds plain monsters from the monster config table.
/// </summary>
public class MonsterFactory : ObjectFactory
{
    public MonsterFactory()
        : base()
    {

    }
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eMONSTER;
    }

    public override BaseObject NewObject()
    {
        return new GameMonster();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mMonsterConfigTable;
    }

}

/// <summary>
/// Builds elite monsters. They share the plain monster config table.
/// </summary>
public class MonsterEliteFactory : ObjectFactory
{
    public MonsterEliteFactory()
        : base()
    {

    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eMONSTER_ELITE;
    }

    public override BaseObject NewObject()
    {
        return new ELiteMonster();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mMonsterConfigTable;
    }
}

/// <summary>
/// Boss variant. It adds an extra scaled effect after the normal death handling and the same
/// stand-up buffer as elites.
/// </summary>
public class MonsterBoss : GameMonster // Boss怪
{
    public MonsterBoss()
        : base()
    {

    }

    public override void Start()
    {
        base.Start();
    }

    public override void ShowHp()
    {
        base.ShowHp();
    }

    public override void OnDead()
    {
        base.OnDead();

        BaseEffect be = PlayEffect(10205);
        if (be != null)
        {
            be.Scale(60f);
        }
    }

    public override void OnStandUpByHit()
    {
        GameBuffer be = AppendBuffer(2206, 1.0f);
        if (be != null)
        {
            be.WaitTime((float)be.mConfig["MAX_CONTINUE_TIME"]);
        }
    }
}

/// <summary>
/// Builds bosses from the separate boss config table.
/// </summary>
public class MonsterBossFactory : MonsterFactory
{
    public MonsterBossFactory()
        : base()
    {

    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eMONSTER_BOSS;
    }

    public override BaseObject NewObject()
    {
        return new MonsterBoss();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mBossConfigTable;
    }
}

/// <summary>
/// World boss. It keeps the battle window's monster info and current HP in step with its own HP.
/// </summary>
public class WorldBoss : GameMonster // 世界BOSS怪
{
    public WorldBoss() : base()
    { }

    public override void Start()
    {
        base.Start();
        BattleWindow bw = UI.GetWindow("BattleWindow") as BattleWindow;
        if (bw != null && bw.IsOpen())
        {
            bw.SetMonsterInfos(this);
            bw.SetMonsterCurHp(GetHp());
        }
        // ChangeHp(0) runs the override below once more, so the window's HP display is refreshed
        // after start-up.
        ChangeHp(0);
    }

    public override void ChangeHp(int nHp)
    {
        // Every HP change is pushed to the battle window, but only while that window is open.
        base.ChangeHp(nHp);
        BattleWindow bw = UI.GetWindow("BattleWindow") as BattleWindow;
        if (bw != null && bw.IsOpen())
        {
            bw.SetMonsterCurHp(GetHp());
        }
    }


}

/// <summary>
/// Builds world bosses from the plain monster config table.
/// </summary>
public class WorldBossFactory : MonsterFactory
{
    public WorldBossFactory()
        : base()
    {

    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eWORLDBOSS;
    }

    public override BaseObject NewObject()
    {
        return new WorldBoss();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mMonsterConfigTable;
    }
}

/// <summary>
/// Shows which AI state a monster is in by turning on the child object named after the current
/// flag.
/// </summary>
public class AIStateFlagShow : MonoBehaviour
{
    public enum AIFlags
    {
        None = 0,	// 逻辑不用该标志
        Idle,
        Petrol,
        Tracing,	// 追踪
        PreAttack,// 预攻击
        Attacking,// 攻击中
    }

    public AIFlags mCurrentFlag;

    public void SetStateFlag(AIFlags flag)
    {
        mCurrentFlag = flag;
    }

    public void Start()
    {

    }

    public void Update()
    {
        // The child is looked up by the enum name each frame. This only turns the matching child
        // on and never turns any child off.
        Transform tran = gameObject.transform.Find(mCurrentFlag.ToString());
        if (tran != null)
            tran.gameObject.SetActiveBetter(true);
    }

}

public class AI_PlayAnimList : ObjectAI
{
    public override bool _DoEvent()
    {
        // The first animation is played at once by reusing the finish handler.
        OnAnimFinish();
        return true;
    }

    public override void OnAnimFinish()
    {
        // With several entries, Unity's integer Random.Range picks an index from 0 to Length-1 on
        // each finish. A single entry always replays, and an empty list plays nothing.
        if (mAnimList.Length > 1)
        {
            // 随机选择一个动作
            int index = UnityEngine.Random.Range(0, mAnimList.Length);

            GetOwner().PlayAnim(mAnimList[index], false);
        }
        else if (mAnimList.Length > 0)
        {
            GetOwner().PlayAnim(mAnimList[0], false);
        }
    }

    public string[] mAnimList;
}
