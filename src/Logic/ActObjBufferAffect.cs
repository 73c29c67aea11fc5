/*
 * Abnormal-state buffs built on AffectBuffer: bleed, burn, electric, the hold-type frozen and
 * dizziness, weakness and poison. AbnormalStateBuffer stores an elemental bonus from SetBuffData
 * and offers _GetExtraDamage, which Electric and Weakness route their GetExtraDamage through,
 * applying their own GetResistancesDamage. Bleed, burn and poison mark themselves multi-apply, so
 * AffectBuffer._DoEvent calls ApplyAffect at each interval. Each such call builds a tick value
 * from GetAffectedValue plus elemental or attacker terms and shows it over the owner. Hold-type
 * states stop the owner's animation on first apply and restore the saved speed on finish, and
 * AddAffectTime lengthens mKeepTime, which AffectBuffer._OnTimeOver rereads before ending.
 */
using UnityEngine;
using DataTable;
using Logic;

public class AbnormalStateBuffer : AffectBuffer
{
    /// <summary>
    /// Elemental bonus read from EL_DAMAGE; half of it is added to burn and poison ticks and to
    /// extra damage.
    /// </summary>
    private int mElementalDamage;

    public override void SetBuffData(NiceData data)
    {
        mElementalDamage = (int)data["EL_DAMAGE"];
    }

    public override bool NeedToPlayEffect()
    {
        return true;
    }

    public override BUFFER_TYPE GetBufferType()
    {
        return BUFFER_TYPE.eBuffAbnormalState;
    }

    public override ABNORMAL_STATE GetAbnormalState()
    {
        // The state comes from the AB_STATE config column; Electric, Frozen, Dizziness and
        // Weakness override this with a fixed state.
        int stateId = (int)mConfig["AB_STATE"];
        return (ABNORMAL_STATE)stateId;
    }

    /// <summary>
    /// Lengthens the buff's life: AffectBuffer._OnTimeOver compares mStartTime + mKeepTime with the
    /// current time, so a pending timer waits out the added seconds instead of finishing.
    /// </summary>
    public void AddAffectTime(float addition)
    {
        mKeepTime += addition;
    }
    
    /// <summary>
    /// No resistance at this level; Burn, Electric and Poison scale by their immunity attribute,
    /// and other states pass the value through unchanged.
    /// </summary>
    public override float GetResistancesDamage(float originDamage)
    {
        return originDamage;
    }

    public float GetElementalEnhanceDamage()
    {
        return mElementalDamage;
    }

    public virtual float GetExtraDamage(float origin)
    {
        return origin;
    }

    /// <summary>
    /// Fixed value plus a percentage of origin, plus half the elemental bonus, then resistance.
    /// Example: fixed 10, percent 20, origin 100 and elemental 40 give 10 + 20 + 20 = 50 before
    /// resistance.
    /// </summary>
    protected float _GetExtraDamage(float origin)
    {
        float mFixedVal = GetConfigFixedAttrValue();
        float mPercentageVal = GetConfigPercentageAttrValue();

        float enhanceDamage = mFixedVal + origin * (mPercentageVal * 0.01f);
        enhanceDamage += GetElementalEnhanceDamage() * 0.5f;
        return GetResistancesDamage(enhanceDamage);
    }
}

public class ABStateBleed : AbnormalStateBuffer
{
    /// <summary>
    /// Attacker attack read from ATTACK; when positive, a quarter of it is added to each bleed
    /// tick.
    /// </summary>
    private float mAttackerAttck;
    
    public override void SetBuffData(NiceData data)
    {
        base.SetBuffData(data);
        mAttackerAttck = (float)data["ATTACK"];
    }
    
    public override bool _DoEvent()
    {
        //流血
        float value = GetAffectedValue();
        // Example: GetAffectedValue 70 and attack 80 give a shown tick of 70 + 20 = 90, truncated
        // to int for display.
        if (mAttackerAttck > 0f)
        {
            value += mAttackerAttck * 0.25f; 
        }
        // Character owners get the SELF_DAMAGE text style, and any other owner gets the DAMAGE
        // style.
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.BLEED);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.BLEED);
        }
        return base._DoEvent();
    }

    public override bool IsMultyApplyAffect()
    {
        return true;
    }

    public override bool ApplyAffect(object obj)
    {
        // Stops when the base refuses because the owner is missing or dead; the base has already
        // played the apply effect and counted the use.
        if (base.ApplyAffect(obj) == false)
            return false;
        if (mOwner == null || mOwner.IsDead())
            return false;
        //流血
        float value = GetAffectedValue();
        if (mAttackerAttck > 0f)
        {
            value += mAttackerAttck * 0.25f;
        }

        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.BLEED);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.BLEED);
        }
        return true;
    }
}

