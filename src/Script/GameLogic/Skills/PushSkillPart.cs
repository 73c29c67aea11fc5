/*
 * Replaces ordinary damage with a push. TotalDamage skips hidden, dead and invulnerable objects
 * and the caster. OnPush hands each remaining object to SkillJumpFly in eChargeBeat mode, with
 * BEAT_BACK signed away from the caster. BaseTotalDamage gives subclasses the inherited damage as
 * well.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 推动部件: 打击范围里的对象不受伤害, 被沿地面推开 (BEAT_BACK 距离, BEAT_TIME 用时, STIFF_TIME 硬直);
/// 要伤害时子类再调用 BaseTotalDamage
/// </summary>
public class PushSkillPart : SkillPart
{
    public PushSkillPart()
        : base()
    {
    }

    public virtual void OnPush(BaseObject hit)
    {
        float beatLength = (float)mConfig["BEAT_BACK"];
        // Mathf.Sign gives 1 for 0, so an object at the caster's x is pushed right.
        float dir = Mathf.Sign(hit.GetPosition().x - mOwnerSkill.mOwner.GetPosition().x);
        SkillJumpFly(hit, (float)mConfig["BEAT_TIME"], 0f, (float)mConfig["STIFF_TIME"], dir * beatLength, 0f,
            (float)mConfig["BEAT_DROP_SPEED"], mOwnerSkill.mbNeedSendDamage, null, BEAT_MODE.eChargeBeat);
    }

    public override void TotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
    {
        if (!hitObject.mbVisible || hitObject.IsDead() || hitObject.NowWuDi() || hitObject == mOwnerSkill.mOwner)
        {
            return;
        }
        OnPush(hitObject);
    }

    /// <summary>
    /// 按一般部件计算伤害
    /// </summary>
    public void BaseTotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
    {
        base.TotalDamage(hitObject, sendData, damageRange);
    }
}
