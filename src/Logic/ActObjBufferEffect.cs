/*
 * Timed attribute buffs, plus the damage alters that hook into attacks. AffectBuffer._DoEvent
 * plays visuals unless the owner is silent and reads COUNT, SPACE_TIME and keep time from config.
 * It then calls ApplyAffect once and either arms a finish timer or schedules ApplyAffect by name
 * every interval through EventCenter. ApplyAffect is the per-tick hook that subclasses extend, and
 * GetAffectedValue turns fixed and percent-of-max-HP config into a tick value. ValueBuffer,
 * HealingBuffer and DiseasesBuffer show promote, cure or damage text, while DamageAlter subclasses
 * add to a DamageResult when Affect is called for the phase HaveAffect accepts.
 */
using UnityEngine;
using DataTable;
using Logic;

public class AffectBuffer : GameBuffer
{
    public int mEquipId = 0;
    public int mGeniusId = 0;
    /// <summary>
    /// Time.time when _DoEvent ran; together with mKeepTime it gives the end time checked in
    /// _OnTimeOver.
    /// </summary>
    public float mStartTime;

    public override BUFFER_TYPE GetBufferType()
    {
        return BUFFER_TYPE.eBuffAttribute;
    }
    
    public virtual ABNORMAL_STATE GetAbnormalState()
    {
        return ABNORMAL_STATE.eABS_None;
    }
    
    /// <summary>
    /// Decides whether buff effects, the SHOW_NAME text and apply effects play; _DoEvent,
    /// OnSilentEnd and ApplyAffect all consult it.
    /// </summary>
    public virtual bool NeedToPlayEffect()
    {
        return true;
    }

    public virtual bool HoldAI()
    {
        return false;
    }
    
    public virtual bool HaveAffect(eAlterAffectType affectType)
    {
        return false;
    }
    
    /// <summary>
    /// Entering silent mode finishes and drops both effect handles so nothing stays on screen;
    /// OnSilentEnd replays the buff effect if it should show.
    /// </summary>
    public override void OnSilentStart()
    {
        //静默消失特效
        if (mEffect != null)
        {
            mEffect.Finish();
        }
        mEffect = null;

        if (mApplyEffect != null)
        {
            mApplyEffect.Finish();
        }
        mApplyEffect = null;
    }

    public override void OnSilentEnd()
    {
        if (NeedToPlayEffect() || mIsJustShowEffect)
        {
            PlayBuffEffect();
        }
    }

