/*
 * Runs one configured stage of a skill. A SkillPart is built from a skill-part table record whose
 * TYPE column names the event class. It is then started as an event that plays the caster's
 * animation, effect, sound and expression, times itself out after ATTACK_TIME and schedules
 * damage. Damage flows from OnTotalDamage through an area scan (or the caster alone) into
 * TotalDamage for each target; TotalDamage gates the hit, calls _PartDamage for numbers, popups
 * and the damage record, and ends in SkillJumpFly for knockback. The static msDataList gathers
 * per-target records so one scan sends a single CS_ApplySkillDamage event. Ending the part cancels
 * its pending timers and runs ApplyFinish once, which undoes caster hiding and reports back to the
 * owning skill, while InitData clears the per-run state.
 */
using System;
using System.Collections.Generic;
using DataTable;
using UnityEngine;
using Logic;

/// <summary>
/// Configuration is read from mConfig by column name throughout, so every method past Init assumes
/// Init has already stored mConfig and mOwnerSkill.
/// </summary>
public class SkillPart : Logic.BaseEvent
{
    /// <summary>
    /// Identifies this part in what is sent to the server: it is written as SKILL_MODE in damage
    /// records and into slot 8 of jump records.
    /// </summary>
    public int mPartID;
    public DataTable.DataRecord mConfig;
    public Skill mOwnerSkill;
    /// <summary>
    /// Handles for the three timed callbacks, scheduled in _AttackStage, _DoEvent and
    /// _StartSkillDamage; InitData and _OnFinish finish them so that a callback from an earlier run
    /// is not left pending on this object.
    /// </summary>
    public tEvent mWaitPlayEffect;
    public tEvent mWaitApplyFinish;
    public tEvent mWaitDamage;
    /// <summary>
    /// Counts the OnTotalDamage calls that got past the finished and enabled checks; it is compared
    /// with mExpectedDamageCount to cap how many ticks deal damage.
    /// </summary>
    public int mDamageCount = 0;
    /// <summary>
    /// Effect started by _PlayAttackEffect; DamagePos falls back to its position and OnSkillFinish
    /// finishes it.
    /// </summary>
    public BaseEffect mEffect = null;
    public int mConfigId;

    public bool mNoMiss = false;
    public bool mNoCritical = false;
    public bool mbWuDi = false;

    /// <summary>
    /// Set by the first ApplyFinish so its restore steps and the skill callback run once per run;
    /// InitData clears it.
    /// </summary>
    public bool mbApplyFinish = false;

    /// <summary>
    /// Effect id picked in _DoEvent from msTrackEffect by the TRACE_EFFECT column; zero means
    /// TotalDamage plays no track effect on targets.
    /// </summary>
    public int mTrackEffect = 0;
    /// <summary>
    /// Shared by every part; _DoEvent only reads slots 1 to 6, so slot 0 is never chosen as a track
    /// effect.
    /// </summary>
    public static int[] msTrackEffect = new int[7];
    /// <summary>
    /// Scale applied to every track effect that TotalDamage plays.
    /// </summary>
    public static float msTrackEffectScale = 1.0f;

    /// <summary>
    /// Handle returned by PlayExpression in _DoEvent; ApplyFinish stops it only when it is above
    /// zero.
    /// </summary>
    public ulong mExpressionID = 0;

    private AudioSource mSkillPartAudio = null;

    /// <summary>
    /// Hit sounds this part has played so far; PlayPartHitSound stops at
    /// CommonParam.MAX_SKILL_PART_HIT_AUDIO_COUNT, and InitData resets it.
    /// </summary>
    private int mHitAudioCount = 0;

    /// <summary>
    /// Config indexes that PlayTargetHitSound checks before playing TARGET_HIT_SOUND; created on
    /// first use and dropped by InitData.
    /// </summary>
    private List<int> mHitObjCfgIndexList = null;

    /// <summary>
    /// Number of OnTotalDamage calls allowed to deal damage, worked out in Init.
    /// </summary>
    protected int mExpectedDamageCount = 0;

    /// <summary>
    /// Static, so one list serves every part. Each area scan and the self-target path clear it
    /// before collecting and again after sending, and _PartDamage and SkillJumpFly append to
    /// whatever list they are handed.
    /// </summary>
    protected static List<tNiceData> msDataList = new List<tNiceData>();

    /// <summary>
    /// The pending waits are finished before their references are dropped, so none of them is left
    /// running out of reach. mConfig, mOwnerSkill and the ids are left for Init to overwrite.
    /// </summary>
    public override void InitData()
    {
        base.InitData();
        if (mWaitPlayEffect != null)
        {
            mWaitPlayEffect.Finish();
        }
        if (mWaitApplyFinish != null)
        {
            mWaitApplyFinish.Finish();
        }
        mWaitPlayEffect = null;
        mWaitApplyFinish = null;
        if (mWaitDamage != null)
        {
            mWaitDamage.Finish();
        }
        mWaitDamage = null;
        mDamageCount = 0;
        mEffect = null;
        mNoMiss = false;
        mNoCritical = false;

        mTrackEffect = 0;
        mExpressionID = 0;

        mSkillPartAudio = null;
        mHitAudioCount = 0;

        mHitObjCfgIndexList = null;

        mbApplyFinish = false;
    }

    /// <summary>
    /// Each break query reads one boolean column straight from the config; subclasses can override
    /// them to decide from runtime state instead.
    /// </summary>
    public virtual bool MoveBreak()
    {
        return (bool)mConfig["MOVE_BREAK"];
    }

    public virtual bool JumpBreak()
    {
        return (bool)mConfig["JUMP_BREAK"];
    }

    public virtual bool NotCommonAttackBreak() 
    { 
        return (bool)mConfig["NO_COMMON_ATTACK_BREAK"]; 
    }

    public virtual bool CommonAttackBreak() 
    { 
        return (bool)mConfig["COMMON_ATTACK_BREAK"]; 
    }

    public virtual bool HitBreak() 
    { 
        return (bool)mConfig["HIT_BREAK"]; 
    }

    /// <summary>
    /// ApplyFinish sends the caster's position only when this returns true and the skill has
    /// mbNeedSendDamage set, which the base part never does.
    /// </summary>
    public virtual bool NeedSyncPosition()
    {
        return false;
    }

    public virtual bool StopSkillOnSkillApplyFinish()
    {
        return false;
    }

    /// <summary>
    /// Finishes only the effect kept in mEffect by _PlayAttackEffect; block, track and hit effects
    /// played on targets are not touched here.
    /// </summary>
    public virtual void OnSkillFinish()
    {
        if (mEffect != null)
        {
            mEffect.Finish();
        }
    }

    /// <summary>
    /// Looks up the record, lets EventCenter build the event named by its TYPE column, and keeps it
    /// only if it is a SkillPart and Init accepts it. Returns null on a missing record, an unknown
    /// or non-SkillPart type, or a failed Init, logging each case. The type message is logged for a
    /// failed Init as well.
    /// </summary>
    public static SkillPart Create(Skill skill, int config)
    {
        DataTable.DataRecord record = DataCenter.mSkillPartTable.GetRecord(config);
        if (record != null)
        {
            SkillPart part = Logic.EventCenter.Start((string)record["TYPE"]) as SkillPart;
            if (part != null && part.Init(skill, record, config))
            {
                return part;
            }
            else
            {
                LOG.logError("No register part type>" + (string)record["TYPE"]);
            }
        }
        else
        {
            LOG.logError("No exist skill part config>" + config);
        }
        return null;
    }

    /// <summary>
    /// Stores the owner, record and id, copies the no-miss, no-critical and IS_WUDI flags, and
    /// works out how many damage ticks may land. Returns whether a config was stored.
    /// </summary>
    public virtual bool Init(Skill ownerSkill, DataTable.DataRecord config, int configId)
    {
        mOwnerSkill = ownerSkill;
        mConfig = config;
        mConfigId = configId;

        mNoCritical = (bool)mConfig["NO_CRITICAL"];
        mNoMiss = (bool)mConfig["NO_MISS"];
        mbWuDi = (bool)mConfig["IS_WUDI"];

        mExpectedDamageCount = 0;
        {
            // When DAMAGE_TIME is set, the count comes from the attack duration instead. For
            // example, ATTACK_TIME 1.0 and DAMAGE_TIME 0.3 give (int)3.33 = 3, which overrides
            // DAMAGE_COUNT. A DAMAGE_TIME at or below 0.01, or a quotient under 1, leaves
            // DAMAGE_COUNT in force.
            int hitCount = (int)mConfig["DAMAGE_COUNT"];
            float hitTime = (float)mConfig["ATTACK_TIME"];
            float damageTime = (float)mConfig["DAMAGE_TIME"];

            int damageCount = 0;
            if (damageTime > 0.01f)
            {
                damageCount = (int)(hitTime / damageTime);
            }
            if (damageCount > 0)     // 以攻击持续时间计算打击次数的配置优先级高
            {
                hitCount = damageCount;
            }
            mExpectedDamageCount = hitCount;
        }

        return (mConfig != null);
    }

