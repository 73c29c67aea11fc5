/*
 * Grid world of MapSize by MapSize cells, holding at most one static object per cell in a flat
 * array at index z*MapSize+x. It also builds paths through the AStarFindPath base into mMovePath.
 * A path is set either by SetPathBegin then SetPathEnd, or by MakePath in one call, and each of
 * these clears the previous path. CanPass returns false for every cell here. The cell getters and
 * setters ignore positions outside 0 to MapSize-1 on either axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConfig
{
    /// <summary>
    /// 地图size
    /// </summary>
    public static int MapSize = 100;

    /// <summary>
    /// x0, z0位置.
    /// </summary>
    public static int MapHalfSize = 50;
}

/// <summary>
/// 游戏地图，让整个地图像一个静态物体一样.
/// </summary>
public class GameMap : AStarFindPath
{
    public static GameMap Self = new GameMap();
    public POS mPathBeginPos;
    /// <summary>
    /// 100*100 = 10000 slots, one per cell.
    /// </summary>
    public StaticObject[] mStaticList = new StaticObject[GameConfig.MapSize * GameConfig.MapSize];

    public List<POS> mMovePath = new List<POS>();

    public void Init()
    {
        mMovePath.Clear();
        // 清除静态物体
        for (int i = 0; i < mStaticList.Length; i++)
        {
            mStaticList[i] = null;
        }
    }

    //------------------------------------------------------------------------------------------------------------------
    public void SetPathBegin(POS beginPos)
    {
        mMovePath.Clear();
        mPathBeginPos = beginPos;
    }

    //------------------------------------------------------------------------------------------------------------------
    public void SetPathEnd(POS endPos)
    {
        mMovePath.Clear();
        // Uses the begin point stored by the last SetPathBegin or MakePath.
        FindPath(mPathBeginPos, endPos, ref mMovePath);
    }

    //------------------------------------------------------------------------------------------------------------------
    public bool MakePath(POS begin, POS endPos)
    {
        mMovePath.Clear();
        mPathBeginPos = begin;
        // Returns FindPath's result. The begin point is stored even when no path is found.
        return this.FindPath(begin, endPos, ref mMovePath);
    }

    //------------------------------------------------------------------------------------------------------------------
    public void BeginTestMove()
    {
        if (mMovePath == null)
        {
            return;
        }
        
    }

    //------------------------------------------------------------------------------------------------------------------

    // 游戏里的CanPass.
    public override bool CanPass(int x, int z)
    {
        
        return false;
    }

    //------------------------------------------------------------------------------------------------------------------
    public override int[] GetMapSize()
    {
        int[] size = new int[2];
        size[0] = GameConfig.MapSize;
        size[1] = GameConfig.MapSize;

        return size;
    }


    public static int ToMapIndex(Vector3 pos)
    {
        return ToMapIndex(new POS(pos));
    }
    public static int ToMapIndex(POS s)
    {
        // Example: x 3 and z 2 give 2*100+3 = 203. There is no range check here; the cell methods
        // call InMap first.
        return (int)s.mZ * GameConfig.MapSize + (int)s.mX;
    }

    public static POS ToPos(int mapIndex)
    {
        POS pos = new POS();
        // Inverse of ToMapIndex: 203 gives z 2 and x 3.
        pos.mZ = mapIndex / GameConfig.MapSize;
        pos.mX = mapIndex % GameConfig.MapSize;	

        return pos;
    }

    /// <summary>
    /// x0, z0位置为0向量.
    /// </summary>
    public static bool InMap(POS pos)
    {
        return (pos.mX >= 0) && (pos.mX < GameConfig.MapSize) && (pos.mZ >= 0) && (pos.mZ < GameConfig.MapSize);
    }

    //------------------------------------------------------------------------------------------------------------------
    public static bool InMap(Vector3 v)
    {   
        return GameMap.InMap(new POS(v));
    }


    //------------------------------------------------------------------------------------------------------------------
    public bool ExistStatic(POS pos)
    {
        if (GameMap.InMap(pos))
        {
            // Positions outside the map count as empty.
            return !(mStaticList[GameMap.ToMapIndex(pos)] == null);
        }

        return false;
    }

    //------------------------------------------------------------------------------------------------------------------
    public StaticObject GetStatic(POS pos)
    {
        if (GameMap.InMap(pos))
        {
            return mStaticList[GameMap.ToMapIndex(pos)];
        }

        return null;
    }

    //------------------------------------------------------------------------------------------------------------------
    public bool SetStatic(StaticObject obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (GameMap.InMap(obj.mMapPos))
        {
            // Overwrites any object already in the cell. A null object or one outside the map is
            // rejected with false.
            mStaticList[GameMap.ToMapIndex(obj.mMapPos)] = obj;
            return true;
        }
        else
        {
            return false;
        }
    }

    //------------------------------------------------------------------------------------------------------------------
    public void SetNull(Vector3 pos)
    {
        // Clears the cell under pos; positions outside the map are ignored.
        POS p = new POS(pos);
        if (GameMap.InMap(p))
        {
            mStaticList[GameMap.ToMapIndex(p)] = null;
        }
    }
} // end class GameMap
