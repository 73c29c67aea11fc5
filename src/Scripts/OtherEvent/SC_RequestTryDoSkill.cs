/*
 * Defines an event base whose fields are addressed by integer index, and a handler for a server
 * request to cast a skill. The handler picks which current AI to stop by cast mode, casts the
 * skill and answers RESULT true or false before Finish. A running AI_HitFlyStiff can block the
 * cast or stop the server position from applying.
 */
using System;
using System.Linq;
using Logic;
using UnityEngine;

public class tArrayResponseEvent : tClientEvent
{
    protected tNiceData mData = new ArrayNiceData();

    public override void setData(tNiceData data)
    {
        mData = data;
    }

    public override tNiceData getData()
    {
        return mData;
    }
    public override bool _DoEvent()
    {
        return false;
    }
    public override bool Update(float secondTime)
    {
        return false;
    }

    public override void SetRespData(ref Logic.tEvent evt) { }
}
public class SC_RequestTryDoSkill : tArrayResponseEvent
{
    public override bool _DoEvent()
    {
        int i_id = get(0);
        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;


        // 一些不成功的情况下预先终止服务器的逻辑处理 
        if (obj != null)
        {
            UseSkillMode mode = (UseSkillMode)(int)get(11);

            // Field 12 names an AI the server expects to interrupt. In must-exist mode, a mismatch
            // with the current AI makes the request fail with RESULT false before any skill runs.
            ulong stopAIId = get(12);
            if (stopAIId != 0 && mode == UseSkillMode.eMustExistAI)
            {
                // 要求确保有其他AI实行，但现在不执行AI
                if (obj.mCurrentAI == null || obj.mCurrentAI.GetID() != stopAIId)
                {
                    GetRespEvent().set("RESULT", false);
                    Finish();
                    return true;
                }
                obj.StopAI();
            }
            bool applyDamage = true; // 是否必须按服务端的距离传送

            AI_HitFlyStiff curFlyStiff = obj.mCurrentAI as AI_HitFlyStiff;
            if (curFlyStiff != null && !curFlyStiff.GetFinished())
            {
                // 气功波浪3飞行攻击时 本地可一开始就释放，两个动作就可以同时运行
                if (curFlyStiff.mClientActionCode <= (int)get(15))
                {
                    // 武器械斗起不可破坏的 当前操作优先，服务器判定没有先走完也直接跳过
                    obj.StopAI();
                    curFlyStiff = null;
                }
                else
                {
                    applyDamage = curFlyStiff.mbCanBreak;
                }
            }

            // eAlwaySkill always stops the current AI; other non-free modes stop it only if it
            // accepts the field-12 id; free mode leaves it running.
            if (mode == UseSkillMode.eAlwaySkill)
            {
                // 必须播放
                curFlyStiff = null;
                obj.StopAI();
            }
            else if (mode != UseSkillMode.eFreeSkill)
            {
                ulong indexId = get(12);
                if (indexId != 0 && obj.mCurrentAI != null && !obj.mCurrentAI.GetFinished() && obj.mCurrentAI.CanStopByServer(indexId))
                {
                    // 服务器尝试释放时 如果客户端已经有技能会立刻终止
                    curFlyStiff = null;
                    obj.StopAI();
                }
            }
            // 服务器确认后客户端再放
            int skillId = get(1);
            ActiveObject targetObj = null;
            // Field 4 is optional; a missing or non-active target leaves targetObj null.
            if (getData().Contains(4))
            {
                int targetId = get(4);
                targetObj = ObjectManager.Self.GetObject((int)get(4)) as ActiveObject;
            }

            Skill skill = null;
            int skillLevel = (int)get(13);
            // A level of zero or below falls back to 1.
            if (skillLevel <= 0)
                skillLevel = 1;

            if (mode == UseSkillMode.eFreeSkill)
            {
                skill = obj.FreeDoSkill(skillId, targetObj, skillLevel);
            }
            // 服务器容许 && 客户端不容许则不放
            else if (curFlyStiff != null && !curFlyStiff.GetFinished() && !curFlyStiff.mbCanBreak)
            {
                skill = null;
            }
            else
            {
                skill = obj.DoSkill(skillId, targetObj, null, skillLevel);

                if (skill != null)
                {
                    // Field 2 maps true to direction 1 and false to -1.
                    bool dir = get(2);
                    obj.SetDirection(dir ? 1 : -1, false);

                    Vector3 pos = new Vector3((float)get(6), (float)get(7), 0.0f);
                    int useSpeedSec = get(8);

                    // Server position and walk path apply only for a positive field 8 and no
                    // unbreakable flight.
                    if (useSpeedSec > 0 && applyDamage)
                    {
                        obj.SetPositionByServer(pos);
                        obj.ResetWalkPath(useSpeedSec, !obj.IsJumping());
                    }

                    if (targetObj != null)
                        obj.SetLookDirection(targetObj.GetPosition(), false);
                }
            }

            if (skill != null)
            {
                skill.mRandSeed = get(14);
                if (mode != UseSkillMode.eFreeSkill)
                    obj.StopMove(false, false);

                skill.mIndexID = get(9);
                skill.mbFreeMode = (mode == UseSkillMode.eFreeSkill);
                skill.mbNeedSendDamage = get(10);
                skill.mSkillNetEvent = this;
                skill.DoEvent();

                GetRespEvent().set("RESULT", true);
            }
            else
            {
                GetRespEvent().set("RESULT", false);
            }
        }

        // Finish runs even when the object is missing, in which case RESULT is never set.
        Finish();
        return true;
    }
};
