/*
 * A combination skill that keeps running after its owner dies, does not allow movement, is not
 * broken by movement and locks the AI. Update finishes it once the owner is dead, and applying its
 * finish also finishes it at once. On finish, an owner still alive is hidden, killed and
 * destroyed, so the bomb removes itself.
 */
using UnityEngine;
using Logic;

class BombSkill : CombinationSkill
{
    public BombSkill()
        : base()
    {

    }

    public override bool IsEnable()
    {
        return !GetFinished();
    }

    public override bool AllowMove()
    {
        return false;
    }

    public override bool MoveBreak(ActionState moveState)
    {
        return false;
    }

    public override bool CanDoOnDead()
    {
        return true;
    }

    public override bool StopMoveWhenDead()
    {
        return false;
    }

    public override bool NeedFinishOnDead()
    {
        return false;
    }

    public override bool LockAI()
    {
        return true;
    }


    /// <summary>
    /// Takes over as the owner's current AI, stopping the previous one, and clears free mode before
    /// the combination logic runs. StartUpdate then lets Update finish the skill once the owner
    /// dies.
    /// </summary>
    public override bool _DoEvent()
    {
        // 切换ai
        if (GetActive().mCurrentAI != this)
        {
            GetActive().StopAI();
            GetActive().mCurrentAI = this;
        }

        // 这个技能忽略free模式
        mbFreeMode = false;

        base._DoEvent();

        StartUpdate();

        return true;
    }

    public override bool Update(float secondTime)
    {
        // 角色已经死亡
        if (GetActive().IsDead())
        {
            Finish();
        }
        return true;
    }

    /// <summary>
    /// Finishing right after the apply step means _OnFinish removes the owner as soon as the
    /// combination applies its finish.
    /// </summary>
    public override bool _ApplyFinish()
    {
        base._ApplyFinish();

        Finish();
        return true;
    }

    public override bool _OnFinish()
    {
        base._OnFinish();
        if (!GetActive().IsDead())
        {
            GetActive().SetVisible(false);
            GetActive().Die();
            GetActive().Destroy();
        }
        return true;
    }
}

class BombSkillPart : SkillPart
{
    public BombSkillPart()
        : base()
    {

    }
}
