/*
 * Area skill parts that differ only in where the damage lands. Each _DoEvent fixes mDamagePos
 * before the base event runs, DamagePos returns it, and _PlayAttackEffect moves the spawned effect
 * there. AOESkillPartEx stores its ground-snapped point in the skill's TARGET_POS, which
 * AOESkillPartEx_2 reads back. Within one skill the Ex part must therefore run first for the _2
 * part to reuse that point.
 */
using UnityEngine;
using DataTable;
using Logic;

public class AOESkillPart : SkillPart
{
    private Vector3 mDamagePos;
    
    public override bool  Init(Skill ownerSkill, DataRecord config, int configId)
    {
        if(base.Init(ownerSkill, config, configId))
        {
            return true;
        }
        return false;
    }
    
    public override bool _DoEvent()
    {
        // Damage starts at the owner's position and moves only once an attack effect exists.
        mDamagePos = mOwnerSkill.mOwner.GetPosition();
        return base._DoEvent();
    }
    
    public override Vector3 DamagePos()
    {
        return mDamagePos;
    }
    
    public override void _PlayAttackEffect()
    {
        base._PlayAttackEffect();
        
        if(mEffect != null)
        {
            Vector3 pos = mOwnerSkill.mOwner.GetPosition();
            // Shifted along x by the facing direction times MOVE_LENGTH, and mDamagePos follows
            // the effect. Example: owner x 5, direction x -1 and MOVE_LENGTH 3 give x 2.
            pos.x += mOwnerSkill.mOwner.GetDirection().x*(float)mConfig["MOVE_LENGTH"];
            mDamagePos = pos;
            mEffect.SetPosition(pos);
        }
    }

    public override void OnSkillFinish()
    {
        
    }
}

public class AOESkillPartEx : SkillPart
{
    private Vector3 mDamagePos;
    
    public override bool  Init(Skill ownerSkill, DataRecord config, int configId)
    {
        if(base.Init(ownerSkill, config, configId))
        {
            return true;
        }
        return false;
    }
    
    public override bool _DoEvent()
    {
        // Aims at the skill target, or when there is none, at a point MOVE_LENGTH ahead of the
        // owner along x.
        if (mOwnerSkill.mTarget != null)
        {
            mDamagePos = mOwnerSkill.mTarget.GetPosition();
        }
        else
        {
            mDamagePos = mOwnerSkill.mOwner.GetPosition();
            mDamagePos.x += mOwnerSkill.mOwner.GetDirection().x * (float)mConfig["MOVE_LENGTH"];
        }

        Vector2 outPos;
        // When a ground or path point is found nearby, x and y snap to it while z stays.
        if (GameScene.Self.FindGroundOrUpNearPath(new Vector2(mDamagePos.x, mDamagePos.y), out outPos) != null)
        {
            mDamagePos.x = outPos.x;
            mDamagePos.y = outPos.y;
        }

        mOwnerSkill.set("TARGET_POS", mDamagePos);

        return base._DoEvent();
    }
    
    public override Vector3 DamagePos()
    {
        return mDamagePos;
    }
    
    public override void _PlayAttackEffect()
    {
        base._PlayAttackEffect();
        
        if(mEffect != null)
        {
            mEffect.SetPosition(mDamagePos);
        }
    }

    public override void OnSkillFinish()
    {
        
    }
}

public class AOESkillPartEx_2 : SkillPart
{
    private Vector3 mDamagePos;

    public override bool Init(Skill ownerSkill, DataRecord config, int configId)
    {
        if (base.Init(ownerSkill, config, configId))
        {
            return true;
        }
        return false;
    }

    public override bool _DoEvent()
    {
        // Falls back to the owner's position when no TARGET_POS was set on the skill.
        object val = mOwnerSkill.getObject("TARGET_POS");
        if (val != null)
        {
            mDamagePos = (Vector3)val;
        }
        else
        {
            mDamagePos = mOwnerSkill.GetOwner().GetPosition();
        }
        return base._DoEvent();
    }

    public override Vector3 DamagePos()
    {
        return mDamagePos;
    }

    public override void _PlayAttackEffect()
    {
        base._PlayAttackEffect();

        if (mEffect != null)
        {
            mEffect.SetPosition(mDamagePos);
        }
    }

    public override void OnSkillFinish()
    {

    }
}
