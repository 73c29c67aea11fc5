/*
 * Holds the combat buffs and damage alterations. Each damage alter names the stage it runs in
 * through HaveAffect (eInAttackValue, eAfterAnti or eAfterShield). Its Affect then adds to fields
 * of the shared DamageResult and does not change health itself. The shield runs at eAfterAnti and
 * moves damage out of mTotalDamage into mCompensate. The heal and rebound alters run at
 * eAfterShield and add mCompensate back, so they still count what the shield absorbed. SkillAlter
 * subclasses read their config in _DoEvent and offer hooks that change a matching skill's
 * cooldown, range or damage. The model buffs change the owner's model or scale and undo that in
 * _OnFinish.
 */
using UnityEngine;

//HP 小于xx%的时候 所有伤害附带化
public class TargetHpAlter : DamageAlter
{
  public TargetHpAlter()
    : base()
  {
  }

  /// <summary>
  /// Acts only while the attack value is computed, so the bonus joins mExtraDamage before later
  /// stages such as the shield see the damage.
  /// </summary>
  public override bool HaveAffect(eAlterAffectType affectType)
  {
    return affectType == eAlterAffectType.eInAttackValue;
  }

  /// <summary>
  /// Scales the bonus by the target's missing health; PARAM_1 picks the mode, and any value other
  /// than 0 or 1 adds nothing.
  /// </summary>
  public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    // Health as a whole percentage of max, truncated, then clamped to 0..100 so overheal or
    // negative health cannot push the step count out of range.
    int hp = (int)(suffer.GetHp() * 100 / suffer.GetMaxHp());
    if (hp < 0)
      hp = 0;
    if (hp > 100)
      hp = 100;

    int sizeRelated = (int)mConfig["PARAM_1"];
    int percent = (int)mConfig["TARGET_HP_PERCENT"];

    // Threshold mode: the bonus applies only when health is strictly below TARGET_HP_PERCENT, e.g.
    // 30 against a target at 30% gives nothing, at 29% it applies.
    if (sizeRelated == 0)
    {
      if (percent > hp)
      {
        float fixedAttrValue = GetConfigFixedAttrValue();
        float percentageAttrValue = GetConfigPercentageAttrValue();

        int add = (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));

        // Bonus is fixed plus a percentage of the original damage, truncated; e.g. fixed 50,
        // percentage 20, origin 1000 gives 50 + 200 = 250.
        damage.mExtraDamage += (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));
      }
    }
    else if (sizeRelated == 1)
    {
      // Stepped mode: one step per TARGET_HP_PERCENT points of missing health, by integer
      // division; e.g. health 35% with percent 10 gives 65 / 10 = 6 steps.
      int count = (100 - hp) / percent;
      if (count > 0)
      {
        float percentageAttrValue = GetConfigPercentageAttrValue();

        // The fixed value is ignored here; e.g. origin 1000, percentage 5, 6 steps gives 1000 *
        // 0.3 = 300 extra.
        int add = (int)(damage.mOriginTotalDamage * (percentageAttrValue * count * 0.01f));
        damage.mExtraDamage += add;
      }
    }
  }
};

//HP 小于xx%的时候 所有伤害附带化
public class SelfHpDamageAlter : DamageAlter
{
  public SelfHpDamageAlter()
    : base()
  {
  }

  public override bool HaveAffect(eAlterAffectType affectType)
  {
    return affectType == eAlterAffectType.eInAttackValue;
  }

  /// <summary>
  /// Same two modes as TargetHpAlter, but measured on the attacker's health, so the bonus grows as
  /// the attacker is hurt rather than the target.
  /// </summary>
  public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    int hp = (int)(attacker.GetHp() * 100 / attacker.GetMaxHp());
    if (hp < 0)
      hp = 0;
    if (hp > 100)
      hp = 100;

    int sizeRelated = (int)mConfig["PARAM_1"];
    int percent = (int)mConfig["TARGET_HP_PERCENT"];