    /// <summary>
    /// Returns Data.NULL when no config is stored, where the direct mConfig indexer used elsewhere
    /// has no such fallback.
    /// </summary>
    public Data GetConfig(string configIndex)
    {
        if (mConfig != null)
        {
            return mConfig.getData(configIndex);
        }
        return Data.NULL;
    }

    /// <summary>
    /// Null when the skill's owner is not an ActiveObject. GetSpeedScale checks for that, while
    /// _DoEvent, ApplyFinish and the damage code call through the result directly.
    /// </summary>
    public ActiveObject GetActive()
    {
        return mOwnerSkill.mOwner as ActiveObject;
    }

    /// <summary>
    /// Permits only the animation named in MOTION.
    /// </summary>
    public virtual bool AllowPlayAnimation(string animName)
    {
        return animName == (string)mConfig["MOTION"];
    }

    /// <summary>
    /// Carries no serialized data: setData ignores its input and getData returns null.
    /// </summary>
    public override void setData(tNiceData data)
    {

    }

    public override tNiceData getData()
    {
        return null;
    }

    /// <summary>
    /// The apply-finish timer, track effect, expression, caster hiding, sound, text popup and tail
    /// effect are all set up before _AttackStage, whose result becomes this method's result. An
    /// ANIM_SCALE of zero is only logged here, and GetSpeedScale then uses 1.
    /// </summary>
    public override bool _DoEvent()
    {
        if((float)mConfig["ANIM_SCALE"] < 0.001f)
        {
            LOG.logError("ANIM_SCALE is 0, at skill part >" + mConfigId);
        }
        // FINISH_TIME lets the owning skill's _ApplyFinish run before this part ends. The callback
        // is given as a method-name string, so OnWaitApplyFinish must keep its name and its single
        // object parameter.
        if ((float)mConfig["FINISH_TIME"] > 0.001f)
        {
            mWaitApplyFinish = EventCenter.WaitAction(this, "OnWaitApplyFinish",
                null, (float)mConfig["FINISH_TIME"]);
        }
        /*描边追踪特效配置*/
        {
            int trackConfig = (int)mConfig["TRACE_EFFECT"];
            // The bounds match the seven-slot msTrackEffect: TRACE_EFFECT 3 takes
            // msTrackEffect[3], while 0, 7 or negative values keep mTrackEffect at 0.
            if (trackConfig > 0 && trackConfig < 7)
            {
                mTrackEffect = msTrackEffect[trackConfig];
            }
        }
        // The expression handle is kept so that ApplyFinish can stop it.
        int exprssion = (int)mConfig["EXPRESSION"];
        if (exprssion > 0)
        {
            mExpressionID = GetActive().PlayExpression(exprssion, 3);
        }

        // HIDE_CASTER and DISAPPEAR are reversed in ApplyFinish, which reads the same two columns.
        if ((bool)mConfig["HIDE_CASTER"])
        {
            GetActive().SetVisibleRender(false);
        }

        if ((bool)mConfig["DISAPPEAR"])
        {
            GetActive().SetVisible(false);
        }

        PlayPartSound();
        CheckPiaoZi();
        // The TAIL flag is passed every time, so a part with TAIL false also calls
        // StartTailEffect.
        GetActive().StartTailEffect((bool)mConfig["TAIL"]);

        return _AttackStage();
    }

    /// <summary>
    /// Shows a system text popup over the owner when PIAOZI_HINT or PIAOZI_INFO is set. The hint is
    /// parsed case-insensitively into PAOTEXT_HINT, and Enum.Parse throws on a name that is not in
    /// that enum. A PIAOZI_START_TIME above zero delays the popup by that many seconds.
    /// </summary>
    private void CheckPiaoZi()
    {
        string hintStr = (string)mConfig["PIAOZI_HINT"];
        string infoStr = (string)mConfig["PIAOZI_INFO"];
        if( !string.IsNullOrEmpty(hintStr) || !string.IsNullOrEmpty(infoStr))
        {
            PAOTEXT_HINT hint = PAOTEXT_HINT.HINT_NONE;
            if(!string.IsNullOrEmpty(hintStr))
            {
                hint = (PAOTEXT_HINT)System.Enum.Parse(typeof(PAOTEXT_HINT), hintStr, true);
            }
            float startTime = (float)mConfig["PIAOZI_START_TIME"];
            if(startTime > 0.0f)
            {
                // The owner is captured at scheduling time, and the delayed call swallows any
                // exception from ShowPaoPao so that a failing popup cannot escape the timer.
                BaseObject actObj = mOwnerSkill.mOwner;
                EventCenter.WaitAction(() => { if (actObj != null) { try { actObj.ShowPaoPao(infoStr, PAOTEXT_TYPE.SYSTEM, hint); } catch { } } }, startTime);
            }
            else
            {
                mOwnerSkill.mOwner.ShowPaoPao(infoStr, PAOTEXT_TYPE.SYSTEM, hint);
            }
        }
    }

    /// <summary>
    /// Target of the FINISH_TIME timer, called by name; it hands off to the owning skill without
    /// finishing this part.
    /// </summary>
    public void OnWaitApplyFinish(object p)
    {
        mOwnerSkill._ApplyFinish();
    }

    public override bool Update(float secondTime) 
    {
        return false;
    }

    /// <summary>
    /// Starts from ANIM_SCALE, or 1 when unset. For a caster whose mAttSpeed is positive and not
    /// 100, it multiplies by mAttSpeed percent, but only when the skill's AFFECT_BY_ALTER_SPEED is
    /// false and it is not a free skill. Example: ANIM_SCALE 1.2 and mAttSpeed 150 give 1.2 × 1.5 =
    /// 1.8. A caster that is not an ActiveObject always gets 1.
    /// </summary>
    public virtual float GetSpeedScale()
    {
        float speedScale = (float)mConfig["ANIM_SCALE"];
        if (speedScale < 0.001f)
        {
            speedScale = 1.0f;
        }
        ActiveObject actObj = GetActive();
        if (actObj == null)
        {
            return 1.0f;
        }

        if (actObj.mAttributeData.mAttSpeed != 100 && actObj.mAttributeData.mAttSpeed > 0)
        {
            bool affectBySpeed = (bool)mOwnerSkill.mConfig["AFFECT_BY_ALTER_SPEED"];
            if (!affectBySpeed && !mOwnerSkill.mIsFreeSkill)
            {
                speedScale *= actObj.mAttributeData.mAttSpeed * 0.01f;
            }
        }

        return speedScale;
    }

    /// <summary>
    /// Plays MOTION and sets the animation speed unless the skill is in free mode, plays or
    /// schedules the attack effect by EFFECT_TIME, sets the part's lifetime and starts damage. It
    /// always returns true.
    /// </summary>
    public virtual bool _AttackStage()
    {
        string attMotion = (string)GetConfig("MOTION");
        ActiveObject actObj = mOwnerSkill.mOwner as ActiveObject;


        if (attMotion != string.Empty && !mOwnerSkill.mbFreeMode)
        {
            mOwnerSkill.mOwner.PlayAnim(attMotion, (bool)mConfig["ANIM_LOOP"]);
        }
        // The same scale later shortens the ATTACK_TIME wait and the damage delays, keeping them
        // in step with the animation.
        float speedScale = GetSpeedScale();
        if (!mOwnerSkill.mbFreeMode)
        {
            if (actObj != null)
            {
                actObj.mAnim.SetSpeed(speedScale);
            }
        }

        // EFFECT_TIME is not divided by the speed scale, unlike the attack and damage times.
        float effectTime = (float)mConfig["EFFECT_TIME"];
        {
            if (effectTime > 0.0001f)
            {
                mWaitPlayEffect = EventCenter.WaitAction(this, "OnPlayEffect",
                    null, effectTime);
            }
            else
            {
                _PlayAttackEffect();
            }
        }

        float hitTime = (float)mConfig["ATTACK_TIME"];
        if (hitTime > 0.0001f)
        {
            // The lifetime shrinks with speed: ATTACK_TIME 1.0 at scale 2 ends the part after 0.5
            // s through _OnTimeOver.
            this.WaitTime(hitTime / speedScale);
        }
        else if (hitTime >= 0.0f)
        {
            // An ATTACK_TIME of zero ends the part here, before _StartSkillDamage is reached.
            Finish();   // <0可持续播放
        }
        _StartSkillDamage(speedScale);
        return true;
    }

    /// <summary>
    /// A DAMAGE_TYPE of 0 or less means the part deals no damage. Otherwise any earlier damage wait
    /// is finished first, so only one schedule is live. With DAMAGE_TIME set, OnTotalDamage is
    /// driven by WaitUpdate at that interval, which is the same interval Init divided ATTACK_TIME
    /// by. Without it, OnTotalDamage runs once after HIT_TIME, or at once when HIT_TIME is not
    /// positive. Both delays are divided by animScale, so DAMAGE_TIME 0.2 at scale 2 becomes 0.1.
    /// </summary>
    public virtual void _StartSkillDamage(float animScale)
    {
        int damageType = (int)mConfig["DAMAGE_TYPE"];
        if (damageType > 0)
        {
            if (mWaitDamage != null)
            {
                mWaitDamage.Finish();
            }

            float damageTime = (float)mConfig["DAMAGE_TIME"];
            if (damageTime > 0.001f)
            {
                mWaitDamage = EventCenter.WaitUpdate(this, "OnTotalDamage",
                        null, damageTime / animScale);
            }
            else
            {
                float hitTime = (float)mConfig["HIT_TIME"];
                if (hitTime > 0)
                {
                    mWaitDamage = EventCenter.WaitAction(this, "OnTotalDamage", null, (float)hitTime / animScale);
                }
                else
                {
                    OnTotalDamage(null);
                }
            }
        }
    }

