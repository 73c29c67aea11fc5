/*
 * Loads a grid of passable and blocked cells and answers the pathfinder's CanPass and map-size
 * queries from it.
 */
using UnityEngine;

/// <summary>
/// 主城阻挡格子数据, 用于寻路. 文件格式: int 宽, int 高, 之后每格一个 byte (0 可走, 非0 阻挡), 按行(y)存放
/// </summary>
public class BlockData : AStarFindPath
{
    private int mWidth = 0;
    private int mHeight = 0;
    private byte[] mBlock = null;

    public bool Load(ref DataBuffer data)
    {
        int width = 0;
        int height = 0;
        if (!data.read(out width) || !data.read(out height) || width <= 0 || height <= 0)
        {
            return false;
        }
        // The whole grid is read before any field is set, so a short buffer leaves the previous
        // grid in place.
        byte[] block = new byte[width * height];
        for (int i = 0; i < block.Length; ++i)
        {
            if (!data.read(out block[i]))
            {
                return false;
            }
        }
        mWidth = width;
        mHeight = height;
        mBlock = block;
        return true;
    }

    public bool IsBlock(int x, int y)
    {
        // Cells outside the grid, or any cell before a grid is loaded, count as blocked. Cell (3,
        // 2) on a width-10 grid is index 23.
        if (mBlock == null || x < 0 || y < 0 || x >= mWidth || y >= mHeight)
        {
            return true;
        }
        return mBlock[y * mWidth + x] != 0;
    }

    public override bool CanPass(int x, int z)
    {
        return !IsBlock(x, z);
    }

    public override int[] GetMapSize()
    {
        return new int[] { mWidth, mHeight };
    }
}
