/*
 * Plays a looping effect animation. Once the window opens, a coroutine ticks every 0.1 seconds.
 * Each tick shows one child in each of three lightning groups and one background group, and hides
 * the rest of that group. One shared step counter, mCount, picks the child in every group, so all
 * four groups advance in lockstep. Closing stops the coroutine, zeroes the counters and destroys
 * the window.
 */
using System.Collections.Generic;
using DataTable;
using Logic;
using UnityEngine;

public class UIEffectWindow : tWindow
{
    private int mCount = 0;
    private float mSpaceTime = 0;
    private float mTime = 0;

    public override void OnOpen()
    {
        mSpaceTime = 0.1f;
        this.StartCoroutine(Update());
    }

    private System.Collections.IEnumerator Update()
    {
        while (IsOpen())
        {
            // mTime starts at 0, so the first frame after opening ticks at once. After that, ticks
            // come every mSpaceTime seconds.
            if (Time.time > mTime)
            {
                mCount ++;
                mTime = Time.time + mSpaceTime;

                VisibleGameobjectByQueue(GetSub("lightning_11"), GetSub("lightning_12"), GetSub("lightning_13"), GetSub("lightning_14"), GetSub("lightning_15"));
                VisibleGameobjectByQueue(GetSub("lightning_21"), GetSub("lightning_22"), GetSub("lightning_23"), GetSub("lightning_24"), GetSub("lightning_25"));
                VisibleGameobjectByQueue(GetSub("lightning_31"), GetSub("lightning_32"), GetSub("lightning_33"), GetSub("lightning_34"), GetSub("lightning_35"));

                VisibleGameobjectByQueue(GetSub("dynamic_background_1"), GetSub("dynamic_background_2"), GetSub("dynamic_background_3"), GetSub("dynamic_background_4"));
            }
            yield return 0;
        }
    }

    public override void OnClose()
    {
        this.StopAllCoroutine();
        mCount = 0;
        mSpaceTime = 0;
        mTime = 0;

        Destroy();
    }

    private void VisibleGameobjectByQueue(params GameObject[] objs)
    {
        int count = objs.Length;
        // Example: if mCount is 7, a five-object group gets index 2 and shows objs[1], and the
        // four-object background group gets index 3 and shows objs[2]. When index is 0, no object
        // in the group matches, so all of them are hidden.
        int index = mCount % count;

        for (int i = 0; i < count; i++)
        {
            objs[i].SetActiveBetter(i + 1 == index);
        }
    }
}
