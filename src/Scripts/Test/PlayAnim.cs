/*
 * Test behaviour that plays attack_1 through attack_5 in turn on the attached Spine
 * SkeletonAnimation, without looping, starting the next clip on the first Update after the state's
 * End event sets bEnd.
 */
using UnityEngine;
using Spine;

public class PlayAnim : MonoBehaviour
{
    int i = 0;
    bool bEnd=true;
    // Use this for initialization
    void Start()
    {
        SkeletonAnimation ani = GetComponent<SkeletonAnimation>();
        ani.state.End += OnEnd;
    }

    // Update is called once per frame
    void Update()
    {
        if (bEnd)
        {
            bEnd = false;
            string sAni = "attack_";
            // (i % 5) + 1 cycles the clip number: i = 7 gives attack_3, and bEnd starting true
            // makes the first Update play attack_1.
            sAni += ((i % 5) + 1).ToString();
            Debug.Log("Now anim >" + sAni);
            i++;

            SkeletonAnimation ani= GetComponent<SkeletonAnimation>();
            ani.AnimationName = sAni;
            ani.loop = false;
        }
    }

    public void OnEnd(Spine.AnimationState state, int trackIndex)
    {
        bEnd = true;
    }
}