    public override bool _DoEvent()
    {
        // A silent owner gets no attach or buff effect here, but sound still plays and the buff
        // still applies.
        if (mOwner.mIsInSilentMode == false)
        {
            if (NeedToPlayEffect() || mIsJustShowEffect)
            {
                PlayAttachEffect();

                // A positive BUFF_EFFECT_START delays the buff effect by that many seconds, and
                // the pending event is kept in mBuffEfffectDefferEvent.
                float delay = (float)mConfig["BUFF_EFFECT_START"];
                if (delay > 0f)
                {
                    mBuffEfffectDefferEvent = EventCenter.WaitAction(PlayBuffEffect, delay);
                }
                else
                {
                    PlayBuffEffect();
                }
            }
        }
        
        // Sound plays for every buff, silent or show-only. After it, a show-only buff returns and
        // skips the name text, ApplyAffect and all timers.
        PlayBufferSound();
        
        //直接显示特效时，忽略后续属性应用
        if (mIsJustShowEffect)
            return true;
        
        string showName = (string)mConfig["SHOW_NAME"];
        if (!string.IsNullOrEmpty(showName) && NeedToPlayEffect())
        {
            mOwner.ShowPaoPao(showName, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.HINT_NONE);
        }

        float keepTime = GetConfigMaxContinueTime();
        float interval = (float)mConfig["SPACE_TIME"];
        // COUNT is the tick count for multi-apply buffs; single-apply buffs reset it to 1 below.
        mCount = (int)mConfig["COUNT"];

        if (IsMultyApplyAffect()) // 间隔时间
        {
            if (mCount <= 0)
            {
                mCount = 1;
            }

            // This pair is an exact-zero test: a keep time of 0 means none was preset, so it is
            // derived as interval times count. Example: SPACE_TIME 1 and COUNT 5 give 5 seconds.
            if (mKeepTime <= 0f && mKeepTime >= 0f)
            {
                mKeepTime = interval * mCount;
            }
            else
            {
                //策划给的新需求需要计算结束时间
                if (interval == 0f) // 除零处理
                {
                    interval = 1f;
                }
                // With a preset keep time the count is derived instead, and the 0.1 absorbs float
                // error. Example: keep 3 and interval 1 give 3 ticks, and keep 2.9999 still gives
                // 3.
                mCount = (int)((mKeepTime + 0.1f) / interval);
            }
        }
        else
        {
            // Single-apply buffs take the configured maximum time only when no keep time was
            // preset and the config value is nonzero.
            if (mKeepTime <= 0f && mKeepTime >= 0f)
            {
                if (keepTime > 0f || keepTime < 0f)
                {
                    mKeepTime = keepTime;
                }
            }

            mCount = 1;
        }

        if (mCount <= 0)
        {
            mCount = 1;
        }

        // The first application happens immediately, before any timer, so a multi-apply buff ticks
        // once at start.
        ApplyAffect(null);

        mStartTime = Time.time;
        // Equipment attribute buffs get no finish timer here; they only tick when SPACE_TIME is
        // positive.
        if (IsEquipAttriBuff == false)
        {
            if (IsMultyApplyAffect() == false)
            {
                // A positive keep time waits one extra second before _OnTimeOver. A negative keep
                // time arms no timer here, and zero finishes at once.
                if (mKeepTime > 0f)
                {
                    WaitTime(mKeepTime + 1f);
                }else if (mKeepTime < 0f)
                {
                    
                }
                else
                {
                    Finish();
                }
            }
            else
            {
                // If the whole duration is shorter than one interval, only the first application
                // happens and a finish timer is armed. Otherwise ApplyAffect is invoked by name
                // every interval, and with a nonpositive interval nothing is armed.
                if (mKeepTime < interval)
                {
                    WaitTime(mKeepTime + 1f);
                }
                else if (interval > 0f)
                {
                    mApplyUdateEvent = EventCenter.WaitUpdate(this, "ApplyAffect", null, interval);
                }
            }
        }
        else
        {
            if (interval > 0f)
            {
                mApplyUdateEvent = EventCenter.WaitUpdate(this, "ApplyAffect", null, interval);
            }
        }

        return true;
    }

    public override void _OnTimeOver()
    {
        // Rechecks the end time because AddAffectTime may have lengthened mKeepTime. Example:
        // start 10 with keep raised from 5 to 8 and the timer firing at 16 waits 2 more seconds;
        // otherwise the buff finishes.
        if (mStartTime + mKeepTime > Time.time)
        {
            WaitTime(mStartTime + mKeepTime - Time.time);
        }
        else
        {
            Finish();
        }
    }

    /// <summary>
    /// Runs once per tick: refuses a missing or dead owner, plays the apply effect when allowed and
    /// counts the use. Subclasses call this first and stop on false.
    /// </summary>
    public virtual bool ApplyAffect(object obj)
    {
        if (mOwner == null || mOwner.IsDead())
            return false;
        //播放属性作用的特效
        if (NeedToPlayEffect())
        {
            PlayApplyEffect();
        }
        mUseCount++;

        return true;
    }

    public override bool _OnFinish()
    {
        return base._OnFinish();
    }

    /// <summary>
    /// Fixed value plus a percentage of the owner's max HP. Example: fixed 50, percent 2 and max HP
    /// 1000 give 70. A zero percent skips the HP lookup.
    /// </summary>
    protected float GetAffectedValue()
    {
        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();
        if (mPercentageVal > 0f || mPercentageVal < 0f)
        {
            mFixedVal += mPercentageVal * 0.01f * mOwner.GetMaxHp();
        }

        return mFixedVal;
    }
}

public class ValueBuffer : AffectBuffer
{
    //修改属性值
    public override string GetMainAttrDesc(ActiveObject actObj)
    {
        // Builds text such as name+value for the attribute this buff changes; when neither value
        // is positive it returns an empty string.
        int mainAttrIndex = (int)mConfig["VALUE_TYPE"];
        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();

        // VALUE_TYPE values come in pairs per attribute: 1 and 2 map to 1, 3 and 4 to 2. Index 0
        // and anything past DescriptionStr are rejected.
        mainAttrIndex = (mainAttrIndex + 1) / 2;
        if (mainAttrIndex > 0 && mainAttrIndex < AttributeDescription.DescriptionStr.Length)
        {
            // The fixed value wins over the percentage when both are positive.
            if (mFixedVal > 0)
            {
                string name = AttributeDescription.DescriptionStr[mainAttrIndex];
                // One decimal is printed only when the tenths digit is nonzero. For example, 2.5
                // gives 25 % 10 = 5 and prints +2.5, while 3 prints +3.
                if ((int)(mFixedVal * 10d) % 10 > 0)
                {
                    return string.Format("{0}+{1:0.0}", name, mFixedVal);
                }
                else
                {
                    return string.Format("{0}+{1}", name, mFixedVal);
                }
            }
            else if (mPercentageVal > 0)
            {
                string name = AttributeDescription.DescriptionStr[mainAttrIndex];
                if ((int)(mPercentageVal * 10d) % 10 > 0)
                {
                    return string.Format("{0}+{1:0.0}%", name, mPercentageVal);
                }
                else
                {
                    return string.Format("{0}+{1}%", name, mPercentageVal);
                }
            }
        }
        return string.Empty;
    }