    if (sizeRelated == 0)
    {
      if (percent > hp)
      {
        float fixedAttrValue = GetConfigFixedAttrValue();
        float percentageAttrValue = GetConfigPercentageAttrValue();

        int add = (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));

        damage.mExtraDamage += (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));
      }
    }
    else if (sizeRelated == 1)
    {
      int count = (100 - hp) / percent;
      if (count > 0)
      {
        float percentageAttrValue = GetConfigPercentageAttrValue();

        int add = (int)(damage.mOriginTotalDamage * (percentageAttrValue * count * 0.01f));
        damage.mExtraDamage += add;
      }
    }
  }
}; //WeaknessABStateAlter

//AB状态弱化
public class WeaknessABStateAlter : AbnormalStateAlter
{
  public WeaknessABStateAlter()
    : base()
  {
  }

  /// <summary>
  /// Only reports its stage; the effect itself comes from AbnormalStateAlter.
  /// </summary>
  public override bool HaveAffect(eAlterAffectType affectType)
  {
    return affectType == eAlterAffectType.eInAttackValue;
  }
};

//攻击时变化
public class AttackHintAlter : DamageAlter
{
  public AttackHintAlter()
    : base()
  {
  }

  public override bool HaveAffect(eAlterAffectType affectType)
  {
    return affectType == eAlterAffectType.eInAttackValue;
  }

  /// <summary>
  /// Adds damage only for hits with the eFloat hint; other hints return before any config is read.
  /// </summary>
  public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    if (attackHint != eAttackHint.eFloat)
      return;

    float fixedAttrValue = GetConfigFixedAttrValue();
    float percentageAttrValue = GetConfigPercentageAttrValue();

    // e.g. fixed 10, percentage 50, origin 200 gives 110, which the warning below logs.
    int add = (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));

    damage.mExtraDamage += (int)(fixedAttrValue + damage.mOriginTotalDamage * (percentageAttrValue * 0.01f));

    EditorLOG.logWarn(string.Format("Attack hint attack {0} added ", add));
  }
} //ShieldBuff

//护盾
public class ShieldBuff : AffectBuffer
{
  /// <summary>
  /// Remaining absorb capacity; it is valid only after GetLeftHp has filled it from the fixed
  /// config value.
  /// </summary>
  private int mTotalGuardLeft;
  private bool mIsInited;

  public ShieldBuff()
    : base()
  {
  }

  public override bool DoEvent()
  {
    // The floating text is suppressed in silent mode, but base.DoEvent runs in both cases.
    if (!mOwner.mIsInSilentMode)
      mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.SHIELD);
    return base.DoEvent();
  }

  public override bool NeedToPlayEffect()
  {
    return true;
  }

  public override bool ApplyAffect(object obj)
  {
    // A dead owner gets no shield effect and the apply reports failure.
    if (mOwner.IsDead())
      return false;
    if (NeedToPlayEffect())
      PlayApplyEffect();
    return true;
  }

  public override bool HaveAffect(eAlterAffectType affectType)
  {
    // Runs after the defence stage, so it absorbs the already-reduced damage.
    return affectType == eAlterAffectType.eAfterAnti;
  }

  /// <summary>
  /// Absorbs extra damage first, then original damage. Each absorbed amount moves from mTotalDamage
  /// into mCompensate. Example: capacity 100, total 150, original 120: extra 30 is absorbed
  /// (capacity 70), then 70 of the original, leaving 50 damage, compensate 100, and the shield
  /// finishes.
  /// </summary>
  public void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    //自己打自己 不用护盾
    if (mOwner.GetID() == damage.mAttackerId)
      return;

    //检查边界
    if (GetLeftHp() <= 0)
    {
      Finish();
      return;
    }

    int currGuard = 0;
    int currTotal = 0;

    //附加伤害不免疫的
    int extraDamage = damage.mTotalDamage - damage.mActualOriginTotalDamage;
    if (extraDamage > 0)
    {
      currGuard = extraDamage;
      if (currGuard > mTotalGuardLeft)
        currGuard = mTotalGuardLeft;

      damage.mCompensate += currGuard;
      mTotalGuardLeft -= currGuard;
      damage.mTotalDamage -= currGuard;
      currTotal += currGuard;
    }

    // If the extra damage used up the shield, the original damage is left unabsorbed.
    if (mTotalGuardLeft <= 0)
    {
      Finish();
      return;
    }

    // The original part is capped by what remains of the shield.
    currGuard = damage.mActualOriginTotalDamage;
    if (currGuard > mTotalGuardLeft)
      currGuard = mTotalGuardLeft;

    damage.mCompensate += currGuard;
    mTotalGuardLeft -= currGuard;
    damage.mTotalDamage -= currGuard;
    currTotal += currGuard;

    if (GetLeftHp() <= 0)
      Finish();

    EditorLOG.log(string.Format("Shield guard {0} for {1}", currTotal, mOwner.GetID()));
  }

  public override bool _OnFinish()
  {
    return base._OnFinish();
  }

  /// <summary>
  /// Lazily sets the capacity from the fixed config value on first call and then returns the
  /// running remainder, which Affect decrements.
  /// </summary>
  public int GetLeftHp()
  {
    if (!mIsInited)
    {
      mTotalGuardLeft = (int)GetConfigFixedAttrValue();
      mIsInited = true;
    }
    return mTotalGuardLeft;
  }
}; //SelfHpAlter

