/*
 * Faces the owner according to STAGE_DIR, then plays one of three configured stage animations
 * picked by a weighted random roll. Each time an animation finishes, OnAnimFinish rolls again.
 */
using System;
using UnityEngine;
using Logic;

public class AI_PlayStage : ObjectAI
{
    public override bool _DoEvent()
    {
        GetOwner().SetDirection((bool)GetConfig("STAGE_DIR") ? 1 : -1,false);
        PlayAnim();        
        return true;
    }

    public void PlayAnim()
    {
        int rate1 = (int)GetConfig("STAGE_ANIM_RATE_1");
        int rate2 = (int)GetConfig("STAGE_ANIM_RATE_2");
        string anim;
        // The roll runs from 0 to 9999, so the rates are parts of 10000. For example, with
        // rate1=3000 and rate2=2000, a roll below 3000 gives anim 1, 3000 to 4999 gives anim 2,
        // and anything higher gives anim 3.
        int v = UnityEngine.Random.Range(0, 10000);
        if (v < rate1)
            anim = (string)GetConfig("STAGE_ANIM_1");
        else if (v < rate1 + rate2)
            anim = (string)GetConfig("STAGE_ANIM_2");
        else
            anim = (string)GetConfig("STAGE_ANIM_3");

        // A length under 0.001 counts as a missing animation, so an error is logged and nothing
        // new is played.
        if (GetActive().mAnim.GetAnimTime(anim) < 0.001f)
        {
            LOG.logError(GetEventName() + " >Now ai will stop >" + GetOwner().mMainObject.name + " >No exist anim >" + anim);
        }
        else
        {
            GetOwner().ImmPlayAnim(anim, false);
        }
    }


    //一个动画播放完成
    public override void OnAnimFinish()
    {
        PlayAnim();
    }
}
