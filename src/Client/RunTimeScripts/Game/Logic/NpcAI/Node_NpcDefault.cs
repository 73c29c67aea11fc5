/*
 * Default idle behaviour for NPCs. Run starts with idle_2. Each time an animation finishes, one of
 * two idle clips is picked at random, played once, and paired with a weighted random idle sound.
 * CheckAnim falls back to idle_1 when the Spine skeleton under the "dragon" child lacks the
 * requested clip or cannot be found.
 */
using UnityEngine;

internal class Node_NpcDefault : Node_DefaultAINode
{
    public Node_NpcDefault()
        : base()
    {

    }

    public override void Run()
    {
        string anim = CheckAnim("idle_2");
        GetOwner().PlayAnim(anim, false);
    }

    public override void OnAnimFinish()
    {
        int rand = UICommon.GenerateRandomNum(1, 101);
        // Rolls above 20 pick idle_1; the rest pick idle_2.
        string strAnim = rand > 20 ? "idle_1" : "idle_2";
        string anim = CheckAnim(strAnim);
        GetOwner().PlayAnim(anim, false);
        // The sound follows the requested name, even when CheckAnim substituted idle_1.
        PlayAnimSound(strAnim);
    }

    void PlayAnimSound(string anim)
    {
        NpcObject npc = GetOwner() as NpcObject;
        if (npc == null)
        {
            return;
        }
        int rand = UICommon.GenerateRandomNum(0, 100);
        int sum = 0;
        int soundIndex = 0;

        // Cumulative-weight pick. With rates 30, 50 and 20, a roll of 45 fails 45 < 30, passes 45
        // < 80, and takes the second entry. If no entry matches, sound index 0 is played.
        if (anim == "idle_1")
        {
            foreach (SoundRate e in npc.mIdle1SoundArr)
            {
                if (rand < sum + e.mSoundRate)
                {
                    soundIndex = e.mSoundCfgIndex;
                    break;
                }
                sum += e.mSoundRate;
            }
        }
        else
        {
            foreach (SoundRate e in npc.mIdle2SoundArr)
            {
                if (rand < sum + e.mSoundRate)
                {
                    soundIndex = e.mSoundCfgIndex;
                    break;
                }
                sum += e.mSoundRate;
            }
        }
        Sound.PlayAudioOnModel(npc, soundIndex);
    }

    string CheckAnim(string animName)
    {
        string anim = "idle_1";
        MeshRenderer mr = GameCommon.FindComponent<MeshRenderer>(GetOwner().mMainObject, "dragon");
        if (mr != null)
        {
            SkeletonAnimation da = mr.gameObject.GetComponent<SkeletonAnimation>();
            if (da != null && da.skeleton != null && da.skeleton.data != null)
            {
                Spine.Animation _anim = da.skeleton.data.FindAnimation(animName);
                if (_anim != null)
                {
                    anim = animName;
                }
            }
        }
        return anim;
    }
}
