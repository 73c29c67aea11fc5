/*
 * Skill part that, on its attack stage, starts a scene move of the caster along its facing and
 * lets the owning skill finish immediately. Damage to each target is throttled to once per
 * DAMAGE_TIME seconds. When the skill's time runs out, the caster is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollingSkillPart : SkillPart
{
    private float mOnceTime = 3;

    public override bool Init(Skill ownerSkill, DataTable.DataRecord config, int configId)
    {
        if (base.Init(ownerSkill, config, configId))
        {
            // A DAMAGE_TIME below 0.001, including zero, falls back to 3 seconds.
            mOnceTime = (float)mConfig["DAMAGE_TIME"];
            if (mOnceTime < 0.001f)
            {
                mOnceTime = 3.0f;
            }
            return true;
        }

        return false;
    }

    public override bool _AttackStage()
    {
        bool ret = base._AttackStage();
        ActiveObject role = GetActive();

        float moveLength = (float)mConfig["MOVE_LENGTH"];
        // A MOVE_LENGTH below 0.001 falls back to 2000.
        if (moveLength < 0.001f)
        {
            moveLength = 2000.0f;
        }

        // The move direction flag is true when the caster faces positive x.
        role.mMoveComponent.StartSceneMove(role,
        moveLength,
        role.GetDirection().x > 0,
        false,
        0f);

        //此技能partA段硬直结束，开始进入移动，可以进入下一个技能
        mOwnerSkill._ApplyFinish();
        return ret;
    }

    public struct TargetData
    {
        public BaseObject mTarget;
        public float mHitTime;
    }

    /// <summary>
    /// Last hit time per target, keyed by object ID.
    /// </summary>
    Dictionary<int, TargetData> mHitList = new Dictionary<int, TargetData>();
    public override void TotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
    {
        TargetData outData;
        if (mHitList.TryGetValue(hitObject.GetID(), out outData))
        {
            // With mOnceTime 3, hits at 10.0 then 12.5 leave the second ignored; a hit at 13.0 is
            // applied and becomes the new reference time.
            if (Time.time - outData.mHitTime < mOnceTime)
            {
                return;
            }
            outData.mHitTime = Time.time;
            // TargetData is a struct, so the updated copy must be written back to the dictionary.
            mHitList[hitObject.GetID()] = outData;
        }
        else
        {
            outData.mTarget = hitObject;
            outData.mHitTime = Time.time;
            mHitList.Add(hitObject.GetID(), outData);
        }

        base.TotalDamage(hitObject, sendData, damageRange);
    }

    public override void _OnTimeOver()
    {
        base._OnTimeOver();

        //技能动作结束，角色隐藏，恢复动作播放
        GetActive().SetVisible(false);
    }
}
