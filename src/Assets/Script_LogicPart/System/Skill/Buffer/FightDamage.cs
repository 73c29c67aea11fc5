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
        if (suffer == null)
        {
            return damage;
        }

        // 命中
        if (!skillPart.mNoMiss)
        {
            int hitRate = Mathf.Clamp(100 + attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_HIT) - suffer.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_MISS), 10, 100);
            if (Rand100(attacker) >= hitRate)
            {
                damage.mIsMiss = true;
                return damage;
            }
        }

        // 爆头: 修改器累计触发几率
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eBeforeHit, attackHint);
        damage.mIsHeadKill = damage.mTotalDamage > 0 && Rand100(attacker) < damage.mTotalDamage;
        damage.mTotalDamage = 0;

        // 部件每次打击的伤害: 百分比和固定值都是技能等级的二次式
        int level = Mathf.Max(1, skill.mSkillLevel);
        float damagePercent = (float)skillPart.mConfig["DAMAGE_PERCENT_1"] * level * level
            + (float)skillPart.mConfig["DAMAGE_PERCENT_2"] * level + (float)skillPart.mConfig["DAMAGE_PERCENT_3"];
        float damageFixed = (float)skillPart.mConfig["DAMAGE_FIXED_1"] * level * level
            + (float)skillPart.mConfig["DAMAGE_FIXED_2"] * level + (float)skillPart.mConfig["DAMAGE_FIXED_3"];
        float value = attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_ATT) * damagePercent * 0.01f + damageFixed;
        foreach (AffectBuffer buffer in attacker.mAffectList)
        {
            SkillDamageAlter alter = buffer as SkillDamageAlter;
            if (alter != null && !alter.GetFinished() && alter.HaveAffect(skill.mConfigId, false))
            {
                value = alter.GetAffectedDamageValue(value);
            }
        }
        value += attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_IGNORE_DEF_ATT);
        value -= Mathf.Max(0, suffer.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_DEF) - attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_PENETRATE));
        value = Mathf.Max(1f, value);

        // 暴击
        if (!skillPart.mNoCritical)
        {
            int critRate = attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_CRIT) - suffer.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_CRIT_IMMUNITY);
            if (critRate > 0 && Rand100(attacker) < critRate)
            {
                damage.mIsCritical = true;
                value *= 1.5f + attacker.GetBaseAttr(CHAR_ATTR_INDEX.ATTR_CRIT_PERCENT) * 0.01f;
            }
        }

        damage.mOriginTotalDamage = (int)value;
        damage.mActualOriginTotalDamage = damage.mOriginTotalDamage;
        damage.mTotalDamage = damage.mOriginTotalDamage;

        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eInAttackValue, attackHint);
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterAttackValue, attackHint);
        damage.mTotalDamage += damage.mExtraDamage;

        // 护盾
        foreach (AffectBuffer buffer in suffer.mAffectList.ToArray())
        {
            ShieldBuff shield = buffer as ShieldBuff;
            if (shield != null && !shield.GetFinished() && damage.mTotalDamage > 0)
            {
                shield.Affect(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterAnti, attackHint);
            }
        }
        AffectAlters(attacker, suffer, skill, skillPart, damage, eAlterAffectType.eAfterShield, attackHint);

        if (damage.mTotalDamage < 0)
        {
            damage.mTotalDamage = 0;
        }
        return damage;
    }

    static private void AffectAlters(ActiveObject attacker, ActiveObject suffer, Skill skill, SkillPart skillPart,
        DamageResult damage, eAlterAffectType affectType, eAttackHint attackHint)
    {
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
            if (suffer == attacker)
            {
                break;
            }
        }
    }

    static private int Rand100(ActiveObject attacker)
    {
        return (int)(attacker.mRandom.GetUint() % 100);
    }
}