    /// <summary>
    /// Ignored once the part is finished or the skill is disabled. The count check always lets the
    /// first call through: with an expected count of 3, calls 1 to 3 deal damage and the fourth
    /// returns false; with 0, only the first does. A skill limited to its own caster damages only
    /// the owner and sends the batch here. Otherwise DAMAGE_TYPE selects the scan, and eBulletHit
    /// runs none.
    /// </summary>
    public virtual bool OnTotalDamage(object param)
    {
        if (GetFinished())
        {
            return false;
        }

        if (mOwnerSkill == null || !mOwnerSkill.IsEnable())
        {
            return false;
        }

        mDamageCount++;
        if (mDamageCount > 1 && mDamageCount > mExpectedDamageCount)
        {
            return false;
        }
        // With IS_HIT_SHAKE_CAMERA off, the camera shakes on every counted tick, hit or not. With
        // it on, the box and circle scans shake only after collecting records, and the sector scan
        // shakes on every tick.
        if (!(bool)mConfig["IS_HIT_SHAKE_CAMERA"])
        {
            ShakeCamera();
        }


        if (mOwnerSkill.IsSelfTargetOnly())
        {
            msDataList.Clear();
            // Passes a null damage range, so ApplyHitEffect gets no box when the caster hits
            // itself.
            TotalDamage(mOwnerSkill.mOwner, msDataList, null);
            if (msDataList.Count > 0)
            {
                tEvent dataEvent = GetEventCenter().StartEvent("CS_ApplySkillDamage");
                for (int index = 0; index < msDataList.Count; ++index)
                {
                    dataEvent.set(index, msDataList[index]);
                }
                dataEvent.Start();
                msDataList.Clear();
            }
            return true;
        }

        switch ((eDamageType)((int)mConfig["DAMAGE_TYPE"]))
        {
            case eDamageType.eDamageRect:
                _DamageBox();
                break;
            case eDamageType.eDamageCircle:
                _DamageCircle();
                break;
            case eDamageType.eDamageSector:
                _DamageSector();
                break;
            case eDamageType.eBulletHit:
                break;
            default:
                LOG.logError("Unkwon damage type >" + (string)mConfig["DAMAGE_TYPE"]);
                break;
        }
        return true;
    }

    public void StartAnimScale(float scale, float time)
    {

    }

    #region 特效

    /// <summary>
    /// Target of the EFFECT_TIME timer, called by name from _AttackStage.
    /// </summary>
    public void OnPlayEffect(object p)
    {
        _PlayAttackEffect();
    }

    /// <summary>
    /// With IS_TARGET_EFFECT, EFFECT plays on the skill's target, or nowhere when there is none.
    /// Otherwise it starts on the owner and is shifted by OFFSET_X mirrored to the facing: OFFSET_X
    /// 30 facing left gives -30. With USE_START_POS it is moved to the start position plus that
    /// shift; without it, only shifts larger than 1 in size are applied. EFFECT_SCALE above 0.001
    /// rescales it, and the animation speed scale is copied onto it.
    /// </summary>
    public virtual void _PlayAttackEffect()
    {
        CombinationSkill cSkill = mOwnerSkill as CombinationSkill;

        int effect = (int)GetConfig("EFFECT");
        if (effect > 0)
        {
            BaseEffect baseEffect = null;
            if ((bool)mConfig["IS_TARGET_EFFECT"]) //特效是加在目标身上则播其效果
            {
                if (mOwnerSkill.mTarget != null)
                {
                    baseEffect = mOwnerSkill.mTarget.PlayEffect(effect);
                }
            }
            else
            {
                float fDeltaX = ((SkillDir().x > 0) ? 1 : -1) * ((float)GetConfig("OFFSET_X"));
                baseEffect = mOwnerSkill.mOwner.PlayEffect(effect);
                if (baseEffect != null && (bool)mConfig["USE_START_POS"])
                {
                    float deltaX = (float)GetConfig("OFFSET_X");
                    Vector3 pos = SkillPos();
                    pos.x += fDeltaX;
                    baseEffect.UpdatePosition(pos, SkillDir());
                    baseEffect.SetDirection(SkillDir(), false);
                }
                // 补充纠正特效的位置
                else if (baseEffect != null && Mathf.Abs(fDeltaX) > 1.0f)
                {
                    Vector3 pos = baseEffect.GetPosition();
                    pos.x += fDeltaX;
                    baseEffect.UpdatePosition(pos, SkillDir());
                    baseEffect.SetDirection(SkillDir(), false);
                }
            }
            if (baseEffect != null)
            {
                float effectScale = (float)mConfig["EFFECT_SCALE"];
                if (effectScale > 0.001f)
                {
                    baseEffect.Scale(effectScale);
                }
                mEffect = baseEffect;
            }
        }

        float speedScale = GetSpeedScale() ;
        if(speedScale > 0.001f && mEffect != null)
        {
            mEffect.SetSpeed(speedScale);
        }
    }

    /// <summary>
    /// Runs at most once per run because of mbApplyFinish. It can report the caster's final
    /// position, stops the expression, reverses DISAPPEAR and HIDE_CASTER from _DoEvent, and last
    /// calls the owning skill back, so the callback sees the caster already restored.
    /// </summary>
    public virtual void ApplyFinish()
    {
        if (mbApplyFinish)
        {
            return;
        }
        mbApplyFinish = true;

        if (NeedSyncPosition() && mOwnerSkill.mbNeedSendDamage)
        {
            ActiveObject actObj = GetActive();
            tEvent newEvent = EventCenter.Self.StartEvent("CS_ModifyPosition");
            newEvent.set("ID", actObj.GetID());
            newEvent.set("X", actObj.GetPosition().x);
            newEvent.set("Y", actObj.GetPosition().y);
            // -1 is sent as PATH when the caster has no walk ground.
            int pathIndex = -1;
            if (actObj.mWalkGround != null)
            {
                pathIndex = actObj.mWalkGround.mWalkPath.mID;
            }
            newEvent.set("PATH", pathIndex);
            newEvent.Start();
        }

        if (mExpressionID > 0)
        {
            GetActive().StopExpression(mExpressionID);
        }

        if ((bool)mConfig["DISAPPEAR"])
        {
            GetActive().SetVisible(true);
        }

        if ((bool)mConfig["HIDE_CASTER"])
        {
            GetActive().SetVisibleRender(true);
        }
        mOwnerSkill.CallBack(this);
    }

    #endregion //特效

    /// <summary>
    /// Finishes the effect, damage and apply-finish timers before ApplyFinish, so none of them is
    /// left pending after the part ends. It then drops this part's SoundControl entry by mConfigId.
    /// </summary>
    public override bool _OnFinish()
    {
        if (mWaitPlayEffect != null)
        {
            mWaitPlayEffect.Finish();
        }
        if (mWaitDamage != null)
        {
            mWaitDamage.Finish();
        }
        if (mWaitApplyFinish != null)
        {
            mWaitApplyFinish.Finish();
        }
        ApplyFinish();
        SoundControl.RemoveAt(mConfigId);

        return true;
    }

    /// <summary>
    /// Runs when the WaitTime set in _AttackStage runs out.
    /// </summary>
    public override void _OnTimeOver()
    {
        Finish();
    }

    /// <summary>
    /// Returning false stops TotalDamage right after the combo update, so the part still deals
    /// damage but never starts a beat.
    /// </summary>
    public virtual bool NeedHitBeat() { return true; }

    /// <summary>
    /// Per-hit hook, called after OnHitDamage for every hit that is not a miss, including the path
    /// that skips damage calculation; the base does nothing.
    /// </summary>
    public virtual void OnDamage(BaseObject hitObject) 
    {
        
    }

    /// <summary>
    /// CAMERA_SHAKE is the duration and must exceed 0.001. A CAMERA_SHAKE_RATE below 0.1 is
    /// replaced by 1000 before the height, time and rate go to Effect_ShakeCamera.
    /// </summary>
    public void ShakeCamera()
    {
        float shakeTime = (float)mConfig["CAMERA_SHAKE"];
        if (shakeTime > 0.001f)
        {
            float shakeRate = (float)mConfig["CAMERA_SHAKE_RATE"];
            if (shakeRate < 0.1)
            {
                shakeRate = 1000;
            }
            Effect_ShakeCamera.Shake((float)mConfig["CAMERA_SHAKE_HEIGHT"], shakeTime, shakeRate);
        }
    }