//减免了伤害后恢复
public class SelfHpAlter : DamageAlter
{
  public SelfHpAlter()
    : base()
  {
  }

  public override bool HaveAffect(eAlterAffectType affectType)
  {
    // Runs after the shield so mCompensate already holds the absorbed amount.
    return affectType == eAlterAffectType.eAfterShield;
  }

  public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    float fixedAttrValue = GetConfigFixedAttrValue();
    float percentageAttrValue = GetConfigPercentageAttrValue();

    // Damage basis is the dealt damage capped at the original, plus what the shield absorbed; e.g.
    // total 50, original 120, compensate 100 gives 150.
    int total = (damage.mTotalDamage > damage.mActualOriginTotalDamage ? damage.mActualOriginTotalDamage : damage.mTotalDamage) + damage.mCompensate;
    // e.g. basis 150, percentage 10, fixed 0 heals 15, accumulated in mSelfHpAlter for later use.
    int heal = (int)(fixedAttrValue + total * (percentageAttrValue * 0.01f));

    damage.mSelfHpAlter += heal;
  }
}; //AttackRebound

//反弹攻击
public class AttackRebound : DamageAlter
{
  public AttackRebound()
    : base()
  {
  }

  public override bool HaveAffect(eAlterAffectType affectType)
  {
    return affectType == eAlterAffectType.eAfterShield;
  }

  /// <summary>
  /// Same basis as SelfHpAlter, but the result is accumulated as damage in mSelfDamage;
  /// self-inflicted hits are skipped.
  /// </summary>
  public override void Affect(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart, DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint = eAttackHint.eNormal)
  {
    //自己打自己 不用反弹
    if (mOwner.GetID() == damage.mAttackerId)
      return;

    float fixedAttrValue = GetConfigFixedAttrValue();
    float percentageAttrValue = GetConfigPercentageAttrValue();

    int total = (damage.mTotalDamage > damage.mActualOriginTotalDamage ? damage.mActualOriginTotalDamage : damage.mTotalDamage) + damage.mCompensate;
    int rebound = (int)(fixedAttrValue + total * (percentageAttrValue * 0.01f));

    damage.mSelfDamage += rebound;
  }
};

//无敌buff
public class WuDiAffectBuff : AffectBuffer
{
  public WuDiAffectBuff()
    : base()
  {
  }
};

public class SuperArmorAffectBuff : AffectBuffer
{
  public SuperArmorAffectBuff()
    : base()
  {
  }

  /// <summary>
  /// Starts super armour on the owner before the base event runs; the floating text is skipped in
  /// silent mode.
  /// </summary>
  public override bool DoEvent()
  {
    if (!mOwner.mIsInSilentMode)
      mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.SUPERARMOR);
    mOwner.OnStartSuperArmor();
    return base.DoEvent();
  }
};

//BufferSkillAlter
public class SkillAlter : AffectBuffer
{
  /// <summary>
  /// Filled from config in _DoEvent; HaveAffect and the value hooks read these.
  /// </summary>
  protected int mSkillId;
  protected int mSkillGroupId;
  protected float mFixedValue;
  protected float mPercentage;
  protected bool mIsPassive;

  public SkillAlter()
    : base()
  {
  }

