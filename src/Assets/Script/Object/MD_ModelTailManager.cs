/*
 * Leaves a trail of tail segments behind mMainObject. Each Update measures how far the object
 * moved from mLastPos and places one segment for every full msOnceLength step, with at most
 * msTailMaxCount per update. A segment is reused from the front of mTailList when the list is full
 * or its first entry has finished; otherwise a new MD_ModelTailEvent is started. The list runs
 * from oldest to newest, and after each append every segment gets a render order that rises toward
 * the newest. _OnFinish destroys all segment objects.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;


/// <summary>
/// 显示角色尾巴特效管理Event
/// </summary>
public class MD_ModelTailManager : CEvent
{
    static int msTailCount = 3;
    public GameObject mMainObject;      //主角
    int mID = 0;                        //尾巴增量ID
    Vector3 mLastPos;                   //主角上一次位置
    public LinkedList<MD_ModelTailEvent> mTailList = new LinkedList<MD_ModelTailEvent>();   //双向链表

    //初始化
    public override bool _DoEvent()
    {
        mLastPos = mMainObject.transform.position;
        StartUpdate();
        return true;
    }

    //主循环
    public override bool Update(float secondTime)
    {
        //尾巴位置计算是否生成
        Vector3 p = mMainObject.transform.position - mLastPos;
        float l = p.magnitude;      //斜边长
        if (l > MD_ModelTailEvent.msOnceLength)
        {
            //规范化
            p.Normalize();
            // For example, a move of 3.5 step lengths gives c = 3, so segments go at 1, 2 and 3
            // lengths along the path.
            int c = (int)(l / MD_ModelTailEvent.msOnceLength);

            //计算批量生成位置
            int start = 0;
            // When the move holds more steps than the cap, only the last msTailMaxCount positions,
            // nearest the object, are made.
            if (c > MD_ModelTailEvent.msTailMaxCount)
                start = c - MD_ModelTailEvent.msTailMaxCount;
            for (int i = start; i < c; ++i)
            {
                Vector3 newPos = mLastPos + p * (MD_ModelTailEvent.msOnceLength * (i + 1));
                // The id counts down along the path, so the segment at the newest position gets 0.
                AppendTail(newPos, c - i - 1);
            }
            // mLastPos moves forward only by whole steps, so the remainder (0.5 length in the
            // example) carries over to the next update.
            mLastPos = mLastPos + p * MD_ModelTailEvent.msOnceLength * c;
        }
        
        return true;
    }
    public override void _OnTimeOver(){}

    /// <summary>
    /// 生成尾巴
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="id"></param>
    void AppendTail(Vector3 pos, int id)
    {
        MD_ModelTailEvent tailEvent = null;
        if (mTailList.Count > 0)
        {
            MD_ModelTailEvent o = mTailList.First.Value;
            if (mTailList.Count >= MD_ModelTailEvent.msTailMaxCount || o.GetFinished())
            {
                tailEvent = o;
                tailEvent.SetFinished(false);
                tailEvent.mMainObject = mMainObject;
                tailEvent.ResetMesh(pos, id);
                // The reused segment is taken off the front and added back at the end below, so
                // the list stays ordered oldest first.
                mTailList.RemoveFirst();
            }
        }

        if (tailEvent == null)
        {
            //生成新的Event
            tailEvent = StartEvent("MD_ModelTailEvent") as MD_ModelTailEvent;
            tailEvent.mMainObject = mMainObject;
            tailEvent.mID = id;
            tailEvent.mPos = pos;
            tailEvent.DoEvent();
        }

        mTailList.AddLast(tailEvent);

        //重排尾巴渲染深度
        int renderOlder = MD_ModelTailEvent.msRenderOlder - mTailList.Count - 2;
        int code = 0;
        foreach (MD_ModelTailEvent t in mTailList)
        {
            t.SetRenderOlder(renderOlder++,code++);
        }
    }

    //管理module结束
    public override bool _OnFinish()
    {
        foreach (var t in mTailList)
        {
            if (t != null)
            {
                // The segment's GameObject is destroyed before its event is finished.
                GameObject.Destroy(t.mTailObject);
                t.Finish();
            }
        }
        mTailList.Clear();
        return true;
    }
}
