/*
 * Makes a charge damage each object at most once per cast. TotalDamage records every object it
 * passes on to the base damage and skips any object already in mHitObjectList. InitData empties
 * both collections, so each new cast starts fresh.
 */
using System.Collections.Generic;

/// <summary>
/// 冲锋部件: 释放者向前冲 (MOVE_LENGTH), 途中每个对象只打一次;
/// 打中的对象也由服务器通知各客户端 (SC_NotifyChargeHit, 对象 id 和其受击 AI 的 id)
/// </summary>
public class ChargePart : MovePart
{
    public Dictionary<int, ulong> mIDList = new Dictionary<int, ulong>();
    public List<BaseObject> mHitObjectList = new List<BaseObject>();

    public override void InitData()
    {
        base.InitData();
        mIDList.Clear();
        mHitObjectList.Clear();
    }

    public override void TotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
    {
        if (mHitObjectList.Contains(hitObject))
        {
            return;
        }
        mHitObjectList.Add(hitObject);
        base.TotalDamage(hitObject, sendData, damageRange);
    }
}
