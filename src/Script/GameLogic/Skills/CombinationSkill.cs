/*
 * Runs a skill as a sequence of SkillParts, listed by id in the space-separated SKILL_PARTS
 * column. Init parses the ids; _DoEvent records the start position and facing, builds one part per
 * id and starts the first. Each part reports its end through CallBack, which starts the next
 * non-null part. When the list runs out or CanNextPart declines, the skill finishes, and finishing
 * closes the running part. While a part is running it decides animations and breaks; otherwise any
 * break is allowed.
 */
using UnityEngine;
using DataTable;

/// <summary>
/// 组合技能: 技能表 SKILL_PARTS 配置的各个部件 (SkillPart) 依次释放, 一个部件结束 (CallBack) 后开始下一个,
/// 全部结束时技能结束; 能否移动, 跳跃, 被打断, 播放动作由当前部件的配置决定
/// </summary>
public class CombinationSkill : Skill
{
    public SkillPart[] mPartList;
    public SkillPart mCurrent;
    public int mCurrentIndex = -1;
    public Vector3 mStartPos;       // 释放时的位置
    public bool mbRight;            // 释放时的朝向

    /// <summary>
    /// Stays empty for a blank SKILL_PARTS column, and then the first _NextPart in _DoEvent
    /// finishes the skill at once.
    /// </summary>
    protected int[] mPartConfigs = new int[0];

    public CombinationSkill()
        : base()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mPartList = null;
        mCurrent = null;
        mCurrentIndex = -1;
        mStartPos = Vector3.zero;
        mbRight = true;
    }

    public override bool Init(BaseObject owner, BaseObject target, int config, int skillLevel)
    {
        if (!base.Init(owner, target, config, skillLevel))
        {
            return false;
        }
        GameCommon.SplitToInt((string)mConfig["SKILL_PARTS"], ' ', out mPartConfigs);
        return true;
    }

    public override bool _DoEvent()
    {
        mStartPos = mOwner.GetPosition();
        if (mTarget != null)
        {
            mOwner.SetLookDirection(mTarget.GetPosition(), false);
        }
        // Read after turning toward any target. An x of exactly 0 counts as facing left.
        mbRight = mOwner.GetDirection().x > 0f;

        mPartList = new SkillPart[mPartConfigs.Length];
        for (int i = 0; i < mPartConfigs.Length; ++i)
        {
            SkillPart part = SkillPart.Create(this, mPartConfigs[i]);
            if (part != null)
            {
                // mPartID is the slot index. When SkillPart.Create returns null the slot stays
                // empty, and _NextPart skips it.
                part.mPartID = i;
            }
            mPartList[i] = part;
        }
        mCurrentIndex = -1;
        mCurrent = null;
        _NextPart();
        return true;
    }

    /// <summary>
    /// 当前部件完成后是否继续下一个部件
    /// </summary>
    protected virtual bool CanNextPart()
    {
        return true;
    }

    /// <summary>
    /// 开始下一个部件, 没有了则技能结束
    /// </summary>
    protected void _NextPart()
    {
        // Nothing new starts once the skill has finished.
        if (GetFinished())
        {
            return;
        }
        // mCurrentIndex is -1 only before the first part, which starts without asking CanNextPart.
        if (mCurrentIndex >= 0 && !CanNextPart())
        {
            Finish();
            return;
        }
        // Example: with slots [A, null, C] and A current, the index moves 0, 1, 2 and C starts. A
        // trailing null leads to Finish instead.
        do
        {
            ++mCurrentIndex;
        }
        while (mCurrentIndex < mPartList.Length && mPartList[mCurrentIndex] == null);

        if (mCurrentIndex >= mPartList.Length)
        {
            Finish();
            return;
        }
        mCurrent = mPartList[mCurrentIndex];
        mCurrent.DoEvent();
    }

    /// <summary>
    /// 部件结束时调用
    /// </summary>
    public override void CallBack(object caller)
    {
        // A callback from any part other than the current one, or one arriving after finishing, is
        // ignored, so a stale part cannot advance the chain.
        if (caller == mCurrent && !GetFinished())
        {
            _NextPart();
        }
    }

    public override bool _OnFinish()
    {
        bool ret = base._OnFinish();
        if (mPartList != null)
        {
            foreach (SkillPart part in mPartList)
            {
                if (part == null)
                {
                    continue;
                }
                // Parts that already ended only get OnSkillFinish. The running current part is
                // finished first, and other unfinished parts get no call.
                if (part.GetFinished())
                {
                    part.OnSkillFinish();
                }
                else if (part == mCurrent)
                {
                    part.Finish();
                    part.OnSkillFinish();
                }
            }
        }
        return ret;
    }

    public override bool AllowPlayAnimation(string animName)
    {
        // Only a running part decides. A finished or missing part defers to the base skill.
        if (mCurrent != null && !mCurrent.GetFinished())
        {
            return mCurrent.AllowPlayAnimation(animName);
        }
        return base.AllowPlayAnimation(animName);
    }

    public override bool MoveBreak(ActionState moveState)
    {
        // Every break check follows the same pattern: when no part is running, the skill can
        // always be broken.
        return mCurrent == null || mCurrent.GetFinished() || mCurrent.MoveBreak();
    }

    public override bool JumpBreak()
    {
        return mCurrent == null || mCurrent.GetFinished() || mCurrent.JumpBreak();
    }

    public override bool NotCommonAttackBreak()
    {
        return mCurrent == null || mCurrent.GetFinished() || mCurrent.NotCommonAttackBreak();
    }

    public override bool CommonAttackBreak()
    {
        return mCurrent == null || mCurrent.GetFinished() || mCurrent.CommonAttackBreak();
    }

    public override bool HitBreak()
    {
        return mCurrent == null || mCurrent.GetFinished() || mCurrent.HitBreak();
    }
}