  public override bool _DoEvent()
  {
    bool ret = base._DoEvent();

    // Values are read after base._DoEvent so the base setup has already run.
    mSkillId = (int)mConfig["TRIGGER_SKILL"];
    mFixedValue = GetConfigFixedAttrValue();
    mPercentage = GetConfigPercentageAttrValue();
    mIsPassive = (bool)mConfig["IS_ANTI"];

    // The group is set only when the trigger skill exists in the skill table; otherwise
    // mSkillGroupId keeps its previous value (0 on a fresh object), which disables group matching.
    DataTable.DataRecord record = DataCenter.mSkillConfigTable.GetRecord(mSkillId);
    if (record != null)
      mSkillGroupId = (int)record["SKILL_GROUP"];

    return ret;
  }

  public override BUFFER_TYPE GetBufferType()
  {
    return BUFFER_TYPE.eBuffSkillAlter;
  }

  /// <summary>
  /// Matching order: the passive flag must agree; a negative TRIGGER_SKILL matches every skill;
  /// then an exact id; then the same SKILL_GROUP, but only when this alter has a nonzero group.
  /// </summary>
  public virtual bool HaveAffect(int skillId, bool isPassive = false)
  {
    if (mIsPassive != isPassive)
      return false;

    if (mSkillId < 0 || mSkillId == skillId)
      return true;

    if (mSkillGroupId == 0)
      return false;

    DataTable.DataRecord skillLearnRecord = DataCenter.mSkillConfigTable.GetRecord(skillId);
    if (skillLearnRecord == null)
      return false;

    int skillGroup = (int)skillLearnRecord["SKILL_GROUP"];

    return skillGroup == mSkillGroupId;
  }

  /// <summary>
  /// The base hooks return the value unchanged; each subclass overrides only the hook it changes.
  /// </summary>
  public virtual float GetAffectedCDValue(float originCD)
  {
    return originCD;
  }

  public virtual float GetAffectedAttackDistanceValue(float originValue)
  {
    return originValue;
  }

  public virtual float GetAffectedDamageValue(float originValue)
  {
    return originValue;
  }
};

//SkillCDAlter
public class SkillCDAlter : SkillAlter
{
  public SkillCDAlter() : base()
  {
  }

  /// <summary>
  /// A nonzero percentage takes priority over the fixed value. One decimal is shown only when the
  /// tenths digit is nonzero; e.g. 12.5 gives "CD: +12.5%", 10 gives "CD: +10%".
  /// </summary>
  public override string GetMainAttrDesc(ActiveObject actObj = null)
  {
    float fixedAttrValue = GetConfigFixedAttrValue();
    float percentageAttrValue = GetConfigPercentageAttrValue();

    string desc = string.Empty;
    if (percentageAttrValue > 0)
    {
      if ((int)(percentageAttrValue * 10.0f) % 10 > 0)
        desc = string.Format("CD: +{0:0.0}%", percentageAttrValue);
      else
        desc = string.Format("CD: +{0}%", percentageAttrValue);
    }
    else if (percentageAttrValue < 0)
    {
      // Multiplying by -10 keeps the remainder positive for negative values, so -7.5 shows as "CD:
      // -7.5%".
      if ((int)(percentageAttrValue * -10.0f) % 10 > 0)
        desc = string.Format("CD: {0:0.0}%", percentageAttrValue);
      else
        desc = string.Format("CD: {0}%", percentageAttrValue);
    }
    else if (fixedAttrValue > 0)
    {
      if ((int)(fixedAttrValue * 10.0f) % 10 > 0)
        desc = string.Format("CD:+{0:0.0}", fixedAttrValue);
      else
        desc = string.Format("CD:+{0}", fixedAttrValue);
    }
    else if (fixedAttrValue < 0)
    {
      if ((int)(fixedAttrValue * -10.0f) % 10 > 0)
        desc = string.Format("CD:{0:0.0}", fixedAttrValue);
      else
        desc = string.Format("CD:{0}", fixedAttrValue);
    }
    return desc;
  }

  public override float GetAffectedCDValue(float originCD)
  {
    // Fixed and percentage both apply; e.g. origin 10, fixed -1, percentage -20 gives 10 - 1 - 2 =
    // 7.
    float currCD = originCD + mFixedValue + (originCD * mPercentage * 0.01f);
    return currCD;
  }
} //SkillAttackeDistAlter

