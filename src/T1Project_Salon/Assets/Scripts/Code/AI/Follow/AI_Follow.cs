/*
 * Moves the owner along a grid path to a spot beside a followed role, on the side opposite the way
 * that role faces. _DoEvent takes block data from the current town or arena town scene, plans a
 * path and starts moving. Update replans whenever the followed role's position differs from the
 * one stored at the last plan. OnMoveEnd steps through the path nodes until the last one sets the
 * idle flag. Once the path is done and the followed role has not moved, Stopping turns the owner
 * to match it and resets the owner to idle.
 */
using UnityEngine;

public class AI_Follow : AI_AutoMovePath
{
    protected RoleObject mFollowObj;
    /// <summary>
    /// Horizontal gap kept from the followed role; InitData resets it to 200, and SetFollowPos
    /// multiplies it.
    /// </summary>
    protected int mFollowSpace = 200;

    protected Vector3 mFollowObjPosition;

    protected POS mStartPos;
    protected POS mEndPos;

    protected bool mbIdle;

    public AI_Follow()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mFollowObj = null;
        mFollowSpace = 200;
        mbIdle = false;
    }

    public override bool AllowPlayAnimation(string animName)
    {
        if (GetOwner().GetCurrentAnimName() != CommonParam.RunAnimName && animName == CommonParam.RunAnimName)
        {
            return true;
        }

        // Idle is allowed only when the followed role hasn't moved since the last plan, so the
        // owner doesn't idle while a replan is pending.
        if (GetOwner().GetCurrentAnimName() != CommonParam.IdleAnimName && animName == CommonParam.IdleAnimName && mFollowObjPosition == mFollowObj.GetPosition())
        {
            return true;
        }
        return false;
    }

    public void SetFollowObj(BaseObject obj)
    {
        mFollowObj = obj as RoleObject;
    }

    public void SetFollowPos(int pos)
    {
        // This scales the gap rather than setting it: after InitData, a call with 2 gives 400, and
        // a second call with 2 gives 800.
        mFollowSpace *= pos;
    }

    public override bool _DoEvent()
    {
        if (mFollowObj == null)
        {
            Finish();
            return false;
        }

        if(GameScene.Self is TownScene)
        {
            TownScene scene = GameScene.Self as TownScene;
            mBlockData = scene.GetBlockData();
        }
        else if(GameScene.Self is ArenaTownScene)
        {
            ArenaTownScene scene = GameScene.Self as ArenaTownScene;
            mBlockData = scene.GetBlockData();
        }
        else
        {
            Finish();
            return false;
        }

        mStartPos = new POS();
        mEndPos = new POS();
        if (FindPath())
        {
            MoveToNextPosition();
        }
        AutoMoveStart();
        StartUpdate();
        return true;
    }

    public override bool Update(float secondTime)
    {
        if (mFollowObj == null)
        {
            Finish();
            return false;
        }

        // Comparing against the position stored by FindPath shows whether the followed role moved;
        // a successful replan restarts from node 0 of the new path.
        if (mFollowObjPosition != mFollowObj.GetPosition())
        {
            if (FindPath())
            {
                mbIdle = false;
                mCurIndex = 0;
                MoveToNextPosition();
            }
        }
        else if (mCurIndex >= mPath.Count - 1 && mbIdle)
        {
            Stopping();
        }
        return !GetFinished();
    }

    public override bool OnMoveEnd()
    {
        if (mCurIndex < mPath.Count - 1)
        {
            mbIdle = false;
            MoveToNextPosition();
        }
        else
        {
            mbIdle = true;
            return false;
        }

        return true;
    }

    public bool FindPath()
    {
        mPath.Clear();

        mFollowObjPosition = mFollowObj.GetPosition();
        // The target is offset along x, opposite to the followed role's facing: facing right (x >
        // 0) with a gap of 200 puts the target 200 units to its left.
        mTargetPos = mFollowObj.GetPosition() + new Vector3(mFollowObj.GetDirection().x > 0 ? -mFollowSpace : mFollowSpace, 0, 0);

        // World x and y are shifted by mX and mY and divided into grid cells; the y value goes
        // into the grid's mZ field.
        mStartPos.mX = ((int)GetOwner().GetPosition().x + mX) / CommonParam.GroundGirdSize;
        mStartPos.mZ = ((int)GetOwner().GetPosition().y + mY) / CommonParam.GroundGirdSize;
        mEndPos.mX = ((int)mTargetPos.x + mX) / CommonParam.GroundGirdSize;
        mEndPos.mZ = ((int)mTargetPos.y + mY) / CommonParam.GroundGirdSize;
        // The end cell is replaced by the nearest passable cell, and a path of one node or fewer
        // counts as no move.
        mBlockData.FindPath(mStartPos,
                            mBlockData.FindNearePositionCanPass(mStartPos, mEndPos),
                            ref mPath);
        return mPath.Count > 1;
    }

    public void SetOwnerDirection()
    {
        float dirx = mFollowObj.GetDirection().x > 0 ? 1 : -1;
        GetOwner().SetDirection(dirx, false);
    }

    public override Vector3 OffsetEndposition(Vector3 endPosition)
    {
        // Keeps the final y on the target's y rather than on the grid cell's y.
        return new Vector3(endPosition.x, mTargetPos.y, endPosition.z);
    }

    public override void AutoMoveStart()
    {
        RoleObject owner = GetOwner() as RoleObject;
        if (owner != null)
        {
            owner.ShowFollowLogo(true);
        }
    }

    public override void AutoMoveStop()
    {
        RoleObject owner = GetOwner() as RoleObject;
        if (owner != null)
        {
            owner.ShowFollowLogo(false);
        }
    }

    public virtual void Stopping()
    {
        mbIdle = false;
        SetOwnerDirection();
        GetOwner().ResetIdle();
    }
}