public class ABStateBurn : AbnormalStateBuffer
{
    public override bool _DoEvent()
    {
        float value = GetAffectedValue();
        value += GetElementalEnhanceDamage() * 0.5f;

        value = GetResistancesDamage(value);
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.BURN);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.BURN);
        }
        return base._DoEvent();
    }

    public override bool IsMultyApplyAffect()
    {
        return true;
    }

    /// <summary>
    /// A nonzero ATTR_FIRE_IMMUNITY cuts damage by that percentage, capped at 75%. Example: 30
    /// turns 100 into 70, and 120 is capped, giving 25. A negative value such as -20 passes through
    /// Min and raises 100 to 120.
    /// </summary>
    public override float GetResistancesDamage(float originDamage)
    {
        var owner  = mOwner;
        if (owner == null)
            return originDamage;

        BaseAttributeData attData = owner.GetAttributeData();
        float protection = attData.mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_FIRE_IMMUNITY];
        if (protection > 0 || protection < 0)
        {
            originDamage -= originDamage * Mathf.Min(0.75f, (float)protection * 0.01f);
        }
        return originDamage;
    }

    public override bool ApplyAffect(object obj)
    {
        if (base.ApplyAffect(obj) == false)
            return false;
        if (mOwner == null || mOwner.IsDead())
            return false;
        float value = GetAffectedValue();
        value += GetElementalEnhanceDamage() * 0.5f;

        value = GetResistancesDamage(value);
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.BURN);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.BURN);
        }
        return true;
    }
}

public class ABStateElectric : AbnormalStateBuffer
{
    public override bool _DoEvent()
    {
        mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.SHOCK);
        return base._DoEvent();
    }

    public override ABNORMAL_STATE GetAbnormalState()
    {
        return ABNORMAL_STATE.eABS_Electrified;
    }

    /// <summary>
    /// Returns without calling the base, so no apply effect plays and mUseCount does not grow;
    /// electric acts only through its shock text and its extra damage.
    /// </summary>
    public override bool ApplyAffect(object obj)
    {
        //麻痹
        return true;
    }

    public override float GetResistancesDamage(float originDamage)
    {
        var owner = mOwner;
        if (owner == null)
            return originDamage;

        BaseAttributeData attData = owner.GetAttributeData();
        float protection = attData.mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_LIGHT_IMMUNITY];
        if (protection > 0 || protection < 0)
        {
            originDamage -= originDamage * Mathf.Min(0.75f, (float)protection * 0.01f);
        }
        return originDamage;
    }

    /// <summary>
    /// Extra damage goes through _GetExtraDamage and is reduced by ATTR_LIGHT_IMMUNITY in the
    /// override below.
    /// </summary>
    public override float GetExtraDamage(float origin)
    {
        return _GetExtraDamage(origin);
    }
}

public class ABStateHold : AbnormalStateBuffer
{
    /// <summary>
    /// Guards repeated ApplyAffect calls so the original speed is saved only once, before it is set
    /// to 0.
    /// </summary>
    private bool mIsApplied = false;
    /// <summary>
    /// Animation speed before the hold, put back in _OnFinish.
    /// </summary>
    private float mLastSpeed = 0f;

    /// <summary>
    /// The three Hold overrides tell callers that AI, movement and animation stay paused while the
    /// state lasts.
    /// </summary>
    public override bool NeedPauseAI()
    {
        return true;
    }

    public override bool HoldMove()
    {
        return true;
    }

    public override bool HoldAnim()
    {
        return true;
    }