public class SkillAttackeDistAlter : SkillAlter
{
  public SkillAttackeDistAlter() : base()
  {
  }

  public override float GetAffectedAttackDistanceValue(float originValue)
  {
    // Same formula as the cooldown hook; e.g. range 100, fixed 20, percentage 10 gives 130.
    return originValue + mFixedValue + (originValue * mPercentage * 0.01f);
  }
} //SkillDamageAlter

public class SkillDamageAlter : SkillAlter
{
  public SkillDamageAlter() : base()
  {
  }

  public override float GetAffectedDamageValue(float originValue)
  {
    // e.g. damage 200, fixed 0, percentage 25 gives 250.
    return originValue + mFixedValue + (originValue * mPercentage * 0.01f);
  }
}; //BufferKeepTimeAlter

public class BufferKeepTimeAlter : SkillAlter
{
  public BufferKeepTimeAlter()
    : base()
  {
  }
};

//增减AB状态保持时间
public class ABStateKeepTimeAlter : BufferKeepTimeAlter
{
  public ABStateKeepTimeAlter()
    : base()
  {
  }
};

public class ModleSclaBuff : AffectBuffer
{
  /// <summary>
  /// Scale factor as a fraction, e.g. 150% gives 1.5; read back from the list when a later buff
  /// finishes.
  /// </summary>
  private float mShiftedScale;

  public ModleSclaBuff()
    : base()
  {
  }

  public override bool ApplyAffect(object obj)
  {
    float percentageAttrValue = GetConfigPercentageAttrValue();
    // A zero or negative percentage registers nothing and changes no scale, yet the apply still
    // reports success.
    if (percentageAttrValue > 0.0f)
    {
      mShiftedScale = percentageAttrValue * 0.01f;
      mOwner.mModelScale.mAllScaleBuffers.Add(this);

      if (!mOwner.mIsInSilentMode)
      {
        // Above 100 shows enlarge, below shows dwindle, and exactly 100 shows no text.
        if (percentageAttrValue > 100)
          mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.ENLARGE);
        else if (percentageAttrValue < 100)
          mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.DWINDLE);
      }
      // The newest buff's scale always replaces the current one.
      mOwner.mModelScale.ShiftScale(mShiftedScale);
    }
    return true;
  }

  /// <summary>
  /// Works like a stack: after removing itself, the last buff still in the list has its scale
  /// reapplied if it is unfinished; an empty list restores the original scale.
  /// </summary>
  public override bool _OnFinish()
  {
    mOwner.mModelScale.mAllScaleBuffers.Remove(this);
    if (mOwner.mModelScale.mAllScaleBuffers.Count > 0)
    {
      ModleSclaBuff buff = mOwner.mModelScale.mAllScaleBuffers[mOwner.mModelScale.mAllScaleBuffers.Count - 1];
      if (!buff.GetFinished())
        mOwner.mModelScale.ShiftScale(buff.mShiftedScale);
    }
    else
    {
      mOwner.mModelScale.RestoreShift();
    }
    return base._OnFinish();
  }
} //CampChangeBuff

//阵营转化
public class CampChangeBuff : AffectBuffer
{
  public CampChangeBuff() : base()
  {
  }

  /// <summary>
  /// Bosses and elite monsters finish at once and skip base._DoEvent, so the camp change never
  /// reaches them; the event still reports success.
  /// </summary>
  public override bool _DoEvent()
  {
    if (mOwner.GetObjectType() == OBJECT_TYPE.eMONSTER_BOSS)
    {
      Finish();
      return true;
    }

    GameMonster mon = mOwner as GameMonster;
    if (mon != null && mon.IsEliteMonster())
    {
      Finish();
      return true;
    }

    return base._DoEvent();
  }
} //EliteGlory

//精英荣耀
public class EliteGlory : AffectBuffer
{
  public EliteGlory()
    : base()
  {
  }

  public override bool NeedToPlayEffect()
  {
    return true;
  }

  public override bool _DoEvent()
  {
    return base._DoEvent();
  }

