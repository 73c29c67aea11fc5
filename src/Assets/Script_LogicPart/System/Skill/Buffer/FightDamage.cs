/*
 * Computes the damage of one skill hit from the attacker's and target's attributes, the skill
 * part's level-scaled values and the buffs on both sides. CalculateDamage runs fixed stages in
 * order: a miss roll, a head-kill roll whose chance the alters pile into mTotalDamage, the base
 * value, skill alters, defence, a critical roll, then damage alters, shields and a floor of 0.
 * PlainDamage repeats the miss, base, defence and critical steps from raw attribute records, with
 * no buffs. Every roll draws from the one generator passed in, so the order and count of draws
 * decide the outcome for a given seed.
 */
using UnityEngine;

/// <summary>
/// 技能打击的伤害计算: 用攻击者的随机数 (mRandom, 其状态随伤害发给服务器) 判定命中, 爆头和暴击,
/// 伤害 = 攻击 * 部件的伤害百分比 + 部件的固定伤害 (DAMAGE_PERCENT_1..3, DAMAGE_FIXED_1..3 按技能等级, 同 SingleSkillDatas)
/// + 忽略防御的攻击 - 防御 (减去穿透),
/// 技能伤害修改器 (SkillDamageAlter) 修改后, 双方身上的伤害修改器 (DamageAlter) 按阶段修改, 护盾最后吸收
/// </summary>
public class FightDamage
{
    static public DamageResult CalculateDamage(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        float hitDir, eAttackHint attackHint)
    {
        DamageResult damage = new DamageResult();
        damage.mAttackerId = attacker.GetID();
        // With no target the result carries only the attacker ID, and no random number is drawn.
        if (suffer == null)
        {
            return damage;
        }

        // 命中
        if (!skillPart.mNoMiss && IsMiss(attacker.mRandom, AttrOf(attacker), AttrOf(suffer)))
        {
            damage.mIsMiss = true;
            return damage;
        }

        // 爆头: 修改器累计触发几率
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eBeforeHit, attackHint);
        // eBeforeHit alters accumulate a percentage chance in mTotalDamage; for example 25 gives a
        // head kill when the roll is below 25. At 0 the && skips the draw.
        damage.mIsHeadKill = damage.mTotalDamage > 0 && Rand100(attacker.mRandom) < damage.mTotalDamage;
        // Reset because mTotalDamage held the head-kill chance, not damage.
        damage.mTotalDamage = 0;

