/*
 * Plays one animation picked by animType on the owner when the event runs, optionally followed by
 * a second one picked by nextType, and then sets the owner's facing from fDir. Both types are
 * turned into animation names by MonsterThinkingAI.ToAnimName.
 */
using UnityEngine;
using Logic;

public class AI_PlayRandAnim : ObjectAI
{
    public int animType;
    public int nextType;
    public bool bNextLoop;
    public float fDir = 1;

    //子类重写的动画规则
    public override bool AllowPlayAnimation(string animName)
    {
        // Returns false for every animation name.
        return false;
    }

    public override bool _DoEvent()
    {
        PlayAnim();
        GetOwner().SetDirection(fDir, false);
        return true;
    }

    public void PlayAnim()
    {
        string animName = MonsterThinkingAI.ToAnimName(animType);
        // If animType has no name, only the follow-up animation plays, and bNextLoop decides
        // whether it loops.
        if (animName == string.Empty)
        {
            GetOwner().ImmPlayAnim(MonsterThinkingAI.ToAnimName(nextType), bNextLoop);
        }
        else
        {
            // When both types match, the single animation loops. Otherwise it plays once and the
            // follow-up is queued through PlayNextAnim.
            if (animType == nextType)
            {
                GetActive().ImmPlayAnim(animName, true);
            }
            else
            {
                GetActive().ImmPlayAnim(animName, false);
                GetOwner().PlayNextAnim(MonsterThinkingAI.ToAnimName(nextType), bNextLoop);
            }
        }
    }

    public override void _OnTimeOver()
    {
        string animName = MonsterThinkingAI.ToAnimName(animType);
        Finish();
    }

    public override bool _OnFinish()
    {
        string animName = MonsterThinkingAI.ToAnimName(animType);
        return true;
    }
}