    public override bool _DoEvent() 
    {
        int valueType = (int)mConfig["VALUE_TYPE"];
        EditorLOG.logWarn(string.Format("ValueBuffer[{0}] of {1} add to {2}", mInstanceId, valueType, mOwner.GetID()));


        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();
        // With neither value set, no promote or demote text is shown, but the base still applies
        // and times the buff.
        if (mFixedVal == 0f && mPercentageVal == 0f)
        {
            return base._DoEvent();
        }
        // The fixed value's sign decides whenever it is nonzero, so fixed -5 with percent 10
        // counts as a decrease; the percent decides only when fixed is 0.
        bool incrementFlag = mFixedVal > 0 || (mFixedVal == 0 && mPercentageVal > 0);  // 用于区分加成还是减益特效
        // Uses the same pairing as GetMainAttrDesc; attributes without a case show no text.
        int mainAttrIndex = (valueType + 1) / 2;
        switch (mainAttrIndex)
        {
            case (int)CHAR_ATTR_INDEX.ATTR_ATT:
            {
                //修改物攻
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ATTACK_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ATTACK_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_DEF:
            {
                //修改物防
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DEFENCE_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DEFENCE_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_CRIT:
            {
                //修改暴击
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.CRIT_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.CRIT_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_MAX_HP:
            {
                //修改血量
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.MAXHP_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.MAXHP_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_HIT:
            {
                //修改命中
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ACCURACY_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ACCURACY_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_MISS:
            {
                //修改闪避
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DODGE_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DODGE_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_MOVE_SPEED:
            {
                //修改移速
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.SPEED_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.SPEED_DEMOTE);
                }
            }
                break;
            case (int)CHAR_ATTR_INDEX.ATTR_ATT_SPEED:
            {
                //修改攻速
                if (incrementFlag)
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ATTACK_SPEED_PROMOTE);
                }
                else
                {
                    mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ATTACK_SPEED_DEMOTE);
                }
            }
                break;
            default:
                break;
        }
        return base._DoEvent();
    }

    public override bool _OnFinish()
    {
        EditorLOG.logWarn(string.Format("ValueBuffer <{0}> finished to {1}", mInstanceId, mOwner.GetID()));
        return base._OnFinish();
    }
}

public class HealingBuffer : AffectBuffer
{
    public override bool IsMultyApplyAffect()
    {
        return true;
    }
    
    public override bool _DoEvent()
    {
        return base._DoEvent();
    }

    /// <summary>
    /// Shows the tick value as cure text after the base checks pass, without the negation
    /// DiseasesBuffer applies.
    /// </summary>
    public override bool ApplyAffect(object obj)
    {
        if (base.ApplyAffect(obj) == false || mOwner == null || mOwner.IsDead())
            return false;
        
        float value = GetAffectedValue();
        mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.CURE, PAOTEXT_HINT.CURE_APPLY);

        return true;
    }
}

public class DiseasesBuffer : AffectBuffer
{
    public override bool IsMultyApplyAffect()
    {
        return true;
    }

    public override bool ApplyAffect(object obj)
    {
        if (base.ApplyAffect(obj) == false || mOwner == null || mOwner.IsDead())
            return false;
        //掉血
        float value = GetAffectedValue();
        // Negated for display, so a GetAffectedValue of 70 shows as -70.
        value = 0 - value;

        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.HINT_NONE);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.HINT_NONE);
        }
        return true;
    }
}

// 伤害修改器
public class DamageAlter : AffectBuffer
{
    public override bool NeedToPlayEffect()
    {
        return true;
    }