  public override bool ApplyAffect(object obj)
  {
    // Same pattern as the shield: a dead owner fails the apply, otherwise the effect is played.
    if (mOwner.IsDead())
      return false;
    if (NeedToPlayEffect())
      PlayApplyEffect();
    return true;
  }

  public override bool _OnFinish()
  {
    return base._OnFinish();
  }
};

//修改光翼模型
internal class ChangeModelBuffer : AffectBuffer
{
  /// <summary>
  /// Duration taken from the buff data; a positive value shows a countdown slider.
  /// </summary>
  private float mLeftTime;
  /// <summary>
  /// Id returned when the slider is shown, used by _OnFinish to hide the same slider.
  /// </summary>
  private int mSliderID;

  public ChangeModelBuffer()
    : base()
  {
  }

  public override BUFFER_TYPE GetBufferType()
  {
    return BUFFER_TYPE.eBuffChangeModel;
  }

  public override void SetBuffData(NiceData data)
  {
    base.SetBuffData(data);
    mLeftTime = (float)data["LEFT_TIME"];
  }

  public override bool _DoEvent()
  {
    if (!mOwner.mIsInSilentMode)
      mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.TRANSFORM);
    return base._DoEvent();
  }

  public override bool ApplyAffect(object obj)
  {
    // Nothing below runs if the base apply fails.
    if (!base.ApplyAffect(obj))
      return false;

    // The current animation and loop flag are captured before the model is replaced so they can be
    // replayed on the new model.
    string curAnim = mOwner.GetCurrentAnimName();
    bool isLoop = mOwner.mAnim.IsLoop();

    int transformModel = (int)mConfig["CHANGE_MODEL"];
    if (transformModel > 0)
    {
      // A running skill is finished and the AI stopped before the model swap.
      if (mOwner.mCurrentAI != null && mOwner.mCurrentAI is Skill)
        mOwner.mCurrentAI.Finish();
      mOwner.StopAI();

      mOwner.CloseModelEffect(true);
      if (mOwner.CreateMainObject(transformModel))
        mOwner.OnInitModelObject();

      float newScale = (float)mConfig["CHANGE_SCALE"];
      // A CHANGE_SCALE below 0.001 falls back to a scale of 30.
      if (newScale < 0.001f)
        newScale = 30f;
      mOwner.SetScale(newScale);

      if (mOwner is Character)
          mOwner.ChangeColor(new Color(1F, 1F, 0F));
    }

    mOwner.ImmPlayAnim(curAnim, isLoop);

    RoleObject role = mOwner as RoleObject;
    if (role != null)
    {
      // Restricts the role to CHANGE_SKILL; for a Character the battle window slots are refreshed
      // to show it.
      role.mLimitationSkill = (int)mConfig["CHANGE_SKILL"];

      if ((role as Character) != null)
      {
        CommonBattleWindow window = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (window != null)
          window.RefreshSkillSlots();
      }
    }

    if (mLeftTime > 0.0f)
    {
      ActiveObject owner = mOwner as ActiveObject;
      if (owner != null)
        mSliderID = owner.ShowLittleTimeSlide(mLeftTime);
    }

    return true;
  }

  /// <summary>
  /// Undoes the apply. It hides the slider, clears the skill restriction and ends the effect. It
  /// stops any running skill, then rebuilds the model from the owner's level and its SCALE config,
  /// which is applied only above 0.00001. Last it replays the captured animation and waits for an
  /// update.
  /// </summary>
  public override bool _OnFinish()
  {
    base._OnFinish();

    if (mLeftTime > 0.0f)
    {
      ActiveObject owner = mOwner as ActiveObject;
      if (owner != null)
        owner.HideLittleTimeSlide(mSliderID);
    }

    RoleObject role = mOwner as RoleObject;
    if (role != null)
    {
      role.mLimitationSkill = 0;

      if ((role as Character) != null)
      {
        CommonBattleWindow window = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (window != null)
          window.RefreshSkillSlots();
      }
    }

    if (mEffect != null)
      mEffect.Finish();
    string curAnim = mOwner.GetCurrentAnimName();
    bool isLoop = mOwner.mAnim.IsLoop();
    if (mOwner.mCurrentAI != null && mOwner.mCurrentAI is Skill)
      mOwner.mCurrentAI.Finish();
    mOwner.StopAI();

    //Reset模型为最高级的装备模型
    mOwner.CloseModelEffect(true);
    mOwner.InitClearModel();
    mOwner.InitLevel(mOwner.GetLevel());
    float modelScale = (float)mOwner.GetConfig("SCALE");
    if (modelScale > 0.00001f)
      mOwner.SetScale(modelScale);
    mOwner.OnInitModelObject();

    mOwner.StartChangeModelAllPart();

    mOwner.ImmPlayAnim(curAnim, isLoop);

    mOwner.PlayExpression(100);
    Logic.EventCenter.WaitUpdate(this, "UpdatePlayAnim");

    return true;
  }
}