    public override bool ApplyAffect(object obj)
    {
        if (mIsApplied)
            return true;
        mIsApplied = true;
        base.ApplyAffect(obj);

        var owner = mOwner;
        
        if (owner != null && owner.mAnim != null)
        {
            mLastSpeed = owner.mAnim.GetSpeed();
            owner.mAnim.SetSpeed(0);
        }
        return true;
    }

    /// <summary>
    /// Restores the saved speed only if ApplyAffect really froze the animation, then clears the
    /// flag so the buffer can freeze again.
    /// </summary>
    public override bool _OnFinish()
    {
        if (mIsApplied)
        {
            var owner = mOwner;
            if (owner.mAnim != null)
            {
                owner.mAnim.SetSpeed(mLastSpeed);
            }
        }
        mIsApplied = false;
        return base._OnFinish();
    }
}

public class ABStateFrozen : ABStateHold
{
    public override bool _DoEvent()
    {
        mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.FROZEN);
        return base._DoEvent();
    }

    public override ABNORMAL_STATE GetAbnormalState()
    {
        return ABNORMAL_STATE.eABS_Frozen;
    }

    /// <summary>
    /// Tags the state with the frozen control-immunity flag; Dizziness returns the dizzy flag
    /// instead.
    /// </summary>
    public override CONTROL_IMMUNITY_ATTR_FLAG GetControlImmunityType()
    {
        return CONTROL_IMMUNITY_ATTR_FLAG.CONTROL_IMMUNITY_ATTR_FROZEN;
    }
}

public class ABStateDizziness : ABStateHold
{
    public override bool _DoEvent()
    {
        mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DIZZINESS);
        return base._DoEvent();
    }

    public override ABNORMAL_STATE GetAbnormalState()
    {
        return ABNORMAL_STATE.eABS_Dizziness;
    }

    public override CONTROL_IMMUNITY_ATTR_FLAG GetControlImmunityType()
    {
        return CONTROL_IMMUNITY_ATTR_FLAG.CONTROL_IMMUNITY_ATTR_DIZZI;
    }
}

public class ABStateWeakness : AbnormalStateBuffer
{
    public override bool _DoEvent()
    {
        mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.WEAKNESS);
        return base._DoEvent();
    }

    public override ABNORMAL_STATE GetAbnormalState()
    {
        return ABNORMAL_STATE.eABS_Weakness;
    }

    /// <summary>
    /// Like Electric, skips the base, so there is no apply effect and no use count.
    /// </summary>
    public override bool ApplyAffect(object obj)
    {
        return true;
    }

    /// <summary>
    /// Weakness keeps the pass-through resistance, so the extra damage from _GetExtraDamage is
    /// returned unreduced.
    /// </summary>
    public override float GetExtraDamage(float origin)
    {
        return _GetExtraDamage(origin);
    }
}

public class ABStatePoison : AbnormalStateBuffer
{
    public override bool _DoEvent()
    {
        float value = GetAffectedValue();
        value += GetElementalEnhanceDamage() * 0.5f;
        value = GetResistancesDamage(value);
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.POISON);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.POISON);
        }
        return base._DoEvent();
    }

    public override float GetResistancesDamage(float originDamage)
    {
        var owner = mOwner;
        if (owner == null)
            return originDamage;

        BaseAttributeData attData = owner.GetAttributeData();
        // Poison is reduced by ATTR_DARK_IMMUNITY, with the same nonzero test and 75% cap as burn.
        float protection = attData.mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_DARK_IMMUNITY];
        if (protection > 0 || protection < 0)
        {
            originDamage -= originDamage * Mathf.Min(0.75f, (float)protection * 0.01f);
        }
        return originDamage;
    }

    public override bool IsMultyApplyAffect()
    {
        return true;
    }

    public override bool ApplyAffect(object obj)
    {
        if (base.ApplyAffect(obj) == false)
            return false;
        if (mOwner == null || mOwner.IsDead())
            return false;
        //中毒
        float value = GetAffectedValue();
        value += GetElementalEnhanceDamage() * 0.5f;
        value = GetResistancesDamage(value); 
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.SELF_DAMAGE, PAOTEXT_HINT.POISON);
        }
        else
        {
            mOwner.ShowPaoPao(((int)value).ToString(), PAOTEXT_TYPE.DAMAGE, PAOTEXT_HINT.POISON);
        }
        return true;
    }
}