        // The attack value comes from GetBaseAttr, while every other attribute is read through
        // AttrOf.
        float value = PartValue(skillPart.mConfig, skill.mSkillLevel, attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_ATT));
        foreach (AffectBuffer buffer in attacker.mAffectList)
        {
            SkillDamageAlter alter = buffer as SkillDamageAlter;
            // Only alters tied to this skill's config ID apply, in buffer order, and each one
            // scales the previous result.
            if (alter != null && !alter.GetFinished() && alter.HaveAffect(skill.mConfigId, false))
            {
                value = alter.GetAffectedDamageValue(value);
            }
        }
        // Defence is applied after the skill alters, so those alters scale only the part value,
        // not the ignore-defence attack.
        value = DefendedValue(value, AttrOf(attacker), AttrOf(suffer));

        // 暴击
        if (!skillPart.mNoCritical && IsCritical(attacker.mRandom, AttrOf(attacker), AttrOf(suffer)))
        {
            damage.mIsCritical = true;
            // Example: 480 with ATTR_CRIT_PERCENT 20 gives 480 * 1.7 = 816.
            value *= CriticalScale(AttrOf(attacker));
        }

        // The value is truncated toward zero, and the three damage fields start out equal.
        damage.mOriginTotalDamage = (int)value;
        damage.mActualOriginTotalDamage = damage.mOriginTotalDamage;
        damage.mTotalDamage = damage.mOriginTotalDamage;

        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eInAttackValue, attackHint);
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterAttackValue, attackHint);
        // Extra damage from the alters is added before the shields, so shields absorb it as well.
        damage.mTotalDamage += damage.mExtraDamage;

        // 护盾
        foreach (AffectBuffer buffer in suffer.mAffectList.ToArray())
        {
            ShieldBuff shield = buffer as ShieldBuff;
            // Once the damage reaches 0, the remaining shields are not called.
            if (shield != null && !shield.GetFinished() && damage.mTotalDamage > 0)
            {
                shield.Affect(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterAnti, attackHint);
            }
        }
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterShield, attackHint);

        // Alters and shields can drive the total below zero, so it is floored at 0.
        if (damage.mTotalDamage < 0)
        {
            damage.mTotalDamage = 0;
        }
        return damage;
    }

    static private void AffectAlters(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint)
    {
        // The attacker's buffs run before the target's at each stage.
        foreach (ActiveObject obj in new ActiveObject[] { attacker, suffer })
        {
            foreach (AffectBuffer buffer in obj.mAffectList.ToArray())
            {
                DamageAlter alter = buffer as DamageAlter;
                if (alter != null && !alter.GetFinished() && alter.HaveAffect(affectType))
                {
                    alter.Affect(attacker, suffer, skill, skillPart, damage, affectType, attackHint);
                }
            }
            // When an object hits itself, the loop stops after the first pass so its buffs are not
            // applied twice.
            if (suffer == attacker)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 没有增益和护盾时一次打击的伤害, 0 为未命中: 服务器按同一规则结算客户端发来的打击 (攻击者当时的随机数种子随伤害发来),
    /// 属性按 CHAR_ATTR_INDEX 取
    /// </summary>
    static public int PlainDamage(DataTable.DataRecord attackerAttr, DataTable.DataRecord sufferAttr, DataTable.DataRecord partConfig,
        int skillLevel, SimpleRNG.SimpleRNGCore random)
    {
        // The part's NO_MISS flag skips the roll, as mNoMiss does in CalculateDamage.
        if (!(bool)partConfig["NO_MISS"] && IsMiss(random, attackerAttr, sufferAttr))
        {
            return 0;
        }
        // Same base and defence steps as CalculateDamage, but without skill alters or the
        // head-kill roll.
        float value = DefendedValue(PartValue(partConfig, skillLevel, Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_ATT)), attackerAttr, sufferAttr);
        if (!(bool)partConfig["NO_CRITICAL"] && IsCritical(random, attackerAttr, sufferAttr))
        {
            value *= CriticalScale(attackerAttr);
        }
        // Before truncation a hit is at least 1, because DefendedValue floors at 1.
        return (int)value;
    }

    // 部件每次打击的伤害: 百分比和固定值都是技能等级的二次式
    static private float PartValue(DataTable.DataRecord partConfig, int skillLevel, int attack)
    {
        // Levels of 0 or below count as 1.
        int level = Mathf.Max(1, skillLevel);
        float damagePercent = (float)partConfig["DAMAGE_PERCENT_1"] * level * level
            + (float)partConfig["DAMAGE_PERCENT_2"] * level + (float)partConfig["DAMAGE_PERCENT_3"];
        float damageFixed = (float)partConfig["DAMAGE_FIXED_1"] * level * level
            + (float)partConfig["DAMAGE_FIXED_2"] * level + (float)partConfig["DAMAGE_FIXED_3"];
        // Example: percent coefficients 0, 10, 100 at level 2 give 120%, and fixed coefficients 0,
        // 5, 20 give 30, so attack 500 gives 500 * 1.2 + 30 = 630.
        return attack * damagePercent * 0.01f + damageFixed;
    }

    static private bool IsMiss(SimpleRNG.SimpleRNGCore random, DataTable.DataRecord attackerAttr, DataTable.DataRecord sufferAttr)
    {
        // Example: hit 20 against miss 50 gives 100 + 20 - 50 = 70, which the clamp keeps within
        // 10 to 100.
        int hitRate = Mathf.Clamp(100 + Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_HIT) - Attr(sufferAttr, CHAR_ATTR_INDEX.ATTR_MISS), 10, 100);
        // Rand100 returns 0 to 99, so a rate of 70 misses on 30 of 100 rolls, a rate of 100 never
        // misses, and a rate of 10 misses on 90.
        return Rand100(random) >= hitRate;
    }

    static private float DefendedValue(float value, DataTable.DataRecord attackerAttr, DataTable.DataRecord sufferAttr)
    {
        value += Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_IGNORE_DEF_ATT);
        // Example: 630 + 50 ignore-defence attack = 680, then defence 300 minus penetration 100
        // removes 200, leaving 480. Penetration above defence removes nothing.
        value -= Mathf.Max(0, Attr(sufferAttr, CHAR_ATTR_INDEX.ATTR_DEF) - Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_PENETRATE));
        // The result is floored at 1.
        return Mathf.Max(1f, value);
    }

    static private bool IsCritical(SimpleRNG.SimpleRNGCore random, DataTable.DataRecord attackerAttr, DataTable.DataRecord sufferAttr)
    {
        int critRate = Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_CRIT) - Attr(sufferAttr, CHAR_ATTR_INDEX.ATTR_CRIT_IMMUNITY);
        // Example: crit 30 against immunity 10 gives a critical on rolls below 20. A rate of 0 or
        // less never draws.
        return critRate > 0 && Rand100(random) < critRate;
    }

    static private float CriticalScale(DataTable.DataRecord attackerAttr)
    {
        // The base multiplier is 1.5, plus 0.01 for each point of ATTR_CRIT_PERCENT.
        return 1.5f + Attr(attackerAttr, CHAR_ATTR_INDEX.ATTR_CRIT_PERCENT) * 0.01f;
    }

    static private DataTable.DataRecord AttrOf(ActiveObject obj)
    {
        // Null when the object has no attribute data, and Attr then reads 0 for every attribute.
        return obj.mAttributeData == null ? null : obj.mAttributeData.mBaseAttr;
    }

    static private int Attr(DataTable.DataRecord attr, CHAR_ATTR_INDEX index)
    {
        // The record's column index equals the CHAR_ATTR_INDEX value.
        return attr == null ? 0 : (int)attr[(int)index];
    }

    static private int Rand100(SimpleRNG.SimpleRNGCore random)
    {
        // The remainder of the next uint, from 0 to 99.
        return (int)(random.GetUint() % 100);
    }
}