    /// <summary>
    /// Works out one target's damage and its client-side results: popups, sounds, shake, hit hooks,
    /// the damage record, the caster's attack-monster tracking and the devour fly effect. Returns
    /// false on a miss, which makes TotalDamage stop before hit effects and beats. bNeedDeadBeat is
    /// set only when damage is sent.
    /// </summary>
    private bool _PartDamage(BaseObject hitObject, List<tNiceData> sendData, bool isInFly, ref bool bNeedDeadBeat)
    {
        Vector3 vHitObjectDir = hitObject.GetPosition() - mOwnerSkill.mOwner.GetPosition();
        vHitObjectDir.Normalize();
        // dot compares the caster-to-target direction with the target's facing, and a value below
        // zero means the target faces the caster. It is passed to CalculateDamage and sent as
        // HIT_DIR.
        float dot = Vector3.Dot(vHitObjectDir, hitObject.GetDirection());
        Vector3 pos = hitObject.GetPosition();

        ActiveObject attackObj = mOwnerSkill.mOwner as ActiveObject;
        // These are read before CalculateDamage, so the record carries the random state as it was
        // before that call ran.
        uint random1 = attackObj.mRandom.W;
        uint random2 = attackObj.mRandom.Z;
        DamageResult damage = FightDamage.CalculateDamage(attackObj,hitObject as ActiveObject, 
            mOwnerSkill, this, dot, isInFly ? eAttackHint.FLY_ATTACK : eAttackHint.GROUND_ATTACK);

        // GameScene can rewrite the total in place, before the head-kill override and the popups.
        GameScene.Self.AffectDamage(ref damage.mTotalDamage);

        // A head kill replaces the total with the target's maximum HP and plays HEADKILL_EFFECT
        // from the caster's config. The effect is scaled by HKILL_EFFECT_SCALE, or by 60 when that
        // is unset. An exception from the effect is logged and the hit carries on.
        if (damage.mIsHeadKill)
        {
            damage.mTotalDamage = hitObject.GetMaxHp();

            int headKillEffect = (int)mOwnerSkill.mOwner.mConfigRecord["HEADKILL_EFFECT"];
            if (headKillEffect > 0)
            {
                float scaleHead = (float)mOwnerSkill.mOwner.mConfigRecord["HKILL_EFFECT_SCALE"];
                if (scaleHead < 0.001f)
                {
                    scaleHead = 60.0f;
                }
                try
                {
                    BaseEffect effHead = hitObject.PlayEffect(headKillEffect);
                    if (effHead != null)
                    {
                        effHead.Scale(scaleHead);
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.logError(string.Format("play effect {0} failed : {1}!!", headKillEffect, ex.Message));
                }
            }
        }

        // Roles and characters get SELF_DAMAGE popups for damage taken. The same flag also swaps
        // which popup type the caster's rebound damage uses further down.
        bool cacheShow = (hitObject.GetObjectType() == OBJECT_TYPE.eROLE 
            || hitObject.GetObjectType() == OBJECT_TYPE.eCHARACTER);
        if (damage.mIsMiss)
        {
            hitObject.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.MISS);
        }
        else if (damage.mIsCritical && damage.mTotalDamage > 0)
        {
            hitObject.ShowPaoPao(damage.mTotalDamage.ToString(),PAOTEXT_TYPE.CRIT, PAOTEXT_HINT.CRIT);
        }
        else if (damage.mTotalDamage > 0)
        {
            if (cacheShow)
            {
                hitObject.ShowPaoPao(damage.mTotalDamage.ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.HINT_NONE);
            }
            else
            {
                hitObject.ShowPaoPao(damage.mTotalDamage.ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.HINT_NONE);
            }
        }

        // The target's own hit sound plays only when PlayTargetHitSound returns no source, and the
        // part's HIT_SOUND plays as well, up to its cap.
        if (!damage.mIsMiss)
        {
            // 播放受击声
            if (PlayTargetHitSound(hitObject) == null)
            {
                (hitObject as ActiveObject).PlayHitSound();
            }
            PlayPartHitSound(hitObject);

            // Shake is skipped for targets whose LOCK_MOVE is true or missing, since that lookup
            // defaults to true, and for targets with CANNOT_GRAB set.
            float hitShakeTime = (float)mConfig["HIT_OBJECT_SHAKE_TIME"];
            if (hitShakeTime > 0.001f)
            {
                if (!(bool)hitObject.GetConfig("LOCK_MOVE", true)
                    && !(bool)hitObject.GetConfig("CANNOT_GRAB", false))
                {
                    (hitObject as ActiveObject).StartShake((float)mConfig["SHAKE_RATE"], (float)mConfig["SHAKE_RANGE"], hitShakeTime);
                }
            }

            hitObject.OnHitDamage();
            OnDamage(hitObject);
        }
        else
        {
            PlayPartMissSound(hitObject);
        }

        if (damage.mSelfDamage != 0 || damage.mSelfHpAlter != 0)
        {
            if (damage.mSelfDamage != 0)
            {
                if (!cacheShow)
                {
                    attackObj.ShowPaoPao(damage.mSelfDamage.ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.REBOUND);
                }
                else
                {
                    attackObj.ShowPaoPao(damage.mSelfDamage.ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.REBOUND);
                }
            }
            if (damage.mSelfHpAlter != 0)
            {
                attackObj.ShowPaoPao(damage.mSelfHpAlter.ToString(), PAOTEXT_TYPE.CURE, PAOTEXT_HINT.HINT_NONE);
            }
        }
        if (damage.mCompensate > 0)
        {
            hitObject.ShowPaoPao(damage.mCompensate.ToString(), PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ABOSORB);    
        }

        // States that have a popup hint get their own EXTRA_DAMAGE popup and are taken out of the
        // sum, and the rest shows as one plain popup. Example: extra 100 with 30 from a hinted
        // state and 20 from an unhinted one shows 30 with its hint and 70 plain.
        if (damage.mExtraDamage > 0)
        {
            int sum = damage.mExtraDamage;
            for (int index = 0; index < damage.mAdditionDamages.Length; ++index)
            {
                if (damage.mAdditionDamages[index] > 0)
                {
                    PAOTEXT_HINT stateHint = DamageResult.DamageHintFromABState((ABNORMAL_STATE)index);
                    if (stateHint != PAOTEXT_HINT.HINT_NONE)
                    {
                        sum -= damage.mAdditionDamages[index];
                        hitObject.ShowPaoPao(damage.mAdditionDamages[index].ToString(), PAOTEXT_TYPE.EXTRA_DAMAGE, stateHint);
                    }
                }
            }
            if (sum > 0)
            {
                hitObject.ShowPaoPao(sum.ToString(), PAOTEXT_TYPE.EXTRA_DAMAGE, PAOTEXT_HINT.HINT_NONE);
            }
        }

        GameMonster monster = (hitObject as GameMonster);
        // Without a batch list the record is sent at once as CS_SkillDamage; with one, it is
        // appended for the caller's single CS_ApplySkillDamage.
        if (mOwnerSkill.mbNeedSendDamage)
        {
            tEvent newEvent = null;
            tNiceData newData = null;
            if (sendData == null)
            {
                newEvent = Net.gNetEventCenter.StartEvent("CS_SkillDamage");
                newData = newEvent.getData();
            }
            else
            {
                newData = new ArrayNiceData();
                sendData.Add(newData);
            }
            newData.set((int)EQUIP_DAMAGE_FIELD.DAMAGE_TPYE, (byte)0);
            newData.set((int)EQUIP_DAMAGE_FIELD.SKILL_OBJECT_ID, mOwnerSkill.mOwner.GetID());
            newData.set((int)EQUIP_DAMAGE_FIELD.SKILL_ACTION_ID, mOwnerSkill.mIndexID);
            newData.set((int)EQUIP_DAMAGE_FIELD.SKILL_ID, mOwnerSkill.mConfigId);
            newData.set((int)EQUIP_DAMAGE_FIELD.SKILL_MODE, mPartID);
            newData.set((int)EQUIP_DAMAGE_FIELD.HIT_OBJECT_ID, hitObject.GetID());
            if (monster != null)
            {
                // Only monsters carry HIT_COUNT, and the counter is raised before it is sent.
                newData.set((int)EQUIP_DAMAGE_FIELD.HIT_COUNT, ++monster.mHitNum);
            }
            newData.set((int)EQUIP_DAMAGE_FIELD.HIT_DIR, dot);
            newData.set((int)EQUIP_DAMAGE_FIELD.IS_FLY, isInFly);
            newData.set((int)EQUIP_DAMAGE_FIELD.HIT_POS_X, pos.x);
            newData.set((int)EQUIP_DAMAGE_FIELD.HIT_POS_Y, pos.y);
            newData.set((int)EQUIP_DAMAGE_FIELD.RAND_1, (int)random1);
            newData.set((int)EQUIP_DAMAGE_FIELD.RAND_2, (int)random2);

            // mTempTotalDamage accumulates damage across hits on this object, so the death test
            // counts earlier hits too. For example, HP 100 with 60 already accumulated and a new
            // 50 gives 100 - 110 ≤ 0, which asks for a dead beat.
            hitObject.mTempTotalDamage += damage.mTotalDamage;

            bNeedDeadBeat = hitObject.GetHp() - hitObject.mTempTotalDamage <= 0;
            if (newEvent != null)
            {
                newEvent.Start();
            }
        }

        ActiveObject hitActive = (hitObject as ActiveObject);
        if (damage.mIsMiss)
        {
            if (hitActive != null)
            {
                hitActive.PlayMissSound();
            }
            return false;//换角色后继续hit这个角色
        }
        if (hitActive != null)
        {
            hitActive.BreakHideLittleTimeSlide();	
        }

        // Only a Character caster records the monster and the damage on Character.Self.
        if ((mOwnerSkill.mOwner as Character) != null)
        {
            if (monster != null)
            {
                Character.Self.SetAttackMonster(monster, damage.mTotalDamage);
            }
        }

        // DEVOUR_FLY_EFFECT spawns a moving effect 60 units above the hit point that targets the
        // skill's owner. DEVOUR_FLY_SPEED, DEVOUR_FLY_SPEED_UP and DEVOUR_FLY_SPEED_ASSE replace
        // the mover's values only when positive.
        int devourFlyEffect = (int)mConfig["DEVOUR_FLY_EFFECT"];
        if (devourFlyEffect > 0)
        {
            float devourOffY = (float)mConfig["DEVOUR_Y"];
            float devourOffX = (float)mConfig["DEVOUR_X"];
            float devourScale = (float)mConfig["DEVOUR_FLY_EFFECT_SCALE"];

            if (devourFlyEffect > 0)
            {
                EmptyMoveObject followEff = EmptyMoveObject.AllocEmptyMoveObject();
                if (followEff != null)
                {
                    Vector3 hitPos = hitObject.GetPosition();
                    hitPos.y += 60.0f;
                    followEff.SetPosition(hitPos);
                    followEff.mEffect = (followEff.PlayEffect(devourFlyEffect));
                    if (followEff.mEffect != null && devourScale > 0.0f)
                    {
                        followEff.mEffect.Scale(devourScale);
                    }
                    float speedUp = (float)mConfig["DEVOUR_FLY_SPEED_UP"];
                    if (speedUp > 0.0f)
                    {
                        followEff.mSpeedUp = speedUp;
                    }
                    float speed = (float)mConfig["DEVOUR_FLY_SPEED"];
                    if (speed > 0.0f)
                    {
                        followEff.mSpeed = speed;
                    }
                    float accelerate = (float)mConfig["DEVOUR_FLY_SPEED_ASSE"];
                    if (accelerate > 0.0f)
                    {
                        followEff.mAccelerate = accelerate;
                    }
                    followEff.SetTarget(mOwnerSkill.GetOwner(), devourOffY, devourOffX);
                    followEff.Start();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Applies a skill hit to one object. It returns early, in order, for an invisible object, for
    /// NowWuDi (after a WUDI popup), for a rejected ApplySkillHit outside the arena, for a dead
    /// beat still running, and for a fall the beat tool handles when HIT_FELL is off. Then it shows
    /// block and track effects, calculates damage, plays the damage effect, updates the combo
    /// window and chooses a dead, hang or stiff beat.
    /// </summary>
    public virtual void TotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
    {
        if (!hitObject.mbVisible)
        {
            return;
        }

        if(hitObject.NowWuDi())
        {
            hitObject.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.WUDI);
            return;
        }

        if (!hitObject.ApplySkillHit(this) && !GameScene.InArena())
        {
            return ;
        }
        
        // A finished beat tool is treated as none, so hitFly and the later beat checks only see a
        // beat that is still running.
        AI_HitFlyStiff beatTool = hitObject.mCurrentAI as AI_HitFlyStiff;
        if (beatTool != null)
        {
            if (beatTool.mbDead && !beatTool.GetFinished())
            {
                return;
            }
            if (beatTool.GetFinished())
            {
                beatTool = null;
            }
        }

        bool bCanDropBeat = (bool)mConfig["HIT_FELL"];
        if(!bCanDropBeat)
        {
            if(beatTool != null)
            {
                if(beatTool.OnFellGround())
                {
                    return;
                }
            }
        }

        if (BattleGuide.NeedGuideNotify && Character.Self == mOwnerSkill.mOwner)
        {
            ClientLocalMessages.LocalEventMsgEntry evtMsg = BattleGuide.PrepairBattleEventEntry();
            if (mOwnerSkill as AttackCombinationSkill != null)
            {
                evtMsg.mEventType = ClientLocalMessages.LocalEventType.ATTACK_HIT;
            }
            else
            {
                evtMsg.mEventType = ClientLocalMessages.LocalEventType.SKILL_HIT;
            }
            evtMsg.mEventParam.set("SKILL_ID", this.mOwnerSkill.mConfigId);
            evtMsg.mEventParam.set("FREE", this.mOwnerSkill.mIsFreeSkill);
            BattleGuide.NotifyBattleEvent(evtMsg);
        }

        // True only while the target is in a running jump beat; it picks the hang branch below and
        // marks the damage as a fly attack.
        bool hitFly = (beatTool != null && beatTool.mbJumpBeat);

        Vector3 vHitObjectDir = hitObject.GetPosition() - mOwnerSkill.mOwner.GetPosition();
        vHitObjectDir.Normalize();
        float dot = Vector3.Dot(vHitObjectDir, hitObject.GetDirection());
        // A dot below zero plays the target's BLOCK_EFFECT, scaled by the global EffectScale, and
        // later turns a stiff beat into eGeDangHitBeat.
        bool bInDot = (dot < 0.0f);  // 与角色的面朝方向相同
        if (bInDot)
        {
            // 任何克制 特效只配一个所以修改逻辑实现
            int blockEffect = (int)hitObject.mConfigRecord["BLOCK_EFFECT"];
            if (blockEffect > 0)
            {
                BaseEffect blockBe = hitObject.PlayEffect(blockEffect);
                if (blockBe != null)
                {
                    float effectScale = (float)DataCenter.mGlobalConfig.GetData("EffectScale", "VALUE");
                    if (effectScale > 0.01f)
                    {
                        blockBe.Scale(effectScale);
                    }
                }
            }
        }

        bool bNeedDeadBeat = false;
        // A dead target gets no damage calculation, so bNeedDeadBeat stays false for it.
        if (!hitObject.IsDead())
        {
            if (mTrackEffect > 0)
            {
                BaseEffect trackEffect = hitObject.PlayEffect(mTrackEffect);
                if (trackEffect != null)
                {
                    trackEffect.Scale(msTrackEffectScale);
                    trackEffect.SetPosition(hitObject.GetBodyCenter());
                }
            }
            // Damage is calculated when it will be sent, when the caster is not a RoleObject, or
            // in the arena; otherwise only the shake and hit hooks run.
            if (mOwnerSkill.mbNeedSendDamage || !(mOwnerSkill.mOwner is RoleObject) || GameScene.InArena())
            {
                if (!_PartDamage(hitObject, sendData, hitFly, ref bNeedDeadBeat))
                {
                    return;
                }
            }
            else
            {
                // 角色伤害都没计算，不设置击中特效
                float hitShakeTime = (float)mConfig["HIT_OBJECT_SHAKE_TIME"];
                if (hitShakeTime > 0.001f)
                {
                    if (!(bool)hitObject.GetConfig("LOCK_MOVE", true)
                        && !(bool)hitObject.GetConfig("CANNOT_GRAB", false))
                    {
                        (hitObject as ActiveObject).StartShake((float)mConfig["SHAKE_RATE"], (float)mConfig["SHAKE_RANGE"], hitShakeTime);
                    }
                }

                hitObject.OnHitDamage();
                OnDamage(hitObject);
            }
        }

        // A DAMAGE_EFFECT with no scale set logs an error and uses 60.
        int effect = (int)mConfig["DAMAGE_EFFECT"];

        float scale = (float)mConfig["DAMAGE_EFFECT_SCALE"];
        if (scale < 0.001f && effect > 0)
        {
            LOG.logError("No set DAMAGE_EFFECT_SCALE, then now default >60, at skill part >" + mConfigId);
            scale = 60;
        }
        if (effect > 0)
        {
            int effect2 = (int)mConfig["DAMAGE_EFFECT_2"];
            // Random.Range with int bounds excludes 100, so the values 51 to 99 pick
            // DAMAGE_EFFECT_2: 49 out of 100 outcomes.
            if (effect2 > 0 && UnityEngine.Random.Range(0, 100) > 50)
            {
                effect = effect2;
                scale = (float)mConfig["DAMAGE_EFFECT_2_SCALE"];
            }
            hitObject.ApplyHitEffect(GetActive().GetID(), mOwnerSkill.mConfigId, effect, scale, damageRange);
        }

        // Everything after this, combo counting and beats, happens only for hits that are sent.
        if (!mOwnerSkill.mbNeedSendDamage)
        {
            return;
        }

        /*如果是当前角色造成的伤害，则检测是否开启连击清单*/
        if (mOwnerSkill.mOwner as Character != null)
        {
            // A hit within CharacterGameData.mSpaceTime of the previous one extends the combo,
            // while a later hit resets it first. Either way, the time is stored for the next
            // check.
            CombosWindow wnd = CombosWindow.Self;
            if (wnd != null)
            {
                if (!wnd.IsOpen())
                {
                    wnd.Open(true);
                }
                if (EventCenter.Self.mTimeEventManager.GetNowTime() - CharacterGameData.mNowTime < CharacterGameData.mSpaceTime)
                {
                    wnd.ShowCombo();
                }
                else
                {
                    wnd.ResetAll();
                    wnd.ShowCombo();
                }
                CharacterGameData.mNowTime = EventCenter.Self.mTimeEventManager.GetNowTime();
            }
        }

        // No beat follows when NeedHitBeat is false, when the target needs no hit stiff, when the
        // target has super armor and HIT_SUPERARMOR is off, or when the target is locked.
        if (!NeedHitBeat())
        {
            return;
        }

        if (!hitObject.NeedApplyHitStiff())
        {
            return;
        }

        if (hitObject.IsSuperArmor() && !(bool)mConfig["HIT_SUPERARMOR"])
        {
            return;
        }

        if (hitObject.LockMove())
        {
            return;
        }

        // When the accumulated damage reaches the target's HP and both the target and this part
        // allow it, a dead beat uses the global settings. The target's buffs are cleared, the rise
        // takes half of mDeadBeatTime, and the push is away from the caster on the x axis.
        if (bNeedDeadBeat && hitObject.NeedDeadBeat())
        {
            if (!NeedDeadBeat())
            {
                return;
            }
            float beatTime = DataCenter.msGlobalData.mDeadBeatTime;
            float beatLength = DataCenter.msGlobalData.mDeadBeatLength;
            float beatHeight = DataCenter.msGlobalData.mDeadBeatHeight;
            float dropSpeed = DataCenter.msGlobalData.mDeadDropSpeed;
            ActiveObject actObj = hitObject as ActiveObject;
            if (actObj != null)
            {
                actObj.ClearAllBuffers();
            }
            SkillJumpFly(hitObject, beatTime * 0.5f, 0.0f, beatTime,
                Mathf.Sign(hitObject.GetPosition().x - mOwnerSkill.mOwner.GetPosition().x) * beatLength, beatHeight, dropSpeed, true, sendData, BEAT_MODE.eDeadBeat);
            return;
        }

        if (beatTool != null && beatTool.mbDead)
        {
            return;
        }
        // The caster never beats itself, even when IsSelfAttack lets it be hit.
        if (hitObject == mOwnerSkill.mOwner)
        {
            return;
        }
        // A target already in a jump beat is hung again when HANG_TIME is positive, unless its
        // current AI refuses a hit break. The old beat is marked finished first, and the push sign
        // follows the caster's side. A HANG_TIME of zero leaves a jumping target with no new beat.
        if (hitFly)
        {
            float hangTime = (float)mConfig["HANG_TIME"];
            if (hangTime > 0.0f)   //击飞
            {
                if (hitObject.mCurrentAI != null && !hitObject.mCurrentAI.GetFinished() && !hitObject.mCurrentAI.HitBreak())
                {
                    return ;
                }

                float dealyTime = (float)mConfig["HANG_DEALY_TIME"];
                float beatTime = (float)mConfig["HANG_BEAT_TIME"];
                float itemHeight = (float)mConfig["HANG_HEIGHT"];
                float beatLength = (float)mConfig["HANG_LENGTH"];

                beatTool.SetFinished(true);
                // 击飞子弹射中高度和效果不应该由受击者控制！由发送消息的那方控制
                SkillJumpFly(hitObject, beatTime, dealyTime,
                    hangTime, Mathf.Sign(hitObject.GetPosition().x - mOwnerSkill.mOwner.GetPosition().x) * beatLength, itemHeight, 
                    (float)mConfig["BEAT_DROP_SPEED"], true, sendData, BEAT_MODE.eHangBeat);

                if (BattleGuide.NeedGuideNotify && Character.Self == mOwnerSkill.mOwner)
                {
                    ClientLocalMessages.LocalEventMsgEntry evtMsg = BattleGuide.PrepairBattleEventEntry();
                    evtMsg.mEventType = ClientLocalMessages.LocalEventType.HIT_FLOAT;
                    evtMsg.mEventParam.set("SKILL_ID", this.mOwnerSkill.mConfigId);
                    evtMsg.mEventParam.set("HANG_HEIGHT", itemHeight);
                    evtMsg.mEventParam.set("HANG_LENGTH", beatLength);

                    evtMsg.mEventParam.set("FREE", this.mOwnerSkill.mIsFreeSkill);
                    BattleGuide.NotifyBattleEvent(evtMsg);
                }
                return;
            }
        }
        else 
        {
            // Ground hits stiffen only when STIFF_TIME is positive and at least BEAT_TIME, so
            // STIFF_TIME 0.5 with BEAT_TIME 0.8 gives no beat.
            float stiffTime = (float)mConfig["STIFF_TIME"];
            if (stiffTime > 0)
            {
                float beatTime = (float)mConfig["BEAT_TIME"];
                if (stiffTime >= beatTime)    // 持续时间必须大于起飞时间
                {
                    if (hitObject.mCurrentAI != null
                        && !hitObject.mCurrentAI.GetFinished()
                        && !hitObject.mCurrentAI.HitBreak())
                    {
                        return;
                    }

                    BEAT_MODE eBeatMode;
                    if (bInDot)
                    {
                        eBeatMode = BEAT_MODE.eGeDangHitBeat;
                    }
                    else
                    {
                        eBeatMode = BEAT_MODE.eHitBeat;
                    }

                    float beatLength = (float)mConfig["BEAT_BACK"];
                    float beatHeight = (float)mConfig["BEAT_HEIGHT"];
                    SkillJumpFly(hitObject, beatTime, (float)mConfig["BEAT_DEALY"],
                        stiffTime, Mathf.Sign(hitObject.GetPosition().x - mOwnerSkill.mOwner.GetPosition().x) * beatLength, beatHeight, (float)mConfig["BEAT_DROP_SPEED"], true, sendData, eBeatMode);
                    if (BattleGuide.NeedGuideNotify && Character.Self == mOwnerSkill.mOwner)
                    {
                        ClientLocalMessages.LocalEventMsgEntry evtMsg = BattleGuide.PrepairBattleEventEntry();
                        evtMsg.mEventType = ClientLocalMessages.LocalEventType.HIT_BEAT_BACK;
                        evtMsg.mEventParam.set("SKILL_ID", this.mOwnerSkill.mConfigId);
                        evtMsg.mEventParam.set("FREE", this.mOwnerSkill.mIsFreeSkill);
                        evtMsg.mEventParam.set("BEAT_X", beatLength);
                        evtMsg.mEventParam.set("BEAT_Y", beatHeight);
                        BattleGuide.NotifyBattleEvent(evtMsg);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Negative ids are never attacked, and everything else is up to the owning skill's
    /// CanBeTarget.
    /// </summary>
    public virtual bool CanAttack(BaseObject obj)
    {
        return obj.GetID() >= 0 && mOwnerSkill.CanBeTarget(obj);
    }

    public virtual bool NeedDeadBeat()
    {
        return true;
    }

    /// <summary>
    /// Replaces the target's current AI with a hit-fly AI and, when bSend is true, describes the
    /// beat in an outgoing record. Returns the new AI, or null in these cases: NO_STIFF forbids a
    /// displacing beat, allTime is under 0.001, there is no AI node, a running beat refuses
    /// interruption, or the started AI is not an AI_HitFlyStiff.
    /// </summary>
    public virtual AI_HitFlyStiff SkillJumpFly(BaseObject hitObject, float jumpFlyTime, float jumpDelayTime, float allTime,
        float moveOffX, float moveOffHeight, float dropSpeed, bool bSend, List<tNiceData> sendData = null, BEAT_MODE beatMode = BEAT_MODE.eHitBeat)
    {
        // NO_STIFF only blocks beats that move the target by more than 0.1 in x or height; a
        // stiffen in place still goes through.
        if (Mathf.Abs(moveOffX) > 0.1f || Mathf.Abs(moveOffHeight) > 0.1f)
        {
            if ((bool)hitObject.GetConfig("NO_STIFF", false))
            {
                return null;
            }
        }

        Vector3 pos = hitObject.GetPosition();

        Vector3 vHitObjectDir = hitObject.GetPosition() - mOwnerSkill.mOwner.GetPosition();
        vHitObjectDir.Normalize();

        if (allTime < 0.001f)
        {
            return null;
        }

        if (hitObject.mAINode == null)
        {
            return null;
        }

        AI_HitFlyStiff beat = hitObject.mCurrentAI as AI_HitFlyStiff;
        if (beat != null)
        {
            // A dead or must-finish beat is kept unless its mbCanBreak is set, and beats started
            // with bSend true get mbCanBreak false below.
            if (beat.mbDead || beat.mbMustFinish)
            {
                if (!beat.mbCanBreak)
                {
                    return null;
                }
            }
        }
        // A running beat is aborted, and any other running AI is stopped.
        if (beat != null && !beat.GetFinished())
        {
            beat.Abort();
        }
        else if (hitObject.mCurrentAI != null && !hitObject.mCurrentAI.GetFinished())
        {
            hitObject.StopAI();
        }

        string aiName = "AI_HitFlyStiff";
        // eAssaultWind starts AssaultWindMoveTool instead, and the result is still cast to
        // AI_HitFlyStiff.
        if (beatMode == BEAT_MODE.eAssaultWind)
        {
            aiName = "AssaultWindMoveTool";
        }
        AI_HitFlyStiff flyAI = hitObject.mAINode.StartAI(aiName) as AI_HitFlyStiff;
        if (flyAI != null)
        {
            flyAI.mOwner = hitObject;
            flyAI.mBeatMode = beatMode;
            flyAI.mbCanBreak = !bSend;
            flyAI.mbResetDropPos = true;
            flyAI.mHeight = moveOffHeight;
            flyAI.mBeatTime = jumpFlyTime;
            flyAI.mStiffTime = allTime;
            flyAI.mDelayTime = jumpDelayTime;

            flyAI.mDropSpeed = dropSpeed;
            flyAI.mbIsGeDangHit = (BEAT_MODE.eGeDangHitBeat == beatMode);

            flyAI.mOffsetX = moveOffX;
            flyAI.mbDead = (BEAT_MODE.eDeadBeat == beatMode);

            // The drop position, height, offset and fell-ground flag are read after DoEvent has
            // run, so any change it makes reaches the record.
            flyAI.DoEvent();
            if (bSend)
            {
                tNiceData newData;
                tEvent newEvent = null;
                // In UDP mode the beat goes out as its own event even when a batch list is given.
                // Otherwise, with a list, an entry is appended with byte 1 in slot 0; with
                // neither, a CS_SkillHitObjectJump event is sent at once.
                if (Character.UseUDPSend())
                {
                    newEvent = Net.gNetEventCenter.StartEvent("CS_SkillHitObjectJumpUDP");
                    newData = newEvent.getData();
                }
                else if (sendData != null)
                {
                    newData = new ArrayNiceData();
                    sendData.Add(newData);
                    newData.set(0, (byte)1);
                }
                else
                {
                    newEvent = Net.gNetEventCenter.StartEvent("CS_SkillHitObjectJump");
                    newData = newEvent.getData();
                }
                newData.set(2, GetActive().GetID());
                newData.set(1, mOwnerSkill.mIndexID);
                newData.set(8, mPartID);

                newData.set(3, pos.x);
                newData.set(4, pos.y);
                newData.set(9, (mOwnerSkill.mOwner.GetDirection().x > 0));
                newData.set(7, hitObject.GetID());

                Vector3 endPos = flyAI.mDropPosition;
                newData.set(5, endPos.x);
                newData.set(6, endPos.y);
                newData.set(11, (byte)beatMode);
                newData.set(12, flyAI.mID);
                newData.set(13, flyAI.mHeight);
                newData.set(14, jumpFlyTime);
                newData.set(15, allTime);
                newData.set(16, jumpDelayTime);
                newData.set(17, dropSpeed);
                newData.set(18, flyAI.mOffsetX);

                newData.set(19, flyAI.mbNeedFellGround);

                // The static counter gives each sent beat a new code, which is stored on the AI
                // and in slot 21.
                flyAI.mClientActionCode = ++Character.msClientActionCount;
                newData.set(21, flyAI.mClientActionCode);

                // The walk line is the AI's destination line, else the target's current ground,
                // else -1.
                int walkline = -1;
                if (flyAI.mDestLine != null)
                {
                    walkline = flyAI.mDestLine.mWalkPath.mID;
                }
                else
                {
                    if (flyAI.GetActive().mWalkGround != null)
                    {
                        walkline = flyAI.GetActive().mWalkGround.mWalkPath.mID;
                    }
                }
                newData.set(10, walkline);
                if (newEvent != null)
                {
                    newEvent.Start();
                }
            }
            return flyAI;
        }
        return null;
    }

    #region pos
    /// <summary>
    /// With IS_TARGET_EFFECT, the origin is the target, else the kept effect, else the owner, and
    /// no X offset is applied. Otherwise it is the start position or the owner, moved by OFFSET_X
    /// toward the facing. HEIGHT_OFFSET is added to y in both cases: owner at (100, 0) facing left
    /// with OFFSET_X 40 and HEIGHT_OFFSET 20 gives (60, 20).
    /// </summary>
    public virtual Vector3 DamagePos()
    {
        Vector3 ret;
        float fDeltaX = ((SkillDir().x > 0) ? 1 : -1) * ((float)GetConfig("OFFSET_X"));
        if ((bool)mConfig["IS_TARGET_EFFECT"])  //特效是加在目标身上则播其效果
        {
            if (mOwnerSkill.mTarget != null)
            {
                ret = mOwnerSkill.mTarget.GetPosition();
            }
            else if (mEffect != null)
            {
                ret = mEffect.GetPosition();
            }
            else
            {
                ret = mOwnerSkill.mOwner.GetPosition();
            }
        }
        else
        {
            if ((bool)mConfig["USE_START_POS"])
            {
                ret = (mOwnerSkill as CombinationSkill).mStartPos;
            }
            else
            {
                ret = mOwnerSkill.mOwner.GetPosition();
            }
            ret.x += fDeltaX;
        }
        ret.y += (float)mConfig["HEIGHT_OFFSET"];
        return ret;
    }

    /// <summary>
    /// USE_START_POS assumes the owning skill is a CombinationSkill, and SkillDir and DamagePos
    /// make the same cast.
    /// </summary>
    public Vector3 SkillPos()
    {
        if ((bool)mConfig["USE_START_POS"])
        {
            return (mOwnerSkill as CombinationSkill).mStartPos;
        }
        return mOwnerSkill.mOwner.GetPosition();
    }

    /// <summary>
    /// With USE_START_POS, the direction is exactly left or right from mbRight; otherwise it is the
    /// owner's facing.
    /// </summary>
    public virtual Vector3 SkillDir()
    {
        if ((bool)mConfig["USE_START_POS"])
        {
            return ((mOwnerSkill as CombinationSkill).mbRight) ? Vector3.right : Vector3.left;
        }
        return mOwnerSkill.mOwner.GetDirection();
    }
    #endregion // pos

    #region hit target
    /// <summary>
    /// Builds a box that starts at the damage origin and reaches RECT_WIDTH toward the facing, with
    /// RECT_HEIGHT centred on the origin. With direction x = -1, origin x 100 and RECT_WIDTH 200, X
    /// runs from -100 to 100. Every ActiveObject the skill can attack is tested, the owner only
    /// when IsSelfAttack, and records are batched into one CS_ApplySkillDamage.
    /// </summary>
    protected void _DamageBox()
    {
        float dir = SkillDir().x;
        Vector3 vPos = DamagePos();

        POS pos = new POS(vPos.x, vPos.y);
        BoundBox box = new BoundBox();
        if (dir < 0)
        {
            box.mMin.mX = dir * (float)mConfig["RECT_WIDTH"] + pos.mX;
            box.mMax.mX = pos.mX;
        }
        else
        {
            box.mMin.mX = pos.mX;
            box.mMax.mX = dir * (float)mConfig["RECT_WIDTH"] + pos.mX;
        }

        float fHeight = (float)mConfig["RECT_HEIGHT"];
        box.mMin.mZ = pos.mZ - fHeight * 0.5f;
        box.mMax.mZ = pos.mZ + fHeight * 0.5f;

        float fHeightOffset = (float)mConfig["HEIGHT_OFFSET"];

        // The box's Z extent becomes the Y extent of the Unity Bounds, with a depth of 1 around z
        // 0.
        POS center = box.GetCenter();
        Bounds bound = new Bounds(new Vector3(center.mX, center.mZ, 0),
            new Vector3(box.mMax.mX - box.mMin.mX, box.mMax.mZ - box.mMin.mZ, 1));

        msDataList.Clear();
        foreach (BaseObject go in ObjectManager.Self.mObjectMap.Values)
        {
            ActiveObject actObj = go as ActiveObject;
            if (actObj != null)
            {
                if (!mOwnerSkill.IsSelfAttack() && (mOwnerSkill.mOwner == actObj))  //只对非自己的对象进行考虑
                {
                    continue;
                }
                if (!CanAttack(actObj))
                {
                    continue;
                }

                // An object with a BoxCollider2D is hit when the collider's bounds overlap the
                // Bounds. Otherwise it is hit when its position, raised by HEIGHT_OFFSET like the
                // origin, lies in the box.
                BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(actObj.mMainObject, true);
                if (collider != null)
                {
                    if (bound.Intersects(collider.bounds))
                    {
                        TotalDamage(actObj, msDataList, box);
                    }
                }
                else
                {
                    Vector3 objPos = actObj.GetPosition();
                    objPos.y += fHeightOffset;
                    if (box.InBox(new POS(objPos.x, objPos.y)))
                    {
                        TotalDamage(actObj, msDataList, box);
                    }
                }
            }
        }
        if (msDataList.Count > 0)
        {
            StartAnimScale(0.1f, 0.1f);

            tEvent dataEvent = GetEventCenter().StartEvent("CS_ApplySkillDamage");
            for(int index = 0; index < msDataList.Count; ++index)
            {
                dataEvent.set(index, msDataList[index]);
            }
            dataEvent.Start();
            msDataList.Clear();

            // Shakes only when the scan produced at least one record and IS_HIT_SHAKE_CAMERA is
            // on.
            if ((bool)mConfig["IS_HIT_SHAKE_CAMERA"])
            {
                ShakeCamera();
            }
        }
    }

    //矩形搜索，计算伤害
    public void _DamageCircle()
    {
        // Uses the same test as _DamageBox, but the box is centred on the origin instead of
        // reaching toward the facing: x 100 and RECT_WIDTH 200 give X from 0 to 200.
        Vector3 vPos = DamagePos();

        POS pos = new POS(vPos.x, vPos.y);

        BoundBox box = new BoundBox();
        float fWidth = (float)mConfig["RECT_WIDTH"];
        box.mMin.mX = -0.5f * fWidth + pos.mX;
        box.mMax.mX = 0.5f * fWidth + pos.mX;

        float fHeight = (float)mConfig["RECT_HEIGHT"];
        box.mMin.mZ = pos.mZ - fHeight * 0.5f;
        box.mMax.mZ = pos.mZ + fHeight * 0.5f;
        POS center = box.GetCenter();

        Bounds bound = new Bounds(new Vector3(center.mX, center.mZ, 0),
            new Vector3(box.mMax.mX - box.mMin.mX, box.mMax.mZ - box.mMin.mZ, 1));

        float fHeightOffset = (float)mConfig["HEIGHT_OFFSET"];

        msDataList.Clear();
        foreach (BaseObject go in ObjectManager.Self.mObjectMap.Values)
        {
            ActiveObject actObj = go as ActiveObject;
            if (actObj != null)
            {
                if (!mOwnerSkill.IsSelfAttack() && (mOwnerSkill.mOwner == actObj))  //只对非自己的对象进行考虑
                {
                    continue;
                }

                if (!CanAttack(actObj))
                {
                    continue;
                }

                BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(actObj.mMainObject, true);
                if (collider != null)
                {
                    if (bound.Intersects(collider.bounds))
                    {
                        TotalDamage(actObj, msDataList, box);
                    }
                }
                else
                {
                    Vector3 objPos = actObj.GetPosition();
                    objPos.y += fHeightOffset;
                    if (box.InBox(new POS(objPos.x, objPos.y)))
                    {
                        TotalDamage(actObj, msDataList, box);
                    }
                }
            }
        }
        if (msDataList.Count > 0)
        {
            StartAnimScale(0.1f, 0.1f);

            tEvent dataEvent = GetEventCenter().StartEvent("CS_ApplySkillDamage");
            for (int index = 0; index < msDataList.Count; ++index)
            {
                dataEvent.set(index, msDataList[index]);
            }
            dataEvent.Start();
            msDataList.Clear();
            if ((bool)mConfig["IS_HIT_SHAKE_CAMERA"])
            {
                ShakeCamera();
            }
        }
    }

    //扇形搜索，计算伤害
    public void _DamageSector()
    {
        // DAMAGE_RANGE is a distance from the damage origin, and DAMAGE_ANGLE is the full cone
        // width around SkillDir. Example: an angle of 90 gives a limit of cos 45° ≈ 0.707, so
        // targets more than 45° off the facing are skipped. An angle of 360 or more skips the
        // direction test.
        int range = (int)GetConfig("DAMAGE_RANGE");
        if (range > 0)
        {
            float angle = (float)GetConfig("DAMAGE_ANGLE");

            double cosAngle = Math.Cos(angle * 0.5f * Math.PI / 180.0f);     // 角度很小时误差很大

            Vector3 vDir = SkillDir();
            vDir.Normalize();

            msDataList.Clear();

            Vector3 vPos = DamagePos();

            float heightOffset = (float)mConfig["HEIGHT_OFFSET"];

            // Unlike the box scans, every object type is considered, and the owner is left out
            // only if CanAttack rejects it.
            foreach (BaseObject go in ObjectManager.Self.mObjectMap.Values)
            {
                if (go == null || !CanAttack(go))
                {
                    continue;
                }
                
                float dis = 9999.0f;
                // With a BoxCollider2D, the distance is to the nearest point of its bounds, which
                // is 0 for an origin inside them. Otherwise it is to the position raised by
                // HEIGHT_OFFSET.
                BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(go.mMainObject, true);
                if (collider != null)
                {
                    dis = Mathf.Sqrt(collider.bounds.SqrDistance(vPos));
                }
                else
                {
                    Vector3 objPos = go.GetPosition();
                    objPos.y += heightOffset;
                    dis = Vector3.Distance(objPos, vPos);
                }

                if (dis <= range)
                {
                    if (angle >= 360)
                    {
                        TotalDamage(go, msDataList, null);
                    }
                    else
                    {
                        // The direction test uses the position without the height offset.
                        Vector3 vHitDir = go.GetPosition() - vPos;
                        vHitDir.Normalize();
                        if (Vector3.Dot(vDir, vHitDir) > cosAngle)
                        {
                            TotalDamage(go, msDataList, null);
                        }
                    }
                }
            }
            if (msDataList.Count > 0)
            {
                StartAnimScale(0.1f, 0.1f);

                tEvent dataEvent = GetEventCenter().StartEvent("CS_ApplySkillDamage");
                for (int index = 0; index < msDataList.Count; ++index)
                {
                    dataEvent.set(index, msDataList[index]);
                }
                dataEvent.Start();
                msDataList.Clear();
            }
            // Shakes whenever DAMAGE_RANGE is positive and IS_HIT_SHAKE_CAMERA is on, whether or
            // not anything was hit.
            if ((bool)mConfig["IS_HIT_SHAKE_CAMERA"])
            {
                ShakeCamera();
            }
        }
    }

    #endregion

    #region play sound
    /// <summary>
    /// Plays HIT_SOUND on the target until this part has played MAX_SKILL_PART_HIT_AUDIO_COUNT of
    /// them.
    /// </summary>
    private void PlayPartHitSound(BaseObject target)
    {
        if (target == null)
        {
            return;
        }
        if (mHitAudioCount < CommonParam.MAX_SKILL_PART_HIT_AUDIO_COUNT)
        {
            int hitSound = (int)mConfig["HIT_SOUND"];
            Sound.PlayAudioOnModel(target, hitSound, 0);
            mHitAudioCount++;
        }
    }

    /// <summary>
    /// Plays MISS_SOUND on every miss, with no cap.
    /// </summary>
    private void PlayPartMissSound(BaseObject target)
    {
        int missSound = (int)mConfig["MISS_SOUND"];
        Sound.PlayAudioOnModel(target, missSound, 0);
    }

    /// <summary>
    /// Plays SOUND on the caster. When SoundControl already reports a volume for this sound, the
    /// event volume is multiplied by the global SAME_PART_SOUND_FADE. A failed float.TryParse
    /// leaves fade at 0, which mutes the repeat. Example: event volume 0.8 and fade 0.5 give 0.4.
    /// The source joins the skill's audio list, and the volume is passed back to SoundControl.
    /// </summary>
    private void PlayPartSound()
    {
        int partSound = (int)mConfig["SOUND"];

        if (partSound > 0)
        {
            float volume = SoundControl.GetVolume(partSound);
            if (volume < 0.001f)
            {
                volume = SoundManager.GetVolume(eVolumeType.eEventMusic);
            }
            else
            {
                float fade = 1.0f;
                string fadeStr = (string)DataCenter.mGlobalConfig.GetData("SAME_PART_SOUND_FADE", "VALUE");
                if (!string.IsNullOrEmpty(fadeStr))
                {
                    float.TryParse(fadeStr, out fade);
                }
                volume = SoundManager.GetVolume(eVolumeType.eEventMusic) * fade;
            }
            AudioSource idAudio = Sound.PlayAudioOnModel(GetActive(), partSound, volume);
            if (idAudio != null)
            {
                mOwnerSkill.mSkillAudioList.Add(idAudio);
            }
            mSkillPartAudio = idAudio;
            SoundControl.Update(partSound, volume);
        }
    }

    /// <summary>
    /// Only monster targets whose mConfigIndex is not in mHitObjCfgIndexList play TARGET_HIT_SOUND
    /// through the main camera. A null return makes _PartDamage fall back to the target's own hit
    /// sound.
    /// </summary>
    private AudioSource PlayTargetHitSound(BaseObject target)
    {
        if (target != null && (target as GameMonster) != null)
        {
            if (mHitObjCfgIndexList == null)
            {
                mHitObjCfgIndexList = new List<int>();
            }
            if (!mHitObjCfgIndexList.Exists(x => x == target.mConfigIndex))
            {
                int targetSound = (int)mConfig["TARGET_HIT_SOUND"];
                return Sound.PlayAudioInMainCamera(targetSound, "_TargetHit", 0, true);
            }
        }
        return null;
    }

    #endregion

    /// <summary>
    /// The DAMAGE_TYPE switch casts to the outer eDamageType, not to this nested enum.
    /// </summary>
    private enum DamageType
    {
        eDamageType = 0,
        eStiffType = 1,
    };
}
