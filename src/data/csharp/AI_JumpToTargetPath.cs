/*
 * Makes the object jump from (jumpX, jumpY) towards (dropX, dropY), then stands it on mTargetLine.
 * The action ends on the jump-end callback or when the mTime wait runs out, either way by snapping
 * to the drop point.
 */
using Logic;
using UnityEngine;

internal class AI_JumpToTargetPath : ObjectAI
{
    public float jumpX;

    public float jumpY;

    public float dropX;

    public float dropY;

    public LinePath mTargetLine;

    public float mTime;

    public override bool _DoEvent()
    {
        ActiveObject active = this.GetActive();
        active.SetPosition(new Vector3(this.jumpX, this.jumpY));
        // Arc height is 60 plus any rise: jumpY 100 to dropY 180 gives 140.
        float jumpHeight = 60f;
        if (this.dropY > this.jumpY)
        {
            jumpHeight += this.dropY - this.jumpY;
        }
        float speedMetal;
        if (Mathf.Abs(this.dropX - this.jumpX) > 0.001f)
        {
            speedMetal = 200;
        }
        else
        {
            speedMetal = -1;
        }
        float ViewTop = (this.dropX - this.jumpX) * 0.5f;
        active.mMoveComponent.StartJump(active, jumpHeight, ViewTop, active.mJumpSpeed, active.mJumpDropSpeed, this.mTargetLine, this.dropX, speedMetal, 0f);
        // With no wait time the jump is stopped at once and the object is put straight at the drop
        // point.
        if (this.mTime > 0.001f)
        {
            this.WaitTime(this.mTime);
        }
        else
        {
            this._OnTimeOver();
        }
        return true;
    }

    public override bool OnJumpEnd()
    {
        this._OnTimeOver();
        return false;
    }

    public override void _OnTimeOver()
    {
        ActiveObject active = this.GetActive();
        if (active != null)
        {
            Vector3 pos;
            pos.x = this.dropX;
            pos.y = this.dropY;
            pos.z = 0f;
            active.mMoveComponent.Stop(active, true, false);
            active.SetPosition(pos);
            active.mWalkGround = this.mTargetLine;
        }
        this.Finish();
    }
}
