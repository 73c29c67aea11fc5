/*
 * Walks the owner through the town scene along a grid path. _DoEvent turns the owner's position
 * and mTargetPos into grid cells and fills mPath from the scene's BlockData. MoveToNextPosition
 * then issues one MoveTo per straight run of cells. Each OnMoveEnd moves on to the next run until
 * the last cell is reached, and _OnFinish hides the path logo shown at the start. Outside a
 * TownScene the action just finishes.
 */
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_AutoMovePath : AI_MoveTo
{
    protected int mCurIndex;

    protected BlockData mBlockData = new BlockData();

    protected List<POS> mPath = new List<POS>();

    /// <summary>
    /// These offsets are added to world x and y before dividing by the grid size, and subtracted
    /// again when a cell becomes a world point. With them, x down to -3000 and y down to -500 still
    /// give a non-negative sum.
    /// </summary>
    protected int mX = 3000;

    protected int mY = 500;

    public override void InitData()
    {
        base.InitData();
        // Fresh objects mean a reused action keeps no old path or index.
        this.mBlockData = new BlockData();
        this.mPath = new List<POS>();
        this.mCurIndex = 0;
        this.mX = 3000;
        this.mY = 500;
    }

    /// <summary>
    /// _DoEvent reads this goal; z plays no part in the grid lookup.
    /// </summary>
    public void SetTargetPosition(float x, float y, float z)
    {
        this.mTargetPos = new Vector3(x, y, z);
    }

    public override bool _DoEvent()
    {
        if (GameScene.Self is TownScene)
        {
            TownScene townScene = GameScene.Self as TownScene;
            this.mBlockData = townScene.GetBlockData();
        }
        else
        {
            this.Finish();
            return false;
        }
        POS startPos = new POS(((int)base.GetOwner().GetPosition().x + this.mX) / CommonParam.GroundGirdSize, (float)(((int)base.GetOwner().GetPosition().y + this.mY) / CommonParam.GroundGirdSize));
        POS targetPos = new POS((float)(((int)this.mTargetPos.x + this.mX) / CommonParam.GroundGirdSize), (float)(((int)this.mTargetPos.y + this.mY) / CommonParam.GroundGirdSize));
        if (startPos == targetPos)
        {
            this.Finish();
            return true;
        }
        // The goal cell is whatever FindNearePositionCanPass returns for the start and target
        // cells. A path of one entry or none leaves nothing to walk.
        this.mBlockData.FindPath(startPos, this.mBlockData.FindNearePositionCanPass(startPos, targetPos), ref this.mPath);
        if (this.mPath.Count <= 1)
        {
            this.Finish();
            return true;
        }
        if (base.GetOwner() is Character)
        {
            CharacterGameData.Self.mbAutoMoving = true;
        }
        this.MoveToNextPosition();
        this.AutoMoveStart();
        return true;
    }

    public override bool OnMoveEnd()
    {
        if (this.mCurIndex < this.mPath.Count - 1)
        {
            this.MoveToNextPosition();
        }
        else
        {
            this.Finish();
            if (base.GetOwner() is Character)
            {
                CharacterGameData.Self.mbAutoMoving = false;
            }
            return false;
        }
        return true;
    }

    public override bool _OnFinish()
    {
        this.AutoMoveStop();
        return base._OnFinish();
    }

    public virtual void MoveToNextPosition()
    {
        // The index is incremented first, so path entry 0 is never a move target. While following
        // entries share mX (or else mZ), the index runs to the end of that straight run. Example,
        // with cells as (mX,mZ): for path (5,2),(5,3),(5,4),(6,4) at index 0, the index becomes 1
        // and the shared mX takes it to 2. One move goes to (5,4), and the next call moves to
        // (6,4).
        this.mCurIndex++;
        int startIndex = this.mCurIndex;
        int count = this.mPath.Count;
        if (startIndex + 1 < count)
        {
            bool sameX = this.mPath[startIndex].mX == this.mPath[startIndex + 1].mX;
            bool sameZ = this.mPath[startIndex].mZ == this.mPath[startIndex + 1].mZ;
            if (sameX || sameZ)
            {
                for (int i = startIndex; i < count; i++)
                {
                    if (i + 1 < count)
                    {
                        if (sameX)
                        {
                            if (this.mPath[i].mX != this.mPath[i + 1].mX)
                            {
                                break;
                            }
                            this.mCurIndex++;
                        }
                        else if (sameZ)
                        {
                            if (this.mPath[i].mZ != this.mPath[i + 1].mZ)
                            {
                                break;
                            }
                            this.mCurIndex++;
                        }
                    }
                }
            }
        }
        POS nextPos = this.mPath[this.mCurIndex];
        Vector3 targetPosition = new Vector3((float)(nextPos.mX * CommonParam.GroundGirdSize - this.mX), (float)(nextPos.mZ * CommonParam.GroundGirdSize - this.mY), 0f);
        base.GetOwner().MoveTo(targetPosition, null, null);
    }

    public virtual Vector3 OffsetEndposition(Vector3 endPosition)
    {
        return endPosition;
    }

    public virtual void AutoMoveStart()
    {
        RoleObject roleObject = base.GetOwner() as RoleObject;
        if (roleObject != null)
        {
            roleObject.ShowAutoMovePathLogo(true);
        }
    }

    public virtual void AutoMoveStop()
    {
        RoleObject roleObject = base.GetOwner() as RoleObject;
        if (roleObject != null)
        {
            roleObject.ShowAutoMovePathLogo(false);
        }
    }
}