//Buffer模型变化
internal class TransformBuffer : AffectBuffer
{
  private float mLeftTime;
  private int mSliderID;

  public TransformBuffer()
    : base()
  {
  }

  public override void SetBuffData(NiceData data)
  {
    base.SetBuffData(data);
    mLeftTime = (float)data["LEFT_TIME"];
  }

  public override bool _DoEvent()
  {
    if (!mOwner.mIsInSilentMode)
      mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.TRANSFORM);
    return base._DoEvent();
  }

  /// <summary>
  /// Unlike ChangeModelBuffer, this clears the skill restriction to 0 rather than setting one, then
  /// refreshes a Character's skill slots.
  /// </summary>
  public override void Apply()
  {
    base.Apply();

    if (mLeftTime > 0.0f)
    {
      ActiveObject owner = mOwner as ActiveObject;
      if (owner != null)
        mSliderID = owner.ShowLittleTimeSlide(mLeftTime);
    }

    RoleObject role = mOwner as RoleObject;
    if (role != null)
    {
      role.mLimitationSkill = 0;

      if ((role as Character) != null)
      {
        CommonBattleWindow window = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (window != null)
          window.RefreshSkillSlots();
      }
    }
  }

  /// <summary>
  /// Same cleanup as the apply: hide the slider if it was shown, clear the restriction and refresh
  /// the slots.
  /// </summary>
  public override bool _OnFinish()
  {
    bool ret = base._OnFinish();

    if (mLeftTime > 0.0f)
    {
      ActiveObject owner = mOwner as ActiveObject;
      if (owner != null)
        owner.HideLittleTimeSlide(mSliderID);
    }

    RoleObject role = mOwner as RoleObject;
    if (role != null)
    {
      role.mLimitationSkill = 0;

      if ((role as Character) != null)
      {
        CommonBattleWindow window = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (window != null)
          window.RefreshSkillSlots();
      }
    }

    return ret;
  }
}; //DummyAffectBuffer

public class DummyAffectBuffer : AffectBuffer
{
  public DummyAffectBuffer()
    : base()
  {
  }

  /// <summary>
  /// Unless the buff only shows an effect, it finishes at once without running the base event, and
  /// still reports success.
  /// </summary>
  public override bool DoEvent()
  {
    if (mIsJustShowEffect)
      return base.DoEvent();

    Finish();

    return true;
  }

  public override bool NeedToPlayEffect()
  {
    return false;
  }
}; //BufferTriggerBuffer

//Buffer触发
public class BufferTriggerBuffer : DummyAffectBuffer
{
  public BufferTriggerBuffer()
    : base()
  {
  }

  public override BUFFER_TYPE GetBufferType()
  {
    // Only the reported type tag differs from DummyAffectBuffer.
    return BUFFER_TYPE.eBuffTrigger;
  }
}; //SkillTriggerBuffer

//技能触发
public class SkillTriggerBuffer : DummyAffectBuffer
{
  public SkillTriggerBuffer()
    : base()
  {
  }

  public override BUFFER_TYPE GetBufferType()
  {
    return BUFFER_TYPE.eBuffTrigger;
  }
}; //ControlImmunity

//免疫控制
public class ControlImmunity : DummyAffectBuffer
{
  public ControlImmunity()
    : base()
  {
  }

  public override BUFFER_TYPE GetBufferType()
  {
    // Reported as an attribute buff while keeping DummyAffectBuffer's immediate finish.
    return BUFFER_TYPE.eBuffAttribute;
  }
};
