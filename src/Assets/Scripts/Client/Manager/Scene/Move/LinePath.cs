/*
 * Models one straight segment of a walkable path running left to right in x, caching unit
 * direction, length and slope at construction. Its queries map an x or y to a point on the
 * segment, convert horizontal distance to path length, and step a distance along it. Neighbour
 * links and the owning WalkPath are set from outside and used by NextPath and HitLinePath.
 */
using System;
using UnityEngine;

public class LinePath
{
    public int mLineID;
    public Vector2 mBegin = new Vector2(0, 0);
    public Vector2 mEnd = new Vector2(0, 0);
    public Vector2 mDir = new Vector2(1, 0);
    public float mRakeRatio;
    public float mLength;
    public LinePath mLeft;
    public LinePath mRight;
    public WalkPath mWalkPath;
    /// <summary>
    /// Needs end.x at least 0.001 past begin.x; otherwise the error is logged and the zero defaults
    /// stay. For example, (0,0) to (3,4) gives mDir (0.6,0.8), mLength 5 and mRakeRatio 4/3.
    /// </summary>
    public LinePath(Vector2 begin, Vector2 end)
    {
        if (end.x - begin.x < 0.001f)
        {
            LOG.logError("Line begin and end point x distance is zero > begin = " + begin.ToString() + ", end = " + end.ToString());
            return;
        }
        mBegin = begin;
        mEnd = end;
        mDir = mEnd - mBegin;
        mLength = mDir.magnitude;
        mRakeRatio = (mEnd.y - mBegin.y) / (mEnd.x - mBegin.x);
        mDir.Normalize();
    }
    /// <summary>
    /// Turns horizontal distance from the start of travel into distance along the segment by
    /// dividing by mDir.x. On the (0,0)-(3,4) line, worldX 1.5 heading right gives 1.5 / 0.6 = 2.5.
    /// </summary>
    public float GetPathLength(float worldX, bool bRight)
    {
        float len;
        if (bRight)
        {
            len = Mathf.Abs(worldX - mBegin.x);
        }
        else
        {
            len = Mathf.Abs(worldX - mEnd.x);
        }
        return len / mDir.x;
    }
    public virtual bool Intersect(float posX, out Vector2 intersectPoint)
    {
        intersectPoint = Vector2.zero;
        if (posX >= mBegin.x && posX <= mEnd.x)
        {
            intersectPoint.x = posX;
            intersectPoint.y = mBegin.y + mRakeRatio * (posX - mBegin.x);
            return true;
        }
        return false;
    }
    public bool IntersectByY(float posY, out float x)
    {
        if (Mathf.Abs(mRakeRatio) > 0.001f)
        {
            x = (posY - mBegin.y) / mRakeRatio;
            x = x + mBegin.x;
            return x >= mBegin.x && x <= mEnd.x;
        }
        x = 0;
        return false;
    }
    public virtual bool CheckCanWalk(float posX, out Vector2 intersectPoint)
    {
        intersectPoint = Vector2.zero;
        if (posX >= mBegin.x && posX <= mEnd.x)
        {
			// On lines steeper than 45 degrees upward, an x at either endpoint does not count as
			// standing on the line.
			if( mDir.y > mDir.x )
			{
				if( Mathf.Abs( posX - mBegin.x ) < 0.0001f || Mathf.Abs(posX - mEnd.x) < 0.0001f )
				{
					return false;
				}
			}
            intersectPoint.x = posX;
            intersectPoint.y = mBegin.y + mRakeRatio * (posX - mBegin.x);
            return true;
        }
        return false;
    }
    public virtual LinePath HitLinePath(float posX, out Vector2 intersectPoint)
    {
        LinePath path;
        // Needs mWalkPath from WalkPath.ReadyPath; the hit line can be any line of the owning
        // path, not just this one.
        mWalkPath.Intersect(posX, out intersectPoint, out path);
        return path;
    }
    public LinePath NextPath(bool bRight)
    {
        return bRight ? mRight : mLeft;
    }
    public Vector2 StartPos(bool bRight)
    {
        if (bRight)
            return mBegin;
        return mEnd;
    }
    public Vector2 EndPos(bool bRight)
    {
        if (bRight)
            return mEnd;
        return mBegin;
    }
    /// <summary>
    /// Returns false when len exceeds this segment so the caller moves on; bNeedJump marks lines
    /// steeper than 45 degrees. Walking 2.5 right on (0,0)-(3,4) gives (1.5,2).
    /// </summary>
    public virtual bool Walk(float len, bool bRight, out Vector2 pos, out bool bNeedJump)
    {
        if (len > mLength)
        {
            pos = Vector2.zero;
            bNeedJump = false;
            return false;
        }
        bNeedJump = mDir.y > mDir.x;
        if (bRight)
        {
            pos = mBegin + mDir * len;
        }
        else
        {
            pos = mEnd - mDir * len;
        }
        return true;
    }
    public virtual bool IsInLine(float posX)
    {
        return posX >= mBegin.x && posX <= mEnd.x;
    }
    public virtual bool IsArrive(WalkPath targetLine, float nowX, float targetX, bool bRight)
    {
        if (bRight)
        {
            return nowX > targetX;
        }
        else
        {
            return nowX < targetX;
        }
    }

    private double determinant(double v1, double v2, double v3, double v4)  // 行列式  
    {
        return (v1 * v4 - v2 * v3);
    }
    /// <summary>
    /// Uses Cramer's rule: namenda is the fraction along lineB-lineE and miu the fraction along
    /// this segment, with both ends included. A near-zero determinant means parallel or overlapping
    /// lines and is reported as no hit.
    /// </summary>
    public bool Intersect(Vector2 lineB, Vector2 lineE)
    {
        double delta = determinant(lineE.x - lineB.x, mBegin.x - mEnd.x,
            lineE.y - lineB.y, mBegin.y - mEnd.y);
        if (delta <= (1e-6) && delta >= -(1e-6))  // delta=0，表示两线段重合或平行
        {
            return false;
        }
        double namenda = determinant(mBegin.x - lineB.x, mBegin.x - mEnd.x,
            mBegin.y - lineB.y, mBegin.y - mEnd.y) / delta;
        if (namenda > 1 || namenda < 0)
        {
            return false;
        }
        double miu = determinant(lineE.x - lineB.x, mBegin.x - lineB.x,
            lineE.y - lineB.y, mBegin.y - lineB.y) / delta;
        if (miu > 1 || miu < 0)
        {
            return false;
        }
        return true;
    }
};
