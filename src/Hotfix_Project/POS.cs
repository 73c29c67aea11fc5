/*
 * Grid cell coordinates stored as floats. The Vector3 constructor and To3D convert between world
 * space and map cells, offset by GameConfig.MapHalfSize. The equality operators compare truncated
 * ints.
 */
using UnityEngine;

public struct POS
{
    public POS(float x, float z)
    {
        mX = x;
        mZ = z;
    }

    public POS(Vector3 v)
    {
        // Truncation picks the cell: with a half size of 50, world x 2.7 gives cell 52, and To3D
        // maps it back to 2.5, the cell centre.
        mX = (int)(v.x + GameConfig.MapHalfSize);
        mZ = (int)(v.z + GameConfig.MapHalfSize);
    }

    public static implicit operator Vector3(POS current)
    {
        return current.To3D();
    }

    public static bool operator ==(POS current, POS other)
    {
        // Fractions are ignored, so (3.9, 1) equals (3.2, 1).
        return (int)current.mX == (int)other.mX &&
        (int)current.mZ == (int)other.mZ;
    }

    public static bool operator !=(POS current, POS other)
    {
        return (int)current.mX != (int)other.mX ||
        (int)current.mZ != (int)other.mZ;
    }

    public Vector3 To3D()
    {
        return new Vector3(mX - GameConfig.MapHalfSize + 0.5f, 0, mZ - GameConfig.MapHalfSize + 0.5f);
    }

    public float mX;
    public float mZ;
}
