/*
 * Makes a monster flee left or right along its walk path. It locks the AI and lifts the position
 * limit. Run reads RIGHT, faces that way and moves the monster to that end of its current ground
 * path. When the move ends, OnMoveEnd looks ahead for another ground path and hands control to an
 * AI_JumpToTargetPath event aimed at it. If no path is found, the monster is hidden.
 */
using UnityEngine;
using Logic;

//一直向左或向右逃跑，直到消失在屏幕

class Node_MonsterRunAlway : AINode
{
    public override bool LockAI()
    {
        return true;
    }

    public override bool NeedLimitPos()
    {
        return false;
    }

    //数据由AI parmeter传入
    /// <summary>
    /// 一直跑,"RIGHT"设置方向
    /// </summary>
    public override void Run()
    {
        ActiveObject activeObj = GetOwner() as ActiveObject;
        activeObj.StopAI();
        bool bRight = (bool)get("RIGHT");
        activeObj.SetDirection(bRight ? 1 : -1, false);

        // If the monster has no ground yet, ModifyGroundHeight(null) tries to attach one. If there
        // is still none, an error is logged and the monster does not move.
        if (activeObj.mWalkGround == null)
        {
            activeObj.ModifyGroundHeight(null);
        }
        if (activeObj.mWalkGround == null)
        {
            LOG.logError("Active path is null >" + activeObj.GetID());
            return;
        }

        Vector2 targetMovePos = activeObj.mWalkGround.mWalkPath.EndPos(bRight);
        activeObj.MoveTo(targetMovePos, null, activeObj.mWalkGround.mWalkPath);

        // Uses an "escape" animation when it exists (length over 0.001), and otherwise falls back
        // to the common run animation.
        if (activeObj.mAnim.GetAnimTime("escape") > 0.001f)
        {
            activeObj.ImmPlayAnim("escape", true);
        }
        else
        {
            activeObj.ImmPlayAnim(CommonParam.RunAnimName, true);
        }
    }

    public override void Next()
    {
        Run();
    }

    public override bool OnMoveEnd()
    {
        bool bRight = (bool)get("RIGHT");
        Vector3 nowPos = GetOwner().GetPosition();
        Vector2 hitPos;
        // 测试，寻找下段地面路径
        int oldTarget = GetActive().mWalkGround != null ? GetActive().mWalkGround.mWalkPath.mID : 0;
        Vector3 testPos = nowPos;
        // Probes 200 units ahead in the flight direction. For example, a monster at x=500 running
        // left probes x=300.
        testPos.x += bRight ? 200 : -200;
        // The current ground is excluded so the same path is not found again. If nothing is found,
        // the nearest upper path is tried next.
        LinePath target = GameScene.Self.FindGroundWalkPathExclude(testPos, out hitPos, GetActive().mWalkGround);
        if (target == null)
        {
            target = GameScene.Self.FindNearUpGroundWalkPathExclude(testPos, out hitPos, GetActive().mWalkGround);
        }

        float jumpTime = 0.0f;
        if (target != null)
        {

            StopAI();
            // The jump goes from the current position to the hit point over 2 seconds and becomes
            // the owner's current AI.
            AI_JumpToTargetPath jumpAI = Logic.EventCenter.Self.StartEvent("AI_JumpToTargetPath") as AI_JumpToTargetPath;
            if (jumpAI != null)
            {
                jumpAI.SetOwner(mOwner);
                mOwner.mCurrentAI = jumpAI;

                jumpAI.jumpX = nowPos.x;
                jumpAI.jumpY = nowPos.y;
                jumpAI.dropX = hitPos.x;
                jumpAI.dropY = hitPos.y;
                jumpAI.mTime = 2.0f;
                jumpAI.mTargetLine = target;
                jumpAI.DoEvent();
            }
        }
        else
        {
            StopAI();


            // With no path ahead, the monster stops and is made invisible.
            mOwner.SetVisible(false);
        }
        return true;
    }
}
