/*
 * Handles a server-ordered skill cast much like SC_RequestTryDoSkill. It never fails on a
 * mismatched stop-AI id, only logs it, and sends no RESULT. When no skill is cast, it sends
 * CS_BreakSkill with the object id, skill id and skill index instead.
 */
using System;
using System.Linq;
using Logic;
using UnityEngine;

public class SC_UseSkill : tArrayDataNetEvent
{
    public override bool _DoEvent()
    {
        int i_id = get(0);
        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            ulong stopAIId = get(12);
            // 检查stopAIid是否一致
            if (stopAIId != 0)
            {
                ulong curAIID = obj.mCurrentAI != null ? obj.mCurrentAI.GetID() : 0;
                LOG.log("***** Now ai id >" + curAIID.ToString() + ", Stop ai id >" + stopAIId.ToString()
                    + " same = " + (stopAIId==curAIID).ToString());
            }
            bool applyDamage = true; // 是否必须按服务端的距离传送
            
            AI_HitFlyStiff curFlyStiff = obj.mCurrentAI as AI_HitFlyStiff;
            // An unfinished flight passes on its breakability as the flag for applying the server
            // position.
            if (curFlyStiff != null && !curFlyStiff.GetFinished())
            {
                applyDamage = curFlyStiff.mbCanBreak;
            }

            UseSkillMode mode = (UseSkillMode)(int)get(11);
            // eAlwaySkill always stops the current AI; other non-free modes stop it only when it
            // accepts the field-12 id.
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
            
            int skillId = get(1);
            ActiveObject targetObj = null;
            if (getData().Contains(4))
            {
                // 注意，服务器传来的未必是ActiveObject！
                int targetId = get(4);
                targetObj = ObjectManager.Self.GetObject((int)get(4)) as ActiveObject;
            }

            Skill skill = null;
            // Levels of zero or below fall back to 1.
            int skillLevel = (int)get(13);
            if (skillLevel <= 0)
                skillLevel = 1;

            if(mode == UseSkillMode.eFreeSkill)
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
                    bool dir = get(2);
                    obj.SetDirection(dir ? 1 : -1, false);

                    Vector3 pos = new Vector3((float)get(6), (float)get(7), 0.0f);
                    int useSpeedSec = get(8);

                    // Server position and walk path apply only for a positive field 8 and a
                    // breakable or absent flight.
                    if (useSpeedSec > 0 && applyDamage)
                    {
                        obj.SetPositionByServer(pos);
                        obj.ResetWalkPath(useSpeedSec, !obj.IsJumping());
                    }
                }
            }

            if (skill != null)
            {
                skill.mRandSeed = get(14);
                // Free-mode casts keep movement; other modes stop it before the skill starts.
                if (mode != UseSkillMode.eFreeSkill)
                    obj.StopMove(false, false);

                skill.mIndexID = get(9);
                skill.mbFreeMode = (mode == UseSkillMode.eFreeSkill);
                skill.mbNeedSendDamage = get(10);
                skill.mSkillNetEvent = this;
                skill.DoEvent(); 
            }
            else
            {
                // Reports the failed cast to the server, keyed by the skill index from field 9.
                tEvent evt = Net.StartEvent("CS_BreakSkill");
                evt.set("ID", obj.GetID());
                evt.set("SKILL", skillId);
                evt.set("SKILL_INDEX", (ulong)get(9));
                evt.Start();
            }
        }
        return true;
    }
};
