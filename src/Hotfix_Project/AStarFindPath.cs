/*
 * Finds routes on a grid. Subclasses supply the map size and which cells can be passed. FindPath
 * runs a best-first search over 8-connected cells: it keeps expanding the open CellData with the
 * lowest step cost plus octile estimate, then follows mPrevious links back to build the route.
 * mFlags and mCellList hold per-search state that Init clears at the start of every FindPath, so
 * an instance runs one search at a time. FindNearePositionCanPass can replace a blocked or off-map
 * goal with a nearby passable cell.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Search node for one grid cell; mPrevious points back to the cell it was reached from.
/// </summary>
public class CellData
{
    public short mX;
    public short mZ;
    /// <summary>
    /// Cost accumulated from the start: 1 per straight step and the square root of 2 per diagonal
    /// step.
    /// </summary>
    public float mG;
    /// <summary>
    /// mG plus the heuristic; the open cell with the smallest value is expanded next.
    /// </summary>
    public float mCost;
    public CellData mPrevious = null;
}

public abstract class AStarFindPath
{
    public abstract bool CanPass(int x, int z);
    public abstract int[] GetMapSize();

    /// <summary>
    /// Visited marks indexed by GetCellIndex. The array is sized from GameConfig.MapSize squared,
    /// so the subclass map width times height must fit within it.
    /// </summary>
    bool[] mFlags = new bool[GameConfig.MapSize * GameConfig.MapSize];
    List<CellData> mCellList = new List<CellData>();

    protected AStarFindPath()
    {
    }

    public virtual bool InMap(int x, int z)
    {
        return x >= 0 && x < GetMapSize()[0] &&
        z >= 0 && z < GetMapSize()[1];
    }

    public virtual int GetCellIndex(int x, int z)
    {
        // Row-major layout: with width 10, cell (3,2) maps to 23.
        return (z * GetMapSize()[0] + x);
    }

    public virtual bool ToCellPos(int nIndex, out int x, out int z)
    {
        // Inverse of GetCellIndex: index 23 with width 10 gives x 3 and z 2. Returns false when z
        // falls past the map height.
        x = nIndex % GetMapSize()[0];
        z = nIndex / GetMapSize()[0];

        return (z < GetMapSize()[1]);
    }

    public void Init()
    {
        for (int i = 0; i < mFlags.Length; ++i)
        {
            mFlags[i] = false;
        }

        mCellList.Clear();
    }

    public bool FindPath(POS begin, POS end, ref List<POS> result)
    {
        Init();

        CellData startCell = new CellData();
        startCell.mX = (short)begin.mX;
        startCell.mZ = (short)begin.mZ;
        startCell.mG = 0;

        // The start is marked before any expansion so neighbours cannot add it back to the open
        // list.
        mFlags[GetCellIndex((int)begin.mX, (int)begin.mZ)] = true;

        if (!CanPass((short)end.mX, (short)end.mZ))
        {
            LOG.logError("the end pos not canPass");
            return false;
        }

        while (true)
        {
            // If begin already equals end, the loop exits at once and the path is that single
            // cell.
            if (startCell.mX == end.mX && startCell.mZ == end.mZ)
            {
                break;
            }

            _CheckCell(startCell, startCell.mX - 1, startCell.mZ - 1, end);
            _CheckCell(startCell, startCell.mX - 1, startCell.mZ + 1, end);
            _CheckCell(startCell, startCell.mX + 1, startCell.mZ - 1, end);
            _CheckCell(startCell, startCell.mX + 1, startCell.mZ + 1, end);
            _CheckCell(startCell, startCell.mX, startCell.mZ - 1, end);
            _CheckCell(startCell, startCell.mX, startCell.mZ + 1, end);
            _CheckCell(startCell, startCell.mX - 1, startCell.mZ, end);
            _CheckCell(startCell, startCell.mX + 1, startCell.mZ, end);

            // An empty open list means every reachable cell was expanded without meeting end, so
            // there is no route.
            if (mCellList.Count <= 0)
            {
                return false;
            }

            CellData best = null;
            // Linear scan; on equal cost the earlier added cell is kept.
            foreach (CellData iter in mCellList)
            {
                if (best == null || iter.mCost < best.mCost)
                {
                    best = iter;
                }
            }

            mCellList.Remove(best);

            startCell = best;
        }

        while (true)
        {
            // Walking back from end and inserting at index 0 gives begin-to-end order, with both
            // endpoints included.
            result.Insert(0, new POS(startCell.mX, startCell.mZ));
            if (startCell.mPrevious == null)
            {
                break;
            }
            startCell = startCell.mPrevious;
        }

        return true;
    }

    void _CheckCell(CellData current, int x, int z, POS endPos)
    {
        if (InMap(x, z))
        {
            int index = GetCellIndex(x, z);
            if (!mFlags[index] && CanPass(x, z))
            {
                CellData newData = new CellData();
                newData.mX = (short)x;
                newData.mZ = (short)z;
                // A move is diagonal when both coordinates change (sum of differences 2): from
                // (3,3), a step to (4,4) adds 1.414 and a step to (4,3) adds 1.
                newData.mG = current.mG + (Mathf.Abs(current.mX - x) +
                Mathf.Abs(current.mZ - z) == 2 ? Mathf.Pow(2, 0.5f) : 1);
                newData.mCost = newData.mG + _CompH(x, z, endPos);
                newData.mPrevious = current;

                mCellList.Add(newData);
            }

            // The cell is marked even when blocked, so each cell is tested once per search. A cell
            // keeps the cost and parent from the first cell that reached it.
            mFlags[index] = true;
        }
    }

    public virtual float _CompH(int x, int z, POS endPos)
    {
        float dif_x = Mathf.Abs(x - endPos.mX);
        float dif_z = Mathf.Abs(z - endPos.mZ);

        float min = Mathf.Min(dif_x, dif_z);

        // Octile distance: 3 across and 1 up gives min 1 and remainder 2, so 1.414 + 2 = 3.414.
        return Mathf.Pow(2, 0.5f) * min + 1 * Mathf.Abs(dif_x - dif_z);
    }

    public POS FindNearePositionCanPass(POS startPos, POS endPos)
    {
        short nx = (short)endPos.mX;
        short nz = (short)endPos.mZ;
        // A goal that is inside the map and passable is returned unchanged.
        if (!InMap(nx, nz) || !CanPass(nx, nz))
        {
            int interval = 0;
            while (true)
            {
                interval++;
                bool breakFlag = false;
                for (int x = -interval; x <= interval; x++)
                {
                    for (int z = -interval; z <= interval; z++)
                    {
                        // Skips the interior already covered by smaller rings; for interval 2,
                        // only the 16 cells with |x| or |z| equal to 2 are checked.
                        if ((-(interval - 1) <= x && x <= (interval - 1)) &&
                            (-(interval - 1) <= z && z <= (interval - 1)))
                        {
                            continue;
                        }

                        // The first passable cell in scan order (x ascending, then z) wins, not
                        // the one nearest by distance.
                        if (InMap(nx + x, nz + z) && CanPass(nx + x, nz + z))
                        {
                            nx += (short)x;
                            nz += (short)z;
                            breakFlag = true;
                            break;
                        }
                    }

                    if (breakFlag)
                    {
                        break;
                    }
                }
                if (breakFlag)
                {
                    break;
                }

                // Gives up once the radius exceeds the map width and returns (width, height),
                // which lies outside InMap.
                if (interval > GetMapSize()[0])
                {
                    LOG.logError("Not find can move pos");
                    nx = (short)GetMapSize()[0];
                    nz = (short)GetMapSize()[1];
                    break;
                }
            }
        }
        return new POS(nx, nz);
    }


}