    /// <summary>
    /// Alters act after attack values by default; HeadKillAlter selects the before-hit phase
    /// instead.
    /// </summary>
    public override bool HaveAffect(eAlterAffectType affectType)
    {
        return affectType == eAlterAffectType.eAfterAttackValue;
    }

    /// <summary>
    /// Hook that receives the attacker, target, skill and DamageResult; the base version does
    /// nothing.
    /// </summary>
    public virtual void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
    DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
    { }
}

public class AttackAddDamageAlter : DamageAlter
{
    public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
    {
        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();

        // The sum is truncated to int. Example: fixed 10, percent 15 and original total 200 give
        // 10 + 30 = 40 extra.
        damage.mExtraDamage += (int)(mFixedVal + damage.mOriginTotalDamage * (mPercentageVal * 0.01f));
    }
}

public class AbnormalStateAlter : DamageAlter
{
    public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
    {
        int stateId = (int)mConfig["AB_STATE"];
        // AB_STATE must lie in 0 to 8 because it also indexes mAdditionDamages below; an
        // out-of-range config logs an error and changes nothing.
        if (stateId < 0 || stateId > 8)
        {
            LOG.logError(string.Format("Invalid abnormal state of {0} config at buffer {1}", stateId, mConfigId));
            return;
        }
        int attackerId = attacker.GetID();
        //用于判断有异常状态的是自己还是攻击者
        bool isAnti = (bool)mConfig["IS_ANTI"];
        // With IS_ANTI false the alter acts only when this buff's owner is the attacker; with it
        // true it acts only when the owner is someone else.
        if (isAnti == false)
        {
            //判断是否和异常状态持有者一致
            if (mOwner.GetID() != attackerId)
                return;
        }
        else
        {
            if (mOwner.GetID() == attackerId)
                return;
        }

        AbnormalStateBuffer abBuffer = null;
        // Finds the first unfinished abnormal-state buff on the target that has this state and was
        // applied by the same attacker; without one the alter does nothing.
        foreach (AffectBuffer buffer in suffer.mAffectList)
        {
            if (buffer != null && !buffer.GetFinished() && buffer.GetBufferType() == BUFFER_TYPE.eBuffAbnormalState 
                && stateId == (int)buffer.GetAbnormalState() && buffer.mAttackerId == attackerId)
            {
                abBuffer = buffer as AbnormalStateBuffer;
                break;
            }
        }
        if(abBuffer == null)
            return;

        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();

        int paramType = (int)mConfig["PARAM_1"];
        // PARAM_1 0 adds extra damage, recorded both for this state and in the total extra.
        // PARAM_1 1 lengthens the found state, and any other value does nothing.
        if (paramType == 0)
        {
            int extraDamage = (int)(mFixedVal + damage.mOriginTotalDamage * (mPercentageVal * 0.01f));
            damage.mAdditionDamages[stateId] += extraDamage;

            damage.mExtraDamage += (int)(mFixedVal + damage.mOriginTotalDamage * (mPercentageVal * 0.01f));
        }
        else if (paramType == 1 )
        {
            if (abBuffer != null)
            {
                // Example: fixed 1, percent 50 and a keep time of 4 seconds give 1 + 2 = 3 seconds
                // more.
                float addTime = mFixedVal + abBuffer.mKeepTime * (mPercentageVal / 100f);
                abBuffer.AddAffectTime(addTime);
            }
        }
    }
}
// 目标类型修改器
public class TargetAlter : DamageAlter
{
    public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
    {
        int targetNo = (int)mConfig["TARGET_INDEX"];
        int targetType = (int)mConfig["TARGET_TYPE"];

        // A TARGET_TYPE or TARGET_INDEX of 0 or less acts as a wildcard; a positive value must
        // match the target's object type or config index.
        if (targetType > 0 && targetType != (int)suffer.GetObjectType())
            return;
        if (targetNo > 0 && suffer.mConfigIndex != targetNo)
            return;

        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();

        damage.mExtraDamage += (int)(mFixedVal + damage.mOriginTotalDamage * (mPercentageVal * 0.01f));
    }
}

public class HeadKillAlter : DamageAlter
{
    public override bool NeedToPlayEffect()
    {
        return false;
    }

    public override bool HaveAffect(eAlterAffectType affectType)
    {
        // Acts before the hit rather than after attack values.
        return affectType == eAlterAffectType.eBeforeHit;
    }

    public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
    {
        int triggerRate = (int)mConfig["TRIGGER_RATE"];
        // Writes into mTotalDamage directly, whereas the other alters add to mExtraDamage.
        damage.mTotalDamage += triggerRate;
    }
}
