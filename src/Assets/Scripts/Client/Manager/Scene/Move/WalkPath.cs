/*
 * Holds an ordered chain of LinePath segments and answers queries across the whole chain: which
 * segment lies under an x, where a walker ends after a distance, and which segment a line or a
 * height meets. ReadyPath must run once the array is filled, because it links neighbours and
 * back-references that the distance and height searches follow. Searches scan from index 0 and
 * return the first match, so where two segments share an x the earlier one wins.
 */
using UnityEngine;
using Logic;

public class WalkPath
{
    public int mID;
    public LinePath[] mLineList;
    public WalkPath()
    {
    }
    /// <summary>
    /// Uses CheckCanWalk, so unlike Hit it skips the exact endpoints of steep segments.
    /// </summary>
    public bool Intersect(float posX, out Vector2 intersectPoint, out LinePath path)
    {
        for (int i = 0; i < mLineList.Length; ++i)
        {
            if (mLineList[i] != null && mLineList[i].CheckCanWalk(posX, out intersectPoint))
            {
                path = mLineList[i];
                return true;
            }
        }
        intersectPoint = Vector2.zero;
        path = null;
        return false;
    }

    public LinePath Hit(float posX, out Vector2 intersectPoint)
    {
        for (int i = 0; i < mLineList.Length; ++i)
        {
            if (mLineList[i] != null && mLineList[i].Intersect(posX, out intersectPoint))
            {
                return mLineList[i];
            }
        }
        intersectPoint = Vector2.zero;
        return null;
    }
    /// <summary>
    /// Assumes no null entries; the first segment gets no left neighbour and the last no right one,
    /// which is where the walks below stop.
    /// </summary>
    public void ReadyPath()
    {
        for (int i = 0; i < mLineList.Length; ++i)
        {
            if (i > 0)
            {
                mLineList[i].mLeft = mLineList[i - 1];
            }
            if (i < mLineList.Length - 1)
            {
                mLineList[i].mRight = mLineList[i + 1];
            }
            mLineList[i].mWalkPath = this;
        }
    }
    public LinePath InPath(float posX)
    {
        Vector2 pos;
        for (int i = 0; i < mLineList.Length; ++i)
        {
            if (mLineList[i] != null && mLineList[i].Intersect(posX, out pos))
            {
                return mLineList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Requires at least one segment; it returns the far right end or the far left begin of the
    /// chain.
    /// </summary>
    public Vector2 EndPos(bool bRight)
    {
        if (bRight)
        {
            return mLineList[mLineList.Length - 1].mEnd;
        }
        else
        {
            return mLineList[0].mBegin;
        }
    }
    public LinePath EndLine(bool bRight)
    {
        if (mLineList.Length <= 0)
            return null;
        if (bRight)
        {
            return mLineList[mLineList.Length - 1];
        }
        else
        {
            return mLineList[0];
        }
    }
    /// <summary>
    /// Finds the start segment under startX, spends len first on the rest of that segment, then on
    /// whole later segments via Walk, and stops at the chain's end if the path runs out. Example:
    /// with 2 left on the start segment, len 5 and next segments of length 2 and 4, len drops to 3,
    /// then 1, giving a point 1 along the third segment. Returns null and a zero point when startX
    /// is on no segment.
    /// </summary>
    public LinePath FindPosByLen(float startX, bool bRight, float len, out Vector2 targetPos)
    {
        Vector2 startPos;
        LinePath line = Hit(startX, out startPos);
        if (line != null)
        {
            Vector2 end = line.EndPos(bRight);
            Vector2 v = end - startPos;
            float tLen = v.magnitude;
            // When exactly len remains, the walk goes on with len 0 and lands on the start of the
            // next segment.
            if (tLen > len)
            {
                Vector2 dir = bRight ? line.mDir : -line.mDir;
                targetPos = startPos + dir * len;
                return line;
            }
            else
            {
                len -= tLen;
                LinePath nextLine = line.NextPath(bRight);
                if (nextLine == null)
                {
                    targetPos = line.EndPos(bRight);
                    return line;
                }
                else
                {
                    Vector2 p;
                    bool bNeedJump;
                    while (true)
                    {
                        if (nextLine.Walk(len, bRight, out p, out bNeedJump))
                        {
                            targetPos = p;
                            return nextLine;
                        }
                        else
                        {
                            len -= nextLine.mLength;
                            if (nextLine.NextPath(bRight) == null)
                            {
                                targetPos = nextLine.EndPos(bRight);
                                return nextLine;
                            }
                            else
                            {
                                nextLine = nextLine.NextPath(bRight);
                            }
                        }
                    }
                }
            }
        }
        targetPos = Vector2.zero;
        return null;
    }

    public LinePath Intersect(Vector2 lineB, Vector2 lineE)
    {
        for (int i = 0; i < mLineList.Length; ++i)
        {
            if (mLineList[i] != null && mLineList[i].Intersect(lineB, lineE))
                return mLineList[i];
        }
        return null;
    }
    /// <summary>
    /// Looks for the x where height pos.y meets the chain, starting at the segment under pos.x and
    /// moving toward bRight. Reaching a segment that lies wholly beyond xLen from pos.x ends the
    /// search with null. A found x farther than xLen is replaced by the window edge.
    /// </summary>
    public LinePath IntersectByY(Vector2 pos, float xLen, out float resultX, bool bRight)
    {
        Vector2 realPos;
        LinePath startPath = Hit(pos.x, out realPos);
        if (startPath != null)
        {
            while (true)
            {
                if (startPath.IntersectByY(pos.y, out resultX))
                {
                    if (Mathf.Abs(resultX - pos.x) > xLen)
                    {
                        resultX = pos.x + (bRight ? xLen : -xLen);
                    }
                    return startPath;
                }
                else
                {
                    if (bRight)
                    {
                        startPath = startPath.mRight;
                    }
                    else
                    {
                        startPath = startPath.mLeft;
                    }
                    if (startPath == null)
                    {
                        return null;
                    }
                    else
                    {
                        if (bRight)
                        {
                            if (startPath.mBegin.x > (pos.x + xLen))
                                return null;
                        }
                        else
                        {
                            if (startPath.mEnd.x < (pos.x - xLen))
                                return null;
                        }
                    }
                }
            }
        }
        // With no segment under pos.x, resultX is the window edge; for example, pos.x 10, xLen 4,
        // heading right gives 14.
        resultX = pos.x + (bRight ? xLen : -xLen);
        return null;
    }
};
